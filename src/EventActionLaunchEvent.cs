/*
 * Starts another random event through the global orchestrator, using the id read from the "event"
 * config value.
 */
using UnityEngine;

[EventStepActionType("launchingevent")]
public class EventActionLaunchEvent : EventStepAction {

    private string eventId;

    public EventActionLaunchEvent(EventStep eventStep, ConfigEntity config) : base(eventStep, config) {
        eventId = config.GetValue("event");
    }

    public override void PerformAction(RandomEvent randomEvent) {
        GameState.Instance.orchestrator.LaunchEvent(eventId);
    }
}
