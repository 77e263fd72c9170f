/*
 * Precomputes and caches shortest paths between every pair of cells in one region. Distance and
 * path queries are answered from two totalCells-by-totalCells matrices indexed by cell id. A
 * background thread fills the matrices one source cell at a time. A query for a source not yet
 * filled falls back to the region's non-cached calculator, or, when forced, computes that source
 * on the calling thread through InitSource. A per-cell lock plus the initialized flag keep each
 * source from being computed twice in a run, and when persistent, object events queue positions
 * that a per-frame coroutine checks before rebuilding everything.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class AstarAllPairsCalculator : IPathCalculator
{
    // Distances to the source.
    private int[,] distances;

    // Next nodes to the source.
    private int[,] parents;

    // If the distances have been calculated for each source.
    private bool[,] initialized;
    
    // To make sure only one thread is computing the paths for a given position.
    private object[,] locks;

    // The region tied to this calculator.
    private Region region;
    
    // Passability cache.
    private bool[,] passability;

    // size
    private int regionSizeX, regionSizeY;
    /// <summary>
    /// Both matrices are totalCells by totalCells, so a 20 by 20 region holds 160,000 entries in
    /// each.
    /// </summary>
    private int totalCells;

    // Calcs
    private AstarAllPathCalculator calc, calcConcurrent;
    
    // Computation thread.
    private Thread calcThread;
    
    // Run number.
    private long currentRunNum;

    // A list passability changes
    private HashSet<MapPosition> passabilityChanges = new HashSet<MapPosition>();

    /// <summary>
    /// Allocates the arrays and starts the background computation at once; only a persistent
    /// instance subscribes to object and cleanup events and starts the update coroutine, so a
    /// non-persistent one is never rebuilt.
    /// </summary>
    public AstarAllPairsCalculator(Region region, bool persistent)
    {
        this.region = region;
        Initialize(region);
        CalculatePaths();
        if (persistent)
        {
            RegionObjectManager.regionObjectAdded += RegionObjectUpdated;
            RegionObjectManager.regionObjectRemoved += RegionObjectUpdated;
            EventDispatch.onCleanupBeforeLoad += CleanupBeforeLoad;
            GameManager.Instance.StartCoroutine(CheckUpdatesCoroutine());
        }
        Debug.LogWarning("Created all pairs calculator for " + region.Id);
    }

    /// <summary>
    /// Only logs when the instance is finalized.
    /// </summary>
    ~AstarAllPairsCalculator() {
        Debug.LogWarning("Destroyed all pairs calculator for " + region.Id);
    }

    public AstarPathCalculator.AstarResult GetPath(MapPosition source, MapPosition target, int distance, bool forceCaching = false)
    {
        return GetPath(source, new MapPosition[] { target }, distance, forceCaching);
    }

    /// <summary>
    /// Expands each destination into candidate cells, picks the candidate with the smallest cached
    /// distance and rebuilds the path to it; with distance 1, a target at (5,5) yields (5,5),
    /// (4,5), (6,5), (5,4) and (5,6), minus any out of bounds. Duplicate destinations collapse into
    /// one dictionary key.
    /// </summary>
    public AstarPathCalculator.AstarResult GetPath(MapPosition source, IEnumerable<MapPosition> destinations, int distance, bool forceCaching = false)
    {
        // An unfilled source is answered by the non-cached calculator instead of waiting for the
        // background thread; forceCaching computes it here instead.
        if (!forceCaching && !initialized[source.x, source.y])
        {
            return region.NonCachedPathCalculator.GetPath(source, destinations, distance);
        }
        
        // When the source is already filled this only takes the cell lock, sees the flag and
        // returns.
        InitSource(source);

        Dictionary<MapPosition, List<MapPosition>> destPos = new Dictionary<MapPosition, List<MapPosition>>();
        foreach (MapPosition target in destinations)
        {
            destPos[target] = new List<MapPosition>();
            destPos[target].Add(target);
            if (distance == 1)
            {
                // Add the (<=4) orthogonal neighbours of target
                for (int dx = -1; dx <= 1; ++dx)
                {
                    for (int dy = -1; dy <= 1; ++dy)
                    {
                        // Skip the target itself and the diagonals
                        if ((dx == 0) == (dy == 0))
                        {
                            continue;
                        }
                        MapPosition neigh = MapPosition.Position(target.x + dx, target.y + dy);
                        if (!region.IsInBounds(neigh))
                        {
                            continue;
                        }
                        destPos[target].Add(neigh);
                    }
                }
            }
            else if (distance != 0)
            {
                // Other distances are logged but still searched with only the target itself as
                // candidate.
                Debug.LogError("AstarAllPairsCalculator doesn't support distances other than 0 or 1");
            }
        }

        MapPosition bestTarget = null;
        MapPosition best = null;
        int bestDist = int.MaxValue;
        foreach (MapPosition target in destPos.Keys)
        {
            foreach (MapPosition dest in destPos[target])
            {
                int dist = GetDistance(source, dest);
                // Strict comparison keeps the first candidate on ties; an entry of int.MaxValue
                // never wins, so if every candidate has it, best stays null and the method returns
                // null.
                if (dist < bestDist)
                {
                    bestTarget = target;
                    best = dest;
                    bestDist = dist;
                }
            }
        }

        if (best == null)
        {
            return null;
        }

        AstarPathCalculator.AstarResult result = new AstarPathCalculator.AstarResult
        {
            start = source,
            path = GetPathInternal(source, best),
            chosenTarget = bestTarget
        };

        return result;
    }

    public int GetDistance(MapPosition source, MapPosition destination, bool forceCaching = false)
    {
        if (!forceCaching && !initialized[source.x, source.y])
        {
            return region.NonCachedPathCalculator.GetDistance(source, destination);
        }

        // Fills the source's row first if needed; the answer is that row's entry at the
        // destination's id.
        InitSource(source);

        return distances[GetPositionId(source), GetPositionId(destination)];
    }

    // Builds the path backwards from the final node using the stored parents
    private List<MapPosition> GetPathInternal(MapPosition source, MapPosition finalNode)
    {
        InitSource(source);

        // Store the computed path as a list.
        List<MapPosition> res = new List<MapPosition>();
        MapPosition current = finalNode;
        // Walks parent links from the final node back toward the source, inserting each at the
        // front so the list ends at finalNode; the source itself is never added.
        while (current != source)
        {
            res.Insert(0, current);
            current = GetParent(source, current);
            if (current == null)
            {
                // A negative parent id, such as the int.MinValue left by Clear, decodes to null
                // and abandons the whole path.
                return null;
            }
        }

        return res;
    }

    // Returns parent
    private MapPosition GetParent(MapPosition source, MapPosition dest)
    {
        int parentId = parents[GetPositionId(source), GetPositionId(dest)];
        return GetPositionFromId(parentId);
    }

    private int GetPositionId(MapPosition position)
    {
        // Row-major id: with regionSizeX 10, (3,2) maps to 3 + 2 * 10 = 23.
        return position.x + position.y * regionSizeX;
    }

    private int GetPositionId(int x, int y)
    {
        return x + y * regionSizeX;
    }

    private MapPosition GetPositionFromId(int id)
    {
        if (id < 0)
        {
            return null;
        }

        // Inverse of GetPositionId: id 23 with regionSizeX 10 gives (23 % 10, 23 / 10) = (3,2).
        return MapPosition.Position(id % regionSizeX, id / regionSizeX);
    }
    
    /// <summary>
    /// Sizes all arrays from the region and snapshots tile passability; locks stay null here and
    /// are created in Clear, so Clear must run before any source is computed.
    /// </summary>
    private void Initialize(Region region)
    {
        this.regionSizeX = region.SizeX;
        this.regionSizeY = region.SizeY;
        this.totalCells = regionSizeX * regionSizeY;

        parents = new int[totalCells, totalCells];
        distances = new int[totalCells, totalCells];
        initialized = new bool[regionSizeX, regionSizeY];
        passability = new bool[regionSizeX, regionSizeY];
        locks = new System.Object[regionSizeX, regionSizeY];

        for (int x = 0; x < regionSizeX; ++x)
        {
            for (int y = 0; y < regionSizeY; ++y)
            {
                RegionTile tile = region.GetTile(x, y);
                passability[x, y] = tile.IsPassable;
            }
        }
    }

    /// <summary>
    /// Marks every source unfilled, sets every matrix entry to its sentinel, and creates fresh
    /// calculators for both threads.
    /// </summary>
    private void Clear()
    {
        for (int x = 0; x < regionSizeX; ++x)
        {
            for (int y = 0; y < regionSizeY; ++y)
            {
                this.initialized[x, y] = false;
                if (locks[x, y] == null)
                {
                    this.locks[x, y] = new System.Object();
                }
            }
        }

        for (int i = 0; i < totalCells; ++i)
        {
            for (int j = 0; j < totalCells; ++j)
            {
                this.parents[i, j] = int.MinValue;
                this.distances[i, j] = int.MaxValue;
            }
        }

        calc = new AstarAllPathCalculator(region);
        calcConcurrent = new AstarAllPathCalculator(region);
    }

    private void CalculatePaths()
    {
        // Bumping the run number makes the running thread return after its current source; the
        // join waits at most five seconds before the arrays are cleared.
        if (calcThread != null && calcThread.IsAlive)
        {
            ++currentRunNum;
            calcThread.Join(5000);
        }

        Clear();
        // Captured by the lambda so this thread can see that a newer run or a cleanup has replaced
        // it.
        long runNum = currentRunNum;
        calcThread = new Thread(() =>
        {
            for (int x = 0; x < regionSizeX; ++x)
            {
                for (int y = 0; y < regionSizeY; ++y)
                {
                    // This thread uses calcConcurrent while InitSource uses calc, so the two
                    // threads never drive the same calculator instance.
                    CalculatePathsSingleSource(x, y, calcConcurrent);
                    if (runNum != currentRunNum)
                    {
                        return;
                    }
                }
            }
        });
        
        calcThread.Start();
    }
    /// <summary>
    /// Fills one row of both matrices from a single-source search; because of the lock and the flag
    /// check, whichever thread arrives second for a cell simply returns.
    /// </summary>
    private void CalculatePathsSingleSource(int sourceX, int sourceY, AstarAllPathCalculator calc)
    {
        // ONLY ONE THREAD SHOULD BE IN CRITICAL SECTION FOR EACH POSITION
        Monitor.Enter(locks[sourceX, sourceY]);     // Just to make sure
        try
        {
            if (initialized[sourceX, sourceY])
            {
                return;
            }
            
            // Get all the paths
            calc.ChangeSource(MapPosition.Position(sourceX, sourceY));
            int[,] dist, px, py;
            calc.GetAllPaths(out dist, out px, out py);

            // Store the output temporarily to look more like Astar
            for (int x = 0; x < regionSizeX; ++x)
            {
                for (int y = 0; y < regionSizeY; ++y)
                {
                    int sourceId = GetPositionId(sourceX, sourceY);
                    int destinationId = GetPositionId(x, y);
                    this.distances[sourceId, destinationId] = dist[x, y];
                    // Parent coordinates are stored as an id so GetParent can decode them with
                    // GetPositionFromId.
                    this.parents[sourceId, destinationId] = GetPositionId(px[x, y], py[x, y]);
                }
            }
            
            // This is used in the critical section
            initialized[sourceX, sourceY] = true;
        }
        finally
        {
            // Release the lock no matter what
            Monitor.Exit(locks[sourceX, sourceY]);
        }
    }

    /// <summary>
    /// Unsubscribes all handlers and bumps the run number so the background thread stops after its
    /// current source.
    /// </summary>
    private void CleanupBeforeLoad()
    {
        RegionObjectManager.regionObjectAdded -= RegionObjectUpdated;
        RegionObjectManager.regionObjectRemoved -= RegionObjectUpdated;
        EventDispatch.onCleanupBeforeLoad -= CleanupBeforeLoad;

        // Kill running threads.
        ++currentRunNum;
    }

    // Records the impassable tiles of a changed object for a later passability check
    private void RegionObjectUpdated(Region region, RegionObject obj)
    {
        // Events from every region arrive here, so those for other regions are ignored by id.
        if (region.Id != this.region.Id)
        {
            return;
        }

        foreach (RegionTile tile in obj.Tiles)
        {
            // Only positions the object makes impassable are queued; the coroutine later compares
            // them with the tile's current passability.
            if (!obj.IsPassable(tile.position))
            {
                passabilityChanges.Add(tile.position);
            }
        }
    }

    /// <summary>
    /// Computes on the calling thread with calc, blocking until done unless the source is already
    /// filled.
    /// </summary>
    private void InitSource(MapPosition source)
    {
        CalculatePathsSingleSource(source.x, source.y, calc);
    }

    // Checks occasionally for passability changes and updates the matrix if necessary.
    System.Collections.IEnumerator CheckUpdatesCoroutine()
    {
        // Resumes once per frame, having been started through GameManager; the queued set is only
        // drained here.
        while (true)
        {
            if (passabilityChanges.Count > 0)
            {
                bool hasChanges = false;
                foreach (MapPosition pos in passabilityChanges)
                {
                    bool passable = region.GetTile(pos).IsPassable;
                    // A rebuild happens only when a queued tile's passability differs from the
                    // snapshot, so repeated events for an unchanged state cost nothing.
                    if (passable != passability[pos.x, pos.y])
                    {
                        passability[pos.x, pos.y] = passable;
                        hasChanges = true;
                    }
                }

                passabilityChanges.Clear();
                if (hasChanges)
                {
                    CalculatePaths();
                }
            }

            yield return null;
        }
    }
}
