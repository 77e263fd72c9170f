/*
 * A private needs-group task in which a given survivor heals at an infirmary by spending a fixed
 * stock of medicine. Progress is kept in medicine units. Each PerformWork turns work seconds into
 * health at the configured per-second rate, caps it by the medicine left, heals the doer for what
 * that medicine buys and lowers the stock. WorkLeft and PercentComplete are derived from remaining
 * versus starting medicine. Cancelling returns the unspent whole units to the inventory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable()]
public class HealTask : TaskBase
{
    /// <summary>
    /// Kept as a float so a tick can consume a fraction of a unit; the starting count is always
    /// whole.
    /// </summary>
    private float remainingMedicineCount;
    private float startMedicineCount;

    public HealTask(Survivor survivor, long medicineCount) : base(ConfigConstants.TaskGroupNeeds, string.Format("{0} Heal", survivor.Name))
    {
        // Binds the task to this survivor; TaskAssignment marks it undoable for anyone else.
        privateSurvivorUid = survivor.Uid;
        this.remainingMedicineCount = this.startMedicineCount = medicineCount;
    }

    #region implemented abstract members of TaskBase

    public override float WorkLeft
    {
        get
        {
            // Seconds of work left. For example, if HealPerMedicine were 10, then 2 units give 20
            // health, which takes 4 seconds at 5 per second.
            return RemainingHealAmount / HealthPerSecond;
        }
    }

    public override float PercentComplete
    {
        get
        {
            // Fraction of medicine spent, e.g. start 4 and remaining 1 gives 0.75.
            return 1 - RemainingHealAmount / TotalHealAmount;
        }
    }

    public override object PerformObject
    {
        get
        {
            // The survivor heals themselves, and PerformDistance 0 keeps them on the chosen tile.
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
            // Faces the tile directly above the survivor (y + 1), or the display position when
            // nobody is assigned.
            return AssignedTo == null ? DisplayPosition : MapPosition.Position(AssignedTo.MapPosition.x, AssignedTo.MapPosition.y + 1);
        }
    }

    public override string Sound
    {
        get
        {
            return "sleeping";
        }
    }

    #endregion

    public override Dictionary<MapPosition, RegionObject> GetTaskPosition(Survivor doer)
    {
        Dictionary<MapPosition, RegionObject> possiblePositions = new Dictionary<MapPosition, RegionObject>();

        // Only available infirmaries in the base region count, and each offers only its BottomLeft
        // tile.
        foreach (RectangulareRegionObject regionObject in GameState.Instance.regions.BaseRegion.objects.GetObjectsOfType(ConfigConstants.ObjectInfirmary).Cast<RectangulareRegionObject>())
        {
            if (!IsObjAvailableForTask(regionObject))
            {
                continue;
            }
            possiblePositions[regionObject.BottomLeft] = regionObject;
        }
        return possiblePositions;
    }

    public override bool PerformWork(Survivor doer, float work)
    {
        float healAmount = work * HealthPerSecond;
        // Caps use by the remaining stock. For example, if HealPerMedicine were 10, one second at
        // 5 per second needs 0.5 units; with only 0.2 left, 0.2 is consumed.
        float medicineConsumed = Mathf.Min(healAmount / HealPanelScript.HealPerMedicine, remainingMedicineCount);
        // Health is recomputed from the medicine actually consumed, so the last tick heals less
        // (0.2 units give 2 health in the example above).
        healAmount = medicineConsumed * HealPanelScript.HealPerMedicine;
        doer.Heal(healAmount);

        remainingMedicineCount -= medicineConsumed;

        GameState.Instance.tasks.TaskUpdated();

        // An exact comparison works because the final tick subtracts the remaining count from
        // itself, leaving exactly 0.
        if (WorkLeft == 0)
        {
            TaskComplete();
            return true;
        }
        return false;
    }

    public override void TaskCancelled()
    {
        // The fractional remainder is dropped, e.g. 2.7 units left returns 2 to the inventory.
        GameState.Instance.inventory.AddItems(ConfigConstants.ItemMedicine, Mathf.FloorToInt(remainingMedicineCount));
        base.TaskCancelled();
    }

    private float RemainingHealAmount
    {
        get { return remainingMedicineCount * HealPanelScript.HealPerMedicine; }
    }

    private float TotalHealAmount
    {
        get { return startMedicineCount * HealPanelScript.HealPerMedicine; }
    }

    private static float HealthPerSecond
    {
        get
        {
            // Read and parsed from the general config on every access.
            return float.Parse(ConfigUtils.GeneralConfig.GetValue(ConfigConstants.HealPerSecondMedicine));
        }
    }
}
