using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Crafting orders and autocraft. Each order is one craft of a CraftingType: its costs are taken
/// when ordered, its output is counted in GameState.productionInventory, and a CraftingTask makes
/// it at a station. Orders are saved; the tasks are made again in Initialize after a load.
/// </summary>
[Serializable]
public class CraftingManager
{
    /// <summary>
    /// How many crafts one click orders or cancels while the multi-craft key is held.
    /// </summary>
    public const int MultiCraftMultiplier = 5;

    // Crafting id -> number of crafts ordered and not yet made.
    private Dictionary<string, long> orders = new Dictionary<string, long>();

    private Dictionary<string, bool> autocraftEnabled = new Dictionary<string, bool>();
    private Dictionary<string, long> autocraftMin = new Dictionary<string, long>();
    private Dictionary<string, long> autocraftMax = new Dictionary<string, long>();

    [NonSerialized]
    private bool checkingAutocraft;

    [field: NonSerialized] public event Action<CraftingType> onCraftingChanged;

    public CraftingManager()
    {
    }

    /// <summary>
    /// Called for a new game and after a load, once GameState has a new TaskManager: applies the
    /// crafts' default autocraft settings not set yet, makes a task for every saved order and
    /// follows the stock for autocraft.
    /// </summary>
    public void Initialize()
    {
        foreach (var craft in EntityTypeGetter<CraftingType>.GetAllEntities())
        {
            if (craft.DefaultAutocraft != null && !autocraftEnabled.ContainsKey(craft.Id))
            {
                // "min-max", or one number for both.
                var range = ConfigUtils.GetRange<long>(craft.DefaultAutocraft);
                autocraftEnabled[craft.Id] = true;
                autocraftMin[craft.Id] = range[0];
                autocraftMax[craft.Id] = range[1];
            }
        }

        foreach (var order in orders)
        {
            var craft = EntityTypeGetter<CraftingType>.GetEntityType(order.Key);
            for (long i = 0; i < order.Value; i++)
            {
                GameState.Instance.tasks.CreateCraftingTask(craft);
            }
        }

        GameState.Instance.inventory.onChanged += CheckAutocraft;
        GameState.Instance.inventory.onRefreshed += CheckAutocraft;
    }

    public void CraftItemAndCheckMultiKeys(CraftingType craft)
    {
        int count = GameManager.Instance.InputManager.MultiCraftSelectionHeld ? MultiCraftMultiplier : 1;
        for (int i = 0; i < count; i++)
        {
            if (!CraftItem(craft))
            {
                break;
            }
        }
    }

    public void CancelCraftAndCheckMultiKeys(CraftingType craft)
    {
        int count = GameManager.Instance.InputManager.MultiCraftSelectionHeld ? MultiCraftMultiplier : 1;
        for (int i = 0; i < count; i++)
        {
            if (!CancelCraft(craft))
            {
                break;
            }
        }
    }

    /// <summary>
    /// Orders one craft if its costs can be paid. Returns whether it was ordered.
    /// </summary>
    public bool CraftItem(CraftingType craft)
    {
        if (!craft.RemoveCosts())
        {
            return false;
        }

        orders[craft.Id] = GetOrderCount(craft.Id) + 1;
        GameState.Instance.productionInventory.AddItems(craft.CraftedObject.Id, craft.CraftedAmount);
        GameState.Instance.tasks.CreateCraftingTask(craft);
        CraftingChanged(craft);
        return true;
    }

    /// <summary>
    /// Removes the newest order of the craft, preferring one whose task has not started; the
    /// removed task's cancel refunds the costs. Returns false when nothing was ordered.
    /// </summary>
    public bool CancelCraft(CraftingType craft)
    {
        var tasks = GameState.Instance.tasks.Contents.OfType<CraftingTask>().Where(t => t.CraftingType == craft).ToList();
        if (tasks.Count == 0)
        {
            return false;
        }

        var task = tasks.LastOrDefault(t => !t.IsStarted) ?? tasks.Last();
        GameState.Instance.tasks.RemoveTask(task, true);
        return true;
    }

    /// <summary>
    /// Called by a CraftingTask when its work is done: the items are made.
    /// </summary>
    public void CraftingTaskCompleted(CraftingTask task, Survivor doer)
    {
        var craft = task.CraftingType;
        RemoveOrder(craft);
        craft.Craft(doer);
        CraftingChanged(craft);
    }

    /// <summary>
    /// Called by a CraftingTask that is cancelled: the costs are given back.
    /// </summary>
    public void CraftingTaskCancelled(CraftingTask task)
    {
        var craft = task.CraftingType;
        RemoveOrder(craft);
        craft.CancelCraft();
        CraftingChanged(craft);
    }

    public bool IsAutocraftEnabled(string craftId)
    {
        bool enabled;
        return autocraftEnabled.TryGetValue(craftId, out enabled) && enabled;
    }

    public long GetAutocraftMin(string craftId)
    {
        long min;
        return autocraftMin.TryGetValue(craftId, out min) ? min : 0L;
    }

    public long GetAutocraftMax(string craftId)
    {
        long max;
        return autocraftMax.TryGetValue(craftId, out max) ? max : 0L;
    }

    public void SetAutoCraft(string craftId, bool on, long min, long max)
    {
        autocraftEnabled[craftId] = on;
        autocraftMin[craftId] = min;
        autocraftMax[craftId] = max;
        CraftingChanged(EntityTypeGetter<CraftingType>.GetEntityType(craftId));
        CheckAutocraft();
    }

    /// <summary>
    /// In the order of the crafting priorities, every autocrafted item whose stock plus production
    /// is below its minimum gets orders until that reaches its maximum or the costs run out.
    /// </summary>
    public void CheckAutocraft()
    {
        // Ordering takes costs from the stock, which calls this again.
        if (checkingAutocraft)
        {
            return;
        }

        checkingAutocraft = true;
        try
        {
            foreach (var craftId in GameState.Instance.craftingPriorities)
            {
                if (!IsAutocraftEnabled(craftId))
                {
                    continue;
                }

                var craft = EntityTypeGetter<CraftingType>.GetEntityType(craftId);
                if (!craft.ResearchAvailable || !craft.StationAvailable)
                {
                    continue;
                }

                var itemId = craft.CraftedObject.Id;
                long total = GameState.Instance.inventory.GetItemCount(itemId) + GameState.Instance.productionInventory.GetItemCount(itemId);
                if (total >= GetAutocraftMin(craftId))
                {
                    continue;
                }

                while (total < GetAutocraftMax(craftId) && CraftItem(craft))
                {
                    total += craft.CraftedAmount;
                }
            }
        }
        finally
        {
            checkingAutocraft = false;
        }
    }

    private long GetOrderCount(string craftId)
    {
        long count;
        return orders.TryGetValue(craftId, out count) ? count : 0L;
    }

    private void RemoveOrder(CraftingType craft)
    {
        long count = GetOrderCount(craft.Id) - 1;
        if (count > 0)
        {
            orders[craft.Id] = count;
        }
        else
        {
            orders.Remove(craft.Id);
        }
        GameState.Instance.productionInventory.RemoveItems(craft.CraftedObject.Id, craft.CraftedAmount);
    }

    private void CraftingChanged(CraftingType craft)
    {
        if (onCraftingChanged != null)
        {
            onCraftingChanged(craft);
        }
    }
}
