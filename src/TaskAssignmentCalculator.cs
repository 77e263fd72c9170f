/*
 * Greedily matches survivors to tasks in rounds. CalculateAssignments keeps survivors that
 * IsSurvivorAvailableForTasks accepts and tasks that are Available. Each round, every survivor
 * proposes pairings from its highest-priority group that has doable ones, and survivors with no
 * usable pairing drop out. Candidates are sorted by task priority and then by total time, and each
 * task and survivor is taken at most once per round, with claimed objects recorded in
 * usedRegionObjects. Winners are removed and rounds repeat until survivors or tasks run out, no
 * candidates remain, or 1000 rounds pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TaskAssignmentCalculator
{
    /// <summary>
    /// Objects claimed by one-task-per-object assignments. Nothing here clears the set, so claims
    /// accumulate across calls on the same instance.
    /// </summary>
    private HashSet<RegionObject> usedRegionObjects =  new HashSet<RegionObject>();

    public TaskAssignmentCalculator(){
    }

    public List<TaskAssignment> CalculateAssignments(IEnumerable<Survivor> allSurvivors, Dictionary<string, List<TaskBase>> tasks)
    {
        List<Survivor> availableSurvivors = new List<Survivor>(allSurvivors.Cast<Survivor>().Where(survivor => IsSurvivorAvailableForTasks(survivor)));
        Dictionary<string, List<TaskBase>> availableTasks = GetAvailableTasks(tasks);
        List<TaskAssignment> taskAssignments = new List<TaskAssignment>();

        int loopCount = 0;
        while (availableSurvivors.Count > 0 && availableTasks.Count > 0)
        {
            loopCount++;
            // A hard cap of 1000 rounds; the loop is abandoned with an error log.
            if (loopCount > 1000)
            {
                Debug.LogError("More than 1000 iterations, breaking");
                break;
            }

            List<TaskAssignment> potentialAssignments = new List<TaskAssignment>();
            List<Survivor> survivorsToRemove = new List<Survivor>();

            // Get all potential survivor-task assignments
            foreach (Survivor survivor in availableSurvivors)
            {
                IEnumerable<TaskAssignment> survivorPotentialAssignments = GetHighestPriorityAssignments(survivor, availableTasks);
                // A survivor with no usable pairing is dropped for the rest of this calculation.
                if (survivorPotentialAssignments.IsEmpty())
                {
                    survivorsToRemove.Add(survivor);
                    continue;
                }

                // Pairings whose object is already claimed are excluded before the round is
                // ranked.
                potentialAssignments.AddRange(survivorPotentialAssignments.Where(x => IsObjectAvailable(x)));
            }

            foreach (Survivor survivor in survivorsToRemove)
            {
                availableSurvivors.Remove(survivor);
            }

            // Exit loop if no assignments found
            if (potentialAssignments.Count == 0)
            {
                // Stops once no remaining survivor has a usable pairing.
                break;
            }

            // Find best assignments based on highest priority
            // and fastest time
            List<TaskAssignment> bestAssignments = GetBestAssignments(potentialAssignments);

            // Remove assigned
            RemoveAssigned(availableTasks, availableSurvivors, bestAssignments);

            // Put best assignments to approved list
            taskAssignments.AddRange(bestAssignments);
        }

        return taskAssignments;
    }

    private Dictionary<string, List<TaskBase>> GetAvailableTasks(Dictionary<string, List<TaskBase>> tasks)
    {
        Dictionary<string, List<TaskBase>> availableTasks = new Dictionary<string, List<TaskBase>>();

        foreach (string key in tasks.Keys)
        {
            // Groups with no available task are left out entirely.
            List<TaskBase> availableGroupTasks = new List<TaskBase>(tasks[key].Cast<TaskBase>().Where(task => task.Available));

            if (availableGroupTasks.Count > 0)
            {
                availableTasks[key] = availableGroupTasks;
            }
        }

        return availableTasks;
    }

    private IEnumerable<TaskAssignment> GetHighestPriorityAssignments(Survivor survivor, Dictionary<string, List<TaskBase>> tasks)
    {
        foreach (string taskGroup in survivor.TaskGroupIdsByPriority)
        {
            // RemoveAssigned leaves emptied lists in place, so an empty group is skipped here as
            // well as a missing one.
            if (!tasks.ContainsKey(taskGroup) || tasks[taskGroup].Count == 0)
            {
                continue;
            }

            // Get potential assignments for survivor
            IEnumerable<TaskAssignment> potentialAssignments = tasks[taskGroup].Select(x => new TaskAssignment(survivor, x, usedRegionObjects)).Where(x => x.IsDoable);

            if (potentialAssignments.IsEmpty())
            {
                continue;
            }

            // Check whether energy/nutrition is included in any of them
            IEnumerable<TaskAssignment> sufficientNeeds = potentialAssignments.Where(x => !x.NotEnoughEnergy).Where(x => !x.NotEnoughNutrition);

            if (sufficientNeeds.IsEmpty())
            {
                // If no assignment leaves enough time to complete the task, look for a bed or food
                TaskAssignment ta = potentialAssignments.OrderBy(x => x.TotalPerformTime).First();

                if (ta.NotEnoughEnergy)
                {
                    survivor.SearchForBed();
                }

                if (ta.NotEnoughNutrition)
                {
                    survivor.SearchForFood();
                }
            }

            // The first group with any doable pairing settles the result, even when
            // sufficientNeeds is empty; lower-priority groups are never tried, and the caller
            // drops the survivor.
            return sufficientNeeds;
        }

        return new List<TaskAssignment>();
    }

    private List<TaskAssignment> GetBestAssignments(List<TaskAssignment> potentialAssignments)
    {
        // Ascending order, so lower Priority values win, and ties go to the quickest pairing.
        IEnumerable<TaskAssignment> sortedAssignments = potentialAssignments.OrderBy(x => x.Task.Priority).ThenBy(x => x.TotalPerformTime);
        List<TaskAssignment> alreadyAssigned = new List<TaskAssignment>();
        HashSet<TaskBase> assignedTasks = new HashSet<TaskBase>();
        HashSet<Survivor> assignedSurvivors = new HashSet<Survivor>();

        foreach (TaskAssignment assignment in sortedAssignments)
        {
            // Enforces one task per survivor and one survivor per task within a round.
            if (assignedTasks.Contains(assignment.Task) || assignedSurvivors.Contains(assignment.Survivor))
            {
                continue;
            }

            if (assignment.Task.LimitOneTaskOnObject)
            {
                // This check should not be neccessary, but we check it anyway
                if (!IsObjectAvailable(assignment))
                {
                    // Recomputes against the claimed set, which may move the pairing to another
                    // free object of the same task.
                    assignment.RecalcScore(usedRegionObjects);
                    if (!assignment.IsDoable || !IsObjectAvailable(assignment))
                    {
                        continue;
                    }
                }

                // Claims the object so later pairings in this round and later rounds skip it.
                usedRegionObjects.Add(assignment.UsedRegionObject);
            }

            alreadyAssigned.Add(assignment);
            assignedTasks.Add(assignment.Task);
            assignedSurvivors.Add(assignment.Survivor);
        }

        return alreadyAssigned;
    }

    private float TasksTotalPerformTime(List<TaskAssignment> assignments)
    {
        // Null gives MaxValue; otherwise the result is the sum of each assignment's
        // TotalPerformTime.
        if (assignments == null)
        {
            return float.MaxValue;
        }

        float totalTime = 0;

        foreach (TaskAssignment assignment in assignments)
        {
            totalTime += assignment.TotalPerformTime;
        }

        return totalTime;
    }

    private void RemoveAssigned(Dictionary<string, List<TaskBase>> tasks, List<Survivor> survivors, List<TaskAssignment> assignments)
    {
        foreach (TaskAssignment assignment in assignments)
        {
            survivors.Remove(assignment.Survivor);
            // Removes the task from its group's list by GroupId but keeps the list even when it
            // becomes empty.
            tasks[assignment.Task.GroupId].Remove(assignment.Task);
        }
    }

    private void DebugAssignments(List<TaskAssignment> assignments)
    {
        string debug = string.Empty;
        foreach (TaskAssignment assignment in assignments)
        {
            // Builds one line per assignment, survivor name then task name, and logs them
            // together.
            debug += string.Format("{0} assigned to {1}\n", assignment.Survivor.Name, assignment.Task.Name);
        }

        Debug.Log(debug);
    }

    private void DebugTasks(Dictionary<string, List<TaskBase>> tasks)
    {
        string debug = string.Empty;
        foreach (KeyValuePair<string, List<TaskBase>> taskGroup in tasks)
        {
            // Logs each group key as a heading followed by its task names.
            debug += "\n" + taskGroup.Key + ":\n------\n";

            foreach (TaskBase task in taskGroup.Value)
            {
                debug += task.Name + "\n";
            }
        }

        Debug.Log(debug);
    }

    private bool IsObjectAvailable(TaskAssignment assignment)
    {
        // Only tasks limited to one per object compete for objects; others are always available.
        return !assignment.Task.LimitOneTaskOnObject || !usedRegionObjects.Contains(assignment.UsedRegionObject);
    }

    internal static bool IsSurvivorAvailableForTasks(Survivor survivor)
    {
        // Survivors under direct control are never auto-assigned.
        if (survivor.IsCurrentlyDirectControl)
        {
            return false;
        }

        if (survivor.Task == null)
        {
            return true;
        }

        // A manual assignment is kept unless the survivor is hungry or tired.
        if (survivor.Task.manuallyAssigned && !survivor.Hungry
           && !survivor.Tired)
        {
            return false;
        }

        // Survivors flagged for one recalculation, or with more than 60 units of work left, may be
        // reassigned.
        if (survivor.recalcTaskOnce || survivor.Task.WorkLeft > 60)
        {
            return true;
        }

        // Otherwise a survivor is reassignable only if the current task has not started.
        return !survivor.Task.IsStarted;
    }
    
}
