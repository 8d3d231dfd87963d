// Stand-in for the Unity engine: vectors, quaternions with Unity's Z-X-Y euler order, Mathf, Color and Random.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float inX, float inY)
        {
            x = inX;
            y = inY;
        }

        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }

        public static Vector2 operator -(Vector2 inA, Vector2 inB) { return new Vector2(inA.x - inB.x, inA.y - inB.y); }
        public static Vector2 operator +(Vector2 inA, Vector2 inB) { return new Vector2(inA.x + inB.x, inA.y + inB.y); }
        public static implicit operator Vector3(Vector2 inV) { return new Vector3(inV.x, inV.y, 0); }
        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }

    public struct Vector3 : IEquatable<Vector3>
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float inX, float inY, float inZ)
        {
            x = inX;
            y = inY;
            z = inZ;
        }

        public Vector3(float inX, float inY) : this(inX, inY, 0)
        {
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 right { get { return new Vector3(1, 0, 0); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

        public float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public float magnitude { get { return (float)Math.Sqrt(x * (double)x + y * (double)y + z * (double)z); } }

        public Vector3 normalized
        {
            get
            {
                float m = magnitude;
                return m > 1e-5f ? this / m : zero;
            }
        }

        public void Normalize()
        {
            this = normalized;
        }

        public static Vector3 Lerp(Vector3 inA, Vector3 inB, float inT)
        {
            inT = Mathf.Clamp01(inT);
            return new Vector3(inA.x + (inB.x - inA.x) * inT, inA.y + (inB.y - inA.y) * inT, inA.z + (inB.z - inA.z) * inT);
        }

        public static Vector3 Scale(Vector3 inA, Vector3 inB) { return new Vector3(inA.x * inB.x, inA.y * inB.y, inA.z * inB.z); }
        public static float Dot(Vector3 inA, Vector3 inB) { return inA.x * inB.x + inA.y * inB.y + inA.z * inB.z; }
        public static Vector3 Cross(Vector3 inA, Vector3 inB) { return new Vector3(inA.y * inB.z - inA.z * inB.y, inA.z * inB.x - inA.x * inB.z, inA.x * inB.y - inA.y * inB.x); }

        public static Vector3 operator +(Vector3 inA, Vector3 inB) { return new Vector3(inA.x + inB.x, inA.y + inB.y, inA.z + inB.z); }
        public static Vector3 operator -(Vector3 inA, Vector3 inB) { return new Vector3(inA.x - inB.x, inA.y - inB.y, inA.z - inB.z); }
        public static Vector3 operator -(Vector3 inA) { return new Vector3(-inA.x, -inA.y, -inA.z); }
        public static Vector3 operator *(Vector3 inA, float inD) { return new Vector3(inA.x * inD, inA.y * inD, inA.z * inD); }
        public static Vector3 operator *(float inD, Vector3 inA) { return inA * inD; }
        public static Vector3 operator /(Vector3 inA, float inD) { return new Vector3(inA.x / inD, inA.y / inD, inA.z / inD); }

        /// <summary>
        /// Approximate, as Unity's: closer than 1e-5.
        /// </summary>
        public static bool operator ==(Vector3 inA, Vector3 inB) { return (inA - inB).sqrMagnitude < 1e-10f; }
        public static bool operator !=(Vector3 inA, Vector3 inB) { return !(inA == inB); }

        public bool Equals(Vector3 inOther) { return x == inOther.x && y == inOther.y && z == inOther.z; }
        public override bool Equals(object inOther) { return inOther is Vector3 v && Equals(v); }

        /// <summary>
        /// -0 hashes as 0, so equal keys hash alike.
        /// </summary>
        public override int GetHashCode() { return HashCode.Combine(x + 0f, y + 0f, z + 0f); }

        public override string ToString() { return "(" + x.ToString("0.00") + ", " + y.ToString("0.00") + ", " + z.ToString("0.00") + ")"; }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float inX, float inY, float inZ, float inW)
        {
            x = inX;
            y = inY;
            z = inZ;
            w = inW;
        }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        public static Quaternion AngleAxis(float inAngle, Vector3 inAxis)
        {
            Vector3 axis = inAxis.normalized;
            double half = inAngle * Math.PI / 360.0;
            double s = Math.Sin(half);
            return new Quaternion((float)(axis.x * s), (float)(axis.y * s), (float)(axis.z * s), (float)Math.Cos(half));
        }

        /// <summary>
        /// Unity's order: turned about Z, then X, then Y.
        /// </summary>
        public static Quaternion Euler(float inX, float inY, float inZ)
        {
            return AngleAxis(inY, Vector3.up) * AngleAxis(inX, Vector3.right) * AngleAxis(inZ, Vector3.forward);
        }

        public static Quaternion Euler(Vector3 inEuler)
        {
            return Euler(inEuler.x, inEuler.y, inEuler.z);
        }

        /// <summary>
        /// Each angle in [0, 360); a hair below 0 comes back as 0.
        /// </summary>
        public Vector3 eulerAngles
        {
            get
            {
                double n = Math.Sqrt(x * (double)x + y * (double)y + z * (double)z + w * (double)w);
                double qx = x / n, qy = y / n, qz = z / n, qw = w / n;
                double m12 = 2 * (qy * qz - qw * qx);
                double m02 = 2 * (qx * qz + qw * qy);
                double m22 = 1 - 2 * (qx * qx + qy * qy);
                double m10 = 2 * (qx * qy + qw * qz);
                double m11 = 1 - 2 * (qx * qx + qz * qz);
                double ex = Math.Asin(Math.Max(-1, Math.Min(1, -m12)));
                double ey, ez;
                if (Math.Abs(m12) < 0.999999)
                {
                    ey = Math.Atan2(m02, m22);
                    ez = Math.Atan2(m10, m11);
                }
                else
                {
                    double m00 = 1 - 2 * (qy * qy + qz * qz);
                    double m20 = 2 * (qx * qz - qw * qy);
                    ey = Math.Atan2(-m20, m00);
                    ez = 0;
                }
                return new Vector3(Wrap(ex), Wrap(ey), Wrap(ez));
            }
        }

        private static float Wrap(double inRadians)
        {
            double degrees = inRadians * 180.0 / Math.PI;
            if (degrees < 0)
            {
                degrees += 360.0;
            }
            float result = (float)degrees;
            return result >= 360f - 1e-3f ? 0f : result;
        }

        public static Quaternion Inverse(Quaternion inQ)
        {
            float n = inQ.x * inQ.x + inQ.y * inQ.y + inQ.z * inQ.z + inQ.w * inQ.w;
            return new Quaternion(-inQ.x / n, -inQ.y / n, -inQ.z / n, inQ.w / n);
        }

        public static Quaternion Slerp(Quaternion inA, Quaternion inB, float inT)
        {
            double t = Mathf.Clamp01(inT);
            double dot = inA.x * (double)inB.x + inA.y * (double)inB.y + inA.z * (double)inB.z + inA.w * (double)inB.w;
            double sign = 1;
            if (dot < 0)
            {
                dot = -dot;
                sign = -1;
            }
            double wa, wb;
            if (dot > 0.9995)
            {
                wa = 1 - t;
                wb = t;
            }
            else
            {
                double theta = Math.Acos(dot);
                double sin = Math.Sin(theta);
                wa = Math.Sin((1 - t) * theta) / sin;
                wb = Math.Sin(t * theta) / sin;
            }
            wb *= sign;
            Quaternion q = new Quaternion((float)(wa * inA.x + wb * inB.x), (float)(wa * inA.y + wb * inB.y), (float)(wa * inA.z + wb * inB.z), (float)(wa * inA.w + wb * inB.w));
            float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }

        public static Quaternion FromToRotation(Vector3 inFrom, Vector3 inTo)
        {
            Vector3 a = inFrom.normalized;
            Vector3 b = inTo.normalized;
            float dot = Vector3.Dot(a, b);
            if (dot < -0.999999f)
            {
                Vector3 axis = Vector3.Cross(Vector3.right, a);
                if (axis.sqrMagnitude < 1e-6f)
                {
                    axis = Vector3.Cross(Vector3.up, a);
                }
                return AngleAxis(180, axis);
            }
            Vector3 c = Vector3.Cross(a, b);
            Quaternion q = new Quaternion(c.x, c.y, c.z, 1 + dot);
            float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }

        public static Quaternion LookRotation(Vector3 inForward, Vector3 inUp)
        {
            Vector3 f = inForward.normalized;
            Vector3 r = Vector3.Cross(inUp, f).normalized;
            if (r.sqrMagnitude < 1e-6f)
            {
                return FromToRotation(Vector3.forward, f);
            }
            Vector3 u = Vector3.Cross(f, r);
            double m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z;
            double trace = m00 + m11 + m22;
            double qw, qx, qy, qz;
            if (trace > 0)
            {
                double s = Math.Sqrt(trace + 1) * 2;
                qw = 0.25 * s; qx = (m21 - m12) / s; qy = (m02 - m20) / s; qz = (m10 - m01) / s;
            }
            else if (m00 > m11 && m00 > m22)
            {
                double s = Math.Sqrt(1 + m00 - m11 - m22) * 2;
                qw = (m21 - m12) / s; qx = 0.25 * s; qy = (m01 + m10) / s; qz = (m02 + m20) / s;
            }
            else if (m11 > m22)
            {
                double s = Math.Sqrt(1 + m11 - m00 - m22) * 2;
                qw = (m02 - m20) / s; qx = (m01 + m10) / s; qy = 0.25 * s; qz = (m12 + m21) / s;
            }
            else
            {
                double s = Math.Sqrt(1 + m22 - m00 - m11) * 2;
                qw = (m10 - m01) / s; qx = (m02 + m20) / s; qy = (m12 + m21) / s; qz = 0.25 * s;
            }
            return new Quaternion((float)qx, (float)qy, (float)qz, (float)qw);
        }

        public static Quaternion LookRotation(Vector3 inForward)
        {
            return LookRotation(inForward, Vector3.up);
        }

        public static Quaternion operator *(Quaternion inA, Quaternion inB)
        {
            return new Quaternion(
                inA.w * inB.x + inA.x * inB.w + inA.y * inB.z - inA.z * inB.y,
                inA.w * inB.y + inA.y * inB.w + inA.z * inB.x - inA.x * inB.z,
                inA.w * inB.z + inA.z * inB.w + inA.x * inB.y - inA.y * inB.x,
                inA.w * inB.w - inA.x * inB.x - inA.y * inB.y - inA.z * inB.z);
        }

        public static Vector3 operator *(Quaternion inQ, Vector3 inV)
        {
            Vector3 u = new Vector3(inQ.x, inQ.y, inQ.z);
            Vector3 t = 2f * Vector3.Cross(u, inV);
            return inV + inQ.w * t + Vector3.Cross(u, t);
        }

        public override string ToString() { return "(" + x + ", " + y + ", " + z + ", " + w + ")"; }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;

        public static float Lerp(float inA, float inB, float inT) { return inA + (inB - inA) * Clamp01(inT); }
        public static float Clamp01(float inV) { return inV < 0 ? 0 : inV > 1 ? 1 : inV; }
        public static float Repeat(float inT, float inLength) { return Math.Clamp(inT - (float)Math.Floor(inT / inLength) * inLength, 0, inLength); }
        public static float PingPong(float inT, float inLength)
        {
            inT = Repeat(inT, inLength * 2);
            return inLength - Math.Abs(inT - inLength);
        }
        public static float Round(float inF) { return (float)Math.Round(inF, MidpointRounding.ToEven); }
        public static int RoundToInt(float inF) { return (int)Math.Round(inF, MidpointRounding.ToEven); }
        public static float Abs(float inF) { return Math.Abs(inF); }
        public static float Sin(float inF) { return (float)Math.Sin(inF); }
        public static float Cos(float inF) { return (float)Math.Cos(inF); }
        public static float Sign(float inF) { return inF >= 0 ? 1f : -1f; }
        public static float Min(float inA, float inB) { return Math.Min(inA, inB); }
        public static float Max(float inA, float inB) { return Math.Max(inA, inB); }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float inR, float inG, float inB, float inA)
        {
            r = inR;
            g = inG;
            b = inB;
            a = inA;
        }

        public Color(float inR, float inG, float inB) : this(inR, inG, inB, 1)
        {
        }

        public static Color black { get { return new Color(0, 0, 0, 1); } }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color red { get { return new Color(1, 0, 0, 1); } }
        public static Color cyan { get { return new Color(0, 1, 1, 1); } }

        public static Color Lerp(Color inA, Color inB, float inT)
        {
            inT = Mathf.Clamp01(inT);
            return new Color(inA.r + (inB.r - inA.r) * inT, inA.g + (inB.g - inA.g) * inT, inA.b + (inB.b - inA.b) * inT, inA.a + (inB.a - inA.a) * inT);
        }

        public override string ToString() { return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
    }

    public static class Random
    {
        internal static System.Random Source = new System.Random(1);

        public static float Range(float inMin, float inMax) { return inMin + (float)Source.NextDouble() * (inMax - inMin); }

        /// <summary>
        /// The upper bound is excluded, as in Unity.
        /// </summary>
        public static int Range(int inMin, int inMax) { return inMax <= inMin ? inMin : Source.Next(inMin, inMax); }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 inOrigin, Vector3 inDirection)
        {
            origin = inOrigin;
            direction = inDirection.normalized;
        }

        public Vector3 GetPoint(float inDistance) { return origin + direction * inDistance; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
        public Vector3 point { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask inMask) { return inMask.value; }
        public static implicit operator LayerMask(int inValue) { return new LayerMask { value = inValue }; }
    }
}
