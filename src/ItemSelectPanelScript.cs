/*
 * Shows an inventory's stacks as a picker. Only stacks with a positive count that pass the
 * caller's filter appear, and every shown slab is enabled. Clicking one passes its item type to
 * the caller's callback and closes the panel.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class ItemSelectPanelScript : ListWindowBaseScript<InventoryItemStack, ItemSlabScript>
{
    private ItemSlabScript _slabPrefab;

    private Action<ItemType> onClick;

    private Func<ItemType, bool> filter;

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

    public virtual void Initialize(Inventory inventory, Action<ItemType> onClick, Func<ItemType, bool> filter, string title)
    {
        base.Initialize(inventory, title);
        this.onClick = onClick;
        this.filter = filter;
    }

    protected override UnityAction GetOnClick(InventoryItemStack item)
    {
		return delegate
		{
			// The callback runs before Close, while the panel is still open.
			onClick(item.Item);
			Close();
		};
    }

    protected override bool ShouldShow(InventoryItemStack item)
    {
        return item.Count > 0L && filter(item.Item);
    }
    protected override bool ShouldEnable(InventoryItemStack item)
    {
        return true;
    }
}
