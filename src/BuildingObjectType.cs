/*
 * Region object type for buildings, which are flagged as buildings, do not obscure, and carry a
 * door offset read from config.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingObjectType : RegionObjectType {
	
	public override bool IsBuilding {
		get { return true; }
	}

	public override bool IsObscuring {
		get { return false; }
	}

	public int DoorPosition { get; private set; }

	public override void LoadFromConfig(string id) {
		base.LoadFromConfig(id);
		
		var entity = TypesConfig.GetChild(id);

		// Defaults to Width minus 2, e.g. 2 for a 4-wide building.
		DoorPosition = Int32.Parse (entity.GetValueOrDefault ("doorposition", (this.Width - 2).ToString ()));
	}
	
	public override RegionObject Create(string regionId, MapPosition position) {
		// Example: origin (10,5) on a 3 by 2 type gives upper right (12,6).
		var upperRightPosition = MapPosition.Position (position.x + Width - 1, position.y + Height - 1);
		return new BuildingRegionObject (regionId, Id, position, upperRightPosition);
	}
}
