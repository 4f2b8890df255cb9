/*
 * Drives one collectible resource pickup from spawn to collection as a small state machine
 * advanced by Update. The constructor resolves a DooberBehaviorSpec and creates the parent
 * GameObject. When an ejection spec applies, it also creates an EjectBouncer_3D that throws the
 * pickup across the grid. Update waits out any ejection delay, builds visuals lazily, steps the
 * bouncer until it settles or fades out, and then hands off to UpdateAnimData. That phase plays a
 * curve animation toward either a grid destination in world space or a screen location, and
 * reports bCollectNow once the curve's total time has elapsed. Destroy tears down the sprite,
 * text, decals and parent object that the instance owns.
 */
using RALREVAN.Util;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.TK2D
{
    public abstract partial class ResourceDoober : IDestroyable
    {
        #region State

        /// <summary>
        /// Current ground position and height. They are written only from the bouncer during
        /// ejection, or set once when there is no ejection spec. The world-seek phase snapshots
        /// them as its start point, and IsNearScreenPosition projects them to the screen.
        /// </summary>
        private Vector2                     m_vGridLocation;
        private float                       m_fGridHeight;

        /// <summary>
        /// Owns every visual of this doober as children. It is created in the constructor only when
        /// InstantDoobers is off, so in that mode it stays null and Destroy has nothing of its own
        /// to tear down.
        /// </summary>
        private GameObject                  m_pParentObject;

        /// <summary>
        /// Accumulates every Update delta, including time spent in the ejection delay, so the
        /// ejection scale ramp also counts the delay.
        /// </summary>
        private float                       m_fTimeSinceSpawn;
        private float                       m_fTimeSinceEjectionSettle;
        /// <summary>
        /// Playback clock for the settle animation. UpdateAnimData samples the curves and the decal
        /// scale curves at this time, and GetProgress divides it by the curve's total time.
        /// </summary>
        private float                       m_fTimeSincePostSettleMovementStarted;
        /// <summary>
        /// Set by ExpeditePostEjectSettleDelay. It lets the settle phase skip the PostEjectDelay
        /// hold once the pre-delay portion has played.
        /// </summary>
        private bool                        m_bExpeditedPostEjectSettleDelay;
        private bool                        m_bNotifiedEventHandlerOfMovement;
        /// <summary>
        /// Time spent falling after the peak or rising after a bounce, depending on which fade
        /// flags are set. It is never reset, so it sums across several such stretches.
        /// </summary>
        private float                       m_fTimeSincePeakOrBaseHeight;

        /// <summary>
        /// Non-null only while ejection is in progress. Update sets it to null when the throw ends,
        /// and that null is what switches the doober into the settle phase.
        /// </summary>
        private EjectBouncer_3D             m_pEjecter;

        /// <summary>
        /// Guards the one-time snapshot of start position and scale taken at the first
        /// UpdateAnimData call.
        /// </summary>
        private bool                        m_bInitializedPostSettle;
        private Vector2                     m_vFlyingLocation_Start;
        private float                       m_fFlyingScale_Start;
        private bool                        m_bHasBegunFading;

        /// <summary>
        /// One shared container for all grid-spawned doobers. It is created under
        /// GetWorldRootObject the first time any instance needs it, and every later instance reuses
        /// it.
        /// </summary>
        private static GameObject           s_pGameObject_Parent;

        #endregion


        #region Creation-Related Parameters
        //-------------------------------------
        // The following parameters are used
        // to create a resource doober.
        //-------------------------------------

        private Vector2?                    m_vScreenLocation_SpawnPos;
        /// <summary>
        /// Target of the world-seek flight. It stays at Vector2.zero with height 0 until
        /// SetGridLocationDestination is called.
        /// </summary>
        private Vector2                 m_vGridLocation_Destination;  
        private float                       m_fGridHeight_Destination;

        private Vector2                 m_vGridLocation_StartSeek;
        private float                       m_fGridHeight_StartSeek;

        private Vector2?                    m_vScreenLocation_Destination_Override;
        /// <summary>
        /// Negative means no override. Zero or more replaces the ejection spec's delay, so 0
        /// removes a delay the spec would otherwise impose.
        /// </summary>
        private float                       m_fEjectionDelayOverride;

        // Optional.
        private HashSet<int>                m_set_iMovementSectionsStarted = new HashSet<int>();

        /// <summary>
        /// Only looping VFX are kept here, so that Destroy can hand them back to VFXManager.
        /// One-shot systems are registered with the manager and not tracked.
        /// </summary>
        private VFXManager.DelayedParticleSystem    m_pParticleSystem;

        private bool                        m_bCreatedVFX;

        /// <summary>
        /// While set, UpdateAnimData leaves position, scale and alpha untouched and never reports
        /// collection. Update still keeps advancing the timers, so resuming jumps to the current
        /// point of the clip.
        /// </summary>
        private bool                        m_bSuspendAnimDataUpdate;

        #endregion


        #region Properties

        //-------------------------------------
        // The following parameters are set
        // by the developer after initialization.
        //-------------------------------------
        private object              m_pCustomData;
        /// <summary>
        /// Render layer pushed while visuals are built and passed to every VFX. It is 10 when the
        /// behavior is AlwaysOnTop, otherwise 8.
        /// </summary>
        private int                 m_iRenderLayer;
        //-------------------------------------


        //-------------------------------------
        // These parameters are set by
        // the entity during construction
        // and shouldn't be modified externally.
        //-------------------------------------

        // The resource this stands for.
        private string              m_strResourceCode;

        // The amount.
        private long                m_iResourceValue;

        // An alias that points the application to prepackaged
        // behavior configurations for doobers. See DooberBehaviorSpecManager.
        private string              m_strDooberContext;

        // The behavior spec for the doober. Ejection, flying, how it
        // appears visually, etc.
        private DooberBehaviorSpec  m_pDooberBehavior;

        public string ResourceCode
        {
            get { return m_strResourceCode; }
        }

        public long ResourceValue
        {
            get { return m_iResourceValue; }
        }

        public tk2dSprite Sprite
        {
            get { return m_pSprite_Doober; }
        }

        public DooberBehaviorSpec Behavior
        {
            get { return m_pDooberBehavior; }
        }

        public RALREVANText Text
        {
            get { return m_pText_Count; }
        }

        public object CustomData
        {
            get { return m_pCustomData; }
            set { m_pCustomData = value; }
        }

        public GameObject ParentObject
        {
            get { return m_pParentObject; }
        }

        #endregion


        #region Abstract Interface

        /// <summary>
        /// Subclasses map a grid location plus a height to coordinates. World positions place the
        /// parent object during ejection and world seeking; screen positions feed the distance test
        /// in IsNearScreenPosition.
        /// </summary>
        protected abstract Vector2 GetScreenPosition(Vector2 vGridLocation, float fGridHeight);
        protected abstract Vector2 GetWorldPosition(Vector2 vGridLocation, float fGridHeight);
        /// <summary>
        /// Called only the first time the shared s_pGameObject_Parent is created.
        /// </summary>
        protected abstract GameObject GetWorldRootObject();
        /// <summary>
        /// Base of the global depth range. Each doober adds COUNT times its behavior's DooberDepth
        /// to it.
        /// </summary>
        protected abstract int GetMinGlobalDepth();

        #endregion


        #region Life Cycle

        /// <summary>
        /// Invoked once per doober, at the end of the Update that first built the sprite. By then
        /// the parent already has its position and scale for that frame.
        /// </summary>
        public delegate void del_CreateVisuals(ResourceDoober pDoober);
        private del_CreateVisuals m_fnCreateVisuals;

        /// <summary>
        /// float.MinValue in fHeightOverride or fEjectAngleOverride means no override, and any
        /// negative fEjectionDelayOverride means no delay override. A grid spawn position takes
        /// precedence over a screen spawn position. With no grid position, the doober starts under
        /// the screen parent and gets no bouncer.
        /// </summary>
        public ResourceDoober(
            Vector2? vGridLocation_SpawnPos,
            Vector2? vScreenLocation_SpawnPos,
            string strResourceCode,
            long iResourceValue,
            string strDooberContext,
            float fHeightOverride = float.MinValue,
            float fEjectAngleOverride = float.MinValue,
            float fEjectionDelayOverride = -1f
            )
        {
            m_iResourceValue = iResourceValue;
            m_strResourceCode = strResourceCode;
            m_strDooberContext = strDooberContext;

            // The behavior comes from the resource spec's doober category combined with the
            // context, so resources in one category share behavior for a given context.
            m_pDooberBehavior = DooberBehaviorSpecManager.Get.GetDooberBehaviorSpecForResourceCategoryAndContext(
                ResourceSpecManager.Get.GetResourceSpec(strResourceCode).DooberResourceCategory, strDooberContext);

            m_iRenderLayer = m_pDooberBehavior.AlwaysOnTop == false ? 8 : 10;

            // With InstantDoobers on, nothing is created here, and the first regular Update
            // reports bCollectNow at once.
            if (DebugOptions.Get.InstantDoobers == false)
            {
                if (vGridLocation_SpawnPos != null)
                {
                    if(s_pGameObject_Parent == null)
                    {
                        s_pGameObject_Parent = MTLTK2D.Get.CreateEmptyGameObject("Doobers", GetWorldRootObject());
                    }

                    m_pParentObject = MTLTK2D.Get.CreateEmptyGameObject("Doober", s_pGameObject_Parent);

                    DooberEjectionSpec pEjectionSpec = m_pDooberBehavior.EjectionSpec;
                    if (pEjectionSpec != null)
                    {
                        // Which direction does this eject toward?
                        float speed = RALREVAN.Util.Math.GetRandomValueInRange(pEjectionSpec.EjectSpeed_Min, pEjectionSpec.EjectSpeed_Max);
                        // Speed and vertical angle are drawn from the spec's ranges. The vertical
                        // angle is in degrees and splits the speed into a ground component and an
                        // upward component.
                        float verticalAngle = RALREVAN.Util.Math.GetRandomValueInRange(pEjectionSpec.EjectAngle_Vertical_Degrees_Min, pEjectionSpec.EjectAngle_Vertical_Degrees_Max);

                        float baseXVelocity = speed * Mathf.Cos(verticalAngle * Mathf.Deg2Rad);
                        float verticalVelocity = speed * Mathf.Sin(verticalAngle * Mathf.Deg2Rad);

                        // Unlike the vertical angle, the horizontal angle is in radians, whether
                        // it is random in 0 to 2π or taken from fEjectAngleOverride.
                        float horizontalAngle = fEjectAngleOverride > float.MinValue ? fEjectAngleOverride : RALREVAN.Util.Math.GetRandomValueInRange(0f, Mathf.PI * 2f);

                        // Angle 0 throws along +y and π/2 along +x. Example: speed 10 at a 60
                        // degree vertical angle gives a ground speed of 5 and an upward speed of
                        // about 8.66. With horizontal angle π/2, the ground velocity is about (5,
                        // 0).
                        Vector2 worldVelocity = new Vector2(baseXVelocity * Mathf.Sin(horizontalAngle), baseXVelocity * Mathf.Cos(horizontalAngle));
                        m_pEjecter = new EjectBouncer_3D(vGridLocation_SpawnPos.Value, worldVelocity, fHeightOverride > float.MinValue ? fHeightOverride : pEjectionSpec.SpawnHeight, verticalVelocity,
                            pEjectionSpec.Acc_Gravity, pEjectionSpec.GroundHeight, pEjectionSpec.BounceCoefficient, pEjectionSpec.DragCoefficient, pEjectionSpec.MinHorizontalVelocity, pEjectionSpec.MinVerticalVelocity);
                    }
                    else
                    {
                        // Without an ejection spec, the doober rests at its spawn point, and its
                        // height defaults to 0 unless overridden.
                        m_vGridLocation = vGridLocation_SpawnPos.Value;
                        m_fGridHeight = fHeightOverride > float.MinValue ? fHeightOverride : 0f;

                        m_pParentObject.transform.SetPositionXY(GetWorldPosition(m_vGridLocation, m_fGridHeight));
                    }
                }
                else
                {
                    // Screen-spawned doobers are parented directly to the screen parent.
                    // UpdateAnimData moves them to the stored screen position on its first call.
                    m_pParentObject = MTLTK2D.Get.CreateEmptyGameObject("Doober", MTLTK2D.Get.ParentObject);
                    m_vScreenLocation_SpawnPos = vScreenLocation_SpawnPos;
                }

                // Each DooberDepth step moves the doober by COUNT (111) slots, so one doober's
                // sprites, decals and VFX stay inside their own band. Example: DooberDepth 2
                // starts 222 above GetMinGlobalDepth.
                m_pParentObject.transform.SetGlobalDepth(GetMinGlobalDepth() + (int)LocalSpriteDepth.COUNT * m_pDooberBehavior.DooberDepth);

                m_fEjectionDelayOverride = fEjectionDelayOverride;

                // If we have no delay whatsoever, then make the VFX now,
                // so that it has more time on screen than the doobers
                // (which gives the particle system the chance to fade out).
                if (m_pDooberBehavior.ShouldSpawnVFX && m_pDooberBehavior.DelayVFXUntilFinalMotion == false && fEjectionDelayOverride < 0f)
                {
                    CreateVFX();
                }

                // Perform a creation update just to make sure
                // create visuals is invoked.
                bool bCollectNow;
                // If the ejection delay is still running at time zero, this returns early and the
                // visuals are deferred to a later Update. bCreationUpdate also keeps this pass
                // from sending the post-settle movement notification.
                Update(0f, true, out bCollectNow);
            }
        }

        /// <summary>
        /// Replaces any earlier callback. When there is no ejection delay, the constructor's
        /// creation update has already built the visuals, so a callback registered afterwards is
        /// not called for that doober.
        /// </summary>
        public void RegisterCallback_CreateVisuals(del_CreateVisuals fnCreateVisuals)
        {
            m_fnCreateVisuals = fnCreateVisuals;
        }

        /// <summary>
        /// Releases the looping VFX to VFXManager, then destroys the text, sprite and decals before
        /// the parent object that holds them.
        /// </summary>
        public void Destroy()
        {
            if (m_pParticleSystem != null)
            {
                VFXManager.Get.AddDeadDelayedVFX(m_pParticleSystem);
            }

            RALREVANEngine.SafeDestroy(ref m_pText_Count);

            MTLTK2D.SafeDestroy(ref m_pSprite_Doober);

            MTLTK2D.SafeDestroyAndClear(m_dct_strDecalContext_to_pSprite);

            MTLTK2D.SafeDestroy(ref m_pParentObject);
        }

        public void Update(float fDeltaTime, bool bCreationUpdate, out bool bCollectNow)
        {
            bCollectNow = false;

            // Any regular Update in InstantDoobers mode collects immediately without touching
            // visuals or timers.
            if (DebugOptions.Get.InstantDoobers && bCreationUpdate == false)
            {
                bCollectNow = true;
            }
            else
            {
                m_fTimeSinceSpawn += fDeltaTime;

                DooberEjectionSpec pEjectSpec = m_pDooberBehavior.EjectionSpec;

                // Returns before any visual or VFX work, so during the delay the doober has no
                // sprite and bCollectNow stays false.
                if(IsUndergoingEjectionDelay() == true)
                {
                    return;
                }

                // Covers the case the constructor skipped because a delay override was given: the
                // VFX appears on the first update after the delay ends.
                if(m_pDooberBehavior.ShouldSpawnVFX && m_pDooberBehavior.DelayVFXUntilFinalMotion == false && m_bCreatedVFX == false)
                {
                    CreateVFX();
                }

                bool bCreatedVisualsThisUpdate = false;
                // Visuals are built the first time the delay has passed. The callback for them
                // runs only at the end of this Update, after positioning.
                if(m_pSprite_Doober == null)
                {
                    CreateVisuals();
                    bCreatedVisualsThisUpdate = true;
                }

                if (m_pEjecter != null)
                {
                    bool bEjectionShouldEnd = false;

                    m_pEjecter.Update(fDeltaTime);

                    // Height is read back together with the position, so the world placement and
                    // any later seek start both follow the bouncer's current arc.
                    m_vGridLocation = m_pEjecter.GetCurrentPosition(out m_fGridHeight);

                    m_pParentObject.transform.SetPositionXY(GetWorldPosition(m_vGridLocation, m_fGridHeight));

                    #region Scale Adjust

                    // Scale changes linearly with time since spawn. Example: StartScale 1 and
                    // ScaleDelta -0.2 give 0.7 at 1.5 seconds.
                    float fNewScale = pEjectSpec.StartScale + pEjectSpec.ScaleDelta * m_fTimeSinceSpawn;
                    m_pParentObject.transform.SetScaleXY(fNewScale, fNewScale);

                    #endregion

                    #region Fade Adjust

                    // Optional fade out near the peak height of the doober.
                    if ((pEjectSpec.BeginFadeOutAtPeakHeight && m_pEjecter.IsFalling()) || (pEjectSpec.BeginFadeOutAtBaseHeight && m_pEjecter.IsAscending()))
                    {
                        // The timer only advances while the chosen phase holds, so a fade pauses
                        // during the opposite phase of a bounce.
                        m_fTimeSincePeakOrBaseHeight += fDeltaTime;

                        if (m_fTimeSincePeakOrBaseHeight >= pEjectSpec.FadeOutDelay)
                        {
                            m_bHasBegunFading = true;

                            float fFadeTime = m_fTimeSincePeakOrBaseHeight - pEjectSpec.FadeOutDelay;
                            // Once past FadeOutDelay, the fade time runs from 0 to FadeOutTime and
                            // maps alpha from 1 down to 0. The count text follows the sprite's
                            // alpha.
                            float alpha = RALREVAN.Util.Math.GetInterpolatedValue(1f, 0f, 0f, pEjectSpec.FadeOutTime, fFadeTime);

                            m_pSprite_Doober.SetAlpha(alpha);
                            if (m_pText_Count != null)
                            {
                                m_pText_Count.SetAlpha(alpha);
                            }

                            // A fully faded doober ends its ejection early and hands over to the
                            // settle phase from wherever it is at that moment.
                            if(Mathf.Approximately(alpha, 0f))
                            {
                                bEjectionShouldEnd = true;
                            }
                        }
                    }

                    #endregion

                    // A non-negative MaxBounceCount ends ejection as soon as vertical motion stops
                    // or the bounce cap is reached, even if the doober still slides. A negative
                    // value waits for full rest.
                    if(pEjectSpec.MaxBounceCount >= 0)
                    {
                        if(m_pEjecter.IsAtRest_Vertically() || m_pEjecter.GetBounceCount() >= pEjectSpec.MaxBounceCount)
                        {
                            bEjectionShouldEnd = true;
                        }
                    }
                    else if(m_pEjecter.IsAtRest())
                    {
                        bEjectionShouldEnd = true;
                    }

                    if (bEjectionShouldEnd)
                    {
                        // Dropping the bouncer lets the settle block below run in this same
                        // Update.
                        m_pEjecter = null;
                    }
                }
                
                if (m_pEjecter == null)
                {
                    // Pre-delay stretch: the animation clock advances but is clamped at
                    // PostEjectDurationBeforeDelay. The clip plays its opening part and then holds
                    // there through PostEjectDelay.
                    if(m_fTimeSinceEjectionSettle < m_pDooberBehavior.PostEjectDurationBeforeDelay)
                    {
                        m_fTimeSincePostSettleMovementStarted += fDeltaTime;

                        m_fTimeSincePostSettleMovementStarted = System.Math.Min(m_fTimeSincePostSettleMovementStarted, m_pDooberBehavior.PostEjectDurationBeforeDelay);
                    }

                    m_fTimeSinceEjectionSettle += fDeltaTime;

                    // Example: PostEjectDurationBeforeDelay 0.3 and PostEjectDelay 0.5 play the
                    // clip for 0.3 s, hold until 0.8 s after settling, then resume. With the
                    // expedite flag set, it resumes at 0.3 s.
                    if (m_fTimeSinceEjectionSettle >= m_pDooberBehavior.PostEjectDelay + m_pDooberBehavior.PostEjectDurationBeforeDelay
                        || (m_fTimeSinceEjectionSettle >= m_pDooberBehavior.PostEjectDurationBeforeDelay && m_bExpeditedPostEjectSettleDelay))
                    {
                        if (m_pDooberBehavior.ShouldSpawnVFX && m_bCreatedVFX == false)
                        {
                            CreateVFX();
                        }

                        // The notification goes out once, and never from the constructor's
                        // creation update.
                        if(m_bNotifiedEventHandlerOfMovement == false && bCreationUpdate == false)
                        {
                            EventHandler.Get.Notify_DooberStartedMoving_PostSettle(this);
                            m_bNotifiedEventHandlerOfMovement = true;
                        }

                        m_fTimeSincePostSettleMovementStarted += fDeltaTime;

                        // After the threshold, the clock gets an extra PostEjectSettleSpeedAdjust
                        // times the delta, so playback runs at 1 + PostEjectSettleSpeedAdjust
                        // speed. A negative adjust slows it.
                        if(m_fTimeSincePostSettleMovementStarted > m_pDooberBehavior.PostEjectSettleTimeThresholdForSpeedAdjust)
                        {
                            m_fTimeSincePostSettleMovementStarted += m_pDooberBehavior.PostEjectSettleSpeedAdjust * fDeltaTime;
                        }
                    }

                    // Runs every frame after settling, including during the hold, so decals keep
                    // animating. Outside InstantDoobers mode, this is the only place bCollectNow
                    // can become true.
                    UpdateAnimData(fDeltaTime, out bCollectNow);
                }

                if (bCreatedVisualsThisUpdate == true && m_fnCreateVisuals != null)
                {
                    m_fnCreateVisuals(this);
                }
            }
        }

        /// <summary>
        /// An override of zero or more is checked against time since spawn on its own. The ejection
        /// spec's EjectionDelay applies only when there is no override, and without an ejection
        /// spec there is no delay at all.
        /// </summary>
        public bool IsUndergoingEjectionDelay()
        {
            bool bResult = false;

            if (m_fEjectionDelayOverride >= 0f)
            {
                if (m_fTimeSinceSpawn < m_fEjectionDelayOverride)
                {
                    bResult = true;
                }
            }
            else if (m_pDooberBehavior.EjectionSpec != null && (m_fTimeSinceSpawn < m_pDooberBehavior.EjectionSpec.EjectionDelay))
            {
                bResult = true;
            }

            return bResult;
        }

        public bool AwardResourcesOnSpawn()
        {
            return m_pDooberBehavior.AwardResourcesOnSpawn;
        }

        /// <summary>
        /// Only doobers whose behavior is UserCollectible can match. The radius is compared squared
        /// to avoid a square root, so a 20 unit radius is passed as 400.
        /// </summary>
        public bool IsNearScreenPosition(Vector2 vScreenPosition, float fRadiusSquared)
        {
            return (m_pDooberBehavior.UserCollectible &&
                    (vScreenPosition - GetScreenPosition(m_vGridLocation, m_fGridHeight)).sqrMagnitude <= fRadiusSquared);
        }

        /// <summary>
        /// Read on every world-seek update, so a new destination retargets the flight mid-animation
        /// while the start snapshot stays fixed.
        /// </summary>
        public void SetGridLocationDestination(Vector2 vGridLocation_Destination, float fGridHeight_Destination)
        {
            m_vGridLocation_Destination = vGridLocation_Destination;
            m_fGridHeight_Destination = fGridHeight_Destination;
        }

        /// <summary>
        /// Once set, this wins over the tuning tables in GetDestinationScreenLocation. That method
        /// is consulted only when FlyToScreenLocation_LocationContext is non-empty, and nothing
        /// here clears the override.
        /// </summary>
        public void SetScreenLocationDestination(Vector2 vScreenLocation_Destination)
        {
            m_vScreenLocation_Destination_Override = vScreenLocation_Destination;
        }

        public bool HasBegunFading()
        {
            return m_bHasBegunFading;
        }

        // Note that this can only mean anything if you're
        // flying to a screen position right now and will
        // need some work if we use the FadeOut presentation mode
        // for flying doobers.
        public float GetProgress()
        {
            // The settle clock divided by the clip's total time reaches 1 at about the update
            // where UpdateAnimData reports collection.
            MultidimensionalCurveData pData_Anims = DooberBehaviorSpecManager.Get.GetPresentationAnim(m_pDooberBehavior.PostEjectSettleAnimKey);
            return m_fTimeSincePostSettleMovementStarted / pData_Anims.GetTotalTime();
        }

        public void ExpeditePostEjectSettleDelay()
        {
            m_bExpeditedPostEjectSettleDelay = true;
        }

        /// <summary>
        /// Samples the settle animation at fTime for a flight from vStart to vDestination, the same
        /// way as the flight to a grid location: the curves' positions lerp between the two ends,
        /// their scales multiply vStartScale. True once the animation has run its full time.
        /// </summary>
        private bool GetAnimData(string strAnimKey, float fTime, Vector2 vStart, Vector2 vDestination, Vector2 vStartScale,
            out Vector2 vLocation, out Vector2 vScale, out float fAlpha)
        {
            MultidimensionalCurveData pData_Anims = DooberBehaviorSpecManager.Get.GetPresentationAnim(strAnimKey);
            MultidimensionalCurveData.State pState_Current = pData_Anims.GetCurrentState(fTime);

            // Curve positions are fractions between the two ends. Example: Position_X 0.5 between
            // x 100 and x 300 gives 200.
            vLocation = new Vector2(RALREVAN.Util.Math.GetInterpolatedValue(vStart.x, vDestination.x, pState_Current.Position_X),
                                    RALREVAN.Util.Math.GetInterpolatedValue(vStart.y, vDestination.y, pState_Current.Position_Y));
            vScale = new Vector2(pState_Current.Scale_X * vStartScale.x, pState_Current.Scale_Y * vStartScale.y);
            fAlpha = pState_Current.Alpha;

            // This return value is what the screen-flight branch passes out as bCollectNow.
            return fTime >= pData_Anims.GetTotalTime();
        }

        #endregion


        #region Decals

        /// <summary>
        /// Created on the first decal and keyed by decal context, so it stays null for doobers
        /// without decals. GetDecal handles the null; GetAllDecals returns it as is.
        /// </summary>
        private Dictionary<string, tk2dSprite> m_dct_strDecalContext_to_pSprite;

        public tk2dSprite GetDecal(string strDecalContext)
        {
            return m_dct_strDecalContext_to_pSprite == null ? null : m_dct_strDecalContext_to_pSprite.TryGetValueOrReturnDefault(strDecalContext);
        }

        public Dictionary<string, tk2dSprite> GetAllDecals()
        {
            return m_dct_strDecalContext_to_pSprite;
        }

        #endregion


        #region Visuals Management

        public enum LocalSpriteDepth
        {
            // These are arranged such that each int is still "more forward" than the last,
            // even though it's 3D. 
            Decal_Front = 0,
            Text = 1,
            TextOutline = 2,
            Doober_Min = 3,
            Doober_Max = 4,

            Decal_Back1 = 5,
            Decal_Back2,
            Decal_Back3,
            Decal_Back4,

            /// <summary>
            /// VFX_Depth sits 50 slots past VFX_Depth_Min and 50 slots before VFX_BufferDepth_Max.
            /// The values are 9, 59, 60 and 110, which makes COUNT 111.
            /// </summary>
            VFX_Depth_Min = Decal_Back4 + 1,
            VFX_BufferDepth_Min = VFX_Depth_Min + 50,
            VFX_Depth = VFX_BufferDepth_Min + 1,
            VFX_BufferDepth_Max = VFX_Depth + 50,

            COUNT = VFX_BufferDepth_Max + 1,
            LAST = COUNT - 1,
        };

        private tk2dSprite m_pSprite_Doober;
        private RALREVANText m_pText_Count;

        private void CreateVisuals()
        {
            // Everything created until the matching PopRenderLayer lands on this doober's layer.
            // The count text reads that layer back through CurrentRenderLayer.
            MTLTK2D.Get.PushRenderLayer(m_iRenderLayer);

            bool bIsSpriteAssetListKey;
            string strAsset_Icon = GetDooberIconAsset(out bIsSpriteAssetListKey);

            if (bIsSpriteAssetListKey == true)
            {
                RALREVANVisual2D pVisual_Icon = TK2DFactory.Get.CreateVisualFromAssetListKey(strAsset_Icon, (float)LocalSpriteDepth.Doober_Min, (float)LocalSpriteDepth.Doober_Min + 1f, m_pParentObject.transform);
                m_pSprite_Doober = (pVisual_Icon as RALREVANSprite).Sprite;
            }
            else
            {
                m_pSprite_Doober = TK2DFactory.Get.CreateSprite(null, strAsset_Icon, (float)LocalSpriteDepth.Doober_Min, m_pParentObject.transform);
            }

            // The icon sits at the parent's origin with no rotation, so the parent's transform
            // alone positions and scales it.
            m_pSprite_Doober.SetPositionXY(0f, 0f);

            m_pSprite_Doober.SetRotation_Degrees(0f);

            foreach (string strDecalContext in m_pDooberBehavior.DecalConfigs)
            {
                JSON_Tuning_TK2D.JSON_Doobers.JSON_DecalConfig pDecalConfig = JSONData.Get.Tuning_TK2D.Doobers.DecalConfigs[strDecalContext];

                // SpriteDepth in the tuning data must be an exact LocalSpriteDepth name, or
                // Enum.Parse throws.
                LocalSpriteDepth eSpriteDepth = (LocalSpriteDepth)Enum.Parse(typeof(LocalSpriteDepth), pDecalConfig.SpriteDepth);

                tk2dSprite pSprite_Decal = TK2DFactory.Get.CreateSprite(null, pDecalConfig.Asset, (float)eSpriteDepth, m_pParentObject.transform);
                pSprite_Decal.SetPositionXY(pDecalConfig.Pos.V2);

                // Dictionary.Add throws if DecalConfigs repeats a context.
                m_dct_strDecalContext_to_pSprite = m_dct_strDecalContext_to_pSprite ?? new Dictionary<string, tk2dSprite>();
                m_dct_strDecalContext_to_pSprite.Add(strDecalContext, pSprite_Decal);
            }

            if (m_pDooberBehavior.ShowCountText)
            {
                string strResourceCount;
                // With the sign shown, zero and positive counts get a leading "+". Without it, the
                // magnitude is shown, and System.Math.Abs throws OverflowException for
                // long.MinValue.
                if (m_pDooberBehavior.ShowSignForCount)
                {
                    strResourceCount = RALREVAN.Util.Text.ConvertToStringWithDecimalSeparators(m_iResourceValue);

                    if (m_iResourceValue >= 0)
                    {
                        strResourceCount = "+" + strResourceCount;
                    }
                }
                else
                {
                    strResourceCount = RALREVAN.Util.Text.ConvertToStringWithDecimalSeparators(System.Math.Abs(m_iResourceValue));
                }

                // The text layout comes from the tuning TextConfigs entry named by
                // TextOffsetContext.
                m_pText_Count = new RALREVANText(JSONData.Get.Tuning_TK2D.Doobers.TextConfigs[m_pDooberBehavior.TextOffsetContext], 1f, m_pParentObject.transform,
                    MTLTK2D.Get.CurrentRenderLayer, strResourceCount, false);
            }

            MTLTK2D.Get.PopRenderLayer();
        }

        #endregion


        #region Animation Data

        private void UpdateAnimData(float fDecalRotateDeltaTime, out bool bCollectNow)
        {
            DooberEjectionSpec pEjectSpec = m_pDooberBehavior.EjectionSpec;

            // If this doober wants to go seek the world right after
            // it lands (as opposed to seeking the screen position, which
            // is the default).
            if(pEjectSpec != null && pEjectSpec.SeekWorldLocAfterSettle)
            {
                // The seek starts at the spot where ejection ended, and the flight scale starts
                // from the parent's scale at that moment.
                if(m_bInitializedPostSettle == false)
                {
                    m_vGridLocation_StartSeek = m_vGridLocation;
                    m_fGridHeight_StartSeek = m_fGridHeight;

                    m_bInitializedPostSettle = true;

                    #region Scale Prep

                    m_fFlyingScale_Start = m_pParentObject.transform.GetScaleX();

                    #endregion
                }

                // Suspension freezes the pose and withholds collection, but the snapshot above has
                // already been taken.
                if (m_bSuspendAnimDataUpdate)
                {
                    bCollectNow = false;
                }
                else
                {
                    MultidimensionalCurveData pData_Anims = DooberBehaviorSpecManager.Get.GetPresentationAnim(m_pDooberBehavior.PostEjectSettleAnimKey);
                    MultidimensionalCurveData.State pState_Current = pData_Anims.GetCurrentState(m_fTimeSincePostSettleMovementStarted);

                    // Each axis, including height, blends by its own curve channel, so a curve can
                    // arc the height while x and y move straight.
                    float fLerpedX = RALREVAN.Util.Math.GetInterpolatedValue(m_vGridLocation_StartSeek.x, m_vGridLocation_Destination.x, pState_Current.Position_X);
                    float fLerpedY = RALREVAN.Util.Math.GetInterpolatedValue(m_vGridLocation_StartSeek.y, m_vGridLocation_Destination.y, pState_Current.Position_Y);
                    float fLerpedZ = RALREVAN.Util.Math.GetInterpolatedValue(m_fGridHeight_StartSeek, m_fGridHeight_Destination, pState_Current.Position_Z);

                    m_pParentObject.transform.SetPositionXY(GetWorldPosition(new Vector2(fLerpedX, fLerpedY), fLerpedZ));
                    // Curve scale multiplies the scale taken at settle time. Example: settling at
                    // 0.7 with a curve scale of 1.2 gives 0.84.
                    m_pParentObject.transform.SetScaleXY(pState_Current.Scale_X * m_fFlyingScale_Start, pState_Current.Scale_Y * m_fFlyingScale_Start);

                    m_pSprite_Doober.SetAlpha(pState_Current.Alpha);
                    if (m_pText_Count != null)
                    {
                        m_pText_Count.SetAlpha(pState_Current.Alpha);
                    }

                    // Collection is reported once the settle clock reaches the clip's total time,
                    // so speed adjustments and the hold both shift when that happens.
                    bCollectNow = m_fTimeSincePostSettleMovementStarted >= pData_Anims.GetTotalTime();
                }
            }
            // The stock behavior is to seek the screen position.
            else
            {
                if (m_bInitializedPostSettle == false)
                {
                    // Unity's SetParent keeps the world position, so the local position read below
                    // is where the doober settled, expressed in the screen parent's space. A
                    // screen spawn position overrides it.
                    m_pParentObject.transform.SetParent(MTLTK2D.Get.ParentObject.transform);

                    if(m_vScreenLocation_SpawnPos != null)
                    {
                        m_pParentObject.transform.SetPositionXY(m_vScreenLocation_SpawnPos.Value);
                    }

                    m_vFlyingLocation_Start = m_pParentObject.transform.GetLocalPositionXY();

                    #region Scale Prep

                    // The goal of this check is just to integrate making doobers smaller over time,
                    // without having to go in and tweak a bunch of currencies to make that happen.
                    if (m_pDooberBehavior.ScaleIndependentOfWorld)
                    {
                        // With ScaleIndependentOfWorld, the tuning StartScale replaces the scale
                        // the doober had in the world.
                        m_fFlyingScale_Start = JSONData.Get.Tuning_TK2D.Doobers.StartScale.Float;
                    }
                    else
                    {
                        m_fFlyingScale_Start = m_pParentObject.transform.GetScaleX();
                    }

                    #endregion

                    m_bInitializedPostSettle = true;
                }

                Vector2 vScreenLocation_Destination;
                // The destination is recomputed every update, so an override set mid-flight takes
                // effect at once. With neither context set, the doober animates in place.
                if (string.IsNullOrEmpty(m_pDooberBehavior.FlyToScreenLocation_LocationContext) == false)
                {
                    vScreenLocation_Destination = GetDestinationScreenLocation();
                }
                else if (string.IsNullOrEmpty(m_pDooberBehavior.FlyToScreenLocation_OffsetContext) == false)
                {
                    vScreenLocation_Destination = m_vFlyingLocation_Start + GetDestinationOffsetScreenLocation();
                }
                else
                {
                    vScreenLocation_Destination = m_vFlyingLocation_Start;
                }

                if (m_bSuspendAnimDataUpdate)
                {
                    bCollectNow = false;
                }
                else
                {
                    Vector2 vLocation;
                    Vector2 vScale;
                    float alpha;

                    bCollectNow = GetAnimData(m_pDooberBehavior.PostEjectSettleAnimKey, m_fTimeSincePostSettleMovementStarted, m_vFlyingLocation_Start, vScreenLocation_Destination, new Vector2(m_fFlyingScale_Start, m_fFlyingScale_Start),
                        out vLocation, out vScale, out alpha);

                    m_pParentObject.transform.SetPositionXY(vLocation);

                    m_pParentObject.transform.SetScaleXY(vScale);

                    m_pSprite_Doober.SetAlpha(alpha);
                    if (m_pText_Count != null)
                    {
                        m_pText_Count.SetAlpha(alpha);
                    }
                }
            }

            #region Decal Update

            // Decals update even while anim data is suspended. Rotation uses RotateSpeed in
            // degrees per second of the passed delta; scale curves sample the settle clock, so
            // they hold when that clock holds.
            if (m_dct_strDecalContext_to_pSprite != null)
            {
                foreach (KeyValuePair<string, tk2dSprite> pair in m_dct_strDecalContext_to_pSprite)
                {
                    JSON_Tuning_TK2D.JSON_Doobers.JSON_DecalConfig pDecalConfig = JSONData.Get.Tuning_TK2D.Doobers.DecalConfigs[pair.Key];

                    if (Mathf.Approximately(pDecalConfig.RotateSpeed, 0f) == false)
                    {
                        pair.Value.Rotate_Degrees(pDecalConfig.RotateSpeed * fDecalRotateDeltaTime);
                    }

                    if (string.IsNullOrEmpty(pDecalConfig.ScaleCurve) == false)
                    {
                        float fNewScale = InspectorTuning.Get.GetCurve(pDecalConfig.ScaleCurve).Evaluate(m_fTimeSincePostSettleMovementStarted);
                        pair.Value.SetScaleXY(fNewScale, fNewScale);
                    }
                }
            }

            #endregion
        }

        #endregion


        #region Asset Responsibility

        /// <summary>
        /// Tries the most specific asset key first. For context Shop and value 50, it asks for
        /// "Doober Icon (Shop)", then "Doober Icon 50", then "Doober Icon". The out flag comes from
        /// whichever lookup ran last.
        /// </summary>
        private string GetDooberIconAsset(out bool bIsSpriteAssetListKey)
        {
            string strResult = ResourceSpecManager.Get.GetAsset(m_strResourceCode, "Doober Icon (<CONTEXT>)".Replace("<CONTEXT>", m_strDooberContext), out bIsSpriteAssetListKey);

            if (string.IsNullOrEmpty(strResult))
            {
                strResult = ResourceSpecManager.Get.GetAsset(m_strResourceCode, "Doober Icon <AMOUNT>".Replace("<AMOUNT>", m_iResourceValue.ToString()), out bIsSpriteAssetListKey);
            }

            if (string.IsNullOrEmpty(strResult))
            {
                strResult = ResourceSpecManager.Get.GetAsset(m_strResourceCode, "Doober Icon", out bIsSpriteAssetListKey);
            }

            return strResult;
        }

        #endregion


        #region Navigation Data

        /// <summary>
        /// The first screen-flight update's initialization overwrites this value, so a call has
        /// lasting effect only after that update has run.
        /// </summary>
        public void SetFlyingLocation_Start(Vector2 vLocation_Start)
        {
            m_vFlyingLocation_Start = vLocation_Start;
        }

        public UnityEngine.Vector2 GetDestinationGridLocation(out float fGridHeight_Destination)
        {
            fGridHeight_Destination = m_fGridHeight_Destination;
            return m_vGridLocation_Destination;
        }

        /// <summary>
        /// Lookup order is the override, then the key LocationContext_ResourceCode, then
        /// LocationContext alone. Subclasses can override this method.
        /// </summary>
        public virtual Vector2 GetDestinationScreenLocation()
        {
            if(m_vScreenLocation_Destination_Override != null)
            {
                return m_vScreenLocation_Destination_Override.Value;
            }

            ScreenVector2 pVector = JSONData.Get.Tuning_TK2D.Doobers.DestinationScreenLocations.TryGetValueOrReturnDefault(m_pDooberBehavior.FlyToScreenLocation_LocationContext + "_" + m_strResourceCode);

            if (pVector == null)
            {
                pVector = JSONData.Get.Tuning_TK2D.Doobers.DestinationScreenLocations.TryGetValueOrReturnDefault(m_pDooberBehavior.FlyToScreenLocation_LocationContext);
            }

            return pVector.V2;
        }

        private Vector2 GetDestinationOffsetScreenLocation()
        {
            // Same two-step lookup as the destination, but in the offset table. UpdateAnimData
            // adds the result to the flight start.
            ScreenVector2 pVector = JSONData.Get.Tuning_TK2D.Doobers.DestinationScreenLocations_Offset.TryGetValueOrReturnDefault(m_pDooberBehavior.FlyToScreenLocation_OffsetContext + "_" + m_strResourceCode);

            if (pVector == null)
            {
                pVector = JSONData.Get.Tuning_TK2D.Doobers.DestinationScreenLocations_Offset.TryGetValueOrReturnDefault(m_pDooberBehavior.FlyToScreenLocation_OffsetContext);
            }

            return pVector.V2;
        }

        #endregion


        #region Suspension of Anim Data Update

        /// <summary>
        /// Pairs with ResumeAnimDataUpdate. Ejection and the timers keep running while suspended.
        /// </summary>
        public void SuspendAnimDataUpdate()
        {
            m_bSuspendAnimDataUpdate = true;
        }

        public void ResumeAnimDataUpdate()
        {
            m_bSuspendAnimDataUpdate = false;
        }

        #endregion


        #region VFX

        /// <summary>
        /// Creates one VFX per non-empty context in the resource spec, attached at the parent's
        /// origin at VFX_Depth. m_bCreatedVFX is set even when the spec lists no contexts, so no
        /// later update retries.
        /// </summary>
        private void CreateVFX()
        {
            string[] strVFXContextArray = ResourceSpecManager.Get.GetResourceSpec(m_strResourceCode).VFXContexts;

            if (strVFXContextArray != null)
            {
                for (int i = 0; i < strVFXContextArray.Length; ++i)
                {
                    string strVFXContext = strVFXContextArray[i];
                    if (string.IsNullOrEmpty(strVFXContext) == false)
                    {
                        // Looping systems are created delayed and kept for Destroy; one-shot
                        // systems are created and registered with VFXManager instead.
                        if (VFXManager.Get.IsVFXLooping(strVFXContext))
                        {
                            m_pParticleSystem = VFXManager.Get.CreateDelayedVFX(strVFXContext, m_pParentObject.transform, Vector3.zero, (int)LocalSpriteDepth.VFX_Depth,
                                null, m_iRenderLayer);
                        }
                        else
                        {
                            VFXManager.RALREVANParticleSystem pSystem = VFXManager.Get.CreateVFX(strVFXContext, m_pParentObject.transform, Vector3.zero, (int)LocalSpriteDepth.VFX_Depth,
                                null, m_iRenderLayer);
                            VFXManager.Get.RegisterVFX(pSystem);
                        }
                    }
                }
            }

            m_bCreatedVFX = true;
        }
        #endregion
    }
}
