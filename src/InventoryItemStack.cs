/*
 * A view of one item type inside an inventory that stores only the id and the inventory. Count and
 * DisplayName therefore reflect the inventory's current count on every read, and Item is looked up
 * by id each time.
 */
using System;

public class InventoryItemStack: IIdentifiable, IDisplayName
{
    private string itemId;
    private Inventory inventory;

    public InventoryItemStack(string itemId, Inventory inventory)
    {
        this.itemId = itemId;
        this.inventory = inventory;
    }

    public ItemType Item
    {
        get
        {
            return EntityTypeGetter<ItemType>.GetEntityType(itemId);
        }
    }

    public string DisplayName
    {
        get
        {
            return String.Format("{0} x {1}", Count, Item.Name);
        }
    }

    public long Count
    {
        get
        {
            return inventory.GetItemCount(itemId);
        }
    }

    public string Id
    {
        get
        {
            return itemId;
        }
    }
}
