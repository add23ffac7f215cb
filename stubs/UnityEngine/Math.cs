// Stand-in for the Unity engine's math value types (vectors, quaternion, colours, Mathf, Random, ...), written from the game's calls.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Vectors, quaternions, colours, rectangles, padding, layer masks, curves and the Mathf and
    /// Random helpers are built on the engine's formulas. Every ToString formats its floats through
    /// the helper below with the invariant culture, so printed values keep a '.' decimal point
    /// whatever the machine's locale. The == operators on vectors and colours compare within a
    /// squared distance of 1e-10, while Equals compares each component exactly, which keeps Equals
    /// in step with GetHashCode. Quaternion rotations use the engine's Z-X-Y order, and eulerAngles
    /// reads them back in that order.
    /// </summary>
    internal static class MathFormat
    {
        internal static string F(float v, string format)
        {
            return v.ToString(format, CultureInfo.InvariantCulture);
        }
    }

    // ------------------------------------------------------------------ Vector2

    public struct Vector2 : IEquatable<Vector2>
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 one { get { return new Vector2(1f, 1f); } }
        public static Vector2 up { get { return new Vector2(0f, 1f); } }
        public static Vector2 down { get { return new Vector2(0f, -1f); } }
        public static Vector2 left { get { return new Vector2(-1f, 0f); } }
        public static Vector2 right { get { return new Vector2(1f, 0f); } }

        public float sqrMagnitude { get { return x * x + y * y; } }
        public float magnitude { get { return (float)Math.Sqrt((double)x * x + (double)y * y); } }

        public Vector2 normalized
        {
            get
            {
                Vector2 v = this;
                v.Normalize();
                return v;
            }
        }

        public void Normalize()
        {
            float m = magnitude;
            if (m > 1e-5f)
            {
                x /= m;
                y /= m;
            }
            else
            {
                x = 0f;
                y = 0f;
            }
        }

        public static float Dot(Vector2 a, Vector2 b)
        {
            return a.x * b.x + a.y * b.y;
        }

        public static float Distance(Vector2 a, Vector2 b)
        {
            return (a - b).magnitude;
        }

        /// <summary>Unsigned angle in degrees (0..180) between the two vectors.</summary>
        public static float Angle(Vector2 from, Vector2 to)
        {
            double denom = Math.Sqrt((double)from.sqrMagnitude * to.sqrMagnitude);
            if (denom < 1e-15)
                return 0f;
            double cos = Dot(from, to) / denom;
            if (cos > 1.0) cos = 1.0;
            if (cos < -1.0) cos = -1.0;
            return (float)(Math.Acos(cos) * (180.0 / Math.PI));
        }

        public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
        {
            Vector2 d = target - current;
            float dist = d.magnitude;
            return dist <= maxDistanceDelta || dist == 0f ? target : current + d / dist * maxDistanceDelta;
        }

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }

        /// <summary>Approximate equality: true when the difference is shorter than 1e-5.</summary>
        public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 1e-10f; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }

        public bool Equals(Vector2 other) { return x.Equals(other.x) && y.Equals(other.y); }
        public override bool Equals(object other) { return other is Vector2 && Equals((Vector2)other); }
        public override int GetHashCode() { return HashCode.Combine(x, y); }

        public override string ToString()
        {
            return "(" + MathFormat.F(x, "F1") + ", " + MathFormat.F(y, "F1") + ")";
        }
    }

    // ------------------------------------------------------------------ Vector3

    public struct Vector3 : IEquatable<Vector3>
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3(float x, float y)
        {
            this.x = x;
            this.y = y;
            this.z = 0f;
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
        public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
        public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }

        public float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public float magnitude { get { return (float)Math.Sqrt((double)x * x + (double)y * y + (double)z * z); } }

        public Vector3 normalized
        {
            get
            {
                Vector3 v = this;
                v.Normalize();
                return v;
            }
        }

        public void Normalize()
        {
            float m = magnitude;
            if (m > 1e-5f)
            {
                x /= m;
                y /= m;
                z /= m;
            }
            else
            {
                x = 0f;
                y = 0f;
                z = 0f;
            }
        }

        public static float Dot(Vector3 a, Vector3 b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            return (a - b).magnitude;
        }

        /// <summary>Component-wise product (used for scale composition).</summary>
        public static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        /// <summary>Unsigned angle in degrees (0..180) between the two vectors.</summary>
        public static float Angle(Vector3 from, Vector3 to)
        {
            double denom = Math.Sqrt((double)from.sqrMagnitude * to.sqrMagnitude);
            if (denom < 1e-15)
                return 0f;
            double cos = Dot(from, to) / denom;
            if (cos > 1.0) cos = 1.0;
            if (cos < -1.0) cos = -1.0;
            return (float)(Math.Acos(cos) * (180.0 / Math.PI));
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        /// <summary>Approximate equality: true when the difference is shorter than 1e-5.</summary>
        public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-10f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public bool Equals(Vector3 other) { return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z); }
        public override bool Equals(object other) { return other is Vector3 && Equals((Vector3)other); }
        public override int GetHashCode() { return HashCode.Combine(x, y, z); }

        public override string ToString()
        {
            return "(" + MathFormat.F(x, "F1") + ", " + MathFormat.F(y, "F1") + ", " + MathFormat.F(z, "F1") + ")";
        }
    }

    // ------------------------------------------------------------------ Vector4

    public struct Vector4 : IEquatable<Vector4>
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static bool operator ==(Vector4 a, Vector4 b)
        {
            float dx = a.x - b.x, dy = a.y - b.y, dz = a.z - b.z, dw = a.w - b.w;
            return dx * dx + dy * dy + dz * dz + dw * dw < 1e-10f;
        }

        public static bool operator !=(Vector4 a, Vector4 b) { return !(a == b); }

        public bool Equals(Vector4 other) { return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w); }
        public override bool Equals(object other) { return other is Vector4 && Equals((Vector4)other); }
        public override int GetHashCode() { return HashCode.Combine(x, y, z, w); }

        public override string ToString()
        {
            return "(" + MathFormat.F(x, "F1") + ", " + MathFormat.F(y, "F1") + ", " + MathFormat.F(z, "F1") + ", " + MathFormat.F(w, "F1") + ")";
        }
    }

    // ------------------------------------------------------------------ Quaternion

    public struct Quaternion : IEquatable<Quaternion>
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        /// <summary>
        /// Rotation of z degrees about Z, then x degrees about X, then y degrees about Y
        /// (the engine's Z-X-Y order): q = qY * qX * qZ.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            double hx = x * (Math.PI / 180.0) * 0.5;
            double hy = y * (Math.PI / 180.0) * 0.5;
            double hz = z * (Math.PI / 180.0) * 0.5;
            double sx = Math.Sin(hx), cx = Math.Cos(hx);
            double sy = Math.Sin(hy), cy = Math.Cos(hy);
            double sz = Math.Sin(hz), cz = Math.Cos(hz);

            // qY * qX * qZ expanded
            double qw = cy * cx * cz + sy * sx * sz;
            double qx = cy * sx * cz + sy * cx * sz;
            double qy = sy * cx * cz - cy * sx * sz;
            double qz = cy * cx * sz - sy * sx * cz;
            return new Quaternion((float)qx, (float)qy, (float)qz, (float)qw);
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        /// <summary>Rotation of angle degrees about axis.</summary>
        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            double len = Math.Sqrt((double)axis.x * axis.x + (double)axis.y * axis.y + (double)axis.z * axis.z);
            if (len < 1e-12)
                return identity;
            double half = angle * (Math.PI / 180.0) * 0.5;
            double s = Math.Sin(half) / len;
            return new Quaternion((float)(axis.x * s), (float)(axis.y * s), (float)(axis.z * s), (float)Math.Cos(half));
        }

        /// <summary>Euler angles in degrees, each in [0, 360), in the same Z-X-Y convention as Euler.</summary>
        public Vector3 eulerAngles
        {
            get
            {
                double n = (double)x * x + (double)y * y + (double)z * z + (double)w * w;
                double qx = x, qy = y, qz = z, qw = w;
                if (n > 0.0 && Math.Abs(n - 1.0) > 1e-9)
                {
                    double inv = 1.0 / Math.Sqrt(n);
                    qx *= inv; qy *= inv; qz *= inv; qw *= inv;
                }

                // rotation matrix elements needed
                double m00 = 1.0 - 2.0 * (qy * qy + qz * qz);
                double m02 = 2.0 * (qx * qz + qw * qy);
                double m10 = 2.0 * (qx * qy + qw * qz);
                double m11 = 1.0 - 2.0 * (qx * qx + qz * qz);
                double m12 = 2.0 * (qy * qz - qw * qx);
                double m20 = 2.0 * (qx * qz - qw * qy);
                double m22 = 1.0 - 2.0 * (qx * qx + qy * qy);

                double sinX = -m12;
                if (sinX > 1.0) sinX = 1.0;
                if (sinX < -1.0) sinX = -1.0;
                double ex = Math.Asin(sinX);
                double ey, ez;
                if (Math.Abs(sinX) < 0.9999999)
                {
                    ey = Math.Atan2(m02, m22);
                    ez = Math.Atan2(m10, m11);
                }
                else
                {
                    // gimbal lock: put the whole remaining turn on Y
                    ey = Math.Atan2(-m20, m00);
                    ez = 0.0;
                }

                const double r2d = 180.0 / Math.PI;
                return new Vector3(Wrap360(ex * r2d), Wrap360(ey * r2d), Wrap360(ez * r2d));
            }
        }

        private static float Wrap360(double deg)
        {
            double r = deg % 360.0;
            if (r < 0.0) r += 360.0;
            float f = (float)r;
            if (f >= 360f || f == 0f) f = 0f; // also turns -0 into 0
            return f;
        }

        public static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n <= 0f)
                return identity;
            float inv = 1f / n;
            return new Quaternion(-q.x * inv, -q.y * inv, -q.z * inv, q.w * inv);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        /// <summary>Rotates the point by the rotation.</summary>
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            // v' = v + 2w(u x v) + 2 u x (u x v), with u = (x, y, z)
            float tx = 2f * (q.y * v.z - q.z * v.y);
            float ty = 2f * (q.z * v.x - q.x * v.z);
            float tz = 2f * (q.x * v.y - q.y * v.x);
            return new Vector3(
                v.x + q.w * tx + (q.y * tz - q.z * ty),
                v.y + q.w * ty + (q.z * tx - q.x * tz),
                v.z + q.w * tz + (q.x * ty - q.y * tx));
        }

        public bool Equals(Quaternion other) { return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w); }
        public override bool Equals(object other) { return other is Quaternion && Equals((Quaternion)other); }
        public override int GetHashCode() { return HashCode.Combine(x, y, z, w); }

        public override string ToString()
        {
            return "(" + MathFormat.F(x, "F1") + ", " + MathFormat.F(y, "F1") + ", " + MathFormat.F(z, "F1") + ", " + MathFormat.F(w, "F1") + ")";
        }
    }

    // ------------------------------------------------------------------ Color / Color32

    public struct Color : IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        /// <summary>Approximate equality (component differences within about 1e-5).</summary>
        public static bool operator ==(Color lhs, Color rhs)
        {
            float dr = lhs.r - rhs.r, dg = lhs.g - rhs.g, db = lhs.b - rhs.b, da = lhs.a - rhs.a;
            return dr * dr + dg * dg + db * db + da * da < 1e-10f;
        }

        public static bool operator !=(Color lhs, Color rhs) { return !(lhs == rhs); }

        public bool Equals(Color other) { return r.Equals(other.r) && g.Equals(other.g) && b.Equals(other.b) && a.Equals(other.a); }
        public override bool Equals(object other) { return other is Color && Equals((Color)other); }
        public override int GetHashCode() { return HashCode.Combine(r, g, b, a); }

        public override string ToString()
        {
            return "RGBA(" + MathFormat.F(r, "F3") + ", " + MathFormat.F(g, "F3") + ", " + MathFormat.F(b, "F3") + ", " + MathFormat.F(a, "F3") + ")";
        }
    }

    public struct Color32 : IEquatable<Color32>
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }

        public bool Equals(Color32 other) { return r == other.r && g == other.g && b == other.b && a == other.a; }
        public override bool Equals(object other) { return other is Color32 && Equals((Color32)other); }
        public override int GetHashCode() { return HashCode.Combine(r, g, b, a); }

        public override string ToString()
        {
            return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")";
        }
    }

    // ------------------------------------------------------------------ Mathf

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = (float)(Math.PI / 180.0);
        public const float Rad2Deg = (float)(180.0 / Math.PI);
        /// <summary>Smallest positive float.</summary>
        public static readonly float Epsilon = float.Epsilon;

        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int value) { return Math.Abs(value); }

        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }

        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Acos(float f) { return (float)Math.Acos(f); }

        /// <summary>1 when f is zero or positive, -1 otherwise.</summary>
        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }

        /// <summary>Rounds to nearest; halves go to the even number.</summary>
        public static float Round(float f) { return (float)Math.Round(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }

        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }

        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }

        public static float Clamp01(float value)
        {
            if (value < 0f) return 0f;
            if (value > 1f) return 1f;
            return value;
        }

        /// <summary>a + (b - a) * t with t clamped to 0..1.</summary>
        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }

        /// <summary>True when the two values differ by at most a tiny relative amount.</summary>
        public static bool Approximately(float a, float b)
        {
            float tolerance = Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);
            return Math.Abs(b - a) < tolerance;
        }
    }

    // ------------------------------------------------------------------ Rect / RectOffset

    public struct Rect : IEquatable<Rect>
    {
        private float m_x;
        private float m_y;
        private float m_width;
        private float m_height;

        public Rect(float x, float y, float width, float height)
        {
            m_x = x;
            m_y = y;
            m_width = width;
            m_height = height;
        }

        public float x { get { return m_x; } set { m_x = value; } }
        public float y { get { return m_y; } set { m_y = value; } }
        public float width { get { return m_width; } set { m_width = value; } }

        public Vector2 size { get { return new Vector2(m_width, m_height); } set { m_width = value.x; m_height = value.y; } }
        public float height { get { return m_height; } set { m_height = value; } }

        /// <summary>True when the two rectangles share some area (edges touching does not count).</summary>
        public bool Overlaps(Rect other)
        {
            // Each rectangle's edges are ordered first, so a negative width or height counts as
            // extending left or down. Unity's one-argument Overlaps does not do this; it behaves
            // this way only as Overlaps(other, true). Example: (0, 0, -2, 2) against (-1, 0, 1, 1)
            // overlaps here, but Unity's Overlaps(other) gives false, because other.xMax 0 is not
            // above xMin 0.
            float aMinX = Math.Min(m_x, m_x + m_width), aMaxX = Math.Max(m_x, m_x + m_width);
            float aMinY = Math.Min(m_y, m_y + m_height), aMaxY = Math.Max(m_y, m_y + m_height);
            float bMinX = Math.Min(other.m_x, other.m_x + other.m_width), bMaxX = Math.Max(other.m_x, other.m_x + other.m_width);
            float bMinY = Math.Min(other.m_y, other.m_y + other.m_height), bMaxY = Math.Max(other.m_y, other.m_y + other.m_height);
            return bMaxX > aMinX && bMinX < aMaxX && bMaxY > aMinY && bMinY < aMaxY;
        }

        public bool Equals(Rect other) { return m_x.Equals(other.m_x) && m_y.Equals(other.m_y) && m_width.Equals(other.m_width) && m_height.Equals(other.m_height); }
        public override bool Equals(object other) { return other is Rect && Equals((Rect)other); }
        public override int GetHashCode() { return HashCode.Combine(m_x, m_y, m_width, m_height); }

        public override string ToString()
        {
            return "(x:" + MathFormat.F(m_x, "F2") + ", y:" + MathFormat.F(m_y, "F2") + ", width:" + MathFormat.F(m_width, "F2") + ", height:" + MathFormat.F(m_height, "F2") + ")";
        }
    }

    /// <summary>Plain padding data: left, right, top, bottom.</summary>
    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }

        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        public override string ToString()
        {
            return "RectOffset (l:" + left + " r:" + right + " t:" + top + " b:" + bottom + ")";
        }
    }

    // ------------------------------------------------------------------ Random

    public static class Random
    {
        /// <summary>
        /// Numbers come from System.Random rather than the engine's own generator. After InitState
        /// a seed's sequence repeats here, but it is not the sequence Unity gives for that seed.
        /// </summary>
        private static System.Random s_rng = new System.Random();

        /// <summary>Starts the sequence over from a seed: the same seed gives the same numbers.</summary>
        public static void InitState(int seed) { s_rng = new System.Random(seed); }

        /// <summary>Float in [0, 1], both ends inclusive.</summary>
        private static double Next01Inclusive()
        {
            // System.Random.Next() gives 0 .. int.MaxValue - 1
            return s_rng.Next() / (double)(int.MaxValue - 1);
        }

        /// <summary>Random float in [0, 1] (inclusive).</summary>
        public static float value { get { return (float)Next01Inclusive(); } }

        /// <summary>Random float between min and max, both inclusive.</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            float f = (float)(minInclusive + (maxInclusive - (double)minInclusive) * Next01Inclusive());
            return f;
        }

        /// <summary>Random int from min (inclusive) to max (exclusive); min when they are equal.
        /// When max is below min, the result lies in (max, min].</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
                return minInclusive;
            if (minInclusive < maxExclusive)
                return (int)(minInclusive + (long)(s_rng.NextDouble() * ((long)maxExclusive - minInclusive)));
            return (int)(minInclusive - (long)(s_rng.NextDouble() * ((long)minInclusive - maxExclusive)));
        }
    }

    // ------------------------------------------------------------------ LayerMask

    public struct LayerMask
    {
        private static readonly string[] s_layerNames = CreateDefaultNames();

        /// <summary>
        /// Only the engine's built-in layers 0, 1, 2, 4 and 5 have names here, and all others stay
        /// unnamed until SetLayerName names them. Unity takes user layer names from the project's
        /// Tags and Layers settings, so in this stub NameToLayer gives -1 for such a name until the
        /// host sets it.
        /// </summary>
        private static string[] CreateDefaultNames()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }

        private int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask = default(LayerMask);
            mask.m_Mask = intVal;
            return mask;
        }

        /// <summary>Host hook: gives layer (0..31) a name so NameToLayer/GetMask can find it.</summary>
        public static void SetLayerName(int layer, string name)
        {
            if (layer < 0 || layer >= 32)
                throw new ArgumentOutOfRangeException(nameof(layer), "Layer index must be 0..31.");
            lock (s_layerNames)
            {
                s_layerNames[layer] = string.IsNullOrEmpty(name) ? null : name;
            }
        }

        /// <summary>Layer index for the name, or -1 when no layer has that name.</summary>
        public static int NameToLayer(string layerName)
        {
            if (layerName == null)
                return -1;
            lock (s_layerNames)
            {
                for (int i = 0; i < s_layerNames.Length; i++)
                {
                    if (s_layerNames[i] == layerName)
                        return i;
                }
            }
            return -1;
        }

        /// <summary>Name of the layer, or "" when unnamed or out of range.</summary>
        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= 32)
                return "";
            lock (s_layerNames)
            {
                return s_layerNames[layer] ?? "";
            }
        }

        /// <summary>Bit mask of the named layers; unknown names are skipped.</summary>
        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null)
                throw new ArgumentNullException(nameof(layerNames));
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                    mask |= 1 << layer;
            }
            return mask;
        }

        public override string ToString()
        {
            return m_Mask.ToString(CultureInfo.InvariantCulture);
        }
    }

    // ------------------------------------------------------------------ AnimationCurve

    /// <summary>One key of an AnimationCurve (time and value; tangents are not modelled).</summary>
    public struct Keyframe
    {
        public float time;
        public float value;

        /// <summary>
        /// Unity's two-argument Keyframe sets both tangents to zero, so a curve of such keys eases
        /// flat into and out of each key there. This stub's Evaluate runs straight between them
        /// instead.
        /// </summary>
        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    /// <summary>Curve through keys, evaluated by straight-line interpolation; held flat outside the keys.</summary>
    public class AnimationCurve
    {
        private Keyframe[] m_keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        /// <summary>Copy of the keys, sorted by time.</summary>
        public Keyframe[] keys
        {
            get { return (Keyframe[])m_keys.Clone(); }
            set
            {
                Keyframe[] k = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(k, (p, q) => p.time.CompareTo(q.time));
                m_keys = k;
            }
        }

        public int length { get { return m_keys.Length; } }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        /// <summary>
        /// Values are interpolated in straight lines between neighbouring keys, where Unity draws a
        /// cubic Hermite segment from each key's tangents. Results match Unity only where those
        /// tangents follow the straight line, as with curves from Linear. Example: keys (0, 0) and
        /// (2, 10) at time 0.5 give span 2, t = 0.25 and value 2.5.
        /// </summary>
        public float Evaluate(float time)
        {
            Keyframe[] k = m_keys;
            if (k.Length == 0)
                return 0f;
            if (time <= k[0].time)
                return k[0].value;
            int last = k.Length - 1;
            if (time >= k[last].time)
                return k[last].value;
            for (int i = 0; i < last; i++)
            {
                Keyframe a = k[i];
                Keyframe b = k[i + 1];
                if (time <= b.time)
                {
                    float span = b.time - a.time;
                    if (span <= 0f)
                        return b.value;
                    float t = (time - a.time) / span;
                    return a.value + (b.value - a.value) * t;
                }
            }
            return k[last].value;
        }
    }
}
