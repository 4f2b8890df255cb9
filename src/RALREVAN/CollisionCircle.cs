/*
 * Fixed circle obstacle for 2D movement: ResolveCollision checks whether a moving body's end point
 * overlaps the circle and, if so, pushes it out to the touching distance. GetPositionAroundCircle
 * then spends the rest of the attempted step sliding along the circle grown by the body's radius,
 * so the body curves around the obstacle instead of stopping. IsEqual compares two circles by
 * radius and center.
 */
using UnityEngine;

using RALREVAN.Util;

namespace RALREVAN
{
public class CollisionCircle : CollisionPrimitive
{
	private Vector2 m_vCenter;
	private float m_fRadius;
	
	
	public CollisionCircle(Vector2 vCenter, float fRadius)
	{
		m_vCenter = vCenter;
		m_fRadius = fRadius;
	}
	
	
	private static float s_fEpsilon = 0.001f;
	/// <summary>
	/// Only the end point is tested. Example: center (0,0), radius 1 and body radius 0.5 need a
	/// distance of 1.5; end (0.5,0) is 0.5 away, so it is scaled out to (1.5,0) and true is
	/// returned. The 0.001 slack keeps a point already placed on the rim from being reported again.
	/// </summary>
	public bool ResolveCollision(Vector2 vPos_Start, Vector2 vPos_End, float fCollisionRadius, out Vector2 vResolve)
	{
		Vector2 vDist_Actual = vPos_End - m_vCenter;
		float fDist_Actual = vDist_Actual.magnitude;
		float fDist_Needed = fCollisionRadius + m_fRadius;
		if (fDist_Actual + s_fEpsilon < fDist_Needed)
		{
			if (fDist_Actual > 0.0f)
			{
				vResolve = m_vCenter + (vDist_Actual * (fDist_Needed / fDist_Actual));
			}
			else
			{
				// An end point exactly at the center has no direction to scale, so it is pushed
				// out along +x.
				vResolve = m_vCenter + new Vector2(fDist_Needed, 0.0f);
			}
			return true;
		}
		
		vResolve = vPos_End;
		return false;
	}
	public Vector2 GetPositionAroundCircle(Vector2 vPos_Start, Vector2 vPos_Resolved, Vector2 vPos_End_Attempt, float fCollisionRadius)
	{
		Vector2 vDist_Original = vPos_End_Attempt - vPos_Start;
		Vector2 vDist_Resolved = vPos_Resolved - vPos_Start;
		// What is left is the attempted length minus the resolved length; nothing remains when the
		// push-out did not shorten the step.
		float fDist_Remaining = vDist_Original.magnitude - vDist_Resolved.magnitude;
		if (fDist_Remaining <= 0.0f)
			return vPos_Resolved;


		
		// start -> center
		Vector3 vDist_StartToCenter = new Vector3(m_vCenter.x, 0.0f, m_vCenter.y) - new Vector3(vPos_Start.x, 0.0f, vPos_Start.y);
		// start -> out
		Vector3 vDist_StartToResolved = new Vector3(vPos_Resolved.x, 0.0f, vPos_Resolved.y) - new Vector3(vPos_Start.x, 0.0f, vPos_Start.y);
		// Both vectors are lifted into the XZ plane so the y of their cross product tells which
		// side of the start-to-center line the resolved point lies on; that side picks the slide
		// direction.
		Vector3 vCross_StartToResolvedCenter = Vector3.Cross(vDist_StartToResolved, vDist_StartToCenter);
		
		float fCircumference = Mathf.PI * 2.0f * (m_fRadius + fCollisionRadius);
		float fStartAngle = RALREVAN.Util.Math.ConvertVectorToAngleInDegrees(vPos_Resolved - m_vCenter);
		// Arc length becomes degrees. With a combined radius of 1.5 the circumference is about
		// 9.42, so 0.5 remaining gives about 19.1 degrees.
		float fNewAngle = fDist_Remaining / fCircumference * 360.0f;
		Vector2 vNewPosDir = RALREVAN.Util.Math.ConvertAngleInDegreesToVector(fStartAngle + (vCross_StartToResolvedCenter.y > 0.0f ? -fNewAngle : fNewAngle));
		return m_vCenter + (vNewPosDir * (m_fRadius + fCollisionRadius));
	}
	
	
	public bool IsEqual(CollisionCircle pOther)
	{
		if (m_fRadius != pOther.m_fRadius)
		{
			return false;
		}
		
		if (m_vCenter != pOther.m_vCenter)
		{
			return false;
		}
		
		return true;
	}
}
}
