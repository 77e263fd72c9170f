/*
 * Walks a Survivor to a tower object and puts it in the tower if nobody holds it on arrival. The
 * state ends on arrival, when the combatant's path becomes null, or when no route to the tower can
 * be set.
 */
using UnityEngine;

public class CombatUnitStateOccupy : CombatUnitState {
    protected TowerRegionObject destination;

    public CombatUnitStateOccupy(CombatUnit unit, TowerRegionObject destination) : base(unit) {
        this.destination = destination;
    }

    protected Survivor Survivor {
        get { return Obj.Combatant as Survivor; }
    }

    public override void Execute(float deltaTime) {
        if (Unit.Combatant.MoveTowardsTarget(deltaTime)) {
            // The tower is only taken while empty; if another unit got there first, the state
            // still ends without occupying.
            if (destination.Occupant == null) {
                Survivor.OccupyTower(destination);
            }
            Unit.StateMachine.RemoveActiveState();
        }
        // Losing the path ends the state as well as arriving does.
        if (Unit.Combatant.Path == null) {
            Unit.StateMachine.RemoveActiveState();
        }
    }

    public override void OnStateEnter(State<CombatUnit> fromState) {
        base.OnStateEnter(fromState);
        // Only Survivors can occupy towers, so a non-Survivor combatant drops all of its states.
        if (Survivor == null) {
            Debug.LogError("CombatUnitStateOccupy with null survivor");
            Obj.StateMachine.RemoveAllStates();
        }
        if (!Unit.Combatant.SetDestinationObject(destination, 1)) {
            Unit.StateMachine.RemoveActiveState();
            return;
        }
        // Moving is set only after a destination was accepted.
        Unit.Combatant.Moving = true;
    }

    public override void OnStateExit(State<CombatUnit> toState) {
        base.OnStateExit(toState);
        Unit.Combatant.Moving = false;
    }
}
