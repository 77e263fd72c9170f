/*
 * Tracks progress on a task with a fixed work cost and runs a configured action when that cost is
 * met. PerformWork scales raw work by the doer's skill, adds it to workDone, trains the skill and
 * notifies the task list. Once nothing is left it calls ActionUtils.PerformAction with
 * PerformObject and completes on success; on failure it zeroes progress so the full cost must be
 * worked again. Cancelling runs the cancel action with no doer. CanPerformTask adds one key/value
 * restriction check per entry on top of the base rules.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable()]
public abstract class GenericTask : TaskBase
{
    protected TaskAction cancelAction;
    protected TaskAction action;
    protected float workDone;
    protected float workCost;
    protected Dictionary<string, string> restrictions;

    protected string sprite;

    public GenericTask(string groupId, TaskAction action, TaskAction cancelAction, float workCost, string label, Dictionary<string, string> restrictions, string sprite = null)
        : base(groupId, label)
    {
        this.action = action;
        this.cancelAction = cancelAction;
        this.workCost = workCost;
        this.sprite = sprite;
        // In config mode the work cost passed in is ignored and replaced by 3.0.
        if (ConfigUtils.ConfMode) this.workCost = 3.0f;
        this.restrictions = restrictions;
    }

    #region implemented abstract members of TaskBase

    public override float WorkLeft
    {
        // Can go negative when the last chunk overshoots, e.g. cost 10 and done 12 gives -2.
        get { return workCost - workDone; }
    }

    public override float PercentComplete
    {
        // Not clamped, so an overshoot reports above 1, e.g. 12 / 10 = 1.2.
        get { return workDone / workCost; }
    }
        
    public override string Sprite
    {
        get { return string.IsNullOrEmpty(sprite) ? base.Sprite : sprite; }
    }

    public override bool PerformWork(Survivor doer, float work)
    {
        float doneWork = doer.GetSkillModifiedWorkDone(work, Skillset);
        workDone += doneWork;
        GainSkill(doer, doneWork);

        GameState.Instance.tasks.TaskUpdated();

        // Uses <= rather than == because skill-scaled chunks rarely land exactly on the cost.
        if (WorkLeft <= 0)
        {
            bool success = PerformAction(action, doer);
            if (success)
            {
                TaskComplete();
            }
            else
            {
                // A failed action discards all progress, so the whole workCost must be done again
                // before the next attempt.
                workDone = 0;
            }
            // True means the work phase ended, whether or not the action succeeded.
            return true;
        }
        return false;
    }

    public override void TaskCancelled()
    {
        base.TaskCancelled();
        // The cancel action always receives a null doer.
        PerformAction(cancelAction, null);
    }
        
    public override bool CanPerformTask(Survivor survivor)
    {
        if (!base.CanPerformTask(survivor))
        {
            return false;
        }

        // The dictionary must be non-null; an empty one adds no extra conditions.
        foreach (KeyValuePair<string, string> restriction in restrictions)
        {
            if (!survivor.DoesMeetRestriction(restriction.Key, restriction.Value))
            {
                return false;
            }
        }
        return true;
    }

    #endregion

    protected bool PerformAction(TaskAction action, Survivor doer)
    {
        if (action == null)
        {
            // A missing action counts as success, so a task with no action completes when its work
            // is done and a null cancelAction does nothing.
            return true;
        }
                
        try
        {
            return ActionUtils.PerformAction<bool>(action, PerformObject, doer, this);            
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            // An exception is logged and treated as success, so a throwing action still lets the
            // task complete.
            return true;
        }
    }
}
