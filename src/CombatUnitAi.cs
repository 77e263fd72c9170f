/*
 * Base for unit AI. GenerateCommands limits the subclass's GenerateCommandsSpecific to once per
 * regenerateCommandsTime of unpaused real time, which is chosen at random per unit so that units
 * do not all decide together. lastCommandTime starts at negative infinity, so the first call
 * always generates.
 */
using System;
using UnityEngine;

public abstract class CombatUnitAi
{
	protected CombatManager combatManager;
	protected CombatUnit unit;
	protected float regenerateCommandsTime;

	protected CombatUnitAi()
	{
	}

	public virtual void Initialize(CombatManager combatManager, CombatUnit unit)
	{
		this.combatManager = combatManager;
		this.unit = unit;
		regenerateCommandsTime = UnityEngine.Random.Range(0.7f, 1.4f);
	}

	public virtual void GenerateCommands(float deltaTime)
	{
		if (GameManager.Instance.TimeManager.RealTimeWithoutPause > lastCommandTime + regenerateCommandsTime)
		{
			lastCommandTime = GameManager.Instance.TimeManager.RealTimeWithoutPause;
			GenerateCommandsSpecific();
		}
	}

	protected abstract void GenerateCommandsSpecific();

	protected float lastCommandTime = float.NegativeInfinity;
}
