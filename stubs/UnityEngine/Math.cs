// Stand-in for UnityEngine's math types (vectors, quaternions, Mathf, Color, ColorUtility, Random, Rect), written for the headless build.
using System;
using System.Globalization;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y) { this.x = x; this.y = y; }

    public static Vector2 zero => new(0, 0);
    public static Vector2 one => new(1, 1);
    public static Vector2 up => new(0, 1);
    public static Vector2 left => new(-1, 0);
    public static Vector2 right => new(1, 0);

    public float sqrMagnitude => x * x + y * y;
    public float magnitude => (float)Math.Sqrt(x * x + y * y);
    public Vector2 normalized { get { float m = magnitude; return m > 1E-05f ? this / m : zero; } }

    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
    public static Vector2 operator -(Vector2 a) => new(-a.x, -a.y);
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    public static Vector2 operator *(float d, Vector2 a) => new(a.x * d, a.y * d);
    public static Vector2 operator /(Vector2 a, float d) => new(a.x / d, a.y / d);
    public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
    public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);

    public override bool Equals(object other) => other is Vector2 v && x == v.x && y == v.y;
    public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2);
    public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2})");

    public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
    public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;

    public static float Angle(Vector2 from, Vector2 to) => Vector3.Angle(from, to);

    public static Vector2 SmoothDamp(Vector2 current, Vector2 target, ref Vector2 currentVelocity, float smoothTime, float maxSpeed = Mathf.Infinity)
        => SmoothDamp(current, target, ref currentVelocity, smoothTime, maxSpeed, Time.deltaTime);

    // Unity's critically damped spring, per component, with the change clamped by length.
    public static Vector2 SmoothDamp(Vector2 current, Vector2 target, ref Vector2 currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
    {
        smoothTime = Mathf.Max(0.0001f, smoothTime);
        float omega = 2 / smoothTime, x = omega * deltaTime, exp = 1 / (1 + x + 0.48f * x * x + 0.235f * x * x * x);
        Vector2 change = current - target, originalTo = target;
        float maxChange = maxSpeed * smoothTime, sqrDist = change.sqrMagnitude;
        if (sqrDist > maxChange * maxChange) change = change / (float)Math.Sqrt(sqrDist) * maxChange;
        target = current - change;
        Vector2 temp = (currentVelocity + omega * change) * deltaTime;
        currentVelocity = (currentVelocity - omega * temp) * exp;
        Vector2 output = target + (change + temp) * exp;
        if (Dot(originalTo - current, output - originalTo) > 0)
        {
            output = originalTo;
            currentVelocity = (output - originalTo) / deltaTime;
        }
        return output;
    }
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; }

    public static Vector3 zero => new(0, 0, 0);
    public static Vector3 one => new(1, 1, 1);
    public static Vector3 up => new(0, 1, 0);
    public static Vector3 down => new(0, -1, 0);
    public static Vector3 left => new(-1, 0, 0);
    public static Vector3 right => new(1, 0, 0);
    public static Vector3 forward => new(0, 0, 1);
    public static Vector3 back => new(0, 0, -1);

    public float sqrMagnitude => x * x + y * y + z * z;
    public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
    public Vector3 normalized => Normalize(this);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

    public override bool Equals(object other) => other is Vector3 v && x == v.x && y == v.y && z == v.z;
    public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
    public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");

    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
    public static Vector3 Normalize(Vector3 value) { float m = value.magnitude; return m > 1E-05f ? value / m : zero; }

    public static float Angle(Vector3 from, Vector3 to)
    {
        float denominator = (float)Math.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
        return denominator < 1E-15f ? 0 : (float)Math.Acos(Mathf.Clamp(Dot(from, to) / denominator, -1, 1)) * Mathf.Rad2Deg;
    }
}

public struct Vector3Int
{
    public int x, y, z;

    public Vector3Int(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }

    public static Vector3Int up => new(0, 1, 0);
    public static Vector3Int down => new(0, -1, 0);
    public static Vector3Int left => new(-1, 0, 0);
    public static Vector3Int right => new(1, 0, 0);

    public static Vector3Int operator +(Vector3Int a, Vector3Int b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static bool operator ==(Vector3Int a, Vector3Int b) => a.x == b.x && a.y == b.y && a.z == b.z;
    public static bool operator !=(Vector3Int a, Vector3Int b) => !(a == b);

    public override bool Equals(object other) => other is Vector3Int v && this == v;
    public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 4) ^ (y.GetHashCode() >> 28) ^ (z.GetHashCode() >> 4) ^ (z.GetHashCode() << 28);
    public override string ToString() => FormattableString.Invariant($"({x}, {y}, {z})");
}

public struct Quaternion
{
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion identity => new(0, 0, 0, 1);

    public static Quaternion operator *(Quaternion l, Quaternion r) => new(
        l.w * r.x + l.x * r.w + l.y * r.z - l.z * r.y,
        l.w * r.y + l.y * r.w + l.z * r.x - l.x * r.z,
        l.w * r.z + l.z * r.w + l.x * r.y - l.y * r.x,
        l.w * r.w - l.x * r.x - l.y * r.y - l.z * r.z);

    public static Vector3 operator *(Quaternion q, Vector3 p)
    {
        float x2 = q.x * 2, y2 = q.y * 2, z2 = q.z * 2;
        float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2, xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
        float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
        return new(
            (1 - (yy + zz)) * p.x + (xy - wz) * p.y + (xz + wy) * p.z,
            (xy + wz) * p.x + (1 - (xx + zz)) * p.y + (yz - wx) * p.z,
            (xz - wy) * p.x + (yz + wx) * p.y + (1 - (xx + yy)) * p.z);
    }

    public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 0.999999f;
    public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);

    public override bool Equals(object other) => other is Quaternion q && x == q.x && y == q.y && z == q.z && w == q.w;
    public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);

    public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
    public static Quaternion Inverse(Quaternion q) => new(-q.x, -q.y, -q.z, q.w);

    public static float Angle(Quaternion a, Quaternion b)
    {
        float dot = Mathf.Min(Mathf.Abs(Dot(a, b)), 1);
        return dot > 0.999999f ? 0 : (float)Math.Acos(dot) * 2 * Mathf.Rad2Deg;
    }

    // Unity's order: z first, then x, then y (q = qy * qx * qz); computed in double.
    public static Quaternion Euler(float x, float y, float z)
    {
        double d = Math.PI / 360, sx = Math.Sin(x * d), cx = Math.Cos(x * d), sy = Math.Sin(y * d), cy = Math.Cos(y * d), sz = Math.Sin(z * d), cz = Math.Cos(z * d);
        return new(
            (float)(cy * sx * cz + sy * cx * sz),
            (float)(sy * cx * cz - cy * sx * sz),
            (float)(cy * cx * sz - sy * sx * cz),
            (float)(cy * cx * cz + sy * sx * sz));
    }
    public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

    // Read back in double from the rotation matrix, unnormalized (atan2 ignores the common scale); degrees in [0, 360).
    public Vector3 eulerAngles
    {
        get
        {
            double qx = x, qy = y, qz = z, qw = w, xx = qx * qx, yy = qy * qy, zz = qz * qz, ww = qw * qw, r = 180 / Math.PI;
            double m10 = 2 * (qx * qy + qw * qz), m11 = ww + yy - xx - zz, cosX = Math.Sqrt(m10 * m10 + m11 * m11);
            double ex = Math.Atan2(2 * (qw * qx - qy * qz), cosX), ey, ez = 0;
            if (cosX > 1e-6 * (xx + yy + zz + ww))
            {
                ey = Math.Atan2(2 * (qx * qz + qw * qy), ww + zz - xx - yy);
                ez = Math.Atan2(m10, m11);
            }
            else ey = Math.Atan2(2 * (qw * qy - qx * qz), ww + xx - yy - zz); // gimbal lock: z folded into y
            return new(Positive(ex * r), Positive(ey * r), Positive(ez * r));
        }
    }

    static float Positive(double deg)
    {
        deg %= 360.0;
        float f = (float)(deg < 0 ? deg + 360.0 : deg);
        return f >= 360 || f == 0 ? 0 : f;
    }

    // Normalizes in double; a zero quaternion gives identity.
    static Quaternion N(double x, double y, double z, double w)
    {
        double n = Math.Sqrt(x * x + y * y + z * z + w * w);
        return n < 1e-20 ? identity : new((float)(x / n), (float)(y / n), (float)(z / n), (float)(w / n));
    }

    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        if (axis.sqrMagnitude < 1e-12f) return identity;
        double h = angle * Math.PI / 360.0, s = Math.Sin(h) / Math.Sqrt((double)axis.x * axis.x + (double)axis.y * axis.y + (double)axis.z * axis.z);
        return new((float)(axis.x * s), (float)(axis.y * s), (float)(axis.z * s), (float)Math.Cos(h));
    }

    public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
    {
        double fm = fromDirection.magnitude, tm = toDirection.magnitude;
        if (fm < 1e-10 || tm < 1e-10) return identity;
        double fx = fromDirection.x / fm, fy = fromDirection.y / fm, fz = fromDirection.z / fm;
        double tx = toDirection.x / tm, ty = toDirection.y / tm, tz = toDirection.z / tm;
        double d = fx * tx + fy * ty + fz * tz;
        if (d < -0.999999)
        {
            // Opposite: half a turn about cross(p, from), p being the coordinate axis least along 'from'.
            double ax = Math.Abs(fx), ay = Math.Abs(fy), az = Math.Abs(fz);
            int p = ax < ay ? (ax < az ? 0 : 2) : (ay < az ? 1 : 2);
            return p == 0 ? N(0, -fz, fy, 0) : p == 1 ? N(fz, 0, -fx, 0) : N(-fy, fx, 0, 0);
        }
        return N(fy * tz - fz * ty, fz * tx - fx * tz, fx * ty - fy * tx, 1 + d);
    }

    public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
    {
        float angle = Angle(from, to);
        return angle == 0 ? to : SlerpUnclamped(from, to, Mathf.Min(1, maxDegreesDelta / angle));
    }

    public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
    {
        a = N(a.x, a.y, a.z, a.w); b = N(b.x, b.y, b.z, b.w);
        double cos = Dot(a, b), sign = cos < 0 ? -1 : 1, ka = 1 - t, kb = t;
        cos = Math.Min(Math.Abs(cos), 1.0);
        if (cos < 0.99999)
        {
            double theta = Math.Acos(cos), s = Math.Sin(theta);
            ka = Math.Sin((1 - t) * theta) / s;
            kb = Math.Sin(t * theta) / s;
        }
        kb *= sign;
        return N(ka * a.x + kb * b.x, ka * a.y + kb * b.y, ka * a.z + kb * b.z, ka * a.w + kb * b.w);
    }
}

public static class Mathf
{
    public const float PI = (float)Math.PI;
    public const float Infinity = float.PositiveInfinity;
    public const float Deg2Rad = PI * 2 / 360;
    public const float Rad2Deg = 1 / Deg2Rad;

    public static float Abs(float f) => Math.Abs(f);
    public static float Min(float a, float b) => a < b ? a : b;
    public static int Min(int a, int b) => a < b ? a : b;
    public static float Max(float a, float b) => a > b ? a : b;
    public static int Max(int a, int b) => a > b ? a : b;
    public static float Pow(float f, float p) => (float)Math.Pow(f, p);
    public static float Sqrt(float f) => (float)Math.Sqrt(f);
    public static float Sin(float f) => (float)Math.Sin(f);
    public static float Cos(float f) => (float)Math.Cos(f);
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    public static float Clamp01(float value) => value < 0 ? 0 : value > 1 ? 1 : value;
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static float Repeat(float t, float length) => Clamp(t - (float)Math.Floor(t / length) * length, 0, length);
    public static int RoundToInt(float f) => (int)Math.Round(f);

    public static float DeltaAngle(float current, float target)
    {
        float delta = Repeat(target - current, 360);
        if (delta > 180) delta -= 360;
        return delta;
    }

    public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed = Infinity)
        => SmoothDamp(current, target, ref currentVelocity, smoothTime, maxSpeed, Time.deltaTime);

    // Critically damped spring (Game Programming Gems 4), as Unity does it.
    public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
    {
        smoothTime = Max(0.0001f, smoothTime);
        float omega = 2 / smoothTime, x = omega * deltaTime, exp = 1 / (1 + x + 0.48f * x * x + 0.235f * x * x * x);
        float originalTo = target, maxChange = maxSpeed * smoothTime, change = Clamp(current - target, -maxChange, maxChange);
        target = current - change;
        float temp = (currentVelocity + omega * change) * deltaTime;
        currentVelocity = (currentVelocity - omega * temp) * exp;
        float output = target + (change + temp) * exp;
        if (originalTo - current > 0 == output > originalTo)
        {
            output = originalTo;
            currentVelocity = (output - originalTo) / deltaTime;
        }
        return output;
    }

    public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed = Infinity)
        => SmoothDampAngle(current, target, ref currentVelocity, smoothTime, maxSpeed, Time.deltaTime);
    public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
    {
        target = current + DeltaAngle(current, target);
        return SmoothDamp(current, target, ref currentVelocity, smoothTime, maxSpeed, deltaTime);
    }
}

public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

    public static Color red => new(1, 0, 0, 1);
    public static Color white => new(1, 1, 1, 1);
    public static Color black => new(0, 0, 0, 1);

    public static Color operator *(Color x, float d) => new(x.r * d, x.g * d, x.b * d, x.a * d);
    public static bool operator ==(Color x, Color y)
    {
        float dr = x.r - y.r, dg = x.g - y.g, db = x.b - y.b, da = x.a - y.a;
        return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f;
    }
    public static bool operator !=(Color x, Color y) => !(x == y);

    public override bool Equals(object other) => other is Color c && r == c.r && g == c.g && b == c.b && a == c.a;
    public override int GetHashCode() => r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1);
    public override string ToString() => FormattableString.Invariant($"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})");

    public static Color HSVToRGB(float H, float S, float V)
    {
        Color c = white;
        if (S == 0) { c.r = c.g = c.b = V; return c; }
        if (V == 0) { c.r = c.g = c.b = 0; return c; }
        float h6 = H * 6;
        int sector = (int)Math.Floor(h6);
        float t = h6 - sector;
        float p = V * (1 - S), q = V * (1 - S * t), u = V * (1 - S * (1 - t));
        switch (sector)
        {
            case 0: case 6: c.r = V; c.g = u; c.b = p; break;
            case 1: c.r = q; c.g = V; c.b = p; break;
            case 2: c.r = p; c.g = V; c.b = u; break;
            case 3: c.r = p; c.g = q; c.b = V; break;
            case 4: c.r = u; c.g = p; c.b = V; break;
            case 5: case -1: c.r = V; c.g = p; c.b = q; break;
            default: c.r = c.g = c.b = 0; break;
        }
        return c;
    }

    public static void RGBToHSV(Color rgbColor, out float H, out float S, out float V)
    {
        if (rgbColor.b > rgbColor.g && rgbColor.b > rgbColor.r) HSVHelper(4, rgbColor.b, rgbColor.r, rgbColor.g, out H, out S, out V);
        else if (rgbColor.g > rgbColor.r) HSVHelper(2, rgbColor.g, rgbColor.b, rgbColor.r, out H, out S, out V);
        else HSVHelper(0, rgbColor.r, rgbColor.g, rgbColor.b, out H, out S, out V);
    }

    static void HSVHelper(float offset, float dominant, float one, float two, out float H, out float S, out float V)
    {
        V = dominant;
        if (V == 0) { S = 0; H = 0; return; }
        float diff = V - (one > two ? two : one);
        if (diff != 0) { S = diff / V; H = offset + (one - two) / diff; }
        else { S = 0; H = offset + (one - two); }
        H /= 6;
        if (H < 0) H += 1;
    }
}

public static class ColorUtility
{
    static byte To8(float c) => (byte)Math.Round(Mathf.Clamp01(c) * 255);

    public static string ToHtmlStringRGB(Color color)
        => FormattableString.Invariant($"{To8(color.r):X2}{To8(color.g):X2}{To8(color.b):X2}");

    /// <summary>
    /// This stub accepts only "#" followed by exactly six hex digits, and alpha is always 1. Unity
    /// also takes the #RGB, #RGBA and #RRGGBBAA forms and named colors such as "red".
    /// </summary>
    public static bool TryParseHtmlString(string htmlString, out Color color)
    {
        color = default;
        if (string.IsNullOrEmpty(htmlString)) return false;
        string s = htmlString.ToLowerInvariant();
        if (s[0] != '#') return false;
        string hex = s.Substring(1);
        if (hex.Length != 6) return false;
        if (!uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out uint v)) return false;
        color = new((v >> 16) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f, 1f);
        return true;
    }
}

// Xorshift128, seeded as Unity's InitState does; starts from the clock.
public static class Random
{
    static uint s0, s1, s2, s3;

    static Random() { InitState(Environment.TickCount ^ (int)DateTime.Now.Ticks); }

    public static void InitState(int seed)
    {
        unchecked { s0 = (uint)seed; s1 = s0 * 1812433253u + 1; s2 = s1 * 1812433253u + 1; s3 = s2 * 1812433253u + 1; }
    }

    static uint Next()
    {
        uint t = s0 ^ (s0 << 11);
        s0 = s1; s1 = s2; s2 = s3;
        s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
        return s3;
    }

    public static float value => (Next() & 0x7FFFFFu) / 8388607f;

    public static float Range(float minInclusive, float maxInclusive) => Mathf.Lerp(minInclusive, maxInclusive, value);

    public static int Range(int minInclusive, int maxExclusive)
    {
        unchecked
        {
            if (maxExclusive > minInclusive) return minInclusive + (int)(Next() % (uint)(maxExclusive - minInclusive));
            if (maxExclusive < minInclusive) return minInclusive - (int)(Next() % (uint)(minInclusive - maxExclusive));
            return minInclusive;
        }
    }

    // Not bit-exact with Unity (undocumented): uniform by angle and radius.
    public static Vector2 insideUnitCircle { get { float a = Range(0, Mathf.PI * 2), r = Mathf.Sqrt(value); return new(Mathf.Cos(a) * r, Mathf.Sin(a) * r); } }
}

public struct Rect
{
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

    public float x { get; set; }
    public float y { get; set; }
    public float width { get; set; }
    public float height { get; set; }
    public Vector2 position { get => new(x, y); set { x = value.x; y = value.y; } }
}
