/*
 * Moves a unit to a tile from which it can hit its target, and holds a reservation on that tile.
 * On entry it marks the combatant as moving, leaves any tower, and subscribes to the target's
 * moves so the route is recomputed when the target walks. Each tick it picks a new tile if a
 * closer unit took the planned one, and otherwise advances until the combatant reports arrival. On
 * exit it reserves the tile it ended on when allowed and unsubscribes.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class CombatUnitStateCloseDistance : CombatUnitState
{
	protected CombatUnit target;
	private MapPosition shootingPosition;
	private float range;

	public CombatUnitStateCloseDistance(CombatUnit unit, CombatUnit target, float range) : base(unit)
	{
		this.target = target;
		this.range = range;
	}

	public override void Execute(float deltaTime)
	{
		if (target.Incapacitated)
		{
			this.Unit.StateMachine.RemoveActiveState();
			return;
		}

		// A closer unit now holds the planned tile, so this tick picks a new tile instead of
		// moving.
		if (!Unit.CanMoveToTile(shootingPosition))
		{
			CalculatePath();
			return;
		}

		// MoveTowardsTarget will take care of animations and direction:
		if (Unit.Combatant.MoveTowardsTarget(deltaTime))
		{
			this.Unit.StateMachine.RemoveActiveState();
		}
	}

	public override void OnStateEnter(State<CombatUnit> fromState)
	{
		base.OnStateEnter(fromState);
		Unit.Combatant.Moving = true;

		if(this.Obj.Combatant is Survivor)
		{
			(this.Obj.Combatant as Survivor).UnoccupyTower();
		}

		target.onPositionChanged += TargetPositionChanged;

		CalculatePath();
	}

	public override void OnStateExit(State<CombatUnit> toState)
	{
		base.OnStateExit(toState);
		Unit.Combatant.Moving = false;

		// Holds the final tile so that others route around it, unless a closer unit already
		// claimed it.
		if(Unit.CanMoveToTile(Unit.Combatant.MapPosition))
		{
			Unit.CombatManager.TileReservations.ReservePosition(Unit, Unit.Combatant.MapPosition);
		}

		target.onPositionChanged -= TargetPositionChanged;
	}

	private void TargetPositionChanged(MapPosition prevPos, MapPosition newPos)
	{
		CalculatePath();
	}

	/// <summary>
	/// Picks the nearest tile within range of any target tile that this unit may take; melee units
	/// fall back to the nearest unreserved tile beside the target. If no tile is found, every state
	/// is cleared and movement stops. If the combatant rejects the destination, only this state is
	/// dropped.
	/// </summary>
	private void CalculatePath()
	{
		IEnumerable<MapPosition> targetPositions = target.GetPositionsAsTarget();
		this.shootingPosition = this.Unit.CombatManager.ClosestEnemyCalculator.GetClosestShootingPosition(Unit.Combatant.MapPosition, targetPositions, range, Unit.CanMoveToTile);

		// If no position can be found (i.e the target is reserving all nearby positions), we shoot target position if melee order
		if(shootingPosition == null && Unit.IsMelee)
		{
			shootingPosition = Unit.CombatManager.Region.GetClosestUnreservedTile(target.Combatant.MapPosition, Unit.CanMoveToTile);
		}

		if (shootingPosition == null)
		{
			Debug.LogError(Unit.DebugName + " can't find shooting position from: " + Unit.Combatant.MapPosition + " distance: " + range);
			Debug.LogError("Targets: " + string.Join(" ; ", target.GetPositionsAsTarget().Select(x => x.ToString()).ToArray()));
			this.Unit.StateMachine.RemoveAllStates();
			Unit.Combatant.SetDestination(null);
			return;
		}

		if(!Unit.Combatant.SetDestination(shootingPosition))
		{
			Debug.LogError(Unit.DebugName + " can't attack from position: " + shootingPosition);
			this.Unit.StateMachine.RemoveActiveState();
			return;
		}

		Unit.CombatManager.TileReservations.ReservePosition(Unit, shootingPosition);
	}

}
