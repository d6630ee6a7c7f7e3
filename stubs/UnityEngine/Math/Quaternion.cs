// Stand-in for Unity's math types (Unity engine not rebuilt): Quaternion with Unity's conventions (ZXY Euler order, degrees).
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Rotations in Unity's conventions, with ZXY Euler order and degrees: Euler and eulerAngles
    /// convert both ways, AngleAxis and FromToRotation build rotations (the latter through a matrix
    /// passed to FromMatrix), and Lerp, Slerp, Angle and the operators combine them. Unlike Unity's
    /// Quaternion, it has no LookRotation, RotateTowards, ToAngleAxis, SetFromToRotation,
    /// normalized or public Normalize.
    /// </summary>
    public struct Quaternion : IEquatable<Quaternion>
    {
        internal const float kEpsilon = 0.000001f;
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        // Unity: rotate around z, then x, then y (q = qy * qx * qz).
        public static Quaternion Euler(float x, float y, float z)
        {
            float hx = x * Mathf.Deg2Rad * 0.5f, hy = y * Mathf.Deg2Rad * 0.5f, hz = z * Mathf.Deg2Rad * 0.5f;
            var qx = new Quaternion((float)Math.Sin(hx), 0f, 0f, (float)Math.Cos(hx));
            var qy = new Quaternion(0f, (float)Math.Sin(hy), 0f, (float)Math.Cos(hy));
            var qz = new Quaternion(0f, 0f, (float)Math.Sin(hz), (float)Math.Cos(hz));
            return qy * qx * qz;
        }
        public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

        /// <summary>
        /// Unity's property has no XmlIgnore; here it keeps XmlSerializer from writing the angles
        /// beside x, y, z and w, and from calling this setter when reading.
        /// </summary>
        [XmlIgnore]
        public Vector3 eulerAngles
        {
            get
            {
                // Rotation matrix entries of the normalized quaternion, then ZXY extraction.
                float n = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
                float qx = x, qy = y, qz = z, qw = w;
                if (n > 0f) { qx /= n; qy /= n; qz /= n; qw /= n; }
                float m12 = 2f * (qy * qz - qw * qx);
                float sx = Mathf.Clamp(-m12, -1f, 1f);
                float ex, ey, ez;
                if (Math.Abs(sx) < 0.999999f)
                {
                    ex = (float)Math.Asin(sx);
                    ey = (float)Math.Atan2(2f * (qx * qz + qw * qy), 1f - 2f * (qx * qx + qy * qy));
                    ez = (float)Math.Atan2(2f * (qx * qy + qw * qz), 1f - 2f * (qx * qx + qz * qz));
                }
                else
                {
                    // Gimbal lock: x = +-90, all of the remaining rotation goes to y.
                    ex = sx > 0 ? (float)Math.PI * 0.5f : -(float)Math.PI * 0.5f;
                    ey = (float)Math.Atan2(-2f * (qx * qz - qw * qy), 1f - 2f * (qy * qy + qz * qz));
                    ez = 0f;
                }
                return new Vector3(MakePositive(ex * Mathf.Rad2Deg), MakePositive(ey * Mathf.Rad2Deg), MakePositive(ez * Mathf.Rad2Deg));
            }
            set { this = Euler(value); }
        }

        static float MakePositive(float deg)
        {
            if (deg < -0.0001f) deg += 360f;
            else if (deg > 359.9999f) deg -= 360f;
            return deg + 0f; // turns -0 into 0
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float mag = axis.magnitude;
            if (mag < Vector3.kEpsilon) return identity;
            float half = angle * Mathf.Deg2Rad * 0.5f;
            float s = (float)Math.Sin(half) / mag;
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }

        // Unity: FromToQuaternionSafe -> Moller-Hughes rotation matrix -> quaternion.
        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            float fm = fromDirection.magnitude, tm = toDirection.magnitude;
            if (fm < Vector3.kEpsilon || tm < Vector3.kEpsilon) return identity;
            Vector3 from = fromDirection / fm, to = toDirection / tm;
            float[,] m = new float[3, 3];
            float e = Vector3.Dot(from, to);
            const float eps = 0.000001f;
            if (e > 1f - eps) return identity;
            if (e < -1f + eps)
            {
                Vector3 a = new Vector3(Math.Abs(from.x), Math.Abs(from.y), Math.Abs(from.z));
                Vector3 axis;
                if (a.x < a.y) axis = a.x < a.z ? new Vector3(1, 0, 0) : new Vector3(0, 0, 1);
                else axis = a.y < a.z ? new Vector3(0, 1, 0) : new Vector3(0, 0, 1);
                Vector3 u = axis - from, v = axis - to;
                float c1 = 2f / Vector3.Dot(u, u), c2 = 2f / Vector3.Dot(v, v), c3 = c1 * c2 * Vector3.Dot(u, v);
                for (int i = 0; i < 3; i++)
                {
                    for (int j = 0; j < 3; j++)
                        m[i, j] = -c1 * u[i] * u[j] - c2 * v[i] * v[j] + c3 * v[i] * u[j];
                    m[i, i] += 1f;
                }
            }
            else
            {
                Vector3 v = Vector3.Cross(from, to);
                float h = 1f / (1f + e);
                float hvx = h * v.x, hvz = h * v.z, hvxy = hvx * v.y, hvxz = hvx * v.z, hvyz = hvz * v.y;
                m[0, 0] = e + hvx * v.x; m[0, 1] = hvxy - v.z; m[0, 2] = hvxz + v.y;
                m[1, 0] = hvxy + v.z; m[1, 1] = e + h * v.y * v.y; m[1, 2] = hvyz - v.x;
                m[2, 0] = hvxz - v.y; m[2, 1] = hvyz + v.x; m[2, 2] = e + hvz * v.z;
            }
            return FromMatrix(m);
        }

        internal static Quaternion FromMatrix(float[,] m)
        {
            float trace = m[0, 0] + m[1, 1] + m[2, 2];
            float[] q = new float[4]; // x, y, z, w
            if (trace > 0f)
            {
                float root = (float)Math.Sqrt(trace + 1f);
                q[3] = 0.5f * root;
                root = 0.5f / root;
                q[0] = (m[2, 1] - m[1, 2]) * root;
                q[1] = (m[0, 2] - m[2, 0]) * root;
                q[2] = (m[1, 0] - m[0, 1]) * root;
            }
            else
            {
                int i = 0;
                if (m[1, 1] > m[0, 0]) i = 1;
                if (m[2, 2] > m[i, i]) i = 2;
                int j = (i + 1) % 3, k = (j + 1) % 3;
                float root = (float)Math.Sqrt(m[i, i] - m[j, j] - m[k, k] + 1f);
                q[i] = 0.5f * root;
                root = 0.5f / root;
                q[3] = (m[k, j] - m[j, k]) * root;
                q[j] = (m[j, i] + m[i, j]) * root;
                q[k] = (m[k, i] + m[i, k]) * root;
            }
            return Normalize(new Quaternion(q[0], q[1], q[2], q[3]));
        }

        static Quaternion Normalize(Quaternion q)
        {
            float mag = (float)Math.Sqrt(Dot(q, q));
            if (mag < Mathf.Epsilon) return identity;
            return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
        }

        public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

        public static Quaternion Inverse(Quaternion rotation) { return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w); }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            if (Dot(a, b) < 0f) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            return Normalize(new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t));
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            float dot = Dot(a, b);
            if (dot < 0f) { dot = -dot; b = new Quaternion(-b.x, -b.y, -b.z, -b.w); }
            if (dot > 0.9995f) return Lerp(a, b, t);
            float theta = (float)Math.Acos(dot), sin = (float)Math.Sin(theta);
            float wa = (float)Math.Sin((1f - t) * theta) / sin, wb = (float)Math.Sin(t * theta) / sin;
            return Normalize(new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb));
        }

        public static float Angle(Quaternion a, Quaternion b)
        {
            float dot = Math.Min(Math.Abs(Dot(a, b)), 1f);
            return dot > 1f - kEpsilon ? 0f : (float)Math.Acos(dot) * 2f * Mathf.Rad2Deg;
        }

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            float x2 = rotation.x * 2f, y2 = rotation.y * 2f, z2 = rotation.z * 2f;
            float xx = rotation.x * x2, yy = rotation.y * y2, zz = rotation.z * z2;
            float xy = rotation.x * y2, xz = rotation.x * z2, yz = rotation.y * z2;
            float wx = rotation.w * x2, wy = rotation.w * y2, wz = rotation.w * z2;
            return new Vector3(
                (1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z,
                (xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z,
                (xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z);
        }

        public static bool operator ==(Quaternion lhs, Quaternion rhs) { return Dot(lhs, rhs) > 1f - kEpsilon; }
        public static bool operator !=(Quaternion lhs, Quaternion rhs) { return !(lhs == rhs); }

        public override bool Equals(object other) { return other is Quaternion && Equals((Quaternion)other); }
        public bool Equals(Quaternion other) { return x == other.x && y == other.y && z == other.z && w == other.w; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
        public override string ToString()
        {
            var c = CultureInfo.InvariantCulture.NumberFormat;
            return "(" + x.ToString("F1", c) + ", " + y.ToString("F1", c) + ", " + z.ToString("F1", c) + ", " + w.ToString("F1", c) + ")";
        }
    }
}
