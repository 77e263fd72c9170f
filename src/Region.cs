/*
 * Holds one tile grid with its survivors, taskforces and objects, and answers grid queries about
 * bounds, neighbours, line of fire, sight, walking, nearest matching tile and gradual scouting.
 * The tile array and flags are serialized. The object manager, path calculator and impassable-tile
 * list are not serialized and are rebuilt in OnGameLoaded, which also re-subscribes to the static
 * object events. Those handlers keep impassableTiles in step as objects are placed and removed,
 * and CanWalkBetween tests segments against that list. Line checks march a point in 0.1 steps
 * across tiles and ask a caller's predicate about each tile entered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A single region in the game world, such as the Base or a player-operated region.
/// Region contains a map and all of its objects, with functions for region-wide visibility, pathfinding and other stuff.
/// </summary>
[Serializable]
public class Region
{
	protected string id;
	/// <summary>
	/// Indexed [x, y], sized sizeX by sizeY in the constructor.
	/// </summary>
	protected RegionTile[,] tiles;

	protected int sizeX;
	protected int sizeY;

	/// <summary>
	/// True when the region was built invisible; while false, ClearVisibility does nothing.
	/// </summary>
	protected bool fogOfWar;

	protected string mapSpriteName;

	public SurvivorManager survivors;
	public TaskforceManager taskforces;

	/// <summary>
	/// When set, PathCalculator invokes this on every access in place of the A* calculator.
	/// </summary>
	[NonSerialized]
	public Func<IPathCalculator> pathCalculatorOverride;


	[NonSerialized]
	public RegionObjectManager objects;
	[NonSerialized]
	protected List<RegionTile> impassableTiles;

	[NonSerialized]
	private IPathCalculator pathCalculator;


	[NonSerialized]
	private List<RegionTile> neighboringTiles;



	public Region(string id, int sizeX, int sizeY, bool visible, string mapSpriteName)
	{
		this.sizeX = sizeX;
		this.sizeY = sizeY;

		this.tiles = new RegionTile[sizeX, sizeY];
		this.id = id;
		this.objects = new RegionObjectManager(this);
		this.survivors = new SurvivorManager(id);
		this.taskforces = new TaskforceManager(id);
		this.mapSpriteName = mapSpriteName;
		this.impassableTiles = new List<RegionTile>();

		// The events are static, so every region receives every addition and removal; the handlers
		// ignore other regions.
		RegionObjectManager.regionObjectAdded += OnRegionObjectAdded;
		RegionObjectManager.regionObjectRemoved += OnRegionObjectRemoved;

		for (int x = 0; x < sizeX; ++x)
		{
			for (int y = 0; y < sizeY; ++y)
			{
				// The third argument is true exactly when no map sprite name was given.
				this.tiles[x, y] = new RegionTile(this, MapPosition.Position(x, y), String.IsNullOrEmpty(mapSpriteName));
				this.tiles[x, y].Visible = visible;
				this.tiles[x, y].Scouted = visible;
			}
		}

		this.pathCalculator = new AstarPathCalculator(this);

		this.fogOfWar = !visible;
	}

	public int SizeX
	{
		get
		{
			return sizeX;
		}
	}

	public int SizeY
	{
		get
		{
			return sizeY;
		}
	}

	public string Id
	{
		get
		{
			return id;
		}
	}

	public bool IsFogOfWar
	{
		get
		{
			return fogOfWar;
		}
	}

	public string MapSpriteName
	{
		get
		{
			return mapSpriteName;
		}
	}

	public IEnumerable<RegionTile> AllTiles
	{
		get
		{
			// Enumerates the 2D array with y varying fastest: [0,0], [0,1], and so on.
			return this.tiles.Cast<RegionTile>();
		}
	}

	/// <summary>
	/// Returns the current IPathCalculator that should be used for pathfinding.
	/// </summary>
	public IPathCalculator PathCalculator
	{
		get
		{
			if (this.pathCalculatorOverride != null)
			{
				// The delegate runs each time, so each access may return a different instance.
				return this.pathCalculatorOverride();
			}
			else
			{
				return this.pathCalculator;
			}
		}
	}

	/// <summary>
	/// Returns the path calculator for the region, does never use caching.
	/// </summary>
	public IPathCalculator NonCachedPathCalculator
	{
		get
		{
			// Always the region's own A* calculator; any override is ignored.
			return this.pathCalculator;
		}
	}

	public RegionTile GetTile(MapPosition position)
	{
		return GetTile(position.x, position.y);
	}

	public RegionTile GetTile(int x, int y)
	{
		// Out-of-range coordinates return null rather than throwing.
		if (!IsInBounds(x, y)) { return null; }

		return tiles[x, y];
	}

	public void IterateTiles(Action<int, int, RegionTile> iterator)
	{
		for (int x = 0; x < sizeX; ++x)
		{
			for (int y = 0; y < sizeY; ++y)
			{
				iterator(x, y, tiles[x, y]);
			}
		}
	}

	public bool IsInBounds(MapPosition position)
	{
		return IsInBounds(position.x, position.y);
	}

	public bool IsInBounds(int x, int y)
	{
		// Equivalent to 0 <= x < sizeX and 0 <= y < sizeY.
		return !(x < 0 || x >= sizeX || y < 0 || !(y < sizeY));
	}

	public bool CanShoot(MapPosition source, MapPosition target)
	{
		// With failCount 1 and edges checked, any shot-blocking tile entered along the line,
		// including the target, makes this false.
		return this.CheckPath(source, target, (position) =>
		{
			return !GetTile(position).IsShotBlocking;
		}, 1);
	}

	public bool CanSee(MapPosition source, MapPosition target)
	{
		// True if any of the target's four corners can be reached. Source, target and
		// out-of-bounds tiles count as clear, and failCount 2 tolerates one blocking tile along
		// the way.
		return this.CheckPathCornersOr(source, target, (position) =>
		{
			var tile = GetTile(position);
			return tile == null || !tile.IsShotBlocking || tile.position == target || tile.position == source;
		}, 2);
	}

	public IEnumerable<RegionTile> GetNeighbours(MapPosition position, int distanceMultiplied, bool includeSelf = false, bool square = false)
	{
		// The search box has integer radius distanceMultiplied / 100, so 150 gives radius 1.
		// Unless square is set, each tile must also satisfy Utils.GetDistanceMultiplied <=
		// distanceMultiplied.
		int distance = distanceMultiplied / 100;
		var ret = new List<RegionTile>();
		for (int cx = position.x - distance; cx <= position.x + distance; ++cx)
		{
			for (int cy = position.y - distance; cy <= position.y + distance; ++cy)
			{
				if (!includeSelf && cx == position.x && cy == position.y) { continue; }
				if (this.IsInBounds(cx, cy))
				{
					if (square || Utils.GetDistanceMultiplied(position, tiles[cx, cy].position, 141) <= distanceMultiplied)
					{
						ret.Add(tiles[cx, cy]);
					}
				}
			}
		}
		return ret;
	}

	public IEnumerable<RegionTile> GetConnectedTiles(MapPosition position)
	{
		var ret = new List<RegionTile>();

		foreach (var tile in GetNeighbours(position, 100, false, false))
		{
			// Keeping only tiles that share a row or column leaves at most the four orthogonal
			// neighbours.
			if (tile.position.x == position.x || tile.position.y == position.y)
			{
				ret.Add(tile);
			}
		}

		return ret;
	}

	public void ClearVisibility()
	{
		if (!this.fogOfWar) { return; }

		foreach (RegionTile tile in this.tiles)
		{
			tile.ClearVisiblity();
		}
	}

	public void OnGameLoaded()
	{
		// Rebuilds non-serialized state after the tiles' own OnGameLoaded, then fills
		// impassableTiles from a full scan rather than from events.
		this.objects = new RegionObjectManager(this);
		this.survivors.OnGameLoaded();
		foreach (RegionTile tile in this.tiles)
		{
			tile.OnGameLoaded();
		}
		this.pathCalculator = new AstarPathCalculator(this);
		this.CalculateImpassableTiles();
		RegionObjectManager.regionObjectAdded += OnRegionObjectAdded;
		RegionObjectManager.regionObjectRemoved += OnRegionObjectRemoved;

		// For saves from an older build, world-object inventories are cleared so they regenerate
		// on next access. The as-cast gives null for any other class.
		if (GameManager.Instance.SaveGameVersion < ConfigUtils.VersionBuildNumber)
		{
			foreach (var obj in this.objects.ObjectsInRegion)
			{
				if(obj.Type is WorldObjectType){
					(obj as RectangulareRegionObject).ResetInventory();
				}
			}
		}
	}

	public void ClearBlood()
	{
		foreach (RegionTile tile in this.tiles)
		{
			tile.ClearBloodPuddle();
		}
	}

	/// <summary>
	/// Check is there any impassable parts between given tiles, e.g. if a creature walked from one tile to the other.
	/// </summary>
	public bool CanWalkBetween(MapPosition start, MapPosition end)
	{
		// Joins the two tile centers with a segment. Any intersection with any edge of any
		// impassable tile blocks the walk, so the cost grows with impassableTiles.Count.
		var path = new MyEdge(RegionMapScript.ToTileCenter(start), RegionMapScript.ToTileCenter(end));

		foreach (var tile in this.impassableTiles)
		{
			foreach (var edge in RegionMapScript.GetEdges(tile.position))
			{
				if (VectorUtils.DoesIntersect(edge, path))
				{
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Finds the nearest tile around the given position that is free and can be reached.
	/// If target tile exists and is free, it's returned directly.
	/// </summary>
	public MapPosition GetClosestUnreservedTile(MapPosition position, Func<MapPosition, bool> isFree)
	{
		Func<RegionTile, bool> isFreeTile = (tile) =>
		{
			return isFree(tile.position);
		};

		Func<RegionTile, bool> stopIfImpassable = (tile) =>
		{
			return !tile.IsPassable;
		};

		// Indexes the array directly, so an out-of-bounds position throws here, unlike GetTile.
		if (!this.tiles[position.x, position.y].IsPassable)
		{
			// From an impassable start, the search begins at the first passable neighbour in
			// GetNeighbours order, and returns null if there is none.
			var neighbors = GetNeighbours(position, 100, false, false);
			foreach (var neighbor in neighbors)
			{
				if (neighbor.IsPassable)
				{
					// stopIfImpassable keeps the search from expanding through impassable tiles.
					return GetClosestTileWhere(neighbor.position, isFreeTile, stopIfImpassable);
				}
			}
			return null;
		}
		else
		{
			return GetClosestTileWhere(position, isFreeTile, stopIfImpassable);

		}
	}

	public MapPosition GetClosestPassableTile(MapPosition position)
	{
		Func<RegionTile, bool> isPassableTile = (tile) =>
		{
			return tile.IsPassable;
		};

		// Never stopping lets the search pass through impassable tiles to reach the nearest
		// passable one.
		Func<RegionTile, bool> neverStop = (tile) =>
		{
			return false;
		};

		return GetClosestTileWhere(position, isPassableTile, neverStop);
	}

	public void ScoutRandomTile()
	{
		if (this.neighboringTiles == null)
		{
			this.neighboringTiles = new List<RegionTile>();

			// The initial frontier is every tile that is visible but not yet scouted.
			foreach (var t in this.tiles)
			{
				if (t.Scouted || !t.Visible) continue;
				this.neighboringTiles.Add(t);
			}
		}

		if (neighboringTiles.Count == 0)
			return;

		RegionTile tile;
		bool hasNeighbors;
		do
		{
			if (this.neighboringTiles.Count == 0)
				return;

			var i = UnityEngine.Random.Range(0, this.neighboringTiles.Count);

			tile = this.neighboringTiles[i];
			this.neighboringTiles.RemoveAt(i);

			hasNeighbors = false;
			foreach (var t in GetNeighbours(tile.position, 100, false, true))
			{
				if (!t.Visible)
				{
					hasNeighbors = true;
					break;
				}
			}
		} while (!hasNeighbors);

		tile.Scout(1);
		// Newly reachable unscouted neighbours join the frontier for later calls.
		foreach (var t in GetNeighbours(tile.position, 100, false, true))
		{
			if (!t.Scouted)
			{
				this.neighboringTiles.Add(t);
			}
		}
	}

	private bool CheckPath(MapPosition source, MapPosition target, Func<MapPosition, bool> isOk, int failCount)
	{
		var fromPos = RegionMapScript.ToTileCenter(RegionMapScript.ToWorldPosition(source));
		var toPos = RegionMapScript.ToTileCenter(RegionMapScript.ToWorldPosition(target));

		return CheckPathVectors(fromPos, toPos, isOk, true, failCount);
	}

	private bool CheckPathCornersOr(MapPosition source, MapPosition target, Func<MapPosition, bool> isOk, int failCount)
	{
		var fromPos = RegionMapScript.ToTileCenter(RegionMapScript.ToWorldPosition(source));

		foreach (var toPos in RegionMapScript.GetCorners(target, 0))
		{
			if (CheckPathVectors(fromPos, toPos, isOk, false, failCount)) { return true; }
		}

		return false;
	}

	private bool CheckPathVectors(Vector2 start, Vector2 end, Func<MapPosition, bool> isOk, bool checkEdges, int failCount)
	{
		var pos = start;
		var lastMapPos = RegionMapScript.ToMapPosition(pos);

		if (checkEdges && !isOk(lastMapPos))
		{
			// A failing start tile uses up one fail without returning, so it only matters together
			// with a later failing tile.
			failCount--;
		}

		while (pos != end)
		{
			// Advances 0.1 world units per step; steps that stay in the same tile are skipped, so
			// each tile entered is tested once.
			pos = Vector2.MoveTowards(pos, end, 0.1f);

			// Without edge checks, the final tile is never tested.
			if (!checkEdges && pos == end) { break; }

			MapPosition tilePos = RegionMapScript.ToMapPosition(pos);

			if (tilePos == lastMapPos) { continue; }

			// Corner handling
			if (tilePos.x != lastMapPos.x && tilePos.y != lastMapPos.y)
			{
				// On a diagonal move, both side tiles must pass regardless of failCount. Moving
				// from (2,2) to (3,3) checks (2,3) and (3,2).
				if (!isOk(MapPosition.Position(lastMapPos.x, tilePos.y)) ||
					!isOk(MapPosition.Position(tilePos.x, lastMapPos.y)))
				{
					return false;
				}
			}

			if (!isOk(tilePos))
			{
				failCount--;
				if (failCount <= 0) { return false; }
			}

			lastMapPos = tilePos;
		}

		return true;
	}




	private void OnRegionObjectAdded(Region region, RegionObject obj)
	{
		if (region != this)
		{
			return;
		}
		// Records each impassable tile once, using Contains to avoid duplicates.
		foreach (var tile in obj.Tiles)
		{
			if (!tile.IsPassable && !this.impassableTiles.Contains(tile))
			{
				this.impassableTiles.Add(tile);
			}
		}
	}

	private void OnRegionObjectRemoved(Region region, RegionObject obj)
	{
		if (region != this)
		{
			return;
		}
		foreach (var tile in obj.Tiles)
		{
			// Only tiles that became passable are dropped; tiles still blocked by something else
			// stay listed.
			if (tile.IsPassable)
			{
				this.impassableTiles.Remove(tile);
			}
		}
	}

	private void CalculateImpassableTiles()
	{
		this.impassableTiles = new List<RegionTile>();
		foreach (var tile in this.tiles)
		{
			if (!tile.IsPassable)
			{
				this.impassableTiles.Add(tile);
			}
		}
	}

	/// <summary>
	/// Breadth-first search over orthogonal neighbours that returns the first tile matching
	/// whereFunc. Tiles for which stopThreadFunc is true are neither matched nor expanded. Returns
	/// null when the queue empties.
	/// </summary>
	private MapPosition GetClosestTileWhere(MapPosition position, Func<RegionTile, bool> whereFunc, Func<RegionTile, bool> stopThreadFunc)
	{
		var queue = new Queue<RegionTile>();
		var visitedTiles = new Dictionary<RegionTile, bool>();
		queue.Enqueue(this.tiles[position.x, position.y]);

		while (true)
		{
			if (queue.Count == 0)
			{
				return null;
			}

			var tile = queue.Dequeue();
			// Tiles are marked visited when dequeued, not when enqueued.
			visitedTiles[tile] = true;
			if (stopThreadFunc(tile))
			{
				continue;
			}

			if (whereFunc(tile))
			{
				return tile.position;
			}

			var neighbors = this.GetConnectedTiles(tile.position);
			foreach (var t in neighbors)
			{
				if (visitedTiles.ContainsKey(t))
				{
					continue;
				}

				queue.Enqueue(t);
			}
		}
	}

}
