// Stand-in for the Unity engine: Quaternion, rotations with Unity's Euler order (Z, then X, then Y).
using System;

namespace UnityEngine
{
    [Serializable]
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

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            // v' = v + 2w(u x v) + 2u x (u x v), with u the vector part of q
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = Vector3.Cross(u, v) * 2f;
            return v + t * q.w + Vector3.Cross(u, t);
        }

        public static bool operator ==(Quaternion lhs, Quaternion rhs) { return Dot(lhs, rhs) > 0.999999f; }
        public static bool operator !=(Quaternion lhs, Quaternion rhs) { return !(lhs == rhs); }

        public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

        public static Quaternion Inverse(Quaternion rotation)
        {
            float fSqr = Dot(rotation, rotation);
            if (fSqr < 1E-20f)
            {
                return identity;
            }
            return new Quaternion(-rotation.x / fSqr, -rotation.y / fSqr, -rotation.z / fSqr, rotation.w / fSqr);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 vAxis = axis.normalized;
            float fHalf = angle * Mathf.Deg2Rad * 0.5f;
            float fSin = (float)Math.Sin(fHalf);
            return new Quaternion(vAxis.x * fSin, vAxis.y * fSin, vAxis.z * fSin, (float)Math.Cos(fHalf));
        }

        /// Rotation of z degrees about z, then x about x, then y about y.
        public static Quaternion Euler(float x, float y, float z)
        {
            float hx = x * Mathf.Deg2Rad * 0.5f;
            float hy = y * Mathf.Deg2Rad * 0.5f;
            float hz = z * Mathf.Deg2Rad * 0.5f;
            Quaternion qx = new Quaternion((float)Math.Sin(hx), 0f, 0f, (float)Math.Cos(hx));
            Quaternion qy = new Quaternion(0f, (float)Math.Sin(hy), 0f, (float)Math.Cos(hy));
            Quaternion qz = new Quaternion(0f, 0f, (float)Math.Sin(hz), (float)Math.Cos(hz));
            return qy * qx * qz;
        }

        public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

        public Vector3 eulerAngles
        {
            get
            {
                // rotation matrix R = Ry * Rx * Rz; read the angles back from its entries
                float m12 = 2f * (y * z - w * x);
                float fSinX = Mathf.Clamp(-m12, -1f, 1f);
                float fX = (float)Math.Asin(fSinX);
                float fY;
                float fZ;
                if (Math.Abs(fSinX) < 0.99999f)
                {
                    float m02 = 2f * (x * z + w * y);
                    float m22 = 1f - 2f * (x * x + y * y);
                    float m10 = 2f * (x * y + w * z);
                    float m11 = 1f - 2f * (x * x + z * z);
                    fY = (float)Math.Atan2(m02, m22);
                    fZ = (float)Math.Atan2(m10, m11);
                }
                else
                {
                    float m00 = 1f - 2f * (y * y + z * z);
                    float m20 = 2f * (x * z - w * y);
                    fY = (float)Math.Atan2(-m20, m00);
                    fZ = 0f;
                }
                return new Vector3(WrapDegrees(fX * Mathf.Rad2Deg), WrapDegrees(fY * Mathf.Rad2Deg), WrapDegrees(fZ * Mathf.Rad2Deg));
            }
            set
            {
                this = Euler(value);
            }
        }

        private static float WrapDegrees(float fAngle)
        {
            fAngle %= 360f;
            if (fAngle < 0f)
            {
                fAngle += 360f;
            }
            return fAngle;
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            return SlerpUnclamped(a, b, Mathf.Clamp01(t));
        }

        public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            float fCos = Dot(a, b);
            if (fCos < 0f)
            {
                fCos = -fCos;
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            }
            float fWa;
            float fWb;
            if (fCos > 0.9995f)
            {
                fWa = 1f - t;
                fWb = t;
            }
            else
            {
                double dAngle = Math.Acos(fCos);
                double dSin = Math.Sin(dAngle);
                fWa = (float)(Math.Sin((1f - t) * dAngle) / dSin);
                fWb = (float)(Math.Sin(t * dAngle) / dSin);
            }
            Quaternion q = new Quaternion(a.x * fWa + b.x * fWb, a.y * fWa + b.y * fWb, a.z * fWa + b.z * fWb, a.w * fWa + b.w * fWb);
            return Normalize(q);
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            if (Dot(a, b) < 0f)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            }
            return Normalize(new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t));
        }

        public static Quaternion Normalize(Quaternion q)
        {
            float fMag = (float)Math.Sqrt(Dot(q, q));
            if (fMag < Mathf.Epsilon)
            {
                return identity;
            }
            return new Quaternion(q.x / fMag, q.y / fMag, q.z / fMag, q.w / fMag);
        }

        public static float Angle(Quaternion a, Quaternion b)
        {
            float fDot = Math.Min(Math.Abs(Dot(a, b)), 1f);
            return fDot > 0.999999f ? 0f : (float)Math.Acos(fDot) * 2f * Mathf.Rad2Deg;
        }

        public override bool Equals(object other) { return other is Quaternion && Equals((Quaternion)other); }
        public bool Equals(Quaternion other) { return x == other.x && y == other.y && z == other.z && w == other.w; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
        }
    }
}
