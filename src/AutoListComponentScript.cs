/*
 * Keeps a UI grid of slab objects in step with an IContainer. Initialize subscribes to the
 * container's change, refresh and destroy events. RefreshDisplay destroys every child of the grid
 * and builds one slab per shown item, sorted when sort keys are set. A change event rebuilds the
 * grid, a refresh event only updates the existing slabs, and a destroy event drops the container.
 * Subclasses supply the prefab and can override the virtual hooks to filter, enable, wire actions,
 * reorder or post-process slabs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Items of type T are the dictionary keys, so the equality of T decides which slab an item maps
/// to.
/// </summary>
public abstract class AutoListComponentScript<T, P> : MonoBehaviour where T : IIdentifiable where P : MonoBehaviour, ISlab
{
    /// <summary>
    /// The grid whose children are the slabs; Awake searches the children for it when it is not set
    /// in the inspector.
    /// </summary>
    [SerializeField] protected GridLayoutGroup items;
    protected IContainer<T> gp;
    // Use a dictionary because order of enumeration may change over the course of a single frame!
    protected Dictionary<T, P> slabs;
    /// <summary>
    /// Sort keys are applied in list order: the first is the primary key and each later one only
    /// breaks ties left by the keys before it.
    /// </summary>
    private List<Func<T, double>> sorts;

    public List<Func<T, double>> Sorts
    {
        set { sorts = value; }
    }

    /// <summary>
    /// Replaces any list given through Sorts with this single key.
    /// </summary>
    public Func<T, double> Sort
    {
        set
        {
            sorts = new List<Func<T, double>>(1);
            sorts.Add(value);
        }
    }

    public int SlabCount
    {
        get { return slabs.Count; }
    }

    public IEnumerable<P> AllSlabs
    {
        get { return slabs.Values; }
    }

    public int ConstraintCount
    {
        get { return items.constraintCount; }
        set { items.constraintCount = value; }
    }

    public Vector2 CellSize
    {
        get { return items.cellSize; }
    }

    public Vector2 Spacing
    {
        get { return items.spacing; }
    }

    public abstract P SlabPrefab { get; }

    protected virtual void Awake()
    {
        if (items == null)
        {
            items = GetComponentInChildren<GridLayoutGroup>();
        }
        if (items == null)
        {
            Debug.LogError("Couldn't find GridLayoutGroup in " + name);
        }
    }

    protected void OnDestroy()
    {
        RemoveListeners();
    }

    /// <summary>
    /// Unsubscribing from the previous container first keeps a single subscription even when
    /// Initialize is called again; no slabs are built here, so RefreshDisplay must follow.
    /// </summary>
    public virtual void Initialize(IContainer<T> container)
    {
        RemoveListeners();
        gp = container;
        gp.onChanged += ContainerChanged;
        gp.onRefreshed += ContainerRefreshed;
        gp.onDestroyed += ContainerDestroyed;
    }

    /// <summary>
    /// Throws if ShouldShow filtered the item out or the item was added after the last
    /// RefreshDisplay.
    /// </summary>
    public P GetSlab(T item)
    {
        return slabs[item];
    }

    public IEnumerable<P> GetAllSlabs()
    {
        if (slabs == null)
        {
            return null;
        }
        return slabs.Values;
    }

    public virtual void RefreshDisplay()
    {
        if (gp == null)
        {
            Debug.LogError("Container is null");
            return;
        }

        // force object to be active so we can refresh our display
        var wasActive = gameObject.activeSelf;
        gameObject.SetActive(true);

        // remove all the old slabs
        var numSlabs = items.transform.childCount;
        // Object.Destroy is deferred to the end of the frame, so the old slabs stay in the
        // hierarchy until then, next to the new ones.
        for (var i = numSlabs - 1; i >= 0; i--)
        {
            Destroy(items.transform.GetChild(i).gameObject);
        }

        slabs = new Dictionary<T, P>();

        var index = 0;
        var contents = gp.Contents;
        // Sort if possible
        if (sorts != null)
        {
            IOrderedEnumerable<T> sortedContents = null;
            // An empty list leaves sortedContents null and keeps container order; OrderBy and
            // ThenBy are stable, so items with equal keys also keep container order.
            for (var i = 0; i < sorts.Count; i++)
            {
                if (sortedContents == null)
                {
                    sortedContents = contents.OrderBy(sorts[i]);
                }
                else
                {
                    sortedContents = sortedContents.ThenBy(sorts[i]);
                }
            }
            if (sortedContents != null)
            {
                contents = sortedContents;
            }
        }
        // index counts only shown items and so gives the slab's place in the grid: if A is hidden
        // and B and C are shown, B gets 0 and C gets 1.
        foreach (var item in contents)
        {
            if (ShouldShow(item))
            {
                slabs[item] = CreateSlab(item, index);
                SlabInitialized(slabs[item], item, index);

                // set enabled
				slabs[item].Enabled = ShouldEnable(item);

                index++;
            }
        }

        // set that back to what it was before we refreshed
        gameObject.SetActive(wasActive);
    }

    /// <summary>
    /// Updates existing slabs in place and checks ShouldEnable again; items added or removed since
    /// the last RefreshDisplay are not picked up.
    /// </summary>
    public void RefreshSlabs()
    {
        foreach (var kvp in slabs)
        {
            kvp.Value.Refresh();
            kvp.Value.Enabled = ShouldEnable(kvp.Key);
        }
    }

    /// <summary>
    /// Rebuilds only while active in the hierarchy; a change received while inactive does not
    /// appear until RefreshDisplay runs again.
    /// </summary>
    public void ContainerChanged()
    {
        if (gameObject.activeInHierarchy)
        {
            RefreshDisplay();
        }
    }

    public void ContainerRefreshed()
    {
        if (gameObject.activeInHierarchy)
        {
            RefreshSlabs();
        }
    }

    /// <summary>
    /// After this, RefreshDisplay logs an error and returns until Initialize binds a new container.
    /// </summary>
    public void ContainerDestroyed()
    {
        RemoveListeners();
        gp = null;
    }

    // To be overridden by children
    protected virtual P GetPrefabForItem(T item)
    {
        return SlabPrefab;
    }

    protected virtual UnityAction GetOnClick(T item)
    {
        return null;
    }

    protected virtual UnityAction GetOnHover(T item)
    {
        return null;
    }

    protected virtual UnityAction GetOnUnhover(T item)
    {
        return null;
    }

    protected virtual string GetClickSound(T item)
    {
        return "click";
    }

    /// <summary>
    /// The click sound is wrapped in a lambda, so GetClickSound runs when the sound is asked for,
    /// not when the slab is built.
    /// </summary>
    protected virtual UnityActions GetActions(T item)
    {
        return new UnityActions
        {
            onClick = GetOnClick(item),
            onHover = GetOnHover(item),
            onUnhover = GetOnUnhover(item),
            getClickSound = () => GetClickSound(item)
        };
    }

    protected P CreateSlab(T item, int index)
    {
        var newSlab = (P)Instantiate(GetPrefabForItem(item));
        // With worldPositionStays false the prefab's local transform values are kept, and the grid
        // layout places the slab.
        newSlab.transform.SetParent(items.transform, false);
        // debug for finding out what slab prefab/item/index went wrong
        newSlab.name = string.Format("{0} ({1})", GetPrefabForItem(item).name, item.Id);

        newSlab.Initialize(item, GetActions(item), GetProperties(item));

        if (AreChildrenReorderable())
        {
            // The callback captures this item, so a drop reports both the item that moved and its
            // new index to ItemReordered.
            newSlab.gameObject.AddComponent<GridReorderDragSlotScript>().itemMoved = (int newIndex) =>
            {
                ItemReordered(item, newIndex);
            };
        }
        return newSlab;
    }

    protected void RemoveListeners()
    {
        if (gp != null)
        {
            gp.onChanged -= ContainerChanged;
            gp.onRefreshed -= ContainerRefreshed;
            gp.onDestroyed -= ContainerDestroyed;
        }
    }

    protected virtual bool ShouldShow(T item)
    {
        return true;
    }

    protected virtual bool ShouldEnable(T item)
    {
        return true;
    }

    protected virtual bool AreChildrenReorderable()
    {
        return false;
    }

    protected virtual void ItemReordered(T item, int newIndex)
    {
    }

    protected virtual void SlabInitialized(P slab, T item, int index)
    {
    }

    protected virtual object[] GetProperties(T item)
    {
        return new object[] { };
    }

}
