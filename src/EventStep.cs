/*
 * Represents one configured step of an event type: its notification text and sprite, an optional
 * action, the ordered conditions that decide whether and where the event moves on, and the choices
 * offered in the notification. ShowMessage pops the notification, PerformAction runs the action
 * and CheckAdvance tests for a transition, each given the RandomEvent that holds the state. A
 * choice the player picks is paid for from the inventory and recorded in the event's eventData
 * under selectedoption.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventStep {
    public EventStep(EventType eventType, string id, ConfigEntity config) {
        Id = id;
        this.eventType = eventType;

        // Without a title or text entry, the key defaults to events.<event type id>.<step
        // id>.title or .text, and string.Empty is passed as the lookup default.
        NotificationTitle = TextUtils.GetTextOrDefault(config.GetValueOrDefault("title", string.Format("events.{0}.{1}.title", eventType.Id, Id)), string.Empty);
        NotificationText = TextUtils.GetTextOrDefault(config.GetValueOrDefault("text", string.Format("events.{0}.{1}.text", eventType.Id, Id)), string.Empty);
        // Falls back to the event type's sprite when the step sets none.
        NotificationSprite = config.GetValueOrDefault(ConfigConstants.PropertySprite, eventType.NotificationSprite);
        // bool.Parse accepts only true or false (case-insensitive), so any other config value
        // throws here.
        SaveOnStart = bool.Parse(config.GetValueOrDefault(ConfigConstants.PropertySaveOnStart, "false"));

        if (config.HasChild(ConfigConstants.PropertyAction)) {
            // Create can return null, leaving Action null; PerformAction then does nothing.
            Action = EventStepAction.Create(this, config.GetChild(ConfigConstants.PropertyAction));
        }

        AdvanceConditions = new List<EventStepAdvanceCondition>();
        if (config.HasChild(ConfigConstants.PropertyNext)) {
            var conditions = config.GetChild(ConfigConstants.PropertyNext);
            // Conditions are kept in the order ChildNames yields, and that order matters because
            // CheckAdvance uses the first one that passes.
            foreach (var conditionId in conditions.ChildNames) {
                AdvanceConditions.Add(new EventStepAdvanceCondition(this, conditionId, conditions.GetChild(conditionId)));
            }
        }

        branchChoices = new Dictionary<string, EventBranchChoice>();
        if (config.HasChild(ConfigConstants.PropertyChoices)) {
            var options = config.GetChild(ConfigConstants.PropertyChoices);
            // The dictionary allows lookup by id, while breanchChoicesOrder keeps the same choices
            // in insertion order for the popup.
            foreach (var optionId in options.ChildNames) {
                branchChoices[optionId] = new EventBranchChoice(this, optionId, options.GetChild(optionId));
                breanchChoicesOrder.Add(branchChoices[optionId]);
            }
        }
    }

    public string Id { get; protected set; }
    public string NotificationTitle { get; protected set; }
    public string NotificationText { get; protected set; }
    public string NotificationSprite { get; protected set; }

    public bool SaveOnStart { get; protected set; }

    public EventStepAction Action { get; protected set; }

    public List<EventStepAdvanceCondition> AdvanceConditions { get; protected set; }

    protected EventType eventType;
    public EventType EventType {
        get { return eventType; }
    }

    private Dictionary<string, EventBranchChoice> branchChoices;
    private List<EventBranchChoice> breanchChoicesOrder = new List<EventBranchChoice>();

    public void StepCancelled(RandomEvent randomEvent) {
    }

    /// <summary>
    /// With no conditions the step always advances with nextStep null. Otherwise the first passing
    /// condition decides, and its SelectNextStep may also return null. A false result means the
    /// event stays on this step.
    /// </summary>
    public bool CheckAdvance(RandomEvent randomEvent, out string nextStep) {
        nextStep = null;
        if (AdvanceConditions.Count == 0) {
            return true;
        }

        foreach (var condition in AdvanceConditions) {
            if (condition.CheckCondition(randomEvent)) {
                nextStep = condition.SelectNextStep(randomEvent);
                return true;
            }
        }

        return false;
    }

    public void ShowMessage(RandomEvent randomEvent) {
        // Clearing selectedoption before the popup keeps a value from before this popup from being
        // read as the answer to this step.
        randomEvent.eventData["selectedoption"] = string.Empty;
        var message = randomEvent.ResolveText(NotificationText);
        if (!string.IsNullOrEmpty(NotificationText) && !string.IsNullOrEmpty(NotificationTitle)) {
			// The popup appears only when both title and text are non-empty, and its callback
			// receives the chosen EventBranchChoice.
			NotificationCenter.PopRandomEvent(NotificationTitle, message, null,
				true, NotificationSprite, randomEvent, null, breanchChoicesOrder, index => OptionSelected(index, randomEvent));
        }
    }

    public void PerformAction(RandomEvent randomEvent) {
        if (Action != null) {
            Action.PerformAction(randomEvent);
        }
    }

    private void OptionSelected(EventBranchChoice branch, RandomEvent randomEvent) {
        // An unavailable branch costs nothing and leaves selectedoption empty.
        if (!branch.IsAvailable(randomEvent)) {
            Debug.LogErrorFormat("Selected branch but not available");
            return;
        }

        var itemsToRemove = branch.CalculateCosts(randomEvent);
        GameState.Instance.inventory.RemoveItems(itemsToRemove, true);
        randomEvent.eventData["selectedoption"] = branch.id;
    }
}
