/*
 * Models an arc of the circle through three points, running from the first point's angle to the
 * third's and passing the second. The constructor solves the circle with FindCircle and turns each
 * point's offset from the centre into an angle in degrees. It then shifts some of those angles by
 * 360 so that the three are in order. GetPosition and GetLength read only the centre, the radius
 * and the two end angles.
 */
using UnityEngine;
using System;

namespace RALREVAN
{
    public class CircleArc : Curve
    {
        public CircleArc()
        {

        }

        public CircleArc(Vector2 vPoint0, Vector2 vPoint1, Vector2 vPoint2)
        {
            FindCircle(vPoint0, vPoint1, vPoint2, out m_vCenter, out m_fRadius);

            Vector2 vAngle0 = vPoint0 - m_vCenter;
            Vector2 vAngle1 = vPoint1 - m_vCenter;
            Vector2 vAngle2 = vPoint2 - m_vCenter;

            m_fAngle0 = Util.Math.ConvertVectorToAngleInDegrees(vAngle0);
            m_fAngle1 = Util.Math.ConvertVectorToAngleInDegrees(vAngle1);
            m_fAngle2 = Util.Math.ConvertVectorToAngleInDegrees(vAngle2);

            // These branches add 360 to some angles so that angle0, angle1 and angle2 end up
            // either all rising or all falling. That keeps the sweep from angle0 to angle2 on the
            // side of the circle that holds the middle point. Orders that are already monotonic
            // are left unchanged. For example, 300, 10, 50 becomes 300, 370, 410, and 100, 10, 200
            // becomes 460, 370, 200.
            if (m_fAngle0 > m_fAngle1)
            {
                if (m_fAngle1 > m_fAngle2)
                {
                    if (m_fAngle0 > m_fAngle2)
                    {
                        //f0 >= f1 > f2
                    }
                    else
                    {
                    }
                }
                else
                {
                    if (m_fAngle0 > m_fAngle2)
                    {
                        //f0 > f2 >= f1
                        m_fAngle1 += 360.0f;
                        m_fAngle2 += 360.0f;
                    }
                    else
                    {
                        //f2 >= f0 >= f1
                        m_fAngle0 += 360.0f;
                        m_fAngle1 += 360.0f;
                    }
                }
            }
            else
            {
                if (m_fAngle1 > m_fAngle2)
                {
                    if (m_fAngle0 > m_fAngle2)
                    {
                        // For example, 100, 200, 50 becomes 100, 200, 410, which rises.
                        m_fAngle2 += 360.0f;
                    }
                    else
                    {
                        // For example, 50, 200, 100 becomes 410, 200, 100, which falls.
                        m_fAngle0 += 360.0f;
                    }
                }
                else
                {
                    if (m_fAngle0 > m_fAngle2)
                    {
                    }
                    else
                    {
                    }
                }
            }
        }

        public Vector2 GetPosition(float fRatio)
        {
            // Only the two end angles are interpolated; angle1 served only to order them in the
            // constructor.
            float fAngle = Util.Math.GetInterpolatedValue(m_fAngle0, m_fAngle2, fRatio, true);
            return m_vCenter + Util.Math.ConvertAngleInDegreesToVector(fAngle) * m_fRadius;
        }

        public float GetLength()
        {
            // Arc length is the radius times the swept angle in radians. For radius 2 and angles 0
            // and 90 this is 2 × 90 × π/180 ≈ 3.14. Abs keeps the length positive when the angles
            // fall.
            return m_fRadius * Mathf.Abs(m_fAngle0 - m_fAngle2) * Mathf.Deg2Rad;
        }

        /// <summary>
        /// The circle through three points: its centre is where the perpendicular bisectors of
        /// two chords cross. Points on one line give an infinite radius.
        /// </summary>
        private static void FindCircle(Vector2 vPoint0, Vector2 vPoint1, Vector2 vPoint2, out Vector2 vCenter, out float fRadius)
        {
            // This is zero exactly when the three points are collinear. Example: (1,0), (0,1) and
            // (-1,0) give 4 here and squared lengths of 1 each, which yields centre (0,0) and
            // radius 1.
            float fDenominator = 2.0f * (vPoint0.x * (vPoint1.y - vPoint2.y) + vPoint1.x * (vPoint2.y - vPoint0.y) + vPoint2.x * (vPoint0.y - vPoint1.y));
            float fSq0 = vPoint0.sqrMagnitude;
            float fSq1 = vPoint1.sqrMagnitude;
            float fSq2 = vPoint2.sqrMagnitude;
            vCenter = new Vector2(
                (fSq0 * (vPoint1.y - vPoint2.y) + fSq1 * (vPoint2.y - vPoint0.y) + fSq2 * (vPoint0.y - vPoint1.y)) / fDenominator,
                (fSq0 * (vPoint2.x - vPoint1.x) + fSq1 * (vPoint0.x - vPoint2.x) + fSq2 * (vPoint1.x - vPoint0.x)) / fDenominator);
            // All three points are the same distance from the centre, so measuring from the first
            // point is enough.
            fRadius = (vPoint0 - vCenter).magnitude;
        }

        private Vector2 m_vCenter;
        private float m_fRadius;
        /// <summary>
        /// These are the end and middle angles in degrees, which the constructor may have shifted
        /// past 360 to keep them in order.
        /// </summary>
        private float m_fAngle0;
        private float m_fAngle1;
        private float m_fAngle2;
    }
}
