/*
 * Base for windows that show a container's items as slabs in a grid list. Awake connects the
 * DelegateAutoListScript on listGameObject to the window's virtual hooks for prefab choice,
 * actions, visibility, enabling, properties, reordering and slab setup, so subclasses change the
 * list by overriding those hooks. Initialize sets the title and hands the container to the list.
 * RefreshDisplay refreshes the list and then sets the window width to fit the slab columns, within
 * the minColumns and maxColumns limits.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public abstract class ListWindowBaseScript<T, P> : WindowPanelBaseScript where T : IIdentifiable where P : MonoBehaviour, ISlab
{
    protected RectTransform rectTransform;

    protected RectTransform scrollRect;

    [SerializeField]
    protected bool resizeWidth = true;

    [SerializeField]
    protected int minColumns = 4;

    [SerializeField]
    protected int maxColumns = 10;

    [SerializeField]
    protected float xPadding = 20f;

    [SerializeField]
    protected GameObject listGameObject;

    protected Vector2 originalSizes;

    protected DelegateAutoListScript<T, P> _listComponent;

    protected abstract P SlabPrefab { get; }

    protected DelegateAutoListScript<T, P> ListComponent
    {
        get
        {
            // Looked up on first use and cached; while no matching component is found, each access
            // searches again and logs an error.
            if (_listComponent == null && (UnityEngine.Object)listGameObject != (UnityEngine.Object)null)
            {
                _listComponent = listGameObject.GetComponent<DelegateAutoListScript<T, P>>();
                if (_listComponent == null)
                {
                    Debug.LogError(string.Format("Couldn't find list component of type DelegateAutoListScript<{0},{1}> in object", typeof(T).Name, typeof(P).Name), listGameObject);
                }
            }
            return _listComponent;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        if ((UnityEngine.Object)listGameObject == (UnityEngine.Object)null)
        {
            Debug.LogError("List gameobject not set", gameObject);
        }
        rectTransform = GetComponent<RectTransform>();
        // The authored height is kept because ResizeWindow changes only the width.
        originalSizes = rectTransform.sizeDelta;
        ScrollRect componentInChildren = GetComponentInChildren<ScrollRect>();
        if (componentInChildren != null)
        {
            scrollRect = componentInChildren.GetComponent<RectTransform>();
        }
        // The lambda defers to SlabPrefab, so a subclass loads its prefab only when the list asks
        // for it.
        ListComponent.getSlab = (() => SlabPrefab);
        ListComponent.getActions = GetActions;
        ListComponent.shouldEnable = ShouldEnable;
        ListComponent.shouldShow = ShouldShow;
        ListComponent.itemReordered = ItemReordered;
        ListComponent.getProperties = GetProperties;
        ListComponent.isReorderable = AreChildrenReorderable();
        ListComponent.getPrefabForItem = GetPrefabForItem;
        ListComponent.slabInitialized = SlabInitialized;
    }

    public virtual void Initialize(IContainer<T> container, string title)
    {
        Initialize(title);
        ListComponent.Initialize(container);
    }

    protected void RefreshSlabs()
    {
        ListComponent.RefreshSlabs();
    }

    protected virtual P GetPrefabForItem(T item)
    {
        return SlabPrefab;
    }

    protected override void RefreshDisplay()
    {
        // The object is activated for the refresh and layout, then returned to its earlier active
        // state.
        bool activeSelf = gameObject.activeSelf;
        gameObject.SetActive(true);
        ListComponent.RefreshDisplay();
        ResizeWindow();
        gameObject.SetActive(activeSelf);
    }

    protected virtual UnityEngine.Events.UnityAction GetOnClick(T item)
    {
        return null;
    }

    protected virtual UnityEngine.Events.UnityAction GetOnHover(T item)
    {
        return null;
    }

    protected virtual UnityEngine.Events.UnityAction GetOnUnhover(T item)
    {
        return null;
    }

    protected virtual string GetClickSound(T item)
    {
        return "click";
    }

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

    protected virtual bool ShouldShow(T item)
    {
        return true;
    }

    protected virtual bool ShouldEnable(T item)
    {
        return true;
    }

    protected virtual bool ShouldShowEmptyPanel()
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

    protected virtual void ResizeWindow()
    {
        // Width is left alone when resizing is off or when stretched horizontal anchors mean
        // sizeDelta.x is not a width.
        if (!resizeWidth || rectTransform.anchorMax.x != rectTransform.anchorMin.x)
        {
            return;
        }
        // Rounds SlabCount / ConstraintCount up: 13 slabs at 3 per column gives 12/3 + 1 = 5
        // columns. Zero slabs gives -1/3 + 1 = 1, because integer division truncates toward zero.
        int num = (ListComponent.SlabCount - 1) / ListComponent.ConstraintCount + 1;
        // The upper bound is the maxColumns width plus one spacing and 25 units.
        float x = Mathf.Clamp(GetWidthForColumnCount(num), GetWidthForColumnCount(minColumns), GetWidthForColumnCount(maxColumns) + ListComponent.Spacing.x + 25f);
        Vector2 sizeDelta = new Vector2(x, originalSizes.y);
        rectTransform.sizeDelta = sizeDelta;
    }

    protected virtual float GetWidthForColumnCount(int columnCount)
    {
        // Example: cell 100, spacing 10, padding 20 and 4 columns give 400 + 30 + 20 = 450.
        float num = ListComponent.CellSize.x * (float)columnCount;
        float num2 = (float)(columnCount - 1) * ListComponent.Spacing.x;
        return num + num2 + xPadding;
    }

    protected virtual object[] GetProperties(T item)
    {
        return new object[0];
    }

    protected virtual void SlabInitialized(P slab, T item, int index)
    {
        // A slab that derives from SlabBase gets a reference back to this panel.
        if (slab is SlabBase)
        {
            (slab as SlabBase).containingPanel = this;
        }
    }
}
