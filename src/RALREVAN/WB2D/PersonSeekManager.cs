/*
 * Moves the camera to a chosen person and then follows them for a tuned time. A state machine
 * advances on each Update. Seeking re-aims the world view's seek at the person until the seek
 * ends. Following then keeps the camera snapped to the person for the hard-follow time and eases
 * off during the soft-follow time before going idle. If the person stops existing, either phase
 * ends.
 */
using UnityEngine;
using RALREVAN.WB;
using RALREVAN.WB2D;

namespace RALREVAN.WB2D
{
	public class PersonSeekManager : GameComponent
	{
		private static PersonSeekManager	s_instance;

		private State				m_eState;

		private Person				m_pPerson;
		private float				m_fElapsedFollowTime;
		/// <summary>
		/// The largest distance per second the camera jumped while snapped to the person; it sets
		/// the pace of the easing phase.
		/// </summary>
		private float				m_fMaxSpeedDuringFullyAttachedFollow;


		public PersonSeekManager()
		{
			s_instance = this;
		}
		public static PersonSeekManager	Get				{ get { return s_instance; } }
		~PersonSeekManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}


		public void		StartSeekToPerson( Person pPerson )
		{
			m_pPerson = pPerson;
			m_eState = State.Seeking;

			// Passes true here; later updates pass false to retarget the running seek at the
			// moving person.
			WorldView.Get.SeekToGridLocation( pPerson.GridLocation, true, "PersonFollow" );
		}

		public void		DisableSeeking()
		{
			m_eState = State.Idle;
			WorldView.Get.DisableSeek();
		}

		public override void 	Update( float fDeltaTime )
		{
			switch ( m_eState )
			{
				case State.Seeking:
					if ( WorldView.Get.IsSeeking() == true )
					{
						//Person might have been destroyed while seeking
						if ( PersonManager.Get.DoesPersonExist( m_pPerson ) == true )
						{
							WorldView.Get.SeekToGridLocation( m_pPerson.GridLocation, false, "PersonFollow" );
						}
						else
						{
							m_eState = State.Idle;
						}
					}
					else
					{
						m_eState = State.Following;
						m_fElapsedFollowTime = 0;
					}
					break;
			}

			// A second switch lets a Seeking-to-Following change run its first follow step in the
			// same frame.
			switch ( m_eState )
			{
				case State.Following:
					m_fElapsedFollowTime += fDeltaTime;

					if ( PersonManager.Get.DoesPersonExist( m_pPerson ) == true )
					{
						Vector2 vCameraLocation = WorldView.Get.GetPreciseGridLocationAtCenterOfView();
						Vector2 vPersonLocation = m_pPerson.GridLocation;
						float fHardTime = JSONData.Get.Tuning_WB.WorldView.HardFollowPersonTime;
						float fSoftTime = JSONData.Get.Tuning_WB.WorldView.SoftFollowPersonTime;
						float fTotalTime = fHardTime + fSoftTime;
						// Example: a hard time of 2 s and a soft time of 1 s give a total of 3 s
						// and a hard share of two thirds, so the camera stays snapped for the
						// first 2 s.
						float fPercentageOfHardTime = fHardTime / fTotalTime;

						float fLerpT = Mathf.Min( 1, m_fElapsedFollowTime / fTotalTime );

						float fSpeedMultiplier;
						if ( fLerpT > fPercentageOfHardTime )
						{
							fSpeedMultiplier = RALREVAN.Util.Math.GetInterpolatedValue( 1, 0, fPercentageOfHardTime, 1, fLerpT, true );
						}
						else
						{
							fSpeedMultiplier = 1;
						}

						Vector2 vDirection = vPersonLocation - vCameraLocation;
						float fDistance = vDirection.magnitude;
						if ( fDistance > 0.0f )
						{
							if ( fSpeedMultiplier == 1 )
							{
								if ( fDeltaTime > 0 )
								{
									m_fMaxSpeedDuringFullyAttachedFollow = Mathf.Max( m_fMaxSpeedDuringFullyAttachedFollow, fDistance / fDeltaTime );
								}

								WorldView.Get.CenterView( vPersonLocation );
							}
							else
							{
								// Moves toward the person by at most the scaled speed times the
								// frame time, and never past them.
								float fDistanceToMove = Mathf.Min( fDistance, fSpeedMultiplier * m_fMaxSpeedDuringFullyAttachedFollow * fDeltaTime );
								WorldView.Get.CenterView( vCameraLocation + vDirection * ( fDistanceToMove / fDistance ) );
							}
						}

						// Following ends once the combined hard and soft time has passed.
						if ( fLerpT >= 1 )
						{
							m_eState = State.Idle;
						}
					}
					else
					{
						m_eState = State.Idle;
					}
					break;
			}
		}


		#region States

		private enum State
		{
			Idle,
			Seeking,
			Following,
		}

		#endregion
	}
}
