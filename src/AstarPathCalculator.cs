/*
 * Finds a path over a region's tile grid from one source to the first tile that lies within a
 * given distance of any of several targets. It uses A* with eight-way movement, where straight
 * steps cost 100 and diagonal steps cost 141. The passability of every tile is copied at
 * construction and then refreshed by handlers for region objects being added or removed;
 * CleanupBeforeLoad detaches those handlers. Each GetPath call starts a new closed set and open
 * heap. The per-tile cost, parent and nearest-target arrays are reused between calls and only
 * overwritten for tiles the search touches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class AstarPathCalculator : IPathCalculator {

    /// <summary>
    /// Only the region id is serialized. The Region property resolves the object through GameState
    /// whenever the NonSerialized _region field is null, for example after loading.
    /// </summary>
    string regionId;

    bool[,] passability;

    /// <summary>
    /// For each tile, the target that gave its smallest heuristic. For the final tile, this value
    /// is returned as chosenTarget.
    /// </summary>
    MapPosition[,] hDestinations;
    /// <summary>
    /// Heuristic and walked costs are both in hundredths of a tile step, on the same scale as
    /// GetEdgeCost, so their sum can be used as the heap priority.
    /// </summary>
    int[,] hCosts;
    int[,] gCosts;
    MapPosition[,] parents;
    /// <summary>
    /// Tiles already expanded in the current search. IterateNode never revisits them.
    /// </summary>
    Dictionary<MapPosition, bool> closedNodes;
    MinHeap<MapPosition, int> openNodes;

    [NonSerialized]
    Region _region;
    Region Region {
        get {
            if (_region == null) {
                _region = GameState.Instance.regions.GetRegion(regionId);
            }
            return _region;
        }
        set {
            regionId = value.Id;
        }
    }
            
    /// <summary>
    /// The static event subscriptions keep this instance referenced and its passability current
    /// until CleanupBeforeLoad removes them.
    /// </summary>
    public AstarPathCalculator(Region region) {
        Region = region;
        Initialize(region);
        RegionObjectManager.regionObjectAdded += RegionObjectUpdated;
        RegionObjectManager.regionObjectRemoved += RegionObjectUpdated;
        EventDispatch.onCleanupBeforeLoad += CleanupBeforeLoad;
    }

    /// <summary>
    /// A node counts as reached once the heuristic to its nearest target is at most distance*100.
    /// For example, distance 2 accepts any tile whose heuristic is 200 or less.
    /// </summary>
    public AstarResult GetPath(MapPosition source, IEnumerable<MapPosition> targets, int distance, bool forceCaching = false) {
        // Count() enumerates the targets. With no targets there is nothing to measure a heuristic
        // against, so the call returns null at once.
        if (targets.Count() == 0) {
            Debug.LogWarning("GetPath with no targets from source: " + (string)source);
            return null;
        }

        // A new closed set and heap are created per call. Stale gCosts in the reused arrays are
        // reset when a tile first enters the heap.
        closedNodes = new Dictionary<MapPosition, bool>();
        openNodes = new MinHeap<MapPosition, int>(Region.SizeX * Region.SizeY);

        // The source's heuristic is computed before the loop so that the source itself can satisfy
        // the goal test. In that case the returned path is empty.
        openNodes.Insert(source, 0);
        CalculateNodeH(source, targets);
        gCosts[source.x, source.y] = 0;
        parents[source.x, source.y] = null;

        while (true) {
            // An empty heap means every reachable tile was expanded without coming within range,
            // so null signals that there is no path.
            if (openNodes.Count == 0) {
                Debug.LogWarning("Can't find path from " + source.ToString() + " to targets " + targets.Select(x => x.ToString()).Aggregate((x, y) => x + "," + y));
                return null;
            }

            MapPosition node = GetNextNode();
            // The goal is tested when a node is extracted, not when it is inserted, so the node
            // tested has the lowest priority among the open nodes.
            if (IsTargetReached(node, distance * 100)) {
                // Target reached, collect the path
                openNodes = null;
                return GetResult(source, node);
            }
            IterateNode(node, targets);
        }
    }

    /// <summary>
    /// Wraps the single target in a list. When a path is found, chosenTarget is therefore always
    /// this target.
    /// </summary>
    public AstarResult GetPath(MapPosition source, MapPosition target, int distance, bool forceCaching = false) {
        List<MapPosition> targets = new List<MapPosition>();
        targets.Add(target);
        return GetPath(source, targets, distance);
    }

    /// <summary>
    /// Searches for a path that ends on the destination itself, then sums
    /// Utils.GetDistanceMultiplied over consecutive steps starting from source. It returns
    /// int.MaxValue when no path exists, and 0 when source is the destination, because the path is
    /// then empty.
    /// </summary>
    public int GetDistance(MapPosition source, MapPosition destination, bool forceCaching = false) {
        
        AstarResult path = GetPath(source, destination, 0);
        if (path == null) {
            return int.MaxValue;
        }

        int cost = 0;
        MapPosition start = source;
        for (int i = 0; i < path.path.Count; i++) {
            cost += Utils.GetDistanceMultiplied(start, path.path[i],  141);
            start = path.path[i];
        }
        return cost;
    }

    /// <summary>
    /// path leaves out start and ends at the reached tile. When distance is above zero,
    /// chosenTarget can differ from that last tile.
    /// </summary>
    public class AstarResult {
        public List<MapPosition> path;
        public MapPosition start;
        public MapPosition chosenTarget;
    }

    /// <summary>
    /// Passability is read only here; after this, changes arrive only through RegionObjectUpdated.
    /// </summary>
    private void Initialize(Region region) {
        passability = new bool[region.SizeX, region.SizeY];
        for (int x = 0; x < region.SizeX; x++) {
            for (int y = 0; y < region.SizeY; y++) {
                RegionTile tile = region.GetTile(x, y);
                passability[x, y] = tile.IsPassable;
            }
        }

        hDestinations = new MapPosition[region.SizeX, region.SizeY];
        hCosts = new int[region.SizeX, region.SizeY];
        gCosts = new int[region.SizeX, region.SizeY];
        parents = new MapPosition[region.SizeX, region.SizeY];
    }

    /// <summary>
    /// Takes the minimum heuristic over all targets and remembers which target gave it. Null
    /// targets are logged and skipped. On a tie, the earlier target is kept because only a strictly
    /// smaller value replaces it. If every target is null, h stays Int32.MaxValue.
    /// </summary>
    void CalculateNodeH(MapPosition node, IEnumerable<MapPosition> targets) {
        hCosts[node.x, node.y] = Int32.MaxValue;
        foreach (var target in targets) {
            if (target == (MapPosition)null) {
                Debug.LogError("Target provided is null");
                continue;
            }
            int distance = GetNodeH(node, target);
            if (distance < hCosts[node.x, node.y]) {
                hCosts[node.x, node.y] = distance;
                hDestinations[node.x, node.y] = target;
            }
        }
    }

    int GetNodeH(MapPosition node, MapPosition target) {
        // Minimal cost to reach the target using a number of diagonal/straight lines, ignoring walls
        return Utils.GetDistanceMultiplied(node, target, 141);
    }

    MapPosition GetNextNode() {
        return openNodes.ExtractMin().Key;
    }

    bool IsTargetReached(MapPosition node, int distance) {
        return hCosts[node.x, node.y] <= distance;
    }

    AstarResult GetResult(MapPosition source, MapPosition finalNode) {
        return new AstarResult {
            start = source,
            path = GetPath(source, finalNode),
            chosenTarget = hDestinations[finalNode.x, finalNode.y]
        };
    }

    /// <summary>
    /// Follows parents back from finalNode until it reaches source, inserting each tile at the
    /// front. The list therefore runs from the first step to finalNode and does not include source.
    /// </summary>
    List<MapPosition> GetPath(MapPosition source, MapPosition finalNode) {
        List<MapPosition> path = new List<MapPosition>();
        MapPosition currentNode = finalNode;
        while (currentNode != source) {
            path.Insert(0, currentNode);
            currentNode = parents[currentNode.x, currentNode.y];
        }

        return path;
    }

    void IterateNode(MapPosition node, IEnumerable<MapPosition> targets) {
        closedNodes[node] = true;

        for (int x = -1; x <= 1; x++)
            for (int y = -1; y <= 1; y++) {
                MapPosition neighbour = MapPosition.Position(node.x + x, node.y + y);
                if (!Region.IsInBounds(neighbour) || closedNodes.ContainsKey(neighbour))
                    continue;

                // Can't move Diagonally past an obstacle
                bool passable = passability[neighbour.x, neighbour.y] && passability[node.x, neighbour.y] && passability[neighbour.x, node.y];
                // A move needs the neighbour and both tiles that share a row or column with the
                // two endpoints to be passable. Moving from (2,2) to (3,3) also requires (2,3) and
                // (3,2). For a straight move these extra checks reduce to the node and the
                // neighbour themselves.
                if (!passable) {
                    continue;
                }

                // A tile first seen in this search gets its heuristic computed and its gCost
                // reset, because the arrays still hold values from earlier searches.
                bool exists = openNodes.Find(neighbour) != null;
                if (!exists) {
                    CalculateNodeH(neighbour, targets);
                    gCosts[neighbour.x, neighbour.y] = System.Int32.MaxValue;
                }

                // Relaxation: the parent changes only when this node gives a strictly cheaper
                // walked cost.
                int newgCost = gCosts[node.x, node.y] + GetEdgeCost(node, neighbour);
                if (newgCost < gCosts[neighbour.x, neighbour.y]) {
                    gCosts[neighbour.x, neighbour.y] = newgCost;
                    parents[neighbour.x, neighbour.y] = node;
                }

                // f is recomputed from the stored g even when this edge was not an improvement, in
                // which case Update receives the value the tile already had.
                int fCost = hCosts[neighbour.x, neighbour.y] + gCosts[neighbour.x, neighbour.y];
                if (exists) {
                    openNodes.Update(neighbour, fCost);
                } else {
                    openNodes.Insert(neighbour, fCost);
                }
            }
    }

    /// <summary>
    /// Two tiles that share an x or a y are a straight step; any other neighbour is diagonal. Using
    /// integer hundredths keeps all costs in int arithmetic.
    /// </summary>
    int GetEdgeCost(MapPosition source, MapPosition target) {
        if (source.x == target.x || source.y == target.y) {
            return 100;
        } else {
            // Distance is square root of 2 (diagonal length) * 100
            return 141;
        }
    }

    /// <summary>
    /// Events from other regions are ignored. Each tile the object covers is re-read from its
    /// current state, so one handler serves both adding and removing.
    /// </summary>
    void RegionObjectUpdated(Region region, RegionObject obj) {
        if (region.Id != regionId) {
            return;
        }

        foreach (RegionTile tile in obj.Tiles) {
            MapPosition position = tile.position;
            passability[position.x, position.y] = tile.IsPassable;
        }
    }

    /// <summary>
    /// Detaches all three handlers, including this one, so the static events stop calling into this
    /// instance.
    /// </summary>
    void CleanupBeforeLoad() {
        RegionObjectManager.regionObjectAdded -= RegionObjectUpdated;
        RegionObjectManager.regionObjectRemoved -= RegionObjectUpdated;
        EventDispatch.onCleanupBeforeLoad -= CleanupBeforeLoad;
    }
}
