/*
 * Scores one survivor–task pairing for the assignment calculator. On construction and on
 * RecalcScore it checks who owns a private task and collects the task's candidate positions, minus
 * objects already claimed. It then pathfinds to the nearest one within PerformDistance and sums
 * travel time and skill-adjusted work time into TotalPerformTime. For tasks outside "needs" that
 * the survivor does not already hold, it flags NotEnoughNutrition or NotEnoughEnergy when a
 * threshold would be reached before the work is done, unless a matching eat or sleep task already
 * exists. When IsDoable is false the pairing must be ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable()]
public class TaskAssignment
{
    private MapPosition performPosition;

    private Dictionary<MapPosition, RegionObject> possiblePositions;

    private bool isDoable = true;

    public TaskAssignment(Survivor survivor, TaskBase task, HashSet<RegionObject> usedRegionObjects)
    {
        this.Survivor = survivor;
        this.Task = task;

        CalculateScore(usedRegionObjects);
    }

    public Survivor Survivor { get; private set; }

    public TaskBase Task { get; private set; }

    public float TotalPerformTime { get; private set; }

    public bool IsDoable { get { return isDoable; } }

    public MapPosition PerformPosition { get { return performPosition; } }

    /// <summary>
    /// Meaningful only when doable; the Dictionary indexer throws on a null or absent
    /// performPosition.
    /// </summary>
    public RegionObject UsedRegionObject { get { return possiblePositions[performPosition]; } }

    public bool NotEnoughNutrition { get; private set; }

    public bool NotEnoughEnergy { get; private set; }

    /// <summary>
    /// Needs at or above 75% of their maximum are treated as full and skip the time check.
    /// </summary>
    private static float FullNeedsThreshold = 0.75f;

    public void RecalcScore(HashSet<RegionObject> usedRegionObjects)
    {
        // These must be reset because CalculateScore's early returns leave them untouched, and a
        // previous run may have set isDoable to false.
        isDoable = true;
        performPosition = null;
        TotalPerformTime = 0;
        CalculateScore(usedRegionObjects);
    }

    private void CalculateScore(HashSet<RegionObject> usedRegionObjects)
    {
        NotEnoughNutrition = NotEnoughEnergy = false;

        // A private task belonging to another survivor can never be done by this one.
        if (Task.PrivateTaskSurvivor != null && Task.PrivateTaskSurvivor != Survivor)
        {
            isDoable = false;
            return;
        }

        Dictionary<MapPosition, RegionObject> tempPositions = Task.GetTaskPosition(Survivor);
        // A null set means no objects are excluded.
        if (usedRegionObjects == null)
        {
            possiblePositions = tempPositions;
        }
        else
        {
            possiblePositions = new Dictionary<MapPosition, RegionObject>();
            foreach (KeyValuePair<MapPosition, RegionObject> position in tempPositions)
            {
                // Drops positions whose object has already been claimed for a one-task-per-object
                // assignment.
                if (usedRegionObjects.Contains(position.Value))
                {
                    continue;
                }
                possiblePositions.Add(position.Key, position.Value);
            }
        }

        if (possiblePositions.Count() == 0)
        {
            isDoable = false;
            return;
        }

        // Returns the path and the chosen target among all candidates; null means none is
        // reachable.
        AstarPathCalculator.AstarResult result = GameState.Instance.regions.BasePaths.GetPath(Survivor.MapPosition, possiblePositions.Keys, Task.PerformDistance, true);
        if (result == null)
        {
            isDoable = false;
            return;
        }

        performPosition = result.chosenTarget;

        float totalPathDistance = 0f;
        MapPosition lastPathPosition = Survivor.MapPosition;
        for (int i = 0; i < result.path.Count; i++)
        {
            // Sums the distance of each path step from the previous point, starting at the
            // survivor's own position.
            totalPathDistance += Utils.GetDistanceMultiplied(lastPathPosition, result.path[i], 141) / 100f;
            lastPathPosition = result.path[i];
        }

        // Travel time is distance over top speed, e.g. 10 units at speed 2 gives 5 seconds.
        float totalTravelTime = totalPathDistance / Survivor.MaxSpeed;

        float workPerSecond = Survivor.GetSkillModifiedWorkDone(1, Task.Skillset);
        // Work time is WorkLeft over skill-adjusted work per second, e.g. 30 at 1.5 per second
        // gives 20 seconds.
        float workTime = Task.WorkLeft / workPerSecond;

        float totalTime = workTime + totalTravelTime;
        TotalPerformTime = totalTime;

        // Needs tasks skip this check.
        if (Task.GroupId != "needs")
        {
            bool isAssigned = Task.AssignedTo == Survivor;
            bool hasFullNeeds = Survivor.Nutrition >= Survivor.MaxNutrition * FullNeedsThreshold;
            bool hasFullEnergy = Survivor.Energy >= Survivor.MaxEnergy * FullNeedsThreshold;
            // Seconds until hunger, e.g. nutrition 50, threshold 20 and rate 0.5 gives 60; the
            // tiredness line below works the same way.
            float timeLeftToBeThreatened = (Survivor.Nutrition - global::Survivor.HungryThreshold) / global::Survivor.HungerRate;
            float timeLeftToBeExhausted = (Survivor.Energy - global::Survivor.TiredThreshold) / global::Survivor.EnergyDrain;

            if (!isAssigned)
            {
                // The margin is travel plus the shorter of travel and work time. For example,
                // travel 10 and work 100 give 20, so a survivor who gets hungry in 15 seconds is
                // flagged.
                if (!hasFullNeeds && timeLeftToBeThreatened < totalTravelTime + Mathf.Min(totalTravelTime, workTime))
                {
                    NotEnoughNutrition = true;

                    // An existing EatTask for this survivor clears the flag, since food is already
                    // on the way.
                    if (GameState.Instance.tasks.HasTaskOfType<EatTask>(ConfigConstants.TaskGroupNeeds, Survivor))
                    {
                        NotEnoughNutrition = false;
                    }
                }

                if (!hasFullEnergy && timeLeftToBeExhausted < totalTravelTime + Mathf.Min(totalTravelTime, workTime))
                {
                    NotEnoughEnergy = true;

                    if (GameState.Instance.tasks.HasTaskOfType<SleepTask>(ConfigConstants.TaskGroupNeeds, Survivor))
                    {
                        NotEnoughEnergy = false;
                    }
                }
            }
        }
    }
}
