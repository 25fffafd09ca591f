// Stand-in for UnityEngine's math types (Vector2, Vector3, Quaternion, Mathf, Color, Random, Matrix4x4, AnimationCurve), written from the callers, not Unity's code.
using System;
using static System.FormattableString;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public override string ToString() => Invariant($"({x:F1}, {y:F1})");
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new(0, 0, 0); public static Vector3 one => new(1, 1, 1); public static Vector3 up => new(0, 1, 0);
    public static Vector3 left => new(-1, 0, 0); public static Vector3 right => new(1, 0, 0); public static Vector3 forward => new(0, 0, 1); public static Vector3 back => new(0, 0, -1);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    public override bool Equals(object o) => o is Vector3 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
    public override int GetHashCode() => HashCode.Combine(x, y, z);

    public float sqrMagnitude => x * x + y * y + z * z;
    public float magnitude => MathF.Sqrt(sqrMagnitude);
    public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
    public override string ToString() => Invariant($"({x:F1}, {y:F1}, {z:F1})");
}

public struct Quaternion
{
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new(0, 0, 0, 1);

    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        Vector3 n = axis.normalized;
        float h = angle * Mathf.Deg2Rad / 2, s = MathF.Sin(h);
        return new(n.x * s, n.y * s, n.z * s, MathF.Cos(h));
    }
    public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
    public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

    public Vector3 eulerAngles
    {
        get
        {
            // From the rotation matrix R = Ry*Rx*Rz, whose row 1 is (cos x sin z, cos x cos z, -sin x).
            float m10 = 2 * (x * y + w * z), m11 = 1 - 2 * (x * x + z * z), cx = MathF.Sqrt(m10 * m10 + m11 * m11), ay, az = 0;
            float ax = MathF.Atan2(2 * (w * x - y * z), cx);
            if (cx > 3e-4f) { ay = MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y)); az = MathF.Atan2(m10, m11); }
            else ay = MathF.Atan2(2 * (w * y - x * z), 1 - 2 * (y * y + z * z)); // gimbal lock: z = 0, all turn in y
            return new(Wrap(ax), Wrap(ay), Wrap(az));
        }
        set => this = Euler(value);
    }
    static float Wrap(float r) { float a = r * Mathf.Rad2Deg % 360 + 0f; if (a < 0) a += 360; return a >= 360 ? 0 : a; } // + 0f turns -0 into 0

    public static Quaternion operator *(Quaternion a, Quaternion b) => new(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
        a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    public static Vector3 operator *(Quaternion q, Vector3 p)
    {
        float x = q.x * 2, y = q.y * 2, z = q.z * 2, xx = q.x * x, yy = q.y * y, zz = q.z * z, xy = q.x * y, xz = q.x * z, yz = q.y * z, wx = q.w * x, wy = q.w * y, wz = q.w * z;
        return new((1 - yy - zz) * p.x + (xy - wz) * p.y + (xz + wy) * p.z,
                   (xy + wz) * p.x + (1 - xx - zz) * p.y + (yz - wx) * p.z,
                   (xz - wy) * p.x + (yz + wx) * p.y + (1 - xx - yy) * p.z);
    }
    public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 0.999999f;
    public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
    public override bool Equals(object o) => o is Quaternion q && x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
    public override int GetHashCode() => HashCode.Combine(x, y, z, w);

    public static Quaternion Inverse(Quaternion q) { float n = Dot(q, q); return n > 0 ? new(-q.x / n, -q.y / n, -q.z / n, q.w / n) : q; }
    public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
    static Quaternion Mix(Quaternion a, Quaternion b, float r, float s)
    {
        Quaternion q = new(a.x * r + b.x * s, a.y * r + b.y * s, a.z * r + b.z * s, a.w * r + b.w * s);
        float n = MathF.Sqrt(Dot(q, q));
        return n > 1e-9f ? new(q.x / n, q.y / n, q.z / n, q.w / n) : identity;
    }
    public static Quaternion Lerp(Quaternion a, Quaternion b, float t) { t = Mathf.Clamp01(t); return Mix(a, b, 1 - t, Dot(a, b) < 0 ? -t : t); }

    public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
    public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
    {
        Vector3 f = forward.normalized, r = Vector3.Cross(upwards, f);
        if (f == Vector3.zero) return identity;
        if (r.sqrMagnitude < 1e-10f) // up parallel to forward: shortest turn from Vector3.forward, as Unity does
            return f.z < -0.999999f ? new(0, 1, 0, 0) : Mix(new(-f.y, f.x, 0, 1 + f.z), identity, 1, 0);
        r = r.normalized;
        Vector3 u = Vector3.Cross(f, r); // rotation matrix columns: r, u, f
        float t = r.x + u.y + f.z, s;
        if (t > 0) { s = MathF.Sqrt(t + 1) * 2; return new((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4); }
        if (r.x > u.y && r.x > f.z) { s = MathF.Sqrt(1 + r.x - u.y - f.z) * 2; return new(s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s); }
        if (u.y > f.z) { s = MathF.Sqrt(1 + u.y - r.x - f.z) * 2; return new((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s); }
        s = MathF.Sqrt(1 + f.z - r.x - u.y) * 2; return new((f.x + r.z) / s, (f.y + u.z) / s, s / 4, (r.y - u.x) / s);
    }
    public override string ToString() => Invariant($"({x:F1}, {y:F1}, {z:F1}, {w:F1})");
}

public static class Mathf
{
    public const float PI = MathF.PI, Deg2Rad = PI * 2 / 360, Rad2Deg = 1 / Deg2Rad, Infinity = float.PositiveInfinity;
    public static float Abs(float f) => MathF.Abs(f);
    public static float Sqrt(float f) => MathF.Sqrt(f);
    public static float Sin(float f) => MathF.Sin(f);
    public static float Cos(float f) => MathF.Cos(f);
    public static float Tan(float f) => MathF.Tan(f);
    public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    public static float Floor(float f) => MathF.Floor(f);
    public static int FloorToInt(float f) => (int)MathF.Floor(f);
    public static int RoundToInt(float f) => (int)MathF.Round(f);
    public static float Min(float a, float b) => a < b ? a : b;
    public static float Max(float a, float b) => a > b ? a : b;
    public static float Sign(float f) => f >= 0 ? 1 : -1;
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
    public static float Clamp01(float value) => Clamp(value, 0, 1);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static float LerpAngle(float a, float b, float t) => a + DeltaAngle(a, b) * Clamp01(t);
    public static float MoveTowards(float current, float target, float maxDelta) => Abs(target - current) <= maxDelta ? target : current + Sign(target - current) * maxDelta;
    public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0, length);
    public static float DeltaAngle(float current, float target) { float d = Repeat(target - current, 360); return d > 180 ? d - 360 : d; }

    /// <summary>
    /// Hash-based gradient noise clamped to 0..1: for a given x and y it does not return Unity's
    /// values, and it never goes slightly outside 0..1 as Unity's can.
    /// </summary>
    public static float PerlinNoise(float x, float y)
    {
        int i = FloorToInt(x), j = FloorToInt(y);
        float u = x - i, v = y - j, a = Lerp(Grad(i, j, u, v), Grad(i + 1, j, u - 1, v), Fade(u)), b = Lerp(Grad(i, j + 1, u, v - 1), Grad(i + 1, j + 1, u - 1, v - 1), Fade(u));
        return Clamp01(0.5f + Lerp(a, b, Fade(v)) * 0.7071f); // unit gradients: raw noise is within about +-0.71
    }
    static float Fade(float t) => t * t * t * (t * (t * 6 - 15) + 10);
    static float Grad(int i, int j, float dx, float dy)
    {
        uint h = (uint)i * 374761393u + (uint)j * 668265263u;
        h = (h ^ (h >> 13)) * 1274126177u;
        float g = ((h ^ (h >> 16)) & 1023) * (PI / 512);
        return MathF.Cos(g) * dx + MathF.Sin(g) * dy;
    }

    public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime) => SmoothDamp(current, target, ref currentVelocity, smoothTime, Infinity, Time.deltaTime);
    public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed) => SmoothDamp(current, target, ref currentVelocity, smoothTime, maxSpeed, Time.deltaTime);
    public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
    {
        smoothTime = Max(0.0001f, smoothTime);
        float omega = 2 / smoothTime, x = omega * deltaTime, exp = 1 / (1 + x + 0.48f * x * x + 0.235f * x * x * x);
        float maxChange = maxSpeed * smoothTime, change = Clamp(current - target, -maxChange, maxChange), to = target;
        target = current - change;
        float temp = (currentVelocity + omega * change) * deltaTime, output = target + (change + temp) * exp;
        currentVelocity = (currentVelocity - omega * temp) * exp;
        if (to - current > 0 == output > to) { output = to; currentVelocity = 0; } // never overshoot
        return output;
    }
    public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime) => SmoothDamp(current, current + DeltaAngle(current, target), ref currentVelocity, smoothTime);
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b) : this(r, g, b, 1) { }
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color white => new(1, 1, 1); public static Color black => new(0, 0, 0); public static Color gray => new(0.5f, 0.5f, 0.5f);
    public static Color red => new(1, 0, 0); public static Color green => new(0, 1, 0); public static Color blue => new(0, 0, 1);
    public static Color Lerp(Color a, Color b, float t) { t = Mathf.Clamp01(t); return new(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t); }
    public override string ToString() => Invariant($"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})");
}

public static class Random
{
    static System.Random rng = new();
    /// <summary>
    /// A seed starts System.Random's sequence, not the one Unity's generator gives for that seed.
    /// </summary>
    public static void InitState(int seed) => rng = new(seed);
    public static float value => rng.Next(0x1000001) / (float)0x1000000; // both 0 and 1 reachable
    public static float Range(float min, float max) => min + (max - min) * value;
    public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
}

public struct Matrix4x4
{
    /// <summary>
    /// Returns an all-zero matrix and ignores its arguments, unlike Unity, which builds the
    /// translation, rotation and scale matrix.
    /// </summary>
    public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) => new Matrix4x4(); // nothing draws with it
}

public struct Keyframe
{
    public float time, value, inTangent, outTangent;
    public Keyframe(float time, float value) : this(time, value, 0, 0) { }
    public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
}

public class AnimationCurve
{
    Keyframe[] k;
    public AnimationCurve(params Keyframe[] keys) { k = (Keyframe[])keys.Clone(); Array.Sort(k, (p, q) => p.time.CompareTo(q.time)); }
    public float Evaluate(float time)
    {
        int n = k.Length, i = 1;
        if (n == 0) return 0;
        if (time <= k[0].time) return k[0].value;
        if (time >= k[n - 1].time) return k[n - 1].value;
        while (k[i].time < time) i++;
        Keyframe a = k[i - 1], b = k[i];
        float d = b.time - a.time, m0 = a.outTangent * d, m1 = b.inTangent * d, s = (time - a.time) / d, s2 = s * s, s3 = s2 * s;
        if (float.IsInfinity(m0) || float.IsInfinity(m1)) return a.value; // stepped key, as in Unity
        return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * m0 + (3 * s2 - 2 * s3) * b.value + (s3 - s2) * m1;
    }
    public static AnimationCurve Linear(float t0, float v0, float t1, float v1)
    {
        if (t0 == t1) return new(new Keyframe(t0, v0));
        float m = (v1 - v0) / (t1 - t0);
        return new(new Keyframe(t0, v0, 0, m), new Keyframe(t1, v1, m, 0));
    }
    public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) => t0 == t1 ? new(new Keyframe(t0, v0)) : new(new Keyframe(t0, v0), new Keyframe(t1, v1));
}
