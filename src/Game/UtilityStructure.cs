/*
 * Runs a building that makes goods while the player keeps tapping it, and drives the building's
 * animation, audio and particle effects. BeginProduction starts a timed run with one tap, and
 * IncreaseProduction recomputes the run time from the spec's tap-count table. Update advances the
 * timer each frame: when a period ends it yields goods if any tap arrived during it, otherwise it
 * asks UtilitiesManager to stop. The main visual cycles Idle, Start, Loop, End and back to Idle
 * through animation-finished callbacks. Each phase change first ends emitters tied to the phase
 * being left, then spawns the emitters tuned for the new phase. Audio either follows those
 * callbacks or, when not synced, is driven by a coroutine.
 */
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.WB;
using UnityEngine;
using WB2D = RALREVAN.WB2D;
using LevelManager = RALREVAN.WB.LevelManager;
using Util = RALREVAN.Util;

namespace Game
{
    /// <summary>
    /// Owns the production timer, the animation state machine and the list of live emitters for one
    /// building; the spec it is given supplies every tuning value it reads.
    /// </summary>
    public class UtilityStructure : IDestroyable
    {
        /// <summary>
        /// Phases of the main visual's animation cycle. CreateVFXForPhase looks up emitters by
        /// these names as strings, so renaming a value changes which tuning entries are found.
        /// </summary>
        public enum CurrentState
        {
            Idle,
            Start,
            Loop,
            End
        }

        private UtilityStructureSpec m_pSpec;

        /// <summary>
        /// True between a successful BeginProduction and StopProduction; only while it is set does
        /// Update advance the production timer.
        /// </summary>
        private bool m_bCurrentlyProducing;
        /// <summary>
        /// Taps counted since the last yield; it feeds GetProductionTime, and a period that ends
        /// with zero taps stops production.
        /// </summary>
        private int m_iNumTapsThisProduction;
        private float m_fCurrentProductionTime;
        private float m_fProductionTimer;
        private BuildingObject m_pBuildingObject;

        /// <summary>
        /// Set by a tap that lands near the end of a Loop pass; Update turns it into
        /// m_bShouldResetLoop, and OnAnim_Loop_Finished reads that to replay Loop instead of moving
        /// to End.
        /// </summary>
        private bool m_bProductionUpdated;
        private bool m_bShouldResetLoop;
        /// <summary>
        /// Seconds spent in the current Loop pass; it only grows while the state is Loop and is
        /// zeroed when the pass finishes.
        /// </summary>
        private float m_fCurrentLoopTimer;

        private List<EmitterData> m_lst_pActiveParticles = new List<EmitterData>();
        /// <summary>
        /// Set while the coroutine's unsynced Start clip plays, so OnAnim_Start_Finished does not
        /// start looped audio early.
        /// </summary>
        private bool m_bPlayingStartAudio;

        /// <summary>
        /// State seen at the end of the previous Update; a difference from m_eCurrentState triggers
        /// one animation check.
        /// </summary>
        private CurrentState m_ePreviousState;
        private CurrentState m_eCurrentState;

        public UtilityStructure(UtilityStructureSpec pSpec, bool bRestoring)
        {
            m_pSpec = pSpec;
            m_bCurrentlyProducing = false;
            m_iNumTapsThisProduction = 0;
            m_fCurrentProductionTime = 0.0f;
            m_fProductionTimer = 0.0f;
            // The building is the first world object registered under the spec's world object ID.
            m_pBuildingObject = WorldObjectOrganizer.Get.GetWorldObjectsWithID(m_pSpec.WorldObjectID)[0] as BuildingObject;

            // Add our control visuals if two things are true: not restoring from save, and the building doesn't already have it from a decoration.
            if (!bRestoring)
            {
                // Skipped on restore, and also skipped when the decal is already present, so the
                // main visual is not added twice.
                if (!m_pBuildingObject.ContainsSelectedDecal(pSpec.Main_VisualID))
                {
                    m_pBuildingObject.AddVisualId(pSpec.Main_VisualID, null);
                }

                // The every-tap visual is optional; an empty ID means the building has none, and
                // the tap animation calls are skipped too.
                if (!string.IsNullOrEmpty(pSpec.EveryTap_VisualID) && !m_pBuildingObject.ContainsSelectedDecal(pSpec.EveryTap_VisualID))
                {
                    m_pBuildingObject.AddVisualId(pSpec.EveryTap_VisualID, null);
                }
            }

            m_eCurrentState = CurrentState.Idle;
            m_bShouldResetLoop = false;
            m_fCurrentLoopTimer = 0.0f;
            m_bProductionUpdated = false;
        }

        public void Update(float fDeltaTime)
        {
            if (m_bCurrentlyProducing)
            {
                m_fProductionTimer += fDeltaTime;

                // Strict comparison: with a 5 s period, a frame that brings the timer to exactly
                // 5.0 does not yet yield.
                if (m_fProductionTimer > m_fCurrentProductionTime)
                {
                    if (m_iNumTapsThisProduction > 0)
                    {
                        // After a yield the next period uses the one-tap time and the tap count
                        // goes back to zero, so production keeps going only while at least one tap
                        // arrives in each period.
                        m_fCurrentProductionTime = m_pSpec.GetProductionTime(1);
                        m_fProductionTimer = 0.0f;
                        m_iNumTapsThisProduction = 0;

                        ProductionGoodSpec pGood = m_pSpec.GetProductionGood();
                        int iAmountToMake = pGood.GetAmountCreatedForLevel(LevelManager.Get.GetLevel("xp"));
                        int iInventoryID = pGood.InventoryID;

                        long iClaimed;
                        // The check runs again at yield time because the inventory may have filled
                        // since BeginProduction; if it returns false the manager stops production
                        // and nothing is spawned.
                        if (!GameUtility.CheckIfInventoryFullOrUnavailable(iInventoryID, iAmountToMake, pGood.ID, m_pBuildingObject.BaseView.GetParentObject().transform.GetLocalPositionXY(), false, true, out iClaimed))
                        {
                            UtilitiesManager.Get.StopCurrentProduction();
                        }
                        else
                        {
                            // If the production good gives a bonus production chance, chance to spawn the bonus resource collection.
                            if (Util.Math.Chance(pGood.BonusResourceChance))
                            {
                                ResourceCollection pBonusCollection = EconomyManager.Get.GetResourceCollection("BonusItem_HarvestedProductionGood");
                                                
                                if (pBonusCollection != null)
                                {
                                    ResourceDooberManager.Get.CreateResourceDoobersAtWorldObject(m_pBuildingObject, pBonusCollection, "ProductionGoodCollection_Queue", false);
                                }
                            }

                            // Spawns the amount the inventory check reported in iClaimed, cast
                            // down to int, rather than iAmountToMake.
                            ResourceDooberManager.Get.CreateResourceDooberAtWorldObject(m_pBuildingObject, pGood.ID, (int)iClaimed, "UtilityProduction");
                        }
                    }
                    else
                    {
                        UtilitiesManager.Get.StopCurrentProduction();
                    }
                }
            }

            // m_bProductionUpdated is set by a late tap; it is converted here, once per frame and
            // only during Loop, into a request to replay Loop.
            if (m_eCurrentState == CurrentState.Loop)
            {
                m_fCurrentLoopTimer += fDeltaTime;
                if (m_bProductionUpdated)
                {
                    m_bProductionUpdated = false;
                    m_bShouldResetLoop = true;
                }
            }
            
            // The animation check runs only on frames where the state differs from last frame, not
            // on every frame.
            if (m_ePreviousState != m_eCurrentState)
            {
                VerifyCorrectMainAnimationPlaying();
            }
            m_ePreviousState = m_eCurrentState;
            
            // Update particles.
            int iCount = m_lst_pActiveParticles.Count;
            // The list is rebuilt each frame rather than edited in place. Emitters whose Update
            // returns false have already released their particle system and are dropped here.
            List<EmitterData> lstNewParticles = new List<EmitterData>(iCount);
            for (int i = 0; i < iCount; i++)
            {
                if (m_lst_pActiveParticles[i].Update(fDeltaTime))
                {
                    lstNewParticles.Add(m_lst_pActiveParticles[i]);
                }
            }
            m_lst_pActiveParticles = lstNewParticles;
        }

        /// <summary>
        /// Clears only production state. The animation is left alone: Loop winds down to End on its
        /// own, because no further tap sets the repeat flag.
        /// </summary>
        public void StopProduction()
        {
            m_fProductionTimer = 0;
            m_fCurrentProductionTime = 0;
            m_bCurrentlyProducing = false;
        }

        /// <summary>
        /// Returns false and changes nothing when the inventory check fails. On success it starts a
        /// one-tap period from the timer at zero, flags a Loop repeat if the tap lands late in the
        /// loop, and plays the tap animation and touch audio.
        /// </summary>
        public bool BeginProduction()
        {
            ProductionGoodSpec pGood = m_pSpec.GetProductionGood();
            int iAmountToMake = pGood.GetAmountCreatedForLevel(LevelManager.Get.GetLevel("xp"));
            int iInventoryID = pGood.InventoryID;
            
            long iClaimed;
            if (!GameUtility.CheckIfInventoryFullOrUnavailable(iInventoryID, iAmountToMake, pGood.ID, m_pBuildingObject.BaseView.GetParentObject().transform.GetLocalPositionXY(), false, true, out iClaimed))
            {
                return false;
            }
            
            m_iNumTapsThisProduction = 1;
            m_fProductionTimer = 0;
            m_fCurrentProductionTime = m_pSpec.GetProductionTime(m_iNumTapsThisProduction);
            m_bCurrentlyProducing = true;

            // Example: LoopDuration 2 and LoopRestartThreshold 0.5 mean a tap at loop time 1.5 s
            // or later asks for another Loop pass, while an earlier tap does not.
            if (m_eCurrentState == CurrentState.Loop &&
                m_fCurrentLoopTimer >= m_pSpec.LoopDuration - m_pSpec.LoopRestartThreshold)
            {
                m_bProductionUpdated = true;
            }
            
            ReplayAnimation();
            m_pBuildingObject.PlayAudioClipContext_OnTouch();

            return true;
        }

        /// <summary>
        /// Adds a tap and recomputes the period without resetting the timer. Example: with times
        /// {1: 5, 2: 3} and the timer at 3.5 s, a second tap makes the period 3 s, so the next
        /// Update yields.
        /// </summary>
        public void IncreaseProduction()
        {
            m_iNumTapsThisProduction += 1;
            m_fCurrentProductionTime = m_pSpec.GetProductionTime(m_iNumTapsThisProduction);

            if (m_eCurrentState == CurrentState.Loop &&
                m_fCurrentLoopTimer >= m_pSpec.LoopDuration - m_pSpec.LoopRestartThreshold)
            {
                m_bProductionUpdated = true;
            }
            
            ReplayAnimation();
            m_pBuildingObject.PlayAudioClipContext_OnTouch();
        }
        
        /// <summary>
        /// Forces Idle straight away, without notifying emitters or touching audio, unlike the
        /// normal End-finished path.
        /// </summary>
        public void ResetAnimation()
        {
            m_eCurrentState = CurrentState.Idle;
            ResumeMainIdle();
        }

        /// <summary>
        /// EmitterData implements IDestroyable; its Destroy stops and registers any particle system
        /// it created.
        /// </summary>
        public void Destroy()
        {
            RALREVANEngine.SafeDestroyAndClear(m_lst_pActiveParticles);
        }
        
        #region Animation Handlers
        /// <summary>
        /// Start has finished. Emitters tied to Start are notified while the state is still Start,
        /// then the state moves to Loop and Loop's emitters are spawned.
        /// </summary>
        private void OnAnim_Start_Finished()
        {
            NotifyVFX_PhaseChange();
            
            m_eCurrentState = CurrentState.Loop;
            WB2D.BuildingView_2D pBldgView = m_pBuildingObject.BaseView as WB2D.BuildingView_2D;
            pBldgView.PlayAnimationForVisuals(m_pSpec.Main_VisualID, m_pSpec.Anim_Loop, false, OnAnim_Loop_Finished);

            if (m_pSpec.AudioClipContext_Loop != -1)
            {
                if (m_pSpec.AudioSyncedWithAnimations)
                {
                    AudioManager.Get.PlayAudio(m_pSpec.AudioClipContext_Loop);
                }
                else
                {
                    // In unsynced mode the coroutine may already have started the loop, or may
                    // still be playing the Start clip and will start the loop itself, so both
                    // cases are skipped here.
                    if (!m_bPlayingStartAudio &&
                        !AudioManager.Get.IsLoopedAudioPlaying(m_pSpec.AudioClipContext_Loop))
                    {
                        AudioManager.Get.PlayLoopedAudio(m_pSpec.AudioClipContext_Loop);
                    }
                }
            }

            CreateVFXForPhase();
        }
        
        /// <summary>
        /// Each Loop pass ends here. Emitters tied to Loop end even when the loop repeats, and
        /// CreateVFXForPhase then spawns the emitters for whichever state follows.
        /// </summary>
        private void OnAnim_Loop_Finished()
        {
            NotifyVFX_PhaseChange();
            
            WB2D.BuildingView_2D pBldgView = m_pBuildingObject.BaseView as WB2D.BuildingView_2D;

            // A repeat zeroes the loop timer, so the late-tap window is measured again from the
            // start of the new pass.
            if (m_bShouldResetLoop)
            {
                m_bShouldResetLoop = false;
                m_fCurrentLoopTimer = 0.0f;
                m_bProductionUpdated = false;
                
                pBldgView.PlayAnimationForVisuals(m_pSpec.Main_VisualID, m_pSpec.Anim_Loop, false, OnAnim_Loop_Finished);

                if (m_pSpec.AudioClipContext_Loop != -1 && m_pSpec.AudioSyncedWithAnimations)
                {
                    AudioManager.Get.PlayAudio(m_pSpec.AudioClipContext_Loop);
                }
            }
            else
            {
                m_eCurrentState = CurrentState.End;
                m_bShouldResetLoop = false;
                m_fCurrentLoopTimer = 0.0f;
                m_bProductionUpdated = false;
                pBldgView.PlayAnimationForVisuals(m_pSpec.Main_VisualID, m_pSpec.Anim_End, false, OnAnim_End_Finished);

                // Looped audio is only used in unsynced mode; in synced mode Loop audio is a
                // one-shot replayed at each pass.
                if (m_pSpec.AudioClipContext_Loop != -1 && !m_pSpec.AudioSyncedWithAnimations)
                {
                    if (AudioManager.Get.IsLoopedAudioPlaying(m_pSpec.AudioClipContext_Loop))
                    {
                        AudioManager.Get.StopLoopedAudio(m_pSpec.AudioClipContext_Loop);
                    }
                }
                
                if (m_pSpec.AudioClipContext_End != -1)
                {
                    AudioManager.Get.PlayAudio(m_pSpec.AudioClipContext_End);
                }

                // If not syncing audio with animation, turn on audio idle proximity now (so that we don't have to 
                // wait until end animation is completed.
                if (!m_pSpec.AudioSyncedWithAnimations)
                {
                    m_pBuildingObject.TurnOnAudio_IdleProximity();
                }
            }
            
            CreateVFXForPhase();

        }
        
        /// <summary>
        /// Called with the state still End, so End-bound emitters finish; the state then returns to
        /// Idle and Idle's emitters are spawned.
        /// </summary>
        private void OnAnim_End_Finished()
        {
            NotifyVFX_PhaseChange();
            
            ResumeMainIdle();

            // If syncing audio, turn on audio idle proximity now, since end animation has finished.
            if (m_pSpec.AudioSyncedWithAnimations)
            {
                m_pBuildingObject.TurnOnAudio_IdleProximity();
            }
            
            CreateVFXForPhase();
        }

        /// <summary>
        /// Plays the idle animation with true and no callback, unlike the phase animations, so the
        /// cycle stays in Idle until ReplayAnimation starts it again.
        /// </summary>
        private void ResumeMainIdle()
        {
            m_eCurrentState = CurrentState.Idle;
            WB2D.BuildingView_2D pBldgView = m_pBuildingObject.BaseView as WB2D.BuildingView_2D;
            pBldgView.PlayAnimationForVisuals(m_pSpec.Main_VisualID, m_pSpec.Anim_Idle, true);
        }
        
        /// <summary>
        /// Returns the every-tap visual to its idle animation and, when the spec says so, hides it;
        /// ReplayAnimation shows it again on the next tap.
        /// </summary>
        private void OnAnim_EveryTap_Finished()
        {
            WB2D.BuildingView_2D pBldgView = m_pBuildingObject.BaseView as WB2D.BuildingView_2D;
            pBldgView.PlayAnimationForVisuals(m_pSpec.EveryTap_VisualID, m_pSpec.Anim_EveryTapIdle, true);
            if (m_pSpec.EveryTap_HideOnIdle)
            {
                pBldgView.GetVisuals(m_pSpec.EveryTap_VisualID)[0].SetAlpha(0);
            }
        }
        #endregion

        #region Helper Functions
        /// <summary>
        /// Called on every tap. From Idle it starts the Start→Loop→End chain; in Start, Loop or End
        /// the main animation is left running and only the every-tap animation replays, so a tap
        /// during End does not restart the cycle.
        /// </summary>
        private void ReplayAnimation()
        {
            WB2D.BuildingView_2D pBldgView = m_pBuildingObject.BaseView as WB2D.BuildingView_2D;
            
            // If the animations aren't currently playing, we must start the state machine to play them.
            switch (m_eCurrentState)
            {
                case CurrentState.Idle:
                {
                    NotifyVFX_PhaseChange();
                    m_eCurrentState = CurrentState.Start;
                    pBldgView.PlayAnimationForVisuals(m_pSpec.Main_VisualID, m_pSpec.Anim_Start, false, OnAnim_Start_Finished);
                    
                    // Create particles for the Start phase
                    if (GameLogic.Get.IsLowEndDevice() == false)
                    {
                        CreateVFXForPhase();
                    }

                    if (m_pSpec.AudioSyncedWithAnimations)
                    {
                        // If a start phase audio clip is defined, start playing it now (Loops & End sounds will trigger in the anim-state callbacks).
                        if (m_pSpec.AudioClipContext_Start != -1)
                        {
                            AudioManager.Get.PlayAudio(m_pSpec.AudioClipContext_Start);
                        }
                    }
                    else
                    {
                        // Unsynced Start audio runs on a coroutine that waits for the clip's
                        // length before starting the loop, independent of the animation's timing.
                        RALREVANEngine.Get.StartCoroutine(UtilitiesManager.Get.TrackCoroutine(Handle_UnsyncedStartToLoopAudio()));
                    }

                    // Turn off idle audio proximity.
                    m_pBuildingObject.TurnOffAudio_IdleProximity();
                    
                    break;
                }
                case CurrentState.Start:
                case CurrentState.Loop:
                case CurrentState.End:
                    break;
            }

            if (!string.IsNullOrEmpty(m_pSpec.EveryTap_VisualID))
            {
                if (m_pSpec.EveryTap_HideOnIdle)
                {
                    // When the visual is hidden on idle, it is made visible again before the tap
                    // animation plays.
                    pBldgView.GetVisuals(m_pSpec.EveryTap_VisualID)[0].SetAlpha(1);
                }

                pBldgView.PlayAnimationForVisuals(m_pSpec.EveryTap_VisualID, m_pSpec.Anim_EveryTap, false, OnAnim_EveryTap_Finished);
            }
        }

        // Because of bugs where a new animation is played before an in-progress anim finishes, we need to ensure we are on the correct animation.
        private void VerifyCorrectMainAnimationPlaying()
        {
            // Compares the first animation reported for the main visual with the state. A known
            // animation that does not match the state sends the cycle back to Idle; a name
            // matching none of the four changes nothing.
            WB2D.BuildingView_2D pBldgView = m_pBuildingObject.BaseView as WB2D.BuildingView_2D;
            List<string> lstAnimationsPlaying = pBldgView.GetCurrentAnimationsPlayingForVisual(m_pSpec.Main_VisualID);

            string strAnimPlaying = lstAnimationsPlaying[0];

            if (strAnimPlaying == m_pSpec.Anim_Idle)
            {
                if (m_eCurrentState != CurrentState.Idle)
                {
                    ResumeMainIdle();
                }
            }
            else if (strAnimPlaying == m_pSpec.Anim_Start)
            {
                if (m_eCurrentState != CurrentState.Start)
                {
                    ResumeMainIdle();
                }
            }
            else if (strAnimPlaying == m_pSpec.Anim_Loop)
            {
                if (m_eCurrentState != CurrentState.Loop)
                {
                    ResumeMainIdle();
                }
            }
            else if (strAnimPlaying == m_pSpec.Anim_End)
            {
                if (m_eCurrentState != CurrentState.End)
                {
                    ResumeMainIdle();
                }
            }
        }

        /// <summary>
        /// One configured emitter: it waits out its delay, then creates its particle system. It
        /// ends either after a set play time or when a named phase ends.
        /// </summary>
        class EmitterData : IDestroyable
        {
            public enum EmitterPhase
            {
                Delayed,
                Running_TimeOut,
                Running_PhaseEnd,
            }

            /// <summary>
            /// Counts down: first the delay, then, in Running_TimeOut, the play time.
            /// </summary>
            private float m_fCurrentTime;
            private JSON_Tuning_Game.JSON_Utilities.JSON_SimpleEmitterData m_pConfig;
            private EmitterPhase m_eCurrentPhase;
            private VFXManager.DelayedParticleSystem m_pParticleSystem;
            private BuildingObject m_pBuilding;
            
            public EmitterData(JSON_Tuning_Game.JSON_Utilities.JSON_SimpleEmitterData pEmitterConfig, BuildingObject pBuilding)
            {
                // A delay of zero or less creates the system on the first Update.
                m_fCurrentTime = pEmitterConfig.Delay;
                m_pConfig = pEmitterConfig;
                m_eCurrentPhase = EmitterPhase.Delayed;
                m_pParticleSystem = null;
                m_pBuilding = pBuilding;
            }

            /// <summary>
            /// Returns false only when a timed-out emitter has just released its particle system,
            /// which tells the owner to drop it. A phase-bound emitter always returns true here.
            /// </summary>
            public bool Update(float fDeltaTime)
            {
                m_fCurrentTime -= fDeltaTime;

                switch (m_eCurrentPhase)
                {
                    case EmitterPhase.Delayed:
                        if (m_fCurrentTime <= 0)
                        {
                            Transform pParentTransform = (m_pBuilding.BaseView as WB2D.BuildingView_2D).VFXRoot.transform;
                            // The tuned offset is scaled by a quarter of the world scale factor's
                            // x component. Example: offset (4, 2) with factor 2 gives (2, 1).
                            var pOffsetFromBuilding = new Vector2((float)m_pConfig.OffsetFromBuilding[0], (float)m_pConfig.OffsetFromBuilding[1]) * (JSONData.Get.ScreenPositions_WB.WorldScaleFactor.V2.x * 0.25f);
                            m_pParticleSystem = VFXManager.Get.CreateDelayedVFX(m_pConfig.EmitterID, pParentTransform, pOffsetFromBuilding, 0 , "World");

                            if (m_pConfig.PhaseToEnd.HasValue)
                            {
                                m_eCurrentPhase = EmitterPhase.Running_PhaseEnd;
                            }
                            else
                            {
                                // With no end phase, the emitter runs for its tuned time to play.
                                m_fCurrentTime = m_pConfig.TimeToPlay;
                                m_eCurrentPhase = EmitterPhase.Running_TimeOut;
                            }
                        }
                        break;
                    case EmitterPhase.Running_TimeOut:
                        if (m_fCurrentTime <= 0)
                        {
                            DestroyParticleSystem();
                            return false;
                        }
                        break;
                }

                return true;
            }

            /// <summary>
            /// Returns true when this emitter ends on the phase being left. This can happen while
            /// it is still Delayed, in which case no particle system was created and none is
            /// released.
            /// </summary>
            public bool Notify_PhaseChange(CurrentState eState)
            {
                if (m_pConfig.PhaseToEnd.HasValue &&
                    m_pConfig.PhaseToEnd.Value == eState)
                {
                    DestroyParticleSystem();
                    return true;
                }

                return false;
            }

            public void Destroy()
            {
                DestroyParticleSystem();
            }

            /// <summary>
            /// Nulling the reference makes repeat calls do nothing, so Destroy after a timeout or a
            /// phase end is harmless.
            /// </summary>
            private void DestroyParticleSystem()
            {
                if (m_pParticleSystem != null)
                {
                    m_pParticleSystem.ForceStop();
                    VFXManager.Get.RegisterVFX(m_pParticleSystem);
                    m_pParticleSystem = null;
                }
            }

        }

        /// <summary>
        /// Must be called before m_eCurrentState changes, so that PhaseToEnd matches the phase
        /// being left. Emitters that end are removed from the list.
        /// </summary>
        private void NotifyVFX_PhaseChange()
        {
            if (GameLogic.Get.IsLowEndDevice())
            {
                return;
            }
            
            List<EmitterData> lstNewParticles = new List<EmitterData>(m_lst_pActiveParticles.Count);
            for (int i = 0; i < m_lst_pActiveParticles.Count; i++)
            {
                if (!m_lst_pActiveParticles[i].Notify_PhaseChange(m_eCurrentState))
                {
                    lstNewParticles.Add(m_lst_pActiveParticles[i]);
                }
            }
            m_lst_pActiveParticles = lstNewParticles;
        }

        private void CreateVFXForPhase()
        {
            if (GameLogic.Get.IsLowEndDevice())
            {
                return;
            }

            // Tuning is keyed by the building spec's unique world object ID, and emitters by the
            // state name. A missing entry at either level spawns nothing.
            var pUtilityJSONData = JSONData.Get.Tuning_Game.Utilities.TryGetValueOrReturnDefault(m_pBuildingObject.Spec.UniqueWorldObjectID);

            if (pUtilityJSONData != null)
            {
                var arrEmitters = pUtilityJSONData.EmittersToPlay.TryGetValueOrReturnDefault(m_eCurrentState.ToString());
                if (arrEmitters != null)
                {
                    for (int i = 0; i < arrEmitters.Length; i++)
                    {
                        var pEmitterInfo = arrEmitters[i];
                        
                        // New emitters are appended to any that are still running, so effects from
                        // different phases can overlap.
                        EmitterData pData = new EmitterData(pEmitterInfo, m_pBuildingObject);
                        
                        m_lst_pActiveParticles.Add(pData);
                    }
                }
            }
        }
        #endregion

        #region Coroutines
        /// <summary>
        /// Used only in unsynced mode. With no Start clip it exits at once, leaving
        /// m_bPlayingStartAudio false so OnAnim_Start_Finished starts the loop. Otherwise it holds
        /// the flag for the clip's length and then starts the looped clip.
        /// </summary>
        private System.Collections.IEnumerator Handle_UnsyncedStartToLoopAudio()
        {
            if (m_pSpec.AudioClipContext_Start != -1)
            {
                m_bPlayingStartAudio = true;

                AudioManager.Get.PlayAudio(m_pSpec.AudioClipContext_Start);
            }
            else
            {
                yield break;
            }
            
            float fLength = AudioManager.Get.GetAudioClipLength(m_pSpec.AudioClipContext_Start);

            yield return new WaitForSeconds(fLength);

            m_bPlayingStartAudio = false;
            
            if (m_pSpec.AudioClipContext_Loop != -1)
            {
                AudioManager.Get.PlayLoopedAudio(m_pSpec.AudioClipContext_Loop);
            }
        }
        #endregion
    }
}
