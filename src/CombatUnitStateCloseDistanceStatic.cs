/*
 * Moves a combat unit toward a tile from which one fixed map position lies within a given range,
 * then removes itself from the unit's state machine. On entry it marks the combatant as moving,
 * takes a Survivor out of any tower, and picks and reserves a shooting position. Each tick
 * advances movement until the combatant reports arrival. On exit it clears the moving flag and
 * reserves the tile the unit actually stands on, if the unit may stand there.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombatUnitStateCloseDistanceStatic : CombatUnitState {
    protected MapPosition target;
    MapPosition shootingPosition;
    float range;

    public CombatUnitStateCloseDistanceStatic(CombatUnit unit, MapPosition target, float range) : base(unit) {
        this.target = target;
        this.range = range;
    }

    public override void Execute(float deltaTime) {
        // A true result from MoveTowardsTarget counts as arrival, and popping this state lets the
        // state beneath it resume, such as an ability state that pushed it additively.
        if (Unit.Combatant.MoveTowardsTarget(deltaTime)) {
            Unit.StateMachine.RemoveActiveState();
            return;
        }
    }

    public override void OnStateEnter(State<CombatUnit> fromState) {
        base.OnStateEnter(fromState);

        Unit.Combatant.Moving = true;
        if (Obj.Combatant is Survivor) {
            (Obj.Combatant as Survivor).UnoccupyTower();
        }
        CalculatePath();
    }

    public override void OnStateExit(State<CombatUnit> toState) {
        base.OnStateExit(toState);
        
        Unit.Combatant.Moving = false;
        // The reservation follows where the unit really stopped rather than the planned shooting
        // position, but only when that tile is one the unit may occupy.
        if (Unit.CanMoveToTile(Unit.Combatant.MapPosition)) {
            Unit.CombatManager.TileReservations.ReservePosition(Unit, Unit.Combatant.MapPosition);
        }
    }

    void CalculatePath() {
        List<MapPosition> targets = new List<MapPosition>();
        targets.Add(target);

        // The single target is wrapped in a list because the calculator accepts several candidate
        // targets, and Unit.CanMoveToTile limits which tiles may serve as shooting positions.
        shootingPosition = Unit.CombatManager.ClosestEnemyCalculator.GetClosestShootingPosition(Unit.Combatant.MapPosition, targets, range, Unit.CanMoveToTile);
        if (shootingPosition == null) {
            Debug.LogError($"{Unit.DebugName} can't find shooting position from: {Unit.Combatant.MapPosition} distance: {range}");
            Debug.LogError($"Target: {target.ToString()}");
            // With no usable shooting position every state is dropped and the destination is
            // cleared.
            Unit.StateMachine.RemoveAllStates();
            Unit.Combatant.SetDestination(null, 0);
            return;
        }
        // If no path to the chosen tile can be set, only this state is popped, and no reservation
        // is made for that tile.
        if (!Unit.Combatant.SetDestination(shootingPosition, 0)) {
            Debug.LogError($"{Unit.DebugName} can't attack from position: {shootingPosition}");
            Unit.StateMachine.RemoveActiveState();
            return;
        }
        Unit.CombatManager.TileReservations.ReservePosition(Unit, shootingPosition);
    }
}
