/*
 * Converts colours between RGB and HSV. HsvColor keeps hue in degrees and saturation and value in
 * 0–1, with float views normalized to 0–1. HSVUtil turns a Unity Color, or channels on a 0–255
 * scale, into an HsvColor. It also turns a hue in degrees, with saturation and value in 0–1, back
 * into a Color.
 */
using UnityEngine;

public struct HsvColor
{
    public double H;
    public double S;
    public double V;
    public HsvColor(double h, double s, double v)
    {
        H = h;
        S = s;
        V = v;
    }

    public float normalizedH
    {
        // Hue is stored in degrees, so 180 reads as 0.5 and setting 0.25 stores 90.
        get { return (float)H / 360f; }
        set { H = (double)value * 360.0; }
    }
    public float normalizedS
    {
        get { return (float)S; }
        set { S = (double)value; }
    }
    public float normalizedV
    {
        get { return (float)V; }
        set { V = (double)value; }
    }

    public override string ToString()
    {
        return "{" + H.ToString("f2") + "," + S.ToString("f2") + "," + V.ToString("f2") + "}";
    }
}

public static class HSVUtil
{
    //convert from color to HSV values
    public static HsvColor ConvertRgbToHsv(Color color)
    {
        // Each channel is scaled to 0–255 and truncated, so 0.999 becomes 254.
        return ConvertRgbToHsv(((int)(color.r * 255f)), (int)(color.g * 255f), (int)(color.b * 255f));
    }

    //convert from RGB to HSV values
    public static HsvColor ConvertRgbToHsv(double r, double b, double g)
    {
        double delta, min;
        double h = 0, s, v;
        min = System.Math.Min(System.Math.Min(r, g), b);
        v = System.Math.Max(System.Math.Max(r, g), b);
        delta = v - min;

        if (v == 0.0)
        {
            s = 0;
        }
        else
        {
            s = delta / v;
        }

        if (s == 0)
        {
            // A grey has no hue; 360 here becomes H = 0 after the final inversion.
            h = 360.0;
        }
        else
        {
            if (r == v)
                h = (g - b) / delta;
            else if (g == v)
                h = 2 + (b - r) / delta;
            else if (b == v)
                h = 4 + (r - g) / delta;

            h *= 60.0;

            // The raw hue falls between -60 and 300 degrees. This step lifts negative values and
            // an exact 0 up by 360, so h lies in (0, 360] and the returned H in [0, 360).
            if (h <= 0)
                h += 360.0;
        }

        return new HsvColor
        {
            H = 360.0 - h,
            S = s,
            V = v / 255.0
        };
    }

    static public Color ConvertHsvToRgb(double h, double s, double v, float alpha)
    {
        double r = 0, g = 0, b = 0;

        if (s == 0)
        {
            r = v;
            g = v;
            b = v;
        }
        else
        {
            int i;
            double f, p, q, t;

            // Otherwise the hue becomes h/60: its integer part picks one of six 60-degree sectors,
            // and its fraction f blends within that sector.
            if (h == 360.0)
                h = 0;
            else
                h /= 60.0;

            i = (int)h;
            f = h - i;

            p = v * (1.0 - s);
            q = v * (1.0 - (s * f));
            t = v * (1.0 - (s * (1.0 - f)));

            // For h = 90 with s and v at 1: i = 1 and f = 0.5, so r = q = 0.5, g = 1 and b = p =
            // 0.
            switch (i)
            {
                case 0:
                    r = v;
                    g = t;
                    b = p;
                    break;
                case 1:
                    r = q;
                    g = v;
                    b = p;
                    break;
                case 2:
                    r = p;
                    g = v;
                    b = t;
                    break;
                case 3:
                    r = p;
                    g = q;
                    b = v;
                    break;
                case 4:
                    r = t;
                    g = p;
                    b = v;
                    break;
                // Sector 5, the span from magenta back to red, lands here.
                default:
                    r = v;
                    g = p;
                    b = q;
                    break;
            }

        }

        return new Color((float)r, (float)g, (float)b, alpha);
    }
}
