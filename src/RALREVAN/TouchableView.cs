using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN
{
	///A view which receives touch input, and provides callbacks based that input.
	public class TouchableView : IDestroyable
	{
		#region Delegates

		///Callback delegate
		public delegate void del_OneLocation( Vector2 vPos );
		///Callback delegate
		public delegate void del_OneLocationAndOneFingerID( Vector2 vPos, int iFingerID );
		///Callback delegate
		public delegate void del_OneLocationAndOneDuration( Vector2 vPos, float fDuration );
		///Callback delegate
		public delegate void del_OneLocationAndOneDisplacementAndOneDurationAndOneFingerID( Vector2 vPos, Vector2 vDisp, float fDuration, int iFingerID );
		/// <summary>
		/// Callback delegate.  For pinches.  Locations are those for pinch finger0 and pinch finger1, respectively.
		/// vDisp is average of the displacements for the two pinch fingers.
		/// fRelativeScale is the current distance between the fingers relative to their starting distance.
		/// fRotation is the rotation of the fingers since the pinch began, in radians [0, 2PI).
		/// bStartingPinch is true only when the pinch started (the first event in the pinch).
		/// </summary>
		public delegate void del_TwoLocationsAndOneDisplacementAndOneScaleAndOneRotationAndOneBool( Vector2 vPos0, Vector2 vPos1, Vector2 vDisp, float fRelativeScale, float fRotation, bool bStartingPinch );

		///Fired when a touch begins.  Parameters are the touch position, and the finger ID.
		private del_OneLocationAndOneFingerID m_OnTouchDown;
		///Fired when a touch moves and the touch is the first active touch which isn't DISABLED_FOR_TOUCH_EVENTS.
		///Parameters are the touch position, the touch displacement, duration in seconds, and the finger ID.
		private del_OneLocationAndOneDisplacementAndOneDurationAndOneFingerID m_OnTouchMove;
		///Fired when a touch ends and is not DISABLED_FOR_TOUCH_EVENTS.
		///Parameter is the touch position.
		private del_OneLocation m_OnTouchUp;
		/// <summary>
		/// Fired when any touch ends, regardless of whether the touch was disabled.
		/// Parameters are the touch position and the finger ID.
		/// </summary>
		private del_OneLocationAndOneFingerID m_OnTouchUp_Always;
		///Fired when a touch ends and its click has not been disabled.
		///Parameters are the touch position and the duration in seconds.
		private del_OneLocationAndOneDuration m_OnTouchClick;
		///Fired when fingers 0 and 1 are both active, not disabled, and one of the touches moves.
		///Parameters are the two current finger locations, the average displacement for pinch fingers (from previous position to current
		///position), the scale, the rotation, and a flag that is true only for the first event of the pinch.
		private del_TwoLocationsAndOneDisplacementAndOneScaleAndOneRotationAndOneBool m_OnTouchPinch;

		#endregion

		#region Additional Constructors

		/// <summary>
		/// Every callback is optional; a null callback just skips that event. The view registers
		/// itself in the static list, so Destroy must be called or it keeps receiving the static
		/// disabling calls.
		/// </summary>
		public TouchableView( GameObject pParent,
			del_OneLocationAndOneFingerID OnTouchDown = null,
			del_OneLocationAndOneDisplacementAndOneDurationAndOneFingerID OnTouchMove = null,
			del_OneLocation OnTouchUp = null,
			del_OneLocationAndOneFingerID OnTouchUp_Always = null,
			del_OneLocationAndOneDuration OnTouchClick = null,
			del_TwoLocationsAndOneDisplacementAndOneScaleAndOneRotationAndOneBool OnTouchPinch = null )
		{
			m_OnTouchDown = OnTouchDown;
			m_OnTouchMove = OnTouchMove;
			m_OnTouchUp = OnTouchUp;
			m_OnTouchUp_Always = OnTouchUp_Always;
			m_OnTouchClick = OnTouchClick;
			m_OnTouchPinch = OnTouchPinch;

			// Sorted by finger ID, so scans over active touches always visit the lowest ID first.
			m_dctActiveTouches = new SortedDictionary<int, TouchInfo>();

			m_bMoveEventWasSentThisFrame = false;
			m_bPinchIsActive = false;
			m_bPinchEventToBeSentThisFrame = false;

			s_lst_AllViews.Add( this );
		}

		#endregion

		#region Additional Auto Properties

		public void EnableInput() { m_bEnabled = true; }
		public void DisableInput() { m_bEnabled = false; }
		public bool IsInputEnabled() { return m_bEnabled; }

		#endregion

		#region private data members
		private bool m_bEnabled = true;
		private bool m_bMoveEventWasSentThisFrame;
		private bool m_bPinchIsActive;
		private bool m_bPinchEventToBeSentThisFrame;
		private bool m_bTouchesDisabledThisFrame;

		private HashSet<int> m_set_iDisabledFingerIDs_ForTouches = new HashSet<int>();
		private HashSet<int> m_set_iDisabledFingerIDs_ForClicks = new HashSet<int>();
		private List<tk2dUITouch> m_lst_SimulatedTouches = new List<tk2dUITouch>();
		#endregion

		#region Touch Info Crated Automatically For Individual Touches
		struct TouchInfo
		{
			public Vector2 vStartingLocation;
			public Vector2 vPreviousLocation;
			public Vector2 vCurrentLocation;
			public float fStartTime;

			/// <summary>
			/// A disabled touch stays in the dictionary so it still counts as an existing touch and
			/// still ends with an up.
			/// </summary>
			public bool bTouchIsDisabled; //If touch is disabled, doesn't cause certain events, but still must exist as an active touch for several reasons
			public bool bClickIsDisabled; //If click is disabled, doesn't cause click events
		}

		private SortedDictionary<int, TouchInfo> m_dctActiveTouches;
		#endregion

		#region Static datamembers

		/// <summary>
		/// Every live view; the static Disregard and Disable methods act on all of them.
		/// </summary>
		private static List<TouchableView> s_lst_AllViews = new List<TouchableView>();

		#endregion

		#region IDestroyable implementation
		public void Destroy()
		{
			s_lst_AllViews.Remove( this );
		}
		#endregion

		#region Update
		public void Update( float fDeltaTime )
		{
		}
		#endregion

		#region Session-specific methods
		/// Drops all active touches and pending per-frame state for every view,
		/// and ignores input for the current frame.
		/// Useful, for example, when returning to foreground from background
		/// or when regaining focus.
		public static void DisregardAllActiveTouchesForAllViews()
		{
			foreach ( TouchableView tv in s_lst_AllViews )
			{
				tv.m_bMoveEventWasSentThisFrame = false;
				tv.m_bPinchIsActive = false;
				tv.m_bPinchEventToBeSentThisFrame = false;

				tv.m_set_iDisabledFingerIDs_ForTouches.Clear();
				tv.m_set_iDisabledFingerIDs_ForClicks.Clear();
				tv.m_dctActiveTouches.Clear();

				// Cleared again by the next ProcessInput, so exactly one frame of input is
				// skipped.
				tv.m_bTouchesDisabledThisFrame = true;
			}
		}
		#endregion
		#region Mark specific touches disabled
		/// Marks the FingerID for the current frame so that its touch is treated as disabled
		/// in every view: it no longer sends down, move or up events, and it sends no click event.
		/// The touch stays active, so it still counts as an existing touch.
		public static void DisableTouchesForFingerIDForCurrentFrameForAllViews( int iFingerID )
		{
			foreach ( TouchableView tv in s_lst_AllViews )
			{
				tv.m_set_iDisabledFingerIDs_ForTouches.Add( iFingerID );
				tv.m_set_iDisabledFingerIDs_ForClicks.Add( iFingerID );
			}
		}

		///For disabling only the click for a certain finger id
		public static void DisableClicksForFingerIDForCurrentFrameForAllViews( int iFingerID )
		{
			foreach ( TouchableView tv in s_lst_AllViews )
			{
				tv.m_set_iDisabledFingerIDs_ForClicks.Add( iFingerID );
			}
		}
		#endregion
		#region LateUpdate
		///Processes this frame's input, sends any pending pinch event, and applies the
		///per-frame disabling of finger IDs to the active touches.
		public void LateUpdate( float fDeltaTime )
		{
			// Input must be handled first: the pinch flag and the disabled sets are set during it
			// and read below.
			ProcessInput();

			if ( m_bPinchEventToBeSentThisFrame )
			{
				if ( m_OnTouchPinch != null )
				{
					// Pinch uses finger IDs 0 and 1 only; Handle_TouchMove sets the flag only when
					// both keys exist.
					TouchInfo t0 = m_dctActiveTouches[0];
					TouchInfo t1 = m_dctActiveTouches[1];

					Vector2 vAverageDisplacement = ( ( t0.vCurrentLocation + t1.vCurrentLocation ) * 0.5f ) -
													( ( t0.vPreviousLocation + t1.vPreviousLocation ) * 0.5f );
					float fCurrentDistance = ( t0.vCurrentLocation - t1.vCurrentLocation ).magnitude;
					float fStartingDistance = ( t0.vStartingLocation - t1.vStartingLocation ).magnitude;
					// Example: fingers 100 apart at start and 150 now give 1.5. A start with both
					// fingers on one point divides by zero.
					float fRelativeScale = fCurrentDistance / fStartingDistance;
					// Angle of the 0-to-1 vector now minus at start. Example: start along +x, now
					// along +y gives PI/2.
					float fNewTotalRotation = (float) ( System.Math.Atan2( t1.vCurrentLocation.y - t0.vCurrentLocation.y, t1.vCurrentLocation.x - t0.vCurrentLocation.x ) - System.Math.Atan2( t1.vStartingLocation.y - t0.vStartingLocation.y, t1.vStartingLocation.x - t0.vStartingLocation.x ) );
					if ( fNewTotalRotation < 0f )
					{
						// Maps a negative difference into [0, 2PI), so a small clockwise turn
						// reads just under 2PI, not near zero.
						fNewTotalRotation += Mathf.PI * 2f;
					}

					// The starting flag is true only on the first event after m_bPinchIsActive was
					// cleared.
					m_OnTouchPinch( t0.vCurrentLocation, t1.vCurrentLocation, vAverageDisplacement, fRelativeScale, fNewTotalRotation, m_bPinchIsActive ? false : true );
				}

				m_bPinchIsActive = true;
			}
			m_bPinchEventToBeSentThisFrame = false;

			// The keys are copied first because the dictionary is written inside the loop.
			List<int> lst = new List<int>( m_dctActiveTouches.Keys );
			foreach ( int i in lst )
			{
				if ( m_set_iDisabledFingerIDs_ForTouches.Contains( i ) )
				{
					TouchInfo t = m_dctActiveTouches[i];
					t.bTouchIsDisabled = true;
					m_dctActiveTouches[i] = t;
				}
				if ( m_set_iDisabledFingerIDs_ForClicks.Contains( i ) )
				{
					TouchInfo t = m_dctActiveTouches[i];
					t.bClickIsDisabled = true;
					m_dctActiveTouches[i] = t;
				}
			}
			// The disabling lasts one frame; it has already been copied onto the touches active
			// now.
			m_set_iDisabledFingerIDs_ForTouches.Clear();
			m_set_iDisabledFingerIDs_ForClicks.Clear();
		}
		#endregion

		#region Methods

		#region Simulated touches
		public void SimulateTouchDown( Vector2 vTouchLocation, int iFingerID )
		{
			SimulateTouch( TouchPhase.Began, vTouchLocation, iFingerID );
		}
		public void SimulateTouchMove( Vector2 vTouchLocation, int iFingerID )
		{
			SimulateTouch( TouchPhase.Moved, vTouchLocation, iFingerID );
		}
		public void SimulateTouchUp( Vector2 vTouchLocation, int iFingerID )
		{
			SimulateTouch( TouchPhase.Ended, vTouchLocation, iFingerID );
		}
		#endregion

		#region Additional Methods

		///True from the frame a pinch event is sent until a pinch finger is released
		///or a move is handled as a regular (non-pinch) move.
		public bool IsPinchActive(){ return m_bPinchIsActive; }


		///True if any touch is currently active.
		public bool HasAnActiveTouch() { return m_dctActiveTouches.Count > 0; }

		#endregion

		#region private method details
		#region Simulated touch details
		private void SimulateTouch( TouchPhase ePhase, Vector2 vTouchLocation, int iFingerID )
		{
			// Queued and handled during the next ProcessInput, after the real touches of that
			// frame.
			m_lst_SimulatedTouches.Add( new tk2dUITouch(ePhase, iFingerID, vTouchLocation, default(Vector2), 0f) );
		}
		#endregion
		#region Individual Events

		private void ProcessInput()
		{
			// Only one move event may be sent per frame, however many fingers moved.
			m_bMoveEventWasSentThisFrame = false;

			if ( m_bEnabled && !m_bTouchesDisabledThisFrame )
			{
				int iTouchCount = Input.touchCount;
				for ( int i = 0; i < iTouchCount; ++i )
				{
					Touch t = Input.GetTouch( i );

					if ( t.phase == TouchPhase.Began )
					{
						// Unity measures y from the bottom; this flips it so y grows downward.
						Handle_TouchDown( new Vector2( t.position.x, Screen.height - t.position.y ), t.fingerId );
					}
					else if ( t.phase == TouchPhase.Moved )
					{
						Handle_TouchMove( new Vector2( t.position.x, Screen.height - t.position.y ), t.fingerId );
					}
					else if ( t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled )
					{
						Handle_TouchUp( new Vector2( t.position.x, Screen.height - t.position.y ), t.fingerId );
					}
				}

				// Simulated touches are dropped without handling when input is disabled or the
				// frame is skipped, since the list is cleared only inside this block.
				foreach ( tk2dUITouch t in m_lst_SimulatedTouches )
				{
					switch ( t.phase )
					{
						case TouchPhase.Began: Handle_TouchDown( t.position, t.fingerId ); break;
						case TouchPhase.Moved: Handle_TouchMove( t.position, t.fingerId ); break;
						case TouchPhase.Ended: Handle_TouchUp( t.position, t.fingerId ); break;
					}
				}
				m_lst_SimulatedTouches.Clear();
			}
			//For the next frame, in case touch disabling was specified for this frame
			m_bTouchesDisabledThisFrame = false;
		}

		private void Handle_TouchDown( Vector2 vTouchLocation, int iFingerID )
		{
			vTouchLocation = TouchableViewTouchLocationConverter.Get.GetConvertedTouchLocation( vTouchLocation );

			TouchInfo ti = new TouchInfo();
			ti.vStartingLocation = ti.vPreviousLocation = ti.vCurrentLocation = vTouchLocation;
			ti.fStartTime = Time.time;

			// The disable sets are filled only before the LateUpdate that clears them, so a finger
			// disabled this frame starts disabled.
			if ( m_set_iDisabledFingerIDs_ForTouches.Contains( iFingerID ) )
			{
				ti.bTouchIsDisabled = true;
			}
			if ( m_set_iDisabledFingerIDs_ForClicks.Contains( iFingerID ) )
			{
				ti.bClickIsDisabled = true;
			}

			// A repeated down for the same finger ID overwrites the earlier touch.
			m_dctActiveTouches[iFingerID] = ti;

			if ( !ti.bTouchIsDisabled )
			{
				if ( m_OnTouchDown != null )
				{
					m_OnTouchDown( vTouchLocation, iFingerID );
				}
			}
		}
		private void Handle_TouchMove( Vector2 vTouchLocation, int iFingerID )
		{
			vTouchLocation = TouchableViewTouchLocationConverter.Get.GetConvertedTouchLocation( vTouchLocation );

			// Moves of fingers whose down was never seen are ignored.
			if ( m_dctActiveTouches.ContainsKey( iFingerID ) )
			{
				TouchInfo ti = m_dctActiveTouches[iFingerID];

				if ( m_set_iDisabledFingerIDs_ForTouches.Contains( iFingerID ) )
				{
					ti.bTouchIsDisabled = true;
				}
				ti.vPreviousLocation = ti.vCurrentLocation;
				ti.vCurrentLocation = vTouchLocation;

				m_dctActiveTouches[iFingerID] = ti;


				int iActiveTouchesThisFrame = 0;
				foreach ( KeyValuePair<int, TouchInfo> kvp in m_dctActiveTouches )
				{
					TouchInfo t = kvp.Value;
					if ( !t.bTouchIsDisabled ) { iActiveTouchesThisFrame++; }
				}

				// Counts only touches that are not disabled; with one left, a regular move ends
				// any pinch.
				if ( iActiveTouchesThisFrame == 1 )
				{
					if ( !m_bMoveEventWasSentThisFrame )
					{
						if ( !ti.bTouchIsDisabled )
						{
							if ( m_OnTouchMove != null )
							{
								m_OnTouchMove( vTouchLocation, vTouchLocation - ti.vPreviousLocation, Time.time - ti.fStartTime, iFingerID );
							}
						}
						m_bMoveEventWasSentThisFrame = true;
					}

					m_bPinchIsActive = false;
				}
				else if ( iActiveTouchesThisFrame > 1 )
				{
					// A pinch wins over moves only when fingers 0 and 1 are both enabled; the
					// event itself is sent in LateUpdate with their final positions.
					if ( m_dctActiveTouches.ContainsKey(0) && m_dctActiveTouches.ContainsKey(1) && !m_dctActiveTouches[0].bTouchIsDisabled && !m_dctActiveTouches[1].bTouchIsDisabled  )
					{
						m_bPinchEventToBeSentThisFrame = true;
					}
					else
					{
						if ( !m_bMoveEventWasSentThisFrame )
						{
							if ( m_OnTouchMove != null )
							{
								foreach ( TouchInfo t in m_dctActiveTouches.Values )
								{
									if ( !t.bTouchIsDisabled )
									{
										// Reports the lowest-ID enabled touch's position but the
										// finger ID of the touch that moved.
										m_OnTouchMove( t.vCurrentLocation, t.vCurrentLocation - t.vPreviousLocation, Time.time - t.fStartTime, iFingerID );
										break;
									}
								}
							}

							m_bMoveEventWasSentThisFrame = true;
						}

						m_bPinchIsActive = false;
					}
				}
			}
		}
		private void Handle_TouchUp( Vector2 vTouchLocation, int iFingerID )
		{
			vTouchLocation = TouchableViewTouchLocationConverter.Get.GetConvertedTouchLocation(vTouchLocation);

			if ( m_dctActiveTouches.ContainsKey( iFingerID ) )
			{
				TouchInfo ti = m_dctActiveTouches[iFingerID];

				// Clicks can be disabled up to the moment of release; touch disabling is not
				// rechecked here.
				if ( m_set_iDisabledFingerIDs_ForClicks.Contains( iFingerID ) )
				{
					ti.bClickIsDisabled = true;
				}

				if ( !ti.bTouchIsDisabled )
				{
					if ( m_OnTouchUp != null )
					{
						m_OnTouchUp(vTouchLocation);
					}
				}
				if ( !ti.bClickIsDisabled )
				{
					if ( m_OnTouchClick != null )
					{
						m_OnTouchClick( vTouchLocation, Time.time - ti.fStartTime );
					}
				}
                
				// Releasing either pinch finger ends the pinch and cancels an event queued this
				// frame.
				m_dctActiveTouches.Remove( iFingerID );
				if ( ( iFingerID == 0 ) || ( iFingerID == 1 ) )
				{
					m_bPinchEventToBeSentThisFrame = false;
					m_bPinchIsActive = false;
				}

			}

			// Sent even for unknown finger IDs and for disabled touches.
			if ( m_OnTouchUp_Always != null)
			{
				m_OnTouchUp_Always( vTouchLocation, iFingerID );
			}

		}

		#endregion
		#endregion

		#endregion

	}
}
