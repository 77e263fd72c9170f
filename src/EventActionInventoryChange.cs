/*
 * Applies a configured change to the global inventory: items listed under the items property are
 * added, then those listed under costs are removed.
 */
using UnityEngine;

[EventStepActionType("inventory")]
public class EventActionInventoryChange : EventStepAction {
    private Inventory add;
    private Inventory remove;

    public EventActionInventoryChange(EventStep eventStep, ConfigEntity config) : base(eventStep, config) {
        add = ConfigUtils.ParseInventory(config, ConfigConstants.PropertyItems);
        remove = ConfigUtils.ParseInventory(config, ConfigConstants.PropertyCosts);
    }

    public override void PerformAction(RandomEvent randomEvent) {
        GameState.Instance.inventory.AddItems(add);
        GameState.Instance.inventory.RemoveItems(remove, true);
    }
}
