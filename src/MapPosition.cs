using System;

/// <summary>
/// An integer tile coordinate on a region map. Equal coordinates are equal positions, so it serves
/// as a dictionary, set and heap key.
/// </summary>
[Serializable]
public class MapPosition
{
    public readonly int x;
    public readonly int y;

    private MapPosition(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public static MapPosition Position(int x, int y)
    {
        return new MapPosition(x, y);
    }

    public override bool Equals(object obj)
    {
        MapPosition other = obj as MapPosition;
        return !ReferenceEquals(other, null) && other.x == x && other.y == y;
    }

    public override int GetHashCode()
    {
        return x * 7919 + y;
    }

    public static bool operator ==(MapPosition a, MapPosition b)
    {
        if (ReferenceEquals(a, b)) return true;
        if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(MapPosition a, MapPosition b)
    {
        return !(a == b);
    }

    public static explicit operator string(MapPosition position)
    {
        return position == null ? "null" : position.ToString();
    }

    public override string ToString()
    {
        return "(" + x + ", " + y + ")";
    }
}
