/*
 * Reads a comma-separated map text asset into a grid of cell strings, together with object aliases
 * and player and enemy start cells. It then places region objects and picks spawn positions from
 * that grid. GetInstance parses each file name once and returns the cached parser on later calls.
 * A map file holds a width header, objects.NAME = ids headers and then one row per line. Cells
 * hold '+'-joined codes, where 'e' and 's' mark enemy and player starts and an 'r' prefix marks a
 * rotated object. GenerateRegion sizes a region from the grid, and PopulateRegion fills it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MapParser
{
    /// <summary>
    /// Indexed [x, y], with y = 0 being the last map row of the file; stays null if the asset is
    /// missing or declares no width.
    /// </summary>
    private string[,] map;
    /// <summary>
    /// Maps each alias used in cells to a comma-joined list of object type ids; one id is picked at
    /// random per cell.
    /// </summary>
    private Dictionary<string, string> objectKeys = new Dictionary<string, string>();
    /// <summary>
    /// The cells marked 's', sorted by x and then y after parsing; the first one also holds the
    /// combat exit.
    /// </summary>
    private List<MapPosition> playerStarts = new List<MapPosition>();
    private List<MapPosition> enemyStarts = new List<MapPosition>();

    private static Dictionary<string, MapParser> _instances = new Dictionary<string, MapParser>();

    public static MapParser GetInstance(string mapFile)
    {
        if (!_instances.ContainsKey(mapFile))
        {
            _instances[mapFile] = new MapParser(mapFile);
        }
        return _instances[mapFile];
    }

    private MapParser(string fileName)
    {
        Debug.Log("Parsing map " + fileName);

        var textAsset = ResourceLoader<TextAsset>.GetLoader("Data").GetResource(fileName, false);
        if (textAsset == null)
        {
            Debug.LogError("Can't load map asset: " + fileName);
            return;
        }

        // Splitting on '\n' leaves any '\r' at the end of each line; the Trim calls below remove
        // it.
        var lines = textAsset.text.Split('\n');
        var width = 0;
        var mapLines = new List<string>();
        var isPastHeaders = false;

        // Find width header and object headers
        foreach (var line in lines)
        {
            // 1: If isPastHeaders is false and line is all commas, skip it
            // 2: If line is empty or a comment, skip it
            if ((!isPastHeaders && line.Trim().Trim(',').Length == 0) || line.Trim().Length == 0 || line.Trim()[0] == '#')
            {
                continue;
            }

            // It must be a header
            if (line.ToLower().StartsWith("width"))
            {
                // "width=12,,," loses its trailing commas, keeps the first field "width=12" and
                // parses 12; a width line with no '=' throws.
                var widthParts = line.Trim(',').Split(',')[0].Split('=');
                width = int.Parse(widthParts[1]);
            }
            else if (line.ToLower().StartsWith("objects."))
            {
                // "objects.tree = 3,4" becomes the key "tree" with the value "3,4". Empty fields
                // are dropped, so each key keeps all of its ids here.
                var objectParts = line.Trim().Trim(',').Split('=');
                var objName = objectParts[0].Split('.')[1].Trim();
                var objId = string.Join(",", objectParts[1].Split(',').Select(part => part.Trim()).Where(part => part.Length > 0).ToArray());

                objectKeys[objName] = objId;
            }
            else
            {
                // Can't be a header. Must be the start of the map
                mapLines.Add(line.Trim());
                // From here on, lines made only of commas are no longer skipped and become empty
                // rows.
                isPastHeaders = true;
            }
        }

        // Width comes only from the header: cells beyond it in a row are ignored, and shorter rows
        // are padded with empty cells.
        if (width == 0)
        {
            Debug.LogError(string.Format("Map file {0} does not define width", fileName));
            return;
        }

        // line order defines rows
        map = new string[width, mapLines.Count];
        for (var y = mapLines.Count - 1; y >= 0; y--)
        {
            var lineParts = mapLines[mapLines.Count - 1 - y].Split(',');
            for (var x = 0; x < width; x++)
            {
                if (x >= lineParts.Length)
                {
                    map[x, y] = string.Empty;
                }
                else
                {
                    // Each '+' part is trimmed before the check, so a cell "tree+e" holds a tree
                    // alias and also marks an enemy start.
                    if (lineParts[x].Split('+').Select(objId => objId.Trim()).Contains("e"))
                    {
                        enemyStarts.Add(MapPosition.Position(x, y));
                        map[x, y] = string.Empty;
                    }
                    if (lineParts[x].Split('+').Select(objId => objId.Trim()).Contains("s"))
                    {
                        playerStarts.Add(MapPosition.Position(x, y));
                        map[x, y] = string.Empty;
                    }
                    // The whole trimmed cell is stored, markers included; PopulateRegion skips
                    // parts equal to "e" or "s" when placing objects.
                    map[x, y] = lineParts[x].Trim();
                }
            }
        }
        // Sorting by x and then y puts the start with the smallest x, and the lowest y among
        // those, first; GetExitPosition uses it.
        playerStarts.Sort(BottomLeftSorter);
    }

    public void DebugMap()
    {
        var output = string.Empty;
        for (var y = 0; y < map.GetLength(1); y++)
        {
            for (var x = 0; x < map.GetLength(0); x++)
            {
                // Rows print from y = 0 upward, so the file's rows come out in reverse order;
                // empty cells print as 0.
                output += (string.IsNullOrEmpty(map[x, y]) ? "0" : map[x, y]) + " ";
            }
            output += "\n";
        }
        Debug.Log(output);
    }

    public Region GenerateRegion(string regionId, bool visible = false)
    {
        return new Region(regionId, map.GetLength(0), map.GetLength(1), visible, string.Empty);
    }

    public void PopulateRegion(Region region)
    {
        // The exit goes on the first player start; First throws when the map has no 's' cell.
        CreateRegionObject(region, EntityTypeGetter<RegionObjectType>.GetEntityType(ConfigConstants.ObjectCombatExit), GetExitPosition());

        for (var x = 0; x < map.GetLength(0); x++)
        {
            for (var y = 0; y < map.GetLength(1); y++)
            {
                if (string.IsNullOrEmpty(map[x, y]))
                {
                    continue;
                }

                foreach (var rawObjectId in map[x, y].Split('+'))
                {
                    var objectId = rawObjectId;
                    if (objectId == "e" || objectId == "s")
                    {
                        continue;
                    }

                    var rotate = false;
                    // The 'r' prefix is stripped before the lookup and sets Rotation, so "rtree"
                    // places a rotated object from the tree alias.
                    if (objectId.StartsWith("r"))
                    {
                        objectId = objectId.Substring(1);
                        rotate = true;
                    }
                    if (!objectKeys.ContainsKey(objectId))
                    {
                        Debug.LogError(string.Format("Don't know what object is '{0}' in cell {1},{2}", objectId, x, y));
                    }
                    else
                    {
                        // With objects.tree = 3,4, this cell gets type id 3 or type id 4 with
                        // equal chance.
                        var obj = CreateRandomObjectInTile(region, x, y, objectKeys[objectId].Split(','));
                        if (obj != null)
                        {
                            obj.Rotation = rotate;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns random positions of count in a ring at spreadDistance away, with no two the same
    /// </summary>
    /// <returns>The enemy positions.</returns>
    public MapPosition[] GetEnemyPositions(int count, int spreadDistance, List<MapPosition> previousPositions, float distanceFromPrev)
    {
        return GetPositions(count, enemyStarts, spreadDistance, previousPositions, distanceFromPrev);
    }

    /// <summary>
    /// Returns random positions of count in a ring at distance away, with no two the same
    /// </summary>
    /// <returns>The player positions.</returns>
    public MapPosition[] GetPlayerPositions(int count, int distance = 1)
    {
        // With an empty previous list, the first random start is always accepted.
        return GetPositions(count, playerStarts, distance, new List<MapPosition>(), 0f);
    }

    private MapPosition GetExitPosition()
    {
        return playerStarts.First();
    }

    private int BottomLeftSorter(MapPosition a, MapPosition b)
    {
        var xcompare = a.x.CompareTo(b.x);
        if (xcompare != 0)
        {
            return xcompare;
        }
        return a.y.CompareTo(b.y);
    }

    private static RegionObject CreateRegionObject(Region region, RegionObjectType objType, MapPosition position)
    {
        var newObject = region.objects.AddRegionGenerationObject(objType, position);
        return newObject;
    }

    private static RegionObject CreateRandomObjectInTile(Region region, int x, int y, string[] objects)
    {
        // The int overload of Random.Range excludes the upper bound, so each listed id is equally
        // likely.
        var randomObj = UnityEngine.Random.Range(0, objects.Length);
        return CreateRegionObject(region, EntityTypeGetter<RegionObjectType>.GetEntityType(objects[randomObj]), MapPosition.Position(x, y));
    }

    /// <summary>
    /// Picks a first position, then draws count distinct positions from the smallest ring around it
    /// that holds enough options.
    /// </summary>
    private static MapPosition[] GetPositions(int count, List<MapPosition> options, int distance, List<MapPosition> prevPositions, float distanceFromPrev)
    {
        var output = new MapPosition[count];

        MapPosition firstPosition = null;
        var goodPosition = false;
        // Tries up to 1000 random picks to find one at least distanceFromPrev from every previous
        // position, with both sides scaled by 100; if none qualifies, the last pick is kept.
        for (var attempts = 0; attempts < 1000 && !goodPosition; attempts++)
        {
            firstPosition = options[UnityEngine.Random.Range(0, options.Count)];
            goodPosition = true;
            foreach (var prevPosition in prevPositions)
            {
                if (Utils.GetDistanceMultiplied(prevPosition, firstPosition, 141) < distanceFromPrev * 100f)
                {
                    goodPosition = false;
                }
            }
        }

        List<MapPosition> innerRing;
        do
        {
            // The ring holds the options within distance of the first position; distance grows by
            // one each pass until the ring holds count positions or all options, so asking for 4
            // with 2 options within distance 1 widens to 2, then 3.
            innerRing = new List<MapPosition>(options.Cast<MapPosition>().
				Where(position => Utils.GetDistanceMultiplied(firstPosition, position, 141) <= distance * 100));
            distance++;
        } while (innerRing.Count < count && innerRing.Count < options.Count);

        // Draws count distinct positions without replacement from the ring. When the map has
        // fewer such positions than count, the draws start again on all of them.
        for (var i = 0; i < count; i++)
        {
            if (innerRing.Count == 0)
                innerRing = new List<MapPosition>(options);
            var index = UnityEngine.Random.Range(0, innerRing.Count);
            output[i] = innerRing[index];
            innerRing.RemoveAt(index);
        }

        return output;
    }
}
