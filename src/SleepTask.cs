/*
 * A private needs task in which a survivor sleeps on a base-region bed until energy is full. Each
 * tick regenerates energy and heals at configured per-second rates. Progress is read live from the
 * survivor rather than stored. WorkLeft is missing energy divided by the rate. PercentComplete
 * compares current energy with startEnergy, which is captured in the constructor and captured
 * again in TaskStarted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable()]
public class SleepTask : TaskBase
{

    private float startEnergy;

    public SleepTask(Survivor survivor) : base(ConfigConstants.TaskGroupNeeds,
              string.Format("{0} Sleep", survivor.Name))
    {
        privateSurvivorUid = survivor.Uid;
        // An initial snapshot; TaskStarted overwrites it because energy can fall between queuing
        // and starting.
        this.startEnergy = survivor.Energy;
    }

    #region implemented abstract members of TaskBase

    public override float WorkLeft
    {
        get
        {
            // For example, max 100, energy 70 and 2 per second gives 15 seconds.
            return (PrivateTaskSurvivor.MaxEnergy - PrivateTaskSurvivor.Energy) / EnergyPerSecond;
        }
    }

    public override float PercentComplete
    {
        get
        {
            // Clamped at 0 for when energy is below the snapshot. For example, start 40, now 70,
            // max 100 gives 1 - 30/60 = 0.5.
            return Mathf.Max(0f, 1f - (PrivateTaskSurvivor.MaxEnergy - PrivateTaskSurvivor.Energy) / (PrivateTaskSurvivor.MaxEnergy - startEnergy));
        }
    }

    public override object PerformObject
    {
        get
        {
            return AssignedTo;
        }
    }

    public override int PerformDistance
    {
        get
        {
            return 0;
        }
    }

    public override string WorkAnimation
    {
        get
        {
            return "Sleeping";
        }
    }

    public override string WorkWeaponPrefab
    {
        get
        {
            return string.Empty;
        }
    }

    public override MapPosition FacingPosition
    {
        get
        {
            // Faces the tile to the left of the survivor (x - 1), or the display position when
            // nobody is assigned.
            return AssignedTo == null ? DisplayPosition : MapPosition.Position(AssignedTo.MapPosition.x - 1, AssignedTo.MapPosition.y);
        }
    }

    public override string Sound
    {
        get
        {
            return null;
        }
    }

    public override bool SoundLoop
    {
        get
        {
            return false;
        }
    }

    #endregion

    public override Dictionary<MapPosition, RegionObject> GetTaskPosition(Survivor doer)
    {
        Dictionary<MapPosition, RegionObject> possiblePositions = new Dictionary<MapPosition, RegionObject>();

        // Every tile of each available bed in the base region is a candidate position.
        foreach (RegionObject regionObject in GameState.Instance.regions.BaseRegion.objects.GetObjectsOfType(ConfigConstants.ObjectBed))
        {
            if (!IsObjAvailableForTask(regionObject))
            {
                continue;
            }

            foreach (MapPosition position in regionObject.TilePositions)
            {
                possiblePositions[position] = regionObject;
            }
        }

        return possiblePositions;
    }

    public override bool PerformWork(Survivor doer, float work)
    {
        doer.Regenerate(EnergyPerSecond * work);
        // Health is restored alongside energy on every tick.
        doer.Heal(HealthPerSecond * work);

        GameState.Instance.tasks.TaskUpdated();

        // Completes only when energy reaches MaxEnergy exactly, making WorkLeft 0.
        if (WorkLeft == 0)
        {
            TaskComplete();
            return true;
        }
        return false;
    }

    public override void TaskStarted()
    {
        base.TaskStarted();
        this.startEnergy = PrivateTaskSurvivor.Energy;
    }

    private static float EnergyPerSecond
    {
        get
        {
            return float.Parse(ConfigUtils.GeneralConfig.GetValue(ConfigConstants.EnergyPerSecondSleep));
        }
    }

    private static float HealthPerSecond
    {
        get
        {
            return float.Parse(ConfigUtils.GeneralConfig.GetValue(ConfigConstants.HealPerSecondSleep));
        }
    }
}
