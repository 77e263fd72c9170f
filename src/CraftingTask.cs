using System;
using System.Collections.Generic;

/// <summary>
/// One craft of a crafting type, worked at one of its stations in the base (anywhere when it
/// needs none). The crafting manager takes the costs when the task is made, and adds the items
/// (Craft) or refunds the costs (CraftCancelled) when it completes or is cancelled.
/// </summary>
[Serializable]
public class CraftingTask : GenericTask
{
	private string craftingTypeId;

	public CraftingTask(CraftingType craftingType)
		: base(ConfigConstants.SkillCrafting, new TaskAction("Craft"), new TaskAction("CraftCancelled"), craftingType.WorkCost, craftingType.Verb, new Dictionary<string, string>(), craftingType.Sprite)
	{
		craftingTypeId = craftingType.Id;
	}

	public CraftingType CraftingType
	{
		get { return EntityTypeGetter<CraftingType>.GetEntityType(craftingTypeId); }
	}

	/// <summary>
	/// Crafts are made in the order of the crafting priorities.
	/// </summary>
	public override long Priority
	{
		get { return GameState.Instance.craftingPriorities.IndexOf(craftingTypeId); }
	}

	public override bool LimitOneTaskOnObject
	{
		get { return CraftingType.CraftingStations != null; }
	}

	#region implemented abstract members of TaskBase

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

	#endregion
}
