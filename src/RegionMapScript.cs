/*
 * Builds and holds the on-screen map of one Region: a background sprite with two fog layers, one
 * tile object per grid cell, a CombatantScript per survivor keyed by Uid, a TaskforceScript per
 * taskforce keyed by Id, four border pieces and a RegionTaskDrawer. Static helpers convert between
 * grid positions and world units, where each tile is 1×1 with its bottom-left corner at (x, y).
 * Create only adds the component to a new GameObject; Initialize must then run with the region
 * before tiles or lookups are used. Listeners redraw tiles when region objects change, set tile
 * selection, and rebuild a survivor's visual when its appearance changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RegionMapScript : MonoBehaviour {

	private static readonly float MAP_Z = 10;

	/// <summary>
	/// Indexed [x, y] and sized SizeX by SizeY in Initialize.
	/// </summary>
	private RegionTileScript[,] tileScripts;
	private Region region;
	private GameObject tilesContainer;

	private SpriteRenderer mapSpriteDisplay;
	private SpriteRenderer fogSprite;
	private SpriteRenderer fogClearSprite;

	private Dictionary<long, CombatantScript> survivorScripts = new Dictionary<long, CombatantScript>();
	private Dictionary<string, TaskforceScript> taskforceScripts = new Dictionary<string, TaskforceScript>();

	/// <summary>
	/// corners[i, j] is the offset (i, j, 0) from a tile's bottom-left, so [1,0] steps one unit in
	/// x, [0,1] one in y and [1,1] reaches the opposite corner.
	/// </summary>
	public static readonly Vector3[,] corners = new Vector3[,] { { new Vector3(0, 0, 0), new Vector3(0, 1, 0)}, { new Vector3(1, 0, 0), new Vector3(1, 1, 0)} };

	public Vector3 BottomLeft { get { return ToWorldPosition(MapPosition.Position(0, 0)); } }
	/// <summary>
	/// BottomLeft is the origin, so a 20×15 region gives TopRight (20,15,0).
	/// </summary>
	public Vector3 TopRight { get { return BottomLeft + corners[1, 0] * region.SizeX + corners[0, 1] * region.SizeY; } }

	public static Vector3 ToWorldPosition(MapPosition pos) {
		return ToWorldPosition(pos.x, pos.y);
	}

	public static Vector3 ToWorldPosition(MapPosition pos, float z) {
		return ToWorldPosition(pos.x, pos.y, z);
	}

	public static Vector3 ToWorldPosition(int x, int y) { return ToWorldPosition(x, y, 0); }
	/// <summary>
	/// One world unit per tile with no scaling; z is passed through unchanged.
	/// </summary>
	public static Vector3 ToWorldPosition(int x, int y, float z) {
		return new Vector3(x, y, z);
	}

	/// <summary>
	/// Corner offsets have z 0, so every corner keeps the given z; tile (3,4) gives [1,1] =
	/// (4,5,z).
	/// </summary>
	public static Vector3[,] GetCorners(MapPosition pos, float z) {
		Vector3 origin = ToWorldPosition(pos, z);
		Vector3[,] outCorners = new Vector3[2, 2];
		for (int i = 0; i <= 1; i++) {
			for (int j = 0; j <= 1; j++) {
				outCorners[i, j] = origin + corners[i, j];
			}
		}
		return outCorners;
	}

	/// <summary>
	/// Edges in order: left, bottom, top, right; the top and right edges start from the opposite
	/// corner.
	/// </summary>
	public static IEnumerable<MyEdge> GetEdges(MapPosition pos) {
		Vector3 origin = ToWorldPosition(pos);
		MyEdge[] edges = new MyEdge[4];
		edges[0] = new MyEdge(origin + corners[0,0], origin + corners[0,1]);
		edges[1] = new MyEdge(origin + corners[0,0], origin + corners[1,0]);
		edges[2] = new MyEdge(origin + corners[1,1], origin + corners[0,1]);
		edges[3] = new MyEdge(origin + corners[1,1], origin + corners[1,0]);
		return edges;
	}

	/// <summary>
	/// Adds one tile height, giving the top edge of a tile whose bottom is at y.
	/// </summary>
	public static float ToTop(float y) {
		return corners[0,1].y + y;
	}

	/// <summary>
	/// Flooring maps negatives downward: (-0.2, 3.9) becomes tile (-1, 3).
	/// </summary>
	public static MapPosition ToMapPosition(float x, float y) {
		return MapPosition.Position(Mathf.FloorToInt(x), Mathf.FloorToInt(y));
	}

	public static MapPosition ToMapPosition(Vector3 worldPosition) {
		return MapPosition.Position(Mathf.FloorToInt(worldPosition.x), Mathf.FloorToInt(worldPosition.y));
	}

	public static Vector3 ToTileCenter(MapPosition pos) {
		return ToTileCenter(ToWorldPosition(pos));
	}
	/// <summary>
	/// Adds (0.5, 0.5, 0): tile (3,4) has its centre at (3.5, 4.5, 0).
	/// </summary>
	public static Vector3 ToTileCenter(Vector3 tileBottomLeft) {
		return tileBottomLeft + corners[1, 1] * 0.5f;
	}

	public static Vector3 ToTileBottom(MapPosition pos) {
		return ToTileBottom(ToWorldPosition(pos));
	}
	/// <summary>
	/// Adds (0.5, 0, 0), the midpoint of the tile's bottom edge.
	/// </summary>
	public static Vector3 ToTileBottom(Vector3 tileBottomLeft) {
		return tileBottomLeft + corners[1, 0] * 0.5f;
	}

	public static Vector3 ToTileSurvivorFeet(MapPosition pos) {
		return ToTileSurvivorFeet(ToWorldPosition(pos));
	}
	/// <summary>
	/// The bottom midpoint raised by 0.1: tile (3,4) gives (3.5, 4.1, 0).
	/// </summary>
	public static Vector3 ToTileSurvivorFeet(Vector3 tileBottomLeft) {
		return ToTileBottom(tileBottomLeft) + new Vector3(0f, 0.1f, 0);
	}

	private void Awake() {
		RegionObjectManager.regionObjectAdded += RegionObjectAdded;
		RegionObjectManager.regionObjectRemoved += RegionObjectRemoved;
		EventDispatch.onRegionObjectSelected += RegionObjectSelected;
		// AddComponent in Create runs Awake at once, so GameManager and its survivor customization
		// panel must already exist.
		GameManager.Instance.PanelManager.SurvivorCustomization.onSurvivorAppearanceChanged += SurvivorAppearanceChanged;
	}

	void OnDestroy() {
		RegionObjectManager.regionObjectAdded -= RegionObjectAdded;
		RegionObjectManager.regionObjectRemoved -= RegionObjectRemoved;
		EventDispatch.onRegionObjectSelected -= RegionObjectSelected;
		GameManager.Instance.PanelManager.SurvivorCustomization.onSurvivorAppearanceChanged -= SurvivorAppearanceChanged;
	}

	public static RegionMapScript Create(Region region) {
		Debug.Log("Started instantiating map: " + Time.realtimeSinceStartup);
		GameObject container = new GameObject("RegionMap");
		RegionMapScript regionMapScript = container.AddComponent<RegionMapScript>();
		return regionMapScript;
	}

	public void Initialize(Region region) {
		this.region = region;
		// Children are placed at local z 0, so everything on the map inherits z 10 from here.
		transform.position = new Vector3(0, 0, MAP_Z);

		// Background and both fog layers exist only when the region names a map sprite; otherwise
		// those fields stay null.
		if (!string.IsNullOrEmpty(region.MapSpriteName)) { // bg image
			mapSpriteDisplay = new GameObject("MapSprite").AddComponent<SpriteRenderer>();
			mapSpriteDisplay.transform.SetParent(transform);
			mapSpriteDisplay.transform.localPosition = Vector3.zero;
			mapSpriteDisplay.sprite = GameManager.Instance.SpriteManager.GetSprite(region.MapSpriteName, false);
			mapSpriteDisplay.sortingOrder = ZPositions.TileBackground;

			fogClearSprite = new GameObject("FogClearMask").AddComponent<SpriteRenderer>(); // the inverse of the fog for show purpose

			fogClearSprite.sharedMaterial = GameManager.Instance.fogMaskClearMaterial;
			fogClearSprite.transform.SetParent(transform);
			fogClearSprite.transform.localPosition = Vector3.zero;
			fogClearSprite.sprite = GameManager.Instance.SpriteManager.GetSprite("worldfog", false);
			fogClearSprite.color = new Color(0, 0, 0, 0);
			fogClearSprite.sortingOrder = ZPositions.FogMaskClear;

			fogSprite = new GameObject("FogSprite").AddComponent<SpriteRenderer>();
			fogSprite.sharedMaterial = GameManager.Instance.fogMaterial;
			fogSprite.transform.SetParent(transform);
			fogSprite.transform.localPosition = Vector3.zero;
			fogSprite.sprite = GameManager.Instance.SpriteManager.GetSprite("worldfog", false);
			fogSprite.sortingOrder = ZPositions.Fog;
		}

		// Initialize can run again, and the previous tile container is replaced rather than added
		// to.
		if (tilesContainer != null) {
			Destroy(tilesContainer);
		}
		tilesContainer = new GameObject("Region Tiles");
		tilesContainer.transform.SetParent(transform);

		// map tiles
		tileScripts = new RegionTileScript[region.SizeX, region.SizeY];
		// tileScripts and tilesContainer must be set before this, as InstantiateTile writes into
		// both.
		this.region.IterateTiles(InstantiateTile);

		// survivors
		survivorScripts = new Dictionary<long, CombatantScript>();
		foreach (Survivor survivor in region.survivors.AllSurvivors) {
			InstantiateSurvivor(survivor);
		}


		// taskforces
		taskforceScripts = new Dictionary<string, TaskforceScript>();
		foreach (Taskforce taskforce in region.taskforces.Contents) {
			InstantiateTaskforce(taskforce);
		}

		// Borders at the midpoint of each side, rotated to face inward; 20×15 gives bottom (10,0),
		// left (0,7.5), top (10,15), right (20,7.5). Halving the extent gives the midpoint only
		// because BottomLeft is the origin.
		CreateBorder((TopRight.x - BottomLeft.x)/2, BottomLeft.y, 0);
		CreateBorder(BottomLeft.x, (TopRight.y - BottomLeft.y)/2, 270);
		CreateBorder((TopRight.x - BottomLeft.x)/2, TopRight.y, 180);
		CreateBorder(TopRight.x, (TopRight.y - BottomLeft.y)/2, 90);

		// Created after the tiles, because the task drawer draws onto tile scripts straight away.
		RegionTaskDrawer.Create(region, this);
		
		Debug.Log("Done instantiating map: " + Time.realtimeSinceStartup);
	}

	private void CreateBorder(float x, float y, float rotation) {
		GameObject border = Instantiate(GameManager.Instance.mapBorderPrefab) as GameObject;
		border.transform.SetParent(transform);
		border.transform.localPosition = new Vector3(x, y, 0);
		border.transform.localEulerAngles = new Vector3(0, 0, rotation);
	}


	public void RedrawTile(MapPosition position) {
		GetTileScript(position).Redraw();
	}

	/// <summary>
	/// No bounds check: a position outside SizeX by SizeY throws IndexOutOfRangeException.
	/// </summary>
	public RegionTileScript GetTileScript(MapPosition position) { return tileScripts[position.x, position.y]; }
	public CombatantScript GetSurvivorScript(long survivorUid) {
		if (!survivorScripts.ContainsKey(survivorUid)) {
			Debug.LogError("Can't find script for survivor " + survivorUid);
			return null;
		} 
		return survivorScripts[survivorUid];
	}

	// ---------- EVENT LISTENERS ----------

	public void TaskforceAdded(Taskforce taskforce, string regionId) {
		// Events for other regions are ignored by comparing region Id strings.
		if (regionId != region.Id) {
			return;
		}
		InstantiateTaskforce(taskforce);
	}

	public void SurvivorAdded(Survivor survivor, string regionId) {
		if (regionId != region.Id) {
			return;
		}
		InstantiateSurvivor(survivor);
	}

	public void TaskforceRemoved(Taskforce taskforce, string regionId) {
		if (regionId != region.Id) {
			return;
		}
		RemoveTaskforce(taskforce);
	}

	public void SurvivorRemoved(long survivorUid, string regionId) {
		if (regionId != region.Id) {
			return;
		}
		RemoveSurvivor(survivorUid);
	}

	/// <summary>
	/// Each tile shows the calculator's distance for its own position.
	/// </summary>
	public void DisplayDistances(DijkstraPathCalculator calculator) {
		foreach (RegionTileScript script in tileScripts) {
			script.DisplayDistance(calculator.GetDistance(script.Tile.position));
		}
	}

	public void SetCombatMode(bool combatMode) {
		foreach (CombatantScript survivor in survivorScripts.Values) {
			survivor.SetCombatMode(combatMode);
		}
	}

	// ---------- PRIVATE METHODS ----------

	private void InstantiateTile(int x, int y, RegionTile tile) {
		tileScripts[x, y] = RegionTileScript.Create(tile);
		tileScripts[x, y].transform.SetParent(tilesContainer.transform, true);
	}

	private void InstantiateSurvivor(Survivor survivor) {
		survivorScripts[survivor.Uid] = CombatantScript.Create(survivor, this);
	}

	private void InstantiateTaskforce(Taskforce taskforce) {
		taskforceScripts[taskforce.Id] = TaskforceScript.Create(taskforce, this);
	}

	private void RemoveTaskforce(Taskforce taskforce) {
		if (taskforceScripts.ContainsKey(taskforce.Id)) {
			Destroy(taskforceScripts[taskforce.Id].gameObject);
			taskforceScripts.Remove(taskforce.Id);
		}
	}

	private void RemoveSurvivor(long survivorUid) {
		if (survivorScripts.ContainsKey(survivorUid)) {
			survivorScripts.Remove(survivorUid);
		}
	}

	private void RegionObjectAdded(Region region, RegionObject obj) {
		// Regions are compared by reference, not by Id.
		if (region != this.region) {
			return;
		}
		// An object can cover several tiles, and each one is redrawn.
		foreach (MapPosition position in obj.TilePositions) {
			RedrawTile(position);
		}
	}

	private void RegionObjectRemoved(Region region, RegionObject obj) {
		if (region != this.region) {
			return;
		}
		foreach (MapPosition position in obj.TilePositions) {
			RedrawTile(position);
		}
	}

	/// <summary>
	/// Only the object's base tile is marked, even for objects covering several tiles.
	/// </summary>
	private void RegionObjectSelected(RegionObject obj, bool selected) {
		MapPosition position = obj.BasePosition;
		tileScripts[position.x, position.y].SetSelected(selected);
	}

	private void SurvivorAppearanceChanged(Survivor survivor) {
		// Only survivors already on this map are rebuilt: the old script is told it was removed,
		// then a new one takes the same Uid entry.
		if (survivorScripts.ContainsKey(survivor.Uid)) {
			survivorScripts[survivor.Uid].RemovedFromMap();
			InstantiateSurvivor(survivor);
		}
	}
}
