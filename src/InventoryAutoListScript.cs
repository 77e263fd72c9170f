/// <summary>
/// Delegate-configured list of inventory item stacks; the item slab prefab is loaded on first use
/// and then cached.
/// </summary>
public class InventoryAutoListScript : DelegateAutoListScript<InventoryItemStack, ItemSlabScript>
{
    private ItemSlabScript _slabPrefab;

    public override ItemSlabScript SlabPrefab 
    {
        get 
        {
            if (_slabPrefab == null)
            {
                _slabPrefab = ResourceLoader<ItemSlabScript>.GetLoader(StringConstants.PrefabsDir).GetResource("ItemSlabPrefab", false);
            }
            return _slabPrefab;
        }
    }
}
