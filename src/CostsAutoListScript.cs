/// <summary>
/// Delegate-configured list of cost slabs; its prefab is loaded on first use and then cached, so
/// getSlab is not needed.
/// </summary>
public class CostsAutoListScript : DelegateAutoListScript<CostsItem, CostSlabScript>
{
    private CostSlabScript _slabPrefab;

    public override CostSlabScript SlabPrefab
    {
        get
        {
            if (_slabPrefab == null)
            {
                _slabPrefab = ResourceLoader<CostSlabScript>.GetLoader(StringConstants.PrefabsDir).GetResource("CostSlabPrefab", false);
            }
            return _slabPrefab;
        }
    }
}
