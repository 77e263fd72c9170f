/// <summary>
/// Delegate-configured list of text-and-sprite unlocks; its prefab is looked up every time it is
/// read, so getSlab is not needed.
/// </summary>
public class ResearchUnlockAutoListScript : DelegateAutoListScript<ITextAndSprite, ResearchUnlockSlabScript>
{
    public override ResearchUnlockSlabScript SlabPrefab 
    {
        get 
        {
            return ResourceLoader<ResearchUnlockSlabScript>.GetLoader("Prefabs").GetResource("ResearchUnlockSlabPrefab", false);
        }
    }

}
