/*
 * Applies stop-sign rules to an intersection in which one thru direction, fixed at construction,
 * has right of way, and every car on the other axis must queue and then yield. Each override maps
 * a car's start point to a compass side through RoadDataManager and then to a thru axis through
 * the shared static tables, and reads the inherited car and person lists. Cars on the priority
 * axis use only the two private blocked checks. Cross-axis cars also test path compatibility
 * against other cars. The stopped timer is advanced only for blocks caused by cars, never for
 * blocks caused by people.
 */
using UnityEngine;
using RALREVAN;

namespace RALREVAN.WB
{
	public class StopIntersectionWithThruTraffic : Intersection
	{
		/// <summary>
		/// The priority axis; nothing in this class reassigns it after construction.
		/// </summary>
		private TrafficThruDirection m_eThruDirection;

		//--------------------------------------------------------------UNITY METHODS-------------------------------------------------------------
		//----------------------------------------------------------------PUBLIC------------------------------------------------------------------
		public StopIntersectionWithThruTraffic( TrafficThruDirection eThruDirection, string strRoadPrefix ) : base( strRoadPrefix )
		{
			m_eThruDirection = eThruDirection;
		}

		//----------------------------------------------------------------GETTERS-----------------------------------------------------------------
		public TrafficThruDirection GetThruDirection()
		{
			return m_eThruDirection;
		}

		//--------------------------------------------------------------PROTECTED-----------------------------------------------------------------
		protected override bool ShouldPersonWait( Intersection.PersonInfo pInfoForPerson )
		{
			// The person's axis comes from their walking direction, not their crossing side, so it
			// can be compared directly with the priority axis.
			TrafficThruDirection eThruDirection = s_dct_eDirection_to_eThruDirection [ pInfoForPerson.MovingDirection ];

			foreach ( Intersection.CarInfo pInfo in m_lst_pCars )
			{
				TrafficThruDirection eCarThruDirection = s_dct_eDirection_to_eThruDirection[ RoadDataManager.Get.PointLocation_to_LocationDirection[ pInfo.StartPoint ] ];
				// A person on the cross axis facing a priority-axis car is judged by which side
				// the car is on; every other pairing falls through to the overlap test below.
				if ( eThruDirection != m_eThruDirection && eCarThruDirection == m_eThruDirection )
				{
					Direction_2D_Compass eCarStartSide = RoadDataManager.Get.PointLocation_to_LocationDirection[ pInfo.StartPoint ];
					Direction_2D_Compass eCarEndSide = RoadDataManager.Get.PointLocation_to_LocationDirection[ pInfo.EndPoint ];

					if ( eCarStartSide == pInfoForPerson.CrossingSide )
					{
						// A priority car coming from the person's crossing side holds them only in
						// its three pre-entry states; once it is Inside this branch no longer
						// holds them.
						if ( pInfo.State == Intersection.CarState.OnStartEdge || pInfo.State == Intersection.CarState.Approaching || pInfo.State == Intersection.CarState.WaitingToStop )
						{
							return true;
						}
					}
					else if ( eCarEndSide == pInfoForPerson.CrossingSide )
					{
						// A priority car leaving toward the person's side holds them in every
						// state except Outside and Stopped.
						if ( pInfo.State != Intersection.CarState.Outside && pInfo.State != Intersection.CarState.Stopped )
						{
							return true;
						}
					}
				}
				else if ( pInfo.State == Intersection.CarState.OnStartEdge || pInfo.State == Intersection.CarState.Inside || pInfo.State == Intersection.CarState.OnEndEdge )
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

			// Every cross-axis car queues no matter what traffic is present; only priority-axis
			// cars can skip the queue.
			if ( eThruDirection != m_eThruDirection )
			{
				return true;
			}

			// Queueing does not use the stopped-timer flag, so it is discarded and the timer is
			// never advanced from here.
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
			if ( eThruDirection == m_eThruDirection )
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

			foreach ( Intersection.PersonInfo pInfoForPerson in m_lst_pPersons )
			{
				// A cross car stops for any person it would block, and returns before the stopped
				// timer is touched.
				if ( WillCarBlockPersonFromCrossing( pInfoForCar, pInfoForPerson ) )
				{
					return true;
				}
			}

			Direction_2D_Compass eFromSide = RoadDataManager.Get.PointLocation_to_LocationDirection[ pInfoForCar.StartPoint ];
			Direction_2D_Compass eLeftSide = s_dct_eFromDirection_to_eLeftDirection[ eFromSide ];
			Direction_2D_Compass eRightSide = s_dct_eFromDirection_to_eRightDirection[ eFromSide ];
			foreach ( Intersection.CarInfo pInfoForOtherCar in m_lst_pCars )
			{
				// Cars from the left and right sides conflict even while approaching, stopped or
				// waiting, if their path is not compatible with this car's path.
				if ( eLeftSide == RoadDataManager.Get.PointLocation_to_LocationDirection[ pInfoForOtherCar.StartPoint ] || eRightSide == RoadDataManager.Get.PointLocation_to_LocationDirection[ pInfoForOtherCar.StartPoint ] )
				{
					if ( pInfoForOtherCar.State == Intersection.CarState.OnStartEdge || pInfoForOtherCar.State == Intersection.CarState.Approaching || pInfoForOtherCar.State == Intersection.CarState.Stopped || pInfoForOtherCar.State == Intersection.CarState.WaitingToStop || pInfoForOtherCar.State == Intersection.CarState.Inside )
					{
						if ( !ArePathsCompatible( pInfoForCar.StartPoint, pInfoForCar.TurnType, pInfoForOtherCar.StartPoint, pInfoForOtherCar.TurnType ) )
						{
							bUpdateStoppedTimer = true;
							break;
						}
					}
				}

				// This second test covers cars from every side, including the opposite one, but
				// only once they are committed: on the start edge or inside for a path conflict,
				// or any of the four states for a shared destination.
				if ( pInfoForOtherCar.State == Intersection.CarState.OnStartEdge || pInfoForOtherCar.State == Intersection.CarState.Inside || pInfoForOtherCar.State == Intersection.CarState.OnEndEdge || pInfoForOtherCar.State == Intersection.CarState.Outside )
				{
					// NOTE: This is primarily to make behavior for bots work the way it did before. Technically their models are suboptimal because of their old algorithms
					if ( pInfoForOtherCar.State == Intersection.CarState.OnStartEdge || pInfoForOtherCar.State == Intersection.CarState.Inside )
					{
						if ( !ArePathsCompatible( pInfoForCar.StartPoint, pInfoForCar.TurnType, pInfoForOtherCar.StartPoint, pInfoForOtherCar.TurnType ) )
						{
							bUpdateStoppedTimer = true;
							break;
						}
					}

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

			// Each car-caused block breaks out of the loop, so the timer is advanced at most once
			// per call.
			if ( bUpdateStoppedTimer )
			{
				UpdateAndCheckStoppedTimer( pInfoForCar );
				return true;
			}
			else
			{
				return false;
			}
		}
		//---------------------------------------------------------------PRIVATE------------------------------------------------------------------
		private bool IsCarBlockedByPeople( Intersection.CarInfo pInfoForCar )
		{
			foreach ( Intersection.PersonInfo pInfoForPerson in m_lst_pPersons )
			{
				// Straight cars are blocked only by people already Crossing on the side the car
				// comes from or goes to; turning cars defer to WillCarBlockPersonFromCrossing,
				// with no filter on the person's state.
				if ( pInfoForCar.TurnType == TurnType.Straight )
				{
					if ( pInfoForPerson.State == Intersection.PersonState.Crossing )
					{
						// NOTE: This would have minimal impact, but I don't think this block is necessary. There's no way for the car to block the person's path.
						Direction_2D_Compass eFromSide = RoadDataManager.Get.PointLocation_to_LocationDirection[ pInfoForCar.StartPoint ];
						Direction_2D_Compass eToSide = RoadDataManager.Get.PointLocation_to_LocationDirection[ pInfoForCar.EndPoint ];

						if ( eFromSide == pInfoForPerson.CrossingSide || eToSide == pInfoForPerson.CrossingSide )
						{
							return true;
						}
					}
				}
				else if ( WillCarBlockPersonFromCrossing( pInfoForCar, pInfoForPerson ) )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Walks the inherited car list in order and treats cars listed before this one as ahead of
		/// it in the queue. Returns true when blocked. The out flag is true for every block except
		/// the queue-order block, which returns before the flag is set.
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
