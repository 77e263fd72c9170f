using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One craft of a crafting type, worked at one of its stations in the base (anywhere when it
/// needs none). The crafting manager takes the costs when the task is made, and adds the items
/// or refunds the costs when it completes or is cancelled.
/// </summary>
[Serializable]
public class CraftingTask : TaskBase
{
	private string craftingTypeId;
	private float workDone;

	public CraftingTask(CraftingType craftingType) : base(ConfigConstants.SkillCrafting, craftingType.Verb)
	{
		craftingTypeId = craftingType.Id;
	}

	public CraftingType CraftingType
	{
		get { return EntityTypeGetter<CraftingType>.GetEntityType(craftingTypeId); }
	}

	public override string Sprite
	{
		get { return CraftingType.Sprite; }
	}

	public override bool LimitOneTaskOnObject
	{
		get { return CraftingType.CraftingStations != null; }
	}

	#region implemented abstract members of TaskBase

	public override float WorkLeft
	{
		get { return CraftingType.WorkCost - workDone; }
	}

	public override float PercentComplete
	{
		get { return workDone / CraftingType.WorkCost; }
	}

	public override object PerformObject
	{
		get { return UsedRegionObject; }
	}

	public override Dictionary<MapPosition, RegionObject> GetTaskPosition(Survivor doer)
	{
		Dictionary<MapPosition, RegionObject> positions = new Dictionary<MapPosition, RegionObject>();
		if (CraftingType.CraftingStations == null)
		{
			positions[doer.MapPosition] = null;
			return positions;
		}

		foreach (RegionObjectType station in CraftingType.CraftingStations)
		{
			foreach (RegionObject obj in GameState.Instance.regions.BaseRegion.objects.GetObjectsOfType(station.Id))
			{
				if (!IsObjAvailableForTask(obj))
				{
					continue;
				}
				foreach (MapPosition position in obj.TilePositions)
				{
					positions[position] = obj;
				}
			}
		}
		return positions;
	}

	public override bool PerformWork(Survivor doer, float work)
	{
		float doneWork = doer.GetSkillModifiedWorkDone(work, Skillset);
		workDone += doneWork;
		GainSkill(doer, doneWork);

		GameState.Instance.tasks.TaskUpdated();

		if (WorkLeft <= 0)
		{
			GameState.Instance.craftingManager.CraftingTaskCompleted(this, doer);
			TaskComplete();
			return true;
		}
		return false;
	}

	#endregion

	public override void TaskCancelled()
	{
		base.TaskCancelled();
		GameState.Instance.craftingManager.CraftingTaskCancelled(this);
	}
}
