/*
 * Runs one instance of an event through the steps defined by its EventType, which is looked up by
 * id each time Type is read. StartEvent records the game time, computes the type's float variables
 * into eventData and enters the start step. After that, CheckAdvanceStep is polled to move on. An
 * unknown step id or an empty next id hands the event to the orchestrator for cancellation.
 * ResolveText fills {name} placeholders from eventData.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

[Serializable]
public class RandomEvent {

    protected string eventTypeId;
    protected string currentStepId;

    protected float eventStartTime;
    protected float stepStartTime;
    protected bool saved;

    /// <summary>
    /// Holds computed variables for placeholder text; values may be null, which ResolveVariable
    /// renders as empty.
    /// </summary>
    public Dictionary<string, System.Object> eventData = new Dictionary<string, object>();

    public RandomEvent(string eventTypeId)
    {
        this.eventTypeId = eventTypeId;
    }

    public EventType Type
    {
        get
        {
            return EntityTypeGetter<EventType>.GetEntityType(eventTypeId);
        }
    }

    public EventStep CurrentStep
    {
        get
        {
            return Type.GetStep(currentStepId);
        }
    }

    public float EventStartTime
    {
        get
        {
            return eventStartTime;
        }
    }

    public float StepStartTime
    {
        get
        {
            return stepStartTime;
        }
    }

    public void StartEvent()
    {
        eventStartTime = GameManager.Instance.TimeManager.GameTime;
        GenerateVars();
        StartStep(Type.StartStep);
    }


    public void StartStep(string stepId)
    {
        Utils.DebugTime("Starting step: " + stepId);

        EventStep step = Type.GetStep(stepId);
        if (step == null)
        {
            GameState.Instance.orchestrator.CancelEvent(this);
            return;
        }

        if (step.SaveOnStart && !saved)
        {
            // currentStepId still holds the previous step here, so the log names the step being
            // left.
            Utils.DebugTime("Autosaving on event {0} step {1}", Type.Id, currentStepId);
            saved = true;
            GameManager.Instance.AutoSave();
        }

        saved = false;
        // The new step becomes current before ShowMessage and PerformAction, so they see the
        // updated CurrentStep and stepStartTime.
        currentStepId = stepId;
        stepStartTime = GameManager.Instance.TimeManager.GameTime;
        step.ShowMessage(this);
        step.PerformAction(this);
    }

    /// <summary>
    /// Returns true whenever the step reported an advance, including when that advance ends the
    /// event.
    /// </summary>
    public bool CheckAdvanceStep()
    {
        String nextStepId;
        if (CurrentStep.CheckAdvance(this, out nextStepId))
        {
            if (!String.IsNullOrEmpty(nextStepId))
            {
                StartStep(nextStepId);
            }
            else
            {
                GameState.Instance.orchestrator.CancelEvent(this);
            }
            return true;
        }
        return false;
    }

    public void EventCancelled()
    {
        CurrentStep.StepCancelled(this);
    }

    public string ResolveText(string txt)
    {
        // Captures a brace group ending at the end of the text or before a non-brace character.
        // For "Found {n} items", the group "{n}" is trimmed to "n" and every occurrence is
        // replaced with its value.
        string patternUnqBraces = "({[^}]+}+)(?:$|[^}])";
        for (Match m = Regex.Match(txt, patternUnqBraces); m.Success; m = m.NextMatch())
        {
            for (int i = 1; i < m.Groups.Count; i++)
            {
                txt = txt.Replace(m.Groups[i].Value, ResolveVariable(m.Groups[i].Value.Trim("{}".ToCharArray())));
            }
        }
        return txt;
    }

    private void GenerateVars()
    {
        foreach (var varName in Type.FloatVars.Keys)
        {
            // Variables are computed once, at event start, before the first step runs.
            eventData[varName] = FormulaUtils.CalculateFormula(Type.FloatVars[varName], FormulaUtils.GetExtraParamsFromEvent(this));
        }
    }

    private string ResolveVariable(string var)
    {
        // An unknown name logs an error and renders as "N/A" rather than throwing.
        if (!eventData.ContainsKey(var))
        {
            Debug.LogErrorFormat("Can't find value for variable {0} in event {1} step {2}", var, Type.Id, CurrentStep.Id);
            return "N/A";
        }

        if (eventData[var] == null)
        {
            return String.Empty;
        }
        return eventData[var].ToString();
    }
}
