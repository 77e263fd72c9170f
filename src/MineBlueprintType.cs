/*
 * Blueprint for mines, which must cover at least one tile holding a resource of a type the mine
 * object accepts, on top of the normal placement rules.
 */
using System;
using System.Linq;
using UnityEngine;

public class MineBlueprintType : BlueprintType {
	private string[] resourceTypes;

	public override void LoadFromConfig(string id) {
		base.LoadFromConfig(id);
		
		if (!(ConstructedObject is MineObjectType)) {
			Debug.LogError("Constructed object is not of mine type for: " + id);
			return;
		}
		
		// Accepted resource type ids come from the constructed mine object type.
		resourceTypes = (ConstructedObject as MineObjectType).ResourceTypes;
	}

	/// <summary>
	/// Calls BlueprintType's CanTileHoldObject directly, so each tile needs only the base rules and
	/// not a resource. Example: a 2 by 2 mine with one tile on an accepted resource passes, and
	/// with none it fails.
	/// </summary>
	public override bool CanBuildBasedIn(Region region, RegionTile tile) {
		var nextPos = tile.position;
		var obj = ConstructedObject.Create(region.Id, nextPos);
		
		if (!obj.IsInBounds) {
			return false;
		}
		
		var foundTile = false;

		foreach (var objTile in obj.Tiles) {
			var tileHoldable = base.CanTileHoldObject (objTile);

			if (!tileHoldable) {
				return false;
			}

			if (objTile.Resource != null && resourceTypes.Contains(objTile.Resource.Type.Id)) {
				foundTile = true;
			}
		}
		
		return foundTile;
	}
	
	public override bool CanTileHoldObject(RegionTile tile) {
		// Stricter per-tile rule for other callers: the tile itself must carry an accepted
		// resource.
		return base.CanTileHoldObject(tile) && tile.Resource != null && resourceTypes.Contains(tile.Resource.Type.Id);
	}
}
