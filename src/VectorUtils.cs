using UnityEngine;

/// <summary>
/// 2D intersection tests of segments (MyEdge) and rays (MyRay), for line of sight and walk checks.
/// Touching counts: a segment that ends on the other one intersects it. Parallel lines never do.
/// </summary>
public static class VectorUtils
{
    /// <summary>
    /// Allowed slack on the line parameters, so a hit exactly on an end point is not lost to
    /// rounding.
    /// </summary>
    const float Tolerance = 0.00001f;

    public static bool DoesIntersect(MyEdge a, MyEdge b)
    {
        Vector2 point;
        return DoesIntersect(a, b, out point);
    }

    public static bool DoesIntersect(MyEdge a, MyEdge b, out Vector2 point)
    {
        float t, u;
        if (!GetLineParameters(a.p1, a.p2 - a.p1, b.p1, b.p2 - b.p1, out t, out u))
        {
            point = Vector2.zero;
            return false;
        }
        point = a.p1 + (a.p2 - a.p1) * t;
        return IsOnSegment(t) && IsOnSegment(u);
    }

    public static bool DoesIntersect(MyEdge edge, MyRay ray, out Vector2 point)
    {
        float t, u;
        if (!GetLineParameters(edge.p1, edge.p2 - edge.p1, ray.origin, ray.direction, out t, out u))
        {
            point = Vector2.zero;
            return false;
        }
        point = edge.p1 + (edge.p2 - edge.p1) * t;
        return IsOnSegment(t) && u >= -Tolerance;
    }

    /// <summary>
    /// Solves p + t * r = q + u * s. False when the lines are parallel.
    /// </summary>
    static bool GetLineParameters(Vector2 p, Vector2 r, Vector2 q, Vector2 s, out float t, out float u)
    {
        float denominator = Cross(r, s);
        if (Mathf.Abs(denominator) < 1e-10f)
        {
            t = 0;
            u = 0;
            return false;
        }
        Vector2 pq = q - p;
        t = Cross(pq, s) / denominator;
        u = Cross(pq, r) / denominator;
        return true;
    }

    static bool IsOnSegment(float parameter)
    {
        return parameter >= -Tolerance && parameter <= 1 + Tolerance;
    }

    static float Cross(Vector2 a, Vector2 b)
    {
        return a.x * b.y - a.y * b.x;
    }
}
