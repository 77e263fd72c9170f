using UnityEngine;

// This wraps survivor handling for towers. Calling OccupyBy and ClearOccupant will handle workers and positioning.
[System.Serializable]
public class TowerRegionObject : RectangulareRegionObject
{
	// Position that the survivor should be moved back to when leaving the tower. This is from where the worker originally
	// entered the tower.
	private MapPosition enterPosition;

	// The currently occupying survivor of the tower.
	private long occupantUid = -1;

	// Creates a tower object spanning the given corners.
	public TowerRegionObject(string regionId, string objTypeId, MapPosition bottomLeft, MapPosition topRight)
		: base(regionId, objTypeId, bottomLeft, topRight)
	{
	}

	// The survivor currently occupying the tower.
	public Survivor Occupant {
		get { return GameState.Instance.allObjects.GetSurvivor(occupantUid); }
		private set { occupantUid = (value == null ? -1 : value.Uid); }
	}

	// Gets the tower type of the object.
	public TowerObjectType TowerType
	{
		get { return Type as TowerObjectType; }
	}

	// Occupies the tower by the surivor, moving it to the center of the tower.
	public void OccupyBy(Survivor survivor)
	{
		Occupant = survivor;
		// The entry position is taken before the move so that ClearOccupant can return the
		// survivor there.
		enterPosition = survivor.MapPosition;
		survivor.SetPosition(CenterWorldPositionForBottomLeftPivot);
	}

	// Clears the occupant, bringing it back to its original position.
	public void ClearOccupant()
	{
		if (Occupant != null)
		{
			// The survivor is moved before the uid is cleared, because Occupant resolves through
			// the uid.
			Occupant.SetPosition(enterPosition);
			Occupant = null;
		}
	}
}
