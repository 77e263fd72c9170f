using UnityEngine;

/// <summary>
/// A colour by hue, saturation and brightness, each 0..1, with alpha; it converts to Color through
/// HSVUtil.
/// </summary>
public struct HSBColor
{
    public float h;
    public float s;
    public float b;
    public float a;

    public HSBColor(float h, float s, float b, float a)
    {
        this.h = h;
        this.s = s;
        this.b = b;
        this.a = a;
    }

    public static implicit operator Color(HSBColor color)
    {
        return HSVUtil.ConvertHsvToRgb(color.h * 360.0, color.s, color.b, color.a);
    }
}
