using System;
using UnityEngine;

/// <summary>
/// A Vector2 that BinaryFormatter can save (creature positions, object offsets, decoration positions).
/// </summary>
[Serializable]
public class SerializedVector2
{
    public float x;
    public float y;

    public SerializedVector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public static implicit operator SerializedVector2(Vector2 vector)
    {
        return new SerializedVector2(vector.x, vector.y);
    }

    public static implicit operator Vector2(SerializedVector2 vector)
    {
        return new Vector2(vector.x, vector.y);
    }
}
