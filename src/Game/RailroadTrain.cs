/*
 * Drives one railroad train through a loop of states: hidden at the station, idling, loading an
 * order, departing along a configured path, waiting off-screen, returning, stopping, waiting for
 * collection and disappearing back to the station. Outside callers push the loop forward through
 * the Notify_ methods, while Update advances movement, timers and presentation checks each frame,
 * but only in the home world. Every transition goes through ChangeState, which runs ShutdownState
 * for the old state and then SetupState for the new one. The queue m_que_eStates decides where a
 * finished path or a collection leads, and an empty queue falls back to Idle.
 */
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.Util;
using UnityEngine;
using RALREVAN.WB;
using RALREVAN.WB2D;

namespace Game
{
    public class RailroadTrain : ICoroutineTrackable, IDestroyable
    {
        /// <summary>
        /// Member names double, through ToString, as keys into the JSON path table, so renaming a
        /// member breaks path lookups for that state.
        /// </summary>
        public enum RailroadTrainAIState
        {
            WaitToAppear_Station = 0,
            Idle,
            PreparingToDepart,
            Departing,
            WaitToAppear_Return,
            Returning,
            FinishReturning,
            Idle_Resources,
            Disappearing
        }

        // --- Accessors ---------------------
        public RailroadTrainSpec TrainSpec { get { return m_pSpec; } }
        public RailroadTrainView TrainView { get { return m_pView; } }
        public int IndexedSlot { get { return m_iIndexedSlot; } }
        /// <summary>
        /// Set when PreparingToDepart dequeues from m_que_pOrders, or directly by QueueOrder with
        /// bOverrideCurrent.
        /// </summary>
        public ResourceOrder Order { get { return m_pCurrentOrder; } }
        
        // --- Public Methods ---------------------
        public RailroadTrain(RailroadTrainSpec pSpec, int nSlotIndex, string strOrderContext)
        {
            m_pSpec = pSpec;
            m_iIndexedSlot = nSlotIndex;
            m_strOrderContext = strOrderContext;
            InitializeDefaultConstructorValues();
            m_eCurrentState = RailroadTrainAIState.WaitToAppear_Station;
            // SetupState is called directly because m_eCurrentState already equals
            // WaitToAppear_Station, the enum's zero value, so ChangeState would return early
            // without placing and hiding the view.
            SetupState(m_eCurrentState);
        }

        public void Destroy()
        {
            StopAllTrackedCoroutines();
            RALREVANEngine.SafeDestroy(ref m_pView);
        }

        public void Update(float fDeltaTime)
        {
            // Outside the home world neither the view nor the state machine advances, so timers,
            // movement and presentation checks pause; speed coroutines started on the engine are
            // not gated by this check.
            if (GameLogic.Get.IsInHomeWorld())
            {
                UpdateCurrentState(fDeltaTime);
            }
        }

        public System.Collections.IEnumerator TrackCoroutine(System.Collections.IEnumerator coroutine, string strContext = "")
        {
            return m_pCoroutineTrackerGroup.TrackCoroutine(coroutine, strContext);
        }

        public void StopAllTrackedCoroutines()
        {
            m_pCoroutineTrackerGroup.StopAllTrackedCoroutines();
        }

        public void StopAllTrackedCoroutinesForContext(string strContext)
        {
            m_pCoroutineTrackerGroup.StopAllTrackedCoroutinesForContext(strContext);
        }

        /// <summary>
        /// With bOverrideCurrent the order replaces m_pCurrentOrder at once and never enters the
        /// queue, but the next entry into PreparingToDepart still dequeues a queued order and
        /// overwrites it.
        /// </summary>
        public void QueueOrder(ResourceOrder pCost, bool bOverrideCurrent = false)
        {
            if (bOverrideCurrent)
            {
                m_pCurrentOrder = pCost;
            }
            else
            {
                m_que_pOrders.Enqueue(pCost);
            }
        }

        /// <summary>
        /// Moves to PreparingToDepart from whatever state the train is in, which shows the view at
        /// the spawn point and consumes the next queued order.
        /// </summary>
        public void Notify_TrainReadyForDeparture()
        {
            ChangeState(RailroadTrainAIState.PreparingToDepart);
        }

        /// <summary>
        /// Chooses what follows the departure path before Departing starts: a rushed train is
        /// queued straight into Returning and FinishReturning, otherwise it waits off-screen in
        /// WaitToAppear_Return for Notify_TrainReadyForArrival.
        /// </summary>
        public void Notify_BeginDeparture(object[] pParams)
        {
            if (m_bRushed)
            {
                PrepareEarlyRushedTrain();
            }
            else
            {
                m_que_eStates.Clear();
                m_que_eStates.Enqueue(RailroadTrainAIState.WaitToAppear_Return);
            }
            ChangeState(RailroadTrainAIState.Departing);
        }

        /// <summary>
        /// Clearing first makes FinishReturning the only follow-up to the return path; if the train
        /// is already Returning, as after a rush, ChangeState does nothing and only the queue is
        /// reset.
        /// </summary>
        public void Notify_TrainReadyForArrival()
        {
            m_que_eStates.Clear();
            m_que_eStates.Enqueue(RailroadTrainAIState.FinishReturning);
            ChangeState(RailroadTrainAIState.Returning);
        }

        /// <summary>
        /// Jumps to the next queued state, or Idle when the queue is empty, without waiting for the
        /// current path or timer to end.
        /// </summary>
        public void ForceChangeState()
        {
            ChangeState(GetNextState());
        }

        public bool WasNotified()
        {
            return (m_eCurrentState == RailroadTrainAIState.PreparingToDepart || m_eCurrentState == RailroadTrainAIState.Departing);
        }

        /// <summary>
        /// Only sets a flag, which the Idle_Resources branch of UpdateCurrentState reads on the
        /// next home-world update; calls in any other state are ignored and not remembered.
        /// </summary>
        public void AttemptToCollectTrainResources()
        {
            if (m_eCurrentState == RailroadTrainAIState.Idle_Resources)
            {
                m_bResourcesCollected = true;
            }
        }

        public bool IsTrainCollectible()
        {
            return (m_eCurrentState == RailroadTrainAIState.Idle_Resources);
        }

        public void Notify_Clicked()
        {
            if (m_eCurrentState == RailroadTrainAIState.Idle_Resources)
            {
                ChangeState(RailroadTrainAIState.Disappearing);
            }
        }

        public bool CurrentlyClickable()
        {
            return (m_eCurrentState == RailroadTrainAIState.Idle_Resources);
        }

        /// <summary>
        /// Only a hidden train at the station can start idling and only an idling one can be hidden
        /// again, so this pair toggles between those two states and is ignored elsewhere.
        /// </summary>
        public void Notify_ShowIdling()
        {
            if (m_eCurrentState == RailroadTrainAIState.WaitToAppear_Station)
            {
                ChangeState(RailroadTrainAIState.Idle);
            }
        }

        public void Notify_HideIdling()
        {
            if (m_eCurrentState == RailroadTrainAIState.Idle)
            {
                ChangeState(RailroadTrainAIState.WaitToAppear_Station);
            }
        }

        public void Notify_TrainRushed()
        {
            m_bRushed = true;
        }

        public bool IsRushed()
        {
            return m_bRushed;
        }

        public bool IsLocked()
        {
            return (m_eCurrentState == RailroadTrainAIState.Returning
                 || m_eCurrentState == RailroadTrainAIState.Idle_Resources
                 || m_eCurrentState == RailroadTrainAIState.FinishReturning);
        }

        public bool CurrentlyDeparting()
        {
            return (m_eCurrentState == RailroadTrainAIState.PreparingToDepart || m_eCurrentState == RailroadTrainAIState.Departing);
        }

        public void Force_WaitingToReturnState()
        {
            ChangeState(RailroadTrainAIState.WaitToAppear_Return);
        }

        // --- NEW METHODS ------------------

        public void GetMacroAndMicroDepth(string strTrainPart, Vector2 vCurrentPosition, out float fMacroDepth, out float fMicroDepth)
        {
            // Get the Paths for the State.  If not, use the default (Departing) path
            Dictionary<string, JSON_RailroadTrains.JSON_TrainPaths.JSON_TrainPathForState> dct_pPathsForStates = JSONData.Get.RailroadTrains_Game.RailroadTrainPaths.RailroadPathsForStates;
            // Picks sorting depths for one named train part: the part's grid offset for the
            // current state is added to vCurrentPosition, and the world object whose footprint
            // covers that cell supplies the macro depth. States with no entry in the path table
            // borrow the Departing entry.
            string strCurrentState = m_eCurrentState.ToString();
            if (!dct_pPathsForStates.ContainsKey(strCurrentState))
            {
                strCurrentState = RailroadTrainAIState.Departing.ToString();
            }

            // Get the current position offset.
            var vGridOffset = dct_pPathsForStates[strCurrentState].SortingGridOffsetForTrainParts[strTrainPart];
            // strTrainPart must be a key of the chosen state's offset table, since the dictionary
            // indexer throws KeyNotFoundException otherwise; e.g. position (12.4, 3) plus offset
            // (-2, 0) gives (10.4, 3), which ToV2I turns into the cell looked up.
            var vTrainPieceLocation = vCurrentPosition + vGridOffset;

            // Grab the object at the current position.
            WorldObject pWorldObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(vTrainPieceLocation.ToV2I());
            WorldObject_Walkable pWalkableObject = pWorldObject as WorldObject_Walkable;
            if (pWalkableObject != null)
            {
                fMacroDepth = pWalkableObject.MacroSortingDepth;
                // Walkable objects can carry per-art-phase sorting orders, so the micro depth
                // comes from the path points' sorting values; any other object puts the part at
                // NUM_MICRO_DEPTHS_PER_WORLD_OBJECT.
                fMicroDepth = GetMicroDepthFromWalkableObject(pWalkableObject, vTrainPieceLocation, dct_pPathsForStates[strCurrentState].RailroadPath);
            }
            else
            {
                fMacroDepth = pWorldObject.MacroSortingDepth;
                fMicroDepth = SpriteDepths.Get.NUM_MICRO_DEPTHS_PER_WORLD_OBJECT;
            }
        }

        // --- Protected Methods ------------------

        // --- Private Methods ------------------
        #region Private Methods
        private void InitializeDefaultConstructorValues()
        {
            // Create the View.
            m_pView = new RailroadTrainView(this);

            // Set Direction
            m_vMoveDirection = new Vector2(1, 0);

            // Create Queue
            m_que_eStates = new Queue<RailroadTrainAIState>();
        }

        /// <summary>
        /// Entry actions for each state: positions, shows or hides the view, sets the travel
        /// direction and tells RailroadTrainManager about departures and arrivals. It runs after
        /// m_eCurrentState already holds eState, so anything reading the state sees the new one.
        /// </summary>
        private void SetupState(RailroadTrainAIState eState)
        {
            // Paths
            JSON_RailroadTrains.JSON_TrainPaths pPaths = JSONData.Get.RailroadTrains_Game.RailroadTrainPaths;

            switch (eState)
            {
                case RailroadTrainAIState.WaitToAppear_Station: // Starting the train here.
                    m_pView.SetGridLocation(pPaths.SpawnPoint.GridPosition);
                    m_pView.Hide();
                    m_vMoveDirection = new Vector2(1, 0); // Right
                    m_pView.RunIdlePresentation();
                    break;
                case RailroadTrainAIState.WaitToAppear_Return: // Used to provide a basis for when other trains are returning.
                    // The train waits hidden at the first point of the Returning path, the same
                    // spot Returning places it, so the return always starts from a known position.
                    m_pView.SetGridLocation(pPaths.RailroadPathsForStates[RailroadTrainAIState.Returning.ToString()].RailroadPath[0].GridPosition);
                    m_pView.Hide();
                    m_vMoveDirection = new Vector2(-1, 0); // Left
                    m_pView.RunIdlePresentation();
                    RailroadTrainManager.Get.Notify_TrainFinishedDeparting(IndexedSlot);
                    break;
                case RailroadTrainAIState.Idle:
                    m_pView.SetGridLocation(pPaths.SpawnPoint.GridPosition);
                    m_vMoveDirection = new Vector2(1, 0); // Right
                    m_pView.RunIdlePresentation();
                    m_pView.Show();
                    break;
                case RailroadTrainAIState.PreparingToDepart:
                    m_pView.RunFulfillOrderPresentation();
                    m_vMoveDirection = new Vector2(1, 0); // Right
                    m_pView.SetGridLocation(pPaths.SpawnPoint.GridPosition);
                    m_pView.Show();

                    // Consumes one queued order; Queue<T>.Dequeue throws InvalidOperationException
                    // when empty, so an order must be queued before Notify_TrainReadyForDeparture,
                    // and an order set with bOverrideCurrent is replaced here.
                    m_pCurrentOrder = m_que_pOrders.Dequeue();
                    m_pView.Perform_DooberCollection(m_pCurrentOrder.ResourceCost);
                    break;
                case RailroadTrainAIState.Departing:
                    m_pView.RunLeavePresentation();
                    m_pView.Show();
                    
                    RailroadTrainManager.Get.Notify_TrainBeganDeparting(IndexedSlot);

                    // Movement
                    m_nPathPointIndex = 0;
                    UpdateDirection();

                    // Local Notification
                    RailroadTrainManager.Get.LocalNotification_TrainArriving(TrainSpec.TextKey_Name.LocalizeKey(), IndexedSlot);

                    // Audio
                    AudioManager.Get.PlayAudio(AudioClipContext.Train_Departing);
                    break;
                case RailroadTrainAIState.Returning:
                    m_pView.SetGridLocation(pPaths.RailroadPathsForStates[RailroadTrainAIState.Returning.ToString()].RailroadPath[0].GridPosition);

                    // Create the return puffs.
                    m_pView.CreateReturningVFX();
                    m_pView.RunReturnPresentation();
                    RailroadTrainManager.Get.Notify_TrainBeganArriving(IndexedSlot);
                    m_pView.Show();

                    // Having just been placed on point 0, the train gets a zero difference in
                    // UpdateDirection, which Vector2.Normalize leaves as a zero direction; the
                    // first UpdateMovement then finds both coordinates matching, advances to point
                    // 1 and aims at it.
                    m_nPathPointIndex = 0;
                    UpdateDirection();

                    // Incoming Train Notification.
                    RailroadTrainManager.Get.LocalNotification_CancelTrainArriving(IndexedSlot);

                    // Audio
                    AudioManager.Get.PlayAudio(AudioClipContext.Train_Arriving);
                    break;
                case RailroadTrainAIState.Idle_Resources:
                    m_pView.RunIdleReturnedPresentation();
                    break;
                case RailroadTrainAIState.Disappearing:
                    m_bRushed = false; // Clear the rush state for the next train.
                    Menu_ResourceOrderBoard.Get.RefreshOrder(IndexedSlot);
                    EventHandler.Get.Notify_ResourceOrderCompleted(IndexedSlot, m_strOrderContext);

                    m_pView.RunCollectionPresentation();
                    m_pView.PlayDisappearVFX();
                    // Countdown read by the Disappearing branch of UpdateCurrentState; e.g. a
                    // DisappearDelay of 1.5 with 0.5-second updates reaches 0 on the third update
                    // and sends the train back to the station.
                    m_fTime = m_pSpec.DisappearDelay;
                    RailroadTrainManager.Get.AttemptToCollectTrainResources();
                    break;
                case RailroadTrainAIState.FinishReturning:
                    m_pView.RunStoppingPresentation();
                    break;
                default:
                    break;
            }
        }

        private void UpdateCurrentState(float fDeltaTime)
        {
            // Normal Logic
            m_pView.Update(fDeltaTime);

            // Specific Logic
            switch (m_eCurrentState)
            {
                case RailroadTrainAIState.WaitToAppear_Station:
                    // Do Nothing
                    break;
                case RailroadTrainAIState.WaitToAppear_Return:
                    // Do Nothing
                    break;
                case RailroadTrainAIState.Idle:
                    // Do Nothing
                    break;
                case RailroadTrainAIState.Departing:
                case RailroadTrainAIState.Returning:
                    // Do movement
                    UpdateMovement(fDeltaTime);
                    break;
                case RailroadTrainAIState.FinishReturning:
                    // Wait for finish and move to idle.
                    if (m_pView.IsCurrentPresentationFinished())
                    {
                        ChangeState(RailroadTrainAIState.Idle_Resources);
                    }
                    break;
                case RailroadTrainAIState.Idle_Resources:
                    // Attempt to Cancel HUD Event (The order is already complete).
                    if (m_bResourcesCollected)
                    {
                        HUDEventManager.Get.FlagEventTypeAsSeenIfShowing((int)HUDEventManager.EventType.RailroadTrainCollectible);
                        if (m_que_eStates.Count == 0)
                        {
                            m_que_eStates.Enqueue(RailroadTrainAIState.Disappearing);
                        }
                        ChangeState(GetNextState());
                    }
                    break;
                case RailroadTrainAIState.Disappearing:
                    // Wait for disappear.
                    m_fTime -= fDeltaTime;
                    if (m_fTime <= 0)
                    {
                        ChangeState(RailroadTrainAIState.WaitToAppear_Station);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Exit actions for the state being left; the deceleration flag is reset on every
        /// transition so the next path can start its own slowdown.
        /// </summary>
        private void ShutdownState(RailroadTrainAIState eState)
        {
            m_bAlreadyDecelerating = false;
            switch (eState)
            {
                case RailroadTrainAIState.WaitToAppear_Station:
                    // Do Nothing
                    break;
                case RailroadTrainAIState.WaitToAppear_Return:
                    // Do Nothing
                    break;
                case RailroadTrainAIState.Idle:
                    m_pView.Hide();
                    break;
                case RailroadTrainAIState.Departing:
                    break;
                case RailroadTrainAIState.Returning:
                    // Destroy the return puffs.
                    m_pView.DestroyReturningVFX();
                    break;
                case RailroadTrainAIState.Idle_Resources:
                    break;
                case RailroadTrainAIState.Disappearing:
                    // Leaving Disappearing empties the state queue and clears the collected flag,
                    // so the next trip starts with no follow-ups and must be collected again.
                    m_que_eStates.Clear();
                    RailroadTrainManager.Get.Notify_TrainFinishedDisappearing(m_iIndexedSlot);
                    m_bResourcesCollected = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Moves the view one step toward the current path point of this state's path, then decides
        /// whether that point was reached. Reaching a point advances the index, re-aims the train
        /// and sets speed for the next leg; reaching the last point resets the index and moves to
        /// the next queued state.
        /// </summary>
        private void UpdateMovement(float fDeltaTime)
        {
            var dct_pPathsForStates = JSONData.Get.RailroadTrains_Game.RailroadTrainPaths.RailroadPathsForStates;

            // Current Position.
            Vector2 vNextFinalPos = dct_pPathsForStates[m_eCurrentState.ToString()].RailroadPath[m_nPathPointIndex].GridPosition;
            Vector2 vCurrentPos = m_pView.CurrentPosition;

            // Get Initial Distance Check.
            float fInitialDist = (vNextFinalPos - vCurrentPos).sqrMagnitude;

            // Move
            vCurrentPos += m_vMoveDirection * m_fCurrentSpeed * fDeltaTime;
            m_pView.SetGridLocation(vCurrentPos);

            // Get Check-After-Move Distance.
            float fSecondDist = (vNextFinalPos - vCurrentPos).sqrMagnitude;

            // Check to see if the next path point should be decelerated using the current value.
            
            if (dct_pPathsForStates[m_eCurrentState.ToString()].RailroadPath[m_nPathPointIndex].ShouldDecelerate
                && !m_bAlreadyDecelerating
                && fSecondDist < m_fDecelerationDistance * m_fDecelerationDistance
                && m_fDecelerationDistance > 0)
            {
                // The trigger compares squared distances, so a braking distance of 2 starts
                // slowing once the train is closer than 2 units; the flag limits this to one start
                // per point, and the initial distance of 0 never triggers.
                m_bAlreadyDecelerating = true;
                // Only one speed coroutine runs at a time: the previous ramp is stopped before the
                // new one starts.
                RALREVANEngine.Get.SafeStopCoroutine(ref m_corSpeedModifier);
                m_corSpeedModifier = TrackCoroutine(UpdateSpeed_Deceleration());
                RALREVANEngine.Get.StartCoroutine(m_corSpeedModifier);
            }

            // Factors for final check.
            bool bXIs = Mathf.Approximately(vCurrentPos.x, vNextFinalPos.x);
            bool bYIs = Mathf.Approximately(vCurrentPos.y, vNextFinalPos.y);
            // A point counts as reached when the step made the distance grow, meaning the train
            // passed it, or when both coordinates match approximately. E.g. target x 10, position
            // 9.8, speed 5, step 0.1: the train lands at 10.3 and the squared distance grows from
            // 0.04 to 0.09; the position is not snapped back.
            if (fInitialDist < fSecondDist
                || bXIs && bYIs)
            {
                m_nPathPointIndex++;
                if (m_nPathPointIndex == dct_pPathsForStates[m_eCurrentState.ToString()].RailroadPath.Length)
                {
                    // We're done - Move to the next phase.

                    // Reset PointIndex.
                    m_nPathPointIndex = 0;

                    // Finish Movement Here
                    if (m_bRushed && m_que_eStates.Count > 0 && m_que_eStates.Peek() == RailroadTrainAIState.WaitToAppear_Return)
                    {
                        // A rush flagged after departure began turns the pending
                        // WaitToAppear_Return into an immediate return.
                        PrepareEarlyRushedTrain();
                    }
                    ChangeState(GetNextState());
                }
                else
                {
                    // Update Direction.
                    UpdateDirection();
                    m_bAlreadyDecelerating = false;

                    // An accelerating point ramps from the current speed through a coroutine,
                    // otherwise speed jumps to the tuned Speed; speed is only assigned here, so
                    // the leg toward point 0 keeps whatever speed the train already had.
                    if (dct_pPathsForStates[m_eCurrentState.ToString()].RailroadPath[m_nPathPointIndex].ShouldAccelerate)
                    {
                        RALREVANEngine.Get.SafeStopCoroutine(ref m_corSpeedModifier);
                        m_corSpeedModifier = TrackCoroutine(UpdateSpeed_Acceleration());
                        RALREVANEngine.Get.StartCoroutine(m_corSpeedModifier);
                    }
                    else
                    {
                        m_fCurrentSpeed = JSONData.Get.RailroadTrains_Game.Speed;
                    }
                    if (dct_pPathsForStates[m_eCurrentState.ToString()].RailroadPath[m_nPathPointIndex].ShouldDecelerate)
                    {
                        // Distance math
                        JSON_RailroadTrains pTuningData = JSONData.Get.RailroadTrains_Game;
                        // Rate and braking distance are derived from the tuned Speed and
                        // DecelerationTime only when the new target asks to decelerate; otherwise
                        // values from the last such point stay in place.
                        m_fDeceleration = Math.CalculateAcceleration(pTuningData.Speed, 0, pTuningData.DecelerationTime);
                        m_fDecelerationDistance = Math.CalculateDistance(pTuningData.Speed, pTuningData.DecelerationTime, m_fDeceleration);
                    }
                }
            }
        }

        private void UpdateDirection()
        {
            // Get current and return target
            Vector2 vNextFinalPos = JSONData.Get.RailroadTrains_Game.RailroadTrainPaths.RailroadPathsForStates[m_eCurrentState.ToString()].RailroadPath[m_nPathPointIndex].GridPosition;
            Vector2 vCurrentPos = m_pView.CurrentPosition;

            // Get Diff
            Vector2 vDiff = vNextFinalPos - vCurrentPos;
            vDiff.Normalize();
            m_vMoveDirection = vDiff;
        }

        /// <summary>
        /// Same-state requests are ignored, so entry actions never run twice in a row; shutdown,
        /// assign, then setup lets SetupState read the new state through m_eCurrentState.
        /// </summary>
        private void ChangeState(RailroadTrainAIState eState)
        {
            if (m_eCurrentState == eState)
            {
                return;
            }

            ShutdownState(m_eCurrentState);
            m_eCurrentState = eState;
            SetupState(m_eCurrentState);
        }

        private RailroadTrainAIState GetNextState()
        {
            if (m_que_eStates.Count > 0)
            {
                return m_que_eStates.Dequeue();
            }
            
            return RailroadTrainAIState.Idle;
        }

        /// <summary>
        /// Ramps m_fCurrentSpeed up each engine frame for AccelerationTime using the engine's
        /// DeltaTime; the do-while takes at least one step, and the final clamp keeps speed between
        /// 0 and the tuned Speed.
        /// </summary>
        private System.Collections.IEnumerator UpdateSpeed_Acceleration()
        {
            JSON_RailroadTrains pTuningData = JSONData.Get.RailroadTrains_Game;
            // Tune based on acceleration time.
            float fAcceleration = Math.CalculateAcceleration(pTuningData.Speed, 0, pTuningData.AccelerationTime);
            // Track where we are in the progression based on the total time.
            Progressor_0to1 pProgress = new Progressor_0to1(pTuningData.AccelerationTime);

            // Begin Loop
            do
            {
                float fDeltaTime = RALREVANEngine.Get.DeltaTime;
                m_fCurrentSpeed += fAcceleration * fDeltaTime;
                pProgress.Update(fDeltaTime);
                yield return CoroutineCaches.NextFrame;
            } while (!pProgress.Finished);

            // Final clean resync.
            m_fCurrentSpeed = Mathf.Clamp(m_fCurrentSpeed, 0f, pTuningData.Speed);
        }

        /// <summary>
        /// Subtracts m_fDeceleration, set in UpdateMovement when the decelerating point became the
        /// target, each frame for DecelerationTime, then clamps between 0 and Speed.
        /// </summary>
        private System.Collections.IEnumerator UpdateSpeed_Deceleration()
        {
            JSON_RailroadTrains pTuningData = JSONData.Get.RailroadTrains_Game;
            // Track where we are in the progression based on the total time.
            Progressor_0to1 pProgress = new Progressor_0to1(pTuningData.DecelerationTime);

            // Begin Loop,
            // Acceleration is negative at this point so that we're decreasing our current speed incrementally.
            do
            {
                float fDeltaTime = RALREVANEngine.Get.DeltaTime;
                m_fCurrentSpeed -= m_fDeceleration * fDeltaTime;
                pProgress.Update(fDeltaTime);
                yield return CoroutineCaches.NextFrame;
            } while (!pProgress.Finished);

            // Final clean resync.
            m_fCurrentSpeed = Mathf.Clamp(m_fCurrentSpeed, 0f, pTuningData.Speed);
        }

        /// <summary>
        /// Looks for the current path point's SortingOrderValue among the walkable object's sorting
        /// orders for its current art phase, falling back to the previous point's value; no match
        /// or an empty list returns 0, and missing ped-flow or art data returns
        /// NUM_MICRO_DEPTHS_PER_WORLD_OBJECT. E.g. value 2 matching an entry with SortingOrder 3
        /// yields 3.
        /// </summary>
        private float GetMicroDepthFromWalkableObject(WorldObject_Walkable pWalkableObject, Vector2 vCurrentPos, JSON_RailroadTrains.JSON_TrainPaths.JSON_TrainPathPoint[] ary_pPaths)
        {
            float fMicroDepth = 0f;
            List<WorldObjectPedFlowSpec.MicroSortingOrderAndMinGridLocation> lst_pSortingOrderInfo;
            if (pWalkableObject.PedFlowSpec != null && pWalkableObject.GetArtSpec() != null
                && pWalkableObject.PedFlowSpec.TryGetSortingOrders(pWalkableObject.GetCurrentArtPhase(), out lst_pSortingOrderInfo))
            {
                if (lst_pSortingOrderInfo.Count > 0)
                {
                    // Resolve sorting order for train
                    float fSortingValue = 0f;
                    if (HasPersonSortingOrder(lst_pSortingOrderInfo, ary_pPaths[m_nPathPointIndex].SortingOrderValue))
                    {
                        fSortingValue = ary_pPaths[m_nPathPointIndex].SortingOrderValue;
                    }
                    else if (m_nPathPointIndex - 1 >= 0 && HasPersonSortingOrder(lst_pSortingOrderInfo, ary_pPaths[m_nPathPointIndex - 1].SortingOrderValue))
                    {
                        fSortingValue = ary_pPaths[m_nPathPointIndex - 1].SortingOrderValue;
                    }
                    else
                    {
                        // Nothing found... Early out.
                        return fMicroDepth;
                    }

                    float fTempMicroDepth = ResolveSortingOrderDepth(lst_pSortingOrderInfo, fSortingValue);

                    // Only a positive order is used, so the -1 no-match marker or an order of 0
                    // both leave 0.
                    if (fTempMicroDepth > 0)
                    {
                        fMicroDepth = fTempMicroDepth;
                    }
                }
            }
            else
            {
                fMicroDepth = SpriteDepths.Get.NUM_MICRO_DEPTHS_PER_WORLD_OBJECT;
            }

            return fMicroDepth;
        }

        /// <summary>
        /// List.Find returns null when nothing matches, and IDs are compared with exact float
        /// equality, so a path value must equal the entry's ID exactly.
        /// </summary>
        private bool HasPersonSortingOrder(List<WorldObjectPedFlowSpec.MicroSortingOrderAndMinGridLocation> lst_pSortingOrderInfo, float fSortingValue)
        {
            return lst_pSortingOrderInfo.Find(pPSO => pPSO.ID == fSortingValue) != null;
        }

        private float ResolveSortingOrderDepth(List<WorldObjectPedFlowSpec.MicroSortingOrderAndMinGridLocation> lst_pSortingOrderInfo, float fCurrentElevation)
        {
            float fTempMicroDepth = -1;
            WorldObjectPedFlowSpec.MicroSortingOrderAndMinGridLocation pTempSortingInfo = null;
            pTempSortingInfo = lst_pSortingOrderInfo.Find(pPSO => pPSO.ID == fCurrentElevation);
            if (pTempSortingInfo != null)
            {
                fTempMicroDepth = pTempSortingInfo.SortingOrder;
            }
            return fTempMicroDepth;
        }

        /// <summary>
        /// Replaces any queued follow-ups so the train returns right after its departure path,
        /// skipping WaitToAppear_Return and with it the manager's Notify_TrainFinishedDeparting
        /// call.
        /// </summary>
        private void PrepareEarlyRushedTrain()
        {
            m_que_eStates.Clear();
            m_que_eStates.Enqueue(RailroadTrainAIState.Returning);
            m_que_eStates.Enqueue(RailroadTrainAIState.FinishReturning);
        }
        #endregion

        // --- Private Data ---------------------
        private RailroadTrainSpec m_pSpec;
        private RailroadTrainView m_pView;
        private Vector2 m_vMoveDirection;
        private int m_iIndexedSlot;
        private RailroadTrainAIState m_eCurrentState;
        private int m_nPathPointIndex;
        /// <summary>
        /// Follow-up states consumed by GetNextState when a path ends, resources are collected or
        /// ForceChangeState is called.
        /// </summary>
        private Queue<RailroadTrainAIState> m_que_eStates;
        private float m_fCurrentSpeed;
        private System.Collections.IEnumerator m_corSpeedModifier;
        private Queue<ResourceOrder> m_que_pOrders = new Queue<ResourceOrder>();
        private bool m_bAlreadyDecelerating;
        private bool m_bResourcesCollected;
        private string m_strOrderContext;
        private float m_fTime;
        private float m_fDeceleration;
        /// <summary>
        /// Braking distance for the next decelerating point; 0 until first computed, which keeps
        /// the deceleration trigger off.
        /// </summary>
        private float m_fDecelerationDistance;
        private CoroutineTrackerGroup m_pCoroutineTrackerGroup = new CoroutineTrackerGroup();
        private ResourceOrder m_pCurrentOrder;
        private bool m_bRushed;
    }
}
