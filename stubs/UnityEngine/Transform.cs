// Stand-in for the Unity engine: Transform, the parent/child hierarchy with local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_pParent;
        internal List<Transform> m_lst_pChildren = new List<Transform>();

        private Vector3 m_vLocalPosition = new Vector3(0f, 0f, 0f);
        private Quaternion m_qLocalRotation = new Quaternion(0f, 0f, 0f, 1f);
        private Vector3 m_vLocalScale = new Vector3(1f, 1f, 1f);

        #region Hierarchy
        public Transform parent
        {
            get { return m_pParent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform pTransform = this;
                while (pTransform.m_pParent != null)
                    pTransform = pTransform.m_pParent;
                return pTransform;
            }
        }

        public int childCount
        {
            get { return m_lst_pChildren.Count; }
        }

        public Transform GetChild(int index)
        {
            // An index outside 0 to childCount - 1 throws the list's ArgumentOutOfRangeException
            // in this stub, unlike Unity, which throws a UnityException saying the child is out of
            // bounds.
            return m_lst_pChildren[index];
        }

        public IEnumerator GetEnumerator()
        {
            // This stub walks a copy of the child list taken when enumeration starts, so children
            // added, removed or reparented during a foreach are not seen, unlike Unity, whose
            // enumerator reads the live children by index.
            return new List<Transform>(m_lst_pChildren).GetEnumerator();
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform pTransform = this; pTransform != null; pTransform = pTransform.m_pParent)
            {
                if (pTransform == parent)
                    return true;
            }
            return false;
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_pParent) || (p != null && p.IsChildOf(this)))
                return;
            Vector3 vPosition = position;
            Quaternion qRotation = rotation;
            Vector3 vScale = lossyScale;
            bool bWasActive = m_pGameObject.activeInHierarchy;
            bool bWasLive = m_pGameObject.IsLive;
            int iSceneHandle = root.m_pGameObject.m_iSceneHandle;

            if (m_pParent != null)
                m_pParent.m_lst_pChildren.Remove(this);
            m_pParent = p;
            if (p != null)
                p.m_lst_pChildren.Add(this);
            else
                m_pGameObject.m_iSceneHandle = iSceneHandle;

            if (worldPositionStays)
            {
                position = vPosition;
                rotation = qRotation;
                Vector3 vParentScale = p == null ? new Vector3(1f, 1f, 1f) : p.lossyScale;
                m_vLocalScale = new Vector3(SafeDivide(vScale.x, vParentScale.x), SafeDivide(vScale.y, vParentScale.y), SafeDivide(vScale.z, vParentScale.z));
            }

            bool bIsActive = m_pGameObject.activeInHierarchy;
            if (bWasLive && m_pGameObject.IsLive && bWasActive != bIsActive)
                HostLoop.OnHierarchyActiveChanged(m_pGameObject, bIsActive);
            else if (!bWasLive && m_pGameObject.IsLive && bIsActive)
                HostLoop.OnHierarchyActiveChanged(m_pGameObject, true);
        }

        /// <summary>A child by name, or by a path of names such as "a/b".</summary>
        public Transform Find(string n)
        {
            Transform pCurrent = this;
            foreach (string strPart in n.Split('/'))
            {
                if (strPart.Length == 0)
                    continue;
                Transform pNext = null;
                foreach (Transform pChild in pCurrent.m_lst_pChildren)
                {
                    if (pChild.m_pGameObject.name == strPart)
                    {
                        pNext = pChild;
                        break;
                    }
                }
                if (pNext == null)
                    return null;
                pCurrent = pNext;
            }
            return pCurrent;
        }

        // Hands the place in the hierarchy and the local values to a RectTransform that replaces this one.
        internal void MoveInto(Transform pOther)
        {
            pOther.m_vLocalPosition = m_vLocalPosition;
            pOther.m_qLocalRotation = m_qLocalRotation;
            pOther.m_vLocalScale = m_vLocalScale;
            pOther.m_pParent = m_pParent;
            if (m_pParent != null)
                m_pParent.m_lst_pChildren[m_pParent.m_lst_pChildren.IndexOf(this)] = pOther;
            pOther.m_lst_pChildren = m_lst_pChildren;
            foreach (Transform pChild in m_lst_pChildren)
                pChild.m_pParent = pOther;
            m_lst_pChildren = new List<Transform>();
            m_pParent = null;
        }

        // Copies the local values of another transform (used by Instantiate).
        internal virtual void CopyLocalFrom(Transform pOther)
        {
            m_vLocalPosition = pOther.m_vLocalPosition;
            m_qLocalRotation = pOther.m_qLocalRotation;
            m_vLocalScale = pOther.m_vLocalScale;
        }
        #endregion

        #region Local values
        public Vector3 localPosition
        {
            get { return m_vLocalPosition; }
            set { m_vLocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_qLocalRotation; }
            set { m_qLocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_vLocalScale; }
            set { m_vLocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return TransformMath.ToEuler(m_qLocalRotation); }
            set { m_qLocalRotation = TransformMath.FromEuler(value); }
        }
        #endregion

        #region World values
        public Vector3 position
        {
            get { return m_pParent == null ? m_vLocalPosition : m_pParent.TransformPoint(m_vLocalPosition); }
            set { m_vLocalPosition = m_pParent == null ? value : m_pParent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_pParent == null ? m_qLocalRotation : TransformMath.Multiply(m_pParent.rotation, m_qLocalRotation); }
            set { m_qLocalRotation = m_pParent == null ? value : TransformMath.Multiply(TransformMath.Inverse(m_pParent.rotation), value); }
        }

        /// <summary>The product of the scales up the hierarchy (rotation skew is not taken into account).</summary>
        public Vector3 lossyScale
        {
            get
            {
                if (m_pParent == null)
                    return m_vLocalScale;
                Vector3 vParent = m_pParent.lossyScale;
                return new Vector3(vParent.x * m_vLocalScale.x, vParent.y * m_vLocalScale.y, vParent.z * m_vLocalScale.z);
            }
        }

        public Vector3 right
        {
            get { return TransformMath.Rotate(rotation, new Vector3(1f, 0f, 0f)); }
        }

        public Vector3 up
        {
            get { return TransformMath.Rotate(rotation, new Vector3(0f, 1f, 0f)); }
        }

        public Vector3 forward
        {
            get { return TransformMath.Rotate(rotation, new Vector3(0f, 0f, 1f)); }
        }
        #endregion

        #region Conversions
        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 vScaled = new Vector3(position.x * m_vLocalScale.x, position.y * m_vLocalScale.y, position.z * m_vLocalScale.z);
            Vector3 vRotated = TransformMath.Rotate(m_qLocalRotation, vScaled);
            Vector3 vLocal = new Vector3(vRotated.x + m_vLocalPosition.x, vRotated.y + m_vLocalPosition.y, vRotated.z + m_vLocalPosition.z);
            return m_pParent == null ? vLocal : m_pParent.TransformPoint(vLocal);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 vInParent = m_pParent == null ? position : m_pParent.InverseTransformPoint(position);
            Vector3 vOffset = new Vector3(vInParent.x - m_vLocalPosition.x, vInParent.y - m_vLocalPosition.y, vInParent.z - m_vLocalPosition.z);
            Vector3 vUnrotated = TransformMath.Rotate(TransformMath.Inverse(m_qLocalRotation), vOffset);
            return new Vector3(SafeDivide(vUnrotated.x, m_vLocalScale.x), SafeDivide(vUnrotated.y, m_vLocalScale.y), SafeDivide(vUnrotated.z, m_vLocalScale.z));
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return TransformMath.Rotate(rotation, direction);
        }

        private static float SafeDivide(float fValue, float fBy)
        {
            return fBy == 0f ? 0f : fValue / fBy;
        }
        #endregion

        #region Movement
        public void Translate(Vector3 translation, Space relativeTo)
        {
            Vector3 vDelta = relativeTo == Space.World ? translation : TransformDirection(translation);
            Vector3 vPosition = position;
            position = new Vector3(vPosition.x + vDelta.x, vPosition.y + vDelta.y, vPosition.z + vDelta.z);
        }

        public void Translate(float x, float y, float z)
        {
            Translate(new Vector3(x, y, z), Space.Self);
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self)
                m_qLocalRotation = TransformMath.Multiply(m_qLocalRotation, TransformMath.AngleAxis(angle, axis));
            else
                rotation = TransformMath.Multiply(TransformMath.AngleAxis(angle, axis), rotation);
        }
        #endregion
    }

    // Quaternion and euler arithmetic for the hierarchy (the engine's conventions: euler order Z, X, Y).
    internal static class TransformMath
    {
        private const float c_fDeg2Rad = (float)(Math.PI / 180.0);

        public static Quaternion Multiply(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Quaternion Inverse(Quaternion q)
        {
            float fLengthSq = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (fLengthSq == 0f)
                return new Quaternion(0f, 0f, 0f, 1f);
            return new Quaternion(-q.x / fLengthSq, -q.y / fLengthSq, -q.z / fLengthSq, q.w / fLengthSq);
        }

        public static Vector3 Rotate(Quaternion q, Vector3 v)
        {
            float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
            float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
            float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
            float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
            // An all-zero quaternion (a default struct) counts as no rotation.
            if (q.x == 0f && q.y == 0f && q.z == 0f && q.w == 0f)
                return v;
            return new Vector3(
                (1f - (yy + zz)) * v.x + (xy - wz) * v.y + (xz + wy) * v.z,
                (xy + wz) * v.x + (1f - (xx + zz)) * v.y + (yz - wx) * v.z,
                (xz - wy) * v.x + (yz + wx) * v.y + (1f - (xx + yy)) * v.z);
        }

        public static Quaternion AngleAxis(float fAngle, Vector3 vAxis)
        {
            float fLength = (float)Math.Sqrt(vAxis.x * vAxis.x + vAxis.y * vAxis.y + vAxis.z * vAxis.z);
            if (fLength == 0f)
                return new Quaternion(0f, 0f, 0f, 1f);
            float fHalf = fAngle * c_fDeg2Rad * 0.5f;
            float fSin = (float)Math.Sin(fHalf) / fLength;
            return new Quaternion(vAxis.x * fSin, vAxis.y * fSin, vAxis.z * fSin, (float)Math.Cos(fHalf));
        }

        public static Quaternion FromEuler(Vector3 vEuler)
        {
            Quaternion qX = AngleAxis(vEuler.x, new Vector3(1f, 0f, 0f));
            Quaternion qY = AngleAxis(vEuler.y, new Vector3(0f, 1f, 0f));
            Quaternion qZ = AngleAxis(vEuler.z, new Vector3(0f, 0f, 1f));
            return Multiply(Multiply(qY, qX), qZ);
        }

        public static Vector3 ToEuler(Quaternion q)
        {
            if (q.x == 0f && q.y == 0f && q.z == 0f && q.w == 0f)
                return new Vector3(0f, 0f, 0f);
            float r02 = 2f * (q.x * q.z + q.y * q.w);
            float r10 = 2f * (q.x * q.y + q.z * q.w);
            float r11 = 1f - 2f * (q.x * q.x + q.z * q.z);
            float r12 = 2f * (q.y * q.z - q.x * q.w);
            float r20 = 2f * (q.x * q.z - q.y * q.w);
            float r00 = 1f - 2f * (q.y * q.y + q.z * q.z);
            float r22 = 1f - 2f * (q.x * q.x + q.y * q.y);
            double dX, dY, dZ;
            if (Math.Abs(r12) < 0.99999f)
            {
                dX = Math.Asin(-r12);
                dY = Math.Atan2(r02, r22);
                dZ = Math.Atan2(r10, r11);
            }
            else
            {
                dX = r12 < 0f ? Math.PI * 0.5 : -Math.PI * 0.5;
                dY = Math.Atan2(-r20, r00);
                dZ = 0.0;
            }
            return new Vector3(Wrap(dX), Wrap(dY), Wrap(dZ));
        }

        private static float Wrap(double dRadians)
        {
            double dDegrees = dRadians * 180.0 / Math.PI;
            dDegrees %= 360.0;
            if (dDegrees < 0.0)
                dDegrees += 360.0;
            if (dDegrees >= 359.99999)
                dDegrees = 0.0;
            return (float)dDegrees;
        }
    }
}
