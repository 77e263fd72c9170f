/*
 * Retreat ability that needs no aiming. Target selection picks the first combat exit in the
 * region, InitiateAbility sends the doer to that exit's nearest tile, and PerformAbility hands the
 * doer to the CombatManager's retreat.
 */
using System;
using System.Linq;
using UnityEngine;

public class RetreatAbility : AbilityType
{
    public override void PerformAbility(ICombatant doer, object targetObj)
    {
        if (!(targetObj is MapPosition))
        {
            Debug.LogErrorFormat("RetreatAbility target is not a MapPosition but {0}", targetObj.GetType());
            return;
        }

        // The position is only type-checked, not used, and the as cast yields null when the doer
        // is not a Survivor.
        GameManager.Instance.CombatManager.SurvivorRetreat(doer as Survivor);
    }

    public override void InitiateAbility(ICombatant doer, object targetObj)
    {
        if (!(targetObj is RegionObject))
        {
            Debug.LogErrorFormat("RetreatAbility target is not a RegionObject but {0}", targetObj.GetType());
            return;
        }

        CombatManager combat = GameManager.Instance.CombatManager;
        if(combat == null)
        {
            Debug.LogErrorFormat("RetreatAbility used outside of combat");
            return;
        }

        CombatUnit combatUnit = combat.GetCombatUnit(doer);
        var roTarget = targetObj as RegionObject;

        combatUnit.CommandUseAbilityPosition(this,
            Utils.GetClosestPosition(roTarget.TilePositions, doer.MapPosition));
    }

    public override void SelectAbilityTarget(TargetSelectionManagerScript targetSelectionManagerScript, Region region,
        Action<object> callback)
    {
        // First throws if the region has no combat exit object.
        callback(region.objects.GetObjectsOfType(ConfigConstants.ObjectCombatExit).First());
    }
}
