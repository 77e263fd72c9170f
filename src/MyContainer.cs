using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable()]
public class MyContainer<T> : IContainer<T> where T : IIdentifiable
{
    private List<T> contents = new List<T>();

    // constructors
    public MyContainer()
    {
    }

    public MyContainer(IEnumerable<T> items)
    {
        this.Add(items);
    }

    /// <summary>
    /// Events are not serialized, so a deserialized container starts with no subscribers.
    /// </summary>
    [field: NonSerialized] public event Action onChanged;
    [field: NonSerialized] public event Action onRefreshed;
    [field: NonSerialized] public event Action onDestroyed;

    public IEnumerable<T> Contents
    {
        get { return contents; }
    }

    public int Count
    {
        get { return contents.Count; }
    }

    public void Add(T obj)
    {
        contents.Add(obj);
        Changed(false);
    }

    public void Add(IEnumerable<T> items)
    {
        // A batch add raises one change event, not one per item.
        foreach (T obj in items) { contents.Add(obj); }
        Changed(false);
    }

    public void Insert(int index, T obj)
    {
        contents.Insert(index, obj);
        Changed(false);
    }

    public void Remove(T obj)
    {
        // Raises onChanged even when the item was not present.
        contents.Remove(obj);
        Changed(false);
    }

    public void Clear()
    {
        contents.Clear();
        Changed(false);
    }

    /**
     * Move the given item to the given index, clamped to the bounds of the list.
     */
    public void Move(T obj, int whereToMove)
    {
        int startingIndex = contents.IndexOf(obj);
        // RemoveAt throws ArgumentOutOfRangeException if obj is absent, because IndexOf returns
        // -1.
        contents.RemoveAt(startingIndex);
        // The clamp uses the count after removal, so the maximum index puts the item last.
        int newIndex = Mathf.Clamp(whereToMove, 0, contents.Count);
        contents.Insert(newIndex, obj);
        Changed(false);
    }

    /**
     * Force a refresh of all the items in this container.  Since this causes a modification (even if nothing's really changed),
     * here's a way to do it without triggering the "changed" event.
     */
    public void Refresh()
    {
        Changed(true);
    }

    /**
     * Get the item with the given id, or null if not found.
     */
    public T GetById(string id)
    {
        // Returns default(T) when no item matches.
        return contents.Find(obj => (obj.Id == id));
    }

    public bool ContainsKey(string id)
    {
        return contents.Find(obj => (obj.Id == id)) != null;
    }

    /** Trigger a refreshed event, or a changed event if not only refreshing. */
    public void Changed(bool refreshOnly)
    {
        if (refreshOnly)
        {
            if (onRefreshed != null)
            {
                onRefreshed();
            }
        }
        else if (onChanged != null)
        {
            onChanged();
        }
    }
}
