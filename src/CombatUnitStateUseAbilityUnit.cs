/*
 * Ability state aimed at another combat unit: the unit faces the target's centre world position,
 * the target's combatant is passed to the effects, range uses the unit-to-unit check with the
 * ability's range, and being out of range pushes CombatUnitStateCloseDistance toward the target.
 */
using System;
using UnityEngine;

public class CombatUnitStateUseAbilityUnit : CombatUnitStateUseAbilityBase {
    protected CombatUnit target;
    
    public CombatUnitStateUseAbilityUnit(CombatUnit unit, CombatUnit target, AbilityType ability) : base(unit, ability) {
        this.target = target;
    }

    protected override bool IsInRange {
        get { return Unit.IsInRange(target, ability.Range);}
    }
    protected override object AbilityTarget {
        get { return target.Combatant; }
    }
    protected override Vector2 TargetPosition {
        get { return target.CenterWorldPosition; }
    }

    public override void Execute(float deltaTime) {
        // If the target is incapacitated, remove state.
        if (target.Incapacitated) {
            Unit.StateMachine.RemoveActiveState();
            return;
        }
        // The countdown and facing only run while the target is not incapacitated.
        base.Execute(deltaTime);
    }

    protected override void OutOfRange() {
        Unit.StateMachine.ChangeStateAdditive(new CombatUnitStateCloseDistance(Unit, target, ability.Range));
    }
}
