/*
 * Lets a grid list be configured from outside by assigning delegate fields instead of writing a
 * subclass. Each virtual hook calls its delegate when one is set and otherwise falls back to the
 * base default: show everything, enable everything, no reordering.
 */
using System;
using UnityEngine;

public class DelegateAutoListScript<T, P> : AutoListComponentScript<T, P> where T : IIdentifiable where P : MonoBehaviour, ISlab
{
    /// <summary>
    /// Called on every SlabPrefab read without a null check, so it must be set unless
    /// getPrefabForItem is set or a subclass overrides SlabPrefab.
    /// </summary>
    public Func<P> getSlab;
    public Func<T, UnityActions> getActions;
    public Func<T, bool> shouldEnable;
    public Func<T, bool> shouldShow;
    public Action<P, T, int> slabInitialized;
    public Action<T, int> itemReordered;
    public Func<T, object[]> getProperties;
    public Func<T, P> getPrefabForItem;
    /// <summary>
    /// Read in CreateSlab, so a change only reaches slabs built by the next RefreshDisplay.
    /// </summary>
    public bool isReorderable;

    public override P SlabPrefab 
    {
        get 
        {
            return getSlab();
        }
    }

    protected override P GetPrefabForItem(T item)
    {
        return getPrefabForItem == null ? base.GetPrefabForItem(item) : getPrefabForItem(item);
    }

    protected override UnityActions GetActions(T item)
    {
        return getActions == null ? base.GetActions(item) : getActions(item);
    }

    protected override bool ShouldShow(T item)
    {
        return shouldShow == null ? base.ShouldShow(item) : shouldShow(item);
    }

    protected override bool ShouldEnable(T item)
    {
        return shouldEnable == null ? base.ShouldEnable(item) : shouldEnable(item);
    }

    protected override bool AreChildrenReorderable()
    {
        return isReorderable;
    }
        
    protected override void ItemReordered(T item, int newIndex)
    {
        if (itemReordered == null)
        {
            base.ItemReordered(item, newIndex);
        }
        else
        {
            itemReordered(item, newIndex);
        }
    }

    protected override object[] GetProperties(T item)
    {
        return getProperties == null ? base.GetProperties(item) : getProperties(item);
    }

    protected override void SlabInitialized(P slab, T item, int index)
    {
        if (slabInitialized == null)
        {
            base.SlabInitialized(slab, item, index);
        }
        else
        {
            slabInitialized(slab, item, index);
        }
    }
}
