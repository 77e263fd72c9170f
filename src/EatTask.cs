using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A hungry survivor eats from the stock where they stand: food items (those with a nutrition
/// property) enough to fill them up, or all there is. The task waits while there is no food.
/// </summary>
[Serializable]
public class EatTask : TaskBase
{
	/// <summary>
	/// Time a meal takes, in the same units as the other tasks' work.
	/// </summary>
	private static float EatDuration = 5f;

	private float workDone;

	public EatTask(Survivor survivor) : base(ConfigConstants.TaskGroupNeeds, string.Format("{0} Eat", survivor.Name))
	{
		privateSurvivorUid = survivor.Uid;
	}

	/// <summary>
	/// The food the survivor would eat now; empty when there is nothing to eat.
	/// </summary>
	public Inventory Foods
	{
		get
		{
			Survivor survivor = PrivateTaskSurvivor;
			float needed = survivor.MaxNutrition - survivor.Nutrition;
			return GameState.Instance.inventory.GetItemsWithProperty(ConfigConstants.PropertyNutrition, needed, false);
		}
	}

	public override bool Available
	{
		get { return base.Available && GameState.Instance.inventory.SumProperty(ConfigConstants.PropertyNutrition) > 0f; }
	}

	public override bool LimitOneTaskOnObject
	{
		get { return false; }
	}

	#region implemented abstract members of TaskBase

	public override float WorkLeft
	{
		get { return EatDuration - workDone; }
	}

	public override float PercentComplete
	{
		get { return workDone / EatDuration; }
	}

	public override object PerformObject
	{
		get { return AssignedTo; }
	}

	public override int PerformDistance
	{
		get { return 0; }
	}

	public override Dictionary<MapPosition, RegionObject> GetTaskPosition(Survivor doer)
	{
		// Eating needs no place: the survivor eats where they stand.
		Dictionary<MapPosition, RegionObject> positions = new Dictionary<MapPosition, RegionObject>();
		positions[doer.MapPosition] = null;
		return positions;
	}

	public override bool PerformWork(Survivor doer, float work)
	{
		workDone += work;
		GameState.Instance.tasks.TaskUpdated();

		if (WorkLeft <= 0)
		{
			Inventory meal = Foods;
			GameState.Instance.inventory.RemoveItems(meal, false);
			doer.EatFood(meal);
			TaskComplete();
			return true;
		}
		return false;
	}

	#endregion
}
