using System;
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.Util
{
	/// <summary>
	/// Interpolation, easing, angles, random picks and small vector helpers shared by every layer.
	/// Angles are in degrees unless the name says otherwise; RotateVector takes radians.
	/// </summary>
	public static class Math
	{
		public enum SinusoidShape
		{
			NONE,
			Accel,
			Decel,
			AccelAndDecel,
		}

		/// <summary>
		/// Base for anything picked by GetRandomIndexForWeightedObjects; a weight of 0 is never
		/// picked.
		/// </summary>
		public class WeightedObject
		{
			public int Weight;
		}

		// ----------------------------------------------------------------
		// Interpolation
		// ----------------------------------------------------------------
		public static float GetInterpolatedValue(float fStart, float fEnd, float fRatio, bool bClamp = true)
		{
			if (bClamp)
			{
				fRatio = GetClampedValue_0To1(fRatio);
			}
			return fStart + (fEnd - fStart) * fRatio;
		}

		public static double GetInterpolatedValue(double dStart, double dEnd, double dRatio, bool bClamp = true)
		{
			if (bClamp)
			{
				dRatio = dRatio < 0.0 ? 0.0 : (dRatio > 1.0 ? 1.0 : dRatio);
			}
			return dStart + (dEnd - dStart) * dRatio;
		}

		/// <summary>
		/// Maps fInput from [fInputStart, fInputEnd] onto [fStart, fEnd].
		/// </summary>
		public static float GetInterpolatedValue(float fStart, float fEnd, float fInputStart, float fInputEnd, float fInput, bool bClamp = true)
		{
			float fRatio = fInputEnd == fInputStart ? 1.0f : (fInput - fInputStart) / (fInputEnd - fInputStart);
			return GetInterpolatedValue(fStart, fEnd, fRatio, bClamp);
		}

		public static Vector2 GetInterpolatedVectorPosition(Vector2 vStart, Vector2 vEnd, float fRatio, bool bClamp = true)
		{
			return new Vector2(GetInterpolatedValue(vStart.x, vEnd.x, fRatio, bClamp), GetInterpolatedValue(vStart.y, vEnd.y, fRatio, bClamp));
		}

		public static Vector3 GetInterpolatedVectorPosition(Vector3 vStart, Vector3 vEnd, float fRatio, bool bClamp = true)
		{
			return new Vector3(GetInterpolatedValue(vStart.x, vEnd.x, fRatio, bClamp), GetInterpolatedValue(vStart.y, vEnd.y, fRatio, bClamp), GetInterpolatedValue(vStart.z, vEnd.z, fRatio, bClamp));
		}

		public static float GetClampedValue_0To1(float fValue)
		{
			return fValue < 0.0f ? 0.0f : (fValue > 1.0f ? 1.0f : fValue);
		}

		// ----------------------------------------------------------------
		// Easing
		// ----------------------------------------------------------------
		/// <summary>
		/// Raises the ratio to fExponent, then eases it: Accel starts slow, Decel ends slow,
		/// AccelAndDecel does both. 0 maps to 0 and 1 to 1.
		/// </summary>
		public static float MapToSinusoid(float fRatio, float fExponent, SinusoidShape eShape = SinusoidShape.NONE)
		{
			return (float)MapToSinusoid((double)fRatio, fExponent, eShape);
		}

		public static double MapToSinusoid(double dRatio, double dExponent, SinusoidShape eShape = SinusoidShape.NONE)
		{
			return MapToSinusoid(dRatio, dExponent, eShape == SinusoidShape.Accel || eShape == SinusoidShape.AccelAndDecel, eShape == SinusoidShape.Decel || eShape == SinusoidShape.AccelAndDecel);
		}

		public static float MapToSinusoid(float fRatio, float fExponent, bool bAccel, bool bDecel)
		{
			return (float)MapToSinusoid((double)fRatio, fExponent, bAccel, bDecel);
		}

		public static double MapToSinusoid(double dRatio, double dExponent, bool bAccel, bool bDecel)
		{
			double dValue = System.Math.Pow(dRatio < 0.0 ? 0.0 : (dRatio > 1.0 ? 1.0 : dRatio), dExponent);
			if (bAccel && bDecel)
			{
				return 0.5 - 0.5 * System.Math.Cos(dValue * System.Math.PI);
			}
			if (bAccel)
			{
				return 1.0 - System.Math.Cos(dValue * System.Math.PI * 0.5);
			}
			if (bDecel)
			{
				return System.Math.Sin(dValue * System.Math.PI * 0.5);
			}
			return dValue;
		}

		/// <summary>
		/// Rises from 0 at 0 to fPeakY at fPeakX, then settles back to 1 at 1, so a peak above 1
		/// overshoots and bounces back.
		/// </summary>
		public static float PositionOnParabola(float fRatio, float fPeakX, float fPeakY)
		{
			return (float)PositionOnParabola((double)fRatio, fPeakX, fPeakY);
		}

		public static double PositionOnParabola(double dRatio, double dPeakX, double dPeakY)
		{
			if (dRatio <= dPeakX)
			{
				double dFromPeak = (dPeakX - dRatio) / dPeakX;
				return dPeakY * (1.0 - dFromPeak * dFromPeak);
			}
			double dPastPeak = (dRatio - dPeakX) / (1.0 - dPeakX);
			return dPeakY - (dPeakY - 1.0) * dPastPeak * dPastPeak;
		}

		/// <summary>
		/// With bHill, goes from fStart up to fPeak at the half and back to fStart at 1; otherwise
		/// it rises from fStart to fPeak, slowing down at the end.
		/// </summary>
		public static float PositionOnParabola(float fStart, float fPeak, bool bHill, float fRatio)
		{
			float fShape = bHill ? 4.0f * fRatio * (1.0f - fRatio) : 1.0f - (1.0f - fRatio) * (1.0f - fRatio);
			return fStart + (fPeak - fStart) * fShape;
		}

		/// <summary>
		/// Output through the points (fInput0, fOutput0), (fInput1, fOutput1), (fInput2, fOutput2),
		/// each step between them taken on a straight line, held at the first and last outputs
		/// outside them.
		/// </summary>
		public static float PositionOnInvertedExponential(float fInput, float fInput0, float fOutput0, float fInput1, float fOutput1, float fInput2, float fOutput2)
		{
			if (fInput <= fInput1)
			{
				return GetInterpolatedValue(fOutput0, fOutput1, fInput0, fInput1, fInput, true);
			}
			return GetInterpolatedValue(fOutput1, fOutput2, fInput1, fInput2, fInput, true);
		}

		public static void IncrementThisByTo(ref float fValue, float fBy, float fTo)
		{
			fValue = Mathf.Min(fValue + fBy, fTo);
		}

		public static void IncrementThisByTo(ref double dValue, double dBy, double dTo)
		{
			dValue = System.Math.Min(dValue + dBy, dTo);
		}

		public static void DecrementThisByTo(ref float fValue, float fBy, float fTo)
		{
			fValue = Mathf.Max(fValue - fBy, fTo);
		}

		public static void DecrementThisByTo(ref double dValue, double dBy, double dTo)
		{
			dValue = System.Math.Max(dValue - dBy, dTo);
		}

		/// <summary>
		/// Moves fValue toward fTo by at most fBy, from either side.
		/// </summary>
		public static void SeekThisByTo(ref float fValue, float fBy, float fTo)
		{
			if (fValue < fTo)
			{
				IncrementThisByTo(ref fValue, fBy, fTo);
			}
			else
			{
				DecrementThisByTo(ref fValue, fBy, fTo);
			}
		}

		// ----------------------------------------------------------------
		// Rounding and comparing
		// ----------------------------------------------------------------
		/// <summary>
		/// Rounds to the nearest multiple of fStep, e.g. 0.43 with 0.05 gives 0.45.
		/// </summary>
		public static float Round(float fValue, float fStep)
		{
			return Mathf.Round(fValue / fStep) * fStep;
		}

		public static double Round_CloserToZero(double dValue)
		{
			return System.Math.Truncate(dValue);
		}

		public static double Round_FartherFromZero(double dValue)
		{
			return dValue < 0.0 ? System.Math.Floor(dValue) : System.Math.Ceiling(dValue);
		}

		public static int ConvertToInt(string strValue)
		{
			return int.Parse(strValue);
		}

		private const float k_fEpsilon = 0.0001f;

		public static bool AreValuesClose(float fValue1, float fValue2)
		{
			return Mathf.Abs(fValue1 - fValue2) < k_fEpsilon;
		}

		public static bool SafeEquals(Vector2 v1, Vector2 v2)
		{
			return AreValuesClose(v1.x, v2.x) && AreValuesClose(v1.y, v2.y);
		}

		public static int NumberOfSetBits(int iValue)
		{
			uint uValue = (uint)iValue;
			int iCount = 0;
			while (uValue != 0)
			{
				iCount += (int)(uValue & 1);
				uValue >>= 1;
			}
			return iCount;
		}

		public static void Swap<T>(ref T a, ref T b)
		{
			T temp = a;
			a = b;
			b = temp;
		}

		public static void SwapComponents(ref Vector2i v, bool bSwap)
		{
			if (bSwap)
			{
				v = new Vector2i(v.y, v.x);
			}
		}

		public static void SwapComponents(ref Vector2 v, bool bSwap)
		{
			if (bSwap)
			{
				v = new Vector2(v.y, v.x);
			}
		}

		// ----------------------------------------------------------------
		// Angles and vectors
		// ----------------------------------------------------------------
		/// <summary>
		/// Counterclockwise from +X: (1,0) is 0 and (0,1) is 90.
		/// </summary>
		public static float ConvertVectorToAngleInDegrees(Vector2 vDirection)
		{
			return Mathf.Atan2(vDirection.y, vDirection.x) * Mathf.Rad2Deg;
		}

		public static Vector2 ConvertAngleInDegreesToVector(float fAngle)
		{
			float fRadians = fAngle * Mathf.Deg2Rad;
			return new Vector2(Mathf.Cos(fRadians), Mathf.Sin(fRadians));
		}

		public static float GetAngleBetween0And360(float fAngle)
		{
			fAngle %= 360.0f;
			return fAngle < 0.0f ? fAngle + 360.0f : fAngle;
		}

		public static float GetAngleBetweenNeg180And180(float fAngle)
		{
			fAngle = GetAngleBetween0And360(fAngle);
			return fAngle > 180.0f ? fAngle - 360.0f : fAngle;
		}

		/// <summary>
		/// Rotates counterclockwise by fRadians.
		/// </summary>
		public static void RotateVector(ref Vector2 v, float fRadians)
		{
			float fCos = Mathf.Cos(fRadians);
			float fSin = Mathf.Sin(fRadians);
			v = new Vector2(v.x * fCos - v.y * fSin, v.x * fSin + v.y * fCos);
		}

		public static void RotateVectorAroundZ(ref Vector2 v, float fRadians)
		{
			RotateVector(ref v, fRadians);
		}

		public static void CapMagnitude(ref Vector2 v, float fMaxMagnitude)
		{
			float fMagnitude = v.magnitude;
			if (fMagnitude > fMaxMagnitude)
			{
				v = v * (fMaxMagnitude / fMagnitude);
			}
		}

		public static Vector2 GetDisplacementFromV1ToV2(ref Vector2 v1, ref Vector2 v2)
		{
			return v2 - v1;
		}

		public static Vector2 GetUnitVectorFromV1ToV2(ref Vector2 v1, ref Vector2 v2)
		{
			float fMagnitude;
			return GetUnitVectorFromV1ToV2(ref v1, ref v2, out fMagnitude);
		}

		public static Vector2 GetUnitVectorFromV1ToV2(ref Vector2 v1, ref Vector2 v2, out float fMagnitude)
		{
			Vector2 vDisplacement = v2 - v1;
			fMagnitude = vDisplacement.magnitude;
			return fMagnitude > 0.0f ? vDisplacement / fMagnitude : Vector2.zero;
		}

		/// <summary>
		/// True when vPoint lies to the right of the line walked from vLine1 to vLine2.
		/// </summary>
		public static bool IsPointOnRightSideOfLine(Vector2 vPoint, Vector2 vLine1, Vector2 vLine2)
		{
			Vector2 vLine = vLine2 - vLine1;
			Vector2 vToPoint = vPoint - vLine1;
			return vLine.x * vToPoint.y - vLine.y * vToPoint.x < 0.0f;
		}

		/// <summary>
		/// vSize is centred on vCenter.
		/// </summary>
		public static bool IsVectorWithinAABB(Vector2 vPoint, Vector2 vCenter, Vector2 vSize)
		{
			return Mathf.Abs(vPoint.x - vCenter.x) <= vSize.x * 0.5f && Mathf.Abs(vPoint.y - vCenter.y) <= vSize.y * 0.5f;
		}

		public static bool GetRayToLineSegmentIntersection(Vector2 vRayOrigin, Vector2 vRayDirection, Vector2 vSegment1, Vector2 vSegment2, out Vector2 vHitPoint)
		{
			vHitPoint = Vector2.zero;
			Vector2 vSegment = vSegment2 - vSegment1;
			float fDenominator = vRayDirection.x * vSegment.y - vRayDirection.y * vSegment.x;
			if (fDenominator == 0.0f)
			{
				return false;
			}
			Vector2 vToSegment = vSegment1 - vRayOrigin;
			float fRayDistance = (vToSegment.x * vSegment.y - vToSegment.y * vSegment.x) / fDenominator;
			float fSegmentRatio = (vToSegment.x * vRayDirection.y - vToSegment.y * vRayDirection.x) / fDenominator;
			if (fRayDistance < 0.0f || fSegmentRatio < 0.0f || fSegmentRatio > 1.0f)
			{
				return false;
			}
			vHitPoint = vRayOrigin + vRayDirection * fRayDistance;
			return true;
		}

		// ----------------------------------------------------------------
		// Motion
		// ----------------------------------------------------------------
		/// <summary>
		/// The rate of change between the two speeds over fTime, always positive.
		/// </summary>
		public static float CalculateAcceleration(float fSpeed1, float fSpeed2, float fTime)
		{
			return Mathf.Abs(fSpeed1 - fSpeed2) / fTime;
		}

		/// <summary>
		/// The distance covered in fTime starting at fSpeed while slowing by fDeceleration.
		/// </summary>
		public static float CalculateDistance(float fSpeed, float fTime, float fDeceleration)
		{
			return fSpeed * fTime - 0.5f * fDeceleration * fTime * fTime;
		}

		// ----------------------------------------------------------------
		// Random
		// ----------------------------------------------------------------
		private static System.Random s_pRandom = new System.Random();

		/// <summary>
		/// Both ends are included.
		/// </summary>
		public static int GetRandomValueInRange(int iMin, int iMax)
		{
			return s_pRandom.Next(iMin, iMax + 1);
		}

		public static float GetRandomValueInRange(float fMin, float fMax)
		{
			return fMin + (float)s_pRandom.NextDouble() * (fMax - fMin);
		}

		/// <summary>
		/// fChance is between 0 (never) and 1 (always).
		/// </summary>
		public static bool Chance(float fChance)
		{
			return (float)s_pRandom.NextDouble() < fChance;
		}

		public static bool CoinFlip()
		{
			return Chance(0.5f);
		}

		/// <summary>
		/// Returns -1 when the weights add up to nothing.
		/// </summary>
		public static int GetRandomIndexForWeights(IList<float> lst_fWeights)
		{
			float fTotal = 0.0f;
			for (int i = 0; i < lst_fWeights.Count; ++i)
			{
				fTotal += lst_fWeights[i];
			}
			if (fTotal <= 0.0f)
			{
				return -1;
			}
			float fRoll = GetRandomValueInRange(0.0f, fTotal);
			for (int i = 0; i < lst_fWeights.Count; ++i)
			{
				if (lst_fWeights[i] <= 0.0f)
				{
					continue;
				}
				fRoll -= lst_fWeights[i];
				if (fRoll < 0.0f)
				{
					return i;
				}
			}
			// A roll of exactly the total lands on the last weighted entry.
			for (int i = lst_fWeights.Count - 1; i >= 0; --i)
			{
				if (lst_fWeights[i] > 0.0f)
				{
					return i;
				}
			}
			return -1;
		}

		public static int GetRandomIndexForWeights(IList<int> lst_iWeights)
		{
			List<float> lst_fWeights = new List<float>(lst_iWeights.Count);
			for (int i = 0; i < lst_iWeights.Count; ++i)
			{
				lst_fWeights.Add(lst_iWeights[i]);
			}
			return GetRandomIndexForWeights(lst_fWeights);
		}

		/// <summary>
		/// Objects that delIsEligible turns down are not picked. Returns -1 when nothing can be.
		/// </summary>
		public static int GetRandomIndexForWeightedObjects<T>(List<T> lst_pObjects, Func<T, bool> delIsEligible = null) where T : WeightedObject
		{
			List<float> lst_fWeights = new List<float>(lst_pObjects.Count);
			foreach (T pObject in lst_pObjects)
			{
				lst_fWeights.Add(delIsEligible == null || delIsEligible(pObject) ? pObject.Weight : 0.0f);
			}
			return GetRandomIndexForWeights(lst_fWeights);
		}

		public static T GetRandomKeyForWeights<T>(Dictionary<T, float> dct_Weights)
		{
			List<T> lst_Keys = new List<T>(dct_Weights.Keys);
			List<float> lst_fWeights = new List<float>(dct_Weights.Values);
			int iIndex = GetRandomIndexForWeights(lst_fWeights);
			return iIndex < 0 ? default(T) : lst_Keys[iIndex];
		}

		public static T GetRandomKeyForWeights<T>(Dictionary<T, int> dct_Weights)
		{
			List<T> lst_Keys = new List<T>(dct_Weights.Keys);
			int iIndex = GetRandomIndexForWeights(new List<int>(dct_Weights.Values));
			return iIndex < 0 ? default(T) : lst_Keys[iIndex];
		}
	}
}
