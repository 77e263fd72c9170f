/*
 * Converts both ways between Unity's Color and a plain class of four float channels, so colour
 * values can be stored and then used directly as Color.
 */
using System;
using UnityEngine;

/// <summary>
/// A Color that BinaryFormatter can save (survivor colours, object tints).
/// </summary>
[Serializable]
public class SerializedColor
{
    public float r;
    public float g;
    public float b;
    public float a;

    public SerializedColor(float r, float g, float b, float a)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }

    /// <summary>
    /// Each conversion builds a new object from the channels, so changing the result leaves the
    /// source untouched.
    /// </summary>
    public static implicit operator SerializedColor(Color color)
    {
        return new SerializedColor(color.r, color.g, color.b, color.a);
    }

    public static implicit operator Color(SerializedColor color)
    {
        return new Color(color.r, color.g, color.b, color.a);
    }
}
