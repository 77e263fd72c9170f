/*
 * Walks a unit to a destination tile and reserves that tile for it, swapping in the closest
 * unreserved usable tile whenever the current one becomes unusable. The state removes itself on
 * arrival, when the combatant has no path, or when no destination can be set.
 */
using UnityEngine;

public class CombatUnitStateMove : CombatUnitState {
    protected MapPosition destination;

    public CombatUnitStateMove(CombatUnit unit, MapPosition destination) : base(unit) {
        this.destination = destination;
    }

    public override void Execute(float deltaTime) {
        // Another unit may have claimed or blocked the destination since entry, so a replacement
        // is chosen and reserved before moving further.
        if (!Unit.CanMoveToTile(destination)) {
            CalculateFreeDestination();
        }
        if (Unit.Combatant.MoveTowardsTarget(deltaTime) || Unit.Combatant.Path == null) {
            Unit.StateMachine.RemoveActiveState();
            return;
        }
    }

    public override void OnStateEnter(State<CombatUnit> fromState) {
        base.OnStateEnter(fromState);

        // When this fails the state has already been popped, so Moving stays unset and a Survivor
        // keeps its tower.
        if (!CalculateFreeDestination()) {
            return;
        }

        if (Obj.Combatant is Survivor) {
            (Obj.Combatant as Survivor).UnoccupyTower();
        }

        Unit.Combatant.Moving = true;
    }

    public override void OnStateExit(State<CombatUnit> toState) {
        base.OnStateExit(toState);

        if (Unit.CanMoveToTile(Unit.Combatant.MapPosition)) {
            Unit.CombatManager.TileReservations.ReservePosition(Unit, Unit.Combatant.MapPosition);
        }
        Unit.Combatant.Moving = false;
    }

    bool CalculateFreeDestination() {
        // The destination field is overwritten with the tile found from it, so later checks in
        // Execute test the replacement tile.
        destination = Obj.Combatant.Region.GetClosestUnreservedTile(destination, Unit.CanMoveToTile);
        if (!Unit.Combatant.SetDestination(destination, 0)) {
            Unit.StateMachine.RemoveActiveState();
            return false;
        }
        // Reserving here also releases the unit's previous reservation through
        // TileReservationManager.ReservePosition.
        Unit.CombatManager.TileReservations.ReservePosition(Unit, destination);
        return true;
    }
}
