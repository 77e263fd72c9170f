using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A cost inventory turned into CostsItems checked against the stock. Changes of the stock are
/// passed on as refreshes until Closed is called.
/// </summary>
public class CostsContainer : IContainer<CostsItem>
{
    private List<CostsItem> contents;
    private Inventory available;

    public event Action onChanged;
    public event Action onRefreshed;
    public event Action onDestroyed;

    public CostsContainer(Inventory costs, Inventory available)
    {
        this.available = available;
        contents = costs.Contents.Select(stack => new CostsItem(stack.Id, stack.Count, available)).ToList();
        available.onChanged += AvailableChanged;
        available.onRefreshed += AvailableChanged;
    }

    public IEnumerable<CostsItem> Contents
    {
        get { return contents; }
    }

    /// <summary>
    /// Stops following the stock; call when the panel showing the costs closes.
    /// </summary>
    public void Closed()
    {
        available.onChanged -= AvailableChanged;
        available.onRefreshed -= AvailableChanged;
    }

    private void AvailableChanged()
    {
        if (onRefreshed != null)
        {
            onRefreshed();
        }
    }
}
