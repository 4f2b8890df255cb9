using UnityEngine;
using System;

namespace RALREVAN.Util {
public class Geometry {
	public class RotatedRectangle {
		public Vector2 vCenter;
		public Vector2 vSize;
		public float fTheta;

		/// <summary>
		/// fTheta is the signed angle from +Y to the segment, negative when it points toward -X.
		/// vSize.x is the width across the segment and vSize.y its length. A zero-length segment
		/// divides by zero and gives NaN.
		/// </summary>
		public static RotatedRectangle CreateFromSegmentWithWidth( Vector2 vStart, Vector2 vEnd, float fWidth ) {
			RotatedRectangle pRect = new RotatedRectangle();

			pRect.vCenter = (vStart + vEnd) * 0.5f;
			Vector2 vDirection = (vEnd - vStart);
			float fLength = vDirection.magnitude;
			// Normalised so the dot product below is a cosine and Acos stays in range.
			vDirection /= fLength;
			pRect.vSize = new Vector2( fWidth, fLength );
			pRect.fTheta = Mathf.Acos( Vector2.Dot( new Vector2( 0.0f, 1.0f ), vDirection ) );
			if( vDirection.x < 0.0f ) {
				pRect.fTheta *= -1.0f;
			}

			return pRect;
		}
	}
	
	public static bool DoRectanglesIntersect( RotatedRectangle rect1, RotatedRectangle rect2 ) {
		// Rect1 is expressed relative to rect2's orientation, with rect2's centre offset rotated
		// by rect2's angle.
		float fAngleBetween = rect1.fTheta - rect2.fTheta;
		
		float fCos = Mathf.Cos( fAngleBetween );
		float fSin = Mathf.Sin( fAngleBetween );
		
		
		Vector2 vOffset = rect2.vCenter - rect1.vCenter;
		
		Math.RotateVector( ref vOffset, rect2.fTheta );
		
		
		
		// Opposite corners of rect2's box, taken relative to rect1's centre in the rotated frame.
		Vector2 vHalfCorner = vOffset + 0.5f * rect2.vSize;
		Vector2 vHalfCornerOpposite = vOffset - 0.5f * rect2.vSize;
		
		
		float fLength_Half_Cos = 0.5f * rect1.vSize.x * fCos;
		float fWidth_Half_Sin = -0.5f * rect1.vSize.y * fSin;
		float fLength_Half_Sin = 0.5f * rect1.vSize.x * fSin;
		float fWidth_Half_Cos = 0.5f * rect1.vSize.y * fCos;
		
		Vector2 vEndCorner = new Vector2( fWidth_Half_Sin + fLength_Half_Cos, fWidth_Half_Cos + fLength_Half_Sin );
		Vector2 vEndCornerOpposite = new Vector2( fWidth_Half_Sin - fLength_Half_Cos, fWidth_Half_Cos - fLength_Half_Sin );
		
		
		// The sign of cos*sin tells which of rect1's corners lies extreme in x, so the pair is
		// swapped to keep the same roles in every quadrant.
		float fAngleComponent = fCos * fSin;
		if( fAngleComponent < 0.0f ) {
			Math.Swap( ref vEndCorner, ref vEndCornerOpposite );
		}
		
		
		if( fSin < 0.0f ) {
			vEndCornerOpposite *= -1.0f;
		}
		
		
		// First separating test is along the x axis of this frame.
		if( vEndCornerOpposite.x > vHalfCorner.x || vEndCornerOpposite.x > -vHalfCornerOpposite.x ) {
			return false;
		}
		
		
		float fNewY, fNewYOpposite;
		// Zero means the rectangles are aligned or perpendicular, so the edges are straight and no
		// interpolation is needed.
		if( fAngleComponent == 0.0f ) {
			fNewY = vEndCorner.y;
			fNewYOpposite = -vEndCorner.y;
		}
		else {
			float fTarget = vHalfCornerOpposite.x - vEndCorner.x;
			float fProg = vHalfCorner.x - vEndCorner.x;
			fNewY = vEndCorner.y;
			// Interpolation is done only when both of rect2's x bounds lie on the same side of the
			// corner.
			if( fProg * fTarget > 0.0f ) {
				float fDenomBucket = vEndCorner.x;
				float fNumerator;
				if( fTarget >= 0.0f ) {
					fDenomBucket += vEndCornerOpposite.x;
					fNewY += vEndCornerOpposite.y;
					fNumerator = fTarget;
				}
				else {
					fDenomBucket -= vEndCornerOpposite.x;
					fNewY -= vEndCornerOpposite.y;
					fNumerator = fProg;
				}
				
				fNewY = fNewY * fNumerator / fDenomBucket + vEndCorner.y;
			}
			
			
			fTarget = vHalfCornerOpposite.x + vEndCorner.x;
			fProg = vHalfCorner.x + vEndCorner.x;
			fNewYOpposite = -vEndCorner.y;
			if( fProg * fTarget > 0.0f ) {
				float fDenomBucket = -vEndCorner.x;
				float fNumerator;
				if( fTarget >= 0.0f ) {
					fDenomBucket += vEndCornerOpposite.x;
					fNewYOpposite += vEndCornerOpposite.y;
					fNumerator = fTarget;
				}
				else {
					fDenomBucket -= vEndCornerOpposite.x;
					fNewYOpposite -= vEndCornerOpposite.y;
					fNumerator = fProg;
				}
				
				fNewYOpposite = fNewYOpposite * fNumerator / fDenomBucket - vEndCorner.y;
			}
		}
		
		
		// Y separation holds only when both interpolated extremes lie past the same side of rect2.
		if( fNewY < vHalfCornerOpposite.y && fNewYOpposite < vHalfCornerOpposite.y ) {
			return false;
		}
		
		if( fNewY > vHalfCorner.y && fNewYOpposite > vHalfCorner.y ) {
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Gets distance from a point which inside a rectangle to the edge of the rectangle, along the given angle
	/// </summary>
	/// <returns>The distance from point inside rectangle to edge of rectangle at angle from point.</returns>
	/// <param name="vPointInsideRectangle">the point to calculate from</param>
	/// <param name="fLeft">the left edge of the rectangle</param>
	/// <param name="fTop">the top edge of the rectangle</param>
	/// <param name="fRight">the right edge of the rectangle</param>
	/// <param name="fBottom">the bottom edge of the rectangle</param>
	/// <param name="fAngleFromPoint_Deg">the angle from the point in degrees</param>
	public static float GetDistanceFromPointInsideRectangleToEdgeOfRectangleAtAngleFromPoint( 
		Vector2 vPointInsideRectangle, float fLeft, float fTop, float fRight, float fBottom ,
		float fAngleFromPoint_Deg ) {
		
		// Normalised to [0,360) so the quadrant tests below cover every input.
		fAngleFromPoint_Deg = Math.GetAngleBetween0And360(fAngleFromPoint_Deg);		// make sure the angle is within bounds

		// Because the initial container is constructed to look like the main view in two parts, we need to compute the distance in two cases.
		float fAdditionalDistanceToEdgeFromVerticalBounds;
		float fAdditionalDistanceToEdgeFromHorizontalBounds;
		// 0 degrees points toward fTop and the angle turns toward fRight. Exactly 90 or 270 is
		// parallel to the top and bottom edges, so that distance is treated as infinite.
		if( fAngleFromPoint_Deg < 90.0f || fAngleFromPoint_Deg > 270.0f ) {
			fAdditionalDistanceToEdgeFromVerticalBounds = -( fTop - vPointInsideRectangle.y ) / Mathf.Cos( fAngleFromPoint_Deg * Mathf.Deg2Rad );
		}
		else if( fAngleFromPoint_Deg > 90.0f && fAngleFromPoint_Deg < 270.0f ) {
			fAdditionalDistanceToEdgeFromVerticalBounds = -( vPointInsideRectangle.y - fBottom ) / Mathf.Cos( ( 180.0f - fAngleFromPoint_Deg ) * Mathf.Deg2Rad );
		}
		else {
			//infinitely far away if it's exact line.
			fAdditionalDistanceToEdgeFromVerticalBounds = float.MaxValue;
		}
		
		if( fAngleFromPoint_Deg > 0.0f && fAngleFromPoint_Deg < 180.0f ) {
			fAdditionalDistanceToEdgeFromHorizontalBounds = ( fRight - vPointInsideRectangle.x ) / Mathf.Sin( fAngleFromPoint_Deg * Mathf.Deg2Rad );
		}
		else if( fAngleFromPoint_Deg > 180.0f && fAngleFromPoint_Deg < 360.0f ) {
			fAdditionalDistanceToEdgeFromHorizontalBounds = ( vPointInsideRectangle.x - fLeft ) / Mathf.Sin( ( fAngleFromPoint_Deg - 180.0f ) * Mathf.Deg2Rad );
		}
		else {
			//infinitely far away if it's exact line.
			fAdditionalDistanceToEdgeFromHorizontalBounds = float.MaxValue;
		}
		
		// The ray leaves through whichever edge it reaches first, e.g. a point 3 below top and 4
		// left of right at 45 degrees gives min(4.24, 5.66) = 4.24.
		return Mathf.Min( fAdditionalDistanceToEdgeFromHorizontalBounds, fAdditionalDistanceToEdgeFromVerticalBounds );
	}
}
}
