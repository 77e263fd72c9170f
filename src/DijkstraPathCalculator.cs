/*
 * Computes, for every tile of a region, the shortest eight-way walking distance to the nearest of
 * several source tiles, with straight steps costing 100 and diagonal steps 141. It keeps a parent
 * per tile so the route back to that source can be rebuilt. All the work happens in the
 * constructor, against passability read at that time. GetDistance and GetPath only read the
 * resulting arrays.
 */
using System.Collections.Generic;

public class DijkstraPathCalculator {

    // The calculator will go from source points to all nodes,
    // and each time a node is scanned it will register if it
    // is closer to one of the source points than it has been before

    string regionId;

    bool[,] passability;

    /// <summary>
    /// In hundredths of a tile step. int.MaxValue marks a tile that was never reached, and 0 marks
    /// a source.
    /// </summary>
    int[,] distances;
    MapPosition[,] parents;
    MinHeap<MapPosition, int> openNodes;

    Region region;
    
    public DijkstraPathCalculator(Region region, List<MapPosition> sources) {
        this.region = region;
        Initialize();
        CalculateDistances(sources);
    }

    /// <summary>
    /// Converts hundredths to tiles, so 241 becomes 2.41. -1 means the tile is unreachable.
    /// </summary>
    public float GetDistance(MapPosition position) {
        int result = distances[position.x, position.y];
        if (result == int.MaxValue) {
            return -1f;
        }
        return result / 100f;
    }

    /// <summary>
    /// Returns null for sources and unreached tiles, since neither has a parent. Otherwise it
    /// follows parents until it reaches a distance-0 tile, so the path ends at finalNode and
    /// excludes the source.
    /// </summary>
    public List<MapPosition> GetPath(MapPosition finalNode) {
        if (parents[finalNode.x, finalNode.y] == null) {
            return null;
        }
        List<MapPosition> path = new List<MapPosition>();
		MapPosition currentNode = finalNode;
        while (distances[currentNode.x, currentNode.y] > 0) {
            path.Insert(0, currentNode);
			currentNode = parents[currentNode.x, currentNode.y];
		}

        return path;
    }

    private void Initialize() {
        passability = new bool[region.SizeX, region.SizeY];
        for (int x = 0; x < region.SizeX; x++) {
            for (int y = 0; y < region.SizeY; y++) {
                RegionTile tile = region.GetTile(x, y);
                passability[x, y] = tile.IsPassable;
            }
        }
    }

    /// <summary>
    /// All sources enter the heap at distance 0, so the search grows from them together. Each
    /// tile's parent chain then leads to whichever source is nearest to it.
    /// </summary>
    private void CalculateDistances(List<MapPosition> sources) {

        openNodes = new MinHeap<MapPosition, int>(region.SizeX * region.SizeY);

        parents = new MapPosition[region.SizeX, region.SizeY];
        distances = new int[region.SizeX, region.SizeY];

        for (int x = 0; x < region.SizeX; x++) {
            for (int y = 0; y < region.SizeY; y++) {
                distances[x, y] = int.MaxValue;
            }
        }

        foreach (var source in sources) {
            distances[source.x, source.y] = 0;
            openNodes.Insert(source, 0);
            parents[source.x, source.y] = null;
        }

        while (openNodes.Count > 0) {
            MapPosition node = GetNextNode();
            
            IterateNode(node);
        }
    }

    MapPosition GetNextNode() {
        return openNodes.ExtractMin().Key;
    }

    /// <summary>
    /// Neighbours whose distance is already no greater than this node's are skipped. This covers
    /// the node itself at offset (0,0), as well as tiles that were settled earlier.
    /// </summary>
    void IterateNode(MapPosition node) {
        int currentDistance = distances[node.x, node.y];

        for (int x = -1; x <= 1; x++)
            for (int y = -1; y <= 1; y++) {
                MapPosition neighbour = MapPosition.Position(node.x + x, node.y + y);
                if (!region.IsInBounds(neighbour))
                    continue;

                int neighbourDistance = distances[neighbour.x, neighbour.y];
                if (neighbourDistance <= currentDistance) {

                    continue;
                }

                // Can't move Diagonally past an obstacle
                bool passable = passability[neighbour.x, neighbour.y] && passability[node.x, neighbour.y] && passability[neighbour.x, node.y];
                // As in the other path calculators, a diagonal move also needs both tiles sharing
                // a row or column with its endpoints to be passable.
                if (!passable) {
                    continue;
                }

                // The stored distance and parent change only on a strict improvement. The heap
                // entry is then inserted or updated with whatever distance is stored.
                int newDistance = currentDistance + GetEdgeCost(node, neighbour);
                if (newDistance < neighbourDistance) {
                    distances[neighbour.x, neighbour.y] = newDistance;
                    parents[neighbour.x, neighbour.y] = node;
                }


                if (openNodes.Find(neighbour) == null) {
                    openNodes.Insert(neighbour, distances[neighbour.x, neighbour.y]);
                } else {
                    openNodes.Update(neighbour, distances[neighbour.x, neighbour.y]);
                }                
            }
    }

    int GetEdgeCost(MapPosition source, MapPosition target) {
        if (source.x == target.x || source.y == target.y) {
            return 100;
        } else {
            // Distance is square root of 2 (diagonal length) * 100
            return 141;
        }
    }
}
