/*
 * A serializable pair of an item id and a count fixed at construction, zero by default. Item is
 * looked up by id on each read, and DisplayName joins the count, " x " and the item's name, so a
 * count of 5 gives "5 x " followed by the name.
 */
using System;

[Serializable]
public class ItemStack: IIdentifiable, IDisplayName
{
    private string itemId;
    private long _count;

    public ItemStack(string itemId)
    {
        this.itemId = itemId;
        Count = 0;
    }

    public ItemStack(string itemId, long count)
    {
        this.itemId = itemId;
        Count = count;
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
            return _count;
        }

        private set
        {
            _count = value;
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
