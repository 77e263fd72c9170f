/*
 * Lists blueprints in a window titled "Build", showing only researched ones and enabling only
 * those whose costs are available. Clicking checks the costs again, then enters building placement
 * mode and closes the window, while hovering shows the costs with the object's description and
 * dimensions. The list is updated when researched technologies or the inventory change.
 */
using System;
using UnityEngine;

public class BuildPanelScript : ListWindowBaseScript<Blueprint, BuildSlabScript>
{
    BuildSlabScript _slabPrefab;

    virtual public void Initialize(IContainer<Blueprint> container)
    {
        Initialize(container, "Build");
    }

    protected override BuildSlabScript SlabPrefab
    {
        get
        {
            if (_slabPrefab == null)
            {
                _slabPrefab = ResourceLoader<BuildSlabScript>.GetLoader(StringConstants.PrefabsDir).GetResource("BuildSlabPrefab");
            }
            return _slabPrefab;
        }
    }

    protected override string TutorialOnOpen => ConfigConstants.HelpIdBuilding;

    protected override void Awake()
    {
        base.Awake();

        // Each of these three subscriptions is removed in OnDestroy, so GameState events stop
        // reaching this panel's list once the panel is destroyed.
        GameState.Instance.researchedTechnologies.onChanged += ListComponent.ContainerChanged;
        GameState.Instance.inventory.onRefreshed += ListComponent.ContainerRefreshed;
        GameState.Instance.inventory.onChanged += ListComponent.ContainerRefreshed;
    }

    protected void OnDestroy()
    {
        GameState.Instance.researchedTechnologies.onChanged -= ListComponent.ContainerChanged;
        GameState.Instance.inventory.onRefreshed -= ListComponent.ContainerRefreshed;
        GameState.Instance.inventory.onChanged -= ListComponent.ContainerRefreshed;
    }

    protected override UnityEngine.Events.UnityAction GetOnClick(Blueprint item)
    {
        return delegate () {
            // Costs are checked again at click time because the inventory may have changed since
            // the slab's enabled state was set; a failed check logs an error naming the action's
            // verb and leaves the panel open.
            if (!item.CostsAvailable)
            {
                NotificationCenter.ErrorLog("Not enough resources to " + item.Type.Verb);
                return;
            }
            GameManager.Instance.BuildingPlacer.EnterPlacementMode(item);
            Close();
        };
    }

    protected override bool ShouldShow(Blueprint item)
    {
        // Some stuff might just not be available
        return item.ResearchAvailable;
    }

    protected override bool ShouldEnable(Blueprint item)
    {
        return item.CostsAvailable;
    }

    protected override UnityEngine.Events.UnityAction GetOnHover(Blueprint item)
    {
        return delegate ()
        {
            var gmObj = item.Type.ConstructedObject;
            // The placeholders are used out of order: the description comes first, then the
            // dimensions label followed by width x height, so a 3 by 2 object ends with "<label> 3
            // x 2".
            var hover = String.Format(
                "{2}\n\n{3} {0} x {1}",
                gmObj.Width,
                gmObj.Height,
                gmObj.GetDescription(true),
                TextUtils.GetText("infopanel.objectdimensions.label")
            );
            GameManager.Instance.PanelManager.DisplayCosts(item.Type.Costs, item.Type.ConstructedObject.Name, hover);
        };
    }

    protected override UnityEngine.Events.UnityAction GetOnUnhover(Blueprint item)
    {
        return delegate ()
        {
            GameManager.Instance.PanelManager.ClearCosts();
        };
    }
}
