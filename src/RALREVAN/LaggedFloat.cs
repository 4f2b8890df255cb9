/*
 * Keeps a target value (TrueValue) and a second value (LaggedValue) that Update moves toward it
 * over time. In rate mode each Update moves the lagged value at the larger of distance/CatchupTime
 * and MinRate per second, stopping exactly on the target. In fixed-time mode, entered only through
 * SetTrueValueAndFixedCatchupTime, the lagged value waits out a delay and then is interpolated
 * from where it started to the target over a set duration, shaped by a sinusoid mapping and an
 * optional parabola. SerializeTo and DeserializeFrom copy every field of both modes through the
 * nested JSONSpec.
 */
using UnityEngine;
using RALREVAN.Util;

namespace RALREVAN
{
	public class LaggedFloat : Serializable
	{
		/// <summary>
		/// Both values start equal, so a new instance is already caught up.
		/// </summary>
		public LaggedFloat(float fValue,float fMinRate, float fCatchupTime)
		{
			m_fTrueValue=fValue;
			m_fLaggedValue=fValue;
			m_fMinRate=fMinRate;
			m_fCatchupTime=fCatchupTime;
		}
		
		public LaggedFloat(float fValue)
		{
			m_fTrueValue=fValue;
			m_fLaggedValue=fValue;
		}
		
		public LaggedFloat()
		{
		}
		
		/// <summary>
		/// Setting this or any of the other three properties turns fixed-time mode off, so the next
		/// Update works in rate mode.
		/// </summary>
		public float CatchupTime
		{
			get
			{
				return m_fCatchupTime;
			}
			set
			{
				m_fCatchupTime=value;
				m_bIsFixedTimeMode=false;
			}
		}

		public float MinRate
		{
			get
			{
				return m_fMinRate;
			}
			set
			{
				m_fMinRate=value;
				m_bIsFixedTimeMode=false;
			}
		}

		public float TrueValue
		{
			get
			{
				return m_fTrueValue;
			}
			set
			{
				m_fTrueValue=value;
				m_bIsFixedTimeMode=false;
			}
		}

		public float LaggedValue
		{
			get
			{
				return m_fLaggedValue;
			}
			set
			{
				m_fLaggedValue=value;
				m_bIsFixedTimeMode=false;
			}
		}


		public void SerializeTo(JSON_Base jBaseValue)
		{
			// The explicit cast throws InvalidCastException unless the object passed in is a
			// JSONSpec.
			var jsonSpec=(JSONSpec) jBaseValue;

			jsonSpec.TrueValue=m_fTrueValue;
			jsonSpec.LaggedValue=m_fLaggedValue;
			jsonSpec.MinRate=m_fMinRate;
			jsonSpec.CatchupTime=m_fCatchupTime;

			jsonSpec.IsFixedMode=m_bIsFixedTimeMode;
			jsonSpec.FixedMode_Progress=m_fFixedMode_Progress;
			jsonSpec.FixedMode_Speed=m_fFixedMode_Speed;
			jsonSpec.FixedMode_InitialValue=m_fFixedMode_InitialValue;
			jsonSpec.FixedMode_Delay=m_fFixedMode_Delay;
			jsonSpec.FixedMode_SinusoidShape=m_eFixedMode_SinusoidShape;
			jsonSpec.FixedMode_Exponent=m_fFixedMode_Exponent;
			jsonSpec.FixedMode_ParabolicBounceX=m_fFixedMode_ParabolicBounceX;
			jsonSpec.FixedMode_ParabolicBounceY=m_fFixedMode_ParabolicBounceY;
		}

		/// <summary>
		/// Restores the fixed-mode fields as well, so a transition that was saved part-way carries
		/// on from the same progress and delay.
		/// </summary>
		public void DeserializeFrom(JSON_Base jBaseValue)
		{
			var jsonSpec=(JSONSpec) jBaseValue;

			m_fTrueValue=jsonSpec.TrueValue;
			m_fLaggedValue=jsonSpec.LaggedValue;
			m_fMinRate=jsonSpec.MinRate;
			m_fCatchupTime=jsonSpec.CatchupTime;

			m_bIsFixedTimeMode=jsonSpec.IsFixedMode;
			m_fFixedMode_Progress=jsonSpec.FixedMode_Progress;
			m_fFixedMode_Speed=jsonSpec.FixedMode_Speed;
			m_fFixedMode_InitialValue=jsonSpec.FixedMode_InitialValue;
			m_fFixedMode_Delay=jsonSpec.FixedMode_Delay;
			m_eFixedMode_SinusoidShape=jsonSpec.FixedMode_SinusoidShape;
			m_fFixedMode_Exponent=jsonSpec.FixedMode_Exponent;
			m_fFixedMode_ParabolicBounceX=jsonSpec.FixedMode_ParabolicBounceX;
			m_fFixedMode_ParabolicBounceY=jsonSpec.FixedMode_ParabolicBounceY;
		}
		
		/// <summary>
		/// Returns false when nothing moved: while a fixed-mode delay is still running, or when the
		/// two values are already equal.
		/// </summary>
		public bool Update(float fDeltaTime)
		{
			if(m_bIsFixedTimeMode)
			{
				// The delay is counted down first; while it stays positive the lagged value is
				// left alone.
				RALREVAN.Util.Math.DecrementThisByTo(ref m_fFixedMode_Delay,fDeltaTime,0.0f);
				if(m_fFixedMode_Delay>0)
				{
					return false;
				}

				
				// Speed is 1/fTime, so progress reaches 1 after fTime seconds of updates; with
				// fTime 2 and fDeltaTime 0.5 it goes up by 0.25 each update.
				RALREVAN.Util.Math.IncrementThisByTo(ref m_fFixedMode_Progress,m_fFixedMode_Speed * fDeltaTime,1.0f);
				// On completion the lagged value is set to exactly the target and fixed mode ends,
				// so later updates use rate mode and return false.
				if(m_fFixedMode_Progress==1.0f)
				{
					m_fLaggedValue=m_fTrueValue;
					m_bIsFixedTimeMode=false;
				}
				else
				{
					float fInterpratio;
					fInterpratio=m_fFixedMode_Progress;
					fInterpratio=RALREVAN.Util.Math.MapToSinusoid(m_fFixedMode_Progress,m_fFixedMode_Exponent,m_eFixedMode_SinusoidShape);
					// A BounceX of 1, the default in SetTrueValueAndFixedCatchupTime, skips the
					// parabola step.
					if(m_fFixedMode_ParabolicBounceX!=1)
					{
						fInterpratio=RALREVAN.Util.Math.PositionOnParabola(fInterpratio, m_fFixedMode_ParabolicBounceX, m_fFixedMode_ParabolicBounceY);
					}

					// Interpolates from the value captured when the transition began, not from the
					// current lagged value.
					m_fLaggedValue=RALREVAN.Util.Math.GetInterpolatedValue(m_fFixedMode_InitialValue,m_fTrueValue, fInterpratio, false);
				}
				
				return true;
			}

			// A CatchupTime of zero makes the lagged value jump to the target in a single update.
			if(m_fCatchupTime==0.0f)
			{
				if(m_fTrueValue==m_fLaggedValue)
				{
					return false;
				}

				m_fLaggedValue=m_fTrueValue;
				return true;
			}
			
			if(m_fTrueValue>m_fLaggedValue)
			{
				// The proportional part shrinks as the gap closes and MinRate sets a floor. With a
				// target of 10, a lagged value of 0, CatchupTime 2, MinRate 1 and fDeltaTime 0.1,
				// the rate is max(5,1)=5 and the step is 0.5. Once the gap is 1, the rate is
				// max(0.5,1)=1.
				float fCatchupRate=Mathf.Max(Mathf.Abs(m_fTrueValue - m_fLaggedValue) / m_fCatchupTime, m_fMinRate);
				m_fLaggedValue+=fCatchupRate * fDeltaTime;
				
				// Clamping stops an overshoot, so the values end up exactly equal and the next
				// Update returns false.
				m_fLaggedValue=Mathf.Min(m_fLaggedValue, m_fTrueValue);
				
				return true;
			}
			else if(m_fTrueValue<m_fLaggedValue)
			{
				// Same as the rising case, with the step subtracted and clamped from below.
				float fCatchupRate=Mathf.Max(Mathf.Abs(m_fTrueValue - m_fLaggedValue) / m_fCatchupTime, m_fMinRate);
				m_fLaggedValue-=fCatchupRate * fDeltaTime;
				
				m_fLaggedValue=Mathf.Max(m_fLaggedValue, m_fTrueValue);
				
				return true;
			}

			return false;
		}

		/// <summary>
		/// A positive time or delay starts fixed mode; otherwise the lagged value is set to the
		/// target and CatchupTime becomes 0. TrueValue is assigned first, through the property,
		/// which turns fixed mode off before it is turned back on. MinRate is then computed from
		/// the new gap: going from 0 to 10 with fTime 2 gives a MinRate of 5 and a Speed of 0.5. If
		/// fixed mode is later cleared, rate mode goes on at that MinRate.
		/// </summary>
		public void SetTrueValueAndFixedCatchupTime(float fTrueValue, float fTime, float fDelay=0, RALREVAN.Util.Math.SinusoidShape eSinusoidShape=RALREVAN.Util.Math.SinusoidShape.NONE, float fExponent=1.0f, float fParabolicBounceX=1.0f, float fParabolicBounceY=1.0f)
		{
			if(fTime>0 || fDelay>0)
			{
				TrueValue=fTrueValue;
				m_fMinRate=(fTime>0)? Mathf.Abs(m_fLaggedValue-m_fTrueValue) / fTime : float.MaxValue;
				m_fCatchupTime=float.MaxValue;

				m_bIsFixedTimeMode=true;
				m_fFixedMode_Speed=(fTime>0)? 1.0f / fTime : float.MaxValue;
				// The transition starts from whatever the lagged value is now, even part-way
				// through an earlier one.
				m_fFixedMode_InitialValue=m_fLaggedValue;
				m_fFixedMode_Progress=0.0f;
				m_fFixedMode_Delay=fDelay;

				m_eFixedMode_SinusoidShape=eSinusoidShape;
				m_fFixedMode_Exponent=fExponent;
				m_fFixedMode_ParabolicBounceX=fParabolicBounceX;
				m_fFixedMode_ParabolicBounceY=fParabolicBounceY;
			}
			else
			{
				TrueValue=fTrueValue;
				LaggedValue=fTrueValue;
				m_fMinRate=0;
				m_fCatchupTime=0;
				m_bIsFixedTimeMode=false;
			}
		}

		/// <summary>
		/// Picks a duration from the size of the change, then starts a fixed transition with no
		/// delay. Gaps at or above fMinAmountForMaxTime take fMaxTime. Smaller gaps pass their
		/// ratio to the interpolation between fMinTime and fMaxTime: a gap of 5 against 10 gives a
		/// ratio of 0.5. If fMinAmountForMaxTime is 0, no gap is below it, so fMaxTime is always
		/// used.
		/// </summary>
		public void SetTrueValueAndFixedCatchupTime(float fTrueValue, float fMinTime, float fMaxTime, float fMinAmountForMaxTime)
		{
			float fAmount=Mathf.Abs(fTrueValue - m_fLaggedValue);
			float fChosenTime=fMaxTime;
			
			if(fAmount<fMinAmountForMaxTime)
			{
				float fRatio=fAmount/fMinAmountForMaxTime;
				fChosenTime=RALREVAN.Util.Math.GetInterpolatedValue(fMinTime, fMaxTime, fRatio, true);
			}
			
			SetTrueValueAndFixedCatchupTime(fTrueValue, fChosenTime); 
		}
		
		public void CatchUp()
		{
			m_fLaggedValue=m_fTrueValue;
			m_bIsFixedTimeMode=false;
		}
		
		/// <summary>
		/// While a fixed-mode delay is still pending this is false, even if the values are equal.
		/// </summary>
		public bool IsCaughtUp()
		{
			return m_fTrueValue==m_fLaggedValue && (!m_bIsFixedTimeMode || m_fFixedMode_Delay==0);
		}
		
		public override string ToString()
		{
			return LaggedValue + " / " + TrueValue;
		}
		
		
		/// <summary>
		/// Flat copy of every LaggedFloat field. Serialize and Deserialize hand the work to the
		/// LaggedFloat's own methods.
		/// </summary>
		public class JSONSpec : JSON_Base
		{
			public float TrueValue;
			public float LaggedValue;
			public float MinRate;
			public float CatchupTime;
			
			public bool IsFixedMode;
			public float FixedMode_Progress;
			public float FixedMode_Speed;
			public float FixedMode_InitialValue;
			public float FixedMode_Delay;
			public RALREVAN.Util.Math.SinusoidShape FixedMode_SinusoidShape;
			public float FixedMode_Exponent;
			public float FixedMode_ParabolicBounceX;
			public float FixedMode_ParabolicBounceY;
			
			public JSONSpec()
			{
			}
			
			public JSONSpec(JSONSpec other)
			{
				TrueValue=other.TrueValue;
				LaggedValue=other.LaggedValue;
				MinRate=other.MinRate;
				CatchupTime=other.CatchupTime;

				IsFixedMode=other.IsFixedMode;
				FixedMode_Progress=other.FixedMode_Progress;
				FixedMode_Speed=other.FixedMode_Speed;
				FixedMode_InitialValue=other.FixedMode_InitialValue;
				FixedMode_Delay=other.FixedMode_Delay;
				FixedMode_SinusoidShape=other.FixedMode_SinusoidShape;
				FixedMode_Exponent=other.FixedMode_Exponent;
				FixedMode_ParabolicBounceX=other.FixedMode_ParabolicBounceX;
				FixedMode_ParabolicBounceY=other.FixedMode_ParabolicBounceY;
			}

			public void Serialize(LaggedFloat laggedFloat)
			{
				laggedFloat.SerializeTo(this);
			}
			
			public void Deserialize(LaggedFloat laggedFloat)
			{
				laggedFloat.DeserializeFrom(this);
			}
		}
		

		
		private float m_fTrueValue;
		private float m_fLaggedValue;
		private float m_fMinRate;
		/// <summary>
		/// Starts at float.MaxValue, so an instance built without a catch-up time barely moves in
		/// rate mode until CatchupTime or MinRate is set.
		/// </summary>
		private float m_fCatchupTime=float.MaxValue;

		/// <summary>
		/// The FixedMode fields are read only while this flag is true.
		/// </summary>
		private bool m_bIsFixedTimeMode;
		private float m_fFixedMode_Progress;
		private float m_fFixedMode_Speed;
		private float m_fFixedMode_InitialValue;
		private float m_fFixedMode_Delay;
		private RALREVAN.Util.Math.SinusoidShape m_eFixedMode_SinusoidShape=RALREVAN.Util.Math.SinusoidShape.NONE;
		private float m_fFixedMode_Exponent;
		private float m_fFixedMode_ParabolicBounceX;
		private float m_fFixedMode_ParabolicBounceY;
	}
}
