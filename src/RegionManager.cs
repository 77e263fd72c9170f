/*
 * Keeps regions in a dictionary keyed by id, with fixed ids for the base and world regions, a
 * running id counter and a lazily built all-pairs path table for the base region. Creating a
 * region whose id already exists first deletes the old one. Deletion removes its survivors and
 * tile objects through GameState's object registry before dropping the entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manages multiple regions, including the Base.
/// </summary>
[Serializable]
public class RegionManager
{
	[NonSerialized]
	private AstarAllPairsCalculator _basePaths;

	public static readonly string BaseRegionId = "base";
	public static readonly string WorldRegionId = "world";

	long nextId = 0;
	public long NextId
	{
		get
		{
			// Post-increment returns the current value before advancing, giving 0, 1, 2 and so on.
			// The counter is serialized, so ids continue after a load.
			return nextId++;
		}
	}


	private Dictionary<string, Region> regions = new Dictionary<string, Region>();

	public Region WorldRegion
	{
		get
		{
			return GetRegion(WorldRegionId);
		}
		set
		{
			// Overwrites directly, without the deletion that CreateNewRegion performs.
			regions[WorldRegionId] = value;
		}
	}

	public Region BaseRegion
	{
		get
		{
			return GetRegion(BaseRegionId);
		}
		set
		{
			regions[BaseRegionId] = value;
		}
	}

	public AstarAllPairsCalculator BasePaths {
		get {
			if (this._basePaths == null)
			{
				this._basePaths = new AstarAllPairsCalculator(this.BaseRegion, true);
			}
			return this._basePaths;
		}
	}

	public Region CreateNewRegion(Func<Region> creator)
	{
		Region newRegion = creator();

		if (regions.ContainsKey(newRegion.Id))
		{
			// Deleting first clears out the old region's survivors and objects before the
			// replacement takes its id.
			this.DeleteRegion(newRegion.Id);
		}
		regions[newRegion.Id] = newRegion;
		return newRegion;
	}

	public Region GetRegion(string regionId)
	{
		// A null or empty id returns null silently; an unknown id also logs an error.
		if (string.IsNullOrEmpty(regionId)) { return null; }

		if (!regions.ContainsKey(regionId))
		{
			Debug.LogError("No such region: " + regionId);
			return null;
		}

		return regions[regionId];
	}

	public void OnGameLoaded()
	{
		foreach (Region region in regions.Values)
		{
			region.OnGameLoaded();
		}
	}

	public Region GetSurvivorRegion(long survivorUid)
	{
		foreach (Region region in regions.Values)
		{
			if (region.survivors.ContainsSurvivor(survivorUid))
			{
				return region;
			}
		}

		return null;
	}

	public void DeleteRegion(string regionId)
	{
		if (!regions.ContainsKey(regionId))
		{
			Debug.LogError("Can't find region ID " + regionId + " to delete");
			return;
		}

		var region = regions[regionId];
		// Iterates a copy so removals made by DeleteObject do not disturb the loop.
		foreach (var survivor in new List<Survivor>(region.survivors.AllSurvivors))
		{
			GameState.Instance.allObjects.DeleteObject(survivor);
		}

		foreach (var tile in region.AllTiles)
		{
			foreach (var obj in new List<RegionObject>(tile.Objects))
			{
				// Null entries in a tile's object list are skipped.
				if(obj == null){
					continue;
				}
				GameState.Instance.allObjects.DeleteObject(obj);
			}
		}

		regions.Remove(regionId);
	}
}
