/*
 * Evaluates a Catmull-Rom curve through a list of 2D points using the standard 0.5-scaled cubic
 * coefficients. The constructor pads the points with one extra control point at each end so that
 * the first and last stretches also have four control points. GetPosition splits a 0..1 ratio into
 * equal shares, one per stretch between adjacent input points, and GetLength measures the
 * straight-line distance between the first and last input points.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN
{
    public class Spline : Curve
    {
        Vector2[] m_ary_vPoints;


        public Spline()
        {
        }
        public Spline(Vector2 vStart, Vector2 vEnd) : this(new List<Vector2>() { vStart, vEnd })
        {
        }


        public Spline(List<Vector2> lst_vPoints)
        {
            int iNumPoints = lst_vPoints.Count;
            m_ary_vPoints = new Vector2[iNumPoints + 2];

            // The padding point reflects the last input point through the first; for points (0,0)
            // and (10,0) it is (-10,0), and the end padding is (20,0).
            m_ary_vPoints[0] = 2.0f * lst_vPoints[0] - lst_vPoints[iNumPoints - 1];
            for (int iPointIndex = 0; iPointIndex < iNumPoints; ++iPointIndex)
            {
                m_ary_vPoints[1 + iPointIndex] = lst_vPoints[0 + iPointIndex];
            }
            m_ary_vPoints[iNumPoints + 1] = 2.0f * lst_vPoints[iNumPoints - 1] - lst_vPoints[0];
        }


        public Vector2 GetPosition(float fRatio)
        {
            int iSegmentMaxIndex = m_ary_vPoints.Length - 3;
            // Example: 3 input points make an array of 5 and 2 segments; ratio 0.75 gives 1.5, so
            // segment 1 at local 0.5, while ratio 1 gives index 2 and returns the last input
            // point.
            float fSegmentRatioTimesPoints = fRatio * iSegmentMaxIndex;

            int iSegmentIndex = Mathf.FloorToInt(fSegmentRatioTimesPoints);

            if(iSegmentIndex == iSegmentMaxIndex)
            {
                return m_ary_vPoints[m_ary_vPoints.Length - 2];
            }

            float fRatioWithinSegment = (fSegmentRatioTimesPoints - iSegmentIndex);

            return GetPositionOnSegment(fRatioWithinSegment,
                                        m_ary_vPoints[0 + iSegmentIndex],
                                        m_ary_vPoints[1 + iSegmentIndex],
                                        m_ary_vPoints[2 + iSegmentIndex],
                                        m_ary_vPoints[3 + iSegmentIndex]);
        }

        public float GetLength()
        {
            return Vector2.Distance(m_ary_vPoints[1], m_ary_vPoints[m_ary_vPoints.Length - 2]);
        }

        Vector2 GetPositionOnSegment(float f0to1, Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3)
        {
            Vector2 c0 = v1;
            Vector2 c1 = 0.5f * (v2 - v0);
            Vector2 c2 = 0.5f * (2.0f * v0 - 5.0f * v1 + 4.0f * v2 - v3);
            Vector2 c3 = 0.5f * (-v0 + 3.0f * v1 - 3.0f * v2 + v3);

            Vector2 m_vPosition = c0 + (c1 * f0to1) + (c2 * f0to1 * f0to1) + (c3 * f0to1 * f0to1 * f0to1);


            return m_vPosition;
        }
    }

}
