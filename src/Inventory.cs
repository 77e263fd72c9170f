using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Item id to count store, used for the stock, the production stock, costs, loot and object
/// contents. Only items with a count above zero are kept. A change of the item set raises
/// onChanged; a change of counts only raises onRefreshed.
/// </summary>
[Serializable]
public class Inventory : IContainer<InventoryItemStack>
{
    private Dictionary<string, long> items = new Dictionary<string, long>();

    // Stacks are cached per id so lists keyed by stack keep the same object between refreshes.
    [NonSerialized]
    private Dictionary<string, InventoryItemStack> stacks;

    [field: NonSerialized] public event Action onChanged;
    [field: NonSerialized] public event Action onRefreshed;
    [field: NonSerialized] public event Action onDestroyed;

    /// <summary>
    /// Raised for every count change with the item and the signed amount (negative on removal).
    /// </summary>
    [field: NonSerialized] public event Action<ItemType, long> onItemCountChange;

    public Inventory()
    {
    }

    public IEnumerable<InventoryItemStack> Contents
    {
        get { return items.Keys.ToList().Select(GetItemUpdating); }
    }

    /// <summary>
    /// A snapshot of the stacks with their current counts.
    /// </summary>
    public IEnumerable<ItemStack> AllItems
    {
        get { return items.Select(kv => new ItemStack(kv.Key, kv.Value)).ToList(); }
    }

    public bool IsEmpty
    {
        get { return items.Count == 0; }
    }

    public long GetItemCount(string itemId)
    {
        long count;
        return items.TryGetValue(itemId, out count) ? count : 0L;
    }

    public InventoryItemStack GetItemUpdating(string itemId)
    {
        if (stacks == null)
        {
            stacks = new Dictionary<string, InventoryItemStack>();
        }
        InventoryItemStack stack;
        if (!stacks.TryGetValue(itemId, out stack))
        {
            stack = new InventoryItemStack(itemId, this);
            stacks[itemId] = stack;
        }
        return stack;
    }

    public void AddItems(string itemId, long amount)
    {
        Changed(ChangeCount(itemId, amount));
    }

    public void AddItems(Inventory other)
    {
        bool setChanged = false;
        foreach (var kv in other.items.ToList())
        {
            setChanged |= ChangeCount(kv.Key, kv.Value);
        }
        Changed(setChanged);
    }

    /// <summary>
    /// Removes the given items. With allowPartial false nothing is removed unless every item is
    /// there in full; with true as much as is there is removed. Returns whether every item was
    /// there in full.
    /// </summary>
    public bool RemoveItems(Inventory toRemove, bool allowPartial)
    {
        bool hasAll = CheckHasItems(toRemove);
        if (!hasAll && !allowPartial)
        {
            return false;
        }

        bool setChanged = false;
        foreach (var kv in toRemove.items.ToList())
        {
            long removed = Math.Min(GetItemCount(kv.Key), kv.Value);
            setChanged |= ChangeCount(kv.Key, -removed);
        }
        Changed(setChanged);
        return hasAll;
    }

    /// <summary>
    /// Returns the amount actually removed. With allowPartial false nothing is removed (and 0
    /// returned) unless the whole amount is there.
    /// </summary>
    public long RemoveItems(string itemId, long amount, bool allowPartial = true)
    {
        long available = GetItemCount(itemId);
        if (available < amount && !allowPartial)
        {
            return 0L;
        }

        long removed = Math.Max(0L, Math.Min(available, amount));
        Changed(ChangeCount(itemId, -removed));
        return removed;
    }

    public int RemoveItems(string itemId, int amount, bool allowPartial = true)
    {
        return (int)RemoveItems(itemId, (long)amount, allowPartial);
    }

    /// <summary>
    /// Removes the whole stack of the item and returns its count.
    /// </summary>
    public long RemoveItems(string itemId)
    {
        return RemoveItems(itemId, GetItemCount(itemId), true);
    }

    public bool CheckHasItems(Inventory required)
    {
        foreach (var kv in required.items)
        {
            if (GetItemCount(kv.Key) < kv.Value)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Picks items having the property, in stock order, until their property value times count
    /// reaches the amount. With onlyIfEnough true, null is returned when the whole stock does not
    /// reach it; with false, whatever there is gets returned.
    /// </summary>
    public Inventory GetItemsWithProperty(string property, float amount, bool onlyIfEnough)
    {
        var result = new Inventory();
        float remaining = amount;
        foreach (var kv in items)
        {
            if (remaining <= 0f)
            {
                break;
            }
            float value = GetPropertyValue(kv.Key, property);
            if (value <= 0f)
            {
                continue;
            }
            long take = Math.Min(kv.Value, (long)Math.Ceiling(remaining / value));
            result.ChangeCount(kv.Key, take);
            remaining -= take * value;
        }

        if (remaining > 0f && onlyIfEnough)
        {
            return null;
        }
        return result;
    }

    /// <summary>
    /// Sum over all items of the item's property value times its count.
    /// </summary>
    public float SumProperty(string property)
    {
        float sum = 0f;
        foreach (var kv in items)
        {
            sum += GetPropertyValue(kv.Key, property) * kv.Value;
        }
        return sum;
    }

    private static float GetPropertyValue(string itemId, string property)
    {
        return EntityTypeGetter<ItemType>.GetEntityType(itemId).GetPropertyValue<float>(property, 0f);
    }

    /// <summary>
    /// Returns true when the item appeared or disappeared.
    /// </summary>
    private bool ChangeCount(string itemId, long amount)
    {
        long oldCount = GetItemCount(itemId);
        long newCount = Math.Max(0L, oldCount + amount);
        if (newCount == oldCount)
        {
            return false;
        }
        if (newCount > 0)
        {
            items[itemId] = newCount;
        }
        else
        {
            items.Remove(itemId);
        }

        if (onItemCountChange != null)
        {
            onItemCountChange(EntityTypeGetter<ItemType>.GetEntityType(itemId), newCount - oldCount);
        }

        return (oldCount > 0) != (newCount > 0);
    }

    private void Changed(bool setChanged)
    {
        if (setChanged)
        {
            if (onChanged != null)
            {
                onChanged();
            }
        }
        else if (onRefreshed != null)
        {
            onRefreshed();
        }
    }
}
