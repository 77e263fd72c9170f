/*
 * Attack state that never moves the unit. It ends as soon as the target is incapacitated or out of
 * range, and otherwise runs the same cooldown, shot and animation cycle as the chase state, with
 * animation time taken off the next wait.
 */
using UnityEngine;

public class CombatUnitStateAttackStationary : CombatUnitState
{
	protected CombatUnit target;

	protected float waitTime;
	protected float extraWait;

	protected bool attackAnimation;

	public CombatUnitStateAttackStationary(CombatUnit unit, CombatUnit target)
		: base(unit)
	{
		this.target = target;
	}

	public override void Execute(float deltaTime)
	{
		if (target.Incapacitated || !Unit.IsInRange(target))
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
	/// Restarts the cycle; it runs on entry and as ShootAtTarget's callback after each shot.
	/// </summary>
	private void StartShootingProcess()
	{
		waitTime = Unit.ShootTime - extraWait;
		extraWait = 0;
		target.AttackedBy(Unit);

		attackAnimation = false;

		Unit.UpdateStatusDisplay(true);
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
