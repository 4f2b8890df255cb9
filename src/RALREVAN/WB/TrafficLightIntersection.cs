/*
 * Runs a two-axis traffic-light intersection. There are two vehicle lights and two crossing
 * signals, one of each per thru direction, and each steps through three timed states. Cars obey
 * the lights and people obey the crossing signals. Update advances every timer by the frame delta
 * before the base update runs. The crossing cycle has the same total length as the light cycle,
 * but its first state ends a countdown earlier. On a non-Green light a car may make only a right
 * turn.
 */
using UnityEngine;
using RALREVAN;

namespace RALREVAN.WB
{
	public class TrafficLightIntersection : Intersection
	{
		/// <summary>
		/// The axis whose light most recently wrapped back to Green; Update changes it at each
		/// wrap.
		/// </summary>
		private TrafficThruDirection m_eCurrentThruDirection;

		/// <summary>
		/// Duration of each light state, indexed by the state's integer value. Slot 2 is the sum of
		/// slots 0 and 1, so one axis stays in its third state exactly as long as the other axis
		/// spends in its first two.
		/// </summary>
		private float[] m_ary_fMaxLightTimes = new float[ 3 ];
		/// <summary>
		/// Crossing-signal durations with the same indexing. Slot 0 is shortened and slot 1
		/// lengthened by the countdown, so the crossing cycle keeps the light cycle's total length.
		/// </summary>
		private float[] m_ary_fMaxCrossingTimes = new float[ 3 ];

		/// <summary>
		/// Each of these per-axis arrays is indexed by the integer value of a thru direction, with
		/// exactly two axes.
		/// </summary>
		private float[] m_ary_fTrafficLightTimers = new float[ 2 ];
		private TrafficLightState[] m_ary_eTrafficLightStates = new TrafficLightState[ 2 ];

		private float[] m_ary_fCrossingTimers = new float[ 2 ];
		private TrafficLightState[] m_ary_eCrossingStates = new TrafficLightState[ 2 ];

		//--------------------------------------------------------------UNITY METHODS-------------------------------------------------------------
		//----------------------------------------------------------------PUBLIC------------------------------------------------------------------
		public TrafficLightIntersection( string strRoadPrefix ) : base( strRoadPrefix )
		{
			m_ary_fMaxLightTimes[ 0 ] = JSONData.Get.Tuning_WB.Roads.Intersections.TrafficLights.LightTimes[ 0 ];
			m_ary_fMaxLightTimes[ 1 ] = JSONData.Get.Tuning_WB.Roads.Intersections.TrafficLights.LightTimes[ 1 ];
			m_ary_fMaxLightTimes[ 2 ] = m_ary_fMaxLightTimes[ 0 ] + m_ary_fMaxLightTimes[ 1 ];

			m_ary_fMaxCrossingTimes[ 0 ] = m_ary_fMaxLightTimes[ 0 ] - JSONData.Get.Tuning_WB.Roads.Intersections.TrafficLights.CrossingCountdownTime;
			m_ary_fMaxCrossingTimes[ 1 ] = m_ary_fMaxLightTimes[ 1 ] + JSONData.Get.Tuning_WB.Roads.Intersections.TrafficLights.CrossingCountdownTime;
			m_ary_fMaxCrossingTimes[ 2 ] = m_ary_fMaxLightTimes[ 2 ];

			// Both axes get the same offset into the cycle so that they stay complementary.
			float fTimer = RALREVAN.Util.Math.GetRandomValueInRange( 0f, m_ary_fMaxLightTimes[ 0 ] );
			for ( int i = 0; i < 2; ++i )
			{
				m_ary_fTrafficLightTimers[ i ] = fTimer;
				// Both axes start Red, and the chosen axis is switched to Green below.
				m_ary_eTrafficLightStates[ i ] = TrafficLightState.Red;

				m_ary_fCrossingTimers[ i ] = fTimer;
				m_ary_eCrossingStates[ i ] = TrafficLightState.Red;
			}
			m_eCurrentThruDirection = ( TrafficThruDirection ) RALREVAN.Util.Math.GetRandomValueInRange( 0, 1 );

			m_ary_eTrafficLightStates[ ( int ) m_eCurrentThruDirection ] = TrafficLightState.Green;
			// Example with LightTimes 10 and 3 and a countdown of 2: lights are 10/3/13 and
			// crossings are 8/5/13. For fTimer 9, the Green axis has 1 s of Green and 3 s of
			// Yellow left, which is 4 s, and the Red axis at 9 of 13 also has 4 s left. Its
			// crossing passes 8, so it becomes Yellow at 1 of 5, again 4 s left.
			if ( m_ary_fCrossingTimers[ ( int ) m_eCurrentThruDirection ] > m_ary_fMaxCrossingTimes[ 0 ] )
			{
				m_ary_fCrossingTimers[ ( int ) m_eCurrentThruDirection ] = fTimer - m_ary_fMaxCrossingTimes[ 0 ];
				m_ary_eCrossingStates[ ( int ) m_eCurrentThruDirection ] = TrafficLightState.Yellow;
			}
			else
			{
				m_ary_eCrossingStates[ ( int ) m_eCurrentThruDirection ] = TrafficLightState.Green;				
			}
		}

		public override void Update( float fDeltaTime )
		{
			for ( int i = 0; i < 2; ++i )
			{
				m_ary_fTrafficLightTimers[ i ] += fDeltaTime;
				// The overshoot is carried into the next state rather than dropped, so timing does
				// not drift with frame length. A delta longer than one state still advances only
				// one state per call.
				if ( m_ary_fTrafficLightTimers[ i ] > m_ary_fMaxLightTimes[ ( int ) m_ary_eTrafficLightStates[ i ] ] )
				{
					m_ary_fTrafficLightTimers[ i ] = m_ary_fTrafficLightTimers[ i ] - m_ary_fMaxLightTimes[ ( int ) m_ary_eTrafficLightStates[ i ] ];

					m_ary_eTrafficLightStates[ i ]++;
					if ( m_ary_eTrafficLightStates[ i ] == TrafficLightState.COUNT )
					{
						m_ary_eTrafficLightStates[ i ] = TrafficLightState.Green;

						// Wrapping back to Green makes this axis the current one.
						m_eCurrentThruDirection = ( TrafficThruDirection ) i;
					}
				}

				m_ary_fCrossingTimers[ i ] += fDeltaTime;
				// The crossing signal runs the same loop on its own durations and never changes
				// the current axis.
				if ( m_ary_fCrossingTimers[ i ] > m_ary_fMaxCrossingTimes[ ( int ) m_ary_eCrossingStates[ i ] ] )
				{
					m_ary_fCrossingTimers[ i ] = m_ary_fCrossingTimers[ i ] - m_ary_fMaxCrossingTimes[ ( int ) m_ary_eCrossingStates[ i ] ];

					m_ary_eCrossingStates[ i ]++;
					if ( m_ary_eCrossingStates[ i ] == TrafficLightState.COUNT )
					{
						m_ary_eCrossingStates[ i ] = TrafficLightState.Green;
					}
				}
			}

			// The base update runs after the lights advance, so it works from this frame's states.
			base.Update( fDeltaTime );
		}
		//----------------------------------------------------------------GETTERS-----------------------------------------------------------------
		public TrafficLightState[] GetTrafficState()
		{
			// Both getters return the live arrays, indexed by thru direction, so a caller that
			// writes to them changes the intersection's state.
			return m_ary_eTrafficLightStates;
		}
		
		public TrafficLightState[] GetCrossingState()
		{
			return m_ary_eCrossingStates;
		}

		//--------------------------------------------------------------PROTECTED-----------------------------------------------------------------
		protected override bool ShouldPersonWait( Intersection.PersonInfo pInfoForPerson )
		{
			TrafficThruDirection eThruDirection = s_dct_eDirection_to_eThruDirection [ pInfoForPerson.MovingDirection ];

			// Any crossing state other than Green holds the person, Yellow included; only after
			// that are cars on the start edge, inside or on the end edge checked.
			if ( m_ary_eCrossingStates[ ( int ) eThruDirection ] != TrafficLightState.Green )
			{
				return true;
			}

			foreach ( Intersection.CarInfo pInfo in m_lst_pCars )
			{
				if ( pInfo.State == Intersection.CarState.OnStartEdge || pInfo.State == Intersection.CarState.Inside || pInfo.State == Intersection.CarState.OnEndEdge )
				{
					if ( IsPersonBlockedByCar( pInfoForPerson, pInfo ) )
					{
						return true;
					}
				}
			}

			return false;
		}

		protected override bool ShouldCarQueue( Intersection.CarInfo pInfoForCar )
		{
			TrafficThruDirection eThruDirection = s_dct_eDirection_to_eThruDirection [ RoadDataManager.Get.PointLocation_to_LocationDirection [ pInfoForCar.StartPoint ] ];

			// A car queues on any non-Green light for its axis; on Green it queues only if
			// blocked, and the stopped-timer flag is discarded.
			if ( m_ary_eTrafficLightStates[ ( int ) eThruDirection ] != TrafficLightState.Green )
			{
				return true;
			}

			bool bDummyVariable = false;
			if ( IsCarBlockedByPeople( pInfoForCar ) || IsCarBlockedByCars( pInfoForCar, out bDummyVariable ) )
			{
				return true;
			}

			return false;
		}

		protected override bool ShouldCarStop( Intersection.CarInfo pInfoForCar )
		{
			// NOTE: This check may not be rigorous enough. If the lights are weird and the road academy is weird this could break. When in doubt, stop.
			bool bUpdateStoppedTimer = false;

			TrafficThruDirection eThruDirection = s_dct_eDirection_to_eThruDirection[ RoadDataManager.Get.PointLocation_to_LocationDirection[ pInfoForCar.StartPoint ] ];
			if ( m_ary_eTrafficLightStates[ ( int ) eThruDirection ] == TrafficLightState.Green )
			{
				// A people block short-circuits the car check, which leaves the flag false and the
				// stopped timer untouched.
				if ( IsCarBlockedByPeople( pInfoForCar ) || IsCarBlockedByCars( pInfoForCar, out bUpdateStoppedTimer ) )
				{
					if ( bUpdateStoppedTimer )
					{
						UpdateAndCheckStoppedTimer( pInfoForCar );
					}
					return true;
				}
				else
				{
					return false;
				}
			}

			// On Yellow or Red only right turns may proceed; every other turn type stops, and none
			// of these stops touch the stopped timer.
			if ( pInfoForCar.TurnType == TurnType.Right )
			{
				Direction_2D_Compass eFromSide = RoadDataManager.Get.PointLocation_to_LocationDirection[ pInfoForCar.StartPoint ];
				foreach ( Intersection.PersonInfo pInfoForPerson in m_lst_pPersons )
				{
					// Any person whose crossing side is the side the car comes from stops it,
					// whatever that person's state.
					if ( pInfoForPerson.CrossingSide == eFromSide )
					{
						return true;
					}
				}

				Direction_2D_Compass eLeftSide = s_dct_eFromDirection_to_eLeftDirection[ eFromSide ];
				foreach ( Intersection.CarInfo pInfoForOtherCar in m_lst_pCars )
				{
					// check to see if there are cars in the other through direction who are going straight (we don't have to care about the turns)
					if ( eLeftSide == RoadDataManager.Get.PointLocation_to_LocationDirection[ pInfoForOtherCar.StartPoint ] && pInfoForOtherCar.TurnType == TurnType.Straight )
					{
						return true;
					}

					// check if there are any cars in this direction that are behind us
					if ( pInfoForCar.EndPoint == pInfoForOtherCar.EndPoint )
					{
						// A committed car with the same destination stops this one when
						// CanCarMoveBehindOtherCar refuses the move.
						if ( pInfoForOtherCar.State == Intersection.CarState.OnStartEdge || pInfoForOtherCar.State == Intersection.CarState.Inside || pInfoForOtherCar.State == Intersection.CarState.OnEndEdge || pInfoForOtherCar.State == Intersection.CarState.Outside )
						{
							if( !CanCarMoveBehindOtherCar( pInfoForCar, pInfoForOtherCar ) )
							{
								return true;
							}
						}
					}
				}
			}
			else
			{
				return true;
			}

			return false;
		}
		//---------------------------------------------------------------PRIVATE------------------------------------------------------------------
		private bool IsCarBlockedByPeople( Intersection.CarInfo pInfoForCar )
		{
			// Left turns are never blocked by people here. For straight and right turns, a person
			// on the car's destination side blocks on a Green crossing signal in any state, on
			// Yellow only while Crossing, and never on Red.
			if ( pInfoForCar.TurnType == TurnType.Straight || pInfoForCar.TurnType == TurnType.Right )
			{
				foreach ( Intersection.PersonInfo pInfoForPerson in m_lst_pPersons )
				{
					TrafficThruDirection eThruDirection = s_dct_eDirection_to_eThruDirection[ pInfoForPerson.MovingDirection ];
					if ( pInfoForPerson.CrossingSide == RoadDataManager.Get.PointLocation_to_LocationDirection[ pInfoForCar.EndPoint ] )
					{
						if ( m_ary_eCrossingStates[ ( int ) eThruDirection ] == TrafficLightState.Green )
						{
							return true;
						}
						else if ( m_ary_eCrossingStates[ ( int ) eThruDirection ] == TrafficLightState.Yellow && pInfoForPerson.State == PersonState.Crossing )
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Follows the same rules as the stop intersection's version. List order is queue order,
		/// and a queued car ahead in the same lane returns true with the flag still false. For a
		/// straight car, the first waiting opposite car that is also going straight lets it through
		/// past all later opposite cars.
		/// </summary>
		private bool IsCarBlockedByCars( Intersection.CarInfo pInfoForCar, out bool bUpdateStoppedTimer )
		{
			bUpdateStoppedTimer = false;
			bool bFoundSelf = false;
			bool bDirectlyOppositeCarEncountered = false;
			Direction_2D_Compass eFromSide = RoadDataManager.Get.PointLocation_to_LocationDirection[ pInfoForCar.StartPoint ];
			foreach ( Intersection.CarInfo pInfoForOtherCar in m_lst_pCars )
			{
				if ( pInfoForOtherCar.Car == pInfoForCar.Car )
				{
					bFoundSelf = true;
				}
				else
				{
					// The person on a position should never skip ahead of or cross into people on an earlier position in the queue
					if ( !bFoundSelf && pInfoForOtherCar.StartPoint == pInfoForCar.StartPoint )
					{
						if ( pInfoForOtherCar.State == Intersection.CarState.WaitingToStart || pInfoForOtherCar.State == Intersection.CarState.Stopped )
						{
							return true;
						}
					}

					// Check if the directly opposing car can move into this car's path. If they can, that means no one currently in the intersection is blocking this car
					if ( pInfoForCar.TurnType == TurnType.Straight && RoadDataManager.Get.PointLocation_to_LocationDirection[ pInfoForOtherCar.StartPoint ] == s_dct_eFromDirection_to_eOppositeDirection[ eFromSide ] && !bDirectlyOppositeCarEncountered )
					{
						if ( pInfoForOtherCar.State == Intersection.CarState.Approaching || pInfoForOtherCar.State == Intersection.CarState.OnStartEdge || pInfoForOtherCar.State == Intersection.CarState.Inside )
						{
							bDirectlyOppositeCarEncountered = true;
							bUpdateStoppedTimer = true;
							break;
						}
						else if ( pInfoForOtherCar.State == Intersection.CarState.WaitingToStart || pInfoForOtherCar.State == Intersection.CarState.Stopped )
						{
							bDirectlyOppositeCarEncountered = true;
							if ( pInfoForOtherCar.TurnType != TurnType.Straight )
							{
								bUpdateStoppedTimer = true;
								break;
							}
						}
					}

					// Keep going through our next section until they are gone
					if ( pInfoForOtherCar.State == Intersection.CarState.OnStartEdge || pInfoForOtherCar.State == Intersection.CarState.Inside || pInfoForOtherCar.State == Intersection.CarState.OnEndEdge || pInfoForOtherCar.State == Intersection.CarState.Outside )
					{
						// Check if they are going to the same destination and doesn't have a very close starting point
						if ( pInfoForCar.EndPoint == pInfoForOtherCar.EndPoint )
						{
							if ( !CanCarMoveBehindOtherCar( pInfoForCar, pInfoForOtherCar ) )
							{
								bUpdateStoppedTimer = true;
								break;
							}
						}
					}
				}
			}

			// Equals the out flag here, so false means no block was found.
			return bUpdateStoppedTimer;
		}
	}
}
