/*
 * Answers two questions about a region's grid: whether its passable tiles stay in one
 * four-way-connected piece once a set of tiles is taken out, and whether taking them out cuts
 * interactive objects off. The constructor copies each tile's position and passability into a node
 * grid and counts the passable tiles once, so an existing tester does not see later changes to the
 * region. Each flood fill bumps a static run number and stamps nodes with it as removed or
 * visited, which stands in for clearing the grid between queries.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ConnectivityTester {
    public class ConnectivityTesterNode {
        /// <summary>
        /// Shared by every tester; a node counts as removed or visited only while its stamp equals
        /// the current value.
        /// </summary>
        public static int runNumber = 0;

        public RegionTile tile;
        public bool passable;
        
        public int removed;
        public int visited;
        
        public int x;
        public int y;

        public ConnectivityTesterNode(RegionTile tile) {
            this.tile = tile;
            this.x = tile.position.x;
            this.y = tile.position.y;
            this.passable = tile.IsPassable;
        }
    }

    private Region region;

    private ConnectivityTesterNode[,] graph;
    private int totalPassable;

    private int maxX;
    private int maxY;

    public ConnectivityTester(Region region) {
        this.region = region;
        graph = new ConnectivityTesterNode[region.SizeX, region.SizeY];
        
        for (int i = 0; i < region.SizeX; i++) {
            for (int j = 0; j < region.SizeY; j++) {
                graph[i, j] = new ConnectivityTesterNode(region.GetTile(i, j));
                if (graph[i, j].passable) {
                    totalPassable++;
                }
            }
        }

        maxX = region.SizeX;
        maxY = region.SizeY;
    }

    /// <summary>
    /// True when the fill reaches every passable tile except the removed ones, e.g. 40 passable
    /// tiles with 3 removed needs a fill count of 37. The subtraction assumes each removed tile is
    /// passable and listed once.
    /// </summary>
    public bool IsGraphConnectedWithout(IEnumerable<RegionTile> removedTiles) {
        int count = CountConnectedTiles(removedTiles);
        return count == (totalPassable - removedTiles.Count());
    }

    /// <summary>
    /// Returns true when some interactive object next to the removed tiles would have no passable,
    /// unremoved tile left around it; with multi set, also when any removed tile would have no
    /// passable, unremoved neighbour of its own.
    /// </summary>
    public bool DoesBlockInteractiveObjects(IEnumerable<RegionTile> removedTilesEnumerable, bool multi) {
        HashSet<RegionTile> removedTiles = new HashSet<RegionTile>(removedTilesEnumerable);
        // Objects are gathered from the tiles surrounding the removed set, not from the removed
        // tiles themselves.
        HashSet<RegionTile> neighbors = GetNeighboringTiles(removedTiles);

        HashSet<RegionObject> objects = new HashSet<RegionObject>();
        foreach (RegionTile tile in neighbors) {
            foreach (RegionObject obj in tile.Objects) {
                objects.Add(obj);
            }
        }

        foreach (RegionObject obj in objects) {
            if (!obj.IsInteractive) {
                continue;
            }

            if (!IsObjAccessible(obj, removedTiles)) {
                return true;
            }
        }

        if (!multi) {
            return false;
        }

        // cant remove all around a tile
        foreach (RegionTile tile in removedTiles) {
            bool free = false;
            foreach (RegionTile neighbour in region.GetNeighbours(tile.position, 100, false)) {
                if (neighbour.IsPassable && !removedTiles.Contains(neighbour)) {
                    free = true;
                    break;
                }
            }

            if (!free) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Flood fill over four-way neighbours from the first passable, unremoved tile in column-major
    /// order, skipping removed tiles.
    /// </summary>
    private int CountConnectedTiles(IEnumerable<RegionTile> removedTiles) {
        // Incrementing first invalidates every removed and visited stamp from earlier runs at
        // once.
        ConnectivityTesterNode.runNumber++;

        int xxx;
        int yyy = 0;
        
        // Removed tiles are stamped with the new run number before the start tile is chosen, so
        // stale stamps from earlier runs are ignored.
        foreach (RegionTile tile in removedTiles) {
            graph[tile.position.x, tile.position.y].removed = ConnectivityTesterNode.runNumber;
        }

        // At least one passable tile must lie outside the removed set, since the fill starts at
        // graph[xxx, yyy] as this search leaves it.
        for (xxx = 0; xxx < region.SizeX; xxx++) {
            yyy = 0;
            for (; yyy < region.SizeY; yyy++) {
                if (graph[xxx, yyy].passable && graph[xxx, yyy].removed != ConnectivityTesterNode.runNumber) {
                    break;
                }
            }

            if (yyy >= region.SizeY) {
                continue;
            }

            if (graph[xxx, yyy].passable) {
                break;
            }
        }

        Stack<ConnectivityTesterNode> stack = new Stack<ConnectivityTesterNode>(region.SizeX * region.SizeY);
        stack.Push(graph[xxx, yyy]);
        graph[xxx, yyy].visited = ConnectivityTesterNode.runNumber;

        int count = 0;
        while (stack.Count > 0) {
            var tile = stack.Pop();
            count++;

            for (int i = -1; i <= 1; i++) {
                for (int j = -1; j <= 1; j++) {
                    // Skips the centre and the four diagonals: the test is true when both offsets
                    // are zero or both are non-zero, so only (±1,0) and (0,±1) go on.
                    if (i == 0 == (j == 0)) {
                        continue;
                    }

                    xxx = tile.x + i;
                    yyy = tile.y + j;

                    if (xxx < 0 || xxx >= this.maxX || yyy < 0 || yyy >= this.maxY) {
                        continue;
                    }

                    if (graph[xxx, yyy].visited == ConnectivityTesterNode.runNumber) {
                        continue;
                    }

                    if (!graph[xxx, yyy].passable) {
                        continue;
                    }
                    
                    if (graph[xxx, yyy].removed == ConnectivityTesterNode.runNumber) {
                        continue;
                    }
                    
                    stack.Push(graph[xxx, yyy]);
                    // Marking on push rather than on pop keeps a tile from entering the stack
                    // twice, so count tallies each reached tile once.
                    graph[xxx, yyy].visited = ConnectivityTesterNode.runNumber;
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Returns the ring around a tile set: the union of each tile's neighbours minus the set's own
    /// tiles.
    /// </summary>
    private HashSet<RegionTile> GetNeighboringTiles(IEnumerable<RegionTile> origTiles) {
        HashSet<RegionTile> neighbors = new HashSet<RegionTile>();
        foreach (RegionTile origTile in origTiles) {
            foreach (RegionTile tile in region.GetNeighbours(origTile.position, 100,
                false)) {
                neighbors.Add(tile);
            }
        }

        foreach (RegionTile origTile in origTiles) {
            neighbors.Remove(origTile);
        }

        return neighbors;
    }

    /// <summary>
    /// An object stays reachable if any tile bordering its own tiles is passable and not among the
    /// removed ones.
    /// </summary>
    private bool IsObjAccessible(RegionObject obj, HashSet<RegionTile> removedTiles) {
        var objTiles = GetNeighboringTiles(obj.Tiles);
        objTiles.RemoveWhere(x => removedTiles.Contains(x));

        foreach (RegionTile objTile in objTiles) {
            if (objTile.IsPassable) {
                return true;
            }
        }

        return false;
    }
}
