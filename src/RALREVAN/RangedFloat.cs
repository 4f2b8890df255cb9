/*
 * A min/max pair with a containment check, random picks and sub-ranges. ToString joins the two
 * ends in one of four formats. Nothing keeps Min at or below Max.
 */
using UnityEngine;
using System;

using RALREVAN.Util;

namespace RALREVAN
{
	public class RangedFloat
	{
		public RangedFloat()
		{
			
		}
		
		public RangedFloat(float fMin, float fMax)
		{
			m_fMin=fMin;
			m_fMax=fMax;
		}
		
		public float Min
		{
			get{ return m_fMin; }
			set {m_fMin = value; }
		}
		
		public float Max
		{
			get{ return m_fMax; }
			set {m_fMax = value; }
		}

		public enum DisplayFormatType
		{
			HyphenSeparator_NoSpaces,
			HyphenSeparator_WithSpaces,
			
			CommaSeparator_NoSpaces,
			CommaSeparator_WithSpaces,
		}
		
		public DisplayFormatType DisplayFormat
		{
			get{ return m_eDisplayFormat; }
			set {m_eDisplayFormat=value;}
		}
		
		
		public void SetRange(float fMin, float fMax)
		{
			m_fMin=fMin;
			m_fMax=fMax;
		}

		public bool IsValueWithinRange(float fValue)
		{
			// When Min is greater than Max, no value is inside the range.
			return m_fMin<=fValue && fValue<=m_fMax;
		}

		public float GetRandomValue()
		{
			return RALREVAN.Util.Math.GetRandomValueInRange(m_fMin,m_fMax);
		}

		public int GetRandomValueRoundedToInt()
		{
			return Mathf.RoundToInt(RALREVAN.Util.Math.GetRandomValueInRange(m_fMin,m_fMax));
		}
		
		/// <summary>
		/// Returns a range fSizeRatio times as wide. fProgressWithinRange slides it from the start
		/// (0) to the end (1) of this range. For 0–10, a size of 0.2 and progress of 0.5 give 4–6.
		/// </summary>
		public RangedFloat GetPortionRange(float fSizeRatio, float fProgressWithinRange)
		{
			float fRange=m_fMax - m_fMin;
			float fNewRange=fRange * fSizeRatio;
			float fNewMin=m_fMin + (fRange - fNewRange)*fProgressWithinRange;

			return new RangedFloat(fNewMin, fNewMin+fNewRange);
		}
		
		public override string ToString()
		{
			// The default format is HyphenSeparator_NoSpaces, the enum's zero value. Any undefined
			// value returns an empty string.
			switch(m_eDisplayFormat)
			{
			case DisplayFormatType.HyphenSeparator_NoSpaces:
				return m_fMin.ToString() + "-"  + m_fMax.ToString();
			case DisplayFormatType.HyphenSeparator_WithSpaces:
				return m_fMin.ToString() + " - "  + m_fMax.ToString();
				
			case DisplayFormatType.CommaSeparator_NoSpaces:
				return m_fMin.ToString() + ","  + m_fMax.ToString();
			case DisplayFormatType.CommaSeparator_WithSpaces:
				return m_fMin.ToString() + " , "  + m_fMax.ToString();
			}
			
			return string.Empty;
		}
		
		
		[SerializeField]
		private float m_fMin;
		
		[SerializeField]
		private float m_fMax;
		
		[SerializeField]
		private DisplayFormatType m_eDisplayFormat;
	}
}
