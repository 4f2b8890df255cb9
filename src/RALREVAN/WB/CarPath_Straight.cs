/*
 * Maps a distance along a straight segment to a position and gives the segment's fixed direction.
 * The length is measured once in the constructor and used by every position lookup.
 */
namespace RALREVAN.WB
{
    using UnityEngine;

    /// <summary>
    /// A straight lane between two points.
    /// </summary>
    public class CarPath_Straight : CarPath
    {
        private Vector2 m_vStart;
        private Vector2 m_vEnd;
        private float m_fLength;

        public CarPath_Straight(Vector2 vStart, Vector2 vEnd)
        {
            m_vStart = vStart;
            m_vEnd = vEnd;
            m_fLength = Vector2.Distance(vStart, vEnd);
        }

        public override float Length
        {
            get { return m_fLength; }
        }

        public override Vector2 GetPosition(float fDistance)
        {
            // A zero-length segment would divide by zero, so every distance maps to the start.
            if (m_fLength <= 0f)
                return m_vStart;

            // The fraction is clamped, so distances past either end stay on the segment: with
            // length 10, a distance of 15 gives the end point and -2 gives the start.
            return Vector2.Lerp(m_vStart, m_vEnd, Mathf.Clamp01(fDistance / m_fLength));
        }

        public override Vector2 GetDirection(float fDistance)
        {
            // The direction is the same at every distance. For a zero-length segment, Unity's
            // normalized gives the zero vector.
            return (m_vEnd - m_vStart).normalized;
        }
    }
}
