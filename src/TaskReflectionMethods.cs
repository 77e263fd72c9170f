using System;
using UnityEngine;

/// <summary>
/// The actions that config strings name ("Method~param1~param2", see TaskAction). ActionUtils
/// calls them by reflection with the caller's arguments first and the config parameters (strings)
/// after them. Each hands on to the object member that does the work.
/// </summary>
public static class TaskReflectionMethods
{
	#region Task actions: (RegionObject obj, Survivor doer, TaskBase task, config params) -> true when the task is done

	/// <summary>
	/// Construction finished: the site becomes the building.
	/// </summary>
	public static bool BuildContent(RegionObject obj, Survivor doer, TaskBase task)
	{
		ConstructionObject construction = (ConstructionObject)obj;
		construction.BuildContent();
		EventDispatch.TriggerBuildingComplete(doer, construction);
		return true;
	}

	/// <summary>
	/// Construction cancelled: the site is removed and its costs refunded.
	/// </summary>
	public static bool BuildCancelled(RegionObject obj, Survivor doer, TaskBase task)
	{
		((ConstructionObject)obj).Cancelled();
		return true;
	}

	/// <summary>
	/// "Harvest~item1~item2": all stock of the listed items goes to the inventory and the object
	/// is removed.
	/// </summary>
	public static bool Harvest(RegionObject obj, Survivor doer, TaskBase task, params object[] items)
	{
		((RectangulareRegionObject)obj).Harvest(items, doer, task);
		return true;
	}

	/// <summary>
	/// "RepeatHarvest~item~amount~item~amount": takes an amount of each item from the object's
	/// stock; the task repeats until the stock runs out and the object is removed.
	/// </summary>
	public static bool RepeatHarvest(RegionObject obj, Survivor doer, TaskBase task, params object[] items)
	{
		return ((RectangulareRegionObject)obj).RepeatHarvest(items, doer, task);
	}

	/// <summary>
	/// "HarvestItems~item~amount~item~amount": produces the items without using the object's stock;
	/// the task repeats until it is cancelled.
	/// </summary>
	public static bool HarvestItems(RegionObject obj, Survivor doer, TaskBase task, params object[] items)
	{
		((RectangulareRegionObject)obj).HarvestItems(items, doer, task);
		return false;
	}

	/// <summary>
	/// Crafting finished: the crafting manager makes the items.
	/// </summary>
	public static bool Craft(RegionObject station, Survivor doer, TaskBase task)
	{
		GameState.Instance.craftingManager.CraftingTaskCompleted((CraftingTask)task, doer);
		return true;
	}

	/// <summary>
	/// Crafting cancelled: the crafting manager refunds the costs.
	/// </summary>
	public static bool CraftCancelled(RegionObject station, Survivor doer, TaskBase task)
	{
		GameState.Instance.craftingManager.CraftingTaskCancelled((CraftingTask)task);
		return true;
	}

	#endregion

	#region Object updates: (RegionObject obj, UpdateAction update, float time, config params) -> action run after all objects, or null

	/// <summary>
	/// "GainAttribute~attribute~ratePerTime~min~max": the attribute grows by time * rate within
	/// [min, max].
	/// </summary>
	public static Action GainAttribute(RegionObject obj, UpdateAction update, float time, string attribute, string value, string min, string max)
	{
		return obj.GainAttribute(time, attribute, value, min, max);
	}

	/// <summary>
	/// "ConvertOnAttribute~newObjectId~attribute~condition[~attribute~range...]": when the attribute
	/// meets the condition the object becomes newObjectId; the trailing pairs set attributes of the
	/// new object.
	/// </summary>
	public static Action ConvertOnAttribute(RegionObject obj, UpdateAction update, float time, string newObjectId, string attribute, string condition, params object[] convertAttributes)
	{
		string convertAttributesStr = string.Join("~", Array.ConvertAll(convertAttributes, x => x.ToString()));
		return obj.ConvertOnAttribute(convertAttributesStr, time, newObjectId, attribute, condition);
	}

	#endregion

	#region Mission actions: (Taskforce taskforce, RegionTile target, config params), run by the taskforce at its target

	/// <summary>
	/// "Scout~distance": reveals the target tile and the tiles within distance of it.
	/// </summary>
	public static void Scout(Taskforce taskforce, RegionTile target, string distance)
	{
		target.Scout(int.Parse(distance));
	}

	/// <summary>
	/// "Scavenge": the stock of the target's world object (its loot) goes into the taskforce's inventory, leaving the
	/// object empty.
	/// </summary>
	public static void Scavenge(Taskforce taskforce, RegionTile target)
	{
		RectangulareRegionObject obj = target.WorldObject as RectangulareRegionObject;
		if (obj == null)
		{
			return;
		}

		Inventory loot = new Inventory();
		loot.AddItems(obj.Contents);
		obj.Contents.RemoveItems(loot, true);
		taskforce.Inventory.AddItems(loot);
	}

	#endregion
}
