/*
 * Simulates one thrown object moving over a flat plane with Y as height: it falls under gravity,
 * bounces off a fixed ground height, and slows horizontally under drag until each axis settles.
 * Callers construct it with a start position, velocity and tuning values, then call Update with
 * real frame times; Update cuts that time into fixed 1/60 s steps so results do not depend on the
 * caller's frame rate. The query methods read the state those steps leave behind.
 */
using UnityEngine;

namespace RALREVAN
{
	////////////////////////////////////////////////
	//
	// Simple calculator to derive bouncing motion on #D2 plane with a bounce height
	// Used for spewing coins when hitting a ball bucket
	//
	////////////////////////////////////////////////

	public class EjectBouncer_3D
	{
		/// <summary>
		/// Every physics step advances by exactly this much; time that does not make a full step
		/// waits in m_fAccumulatedTime.
		/// </summary>
		const float							sc_fFrameTime = 1f/60f;
		Vector3								m_vPos_Current;
		Vector3								m_vVel_Current;
		float								m_fAcc_Gravity;
		float								m_fGroundHeight;
		float								m_fBounceCoefficient;
		float								m_fDragCoefficient;
		float								m_fMinHorizontalVelocity;
		float								m_fMinVerticalVelocity;
		bool								m_bAtRest_Horizontally;
		bool								m_bAtRest_Vertically;
		float								m_fAccumulatedTime;
		int									m_iBounceCount;



		public EjectBouncer_3D(Vector3 vPos_Start, Vector3 vVel_Start, float fAcc_Gravity, float fGroundHeight, float fBounceCoefficient, float fDragCoefficient, float fMinHorizontalVelocity, float fMinVerticalVelocity)
		{
			m_vPos_Current = vPos_Start;
			m_vVel_Current = vVel_Start;
			m_fAcc_Gravity = fAcc_Gravity;
			m_fGroundHeight = fGroundHeight;
			m_fBounceCoefficient = fBounceCoefficient;
			m_fDragCoefficient = fDragCoefficient;
			m_fMinHorizontalVelocity = fMinHorizontalVelocity;
			m_fMinVerticalVelocity = fMinVerticalVelocity;
		}

		/// <summary>
		/// The 2D position and velocity map onto the X and Z plane axes, and the separate up values
		/// become Y.
		/// </summary>
		public EjectBouncer_3D(Vector2 vPos_Start, Vector2 vVel_Start, float fPos_Start_Up, float fVel_Start_Up, float fAcc_Gravity, float fGroundHeight, float fBounceCoefficient, float fDragCoefficient, float fMinHorizontalVelocity, float fMinVerticalVelocity)
			: this(new Vector3(vPos_Start.x, fPos_Start_Up, vPos_Start.y), new Vector3(vVel_Start.x, fVel_Start_Up, vVel_Start.y), fAcc_Gravity, fGroundHeight, fBounceCoefficient, fDragCoefficient, fMinHorizontalVelocity, fMinVerticalVelocity)
		{
		}



		public void Update(float fDeltaTime)
		{
			//simulate by "frame"
			m_fAccumulatedTime += fDeltaTime;
			// The test is strictly greater, so an accumulated time exactly equal to one step waits
			// for the next call.
			while (m_fAccumulatedTime > sc_fFrameTime)
			{
				UpdateImpl(sc_fFrameTime);
				m_fAccumulatedTime -= sc_fFrameTime;
			}
		}

		public bool IsAtRest()
		{
			return m_bAtRest_Horizontally && m_bAtRest_Vertically;
		}

		public bool IsAtRest_Horizontally()
		{
			return m_bAtRest_Horizontally;
		}

		public bool IsAtRest_Vertically()
		{
			return m_bAtRest_Vertically;
		}

		public int GetBounceCount()
		{
			return m_iBounceCount;
		}

		public bool IsFalling()
		{
			return m_vVel_Current.y < 0.0f;
		}

		public bool IsAscending()
		{
			return m_vVel_Current.y > 0.0f;
		}

		public Vector3 GetCurrentPosition()
		{
			return m_vPos_Current;
		}
		/// <summary>
		/// Returns the plane position as (x, z), with the height passed out separately, which
		/// mirrors the 2D constructor.
		/// </summary>
		public Vector2 GetCurrentPosition(out float fHeight)
		{
			fHeight = m_vPos_Current.y;
			return new Vector2(m_vPos_Current.x, m_vPos_Current.z);
		}

		void UpdateImpl(float fDeltaTime)
		{
			if (!m_bAtRest_Horizontally)
			{
				m_vPos_Current.x += m_vVel_Current.x * fDeltaTime; //pixels += pixels/sec * sec
				m_vPos_Current.z += m_vVel_Current.z * fDeltaTime;//pixels += pixels/sec * sec
			}

			if (!m_bAtRest_Vertically)
			{
				m_vPos_Current.y += m_vVel_Current.y * fDeltaTime;//pixels += pixels/sec * sec
				m_vVel_Current.y -= m_fAcc_Gravity * fDeltaTime;
			}



			//handle bounce off the ground
			float fHeightAboveGround = m_fGroundHeight - m_vPos_Current.y;
			// Despite its name, fHeightAboveGround is how far the object sank below the ground
			// this step; any positive depth counts as one bounce, including the final settling
			// contact.
			if (fHeightAboveGround > 0.0f)
			{
				++m_iBounceCount;
				//reverse velocity
				m_vVel_Current.y *= -1.0f * m_fBounceCoefficient;




				// Example: falling at -8 with a coefficient of 0.5 gives +4; with a minimum of 1
				// it keeps bouncing and is lifted above ground by the same depth it sank.
				if (m_vVel_Current.y <= m_fMinVerticalVelocity)
				{
					//stop vertical motion
					m_vPos_Current.y = m_fGroundHeight;
					m_vVel_Current.y = 0.0f;
					m_bAtRest_Vertically = true;
				}
				else
				{
					//still bouncing... set the location above ground after the bounce
					m_vPos_Current.y = m_fGroundHeight + fHeightAboveGround;
				}
			}



			//handle drag
			float fHorizVelocity = Mathf.Sqrt(m_vVel_Current.x * m_vVel_Current.x + m_vVel_Current.z * m_vVel_Current.z);
			// Drag is proportional to speed, so each step removes a fixed fraction: speed 10,
			// coefficient 3 and a step of 1/60 remove 0.5, leaving 9.5.
			float fDragForce = fHorizVelocity * m_fDragCoefficient * fDeltaTime;
			float fNewHorizVelocity = Mathf.Max(0.0f, fHorizVelocity - fDragForce);

			if (fNewHorizVelocity <= m_fMinHorizontalVelocity)
			{
				m_vVel_Current.x = 0.0f;
				m_vVel_Current.z = 0.0f;
				m_bAtRest_Horizontally = true;
			}
			else
			{
				// Scaling both axes by the same ratio keeps the direction of travel and only
				// shortens the speed; in the example above the ratio is 0.95.
				float fSpeedRatio = fNewHorizVelocity / fHorizVelocity;
				m_vVel_Current.x *= fSpeedRatio; //pixels/sec *= pixels/sec/pixels = pixels/sec
				m_vVel_Current.z *= fSpeedRatio;//pixels/sec *= pixels/sec/pixels = pixels/sec
			}
		}
	}
}
