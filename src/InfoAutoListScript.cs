/// <summary>
/// Delegate-configured list of combat summary items; the info slab prefab is loaded on first use
/// and then cached.
/// </summary>
public class InfoAutoListScript : DelegateAutoListScript<CombatSummaryInfoItem, InfoSlabScript>
{
    private InfoSlabScript _slabPrefab;

    public override InfoSlabScript SlabPrefab 
    {
        get 
        {
            if (_slabPrefab == null)
            {
                _slabPrefab = ResourceLoader<InfoSlabScript>.GetLoader(StringConstants.PrefabsDir).GetResource("InfoSlabPrefab", false);
            }
            return _slabPrefab;
        }
    }
}
