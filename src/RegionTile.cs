using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Class describing the state of a tile on the world map. A tile may hold a number of eg. region objects and decorations
// such as grass, stones and other things. Holds information on the visibility and state of the tile.
[Serializable]
public class RegionTile : ISelectable
{
	// Events for visual updates.
	[field: NonSerialized] public event Action onDisplayChange;
	[field: NonSerialized] public event Action onVisibilityChange;
	[field: NonSerialized] public event Action onDisplayInfoChange;

	// Map position of the tile.
	public readonly MapPosition position;

	// The types of region objects that may exist. Each corresponds to a specific position in the array.
	private enum RegionObjectField
	{
		RegionObject,
		Resource,
		Building,
		WorldObject
	}

	// Flag determining whether the background should be rendered.
	public bool shouldRenderBg;

	// Flag determining whether the tile has been scouted.
	private bool scouted;

	// Id of the terrain type.
	private string terrainTypeId;

	// List of potential enemies encountered when scouting the tile.
	private List<IEnumerable<string>> enemies;

	// Uids of the region objects kept by the tile. Each corresponds to a type id in the RegionObjectField enum.
	private long[] regionObjectUids = new long[Enum.GetNames(typeof(RegionObjectField)).Length];

	// Holds the id of the region.
	private string regionId;

	// Holds the current visibility of the tile.
	[NonSerialized] private bool seen;
	[NonSerialized] private Dictionary<object, float> _visibility = null;

	// Holds a puddle of blood spilled on this tile.
	private BloodPuddle bloodPuddle;

	// The positions of visual deco on this tile.
	private SerializedVector2[] decoPositions;

	// The sprites that are randomly picked from when laying out the initial deco on the tile.
	private string[] decoSprites;

	// Flag determining whether the tile is visible or not.
	private bool visible = true;

	// How much darkening is applied to an unseen tile (normally)
	private static readonly float seenDarkenAmount = 0.6f;

	// At which visibility should be use the normal visiblity rendering, or the 'seen' renderig. Seen is slightly more
	// darkened as it is the far fog of war.
	private static readonly float visibilityThreshold = 0.6f;

	// Creates a new tile in the given region at the given position, with dirt terrain and no objects.
	public RegionTile(Region region, MapPosition position, bool shouldRenderBg)
	{
		regionId = region.Id;
		this.position = position;
		this.shouldRenderBg = shouldRenderBg;
		terrainTypeId = "dirt";
		for (var i = 0; i < regionObjectUids.Length; i++)
		{
			// -1 marks an empty slot; Objects, HasDecorations and GetObjectValue all treat any
			// negative uid as empty, so slots must start here rather than at the default 0.
			regionObjectUids[i] = -1;
		}
	}

	// The id of the tile. It's based on position on the map.
	public string Id
	{
			// Two tiles at the same position in different regions share this id, so it is only
			// unique within a region.
			get { return string.Format("({0},{1})", position.x, position.y); }
	}

	// The currently occupying terrain type, which is used to determine if the tile is land, water or something else. Also 
	// determines movement speed and decoration.
	public TerrainType TerrainType
	{
		get { return EntityTypeGetter<TerrainType>.GetEntityType(terrainTypeId); }
		set { terrainTypeId = value.Id; }
	}

	// Flag indicating whether the tile has been scouted or not.
	public bool Scouted
	{
		get { return scouted; }
		set
		{
			scouted = value;
			RefreshMap();
		}
	}

	// Flag indicating whether it's currently in the field of view of a survivor.
	public bool Visible
	{
		// A tile flagged visible is always visible; otherwise it counts as visible only while
		// survivor sight keeps DarkenAmount under the threshold.
		get { return (visible) ? true : DarkenAmount < visibilityThreshold; }
		set
		{
			visible = value;
			RefreshMap();
		}
	}

	// Flag indicating whether this tile is currently visible or has been seen.
	public bool VisibleOrSeen
	{
		// DarkenAmount is 0, the seen amount 0.6 or 1, so this is true whenever the tile is
		// visible or has been seen.
		get { return Visible || DarkenAmount < 1f; }
	}

	// The puddle of blood spilled on this tile, or null.
	public BloodPuddle BloodPuddle
	{
		get { return bloodPuddle; }
	}

	// Flag indicating whether the tile is in the world or not.
	public bool IsWorld
	{
		get { return regionId == RegionManager.WorldRegionId; }
	}

	// Flag indicating if this tile may have decoration or not, which is the case when no objects are on it.
	public bool HasDecorations
	{
		// True only when every slot is empty; any object on the tile suppresses decoration.
		get { return regionObjectUids.Where(x => x >= 0).Count() == 0; }
	}

	// Returns the task associated with this tile, which is the region object's task.
	public TaskBase TileTask
	{
		get { return RegionObject != null ? RegionObject.Task : null; }
	}

	// Returns the main title of the tile and whatever is on it, if anything.
	public string InfoTitle
	{
		get
		{
			return RegionObject != null ? RegionObject.Type.Name : (Resource != null ? Resource.Type.Name : string.Empty);
		}
	}

	// Determines whether the tile is passable or not.
	public bool IsPassable
	{
		get { return Objects.Where(obj => !obj.IsPassable(position)).Count() == 0; }
	}

	// Determines whether the tiles blocks shooting.
	public bool IsShotBlocking
	{
		get { return Objects.Where(obj => obj.IsShotBlocking(position)).Count() > 0; }
	}

	// Defines the potential cover position on the tile. This does not apply to all tiles, mainly to obstacles like rubble,
	// walls and fallen tree trunks.
	public float CoverPercent
	{
		get
		{
			var objs = Objects;
			if (objs.Count == 0)
			{
				return 0;
			}

			// Cover is the best cover among the objects, not a sum. For example, objects with
			// cover 0.3 and 0.5 give 0.5.
			return Objects.Select(obj => obj.Type.CoverPercent).Aggregate(Mathf.Max);
		}
	}

	// Returns true if the tile is not blocked by an obstacle, which is also used for evaluating wheter some things may be
	// built on top of it or not.
	public bool CanBuild
	{
		get { return Objects.Where(obj => !obj.CanBuildInTile(position)).Count() == 0; }
	}

	// Returns true if the tile is on top of an interior building or not.
	public bool IsInterior
	{
		get { return Building != null; }
	}

	// Returns the region associated with the tile.
	public Region Region
	{
		get { return GameState.Instance.regions.GetRegion(regionId); }
	}

	// Generic map object on the tile. This can be most things, including containers, static things like grass, interactables,
	// etc. See the specialized references for more specific accessing.
	public RegionObject RegionObject
	{
		get { return GetObjectValue(RegionObjectField.RegionObject); }
	}

	// Returns the resource object stored on the tile, or null.
	public RegionObject Resource
	{
		get { return GetObjectValue(RegionObjectField.Resource); }
	}

	// Returns the building object that exists on the tile, or null, if there's nothing in the tile.
	public RegionObject Building
	{
		get { return GetObjectValue(RegionObjectField.Building); }
	}

	// Returns the world type object that exists in the tile. These may be behind other objects stored on the tile.
	public RegionObject WorldObject
	{
		get { return GetObjectValue(RegionObjectField.WorldObject); }
	}

	// Returns all the objects stored on the tile, most of which have already been described above.
	public List<RegionObject> Objects
	{
		get
		{
			List<RegionObject> objs = new List<RegionObject>();
			foreach (var uid in regionObjectUids)
			{
				if (uid >= 0)
				{
					objs.Add(GameState.Instance.allObjects.GetRegionObject(uid));
				}
			}

			return objs;
		}
	}

	// Returns all potential enemies that would be encountered when scouting the tile, generated by the world type object.
	public List<IEnumerable<string>> Enemies
	{
		get
		{
			// Enemies are generated once and cached; AddObject and RemoveObject reset the cache
			// when the world object changes, so the list is rebuilt on the next read.
			if (enemies != null) return enemies;
			if (WorldObject == null)
			{
				enemies = new List<IEnumerable<string>>();
			}
			else
			{
				enemies = WorldObject.GenerateEnemies();
			}

			return enemies;
		}
	}

	// Returns an enumerable with information that might be displayed on the tile.
	public IEnumerable<IInfoSlab> DisplayInfos
	{
		get
		{
            if (RegionObject != null)
            {
                if (Resource != null)
                {
                    return RegionObject.DisplayInfos.Concat(Resource.DisplayInfos);
                }
                else
                {
                    return RegionObject.DisplayInfos;
                }
            }
            else if (Resource != null)
            {
                return Resource.DisplayInfos;
            }
            else
            {
                // Callers get null rather than an empty sequence when the tile holds neither a
                // region object nor a resource.
                return null;
            }
            
		}
	}

	// Returns the darkening of the tile; 0 means a fully visible tile, 1 means pure black tile. The darkening is derived
	// from the visibility given by survivors, and a tile that has been seen is only partly darkened.
	public float DarkenAmount
	{
		get
		{
			if (visible)
			{
				return 0;
			}

			// Only survivors count toward darkening; other combatants' entries are ignored. With
			// no survivor entries, Mathf.Max of an empty array returns 0, so the tile is fully
			// dark unless seen.
			var visibilityValue = Mathf.Max(Visibility.Cast<KeyValuePair<object, float>>().Where(
				vis => vis.Key is Survivor).Select(vis => vis.Value).ToArray());

			// If visibility is 0.6 or above it's visible, otherwise if it has been seen it'll have a minimal darkening, else
			// it's PURE BLACK.
			var darkness = visibilityValue >= visibilityThreshold ? 0 : 1;
			// Darkness is 0 or 1, then capped by the seen amount. For example, visibility 0.5
			// gives darkness 1, and a seen tile returns 0.6.
			return Mathf.Min(darkness, seen ? seenDarkenAmount : 1);
		}
	}

	// Returns the commands that may be applied to this tile.
	public IEnumerable<IContextCommand> Commands
	{
		get
		{
			// A busy tile offers only the cancel command; every other command is hidden until its
			// task ends.
			if (TileTask != null)
			{
				return new List<IContextCommand>(new IContextCommand[]
				{
					new CancelTaskCommand(TileTask),
				});
			}

			List<IContextCommand> commands = new List<IContextCommand>();

			foreach (var obj in Objects)
			{
				commands.AddRange(obj.Type.Commands);
			}

			if (!Scouted)
			{
				commands.Add(EntityTypeGetter<MissionType>.GetEntityType("scout"));
			}

			if (RegionObject != null && RegionObject.IsDestructible)
			{
				commands.Add(new DestroyCommand(RegionObject));
			}

			// A building can be destroyed from this tile only while no tile it covers holds a
			// region object.
			if (RegionObject == null && Building != null && Building.IsDestructible)
			{
				var hasObject = false;
				foreach (var otherTile in Building.Tiles)
				{
					if (otherTile.RegionObject != null)
					{
						hasObject = true;
						break;
					}
				}

				if (!hasObject)
				{
					commands.Add(new DestroyCommand(Building));
				}
			}

			return commands;
		}
	}

	// Scouts the tile and applies visibility to all tiles within a small range.
	public void Scout(int distance)
	{
		Scouted = Visible = true;
		// The distance is scaled by 100 before being passed to GetNeighbours.
		foreach (var tile in Region.GetNeighbours(position, distance * 100, true, true))
		{
			tile.Visible = true;
		}
	}

	// Generates visual decoration based on the decoration amount stored in the terrain type.
	public SerializedVector2[] DecorationPositions
	{
		get
		{
			// The layout is rolled once and cached, so the random decoration stays the same across
			// redraws. It is not rebuilt if objects are added later.
			if (decoPositions == null)
			{
				if (!HasDecorations)
				{
					decoPositions = new SerializedVector2[]
					{
					};
				}
				else
				{
					// A negative roll from the configured range is clamped to 0 decorations.
					decoPositions = new SerializedVector2[Mathf.Max(0, ConfigUtils.GetRandomFromRangeInt(TerrainType.DecoAmount))];
					for (var i = 0; i < decoPositions.Length; i++)
					{
						// Offsets are between -0.5 and 0.5, which keeps each decoration within
						// half a tile of the centre.
						var posRange = new Vector2(0.5f, 0.5f);
						decoPositions[i] = new SerializedVector2(UnityEngine.Random.Range(-posRange.x, posRange.x),
							UnityEngine.Random.Range(-posRange.y, posRange.y));
					}
				}
			}

			return decoPositions;
		}
	}

	// Returns the randomly chosen decoration sprites that is used when laying out initial data, one for each decoration
	// position.
	public string[] DecorationSprites
	{
		get
		{
			if (decoSprites == null)
			{
				if (!HasDecorations)
				{
					decoSprites = new string[]
					{
					};
				}
				else
				{
					// Sprite count follows DecorationPositions, so the two arrays always index in
					// parallel.
					decoSprites = new string[DecorationPositions.Length];
					for (var i = 0; i < decoSprites.Length; i++)
					{
						decoSprites[i] =
							TerrainType.DecoSprites[UnityEngine.Random.Range(0, TerrainType.DecoSprites.Length)];
					}
				}
			}

			return decoSprites;
		}
	}

	// Internal visiblity dict getter.
	private Dictionary<object, float> Visibility
	{
		get
		{
			if (_visibility == null)
			{
				_visibility = new Dictionary<object, float>();
			}

			return _visibility;
		}
	}

	// Sets the visibility of a tile based on who has seen the tile.
	public void SetVisibility(object looker, float visibility)
	{
		// Lookers that are not combatants are ignored entirely, so they raise no change event.
		if (!(looker is ICombatant))
		{
			return;
		}

		var entity = looker as ICombatant;
		// A zero or negative visibility removes the entry instead of storing it, so the dictionary
		// holds only active lookers.
		if (visibility <= 0)
		{
			Visibility.Remove(entity);
		}
		else
		{
			Visibility[entity] = visibility;
			// Seen is set only by a survivor whose sight makes the tile count as visible. It stays
			// set until ClearVisiblity or a game load.
			if (entity is Survivor && DarkenAmount < visibilityThreshold)
			{
				seen = true;
			}
		}

		if (onVisibilityChange != null)
		{
			onVisibilityChange();
		}
	}

	// Removes all visibility from this tile.
	public void ClearVisiblity()
	{
		seen = false;
		Visibility.Clear();
	}

	// Creates a puddle of blood on the tile.
	public void CreateBloodPuddle(Vector2 position)
	{
		// Only one puddle is kept per tile; later spills are ignored until ClearBloodPuddle runs.
		if (bloodPuddle != null)
		{
			return;
		}

		bloodPuddle = new BloodPuddle(regionId, position);
		DisplayChanged();
	}

	// Drains the puddle of blood on the tile.
	public void ClearBloodPuddle()
	{
		bloodPuddle = null;
	}

	// This is called on all tiles after a game has been loaded, to rebind events since they're stored at runtime and
	// cannot be saved to disk.
	public void OnGameLoaded()
	{
		foreach (var obj in Objects)
		{
			obj.onDisplayInfoChange += DisplayInfoChanged;
			obj.onDisplayChange += DisplayChanged;
		}

		// Seen is not saved, so after a load the fog of war has to be rebuilt from fresh
		// visibility.
		seen = false;
	}

	// Removes a region object from the tile.
	public void RemoveObject(RegionObject obj)
	{
		// The field is derived from obj's type, which throws on null obj, so this clears whatever
		// occupies that field.
		SetObjectValue(GetRegionObjectField(obj), null);
		if (GetRegionObjectField(obj) == RegionObjectField.WorldObject)
		{
			enemies = null;
		}
	}

	// Adds a region object to the tile. Internally, this will partition the type of the object which will be stored.
	public void AddObject(RegionObject obj)
	{
		// The field is computed before the null check, so a null obj throws there before the error
		// is logged.
		var field = GetRegionObjectField(obj);
		if (obj == null)
		{
			Debug.LogError("Using AddObject with null object");
		}
		if (obj != null && GetObjectValue(field) != null)
		{
			Debug.LogErrorFormat("Replacing object in field {0}. Old: {1}, New: {2}",
				field.ToString(), GetObjectValue(field).Name, obj.Name);
		}

		// An occupied field is overwritten; the old object only loses its event bindings and stays
		// in the global object store.
		SetObjectValue(field, obj);
		if (GetRegionObjectField(obj) == RegionObjectField.WorldObject)
		{
			enemies = null;
		}
	}

	// Returns the object in the same field as obj. This will be null if the field is empty, otherwise it returns the object.
	public RegionObject GetObjectInSameField(RegionObject obj)
	{
		return GetObjectValue(GetRegionObjectField(obj));
	}

	// Retrieves a region object in a given field. Returns null if nothing is found, else the regiton object.
	private RegionObject GetObjectValue(RegionObjectField field)
	{
		return GameState.Instance.allObjects.GetRegionObject(regionObjectUids[(int)field]);
	}

	// Sets a region object value in a given field. This wraps the logic for setting the field and Uid. This also handles
	// events which have been attached to the objects.
	private void SetObjectValue(RegionObjectField field, RegionObject value)
	{
		var oldObject = GetObjectValue(field);
		// Listeners are rebound only on an actual change, which avoids subscribing the same object
		// twice.
		if (oldObject != value)
		{
			if (oldObject != null)
			{
				oldObject.onDisplayInfoChange -= DisplayInfoChanged;
				oldObject.onDisplayChange -= DisplayChanged;
			}

			if (value != null)
			{
				value.onDisplayInfoChange += DisplayInfoChanged;
				value.onDisplayChange += DisplayChanged;
			}
		}

		regionObjectUids[(int)field] = (value == null ? -1 : value.Uid);
	}

	// Returns the field in which the obj should be stored.
	private RegionObjectField GetRegionObjectField(RegionObject obj)
	{
		// Type flags are checked in this order, so a type flagged as both resource and building is
		// stored as a resource.
		if (obj.Type.IsResource)
		{
			return RegionObjectField.Resource;
		}

		if (obj.Type.IsBuilding)
		{
			return RegionObjectField.Building;
		}

		if (obj.Type.IsWorld)
		{
			return RegionObjectField.WorldObject;
		}

		return RegionObjectField.RegionObject;
	}

	// Flag the map for rendering
	private void RefreshMap()
	{
		if (onDisplayChange != null)
		{
			onDisplayChange();
		}

		if (onVisibilityChange != null)
		{
			onVisibilityChange();
		}
	}

	// Notifies listeners that the display info of the tile has changed.
	private void DisplayInfoChanged()
	{
		if (onDisplayInfoChange != null)
		{
			onDisplayInfoChange();
		}
	}

	// Flags the tiles as requiring visual update.
	private void DisplayChanged()
	{
		if (onDisplayChange != null)
		{
			onDisplayChange();
		}
	}
}
