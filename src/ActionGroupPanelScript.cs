/*
 * Lists action groups in a window titled "Actions"; clicking a slab hands its group to the action
 * area selector's placement mode and closes the window, and each slab shows the group's hover
 * text.
 */
using UnityEngine;

public class ActionGroupPanelScript : ListWindowBaseScript<ActionGroup, SpriteAndHoverSlabScript>
{
    SpriteAndHoverSlabScript _slabPrefab;

    virtual public void Initialize(IContainer<ActionGroup> container)
    {
        Initialize(container, "Actions");
    }

    protected override SpriteAndHoverSlabScript SlabPrefab {
        get {
            // The slab prefab is loaded from the prefabs directory on first access and then kept
            // in the field for later calls.
            if (_slabPrefab == null)
            {
                _slabPrefab = ResourceLoader<SpriteAndHoverSlabScript>.GetLoader(StringConstants.PrefabsDir).GetResource("SpriteAndHoverSlabPrefab");
            }
            return _slabPrefab;
        }
    }

    protected override UnityEngine.Events.UnityAction GetOnClick(ActionGroup item)
    {
        return delegate ()
        {
            GameManager.Instance.ActionAreaSelector.EnterPlacementMode(item);
            Close();
        };
    }

    protected override void SlabInitialized(SpriteAndHoverSlabScript slab, ActionGroup item, int index)
    {
        base.SlabInitialized(slab, item, index);
        slab.hoverText = item.Hover;
    }
}
