/*
 * Blueprint for buildings that adds a door check. Besides the base placement rules, the tile one
 * row below the footprint origin, at the building's door offset, must be in bounds and passable.
 */
using UnityEngine;

public class BuildingBlueprintType : BlueprintType {
	private BuildingObjectType buildingType;

	public override void LoadFromConfig(string id) {
		base.LoadFromConfig(id);
		
		if (!(ConstructedObject is BuildingObjectType)) {
			Debug.LogError("Constructed object is not of building type for: " + id);
			return;
		}
		
		buildingType = ConstructedObject as BuildingObjectType;
	}

	public override bool CanBuildBasedIn(Region region, RegionTile tile) {
		// Example: origin (10,5) with DoorPosition 2 checks (12,4); the base check runs first and
		// short-circuits.
		return base.CanBuildBasedIn(region, tile) && CheckAllAdjacentClear (region, MapPosition.Position (tile.position.x + buildingType.DoorPosition, tile.position.y - 1));
	}
	
	private bool CheckAllAdjacentClear(Region region, MapPosition entrancePosition) {
		return region.IsInBounds (entrancePosition) && region.GetTile (entrancePosition).IsPassable;
	}
}
