/*
 * Base state and movement for map creatures: health, a world position that maps onto tiles, a
 * destination with a path of waypoints, and fog-of-war vision. SetDestination or
 * SetDestinationObject builds a path through the region's path calculator. Each frame,
 * MoveTowardsTarget eases speed up and down while walking to the first waypoint, then recalculates
 * the path once that waypoint is reached. Events report changes to path, position, display and
 * info, and are not serialized, so OnGameLoaded must replace them after loading. Position changes
 * raise onPositionChanged only when the tile changes, not on every sub-tile step.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using static AllObjects;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

[Serializable]
public abstract class Creature : GameObjectBase
{
	protected int visionRange = 15;
	protected bool isVisble = true;

	protected float health;
	protected MapPosition destination;
	protected int targetDistance;
	protected List<MapPosition> path;
	/// <summary>
	/// Fractional position in world space; MapPosition is derived from it by snapping to the tile
	/// center.
	/// </summary>
	protected SerializedVector2 worldPosition;
	/// <summary>
	/// Only the region id is stored; the Region property looks it up on each access.
	/// </summary>
	protected string regionId;
	protected float currentSpeed;
	protected bool moving;
	protected SerializedVector2 direction;

	[NonSerialized]
	protected MyContainer<IInfoSlab> _displayInfo;

	[NonSerialized]
	protected List<RegionTile> visibleTiles = null;

	[field: NonSerialized]
	public event Action onPathChanged = delegate() {};
	[field: NonSerialized]
	public event Action<MapPosition, MapPosition> onPositionChanged;
	[field: NonSerialized]
	public event Action onDeleted = delegate() {};
	[field: NonSerialized]
	public event Action onDisplayChanged = delegate() {};
	[field: NonSerialized]
	public event Action onInfoDisplayChanged = delegate() {};

	public Creature(string name, Vector2 worldPosition) : base(name, GameObjectType.Creature)
	{
		WorldPosition = worldPosition;
		// Set here and in OnGameLoaded so that invoking onPositionChanged without a null check
		// does not throw.
		onPositionChanged = PositionChanged;
	}

	public virtual string Id { get { return uid.ToString(); } }
	public Vector2 WorldPosition
	{
		get { return worldPosition; }
		protected set { worldPosition = value; }
	}
	public virtual MapPosition MapPosition { get { return RegionMapScript.ToMapPosition(RegionMapScript.ToTileCenter(WorldPosition)); } }
	public float Health
	{
		get { return health; }
		// Clamped to the range 0 to MaxHealth.
		set { health = Mathf.Clamp(value, 0, MaxHealth); }
	}
	public bool Incapacitated
	{
		get { return health <= 0; }
	}
	public List<MapPosition> Path
	{
		get { return path; }
	}
	public abstract float MaxHealth { get; }

	public virtual string AnimationController { get { return string.Empty; } }

	public abstract float WalkAnimationSpeedMultiplier { get; }

	protected abstract float MaxSpeedRaw { get; }

	public float MaxSpeed
	{
		get { return MaxSpeedRaw * TimeManagerScript.WalkSpeedMultiplier; }
	}

	private static float minSpeed = 0.1f;

	public SlabBase Prefab
	{
		get
		{
			return ResourceLoader<InventorySlabScript>.GetLoader(StringConstants.PrefabsDir).GetResource("InventorySlabPrefab", false);
		}
	}

	public virtual float Floating { get { return 0; } }

	public virtual Region Region
	{
		get { return regionId == null ? null : GameState.Instance.regions.GetRegion(regionId); }
		protected set { regionId = value == null ? null : value.Id; }
	}

	public int GroupNumber
	{
		// Survivors are group 0 and every other creature is group 1.
		get { return this is Survivor ? 0 : 1; }
	}

	public float AnimationSpeedNormalized
	{
		// Combines walking speed with the animation multiplier and the time factor of the current
		// mode.
		get { return currentSpeed * WalkAnimationSpeedMultiplier * (GameManager.Instance.IsCombatMode ? TimeManagerScript.CombatTimeFactor : TimeManagerScript.SimulationTimeFactor); }
	}

	public bool IsVisible
	{
		get { return isVisble; }
		set { isVisble = value; DispatchDisplayChanged(); }
	}
	public virtual string StateStr { get { return string.Empty; } }

	public virtual MapPosition Destination { get { return destination; } }

	public virtual MapPosition NextInPath { get { return path != null && path.Count > 0 ? path[0] : null; } }

	public virtual bool IsInTileCenter
	{
		get { return Utils.AreaVectorsEqual(WorldPosition, RegionMapScript.ToWorldPosition(MapPosition)); }
	}

	public virtual bool IsCrouching
	{
		get { return false; }
	}

	public bool Moving
	{
		get { return moving; }
		set { if (value != moving) { moving = value; onDisplayChanged(); } }
	}

	public virtual MyContainer<IInfoSlab> DisplayInfo
	{
		get
		{
			// Built lazily because the field is not serialized, so the health bar is rebuilt on
			// first use after loading.
			if (_displayInfo == null)
			{
				_displayInfo = new MyContainer<IInfoSlab>();
				_displayInfo.Add(new FloatWithMaxProperty("Health", () => Health, () => MaxHealth, ConfigUtils.RedGreenBarColors));
			}
			return _displayInfo;
		}
	}
		
	public virtual void TakeDamage(float damage)
	{
		health -= damage;
		DisplayInfo.Changed(false);
		DispatchInfoDisplayChanged();
	}

	public bool SetDestination(MapPosition target, int distance)
	{
		return SetDestination(target, distance, false);
	}

	public bool SetDestinationObject(RegionObject obj, int distance)
	{
		// The path calculator chooses one of the object's tiles, and the full path to that tile is
		// then computed again by SetDestination.
		var result = GetPathToDesinations(obj.TilePositions, distance);
		if (result == null || result.chosenTarget == null)
		{
			return false;
		}

		return SetDestination(result.chosenTarget, distance);
	}

	public bool SetDestination(MapPosition target, int distance, bool direct)
	{
		// If the target and distance are unchanged and a path exists, the call does nothing and
		// the path is not recalculated.
		if (destination == target && targetDistance == distance && path != null)
		{
			return true;
		}

		destination = target;
		targetDistance = distance;
		if (target != null)
		{
			if (direct)
			{
				// A direct move is a single waypoint and skips pathfinding.
				var directPath = new List<MapPosition>();
				directPath.Add(target);
				SetPath(directPath);
			}
			else
			{
				CalculatePath();
			}
		}
		else
		{
			path = null;
		}

		// Returns false when the target is null or no path was found.
		return path != null;
	}

	/// <summary>
	/// In combat the ease time is tiny, so speed jumps almost at once between minSpeed and
	/// MaxSpeed.
	/// </summary>
	private static float EaseTime { get { return GameManager.Instance.IsCombatMode ? 0.001f : 0.4f; } }

	// Returns true if we arrived at the end of the path
	public bool MoveTowardsTarget(float moveTime)
	{
		// Callers must set a destination first; with no path the creature does not move.
		if (path == null)
		{
			Debug.LogError(Name + " called MoveTowardsTarget with path null");
			return false;
		}

		if (path.Count == 0)
		{
			// This is the only case that returns true. Reaching a waypoint recalculates the path
			// and still returns false, and arrival shows up on the next call.
			return true;
		}

		var next = path[0];
		var prevMapPos = MapPosition;
		var nextPosWorld = RegionMapScript.ToWorldPosition(next);
		var vectorFromTarget = (Vector2)nextPosWorld - WorldPosition;
		direction = vectorFromTarget.normalized;

		// When braking evenly from speed v to zero over EaseTime, the distance covered is
		// v*EaseTime/2. With MaxSpeed 2 and EaseTime 0.4, braking starts at 0.4 units from the
		// waypoint.
		var easeComparison = currentSpeed * EaseTime / 2;

		if (vectorFromTarget.sqrMagnitude > easeComparison * easeComparison && currentSpeed < MaxSpeed)
		{
			// Speed rises by MaxSpeed/EaseTime per second, so from a standstill it reaches
			// MaxSpeed after about EaseTime seconds.
			currentSpeed += MaxSpeed / EaseTime * moveTime;
		}

		easeComparison = currentSpeed * EaseTime / 2;
		if (vectorFromTarget.sqrMagnitude <= easeComparison * easeComparison)
		{
			currentSpeed -= MaxSpeed / EaseTime * moveTime;
		}

		// The lower bound of minSpeed keeps the creature creeping forward, so it always reaches
		// the waypoint instead of stalling.
		currentSpeed = Mathf.Clamp(currentSpeed, minSpeed, MaxSpeed);

		var reachedTarget = MoveTowards(nextPosWorld, moveTime * currentSpeed);

		if (reachedTarget)
		{
			// Recalculating from the new position drops the reached waypoint and picks up any
			// change in the map.
			CalculatePath();
		}

		if (MapPosition != prevMapPos)
		{
			onPositionChanged(prevMapPos, MapPosition);
		}

		return false;
	}

	public void AddedToRegion(Region region)
	{
		Region = region;
	}

	public void RemovedFromRegion(Region region)
	{
		if (Region == region)
		{
			Region = null;
		}
	}

	public virtual void Dead()
	{
		onDeleted();
	}

	public virtual void SetPosition(MapPosition position)
	{
		var prev = MapPosition;
		WorldPosition = RegionMapScript.ToWorldPosition(position);
		if (MapPosition != prev)
		{
			onPositionChanged(prev, MapPosition);
		}
	}

	public virtual void SetPosition(Vector3 position)
	{
		var prev = MapPosition;
		WorldPosition = position;
		if (MapPosition != prev)
		{
			onPositionChanged(prev, MapPosition);
		}
	}

	public override void OnGameLoaded()
	{
		// disposed actions so lets just override the actions that cause issues on start up
		onPathChanged = delegate () {};
		onDeleted = delegate () {};
		// Events are NonSerialized and are null after deserialization, so they are reset to
		// handlers that do nothing. onInfoDisplayChanged is left null; DispatchInfoDisplayChanged
		// checks for that.
		onPositionChanged = PositionChanged;
		onDisplayChanged = delegate () {};
	}

	public virtual void SetVisibleTiles(Region region)
	{
		if (this is Enemy)
		{
			return;
		}

		if (!region.IsFogOfWar)
		{
			return;
		}

		// Clears this creature's earlier contribution and creates the visibleTiles list that the
		// loop below adds to.
		RemoveVisibleTiles(region);
		var visionChecker = new VisionChecker(region);
		var tilesInVision = visionChecker.GetVisibleTiles(MapPosition, visionRange);
		foreach (var tilePos in tilesInVision)
		{
			var tile = region.GetTile(tilePos);
			var distance = Utils.GetDistanceMultiplied(MapPosition, tilePos, 141) / 100f;
			// Tiles within 70% of visionRange are fully visible, and visibility then falls off
			// linearly. With visionRange 15, a tile at distance 12 gets 1 - 12/15 = 0.2.
			var distFactor = distance < visionRange * 0.7f ? 1f : 1 - (distance / visionRange);
			tile.SetVisibility(this, distFactor);
			visibleTiles.Add(tile);
		}
	}

	public virtual void RemoveVisibleTiles(Region region)
	{
		if (!region.IsFogOfWar)
		{
			return;
		}

		if (visibleTiles != null)
		{
			foreach(var tile in visibleTiles)
			{
				tile.SetVisibility(this, 0);
			}
		}
		// Replaced even when visibleTiles was null, so SetVisibleTiles can always add to it.
		visibleTiles = new List<RegionTile>();
	}

	public virtual AstarPathCalculator.AstarResult GetPathToDesinations(IEnumerable<MapPosition> destinations, int distance)
	{
		return Region.PathCalculator.GetPath(MapPosition, destinations, distance, false);
	}

	private bool MoveTowards(Vector2 destination, float moveDistance)
	{
		WorldPosition = Vector2.MoveTowards(WorldPosition, destination, moveDistance);
		// Exact equality works because Vector2.MoveTowards returns the destination itself once it
		// is within moveDistance.
		return WorldPosition == destination;
	}

	private void CalculatePath()
	{
		if (destination == null)
		{
			Debug.LogError("CalculatePath with null destination");
			return;
		}
		var result = Region.PathCalculator.GetPath(MapPosition, destination, targetDistance, false);
		if (result == null)
		{
			SetPath(null);
			return;
		}

		var newPath = result.path;

		// The current tile is prepended so that smoothing can shortcut from where the creature
		// stands. It is removed again, so the path lists only tiles still to visit.
		newPath.Insert(0, MapPosition);
		newPath = newPath.SmoothPath(Region.CanWalkBetween);
		newPath.RemoveAt(0);

		// If there is only one tile in the path because teh destination is the current tile,
		// check that we are in the center of the tile. If we're not, add the tile to the path
		// so that the unit actually moves to the middle of the tile
		if (newPath.Count == 0 && destination == MapPosition
			&& !Utils.AreaVectorsEqual(WorldPosition, RegionMapScript.ToWorldPosition(MapPosition)))
		{
			Debug.Log("Adding current position as path. Distance: " + (WorldPosition - (Vector2)RegionMapScript.ToWorldPosition(MapPosition)).sqrMagnitude);
			newPath.Clear();
			newPath.Add(MapPosition);
		}

		SetPath(newPath);
	}

	protected void DispatchDisplayChanged()
	{
		onDisplayChanged();
	}

	protected void DispatchInfoDisplayChanged()
	{
		if (onInfoDisplayChanged != null)
		{
			onInfoDisplayChanged();
		}
	}

	private void SetPath(List<MapPosition> newPath)
	{
		path = newPath;
		// Every path change except the null-target case in SetDestination goes through here, so
		// listeners get onPathChanged.
		onPathChanged();
	}

	private void PositionChanged(MapPosition oldPosition, MapPosition newPosition)
	{
	}

	public void Heal(float amount)
	{
		// Capped at MaxHealth with no lower clamp, so healing a creature with negative health may
		// leave it at or below zero.
		health = Mathf.Min(health + amount, MaxHealth);
		DispatchInfoDisplayChanged();
	}
}
