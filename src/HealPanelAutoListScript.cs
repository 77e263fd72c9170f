/// <summary>
/// Delegate-configured grid list that shows survivors as heal slabs.
/// </summary>
public class HealPanelAutoListScript : DelegateAutoListScript<Survivor, HealSlabScript>
{

}
