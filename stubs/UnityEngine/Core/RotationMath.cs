// Engine-internal rotation arithmetic for Transform (Unity's Euler order Z, X, Y; degrees).
using System;

namespace UnityEngine
{
    internal static class RotationMath
    {
        public static Quaternion Normalize(Quaternion q)
        {
            float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            if (m < 1e-6f) return Quaternion.identity;
            return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }

        public static Quaternion Mul(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        public static Quaternion Euler(Vector3 e)
        {
            // Unity applies Z, then X, then Y: q = qy * qx * qz.
            return Mul(Mul(Quaternion.AngleAxis(e.y, Vector3.up), Quaternion.AngleAxis(e.x, new Vector3(1f, 0f, 0f))),
                Quaternion.AngleAxis(e.z, Vector3.forward));
        }

        public static Vector3 ToEuler(Quaternion q)
        {
            // Inverse of Euler(): rotation matrix R = Ry * Rx * Rz.
            float sinX = 2f * (q.w * q.x - q.y * q.z);
            float x, y, z;
            if (Math.Abs(sinX) > 0.9999f)
            {
                x = (float)(Math.Sign(sinX) * 90.0);
                y = (float)(Math.Atan2(2f * (q.w * q.y - q.x * q.z), 1f - 2f * (q.y * q.y + q.z * q.z)) * 180.0 / Math.PI);
                z = 0f;
            }
            else
            {
                x = (float)(Math.Asin(sinX) * 180.0 / Math.PI);
                y = (float)(Math.Atan2(2f * (q.x * q.z + q.w * q.y), 1f - 2f * (q.x * q.x + q.y * q.y)) * 180.0 / Math.PI);
                z = (float)(Math.Atan2(2f * (q.x * q.y + q.w * q.z), 1f - 2f * (q.x * q.x + q.z * q.z)) * 180.0 / Math.PI);
            }
            return new Vector3(Wrap(x), Wrap(y), Wrap(z));
        }

        /// <summary>
        /// ToEuler's angles are rounded to four decimals here, and anything above 359.9999 becomes
        /// 0, so a near-full turn reads as exactly 0. Unity does not round them and can return
        /// values such as 359.99998.
        /// </summary>
        static float Wrap(float a)
        {
            a %= 360f;
            if (a < 0f) a += 360f;
            if (a > 359.9999f) a = 0f;
            return (float)Math.Round(a, 4);
        }

        /// <summary>The shortest rotation taking direction a to direction b.</summary>
        public static Quaternion FromTo(Vector3 a, Vector3 b)
        {
            a = a.normalized; b = b.normalized;
            float d = Vector3.Dot(a, b);
            if (d > 0.999999f) return Quaternion.identity;
            if (d < -0.999999f)
            {
                Vector3 axis = Vector3.Cross(new Vector3(1, 0, 0), a);
                if (axis.sqrMagnitude < 1e-6f) axis = Vector3.Cross(new Vector3(0, 1, 0), a);
                axis = axis.normalized;
                return new Quaternion(axis.x, axis.y, axis.z, 0f);
            }
            Vector3 c = Vector3.Cross(a, b);
            return Normalize(new Quaternion(c.x, c.y, c.z, 1f + d));
        }
    }
}
