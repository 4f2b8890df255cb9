/*
 * Drives a prize wheel: it builds a rotating wheel sprite with weighted slices, lets the player
 * drag and throw it, and runs a spin through acceleration, cruise and a jerk-shaped stop that
 * lands inside a randomly chosen slice. The constructor makes a fixed root holding an invisible
 * input button, plus a rotating child holding the wheel sprite and the slice icons. Callers
 * register each slice, call CreateAllSlices, and only then center or stop, since those read the
 * slice list. A spin starts with StartSpin and StopSpin, or with a throw gesture while
 * ReadyToSpin. Update must run every frame: it advances m_fCurrentAngle, copies it onto the
 * rotating child and animates the needle. IsFinished and GetIndexStoppedOn report the outcome, and
 * all timings and needle curves come from JSON_Config.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using RALREVAN.TK2D;
using RALREVAN.Util;

using Math = RALREVAN.Util.Math;


namespace RALREVAN.TK2D
{
    public class SpinnerWheel : IDestroyable
	{
		/// <summary>
		/// Fixed parent that is positioned by SetPositionXY and holds the input button, so the
		/// touch area does not turn with the wheel.
		/// </summary>
		private GameObject m_pGameObject_Root;
		/// <summary>
		/// Child of the root whose rotation is set from m_fCurrentAngle plus the needle offset; the
		/// wheel sprite and every slice visual hang under it.
		/// </summary>
		private GameObject m_pGameObject_Root_Rotating;
		private List<SpinnerSlice> m_lst_pSlices = new List<SpinnerSlice>();

		private JSON_Config m_jConfig;
		public delegate string del_GetSliceText(JSON_SliceConfig pSliceConfig);
		private del_GetSliceText m_fnGetSliceText;

		private tk2dSprite m_pSprite_Wheel;
		private Button m_pButton_WheelInput;

		public enum LocalSpriteDepth
		{
			Slice_Min,
			/// <summary>
			/// Slices occupy depths 0 to 2 (SpinnerSlice.LocalSpriteDepth.COUNT is 3), which puts
			/// Wheel at 3 and COUNT at 4.
			/// </summary>
			Slice_Max = Slice_Min + ((int)SpinnerSlice.LocalSpriteDepth.COUNT - 0 - 1),
			Wheel,
			COUNT,
			LAST = COUNT - 1,
		}

		public enum WheelState
		{
			Idle,
			ReadyToSpin,
			Accelerating,
			FullSpeed,
			WaitingToDecelerate,
			Decelerating,
			Finished,
		}
		private WheelState m_eWheelState;


		public enum NeedleState
		{
			NotPushed,
			PushedToTheRight,
			PushedToTheLeft,
		}
		private NeedleState m_eNeedleState;

		/// <summary>
		/// Needle tilt in degrees set by HandleNeedleAnimation; this class only exposes it through
		/// GetNeedleRotation and applies it to no object.
		/// </summary>
		private float m_fAngleNeedleRotation;
		public float GetNeedleRotation() { return m_fAngleNeedleRotation; }


		public enum SpinDirection
		{
			Clockwise,
			CounterClockwise,
		}

		/// <summary>
		/// Degrees per second at full speed, fixed in the constructor.
		/// </summary>
		private float m_fMaxAngularSpeed;
		/// <summary>
		/// Starting angular acceleration of the stop curve, chosen so the speed reaches zero
		/// exactly at Time_StopFromFullSpeed.
		/// </summary>
		private float m_fInitialAngularAccelerationToStop;
		/// <summary>
		/// Degrees travelled by the full stop curve, reused as the lead distance at which
		/// deceleration must begin.
		/// </summary>
		private float m_fAngularDistanceToStopFromFullSpeed;
		private float m_fMaxAngularSpeedForThisSpin;
		private SpinDirection m_eSpinDirection;
		private float m_fCurrentAngularSpeed;
		private float m_fCurrentAngularAcceleration;
		/// <summary>
		/// Unbounded accumulated angle: it keeps growing past 360 during a spin and is only wrapped
		/// when applied to the transform.
		/// </summary>
		private float m_fCurrentAngle;
		/// <summary>
		/// Angle inside the chosen slice, shifted by whole turns so it lies ahead of the wheel in
		/// the spin direction.
		/// </summary>
		private float m_fTargetStopAngle;
		private float m_fAngleWhenStartingToStop;
		private float m_fTimeSinceStartingToStop;

		private bool m_bStopRequested;
		/// <summary>
		/// Index into the slice list picked by weighted random choice when a stop is requested;
		/// meaningful only after that point.
		/// </summary>
		private int m_iIndexStoppedOn;
		public int GetIndexStoppedOn() { return m_iIndexStoppedOn; }

		public SpinnerWheel( GameObject pGameObject_Parent, JSON_Config pTuning, string strAsset_Wheel, int iMinDepth, del_GetSliceText fnGetSliceText = null )
		{
			m_pGameObject_Root = MTLTK2D.Get.CreateEmptyGameObject( "Spinner Wheel", pGameObject_Parent );
			m_pGameObject_Root.transform.SetLocalDepth(iMinDepth);

			m_pGameObject_Root_Rotating = MTLTK2D.Get.CreateEmptyGameObject( "Spinner Wheel Rotating", m_pGameObject_Root );

			m_jConfig = pTuning;
			m_fnGetSliceText = fnGetSliceText;

			// For example, a Time_FullRotationAtFullSpeed of 0.5 gives 720 degrees per second; a
			// zero time would make this infinite.
			m_fMaxAngularSpeed = 360.0f / m_jConfig.Time_FullRotationAtFullSpeed;

			m_pSprite_Wheel = TK2DFactory.Get.CreateSprite( null, strAsset_Wheel, (float)LocalSpriteDepth.Wheel,
				m_pGameObject_Root_Rotating.transform );
			m_pSprite_Wheel.SetPositionXY( Vector2.zero );

			// The button reuses the wheel asset only for its shape and is made fully transparent,
			// so it acts as an invisible touch area over the wheel.
			m_pButton_WheelInput = TK2DFactory.Get.CreateButton( null, strAsset_Wheel, strAsset_Wheel, null, null, (float)LocalSpriteDepth.Wheel,
				OnDown_WheelInput,
				OnMove_WheelInput,
				null,
				OnUp_WheelInput,
				null, m_pGameObject_Root.transform, true );
			m_pButton_WheelInput.SetPositionXY( Vector2.zero );
			m_pButton_WheelInput.SetAlpha(0.0f);
		}


		public Transform transform
		{
			get { return m_pGameObject_Root.transform; }
		}


		public void Destroy()
		{
			// Slices are destroyed first because their visuals are parented under the rotating
			// child destroyed below.
			RALREVANEngine.SafeDestroyAndClear( m_lst_pSlices );

			MTLTK2D.SafeDestroy( ref m_pSprite_Wheel );

			MTLTK2D.SafeDestroy( ref m_pGameObject_Root_Rotating );
			MTLTK2D.SafeDestroy( ref m_pGameObject_Root );
		}


		public void RegisterSlice( JSON_SliceConfig jSliceConfig )
		{
			SpinnerSlice pSlice = new SpinnerSlice( jSliceConfig, m_jConfig, m_jConfig.Distance_SliceIconsFromCenter.Float, m_fnGetSliceText );
			m_lst_pSlices.Add( pSlice );
		}


		public void CreateAllSlices()
		{
			foreach (SpinnerSlice pSlice in m_lst_pSlices)
			{
				// Every slice is given base depth 0, so icons sit at depth 2 beneath the rotating
				// child, in front of the wheel sprite at depth 3.
				pSlice.CreateVisuals( m_pGameObject_Root_Rotating.transform, 0 );
			}
		}


		public void CenterWheelOnFirstSlice()
		{
			// Indexes slice 0, so at least one slice must be registered; the transform is set
			// directly rather than waiting for Update.
			m_fCurrentAngle = m_lst_pSlices[0].GetMidAngle();
			m_pGameObject_Root_Rotating.transform.SetRotation_Degrees( m_fCurrentAngle + m_jConfig.AngleOfNeedle );
		}


		public void OverrideWeightForSlice( int iSliceIndex, int iWeight )
		{
			// Weights are read by the weighted random choice when a stop is requested, so an
			// override only affects spins stopped after it.
			m_lst_pSlices[iSliceIndex].Weight = iWeight;
		}


		public void SetPositionXY( Vector2 vPos )
		{
			m_pGameObject_Root.transform.SetPositionXY( vPos );
		}


		public void SetWheelScaleForSize( Vector2 vSize )
		{
			m_pSprite_Wheel.SetScaleForSize(vSize);
			m_pButton_WheelInput.SetScaleForSize( vSize );
		}


		/// <summary>
		/// fAngularSpeed is used only when Time_ToAccelerateToFullSpeed is zero or less; with a
		/// positive acceleration time the wheel speeds up from its current speed to the configured
		/// maximum.
		/// </summary>
		public void StartSpin( SpinDirection eSpinDirection, float fAngularSpeed = 0.0f  )
		{
			m_eSpinDirection = eSpinDirection;

			m_bStopRequested = false;

			if (m_jConfig.Time_ToAccelerateToFullSpeed > 0.0f)
			{
				m_eWheelState = WheelState.Accelerating;
				m_fCurrentAngularAcceleration = m_fMaxAngularSpeed / m_jConfig.Time_ToAccelerateToFullSpeed;
				m_fMaxAngularSpeedForThisSpin = m_fMaxAngularSpeed;
			}
			else
			{
				m_eWheelState = WheelState.FullSpeed;
				m_fCurrentAngularSpeed = Mathf.Min( fAngularSpeed, m_fMaxAngularSpeed );
				m_fMaxAngularSpeedForThisSpin = m_fCurrentAngularSpeed;
			}

			// Stop curve uses speed v(t) = V + A t + J t^2 / 2; solving v(T) = 0 gives A = (-V - J
			// T^2 / 2) / T. For example, V = 360, T = 2 and J = 0 give A = -180, and the distance
			// below becomes 720 - 360 = 360 degrees.
			m_fInitialAngularAccelerationToStop
				= (-m_fMaxAngularSpeedForThisSpin - (0.5f * m_jConfig.Jerk_StopFromFullSpeed * m_jConfig.Time_StopFromFullSpeed * m_jConfig.Time_StopFromFullSpeed))
				/ m_jConfig.Time_StopFromFullSpeed;
			m_fAngularDistanceToStopFromFullSpeed = GetAngularDisplacementSinceStartingToStop( m_jConfig.Time_StopFromFullSpeed );
		}


		public void StopSpin()
		{
			// Only sets a flag; the target slice is picked on the next Update in which the wheel
			// is at FullSpeed.
			m_bStopRequested = true;
		}


		/// <summary>
		/// The state blocks run in sequence, so a state changed by one block can be handled by the
		/// next block within the same call. The one exception is that a switch to Decelerating
		/// waits for the next call, because that block is an else branch.
		/// </summary>
		public void Update( float fDeltaTime )
		{
			// Update Angular Speed
			if (m_eWheelState == WheelState.Accelerating)
			{
				m_fCurrentAngularSpeed += m_fCurrentAngularAcceleration * fDeltaTime;
				m_fCurrentAngularSpeed = Mathf.Clamp( m_fCurrentAngularSpeed, 0.0f, m_fMaxAngularSpeed );

				m_fCurrentAngle += m_fCurrentAngularSpeed * fDeltaTime * ((m_eSpinDirection == SpinDirection.CounterClockwise) ? (-1.0f) : 1.0f);

				// The clamp above makes this exact equality reachable once the speed saturates.
				if (m_fCurrentAngularSpeed == m_fMaxAngularSpeed)
				{
					m_eWheelState = WheelState.FullSpeed;
				}
			}

			if (m_eWheelState == WheelState.FullSpeed)
			{
				m_fCurrentAngle += m_fCurrentAngularSpeed * fDeltaTime * ((m_eSpinDirection == SpinDirection.CounterClockwise) ? (-1.0f) : 1.0f);

				if (m_bStopRequested)
				{
					m_iIndexStoppedOn = RALREVAN.Util.Math.GetRandomIndexForWeightedObjects( m_lst_pSlices );

					// Projects where the wheel would be after the minimum extra turns plus a full
					// stop, so the stop always travels at least that far.
					float fCurrentAngleWhenStoppingRequested = m_fCurrentAngle + ((m_fAngularDistanceToStopFromFullSpeed + m_jConfig.MinimumTurnsBeforeDecelerating * 360.0f) * ((m_eSpinDirection == SpinDirection.CounterClockwise) ? (-1.0f) : 1.0f));

					m_fTargetStopAngle = m_lst_pSlices[m_iIndexStoppedOn].GetRandomAngle( m_jConfig.MinStopAngleFromSliceBoundaries );
					float fDeltaAngleToTargetStop = fCurrentAngleWhenStoppingRequested - m_fTargetStopAngle;

					// Moves the target by whole turns to the first matching angle at or ahead of
					// the projection. For a clockwise spin at angle 100, with a stop distance of
					// 360 and 2 minimum turns, the projection is 1180; a target of 45 gives a
					// delta of 1135, ceil(3.15) = 4 turns, so the target becomes 1485 and
					// deceleration starts at 1125.
					if (m_eSpinDirection == SpinDirection.Clockwise)
					{
						if (fDeltaAngleToTargetStop > 0.0f)
							m_fTargetStopAngle += (Mathf.CeilToInt( fDeltaAngleToTargetStop / 360.0f ) * 360.0f);
						else
							m_fTargetStopAngle += (-Mathf.FloorToInt( -fDeltaAngleToTargetStop / 360.0f ) * 360.0f);
					}
					else
					{
						if (fDeltaAngleToTargetStop > 0.0f)
							m_fTargetStopAngle += (Mathf.FloorToInt( fDeltaAngleToTargetStop / 360.0f ) * 360.0f);
						else
							m_fTargetStopAngle += (-Mathf.CeilToInt( -fDeltaAngleToTargetStop / 360.0f ) * 360.0f);
					}

					m_eWheelState = WheelState.WaitingToDecelerate;
				}
			}

			if (m_eWheelState == WheelState.WaitingToDecelerate)
			{
				m_fCurrentAngle += m_fCurrentAngularSpeed * fDeltaTime * ((m_eSpinDirection == SpinDirection.CounterClockwise) ? (-1.0f) : 1.0f);

				// Deceleration starts once the remaining distance to the target is no more than
				// the full stop distance; the wheel keeps cruising until then.
				bool bShouldStartDecelerating
					= ((m_eSpinDirection == SpinDirection.CounterClockwise) ?
						(m_fCurrentAngle <= m_fTargetStopAngle + m_fAngularDistanceToStopFromFullSpeed)
					:	(m_fCurrentAngle >= m_fTargetStopAngle - m_fAngularDistanceToStopFromFullSpeed));
				if (bShouldStartDecelerating)
				{
					m_fTimeSinceStartingToStop = 0.0f;
					m_fAngleWhenStartingToStop = m_fCurrentAngle;
					m_eWheelState = WheelState.Decelerating;
				}
			}
			else
			if (m_eWheelState == WheelState.Decelerating)
			{
				m_fTimeSinceStartingToStop += fDeltaTime;

				m_fCurrentAngularSpeed = 0.0f;		// Unused
				// The angle is evaluated from the closed-form curve at the elapsed time rather
				// than integrated, so frame timing does not accumulate error.
				m_fCurrentAngle = m_fAngleWhenStartingToStop + (GetAngularDisplacementSinceStartingToStop( m_fTimeSinceStartingToStop ) * ((m_eSpinDirection == SpinDirection.CounterClockwise) ? (-1.0f) : 1.0f));

				bool bShouldFinish
					= ((m_eSpinDirection == SpinDirection.CounterClockwise) ?
						m_fCurrentAngle <= m_fTargetStopAngle
					: m_fCurrentAngle >= m_fTargetStopAngle);
				// The angle is not snapped to the target, so the wheel can end up to one frame
				// past it.
				if (bShouldFinish)
				{
					m_eWheelState = WheelState.Finished;
				}
			}

			HandleNeedleAnimation( fDeltaTime );
		}


		public bool IsFinished()
		{
			return (m_eWheelState == WheelState.Finished);
		}


		public bool IsSpinning()
		{
			return (
				m_eWheelState == WheelState.Accelerating
			 || m_eWheelState == WheelState.FullSpeed
			 || m_eWheelState == WheelState.WaitingToDecelerate
			 || m_eWheelState == WheelState.Decelerating );
		}


		public void SetToIdle()
		{
			m_eWheelState = WheelState.Idle;
		}


		public void SetToReadyToSpin()
		{
			m_eWheelState = WheelState.ReadyToSpin;
		}


		public void DisableWheelInput()
		{
			m_pButton_WheelInput.DisableCollider();
		}


		public void EnableWheelInput()
		{
			m_pButton_WheelInput.EnableCollider();
		}


		/// <summary>
		/// Closed-form displacement s(t) = J t^3 / 6 + A t^2 / 2 + V t, using the starting
		/// acceleration and per-spin speed set in StartSpin.
		/// </summary>
		private float GetAngularDisplacementSinceStartingToStop( float fElapsedTimeSinceStartingToStop )
		{
			return
				// 1/6 Jt^3
				(1.0f / 6.0f) * m_jConfig.Jerk_StopFromFullSpeed * fElapsedTimeSinceStartingToStop * fElapsedTimeSinceStartingToStop * fElapsedTimeSinceStartingToStop
				// + 1/2 A t^2
				+ 0.5f * m_fInitialAngularAccelerationToStop * fElapsedTimeSinceStartingToStop * fElapsedTimeSinceStartingToStop
				// + V t
				+ m_fMaxAngularSpeedForThisSpin * fElapsedTimeSinceStartingToStop;
		}


		private float m_fTouchAngle;
		/// <summary>
		/// Move events keyed by Time.time, sorted ascending so the release handler meets the oldest
		/// sample first; a second move within the same frame replaces that frame's delta.
		/// </summary>
		private SortedDictionary<float, float> m_sdct_fTouchTime_to_fTouchDelta = new SortedDictionary<float, float>();

		private void OnDown_WheelInput( tk2dUIItem pItem )
		{
			// Samples from an earlier drag are dropped on every press, even when the wheel is not
			// ReadyToSpin.
			m_sdct_fTouchTime_to_fTouchDelta.Clear();

			if (m_eWheelState == WheelState.ReadyToSpin)
			{
				Vector2 vTouchPos = pItem.GetMostRecentLocalTouchPosition();

				m_fTouchAngle = Math.ConvertVectorToAngleInDegrees( vTouchPos );
			}
		}


		private void OnMove_WheelInput( tk2dUIItem pItem )
		{
			if (m_eWheelState == WheelState.ReadyToSpin)
			{
				Vector2 vTouchPos = pItem.GetMostRecentLocalTouchPosition();

				float fThisTouchAngle = Math.ConvertVectorToAngleInDegrees( vTouchPos );
				float fAngleDelta = fThisTouchAngle - m_fTouchAngle;
				// Wrapping the delta keeps a drag across the 0/360 seam from becoming a
				// near-full-turn jump.
				fAngleDelta = Math.GetAngleBetweenNeg180And180( fAngleDelta );

				// Dragging only changes the stored angle; Update then applies it to the transform
				// through HandleNeedleAnimation.
				m_fCurrentAngle += fAngleDelta;

				m_fTouchAngle = fThisTouchAngle;

				m_sdct_fTouchTime_to_fTouchDelta[Time.time] = fAngleDelta;

			}
		}


		private void OnUp_WheelInput( tk2dUIItem pItem )
		{
			if (m_eWheelState == WheelState.ReadyToSpin)
			{
				float fTotalTouchAngle = 0.0f;
				float fFirstTimeStamp = 0.0f;
				// Keeps only samples newer than ThrowSamplingTime. For example, with deltas 5, 10
				// and 15 at times 10.0, 10.05 and 10.1, a release at 10.1 and a 0.2 window, the
				// total is 30 over 0.1 seconds, giving 300 degrees per second.
				foreach (KeyValuePair<float, float> kvp in m_sdct_fTouchTime_to_fTouchDelta)
				{
					if (Time.time < kvp.Key + m_jConfig.ThrowSamplingTime)
					{
						// Zero marks that no in-window sample has been seen yet, and the first one
						// met is the oldest because keys are sorted.
						if (fFirstTimeStamp == 0.0f)
							fFirstTimeStamp = kvp.Key;

						fTotalTouchAngle += kvp.Value;
					}
				}

				if (fFirstTimeStamp > 0.0f)
				{
					float fAngularVelocity = fTotalTouchAngle / (Time.time - fFirstTimeStamp);

					if (Mathf.Abs(fAngularVelocity) > m_jConfig.MinAngularVelocityForThrow)
					{
						// A positive velocity means the drag increased the angle, which maps to
						// Clockwise, matching the sign Update uses to advance m_fCurrentAngle.
						if (Mathf.Sign(fAngularVelocity) > 0.0f)
							StartSpin( SpinDirection.Clockwise, Mathf.Abs(fAngularVelocity) );
						else
							StartSpin( SpinDirection.CounterClockwise, Mathf.Abs(fAngularVelocity) );
						// A throw requests its stop at once, so the wheel picks its result as soon
						// as it reaches FullSpeed.
						StopSpin();
					}
				}
			}
		}


		private void HandleNeedleAnimation( float fDeltaTime )
		{
			// Reads last frame's applied rotation before overwriting it, so the needle logic can
			// compare where each slice boundary was and where it is now.
			float fAngleNeedleBeforeUpdate = Math.GetAngleBetween0And360( m_pGameObject_Root_Rotating.transform.GetRotation_Degrees() );
			float fAngleNeedleAfterUpdate = Math.GetAngleBetween0And360( m_fCurrentAngle + m_jConfig.AngleOfNeedle );

			m_pGameObject_Root_Rotating.transform.SetRotation_Degrees( fAngleNeedleAfterUpdate );

			bool bReset = true;

			float fAngleNeedleDelta;
			float fMinWheelAngleForNeedleResponse = m_jConfig.GetMinWheelAngleForNeedleResponse();
			int iNumberOfSlices = m_lst_pSlices.Count;
			// Boundaries are assumed evenly spaced at 360 / count, for example 45 degrees for 8
			// slices; the per-slice MinAngle and MaxAngle are not consulted here.
			float fSliceAngleDelta = 360.0f / iNumberOfSlices;
			for (var i = 0; i < iNumberOfSlices; i++)
			{
				// Shifting by i slice widths turns each boundary into a 0-based angle, so one
				// table lookup serves every slice.
				float fWheelAngleBeforeUpdate = Math.GetAngleBetween0And360( fAngleNeedleBeforeUpdate - (fSliceAngleDelta * i) );		// This angle wraps as it gets near the next slice due to the following Mod operation
				float fWheelAngleAfterUpdate = Math.GetAngleBetween0And360( fAngleNeedleAfterUpdate - (fSliceAngleDelta * i) );

				if (m_eNeedleState == NeedleState.NotPushed)
				{
					// A clockwise push starts only when a boundary crosses from below the first
					// table angle to at or past it within one frame.
					bool bAffectedByAngle = m_jConfig.IsNeedleAffectedByWheelAngle( fWheelAngleAfterUpdate, out fAngleNeedleDelta );

					// Wheel moving clockwise (normal slices)
					if (bAffectedByAngle
					 && (fWheelAngleBeforeUpdate >= 0.0f && fWheelAngleBeforeUpdate < fMinWheelAngleForNeedleResponse)
					 && (fWheelAngleAfterUpdate >= fMinWheelAngleForNeedleResponse))
					{
						m_fAngleNeedleRotation = fAngleNeedleDelta;
						m_eNeedleState = NeedleState.PushedToTheRight;
						bReset = false;
					}
				}
				else
				if (m_eNeedleState == NeedleState.PushedToTheRight)
				{
					bool bAffectedByAngle = m_jConfig.IsNeedleAffectedByWheelAngle( fWheelAngleAfterUpdate, out fAngleNeedleDelta );

					// Wheel Still Moving clockwise (normal slices)
					if (bAffectedByAngle)
					{
						m_fAngleNeedleRotation = fAngleNeedleDelta;
						bReset = false;
					}
				}


				if (m_eNeedleState == NeedleState.NotPushed)
				{
					// Counter-clockwise uses the distance back from the far edge of the slice,
					// mirroring the clockwise test and negating the needle angle.
					bool bAffectedByAngle = m_jConfig.IsNeedleAffectedByWheelAngle( fSliceAngleDelta - fWheelAngleAfterUpdate, out fAngleNeedleDelta );

					// Wheel moving counter-clockwise (normal slices)
					if (bAffectedByAngle
					 && (fWheelAngleBeforeUpdate <= fSliceAngleDelta && fWheelAngleBeforeUpdate > (fSliceAngleDelta - fMinWheelAngleForNeedleResponse))
					 && (fWheelAngleAfterUpdate <= (fSliceAngleDelta - fMinWheelAngleForNeedleResponse)))
					{
						m_fAngleNeedleRotation = -fAngleNeedleDelta;
						m_eNeedleState = NeedleState.PushedToTheLeft;
						bReset = false;
					}
				}
				else
				if (m_eNeedleState == NeedleState.PushedToTheLeft)
				{
					bool bAffectedByAngle = m_jConfig.IsNeedleAffectedByWheelAngle( fSliceAngleDelta - fWheelAngleAfterUpdate, out fAngleNeedleDelta );

					// Wheel still moving counter-clockwise (normal slices)
					if (bAffectedByAngle)
					{
						m_fAngleNeedleRotation = -fAngleNeedleDelta;
						bReset = false;
					}
				}
			}

			// When no boundary pushes the needle this frame, it eases back toward zero at
			// NeedleDropSpeed degrees per second, and the state resets so a new push can start.
			if (bReset)
			{
				Math.SeekThisByTo( ref m_fAngleNeedleRotation, m_jConfig.NeedleDropSpeed * fDeltaTime, 0.0f );

				m_eNeedleState = NeedleState.NotPushed;
			}
		}


		[Serializable] public class JSON_Config : JSON_Base
		{
			public float MinimumTurnsBeforeDecelerating;
			public float MinStopAngleFromSliceBoundaries;
			public float Time_ToAccelerateToFullSpeed;
			public float Time_FullRotationAtFullSpeed;
			public float Time_StopFromFullSpeed;
			public float Jerk_StopFromFullSpeed;
			public float MinAngularVelocityForThrow;
			public float ThrowSamplingTime;
			public ScreenFloat Distance_SliceIconsFromCenter;
			public float AngleOfNeedle;
			public float NeedleDropSpeed;

			public Dictionary<string, RALREVANText.JSON_TextConfig> TextConfigs;


			[Serializable] public class JSON_NeedleAngle : JSON_Base
			{
				public float WheelAngle;
				public float NeedleAngle;
			}

			public JSON_NeedleAngle[] NeedleCollisionAngles;


			/// <summary>
			/// NeedleCollisionAngles must be non-null, and WheelAngle values must be unique because
			/// SortedDictionary.Add throws on a duplicate key.
			/// </summary>
			public override void PostReadOrganize()
			{
				base.PostReadOrganize();

				int iNumberOfNeedleAngles = NeedleCollisionAngles.Length;
				for (var i = 0; i < iNumberOfNeedleAngles; i++)
				{
					JSON_NeedleAngle jNeedleAngle = NeedleCollisionAngles[i];
					m_sdct_fWheelAngle_to_fNeedleAngle.Add( jNeedleAngle.WheelAngle, jNeedleAngle.NeedleAngle );

					// The response threshold is the first entry in array order, not the smallest
					// key, so the table is expected to be listed in ascending WheelAngle.
					if (i == 0)
						m_fMinWheelAngleForNeedleResponse = jNeedleAngle.WheelAngle;
				}
			}


			private float m_fMinWheelAngleForNeedleResponse;
			private SortedDictionary<float, float> m_sdct_fWheelAngle_to_fNeedleAngle = new SortedDictionary<float, float>();

			public bool IsNeedleAffectedByWheelAngle( float fWheelAngle, out float fNeedleAngle )
			{
				float fInterpFactor, fBelowValue, fAboveValue;
				bool bBeforeFirstKey, bAfterLastKey;
				m_sdct_fWheelAngle_to_fNeedleAngle.GetInterpInfo( fWheelAngle, out fInterpFactor, out fBelowValue, out fAboveValue, out bBeforeFirstKey, out bAfterLastKey );

				// Only angles inside the table's key range produce a needle angle; outside it the
				// needle is reported as unaffected and the angle is 0.
				if (!bBeforeFirstKey && !bAfterLastKey)
				{
					fNeedleAngle = Math.GetInterpolatedValue( fInterpFactor, fBelowValue, fAboveValue, false );

					return true;
				}
				else
				{
					fNeedleAngle = 0.0f;

					return false;
				}
			}


			public float GetMinWheelAngleForNeedleResponse()
			{
				return m_fMinWheelAngleForNeedleResponse;
			}
		}


		[Serializable] public class JSON_SliceConfig : JSON_Base
		{
			public string PrizeCode;

			public string Asset_Icon;
			public ScreenVector2 AbsoluteIconOffsetOverride;
			public ScreenVector2 SizeForScale_Icon;
			public ScreenFloat Scale_Icon;

			public string TextConfigKey;
			public string TextKey;
			public int Weight;
			public float MinAngle, MaxAngle;
		}


		public class SpinnerSlice : Math.WeightedObject, IDestroyable
		{
			private JSON_SliceConfig m_jSliceConfig;
			private RALREVANText.JSON_TextConfig m_jTextConfig;

			private RALREVANText m_pText;
			private tk2dSprite m_pSprite_Icon;

			public enum LocalSpriteDepth
			{
				Text_Foreground = 0,
				Text_Background,
				Icon,
				COUNT,
				LAST = COUNT - 1,
			}

			private float m_fMinAngle, m_fMaxAngle;
			private float? m_fDistanceFromCenter;
			private Vector2? m_vAbsoluteOffset;

			private del_GetSliceText m_fnGetText;

			public SpinnerSlice( JSON_SliceConfig jSliceConfig, JSON_Config jSpinnerConfig, float fDistanceFromCenter, del_GetSliceText fnGetText = null )
			{
				m_jSliceConfig = jSliceConfig;

				if (!string.IsNullOrEmpty( jSliceConfig.TextConfigKey ))
				{
					// A TextConfigKey missing from TextConfigs throws KeyNotFoundException here,
					// at registration time.
					m_jTextConfig = jSpinnerConfig.TextConfigs[jSliceConfig.TextConfigKey];
				}

				// An absolute offset takes precedence; exactly one of the two nullable placements
				// is set, and CreateVisuals branches on which one has a value.
				if (jSliceConfig.AbsoluteIconOffsetOverride != null)
				{
					m_vAbsoluteOffset = jSliceConfig.AbsoluteIconOffsetOverride.V2;
				}
				else
				{
					m_fDistanceFromCenter = fDistanceFromCenter;
				}

				Weight = m_jSliceConfig.Weight;

				m_fMinAngle = m_jSliceConfig.MinAngle;
				m_fMaxAngle = m_jSliceConfig.MaxAngle;

				m_fnGetText = fnGetText;
			}


			public void CreateVisuals( Transform pParentTransform, int iMinDepth )
			{
				float fMidAngle = GetMidAngle();

				if (!string.IsNullOrEmpty( m_jSliceConfig.Asset_Icon ))
				{
					m_pSprite_Icon = TK2DFactory.Get.CreateSprite( null, m_jSliceConfig.Asset_Icon, (float)(iMinDepth + (int)LocalSpriteDepth.Icon), pParentTransform );

					Vector2 vPosition;
					if (m_fDistanceFromCenter.HasValue)
					{
						// Mid angle 0 places the icon straight below the center at (0, -d), and 90
						// places it at (-d, 0); the icon is then rotated by -mid so it faces the
						// center.
						vPosition = new Vector2( -Mathf.Sin( fMidAngle * Mathf.Deg2Rad ), -Mathf.Cos( fMidAngle * Mathf.Deg2Rad ) ) * m_fDistanceFromCenter.Value;
					} 
					else
					{
						vPosition = m_vAbsoluteOffset.Value;
					}

					m_pSprite_Icon.SetPositionXY( vPosition );
					m_pSprite_Icon.SetRotation_Degrees( -fMidAngle );

					bool bHasOverridenScale = false;
					if (m_jSliceConfig.SizeForScale_Icon != null)
					{
						bHasOverridenScale = true;
						m_pSprite_Icon.SetScaleForSize( m_jSliceConfig.SizeForScale_Icon.V2 );
					}

					if (m_jSliceConfig.Scale_Icon != null)
					{
						bHasOverridenScale = true;
						m_pSprite_Icon.SetScaleXY( m_jSliceConfig.Scale_Icon.Float );
					}


					if (m_jTextConfig != null)
					{
						string strSliceText = (m_fnGetText != null) ? m_fnGetText( m_jSliceConfig ) : null;
						// Text depth is Text_Foreground minus Icon, that is -2, relative to its
						// parent icon, which puts it in front of the icon.
						m_pText = new RALREVANText( m_jTextConfig, (float)((int)LocalSpriteDepth.Text_Foreground - (int)LocalSpriteDepth.Icon), m_pSprite_Icon.transform, MTLTK2D.Get.CurrentRenderLayer, strSliceText );

						if (bHasOverridenScale)
						{
							// Text is a child of the icon, so the inverse scale cancels a
							// configured icon scale and keeps the text at its own size.
							float fTextScaleOffsetX = 1.0f / m_pSprite_Icon.GetScaleX();
							float fTextScaleOffsetY = 1.0f / m_pSprite_Icon.GetScaleY();
							m_pText.SetScaleXY( fTextScaleOffsetX, fTextScaleOffsetY );
						} 
					}
				}
			}


			public void Destroy()
			{
				RALREVANEngine.SafeDestroy( ref m_pText );
				MTLTK2D.SafeDestroy( ref m_pSprite_Icon );
			}


			public float GetMidAngle()
			{
				// Wraps by a single turn, so Min 350 and Max 370 give 0, and Min -30 and Max 10
				// give 350.
				float fMidAngle = 0.5f * (m_fMinAngle + m_fMaxAngle);

				if (fMidAngle < 0.0f)
					fMidAngle += 360.0f;
				else
				if (fMidAngle >= 360.0f)
					fMidAngle -= 360.0f;

				return fMidAngle;
			}


			public float GetRandomAngle( float fMinAngleFromBoundaries )
			{
				// fMinAngleFromBoundaries is kept clear on both edges, so the stop never lands
				// closer than that to a slice edge; the result is wrapped once into 0 to 360 like
				// the mid angle.
				float fRandomAngle = RALREVAN.Util.Math.GetRandomValueInRange( m_fMinAngle + fMinAngleFromBoundaries, m_fMaxAngle - fMinAngleFromBoundaries );

				if (fRandomAngle < 0.0f)
					fRandomAngle += 360.0f;
				else
				if (fRandomAngle >= 360.0f)
					fRandomAngle -= 360.0f;

				return fRandomAngle;
			}
		}
	}
}
