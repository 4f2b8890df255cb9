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

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return x;
                    case 1: return y;
                    case 2: return z;
                    case 3: return w;
                    default: throw new IndexOutOfRangeException("Invalid Quaternion index!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    case 2: z = value; break;
                    case 3: w = value; break;
                    default: throw new IndexOutOfRangeException("Invalid Quaternion index!");
                }
            }
        }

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

        public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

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
                double m02 = 2.0 * ((double)x * z + (double)w * y);
                double m12 = 2.0 * ((double)y * z - (double)w * x);
                double m22 = 1.0 - 2.0 * ((double)x * x + (double)y * y);
                double dCosX = Math.Sqrt(m02 * m02 + m22 * m22);
                double dX = Math.Atan2(-m12, dCosX);
                double dY;
                double dZ;
                if (dCosX > 1E-06)
                {
                    double m10 = 2.0 * ((double)x * y + (double)w * z);
                    double m11 = 1.0 - 2.0 * ((double)x * x + (double)z * z);
                    dY = Math.Atan2(m02, m22);
                    dZ = Math.Atan2(m10, m11);
                }
                else
                {
                    double m00 = 1.0 - 2.0 * ((double)y * y + (double)z * z);
                    double m20 = 2.0 * ((double)x * z - (double)w * y);
                    dY = Math.Atan2(-m20, m00);
                    dZ = 0.0;
                }
                return new Vector3(WrapDegrees(dX), WrapDegrees(dY), WrapDegrees(dZ));
            }
            set
            {
                this = Euler(value);
            }
        }

        private static float WrapDegrees(double dRadians)
        {
            double dAngle = dRadians * (180.0 / Math.PI) % 360.0;
            if (dAngle < 0.0)
            {
                dAngle += 360.0;
            }
            float fAngle = (float)dAngle;
            return fAngle >= 360f || fAngle == 0f ? 0f : fAngle;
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

        public static Quaternion Normalize(Quaternion q)
        {
            float fMag = (float)Math.Sqrt(Dot(q, q));
            if (fMag < Mathf.Epsilon)
            {
                return identity;
            }
            return new Quaternion(q.x / fMag, q.y / fMag, q.z / fMag, q.w / fMag);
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
