/*
 * Lists an inventory's item stacks under the title "Inventory" and hides any stack whose item type
 * is flagged not to show there. Slabs use the item slab prefab, which is loaded from the prefabs
 * directory on first use and then cached.
 */
using UnityEngine;

public class InventoryPanelScript : ListWindowBaseScript<InventoryItemStack, ItemSlabScript>
{
    private ItemSlabScript _slabPrefab;

    protected override ItemSlabScript SlabPrefab
    {
        get
        {
            if (_slabPrefab == null)
            {
                _slabPrefab = ResourceLoader<ItemSlabScript>.GetLoader(StringConstants.PrefabsDir).GetResource("ItemSlabPrefab");
            }
            return _slabPrefab;
        }
    }

    public virtual void Initialize(IContainer<InventoryItemStack> container)
    {
        Initialize(container, "Inventory");
    }

    protected override bool ShouldShow(InventoryItemStack item)
    {
        return item.Item.ShowInInventory;
    }
}
