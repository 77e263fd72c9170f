/*
 * Ability state aimed at a map tile: range runs from the unit's current tile to the target with
 * the ability's range, the unit faces the tile centre, the tile itself is passed to the effects,
 * and being out of range pushes CombatUnitStateCloseDistanceStatic toward it.
 */
using System;
using UnityEngine;

public class CombatUnitStateUseAbilityTile : CombatUnitStateUseAbilityBase {
    protected MapPosition target;
    
    public CombatUnitStateUseAbilityTile(CombatUnit unit, MapPosition target, AbilityType ability) : base(unit, ability) {
        this.target = target;
    }

    protected override bool IsInRange {
        get { return Unit.WillBeInRange(Unit.Combatant.MapPosition, target, ability.Range); }
    }
    protected override object AbilityTarget {
        get { return target; }
    }
    protected override Vector2 TargetPosition {
        get { return RegionMapScript.ToTileCenter(target); }
    }

    protected override void OutOfRange() {
        Unit.StateMachine.ChangeStateAdditive(new CombatUnitStateCloseDistanceStatic(Unit, target, ability.Range));
    }
}
