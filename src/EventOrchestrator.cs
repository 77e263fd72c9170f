/*
 * Drives the event system once per frame. Orchestrate checks for a lone survivor, lets at most one
 * running event advance a step or, failing that, starts at most one pending event, then ticks the
 * scenario, every EventQueue and awareness. Launch requests from callers, the Spawn helpers or the
 * queues only append to eventsToActivate, so an event starts running only when an Orchestrate call
 * reaches the start step. activeEvents holds the running events and is what IsUnderAttack,
 * NextDefenseTime, cancellation and GetActiveEvents read. Queues are reconciled with the
 * configured queue types at construction and again in OnGameLoaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class EventOrchestrator {
    private Scenario scenario;
    private Dictionary<string, EventQueue> eventQueues;

    /// <summary>
    /// CleanupBeforeLoad removes this subscription and OnGameLoaded adds it back, so the handler is
    /// attached once per load cycle.
    /// </summary>
    public EventOrchestrator() {
        scenario = new Scenario("MainScenario");

        InitializeQueues();

        EventDispatch.onCleanupBeforeLoad += CleanupBeforeLoad;
    }

    /// <summary>
    /// eventsToActivate is a first-in-first-out list of launched but not yet started events, and at
    /// most one is consumed per Orchestrate call.
    /// </summary>
    private List<RandomEvent> activeEvents = new List<RandomEvent>();
    private List<RandomEvent> eventsToActivate = new List<RandomEvent>();

    /// <summary>
    /// Only running events count; a basedefense event still waiting in eventsToActivate does not
    /// make this true.
    /// </summary>
    public bool IsUnderAttack {
        get { return activeEvents.Where(x => x.Type.Id == "basedefense").Count() > 0; }
    }

    /// <summary>
    /// Example: a basedefense event whose defensewarning step started at 120 with a float delay of
    /// 30 returns 150. Any other step, a missing delay, or a delay stored as a non-float type
    /// returns 0.
    /// </summary>
    public float NextDefenseTime {
        get {
            var firstDefense = GetActiveEvents(EntityTypeGetter<EventType>.GetEntityType("basedefense")).FirstOrDefault();
            if (firstDefense != null && firstDefense.CurrentStep.Id == "defensewarning" && firstDefense.eventData.ContainsKey("delay") && firstDefense.eventData["delay"] is float) {
                var startTime = firstDefense.StepStartTime;
                return startTime + (float) firstDefense.eventData["delay"];
            }
            return 0;
        }
    }

    public void ShowMission() {
        scenario.ShowMission();
    }

    public void Orchestrate(float deltaTime) {
        var survivorCount = GameState.Instance.allObjects.GetAllObjectsOfType<Survivor>(AllObjects.GameObjectType.Creature).Count();
        // When exactly one survivor is left, is not hungry, there is water in the inventory and no
        // rescuedefense event is running, the achievement flag is set and a rescuedefense launch
        // is queued.
        if (survivorCount == 1) {
            if (activeEvents.Where(x => x.Type.Id == "rescuedefense").Count() == 0) {
                var createture = GameState.Instance.allObjects.GetAllObjectsOfType<Survivor>(AllObjects.GameObjectType.Creature).First();
                if (!createture.Hungry && GameState.Instance.inventory.GetItemCount("water") > 0) {
                    GameState.Instance.achievementsManager.singleSurvivorRemained = true;
                    LaunchEvent("rescuedefense");
                }
            }
        }

        // A pending event starts only in a call where no running event advanced a step.
        if (!AdvanceEvents()) {
            StartRandomEvents();
        }

        OrchestrateScenario();

        // Queues may call LaunchEvent here, so what they trigger starts in a later Orchestrate
        // call.
        foreach (var queue in eventQueues.Values) {
            queue.AdvanceTime(deltaTime);
        }

        GameState.Instance.awareness.Simulate(deltaTime);
    }

    /// <summary>
    /// An unknown queue id is logged and ignored; EnableEvents and DisableEvents handle it the same
    /// way.
    /// </summary>
    public void SetEventScore(string queue, float score) {
        if (!eventQueues.ContainsKey(queue)) {
            Debug.LogErrorFormat("No such event queue '{0}'", queue);
            return;
        }

        eventQueues[queue].SetEventScore(score);
    }

    public void EnableEvents(string queue) {
        if (!eventQueues.ContainsKey(queue)) {
            Debug.LogErrorFormat("No such event queue '{0}'", queue);
            return;
        }

        eventQueues[queue].EnableEvents();
    }

    public void DisableEvents(string queue) {
        if (!eventQueues.ContainsKey(queue)) {
            Debug.LogErrorFormat("No such event queue '{0}'", queue);
            return;
        }

        eventQueues[queue].DisableEvents();
    }

    /// <summary>
    /// Iterating backwards keeps RemoveAt from shifting entries not yet visited. Each event is
    /// removed before EventCancelled is called, and pending events are not touched.
    /// </summary>
    public void CancelEvents(Func<RandomEvent, bool> filter) {
        for (var i = activeEvents.Count - 1; i >= 0; i--) {
            if (filter(activeEvents[i])) {
                var randomEvent = activeEvents[i];
                activeEvents.RemoveAt(i);
                randomEvent.EventCancelled();
            }
        }
    }

    public void CancelEvent(RandomEvent randomEvent) {
        Debug.Log("Ending event: " + randomEvent.Type.Id);
        activeEvents.Remove(randomEvent);
        randomEvent.EventCancelled();
    }

    /// <summary>
    /// Returns the queued RandomEvent, which has not been started yet.
    /// </summary>
    public RandomEvent LaunchEvent(string eventId) {
        Utils.DebugTime("Launching event: " + eventId);

        return SetEventToStart(eventId);
    }

    /// <summary>
    /// The result is evaluated lazily over the live list, so enumerate it before activeEvents
    /// changes.
    /// </summary>
    public IEnumerable<RandomEvent> GetActiveEvents(EventType eventType) {
        return activeEvents.Where(x => x.Type == eventType);
    }

    private void OrchestrateScenario() {
        scenario.OrchestrateScenario();
    }

    /// <summary>
    /// Saved queues whose type no longer exists are dropped and new types get fresh queues, while
    /// existing queues keep their state. Keys are copied first because removing entries while
    /// enumerating the dictionary would throw.
    /// </summary>
    private void InitializeQueues() {
        if (eventQueues == null) {
            eventQueues = new Dictionary<string, EventQueue>();
        }

        var queueIds = new List<string>(eventQueues.Keys);
        foreach (var queueId in queueIds) {
            if (!EntityTypeGetter<EventQueueType>.HasEntity(queueId)) {
                eventQueues.Remove(queueId);
            }
        }

        foreach (var queueName in EventQueueType.AllTypes) {
            if (!eventQueues.ContainsKey(queueName)) {
                eventQueues[queueName] = new EventQueue(queueName);
            }
        }
    }

    public RandomEvent SpawnDefenseSpawner() {
        return LaunchEvent("futuredefense");
    }

    public RandomEvent SpawnDefenseMission() {
        return LaunchEvent("basedefense");
    }

    public RandomEvent SpawnRescueMission() {
        return LaunchEvent("rescue");
    }

    /// <summary>
    /// Queue reconciliation runs before each queue's OnGameLoaded, so newly added queues get that
    /// call too.
    /// </summary>
    public void OnGameLoaded() {
        scenario.OnGameLoaded();
        InitializeQueues();
        foreach (var eventQueue in eventQueues.Values) {
            eventQueue.OnGameLoaded();
        }

        EventDispatch.onCleanupBeforeLoad += CleanupBeforeLoad;

        foreach (var randomEvent in activeEvents) {
            Debug.LogWarningFormat("Active event {0}", randomEvent.GetType().ToString());
        }
    }

    void CleanupBeforeLoad() {
        EventDispatch.onCleanupBeforeLoad -= CleanupBeforeLoad;
    }

    private RandomEvent SetEventToStart(string eventType) {
        var eventObject = new RandomEvent(eventType);
        eventsToActivate.Add(eventObject);
        return eventObject;
    }

    /// <summary>
    /// Takes the oldest pending event. If an event of its type is already active, it is discarded
    /// rather than re-queued.
    /// </summary>
    private bool StartRandomEvents() {
        if (eventsToActivate.Count > 0) {
            var eventObject = eventsToActivate[0];
            eventsToActivate.RemoveAt(0);
            if (eventObject.Type.IsActive()) {
                return false;
            }
            activeEvents.Add(eventObject);
            eventObject.StartEvent();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Stops at the first event whose CheckAdvanceStep reports a change, so earlier entries in the
    /// list take priority.
    /// </summary>
    private bool AdvanceEvents() {
        foreach (var eventObject in activeEvents) {
            if (eventObject.CheckAdvanceStep()) {
                return true;
            }
        }
        return false;
    }
}
