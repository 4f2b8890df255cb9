/*
 * Spawns and retires per-slot farmers market trucks. QueueTruck_ToLeave and QueueTruck_ToReturn
 * add requests to one shared waiting list, and a request can cancel an opposite one for the same
 * slot. Each Update spawns at most one waiting truck whose slot is free, provided the last truck
 * sent in that direction has cleared its own length from its spawn point. It then drives every
 * active truck through start delay, travel and end delay, and destroys finished ones. A slot stays
 * in m_set_iSlotsUsed from spawn until destruction, so each slot has at most one truck on the
 * road.
 */
using RALREVAN;
using RALREVAN.WB;

using System;
using System.Collections.Generic;

using UnityEngine;

using JSON_Truck = Game.JSON_Tuning_Game.JSON_FarmersMarketTruck.JSON_TruckData;

namespace Game
{
	public class FarmersMarketTruckManager : GameComponent
	{
        /// <summary>
        /// Runtime record for one truck. It holds the tuning copied at queue time, the spawned car
        /// once there is one, and the progress through TruckState.
        /// </summary>
        public class TruckInfo
        {
            public Car          Truck;
            public int          Slot;
            public TruckState   State;
            /// <summary>
            /// Set from tuning, then overwritten at spawn with the car's actual location.
            /// GetNextTruckToSpawn measures spacing from that point.
            /// </summary>
            public Vector2      StartPosition;
            public Vector2      EndPosition;
            public float        DistToCheckForEnd;
            public float        StartDelay;
            public float        EndDelay;
            /// <summary>
            /// Shared by both delays. UpdateTruck resets it to zero on each transition, so the end
            /// delay counts from zero.
            /// </summary>
            public float        DelayTimer;
            /// <summary>
            /// Index 0 of each position array is read as x and index 1 as y, so both arrays need at
            /// least two entries.
            /// </summary>
            public TruckInfo( int iSlot, JSON_Truck pJSONData )
            {
                Slot  = iSlot;
                State = TruckState.Unspawned;

                float[] arrStart = pJSONData.GridPositionForClosestStartPoint;
                float[] arrEnd   = pJSONData.GridPositionForEnd;

                StartPosition     = new Vector2( arrStart[0], arrStart[1] );
                EndPosition       = new Vector2( arrEnd  [0], arrEnd  [1] );

                DistToCheckForEnd = pJSONData.DistanceToCheckForEnd;
                StartDelay        = pJSONData.StartDelay;
                EndDelay          = pJSONData.EndDelay;

            }
        }
        /// <summary>
        /// UpdateTruck handles only StartDelay, Traveling and EndDelay. Unspawned is the state
        /// while queued, and Finished is set just before the truck is destroyed.
        /// </summary>
        public enum TruckState
        {
            Unspawned = 0,
            StartDelay,
            Traveling,
            EndDelay,
            Finished
        }

		#region Fields
        private static FarmersMarketTruckManager s_instance = null;

        /// <summary>
        /// Item2 is true for a returning request and false for a leaving one. List order is spawn
        /// priority.
        /// </summary>
        List<Tuple<TruckInfo, bool>> m_lst_pWaiting_to_IsReturning  = new List<Tuple<TruckInfo, bool>>();
        List<TruckInfo>              m_lst_pLeaving                 = new List<TruckInfo>();
        List<TruckInfo>              m_lst_pReturning               = new List<TruckInfo>();
		/// <summary>
		/// Holds slots that have a spawned, not yet destroyed truck. Update adds a slot at spawn
		/// and removes it at destruction.
		/// </summary>
		HashSet<int>				 m_set_iSlotsUsed				= new HashSet<int>();

		#endregion

		public FarmersMarketTruckManager()
		{
			s_instance = this;
		}

		~FarmersMarketTruckManager()
		{
			// Clears the static only if it still points to this object, so a newer instance set by
			// its constructor is left alone.
			System.Threading.Interlocked.CompareExchange( ref s_instance, null, this );
		}

		static public FarmersMarketTruckManager Get
		{
			get
			{
				return s_instance;
			}
		}


		#region Code
        /// <summary>
        /// Ignored if a leave request for this slot is already waiting. If a leaving truck for the
        /// slot is already on the road, no new request is added, and any waiting return request is
        /// removed instead.
        /// </summary>
        public void QueueTruck_ToLeave( int iSlot )
        {
            int iIndexOfOpposite;
            if ( CheckIfShouldQueue( out iIndexOfOpposite, iSlot, false) == false )
            {
                return;
            }

            TruckInfo pLeaveInfo = m_lst_pLeaving.Find( item => item.Slot == iSlot );

            if ( pLeaveInfo != null )
            {
                if ( iIndexOfOpposite != -1 )
                {
                    m_lst_pWaiting_to_IsReturning.RemoveAt( iIndexOfOpposite );
                }

                return;
            }

            // Tuning is copied now, so later tuning changes do not affect already queued trucks.
            TruckInfo pInfo = new TruckInfo( iSlot, JSONData.Get.Tuning_Game.FarmersMarketTruck.TruckData_Leaving );
            m_lst_pWaiting_to_IsReturning.Add( new Tuple<TruckInfo, bool>( pInfo, false ) );
        }

        /// <summary>
        /// Mirror of QueueTruck_ToLeave for the returning direction and its tuning.
        /// </summary>
        public void QueueTruck_ToReturn( int iSlot )
        {
            int iIndexOfOpposite;
            if ( CheckIfShouldQueue( out iIndexOfOpposite, iSlot, true ) == false )
            {
                return;
            }

            TruckInfo pReturnInfo = m_lst_pReturning.Find( item => item.Slot == iSlot );

            if ( pReturnInfo != null )
            {
                if ( iIndexOfOpposite != -1 )
                {
                    m_lst_pWaiting_to_IsReturning.RemoveAt( iIndexOfOpposite );
                }

                return;
            }

            TruckInfo pInfo = new TruckInfo( iSlot, JSONData.Get.Tuning_Game.FarmersMarketTruck.TruckData_Returning );
            m_lst_pWaiting_to_IsReturning.Add( new Tuple<TruckInfo, bool>( pInfo, true ) );
        }

        public override void Update( float fDeltaTime )
        {
            base.Update( fDeltaTime );

            // Never null. A null Item1 means nothing may spawn this frame.
            Tuple<TruckInfo, bool> pNextToSpawn = GetNextTruckToSpawn();

            if ( pNextToSpawn.Item1 != null )
            {
                TruckInfo pTruckInfo = pNextToSpawn.Item1;
                // Removed from the waiting list and its slot marked used in the same step, so the
                // request cannot be picked again next frame.
                m_lst_pWaiting_to_IsReturning.Remove( pNextToSpawn );
				m_set_iSlotsUsed.Add( pTruckInfo.Slot );

                Car pTruck = null;

                // Leaving trucks face east and returning trucks face west.
                if ( pNextToSpawn.Item2 == false )
                {
                    pTruck = CarManager.Get.SpawnCar( pTruckInfo.StartPosition, Direction_2D_Compass.East, "FarmersMarketTruck", false, true, true, true );
                    m_lst_pLeaving.Add( pTruckInfo );
                }
                else
                {
                    pTruck = CarManager.Get.SpawnCar( pTruckInfo.StartPosition, Direction_2D_Compass.West, "FarmersMarketTruck", false, true, true, true );
                    m_lst_pReturning.Add( pTruckInfo );
                }

                // The car is spawned but held still until its start delay runs out and UpdateTruck
                // calls StartActions.
                pTruck.StopActions();
                pTruck.CurrentSpeed = 0.0f;
                pTruck.View.UpdateUsingSpeedRatio( 0.0f, 0.0f );

                if ( pTruckInfo.StartDelay > 0.0f )
                {
                    // The spawn animation plays only when there is a delay to show it in.
                    pTruck.View.Handle_CarSpawn();
                }

                CarManager.Get.FlagCarAsStatic( pTruck );

                pTruckInfo.Truck = pTruck;
                pTruckInfo.State = TruckState.StartDelay;
                // Replaces the tuned start point with where the car actually appeared.
                pTruckInfo.StartPosition = pTruck.CurrentLocation;
            }
            
            // Finished trucks are collected first and removed afterwards, because removing from a
            // List inside its own foreach throws.
            List<TruckInfo> lst_pToLeave = new List<TruckInfo>();

            foreach ( TruckInfo pTruckInfo in m_lst_pLeaving )
            {
                if ( UpdateTruck( fDeltaTime, pTruckInfo ) == true )
                {
                    lst_pToLeave.Add( pTruckInfo );
                }
            }

            foreach ( TruckInfo pTruckInfo in lst_pToLeave )
            {
                CarManager.Get.DestroyCar( pTruckInfo.Truck );
                m_lst_pLeaving.Remove( pTruckInfo );
				m_set_iSlotsUsed.Remove( pTruckInfo.Slot );
            }

            // The same scratch list is reused for the returning pass.
            lst_pToLeave.Clear();

            foreach ( TruckInfo pTruckInfo in m_lst_pReturning )
            {
                if ( UpdateTruck( fDeltaTime, pTruckInfo ) == true )
                {
                    lst_pToLeave.Add( pTruckInfo );
                }
            }

            foreach ( TruckInfo pTruckInfo in lst_pToLeave )
            {
                CarManager.Get.DestroyCar( pTruckInfo.Truck );
                m_lst_pReturning.Remove( pTruckInfo );
				m_set_iSlotsUsed.Remove( pTruckInfo.Slot );
            }
            
        }

		/// <summary>
		/// Empties all four collections, so queued requests, active trucks and used slots are
		/// forgotten.
		/// </summary>
		public void Shutdown()
		{
			m_lst_pWaiting_to_IsReturning.Clear();
			m_lst_pLeaving.Clear();
			m_lst_pReturning.Clear();
			m_set_iSlotsUsed.Clear();
		}

        /// <summary>
        /// Returns false if a request for this slot in the same direction is already waiting.
        /// Otherwise it returns true and reports the index of a waiting opposite-direction request
        /// for the slot, or -1. If several match, the last one found wins.
        /// </summary>
        bool CheckIfShouldQueue( out int iIndexOfOpposite, int iSlot, bool bIsReturning )
        {
            iIndexOfOpposite = -1;

            for ( int i = 0; i < m_lst_pWaiting_to_IsReturning.Count; ++i )
            {
                Tuple<TruckInfo, bool> pQueued = m_lst_pWaiting_to_IsReturning[i];

                if ( pQueued.Item1.Slot == iSlot )
                {
                    if ( pQueued.Item2 == bIsReturning )
                    {
                        return false;
                    }
                    else
                    {
                        iIndexOfOpposite = i;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Picks the first waiting request whose slot is free. It holds every spawn back while the
        /// newest truck in that request's direction is still near its start. For example, with
        /// Spec.Length 3 and the newest leaving truck 2 units from its StartPosition, a waiting
        /// leave request waits for a later frame.
        /// </summary>
        Tuple<TruckInfo, bool> GetNextTruckToSpawn()
        {
            if ( m_lst_pWaiting_to_IsReturning.Count == 0 )
            {
                return new Tuple<TruckInfo, bool>( null, false );
            }

            Tuple<TruckInfo, bool> pToSpawn = new Tuple<TruckInfo, bool>( null, false );

            int iIndex = GetNextAvailableIndex();

            if ( iIndex != -1 )
            {
                List<TruckInfo> lst_pRelevant = m_lst_pWaiting_to_IsReturning[iIndex].Item2 == false ? m_lst_pLeaving : m_lst_pReturning;

                if ( lst_pRelevant.Count > 0 )
                {
                    // Update appends each spawned truck, so the last entry is the most recently
                    // spawned one in this direction.
                    TruckInfo pCurrentLatest = lst_pRelevant[lst_pRelevant.Count - 1];

                    if ( Vector2.Distance( pCurrentLatest.Truck.CurrentLocation, pCurrentLatest.StartPosition ) < pCurrentLatest.Truck.Spec.Length )
                    {
                        return new Tuple<TruckInfo, bool>( null, false );
                    }
                }

                pToSpawn = m_lst_pWaiting_to_IsReturning[iIndex];
            }

            return pToSpawn;
        }

        /// <summary>
        /// Requests for busy slots are skipped rather than blocking the queue, so a later request
        /// for a free slot can spawn first.
        /// </summary>
        int GetNextAvailableIndex()
        {
            for ( int i = 0; i < m_lst_pWaiting_to_IsReturning.Count; ++i )
            {
                if ( m_set_iSlotsUsed.Contains( m_lst_pWaiting_to_IsReturning[i].Item1.Slot ) == false )
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Advances one truck through its states. It returns true only on the frame its end delay
        /// completes, which tells Update to destroy it.
        /// </summary>
        bool UpdateTruck( float fDeltaTime, TruckInfo pTruckInfo )
        {
            switch ( pTruckInfo.State )
            {
                case TruckState.StartDelay:
                {
                    // For example, with StartDelay 0.5 and steps of 0.1, the truck starts on about
                    // the fifth update. Any time past the threshold is discarded when DelayTimer
                    // is reset.
                    if ( UpdateTimer( fDeltaTime, pTruckInfo.StartDelay, ref pTruckInfo.DelayTimer ) == true )
                    {
                        pTruckInfo.DelayTimer = 0.0f;
                        pTruckInfo.State      = TruckState.Traveling;

                        pTruckInfo.Truck.StartActions();
                    }
                    break;
                }
                case TruckState.Traveling:
                {
                    // Arrival is tested by straight-line distance to EndPosition against
                    // DistToCheckForEnd, not by exact position.
                    if ( Vector2.Distance( pTruckInfo.Truck.CurrentLocation, pTruckInfo.EndPosition ) < pTruckInfo.DistToCheckForEnd )
                    {
                        pTruckInfo.State = TruckState.EndDelay;

                        pTruckInfo.Truck.StopActions();

                        if ( pTruckInfo.EndDelay > 0.0f )
                        {
                            // The put-away animation plays only when there is an end delay to show
                            // it in.
                            pTruckInfo.Truck.View.Handle_CarPutAway();
                        }
                    }
                    break;
                }
                case TruckState.EndDelay:
                {
                    if ( UpdateTimer( fDeltaTime, pTruckInfo.EndDelay, ref pTruckInfo.DelayTimer ) == true )
                    {
                        pTruckInfo.DelayTimer = 0.0f;
                        pTruckInfo.State      = TruckState.Finished;

                        return true;
                    }
                    break;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds the frame time and reports whether the threshold is reached. A threshold of zero or
        /// less passes on the first call.
        /// </summary>
        bool UpdateTimer( float fDeltaTime, float fThreshold, ref float fTimer )
        {
            fTimer += fDeltaTime;

            if ( fTimer >= fThreshold )
            {
                return true;
            }

            return false;
        }

		#endregion
    }
}
