/*
 * Builds up a score over game time for one configured queue type. Each time the score reaches the
 * type's threshold, it picks one of the type's events by weighted chance and passes it to the
 * orchestrator's LaunchEvent. Per-event running scores in currentScores carry over between picks,
 * so a just-chosen event is pushed back and events that keep being passed over gain weight.
 * Nothing accumulates while eventsOn is false or before the type's StartTime.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

[Serializable]
public class EventQueue {
    public EventQueue(string id) {
        typeId = id;
        eventScore = 0;
        // Type resolves through typeId, so typeId must be assigned before this line and before
        // InitializeChances.
        eventsOn = Type.StartsOn;
        InitializeChances();
    }

    private string typeId;

    public EventQueueType Type {
        get { return EntityTypeGetter<EventQueueType>.GetEntityType(typeId); }
    }

    public void PrintDebug() {
        var builder = new StringBuilder();
        builder.AppendFormat("Score: {0}, Required: {1}\n", eventScore, Type.RequiredEventScore);
        foreach (var pair in currentScores) {
            builder.AppendFormat("Event {0} score = {1}\n", pair.Key, pair.Value);
        }
        foreach (var eventId in Type.Events) {
            builder.AppendFormat("Event {0} chance = {1}\n", eventId, Type.GetEventChance(eventId));
        }
    }

    private float eventScore;
    private bool eventsOn;
    private Dictionary<string, float> currentScores = new Dictionary<string, float>();

    public void AdvanceTime(float deltaTime) {
        if (!eventsOn || GameManager.Instance.TimeManager.GameTime < Type.StartTime) {
            return;
        }

        // Example: with ScorePerSec 2 and RequiredEventScore 10 the queue fires after five seconds
        // of game time. The score then resets to 0, so any overshoot is dropped, and a trigger
        // that finds no eligible event still uses up the score.
        eventScore += Type.ScorePerSec * deltaTime;
        if (eventScore >= Type.RequiredEventScore) {
            TriggerRandomEvent();
            eventScore = 0;
        }
    }

    public void SetEventScore(float score) {
        eventScore = score;
        Debug.LogFormat("Setting event score to: {0}/{1}", score, Type.RequiredEventScore);
    }

    public void EnableEvents() {
        eventsOn = true;
    }

    public void DisableEvents() {
        eventsOn = false;
    }

    private void InitializeChances() {
        currentScores = new Dictionary<string, float>();
        foreach (var eventId in Type.Events) {
            currentScores[eventId] = 0;
        }
    }

    private void TriggerRandomEvent() {
        var eventId = GetRandomEvent();
        if (eventId == null) {
            return;
        }
        GameState.Instance.orchestrator.LaunchEvent(eventId);
    }

    /// <summary>
    /// Each eligible event (chance above 0 and its EventType meeting its condition) gains its
    /// chance. Only events with a positive running score become candidates, weighted by that score,
    /// and the winner loses the summed chance of all eligible events. Example: A has chance 1 and B
    /// chance 3, both at 0. They become 1 and 3; an r below 1 picks A, which drops to 1-4 = -3 and
    /// sits out the next three picks while B wins each time.
    /// </summary>
    private string GetRandomEvent() {
        float totalChance = 0;
        float totalCurrentScore = 0;

        List<string> events = new List<string>();
        foreach (var eventId in Type.Events) {
            float thisChance = Type.GetEventChance(eventId);
            if (thisChance <= 0)
                continue;
            if (!EntityTypeGetter<EventType>.GetEntityType(eventId).MeetsCondition)
                continue;

            currentScores[eventId] += thisChance;
            totalChance += thisChance;

            if (currentScores[eventId] > 0) {
                events.Add(eventId);
                totalCurrentScore += currentScores[eventId];
            }
        }

        if (events.Count == 0)
            return null;

        // Subtracting each candidate's score from r in turn selects each with probability equal to
        // its score over totalCurrentScore.
        float r = UnityEngine.Random.value * totalCurrentScore;
        foreach (var eventId in events) {
            if (r < currentScores[eventId]) {
                currentScores[eventId] -= totalChance;
                return eventId;
            }

            r -= currentScores[eventId];
        }

        Debug.LogError("Didn't choose any random event. this shouldn't happen");
        return events[0];
    }

    /// <summary>
    /// Running scores are reset to zero when the save predates the current build, which also
    /// creates entries for every event currently listed on the type.
    /// </summary>
    public void OnGameLoaded() {
        if (GameManager.Instance.SaveGameVersion < ConfigUtils.VersionBuildNumber) {
            InitializeChances();
        }
    }
}
