using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Computes the set of tiles visible from a tile by building a visibility polygon around
/// shot-blocking objects, then testing each nearby tile against it.
/// </summary>
public class VisionChecker {
    Region region;
    /// <summary>
    /// Filled once in the constructor, so objects that become shot-blocking later are not
    /// considered until a new checker is built.
    /// </summary>
    Dictionary<RegionObject, IEnumerable<MyEdge>> objectEdges = new Dictionary<RegionObject, IEnumerable<MyEdge>>();
    Dictionary<RegionObject, IEnumerable<Vector2>> objectCorners = new Dictionary<RegionObject, IEnumerable<Vector2>>();

	public VisionChecker(Region region) {
        this.region = region;
        foreach (var obj in region.objects.ObjectsInRegion)
        {
            // Passing null asks about blocking in general rather than for one shooter.
            if (obj.IsShotBlocking(null))
            {
                objectEdges[obj] = obj.GetEdges();
                objectCorners[obj] = obj.GetCorners();
            }
        }
	}

    public HashSet<MapPosition> GetVisibleTiles(MapPosition originPosition, int distance) {
        var origin = (Vector2) RegionMapScript.ToTileCenter(originPosition);
        // The polygon is built in world coordinates around the tile centre, then turned into edges
        // bucketed by integer x so the tile test only scans edges near each corner.
        var polygon = GetVisibilityPolygon(origin, distance);
        var edgesByX = GetEdgesByX(GetPolygon(polygon));
        var results = GetTilesInPolygon(edgesByX, originPosition, distance);
        return results;
    }

    public List<Vector2> GetVisibilityPolygon(Vector2 origin, int distance) {
        // To make area of vision correct, we add one to the distance
        distance++;
        // Step 1: Gather all relevant edges and corners from the obstacles
        // We then add four edges and corners from the area itself
        List<MyEdge> edges = new List<MyEdge>();
        List<Vector2> corners = new List<Vector2>();
        // Objects are chosen by corner position only, so an object whose edge crosses the range
        // but whose corners all lie outside it is left out.
        foreach (var obj in GetObjectsInRange(origin, distance)) {
            edges.AddRange(obj.GetEdges());
            corners.AddRange(obj.GetCorners());
        }
        // The square bounding the range adds four corners and four edges, so every ray hits
        // something and the polygon stays closed.
        var areaCorners = GetAreaCorners(origin, distance);
        edges.AddRange(GetAreaEdges(areaCorners));
        corners.AddRange(areaCorners);

        // Step 2: Sort all edges into 36 (10 degree) buckets based on their extreme angles
        var edgesByAngles = GetEdgesByAngles(origin, edges);

        // Step 3: Remove corners that are not directly visible from origin.
        // This can be done by checking if the edge on which a corner lies (based on angle) is interrupted by another edge before reaching the corner
        corners = CullInvisibleCorners(origin, corners, edgesByAngles);

        // Step 4: Now, for each visible corner, we shoot raycasts at -1, 0 and +1 degrees towards it
        // and add their nearest intersections as points of the polygon
        corners = AddExtraCorners(origin, corners, edgesByAngles);

        // Step 5: Sort the corners by clockwise angle
        Comparison<Vector2> comparison = (x, y) => SortByAngle(origin, x, y);
        // Sorting by clockwise angle from up orders the points so consecutive ones form the
        // polygon outline.
        corners.Sort(comparison);

        // Step 6: Use all corners as points in a polygon, ready for intersection checking

        var polygon = new List<Vector2>();
        foreach (var corner in corners) {
            // For whatever reason we have to move each corner ever so slightly to make the polygon correct
            var movedCorner = corner + (corner - origin).normalized * 2;
            polygon.Add(movedCorner);
        }
        return polygon;
    }

    /// <summary>
    /// Buckets are 10 degrees wide, 36 in total; an edge goes into every bucket its angular span
    /// touches, so a ray at any angle only needs its own bucket.
    /// </summary>
    List<MyEdge>[] GetEdgesByAngles(Vector2 origin, IEnumerable<MyEdge> edges) {
        const int bucketSize = 10;
        const int bucketCount = 360 / bucketSize;
        var edgesByAngles = new List<MyEdge>[bucketCount];
        for (var i = 0; i < bucketCount; i++) {
            edgesByAngles[i] = new List<MyEdge>();
        }
        foreach (var edge in edges) {
            var angle1 = GetAngle(origin, edge.p1);
            var angle2 = GetAngle(origin, edge.p2);
            int start, end;
            if (angle1 > angle2) {
                // The larger angle is rounded up and the smaller down, so an edge spanning 15 to
                // 32 degrees covers buckets 1 to 3.
                start = Mathf.Min(Mathf.CeilToInt(angle1) / bucketSize, bucketCount - 1);
                end = Mathf.FloorToInt(angle2) / bucketSize;
            }
            else
            {
                end = Mathf.FloorToInt(angle1) / bucketSize;
                start = Mathf.Min(Mathf.CeilToInt(angle2) / bucketSize, bucketCount - 1);
            }
            // A span of more than 18 buckets means the edge crosses straight up (0/360 degrees),
            // so it is stored at both ends instead of across the long way round, e.g. 350 to 5
            // degrees fills buckets 0 and 35.
            if (start - end > bucketCount * 0.5f) {
                for (var det = 0; det <= end; det++) {
                    edgesByAngles[det].Add(edge);
                }
                for (var det = start; det < bucketCount; det++)
                {
                    edgesByAngles[det].Add(edge);
                }
            } else {
                for (var det = end; det <= start; det++) {
                    edgesByAngles[det].Add(edge);
                }
            }
        }
        return edgesByAngles;
    }

    /// <summary>
    /// Each edge is listed under every integer x from floor of its left end to floor of its right
    /// end, matching the bucket lookup in IsInPolgyon.
    /// </summary>
    Dictionary<int, List<MyEdge>> GetEdgesByX(IEnumerable<MyEdge> edges) {
        var result = new Dictionary<int, List<MyEdge>>();
        foreach(var edge in edges) {
            var start = Mathf.FloorToInt(Mathf.Min(edge.p1.x, edge.p2.x));
            var end = Mathf.FloorToInt(Mathf.Max(edge.p1.x, edge.p2.x));
            for (var i = start ; i <= end; i++) {
                if (!result.ContainsKey(i)) {
                    result[i] = new List<MyEdge>();
                }
                result[i].Add(edge);
            }
        }
        return result;
    }

    int SortByAngle(Vector2 origin, Vector2 x, Vector2 y) {
        return GetAngle(origin, x).CompareTo(GetAngle(origin, y));
    }

    float GetAngle(Vector2 origin, Vector2 target) {
        // Vector2.Angle gives only 0 to 180 degrees; points to the left of the origin are mirrored
        // so angles run clockwise from up over 0 to 360.
        var angle = Vector2.Angle(Vector2.up, target - (Vector2)origin);
        return origin.x > target.x ? 360 - angle : angle;
    }

    List<Vector2> AddExtraCorners(Vector2 origin, List<Vector2> corners, List<MyEdge>[] edges) {
        const float variance = 1;
        var newCorners = new List<Vector2>();
        foreach (var corner in corners) {
            newCorners.Add(corner);
            var toCorner = corner - origin;
            // Rays at one degree either side of the corner reach past it to the obstacle or area
            // edge behind, so the polygon takes in the area beyond the corner.
            var adjustments = new [] { -variance, 0, variance }; 
            foreach (var adjustment in adjustments) {
                var rotation = adjustment * 1;
                var direction = (Vector2) (Quaternion.AngleAxis(rotation, Vector3.forward) * (Vector3) toCorner);
                var ray = new MyRay(origin, direction);
                var intersection = origin;
                var bucketAngle = GetAngle(Vector2.zero, direction);
                // The bucket is taken from the rotated ray, not the corner, because a one-degree
                // turn can move into the neighbouring bucket.
                var bucketNumber = Mathf.FloorToInt(bucketAngle) / 10;
                foreach (var edge in edges[bucketNumber]) {
                    Vector2 newPoint;
                    if (VectorUtils.DoesIntersect(edge, ray, out newPoint))
                    {
                        // Only the hit nearest the origin is kept; the origin itself marks that
                        // nothing has been hit yet.
                        if (intersection == origin || (intersection - origin).sqrMagnitude > (newPoint - origin).sqrMagnitude)
                        {
                            intersection = newPoint;
                        }
                    }
                }
                // Every ray should at least hit the area edges, so a miss is logged and that point
                // skipped.
                if (intersection == origin) {
                    Debug.LogErrorFormat("Intersection is origin, something went wrong. ray: {0} - {1},{2}. corner: {3}. toCorner: {4}, quadrant: {5}", ray.origin, ray.direction.x, ray.direction.y, corner, toCorner, bucketNumber);
                } else {
                    newCorners.Add(intersection);
                }
            }
        }
        return newCorners;
    }

    List<Vector2> CullInvisibleCorners(Vector2 origin, List<Vector2> corners, List<MyEdge>[] edges) {
        var newCorners = new List<Vector2>();
        foreach (var corner in corners) {
            var ray = new MyEdge(origin, corner);
            var isVisible = true;
            var angle = GetAngle(origin, corner);
            var bucketNumber = Mathf.FloorToInt(angle) / 10;
            foreach (var edge in edges[bucketNumber]) {
                Vector2 intersection;
                // A hit exactly at the corner is the corner's own edge and does not hide it; any
                // other hit does.
                if (VectorUtils.DoesIntersect(edge, ray, out intersection) && intersection != corner) {
                    isVisible = false;
                    break;
                }
            }
            if (isVisible) {
                newCorners.Add(corner);
            }
        }
        return newCorners;
    }

    List<Vector2> GetAreaCorners(Vector2 origin, int distance) {
        var newCorners = new List<Vector2>();
        // Produces the four corners of a square with half-width distance, in order (-,-), (-,+),
        // (+,-), (+,+).
        for (var x = -1; x <= 1; x += 2) {
            for (var y = -1; y <= 1; y += 2) {
                newCorners.Add(new Vector2(origin.x + distance * x, origin.y + distance * y));
            }
        }
        return newCorners;
    }

    List<MyEdge> GetAreaEdges(List<Vector2> corners) {
        var newEdges = new List<MyEdge>();
        for (var i = 0; i < corners.Count; i++) {
            for (var j = i+1; j < corners.Count; j++ ) {
                // skip corners which are not on the same line. this should work as we are creating from a rectangle out of line segments
                if (corners[i].x != corners[j].x && corners[i].y != corners[j].y) continue;
                newEdges.Add(new MyEdge(corners[i], corners[j]));
            }
        }
        return newEdges;
    }

    IEnumerable<RegionObject> GetObjectsInRange(Vector2 origin, int distance) {
        var minx = origin.x - distance;
        var maxx = origin.x + distance;
        var miny = origin.y - distance;
        var maxy = origin.y + distance;
        var results = new HashSet<RegionObject>();
        foreach (var obj in objectCorners.Keys) {
            foreach (var corner in objectCorners[obj]) {
                if (corner.x >= minx && corner.x <= maxx && corner.y >= miny && corner.y <= maxy) {
                    results.Add(obj);
                    break;
                }
            }
        }
        return results;
    }

    HashSet<MapPosition> GetTilesInPolygon(Dictionary<int, List<MyEdge>> polygonEdgesByX, MapPosition origin, int distance) {
        var results = new HashSet<MapPosition>();
        // The neighbour range is made much larger than the vision distance; tiles outside the
        // polygon are dropped by the inside test anyway.
        foreach (var tile in region.GetNeighbours(origin, distance * 100, true, true)) {
            if (IsInPolgyon(tile.position, polygonEdgesByX)) {
                results.Add(tile.position);
            }
        }
        return results;
    }

    List<MyEdge> GetPolygon(List<Vector2> corners) {
        var polygon = new List<MyEdge>();
        for (var i = 0; i < corners.Count; i++) {
            // Wraps the last point back to the first so the polygon is closed.
            polygon.Add(new MyEdge(corners[i], corners[(i + 1) % corners.Count]));
        }
        return polygon;
    }

    // Check if all points of a tile are within the polygon
    bool IsInPolgyon(MapPosition position, Dictionary<int, List<MyEdge>> polygonEdgesByX) {
        var corners = RegionMapScript.GetCorners(position, 0f);
        // A tile counts as visible as soon as any one of its corners is inside or on the polygon.
        for (var x = 0; x < corners.GetLength(0); x++) {
            for (var y = 0; y < corners.GetLength(1); y++) {
                var corner = (Vector2)corners[x, y];
                var ray = new MyRay(corner, Vector2.up);
                // A set merges a hit at a shared vertex of two edges, which would otherwise be
                // counted twice and flip the inside test.
                HashSet<Vector2> intersections = new HashSet<Vector2>();
                var bucketNumber = Mathf.FloorToInt(corner.x);
                var edges = polygonEdgesByX.ContainsKey(bucketNumber) ? polygonEdgesByX[bucketNumber] : new List<MyEdge>();
                foreach (var edge in edges) {
                    Vector2 intersection;

                    if (VectorUtils.DoesIntersect(edge, ray, out intersection)) {
                        // If the corner lies on the edge, the tile is clearly visible
                        if (intersection == corner) {
                            return true;
                        }
                        intersections.Add(intersection);
                    }
                }
                // When casting a ray from a point on the edge of a polygon, it'll either intersect with two other edges,
                // or it'll just touch the top corner of an edge that is seperate
                // Either way, two intersections means the point is outside the polygon, one means it's inside
                if (intersections.Count % 2 == 1) {
                    return true;
                }
            }
        }
        return false;
    }
}
