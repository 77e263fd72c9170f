/*
 * Default state that keeps a unit on a tile it may occupy and, for units not marked as enemies,
 * orders stationary attacks on enemies in range. Entering it cancels pending commands.
 */
using UnityEngine;

public class CombatUnitStateIdle : CombatUnitState {
    public CombatUnitStateIdle(CombatUnit unit) : base(unit) {}

    public override void Execute(float deltaTime) {
        // On a tile the unit may not occupy, it is sent to the closest unreserved tile it can use,
        // and attack checks wait for a later tick.
        if (!Unit.CanMoveToTile(Unit.Combatant.MapPosition)) {
            MapPosition pathDestination = Unit.CombatManager.Region.GetClosestUnreservedTile(Unit.Combatant.MapPosition, Unit.CanMoveToTile);
            Unit.CommandMove(Unit.CombatManager.Region.GetTile(pathDestination));
            return;
        }
        // Only non-enemy units scan the combat manager's enemy list for targets here.
        if (!Unit.IsEnemy) {
            foreach (CombatUnit other in Unit.CombatManager.AllEnemies) {
                if (Unit.IsInRange(other)) {
                    Unit.CommandAttackStationary(other);
                }
            }
        }
    }

    public override void OnStateEnter(State<CombatUnit> fromState) {
        base.OnStateEnter(fromState);
        Unit.CommandsCancelled();
    }
}
