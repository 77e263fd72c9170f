/// <summary>
/// One line of a costs list: the item as a live stack of the stock it is paid from, the amount
/// required, and whether the stock holds enough.
/// </summary>
public class CostsItem : IIdentifiable
{
    private string itemId;
    private long amountRequired;
    private Inventory available;

    public CostsItem(string itemId, long amountRequired, Inventory available)
    {
        this.itemId = itemId;
        this.amountRequired = amountRequired;
        this.available = available;
    }

    public string Id
    {
        get { return itemId; }
    }

    /// <summary>
    /// The stack in the stock the cost is paid from, so its Count is what the player has.
    /// </summary>
    public InventoryItemStack InventoryItemStack
    {
        get { return available.GetItemUpdating(itemId); }
    }

    public long AmountRequired
    {
        get { return amountRequired; }
    }

    public bool IsAvailable
    {
        get { return available.GetItemCount(itemId) >= amountRequired; }
    }
}
