// Stand-in for UnityEngine's colour, rect, bounds, ray and random types (Unity cannot run here); written from this project's callers.
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace UnityEngine;
public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public Color(float r, float g, float b) : this(r, g, b, 1f) { }
    public float this[int i] { get => Unsafe.Add(ref r, Mathf.Chk(i, 4)); set => Unsafe.Add(ref r, Mathf.Chk(i, 4)) = value; }
    public static Color white => new Color(1, 1, 1, 1);
    public static Color black => new Color(0, 0, 0, 1);
    public static Color red => new Color(1, 0, 0, 1);
    public static Color green => new Color(0, 1, 0, 1);
    public static Color blue => new Color(0, 0, 1, 1);
    public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f, 1f);
    public static Color cyan => new Color(0, 1, 1, 1);
    public static Color magenta => new Color(1, 0, 1, 1);
    public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1);
    public static Color grey => gray;
    public static Color clear => new Color(0, 0, 0, 0);
    public static Color Lerp(Color x, Color y, float t) => LerpUnclamped(x, y, Mathf.Clamp01(t));
    public static Color LerpUnclamped(Color x, Color y, float t) => Vector4.LerpUnclamped(x, y, t);
    public static Color operator +(Color x, Color y) => (Vector4)x + (Vector4)y;
    public static Color operator -(Color x, Color y) => (Vector4)x - (Vector4)y;
    public static Color operator *(Color x, Color y) => new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a);
    public static Color operator *(Color x, float d) => (Vector4)x * d;
    public static Color operator *(float d, Color x) => x * d;
    public static Color operator /(Color x, float d) => (Vector4)x / d;
    public static bool operator ==(Color x, Color y) => (Vector4)x == (Vector4)y;
    public static bool operator !=(Color x, Color y) => !(x == y);
    public static implicit operator Vector4(Color c) => new Vector4(c.r, c.g, c.b, c.a);
    public static implicit operator Color(Vector4 v) => new Color(v.x, v.y, v.z, v.w);
    public override bool Equals(object o) => o is Color q && r.Equals(q.r) && g.Equals(q.g) && b.Equals(q.b) && a.Equals(q.a);
    public override int GetHashCode() => HashCode.Combine(r, g, b, a);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
}

public struct Color32
{
    public byte r, g, b, a;
    public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public byte this[int i] { get => Unsafe.Add(ref r, Mathf.Chk(i, 4)); set => Unsafe.Add(ref r, Mathf.Chk(i, 4)) = value; }
    static byte B(float f) => (byte)Mathf.Round(Mathf.Clamp01(f) * 255f);
    public static implicit operator Color32(Color c) => new Color32(B(c.r), B(c.g), B(c.b), B(c.a));
    public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    public static Color32 Lerp(Color32 x, Color32 y, float t) => LerpUnclamped(x, y, Mathf.Clamp01(t));
    public static Color32 LerpUnclamped(Color32 x, Color32 y, float t) =>
        new Color32((byte)(x.r + (y.r - x.r) * t), (byte)(x.g + (y.g - x.g) * t), (byte)(x.b + (y.b - x.b) * t), (byte)(x.a + (y.a - x.a) * t));
    public override bool Equals(object o) => o is Color32 q && r == q.r && g == q.g && b == q.b && a == q.a;
    public override int GetHashCode() => HashCode.Combine(r, g, b, a);
    public override string ToString() => "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")";
}

public struct Rect
{
    float m_X, m_Y, m_W, m_H;
    public Rect(float x, float y, float width, float height) { m_X = x; m_Y = y; m_W = width; m_H = height; }
    public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }
    public static Rect zero => new Rect(0, 0, 0, 0);
    public void Set(float x, float y, float width, float height) { m_X = x; m_Y = y; m_W = width; m_H = height; }
    public float x { get => m_X; set => m_X = value; }
    public float y { get => m_Y; set => m_Y = value; }
    public float width { get => m_W; set => m_W = value; }
    public float height { get => m_H; set => m_H = value; }
    public Vector2 position { get => new Vector2(m_X, m_Y); set { m_X = value.x; m_Y = value.y; } }
    public Vector2 size { get => new Vector2(m_W, m_H); set { m_W = value.x; m_H = value.y; } }
    public Vector2 center { get => new Vector2(m_X + m_W / 2f, m_Y + m_H / 2f); set { m_X = value.x - m_W / 2f; m_Y = value.y - m_H / 2f; } }
    public float xMin { get => m_X; set { float mx = xMax; m_X = value; m_W = mx - m_X; } }
    public float yMin { get => m_Y; set { float my = yMax; m_Y = value; m_H = my - m_Y; } }
    public float xMax { get => m_X + m_W; set => m_W = value - m_X; }
    public float yMax { get => m_Y + m_H; set => m_H = value - m_Y; }
    public Vector2 min { get => new Vector2(xMin, yMin); set { xMin = value.x; yMin = value.y; } }
    public Vector2 max { get => new Vector2(xMax, yMax); set { xMax = value.x; yMax = value.y; } }
    public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
    public bool Contains(Vector3 p) => Contains(new Vector2(p.x, p.y));
    public bool Overlaps(Rect o) => o.xMax > xMin && o.xMin < xMax && o.yMax > yMin && o.yMin < yMax;
    public static bool operator ==(Rect p, Rect q) => p.m_X == q.m_X && p.m_Y == q.m_Y && p.m_W == q.m_W && p.m_H == q.m_H;
    public static bool operator !=(Rect p, Rect q) => !(p == q);
    public override bool Equals(object o) => o is Rect q && m_X.Equals(q.m_X) && m_Y.Equals(q.m_Y) && m_W.Equals(q.m_W) && m_H.Equals(q.m_H);
    public override int GetHashCode() => HashCode.Combine(m_X, m_Y, m_W, m_H);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_X, m_Y, m_W, m_H);
}

public struct Bounds
{
    Vector3 m_Center, m_Extents;
    public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }
    public Vector3 center { get => m_Center; set => m_Center = value; }
    public Vector3 size { get => m_Extents * 2f; set => m_Extents = value * 0.5f; }
    public Vector3 extents { get => m_Extents; set => m_Extents = value; }
    public Vector3 min { get => m_Center - m_Extents; set => SetMinMax(value, max); }
    public Vector3 max { get => m_Center + m_Extents; set => SetMinMax(min, value); }
    public void SetMinMax(Vector3 min, Vector3 max) { m_Extents = (max - min) * 0.5f; m_Center = min + m_Extents; }
    public void Encapsulate(Vector3 p) => SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p));
    public void Encapsulate(Bounds b) { Encapsulate(b.center - b.extents); Encapsulate(b.center + b.extents); }
    public bool Contains(Vector3 p) => ClosestPoint(p).Equals(p);
    public bool IntersectRay(Ray ray) => IntersectRay(ray, out _);
    public bool IntersectRay(Ray ray, out float distance)
    {
        distance = 0f;
        Vector3 o = ray.origin, d = ray.direction, lo = min, hi = max;
        float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
        for (int i = 0; i < 3; i++)
        {
            if (Math.Abs(d[i]) < 1e-12f) { if (o[i] < lo[i] || o[i] > hi[i]) return false; continue; }
            float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
            if (t1 > t2) (t1, t2) = (t2, t1);
            tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
            if (tmin > tmax) return false;
        }
        if (tmax < 0f) return false;
        distance = Math.Max(tmin, 0f);
        return true;
    }
    public Vector3 ClosestPoint(Vector3 p) => Vector3.Min(Vector3.Max(p, min), max);
    public static bool operator ==(Bounds a, Bounds b) => a.m_Center == b.m_Center && a.m_Extents == b.m_Extents;
    public static bool operator !=(Bounds a, Bounds b) => !(a == b);
    public override bool Equals(object o) => o is Bounds q && m_Center.Equals(q.m_Center) && m_Extents.Equals(q.m_Extents);
    public override int GetHashCode() => HashCode.Combine(m_Center, m_Extents);
    public override string ToString() => "Center: " + m_Center + ", Extents: " + m_Extents;
}

public struct Ray
{
    Vector3 m_Origin, m_Direction;
    public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
    public Vector3 origin { get => m_Origin; set => m_Origin = value; }
    public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }
    public Vector3 GetPoint(float distance) => m_Origin + m_Direction * distance;
    public override string ToString() => "Origin: " + m_Origin + ", Dir: " + m_Direction;
}

/// <summary>
/// Draws from System.Random, not the Xorshift 128 generator that Unity's Random uses, so InitState
/// with a given seed repeats the same sequence here but not the numbers Unity itself would give for
/// that seed.
/// </summary>
public static class Random
{
    static System.Random rng = new System.Random();
    public static void InitState(int seed) { rng = new System.Random(seed); }
    public static float value => (float)(rng.Next() / (double)(int.MaxValue - 1));
    public static int Range(int min, int max) => min < max ? rng.Next(min, max) : min == max ? min : max + 1 + rng.Next(min - max);
    public static float Range(float min, float max) => min + (max - min) * value;
}
