// Stand-in for the Unity engine's math types (Vector3, Vector4, Quaternion, Color, Mathf, Random):
// not the engine, a plain replacement that lets the game's scripts run on the console host.
using System;

namespace UnityEngine {

public struct Vector3 {
    public float x, y, z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
    public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

    internal static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
    internal static Vector3 Cross(Vector3 a, Vector3 b) {
        return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }
}

public struct Vector4 {
    public float x, y, z, w;

    public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
}

public struct Color {
    public float r, g, b, a;

    public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
}

/// <summary>A rotation; Euler angles are applied in the engine's order: Z, then X, then Y.</summary>
public struct Quaternion {
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

    internal static Quaternion AngleAxis(float degrees, Vector3 axis) {
        axis = axis / axis.magnitude;
        float half = degrees * Mathf.Deg2Rad / 2, s = (float)Math.Sin(half);
        return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
    }

    public static Quaternion Euler(float x, float y, float z) {
        return AngleAxis(y, new Vector3(0, 1, 0)) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, Vector3.forward);
    }

    public static Quaternion FromToRotation(Vector3 from, Vector3 to) {
        Vector3 c = Vector3.Cross(from, to);
        float w = from.magnitude * to.magnitude + Vector3.Dot(from, to);
        if (w < 1e-6f * from.magnitude * to.magnitude) {
            // Opposite directions: half a turn about any axis square to from.
            c = Vector3.Cross(from, Math.Abs(from.x) < Math.Abs(from.z) ? new Vector3(1, 0, 0) : new Vector3(0, 1, 0));
            w = 0;
        }
        float n = (float)Math.Sqrt(c.x * c.x + c.y * c.y + c.z * c.z + w * w);
        return new Quaternion(c.x / n, c.y / n, c.z / n, w / n);
    }

    internal static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

    public Vector3 eulerAngles {
        get {
            Vector3 right = this * new Vector3(1, 0, 0), up = this * new Vector3(0, 1, 0), fwd = this * Vector3.forward;
            float ex = (float)Math.Asin(Mathf.Clamp(-fwd.y, -1, 1)), ey, ez;
            if (Math.Abs(fwd.y) < 0.99999f) {
                ey = (float)Math.Atan2(fwd.x, fwd.z);
                ez = (float)Math.Atan2(right.y, up.y);
            } else {
                ey = (float)Math.Atan2(-right.z, right.x);
                ez = 0;
            }
            return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
        }
        set { this = Euler(value.x, value.y, value.z); }
    }

    static float Degrees(float radians) {
        float d = radians * Mathf.Rad2Deg % 360;
        return d < 0 ? d + 360 : d;
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) {
        return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                              a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                              a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                              a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    public static Vector3 operator *(Quaternion q, Vector3 v) {
        Vector3 u = new Vector3(q.x, q.y, q.z);
        Vector3 t = Vector3.Cross(u, v) * 2;
        return v + t * q.w + Vector3.Cross(u, t);
    }
}

public static class Mathf {
    public const float Infinity = float.PositiveInfinity;
    public const float Deg2Rad = (float)(Math.PI / 180);
    public const float Rad2Deg = (float)(180 / Math.PI);

    public static float Min(float a, float b) { return Math.Min(a, b); }
    public static float Sin(float f) { return (float)Math.Sin(f); }
    public static float Abs(float f) { return Math.Abs(f); }
    /// <summary>
    /// Math.Clamp throws ArgumentException when min exceeds max, unlike Unity's Mathf.Clamp, which
    /// does not throw.
    /// </summary>
    public static float Clamp(float value, float min, float max) { return Math.Clamp(value, min, max); }
}

public static class Random {
    static readonly System.Random generator = new System.Random();

    /// <summary>An integer from min up to but not including max.</summary>
    public static int Range(int min, int max) { return generator.Next(min, max); }
    /// <summary>
    /// NextDouble stays below 1, so this stub never returns max, unlike Unity's float Range, which
    /// can return max.
    /// </summary>
    public static float Range(float min, float max) { return min + (float)generator.NextDouble() * (max - min); }
}

}
