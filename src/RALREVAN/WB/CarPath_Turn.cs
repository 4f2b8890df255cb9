namespace RALREVAN.WB
{
    using UnityEngine;

    /// <summary>
    /// A turn: an elliptical arc that leaves the start point along the start direction and sweeps
    /// through fAngle radians, to the left for a positive angle and to the right for a negative
    /// one. The radii are the distances covered along the x and y axes.
    /// </summary>
    public class CarPath_Turn : CarPath
    {
        private const int sc_iNumLengthSamples = 16;

        private bool m_bIsIntersection;
        private float m_fAngle;
        private Vector2 m_vStart;
        private Vector2 m_vForward;
        private Vector2 m_vSide;
        private float m_fLength;

        public CarPath_Turn(bool bIsIntersection, float fRadiusX, float fRadiusY, float fAngle, Vector2 vStart, Vector2 vStartDirection)
        {
            m_bIsIntersection = bIsIntersection;
            m_fAngle = fAngle;
            m_vStart = vStart;

            Vector2 vLeft = new Vector2(-vStartDirection.y, vStartDirection.x);
            bool bForwardAlongX = Mathf.Abs(vStartDirection.x) > Mathf.Abs(vStartDirection.y);
            m_vForward = vStartDirection * (bForwardAlongX ? fRadiusX : fRadiusY);
            m_vSide = vLeft * Mathf.Sign(fAngle) * (bForwardAlongX ? fRadiusY : fRadiusX);

            Vector2 vPrevious = m_vStart;
            for (int i = 1; i <= sc_iNumLengthSamples; i++)
            {
                Vector2 vNext = GetPositionAtSweep(Mathf.Abs(m_fAngle) * i / sc_iNumLengthSamples);
                m_fLength += Vector2.Distance(vPrevious, vNext);
                vPrevious = vNext;
            }
        }

        public bool IsIntersection
        {
            get { return m_bIsIntersection; }
        }

        public bool IsLeftTurn
        {
            get { return m_fAngle > 0f; }
        }

        public override float Length
        {
            get { return m_fLength; }
        }

        public override Vector2 GetPosition(float fDistance)
        {
            return GetPositionAtSweep(GetSweep(fDistance));
        }

        public override Vector2 GetDirection(float fDistance)
        {
            float fSweep = GetSweep(fDistance);
            return (m_vForward * Mathf.Cos(fSweep) + m_vSide * Mathf.Sin(fSweep)).normalized;
        }

        private float GetSweep(float fDistance)
        {
            if (m_fLength <= 0f)
                return 0f;

            return Mathf.Abs(m_fAngle) * Mathf.Clamp01(fDistance / m_fLength);
        }

        private Vector2 GetPositionAtSweep(float fSweep)
        {
            return m_vStart + m_vForward * Mathf.Sin(fSweep) + m_vSide * (1f - Mathf.Cos(fSweep));
        }
    }
}
