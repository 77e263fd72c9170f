/*
 * Attack state that gets the unit into position and then fires on a fixed cycle.
 * StartShootingProcess checks range, pushes a move or close-distance state on top when needed, and
 * sets the cooldown. Execute counts the cooldown down, starts a shot, and waits for ShootAtTarget
 * to call StartShootingProcess again when the animation ends. Time spent animating is gathered in
 * extraWait and taken off the next cooldown: ShootTime 2 with a 0.5 s animation leaves a 1.5 s
 * wait.
 */
using UnityEngine;

public class CombatUnitStateAttackChase : CombatUnitState
{
	protected CombatUnit target;

	protected float waitTime;
	protected float extraWait;

	protected bool attackAnimation;

	protected MapPosition shootPosition;

	public CombatUnitStateAttackChase(CombatUnit unit, CombatUnit target, MapPosition shootPosition)
		: base(unit)
	{
		this.target = target;
		this.shootPosition = shootPosition;
	}

	public override void Execute(float deltaTime)
	{
		if (target.Incapacitated)
		{
			this.Unit.StateMachine.RemoveActiveState();
			return;
		}

		Unit.CombatantScript.UpdateDirection(target.CenterWorldPosition);

		if (waitTime > 0)
		{
			ExecuteWhileCooldown(deltaTime);
		}
		else if (attackAnimation)
		{
			ExecuteWhileAttackAnimation(deltaTime);
		}
		else
		{
			ExecuteAttack();
		}
	}

	public override void OnStateEnter(State<CombatUnit> fromState)
	{
		// A target that is already incapacitated ends the state before any shot is set up.
		if (target.Incapacitated)
		{
			this.Unit.StateMachine.RemoveActiveState();
			return;
		}

		base.OnStateEnter(fromState);

		StartShootingProcess();
	}

	public override void OnStateExit(State<CombatUnit> toState)
	{
		base.OnStateExit(toState);

		target.NotAttackedBy(Unit);

		Unit.UpdateStatusDisplay(false);
	}

	/// <summary>
	/// Returns true only when the unit may fire from where it stands. A survivor in a tower with
	/// the target in range fires at once. A ranged unit given a free shootPosition it is not on
	/// moves there first. Otherwise the unit closes distance if it is out of range, on a tile it
	/// cannot hold, or between tile centres.
	/// </summary>
	private bool CheckRange()
	{
		if(Unit.Combatant is Survivor)
		{
			Survivor survivor = Unit.Combatant as Survivor;
			if(survivor.OccupyingTower != null && Unit.IsInRange(target))
			{
				return true;
			}
		}

		if(shootPosition != null && !Unit.IsMelee && Unit.Combatant.MapPosition != shootPosition && Unit.CanMoveToTile(shootPosition))
		{
			Unit.StateMachine.ChangeStateAdditive(new CombatUnitStateMove(Unit, shootPosition));
			return false;
		}

		if(!Unit.IsInRange(target) || !Unit.CanMoveToTile(Unit.Combatant.MapPosition) || !Unit.Combatant.IsInTileCenter)
		{
			Unit.StateMachine.ChangeStateAdditive(new CombatUnitStateCloseDistance(Unit, target, Unit.Range));
			return false;
		}

		return true;

	}

	private void StartShootingProcess()
	{
		if(!CheckRange())
		{
			return;
		}

		Unit.UpdateStatusDisplay(true);
		waitTime = Unit.ShootTime - extraWait;
		extraWait = 0;
		target.AttackedBy(Unit);

		attackAnimation = false;
	}

	private void ExecuteWhileAttackAnimation(float deltaTime)
	{
		this.extraWait += deltaTime;
	}

	private void ExecuteWhileCooldown(float deltaTime)
	{
		waitTime -= deltaTime;
	}

	private void ExecuteAttack()
	{
		Unit.ShootAtTarget(target, StartShootingProcess);
		attackAnimation = true;
	}
}
