using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Calculates the path from a specific source to all other points.
/// 
/// For future reference here's an outright copy of wikipedia's Dijkstra explanation:
///  Let the node at which we are starting be called the initial node. Let the distance of node Y be the distance from the initial node to Y. Dijkstra's algorithm will assign some initial distance values and will try to improve them step by step.
/// 
/// 1. Mark all nodes unvisited. Create a set of all the unvisited nodes called the unvisited set.
/// 2. Assign to every node a tentative distance value: set it to zero for our initial node and to infinity for all other nodes.
/// 3. For the current node, consider all of its unvisited neighbors and calculate their tentative distances. For example, if the current node A is marked with a distance of 6, and the edge connecting it with a neighbor B has length 2, then the distance to B (through A) will be 6 + 2 = 8. If this distance is less than the previously recorded tentative distance of B, then overwrite that distance. Even though a neighbor has been examined, it is not marked as "visited" at this time, and it remains in the unvisited set.
/// 4. When we are done considering all of the neighbors of the current node, mark the current node as visited and remove it from the unvisited set. A visited node will never be checked again.
/// 5. If the destination node has been marked visited (when planning a route between two specific nodes) or if the smallest tentative distance among the nodes in the unvisited set is infinity (when planning a complete traversal; occurs when there is no connection between the initial node and remaining unvisited nodes), then stop. The algorithm has finished.
/// 6) Otherwise select the unvisited node that is marked with the smallest tentative distance, set it as the new "current node", and go back to step 3.
/// 
/// When planning a route, it is actually not necessary to wait until the destination node is "visited" as above: the algorithm can stop once the destination node has the smallest tentative distance among all "unvisited" nodes (and thus could be selected as the next "current").
/// </summary>
public class AstarAllPathCalculator {

    /// <summary>
    /// Only the id is stored; the Region itself is looked up lazily so the object does not hold a
    /// reference to it.
    /// </summary>
    string regionId;

    bool[,] passability;

    /// <summary>
    /// Costs are in hundredths of a tile: a straight step adds 100, a diagonal step adds 141.
    /// int.MaxValue marks a tile not yet reached.
    /// </summary>
    int[,] distances;
    /// <summary>
    /// A parent of int.MinValue means the tile has no parent: it is the source, or it was never
    /// reached.
    /// </summary>
    int[,] parentsX;
    int[,] parentsY;

    bool[,] closedNodes;
    MinHeap<int, int> openNodes;

    MapPosition source;

    [NonSerialized]
    Region _region;
    /// <summary>
    /// The getter resolves and caches the region from regionId. The setter only stores the id, so a
    /// later get still goes through the lookup.
    /// </summary>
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

    int regionSizeX;
    int regionSizeY;

    /// <summary>
    /// Region has to be assigned before Initialize. No source is set here, so ChangeSource must run
    /// before any distance or path query.
    /// </summary>
    public AstarAllPathCalculator(Region region) {
        Region = region;
        Initialize(region);
    }

    public List<MapPosition> GetPath(MapPosition destination) {
        return GetPath(source, destination);
    }

    /// <summary>
    /// Picks the destination whose nearest acceptable tile is cheapest to reach from the current
    /// source. With distance 1, the four orthogonal neighbours also count as acceptable tiles.
    /// </summary>
    public AstarPathCalculator.AstarResult GetPath(IEnumerable<MapPosition> destinations, int distance) {

        // Augment destinations with all nodes with a desired distance

        Dictionary<MapPosition, List<MapPosition>> targetsWithDistance = new Dictionary<MapPosition, List<MapPosition>>();

        foreach (var destination in destinations) {
            targetsWithDistance[destination] = new List<MapPosition>();
            targetsWithDistance[destination].Add(destination);
            if (distance == 1) {
                // Only orthogonal neighbours are added, so a target one tile away diagonally does
                // not satisfy distance 1.
                for (int x = -1; x <= 1; x++)
                    for (int y = -1; y <= 1; y++) {
                        // skip the centre and the diagonals
                        if ((x == 0) == (y == 0)) {
                            continue;
                        }

                        MapPosition node = MapPosition.Position(destination.x + x, destination.y + y);
                        if (!Region.IsInBounds(node))
                            continue;

                        targetsWithDistance[destination].Add(node);
                    }
            } else if (distance != 0) {
                // The bare destination has already been added, so any other distance falls back to
                // behaving like distance 0.
                Debug.LogError("AstarAllPathCalculator doesn't support distances other than 0 or 1");
            }
        }



        // Fetch the distances from any node to target that is closest to source 
        MapPosition closestDestination = null;
        MapPosition closestTarget = null;
        int targetDistance = Int32.MaxValue;

        // A strict comparison means ties go to the first target enumerated. A tile that cannot be
        // reached keeps int.MaxValue and can never be chosen.
        foreach (var destination in targetsWithDistance.Keys) {
            foreach (var target in targetsWithDistance[destination]) {
                int distanceFromSourceToTarget = GetDistance(target);
                if (distanceFromSourceToTarget < targetDistance) {
                    closestDestination = destination;
                    closestTarget = target;
                    targetDistance = distanceFromSourceToTarget;
                }
            }
        }

        // This only happens when every candidate is unreachable, or when the set of destinations
        // is empty.
        if (closestTarget == (MapPosition)null) {
            return null;
        }

        return new AstarPathCalculator.AstarResult() {
            start = this.source,
            path = GetPath(this.source, closestTarget),
            chosenTarget = closestDestination
        };
    }

    /// <summary>
    /// The value is in hundredths. A destination that cannot be reached returns int.MaxValue.
    /// </summary>
    public int GetDistance(MapPosition destination) {
        return distances[destination.x, destination.y];
    }

    /// <summary>
    /// The live arrays are handed out rather than copies, so the next ChangeSource will overwrite
    /// what the caller holds.
    /// </summary>
    public void GetAllPaths(out int[,] distancesResult, out int[,] parentsXResult, out int[,] parentsYResult) {
        distancesResult = distances;
        parentsXResult = parentsX;
        parentsYResult = parentsY;
    }

    /// <summary>
    /// Every array has to be reset before the new search, because CheckNeighbour tells an unvisited
    /// tile apart by distances equal to int.MaxValue.
    /// </summary>
    public void ChangeSource(MapPosition source) {
        Region region = Region;

        openNodes.Clear();
        for (int x = 0; x < region.SizeX; x++) {
            for (int y = 0; y < region.SizeY; y++) {
                closedNodes[x, y] = false;
                parentsX[x, y] = parentsY[x, y] = int.MinValue;
                distances[x, y] = int.MaxValue;
            }
        }
        this.source = source;
        CalculatePaths();
    }

    /// <summary>
    /// Passability is captured once here. Objects added or removed later do not change it.
    /// </summary>
    void Initialize(Region region) {
        regionSizeX = region.SizeX;
        regionSizeY = region.SizeY;
        passability = new bool[regionSizeX, regionSizeY];
        closedNodes = new bool[regionSizeX, regionSizeY];
        parentsX = new int[regionSizeX, regionSizeY];
        parentsY = new int[regionSizeX, regionSizeY];
        distances = new int[regionSizeX, regionSizeY];
        // The capacity covers every tile, since each tile is inserted into the heap at most once.
        openNodes = new MinHeap<int, int>(regionSizeX * regionSizeY);

        for (int x = 0; x < regionSizeX; x++) {
            for (int y = 0; y < regionSizeY; y++) {
                RegionTile tile = region.GetTile(x, y);
                passability[x, y] = tile.IsPassable;
            }
        }
    }

    /// <summary>
    /// This is Dijkstra over 8-connected tiles. It assumes the arrays were reset by ChangeSource.
    /// </summary>
    private void CalculatePaths() {
        // Set parameters for source
        distances[source.x, source.y] = 0;
        parentsX[source.x, source.y] = int.MinValue;

        openNodes.Insert(GetPositionId(source.x, source.y), 0);

        while (openNodes.Count > 0) {
            // The position id is decoded with regionSizeX. Example: width 10 and id 23 give x 3
            // and y 2.
            int node = openNodes.ExtractMin().Key;
            int x = GetXFromId(node);
            int y = GetYFromId(node);

            closedNodes[x, y] = true;

            // Check Neighbours
            for (int xDelta = -1; xDelta <= 1; xDelta++)
                for (int yDelta = -1; yDelta <= 1; yDelta++) {
                    CheckNeighbour(x, y, xDelta, yDelta);
                }
        }
    }

    void CheckNeighbour(int currentX, int currentY, int xDelta, int yDelta) {
        if (xDelta == 0 && yDelta == 0)
            return;

        int x = currentX + xDelta;
        int y = currentY + yDelta;

        // A closed tile already has its final distance and is never improved again.
        if (!Region.IsInBounds(x, y) || closedNodes[x, y]) return;

        // Can't move Diagonally past an obstacle
        bool passable = passability[x, y] && passability[currentX, y] && passability[x, currentY];
        if (!passable) {
            return;
        }

        int distance = distances[currentX, currentY] + GetEdgeCost(currentX, currentY, x, y);
        if (distance < distances[x, y]) {
            // Only the first discovery inserts the tile into the heap. A later, cheaper distance
            // updates its heap priority too.
            if (distances[x, y] == Int32.MaxValue)
                openNodes.Insert(GetPositionId(x, y), distance);
            else
                openNodes.Update(GetPositionId(x, y), distance);
            distances[x, y] = distance;
            parentsX[x, y] = currentX;
            parentsY[x, y] = currentY;
        }
    }

    List<MapPosition> GetPath(MapPosition source, MapPosition finalNode) {
        List<MapPosition> path = new List<MapPosition>();
        MapPosition currentNode = finalNode;
        // This walks parents back to the source. It assumes finalNode was reached; an unreached
        // node's parent of int.MinValue would index out of range. The source itself is not
        // included in the returned path.
        while (currentNode != source) {
            path.Insert(0, currentNode);
            currentNode = MapPosition.Position(parentsX[currentNode.x, currentNode.y], parentsY[currentNode.x, currentNode.y]);
        }
        return path;
    }

    int GetEdgeCost(int sourceX, int sourceY, int targetX, int targetY) {
        if (sourceX == targetX || sourceY == targetY) {
            return 100;
        } else {
            // Distance is square root of 2 (diagonal length) * 100
            return 141;
        }
    }

    int GetPositionId(int x, int y) {
        // The id is row-major. Example: width 10, x 3 and y 2 give 23.
        return x + y * regionSizeX;
    }

    int GetXFromId(int id) {
        return id % regionSizeX;
    }

    int GetYFromId(int id) {
        return id / regionSizeX;
    }
}
