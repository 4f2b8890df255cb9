/*
 * A straight line between two points used as a Curve: GetPosition blends between them by ratio,
 * which Vector2.Lerp clamps to 0..1, and GetLength returns their distance.
 */
using UnityEngine;

namespace RALREVAN
{
    public class Segment : Curve
    {
        private Vector2 m_vPoint0;
        private Vector2 m_vPoint1;


        public Segment()
        {
        }
        public Segment(Vector2 vPoint0, Vector2 vPoint1)
        {
            m_vPoint0 = vPoint0;
            m_vPoint1 = vPoint1;
        }


        public Vector2 GetPosition(float fRatio)
        {
            return Vector2.Lerp(m_vPoint0, m_vPoint1, fRatio);
        }

        public float GetLength()
        {
            return Vector2.Distance(m_vPoint0, m_vPoint1);
        }
    }
}
