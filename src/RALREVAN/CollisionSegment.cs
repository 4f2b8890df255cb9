/*
 * Tests a moving circle of a given radius against a fixed 2D line segment. On a hit it reports
 * where the mover stops and where it ends up after sliding along the segment. ResolveCollision
 * first rejects moves that start on a side whose collision flag is off. It then stores the radius,
 * ray origin and ray direction in fields that IntersectRayCapsule and IntersectRaySphere read
 * instead of parameters, so those helpers are only meaningful after that step. The capsule test
 * treats the segment widened by the radius as an infinite strip and uses circle tests at the two
 * end points when the hit lies beyond them.
 */
using UnityEngine;

using RALREVAN.Util;

namespace RALREVAN
{
  public class CollisionSegment : CollisionPrimitive
  {
    Vector2  m_vPoint1;
    Vector2  m_vPoint2;

    Vector2  m_vUnitVectorFromPoint1ToPoint2;
    Vector2  m_vDisplacementFromPoint1ToPoint2;

    bool   m_bLeftSideCollision;
    bool   m_bRightSideCollision;

    /// <summary>
    /// These are overwritten on each ResolveCollision call, and IsEqual also compares them.
    /// </summary>
    float  m_fCachedCollisionRadius;
    Vector2  m_vCachedRayOrigin;
    Vector2  m_vCachedRayDirection;

    public CollisionSegment(Vector2 vPoint1, Vector2 vPoint2, bool bLeftSideCollision, bool bRightSideCollision)
    {
      m_vPoint1 = vPoint1;
      m_vPoint2 = vPoint2;

      m_bLeftSideCollision = bLeftSideCollision;
      m_bRightSideCollision = bRightSideCollision;

      m_vDisplacementFromPoint1ToPoint2 = Math.GetDisplacementFromV1ToV2(ref m_vPoint1, ref m_vPoint2);
      // If both points coincide, Unity's normalized gives the zero vector, and the slide in
      // ResolveCollision then has no direction.
      m_vUnitVectorFromPoint1ToPoint2 = m_vDisplacementFromPoint1ToPoint2.normalized;
    }

    /// <summary>
    /// The stop point is pulled back by this distance from the contact, so the mover rests just
    /// short of the capsule surface.
    /// </summary>
    static float s_fEpsilon = 0.01f;

    /// <summary>
    /// Returns true only when the capsule contact lies ahead of the start and strictly nearer than
    /// the end. vCollisionPoint is then the pulled-back stop, and vExtendPoint is that stop plus
    /// the leftover move length along the segment. Both outputs stay zero on a miss.
    /// </summary>
    public bool ResolveCollision(Vector2 vPos_Start, Vector2 vPos_End, float fCollisionRadius, out Vector2 vCollisionPoint, out Vector2 vExtendPoint)
    {
      vCollisionPoint = Vector2.zero;
      vExtendPoint = Vector2.zero;

      // When only one side blocks, the start point's side decides, and a move starting on the open
      // side never hits.
      if (!m_bLeftSideCollision || !m_bRightSideCollision)
      {
        bool bWasOnPositiveSide = Math.IsPointOnRightSideOfLine(vPos_Start, m_vPoint1, m_vPoint2);

        if (bWasOnPositiveSide && !m_bRightSideCollision)
          return false;

        if (!bWasOnPositiveSide && !m_bLeftSideCollision)
          return false;
      }

      m_fCachedCollisionRadius = fCollisionRadius;
      m_vCachedRayOrigin = vPos_Start;
      m_vCachedRayDirection = Math.GetUnitVectorFromV1ToV2(ref vPos_Start, ref vPos_End);

      Vector2 p1;
      // A contact behind the start does not count as a hit for this move
      if (IntersectRayCapsule(out p1) && Vector2.Dot(p1 - vPos_Start, m_vCachedRayDirection) >= 0f)
      {
        float fMagnitude_PosStart_to_PosEnd;
        Vector2 vDirection_FromStartToEnd = Math.GetUnitVectorFromV1ToV2(ref vPos_Start, ref vPos_End, out fMagnitude_PosStart_to_PosEnd);

        Vector2 vDirection_FromStart_To_P1;
        float fDist;
        vDirection_FromStart_To_P1 = Math.GetUnitVectorFromV1ToV2(ref vPos_Start, ref p1, out fDist);

        // A contact at or beyond the end point lets the whole move complete.
        if (fDist < fMagnitude_PosStart_to_PosEnd)
        {
          // Example: a move of length 2 with a contact at distance 1.5 stops at 1.49 and leaves a
          // remainder of 0.51.
          fDist -= s_fEpsilon;

          if (fDist > 0f)
            vCollisionPoint = vPos_Start + (fDist * vDirection_FromStart_To_P1);
          else
          {
            // A contact within epsilon of the start keeps the mover in place, and the full move
            // length becomes the remainder.
            fDist = 0f;
            vCollisionPoint = vPos_Start;
          }

          float fRemainder = fMagnitude_PosStart_to_PosEnd - fDist;

          float fDotProd = Vector2.Dot(vDirection_FromStartToEnd, m_vUnitVectorFromPoint1ToPoint2);

          // The remainder keeps its full length rather than its projection. It is turned along
          // whichever segment direction is closer to the move, and an exactly perpendicular move
          // (dot 0) slides toward Point2.
          vExtendPoint = vCollisionPoint + (fRemainder * (fDotProd >= 0f ? 1f : -1f) * m_vUnitVectorFromPoint1ToPoint2);

          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Vector2 comparisons here use Unity's approximate equality, while the radius is compared
    /// exactly. Because the cached ray fields are included, two segments with the same geometry can
    /// differ after different ResolveCollision calls.
    /// </summary>
    public bool IsEqual(CollisionSegment pOther)
    {
      if (m_vPoint1 != pOther.m_vPoint1)
        return false;
      if (m_vPoint2 != pOther.m_vPoint2)
        return false;
      if (m_vUnitVectorFromPoint1ToPoint2 != pOther.m_vUnitVectorFromPoint1ToPoint2)
        return false;
      if (m_vDisplacementFromPoint1ToPoint2 != pOther.m_vDisplacementFromPoint1ToPoint2)
        return false;
      if (m_bLeftSideCollision != pOther.m_bLeftSideCollision)
        return false;
      if (m_bRightSideCollision != pOther.m_bRightSideCollision)
        return false;
      if (m_fCachedCollisionRadius != pOther.m_fCachedCollisionRadius)
        return false;
      if (m_vCachedRayOrigin != pOther.m_vCachedRayOrigin)
        return false;
      if (m_vCachedRayDirection != pOther.m_vCachedRayDirection)
        return false;
      return true;
    }

    /// <summary>
    /// Solves |origin + t*dir - center| = radius for t. b holds the negated linear coefficient, so
    /// (b - sqrt)/2a is the nearer root. Example: origin (0,0), dir (1,0), center (5,0), radius 1
    /// gives b 10, c 24, discriminant 4, tmin 4 and tmax 6. Negative roots behind the origin are
    /// returned too.
    /// </summary>
    private bool IntersectRaySphere(ref Vector2 vCenter, out float tmin, out float tmax)
    {
      Vector2 vOffsetOriginToCenter = m_vCachedRayOrigin - vCenter;
      float a = Vector2.Dot(m_vCachedRayDirection, m_vCachedRayDirection);
      float b = -2.0f * Vector2.Dot(vOffsetOriginToCenter, m_vCachedRayDirection);
      float c = Vector2.Dot(vOffsetOriginToCenter, vOffsetOriginToCenter) - (m_fCachedCollisionRadius * m_fCachedCollisionRadius);

      float discriminant = (b * b) - (4 * a * c);

      if (discriminant < 0)
      {
        tmin = tmax = 0;
        return false;
      }

      float sqrt = Mathf.Sqrt(discriminant);
      float fDiv = (2.0f * a);
      tmin = (b - sqrt) / fDiv;
      tmax = (b + sqrt) / fDiv;
      return true;
    }

    private bool IntersectRayCapsule(out Vector2 p1)
    {
      // Determine components of quadratic formula
      Vector2 d = m_vPoint2 - m_vPoint1;
      Vector2 m = m_vCachedRayOrigin - m_vPoint1;
      float dDotD = Vector2.Dot(d,d);
      float dDotU = Vector2.Dot(d,m_vCachedRayDirection);
      float dDotM = Vector2.Dot(d, m);

      float t1, t2;

      // Infinite cylinder test
      float o = dDotU / dDotD;
      // o and s are the direction's and origin's projections onto the segment axis as fractions of
      // its length. tmin*o + s gives the axial position of a hit, 0 at Point1 and 1 at Point2.
      float s = dDotM / dDotD;

      // Only the parts perpendicular to the axis remain, so the quadratic solves for perpendicular
      // distance equal to the radius.
      Vector2 dPU = m_vCachedRayDirection - (d * o);
      Vector2 dPM = m - (d * s);

      float a = Vector2.Dot(dPU, dPU);
      float b = 2.0f * Vector2.Dot(dPU, dPM);
      float c = Vector2.Dot(dPM, dPM) - (m_fCachedCollisionRadius * m_fCachedCollisionRadius);

      // a is zero when the ray is parallel to the segment. The ray must then cross both end
      // circles, and the smaller entry parameter selects the nearer one.
      if (a == 0) {
        float t3, t4;
        if (!IntersectRaySphere(ref m_vPoint1, out t1, out t2) || !IntersectRaySphere(ref m_vPoint2, out t3, out t4))
        {
          p1 = Vector2.zero;
          return false;
        }
        // Select smaller point for intersection
        if (t1 < t3) {
          p1 = m_vCachedRayOrigin + (m_vCachedRayDirection * t1);
        }
        else {
          p1 = m_vCachedRayOrigin + (m_vCachedRayDirection * t3);
        }
        return true;
      }

      float discriminant = (b * b) - (4 * a * c);

      if (discriminant < 0)
      {
        p1 = Vector2.zero;
        return false;
      }

      float tmin = (-b - Mathf.Sqrt(discriminant)) / (2.0f * a);
      float tmax = (-b + Mathf.Sqrt(discriminant)) / (2.0f * a);

      // Ensure that tmin is the smaller value
      if (tmin > tmax) {
        float tmp = tmin;
        tmin = tmax;
        tmax = tmp;
      }

      // Compute t for intersections
      float t = tmin * o + s;

      // If off bottom of segment
      if (t < 0)
      {
        // Get point
        if (IntersectRaySphere(ref m_vPoint1, out t1, out t2))
        {
          p1 = m_vCachedRayOrigin + (m_vCachedRayDirection * t1);
        }
        else
        {
          p1 = Vector2.zero;
          return false;
        }
      }
      // If off top of segment
      else if (t > 1)
      {
        // Get point
        if (IntersectRaySphere(ref m_vPoint2, out t1, out t2))
        {
          p1 = m_vCachedRayOrigin + (m_vCachedRayDirection * t1);
        }
        else
        {
          p1 = Vector2.zero;
          return false;
        }
      }
      else
      {
        // A hit within the straight part uses the strip entry itself.
        p1 = m_vCachedRayOrigin + (m_vCachedRayDirection * tmin);
      }

      // Check the far intersection against the segment's end points
      float tFar = tmax * o + s;
      // If the far crossing lies past an end, the ray must also cross that end's circle, or no hit
      // is reported even though p1 was set.
      if (tFar < 0)
      {
        if (!IntersectRaySphere(ref m_vPoint1, out t1, out t2))
        {
          p1 = Vector2.zero;
          return false;
        }
      }
      else if (tFar > 1 && !IntersectRaySphere(ref m_vPoint2, out t1, out t2))
      {
        p1 = Vector2.zero;
        return false;
      }
      return true;
    }
  }
}
