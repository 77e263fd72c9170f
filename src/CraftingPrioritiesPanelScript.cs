/*
 * Shows the crafting recipes as a drag-reorderable list that edits GameState's crafting priority
 * order. It uses a priority slab prefab, but the slab type is the same as in the crafting panel.
 * Hover reuses the crafting panel's cost display, and there is no click action. Inventory events
 * refresh the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class CraftingPrioritiesPanelScript : ListWindowBaseScript<CraftingType, ItemSlabScript>
{
    private ItemSlabScript _slabPrefab;
    protected override ItemSlabScript SlabPrefab
    {
        get
        {
            if (_slabPrefab == null)
            {
                _slabPrefab = ResourceLoader<ItemSlabScript>.GetLoader(StringConstants.PrefabsDir)
                    .GetResource("CraftingPrioritySlabPrefab", false);
            }
            return _slabPrefab;
        }
    }
    
    
    public virtual void Initialize(IContainer<CraftingType> container)
    {
        base.Initialize(container, TextUtils.GetText("panels.craftingpriorities.title"));
    }


    protected override void Awake()
    {
        base.Awake();
        // Unsubscribed in OnDestroy so inventory changes never reach a destroyed panel.
        GameState.Instance.inventory.onRefreshed += ListComponent.ContainerRefreshed;
        GameState.Instance.inventory.onChanged += ListComponent.ContainerRefreshed;
    }


    protected void OnDestroy()
    {
        GameState.Instance.inventory.onRefreshed -= ListComponent.ContainerRefreshed;
        GameState.Instance.inventory.onChanged -= ListComponent.ContainerRefreshed;
    }

    protected override UnityActions GetActions(CraftingType item)
    {
        return new UnityActions()
        {
            onHover = () =>
            {
                CraftingPanelScript.OnHover(item);
            },
            onUnhover = () =>
            {
                GameManager.Instance.PanelManager.ClearCosts();
            }
        };
    }


    protected override object[] GetProperties(CraftingType item)
    {
        // One flag fewer than the crafting panel passes to the same slab type.
        return new object[] { true, false };
    }

    protected override void ItemReordered(CraftingType item, int newIndex)
    {
        // The id is removed before it is inserted, so newIndex counts positions in the list
        // without it: moving a from [a,b,c] to 2 gives [b,c] and then [b,c,a].
        GameState.Instance.craftingPriorities.Remove(item.Id);
        GameState.Instance.craftingPriorities.Insert(newIndex, item.Id);
        base.ItemReordered(item, newIndex);
    }

    protected override bool AreChildrenReorderable()
    {
        // Turns on the drag reordering that leads to ItemReordered.
        return true;
    }
}
