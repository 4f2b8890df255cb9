using UnityEngine;

namespace RALREVAN
{
	public static class Extensions_Vectors
	{
		public static Vector2 ToV2(this Vector2i v)
		{
			return new Vector2(v.x, v.y);
		}

		public static Vector2 ToV2F(this Vector2i v)
		{
			return v.ToV2();
		}

		/// <summary>
		/// Each component is truncated toward zero, as new Vector2i(Vector2) does.
		/// </summary>
		public static Vector2i ToV2I(this Vector2 v)
		{
			return new Vector2i(v);
		}

		public static float GetMagnitude(this Vector2i v)
		{
			return v.ToV2().magnitude;
		}

		public static Vector2 GetRoundedVector(this Vector2 v)
		{
			return new Vector2(Mathf.Round(v.x), Mathf.Round(v.y));
		}

		/// <summary>
		/// Each component held between the bounds that are given.
		/// </summary>
		public static Vector2 GetClampedVector(this Vector2 v, Vector2? vMin, Vector2? vMax = null)
		{
			if (vMin.HasValue)
			{
				v = Vector2.Max(v, vMin.Value);
			}
			if (vMax.HasValue)
			{
				v = Vector2.Min(v, vMax.Value);
			}
			return v;
		}

		/// <summary>
		/// The component-wise product.
		/// </summary>
		public static Vector2 GetProduct(this Vector2 v, Vector2 vOther)
		{
			return new Vector2(v.x * vOther.x, v.y * vOther.y);
		}

		public static Vector2 GetInterpolatedVectorPosition(this Vector2 vStart, Vector2 vEnd, float fRatio, bool bClamp = true)
		{
			return Util.Math.GetInterpolatedVectorPosition(vStart, vEnd, fRatio, bClamp);
		}

		/// <summary>
		/// The position as an offset from the given anchor of another treatment context, in the
		/// same orientation.
		/// </summary>
		public static Vector2 RelativeTo(this Vector2 vPosition, string strContainerContext, PositionAnchor eContainerAnchor, bool bIsLandscape)
		{
			return vPosition - TreatmentSpecManager.Get.GetPosition(strContainerContext, eContainerAnchor, bIsLandscape).Value;
		}

		public static WB.Vector2Data WriteData(this Vector2 v)
		{
			WB.Vector2Data pData = new WB.Vector2Data();
			pData.X = v.x;
			pData.Y = v.y;
			return pData;
		}

		public static WB.Vector2iData WriteData(this Vector2i v)
		{
			WB.Vector2iData pData = new WB.Vector2iData();
			pData.X = v.x;
			pData.Y = v.y;
			return pData;
		}

		/// <summary>
		/// Sets the vector from the saved data; a missing message leaves it as it is.
		/// </summary>
		public static void ReadData(this ref Vector2 v, WB.Vector2Data pData)
		{
			if (pData != null)
			{
				v = new Vector2(pData.X, pData.Y);
			}
		}

		/// <summary>
		/// True when rect lies inside rectBounds. Otherwise vOverlap is how far the bounds' edge
		/// lies from the rect's on each axis; adding it moves the rect back inside, and subtracting
		/// it moves a view onto the rect.
		/// </summary>
		public static bool IsWithinBounds(this Rect rect, Rect rectBounds, out Vector2 vOverlap)
		{
			vOverlap = new Vector2(GetOverlap(rect.xMin, rect.xMax, rectBounds.xMin, rectBounds.xMax), GetOverlap(rect.yMin, rect.yMax, rectBounds.yMin, rectBounds.yMax));
			return vOverlap == Vector2.zero;
		}

		private static float GetOverlap(float fMin, float fMax, float fBoundsMin, float fBoundsMax)
		{
			if (fMax > fBoundsMax)
			{
				return fBoundsMax - fMax;
			}
			if (fMin < fBoundsMin)
			{
				return fBoundsMin - fMin;
			}
			return 0.0f;
		}
	}
}
