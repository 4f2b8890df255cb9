/*
 * Pans, pinches, throws and seeks a 2D map by moving and uniformly scaling one root GameObject,
 * whose local position is the view offset and whose X scale is the view scale. Touch handlers
 * build an uncapped offset and scale. ClampMapOffset and the pinch code turn any excess beyond the
 * soft bounds into a smaller displayed excess through fall-off functions, and the GetUncapped
 * methods invert that so the stored values match the transform. Update applies the throw, steps
 * any active seek toward a grid location, and, one Update after the user lets go, eases scale and
 * offset back inside the soft bounds. Grid, map and screen conversions share two spacing vectors
 * derived from the tile ratio, while RefreshBounds (not called by the constructor) fills the
 * screen size and offset bounds.
 */
using System.Collections;
using System.Collections.Generic;
using RALREVAN.TK2D;
using UnityEngine;
using RALREVAN.Util;

namespace RALREVAN.TK2D
{

    /// <summary>
    /// Subclasses implement GetFullSize, the map size at scale 1 in offset units, and may override
    /// HandleViewChange and the soft scale limits; every view change computed here is applied to
    /// m_pGameObject_Root.
    /// </summary>
    public abstract class MapView : IDestroyable
    {

        /// <summary>
        /// Its local XY position is the displayed offset and its X scale the displayed scale; every
        /// offset or scale this class reads comes from this transform.
        /// </summary>
        protected GameObject m_pGameObject_Root;

        /// <summary>
        /// Filled only by RefreshBounds; half of it is the screen centre used by seeks, double-tap
        /// zoom and the scale easing.
        /// </summary>
        protected Vector2 m_vScreenSize;
        protected float m_fScreenWidth;
        protected float m_fScreenHeight;

        /// <summary>
        /// Soft offset bounds at scale 1, set by RefreshBounds: max is 0 and min is screen size
        /// minus full map size, so a 3000 by 2000 map on a 1000 by 800 screen gives X in [-2000, 0]
        /// and Y in [-1200, 0]. The GetMin/MaxOffset methods adjust them for the current scale.
        /// </summary>
        protected float m_fMaxY;
        protected float m_fMinY;
        protected float m_fMaxX;
        protected float m_fMinX;

        /// <summary>
        /// Computed in the constructor as r·√2·cos(asin(1/r)) for tile ratio r; for r = 2 that is 2
        /// · 1.414 · 0.866 ≈ 2.449 units per grid height at scale 1.
        /// </summary>
        protected float m_fVerticalPixelsPerGridHeight;

        /// <summary>
        /// Unscaled step for one grid unit: +X is (r, -1) and +Y is (-r, -1), so with r = 2 grid
        /// (1,1) sits at (0, -2).
        /// </summary>
        protected Vector2 m_vSpacingX;
        protected Vector2 m_vSpacingY;

        private JSON_MapConfig m_jMapConfig;

        /// <summary>
        /// A seek is active exactly while this holds a value; DisableSeek clears it together with
        /// the target scale.
        /// </summary>
        private Vector2? m_vSeekGridLocation;
        private float? m_fSeekScale;
        private string m_strSeekContext;
        private Progressor_0to1 m_pSeekProgressor;
        /// <summary>
        /// Captured when a new seek starts; the eased progress interpolates from these, and
        /// retargeting with bNewSeek false keeps them.
        /// </summary>
        private float m_fSeekInitialDistance;
        private float m_fSeekInitialScale;

        /// <summary>
        /// Applied to the amount by which scale or offset exceeds its soft bound; their
        /// GetInputFromOutput is used by the GetUncapped methods to go back the other way.
        /// </summary>
        private Function_Hyperbolic m_fFunction_MaxScaleFallOff;
        private Function_Hyperbolic m_fFunction_MinScaleFallOff;
        private Function_Hyperbolic m_fFunction_TranslateFallOff;

        /// <summary>
        /// Set by every touch handler and cleared by OnTouchUp; the second flag delays the
        /// return-to-bounds easing by one Update after release.
        /// </summary>
        private bool m_bUserHasControl;
        private bool m_bHasWaitedAFrameSinceUserHadControl;

        private float m_fStartingPinchScale;
        /// <summary>
        /// Pinch result before fall-off; the transform holds the displayed value. Pinch multiplies
        /// from m_fStartingPinchScale, so pinching back retraces the same path.
        /// </summary>
        private float m_fUncappedScale;
        /// <summary>
        /// Timers and start values for the return-to-bounds easing; Update resets them on every
        /// frame in which that axis is not being returned.
        /// </summary>
        private float m_fElapsedTimeReturningScaleToConstraints;
        private float m_fScaleAtBeginningOfReturnToConstraints;

        /// <summary>
        /// Sum of pan moves before fall-off; ApplyTouchDisplacement writes it to the transform and
        /// ClampMapOffset then pulls the transform back.
        /// </summary>
        private Vector2 m_vUncappedOffset;
        private float m_fElapsedTimeReturningOffsetToConstraints_X;
        private float m_fOffsetAtBeginningOfReturnToConstraints_X;
        private float m_fElapsedTimeReturningOffsetToConstraints_Y;
        private float m_fOffsetAtBeginningOfReturnToConstraints_Y;

        /// <summary>
        /// Starts at float.MaxValue so the first click can never complete a double click.
        /// </summary>
        private float m_fTimeSincePreviousClick = float.MaxValue;

        private SwipeThrowHandler m_pSwipeThrowHandler;

        /// <summary>
        /// The tile ratio r must be at least 1, since the angle is asin(1/r) and Mathf.Asin gives
        /// NaN above 1. HandleViewChange is called virtually at the end, so a subclass override
        /// runs before the subclass constructor body.
        /// </summary>
        public MapView(GameObject pGameObject_Parent, JSON_MapConfig jMapConfig)
        {
            m_jMapConfig = jMapConfig;

            m_vSpacingX = new Vector2(m_jMapConfig.MapTileRatio_XOverY, -1);
            m_vSpacingY = new Vector2(-m_jMapConfig.MapTileRatio_XOverY, -1);

            float fAngle = Mathf.Asin(m_vSpacingY.y / m_vSpacingY.x);
            m_fVerticalPixelsPerGridHeight = m_vSpacingX.x * Mathf.Sqrt(2) * Mathf.Cos(fAngle);

            m_pGameObject_Root = MTLTK2D.Get.CreateEmptyGameObject("Map View", pGameObject_Parent);
            m_pGameObject_Root.transform.SetPositionXY(0f, 0f);
            m_pGameObject_Root.transform.SetScaleXY(m_jMapConfig.StartingMapScale.Float, m_jMapConfig.StartingMapScale.Float);

            // Uncapped values start equal to the transform so the first drag or pinch begins from
            // the displayed state.
            m_fUncappedScale = GetScale();
            m_vUncappedOffset = GetOffset();

            // The second argument is the hard scale limit for the scale curves and
            // MaxTranslationBeyondSoftBounds for the offset curve.
            m_fFunction_MaxScaleFallOff = new Function_Hyperbolic(1f, m_jMapConfig.MaxMapScale_Hard.Float);
            m_fFunction_MinScaleFallOff = new Function_Hyperbolic(1f, m_jMapConfig.MinMapScale_Hard.Float);
            m_fFunction_TranslateFallOff = new Function_Hyperbolic(1, m_jMapConfig.MaxTranslationBeyondSoftBounds.Float);

            m_pSwipeThrowHandler = new SwipeThrowHandler(m_jMapConfig.SwipeThrowHandlerConfig);

            this.HandleViewChange();
        }

        public GameObject RootObject
        {
            get
            {
                return m_pGameObject_Root;
            }
        }

        public JSON_MapConfig MapConfig
        {
            get
            {
                return m_jMapConfig;
            }
        }

        /// <summary>
        /// Nulls the throw handler, which UpdateSwipeThrowHandler checks, then destroys the root
        /// through a ref.
        /// </summary>
        public virtual void Destroy()
        {
            m_pSwipeThrowHandler = null;
            MTLTK2D.SafeDestroy(ref m_pGameObject_Root);
        }

        /// <summary>
        /// Per frame: throw movement, then a seek step, then (only without user control) easing
        /// back to bounds; HandleViewChange fires only if offset or scale differs from the frame's
        /// start.
        /// </summary>
        public virtual void Update(float fDeltaTime)
        {
            m_fTimeSincePreviousClick += fDeltaTime;

            // Snapshot used at the end to decide whether HandleViewChange is due.
            Vector2 vPreviousOffset = GetOffset();
            float fPreviousScale = GetScale();

            UpdateSwipeThrowHandler(fDeltaTime);

            if (m_vSeekGridLocation != null)
            {
                m_pSeekProgressor.Update(fDeltaTime);

                Vector2 vGridScreenPosition = GetScreenPositionFromGridLocation(m_vSeekGridLocation.Value);
                Vector2 vCenterOfScreen = 0.5f * m_vScreenSize;
                Vector2 vDifference = vCenterOfScreen - vGridScreenPosition;

                // Eased progress from the context's exponent and sinusoid shape; the context name
                // must be a key of SeekContexts or the dictionary lookup throws.
                float fProgressAfterSinusoid = m_pSeekProgressor.Progress;
                fProgressAfterSinusoid = RALREVAN.Util.Math.MapToSinusoid(fProgressAfterSinusoid, m_jMapConfig.SeekContexts[m_strSeekContext].SeekExponent, m_jMapConfig.SeekContexts[m_strSeekContext].SinusoidShape);

                float fDistanceFromCenterOfScreen = vDifference.magnitude;
                // Distance the target should still be from centre: initial distance 400 at eased
                // progress 0.75 leaves 100.
                float fRemainingDistance = m_fSeekInitialDistance * (1f - fProgressAfterSinusoid);
                float fCappedScale = RALREVAN.Util.Math.GetInterpolatedValue(m_fSeekInitialScale, m_fSeekScale.Value, fProgressAfterSinusoid, true);

                // Zooms about the screen centre before panning; vDifference was measured before
                // this scale change.
                SetScaleWhilePreservingCenterOfView(vCenterOfScreen, fCappedScale);
                m_fUncappedScale = GetUncappedScaleFromCappedScale(fCappedScale);

                if (fDistanceFromCenterOfScreen > 0)
                {
                    if (fRemainingDistance > 0f)
                    {
                        // Moves the fraction of vDifference that leaves fRemainingDistance:
                        // currently 200 away with 100 remaining moves half of vDifference.
                        ApplyTouchDisplacement(vDifference * ((fDistanceFromCenterOfScreen - fRemainingDistance) / fDistanceFromCenterOfScreen));
                    }
                    else
                    {
                        // Progress is complete, so the point snaps to centre; the seek ends only
                        // once the interpolated scale also equals the target.
                        ApplyTouchDisplacement(vDifference);

                        if (m_fSeekScale == fCappedScale)
                        {
                            DisableSeek();
                        }
                    }
                }
                else
                {
                    // Point already centred: finish as soon as the scale has reached its target.
                    if (m_fSeekScale == fCappedScale)
                    {
                        DisableSeek();
                    }
                }
            }

            // Read after throw and seek so the bounds tests see this frame's movement.
            float fScale = this.GetScale();
            Vector2 vOffset = this.GetOffset();
            bool bReturningScaleToConstraints = false;
            bool bReturningOffsetToConstraints_X = false;
            bool bReturningOffsetToConstraints_Y = false;

            if (!m_bUserHasControl)
            {
                // The first Update without control only sets the flag, so easing begins one frame
                // after release.
                if (m_bHasWaitedAFrameSinceUserHadControl)
                {
                    m_fElapsedTimeReturningScaleToConstraints += fDeltaTime;

                    if (fScale > GetMaxMapScale())
                    {
                        // Ease-out: with a time of 0.5, exponent 2 and 0.25 s elapsed, linear 0.5
                        // becomes 1 − 0.5² = 0.75. It interpolates from the scale recorded when
                        // the return began, not from the current scale.
                        float fProgress = Mathf.Clamp01(m_fElapsedTimeReturningScaleToConstraints / m_jMapConfig.TimeToReturnToMaxScale);
                        fProgress = 1f - Mathf.Pow(1f - fProgress, m_jMapConfig.ExponentToReturnToMaxScale);

                        float fScaleLocal = RALREVAN.Util.Math.GetInterpolatedValue(m_fScaleAtBeginningOfReturnToConstraints, GetMaxMapScale(), fProgress, true);
                        // Stores the uncapped equivalent so a later pinch resumes from the eased
                        // value; scaling is about the screen centre.
                        m_fUncappedScale = GetUncappedScaleFromCappedScale(fScaleLocal);
                        SetScaleWhilePreservingCenterOfView(0.5f * m_vScreenSize, fScaleLocal);
                        bReturningScaleToConstraints = true;
                    }
                    else if (fScale < GetMinMapScale())
                    {
                        float fProgress = Mathf.Clamp01(m_fElapsedTimeReturningScaleToConstraints / m_jMapConfig.TimeToReturnToMinScale);
                        fProgress = 1f - Mathf.Pow(1f - fProgress, m_jMapConfig.ExponentToReturnToMinScale);

                        float fScaleLocal = RALREVAN.Util.Math.GetInterpolatedValue(m_fScaleAtBeginningOfReturnToConstraints, GetMinMapScale(), fProgress, true);
                        m_fUncappedScale = GetUncappedScaleFromCappedScale(fScaleLocal);
                        SetScaleWhilePreservingCenterOfView(0.5f * m_vScreenSize, fScaleLocal);
                        bReturningScaleToConstraints = true;
                    }

                    // Passed to an extra throw-handler update for the axis outside its bounds;
                    // easing on that axis waits until the throw velocity there is exactly zero, so
                    // an outgoing throw is braked first.
                    float fBrakeMultiplierDuringReturnToContraints = m_jMapConfig.ThrowDecelerationMultiplierWhenBeyondTranslationConstraints - 1f;

                    if (vOffset.x > GetMaxOffsetX())
                    {
                        // Comes in addition to the update at the start of the frame, so with both
                        // axes out of bounds the handler is updated three times this frame.
                        m_pSwipeThrowHandler.Update(fDeltaTime, fBrakeMultiplierDuringReturnToContraints, 0f, m_jMapConfig.UseIndependentThrowDeceleration);
                        Vector2 vThrowVelocity = m_pSwipeThrowHandler.GetThrowVelocity();

                        if (vThrowVelocity.x == 0f)
                        {
                            m_fElapsedTimeReturningOffsetToConstraints_X += fDeltaTime;

                            float fProgress = Mathf.Clamp01(m_fElapsedTimeReturningOffsetToConstraints_X / m_jMapConfig.TimeToReturnToTranslationConstraints);
                            fProgress = 1f - Mathf.Pow(1f - fProgress, m_jMapConfig.ExponentToReturnToTranslationConstraints);

                            // Same ease-out as for scale, toward the violated bound; the transform
                            // gets the eased value and m_vUncappedOffset its pre-fall-off
                            // equivalent.
                            float fX = RALREVAN.Util.Math.GetInterpolatedValue(m_fOffsetAtBeginningOfReturnToConstraints_X, GetMaxOffsetX(), fProgress, true);
                            m_vUncappedOffset.x = GetUncappedOffsetXFromCappedOffsetX(fX);
                            m_pGameObject_Root.transform.SetPositionX(fX);
                            bReturningOffsetToConstraints_X = true;
                        }
                    }
                    else if (vOffset.x < GetMinOffsetX())
                    {
                        // Mirror of the max-X branch, easing toward the min bound.
                        m_pSwipeThrowHandler.Update(fDeltaTime, fBrakeMultiplierDuringReturnToContraints, 0f, m_jMapConfig.UseIndependentThrowDeceleration);
                        Vector2 vThrowVelocity = m_pSwipeThrowHandler.GetThrowVelocity();

                        if (vThrowVelocity.x == 0f)
                        {
                            m_fElapsedTimeReturningOffsetToConstraints_X += fDeltaTime;

                            float fProgress = Mathf.Clamp01(m_fElapsedTimeReturningOffsetToConstraints_X / m_jMapConfig.TimeToReturnToTranslationConstraints);
                            fProgress = 1f - Mathf.Pow(1f - fProgress, m_jMapConfig.ExponentToReturnToTranslationConstraints);

                            float fX = RALREVAN.Util.Math.GetInterpolatedValue(m_fOffsetAtBeginningOfReturnToConstraints_X, GetMinOffsetX(), fProgress, true);
                            m_vUncappedOffset.x = GetUncappedOffsetXFromCappedOffsetX(fX);
                            m_pGameObject_Root.transform.SetPositionX(fX);
                            bReturningOffsetToConstraints_X = true;
                        }
                    }

                    // Y is tested independently of X, so both axes can ease at once, each on its
                    // own timer.
                    if (vOffset.y > GetMaxOffsetY())
                    {
                        m_pSwipeThrowHandler.Update(fDeltaTime, 0f, fBrakeMultiplierDuringReturnToContraints, m_jMapConfig.UseIndependentThrowDeceleration);
                        Vector2 vThrowVelocity = m_pSwipeThrowHandler.GetThrowVelocity();

                        if (vThrowVelocity.y == 0f)
                        {
                            m_fElapsedTimeReturningOffsetToConstraints_Y += fDeltaTime;

                            float fProgress = Mathf.Clamp01(m_fElapsedTimeReturningOffsetToConstraints_Y / m_jMapConfig.TimeToReturnToTranslationConstraints);
                            fProgress = 1f - Mathf.Pow(1f - fProgress, m_jMapConfig.ExponentToReturnToTranslationConstraints);

                            float fY = RALREVAN.Util.Math.GetInterpolatedValue(m_fOffsetAtBeginningOfReturnToConstraints_Y, GetMaxOffsetY(), fProgress, true);
                            m_vUncappedOffset.y = this.GetUncappedOffsetYFromCappedOffsetY(fY);
                            m_pGameObject_Root.transform.SetPositionY(fY);
                            bReturningOffsetToConstraints_Y = true;
                        }
                    }
                    else if (vOffset.y < GetMinOffsetY())
                    {
                            // Mirror of the max-Y branch, easing toward the min bound.
                            m_pSwipeThrowHandler.Update(fDeltaTime, 0f, fBrakeMultiplierDuringReturnToContraints, m_jMapConfig.UseIndependentThrowDeceleration);
                            if (m_pSwipeThrowHandler.GetThrowVelocity().y == 0f)
                            {
                                m_fElapsedTimeReturningOffsetToConstraints_Y += fDeltaTime;

                                float fProgress = Mathf.Clamp01(m_fElapsedTimeReturningOffsetToConstraints_Y / m_jMapConfig.TimeToReturnToTranslationConstraints);
                                fProgress = 1f - Mathf.Pow(1f - fProgress, m_jMapConfig.ExponentToReturnToTranslationConstraints);

                                float fY = RALREVAN.Util.Math.GetInterpolatedValue(m_fOffsetAtBeginningOfReturnToConstraints_Y, GetMinOffsetY(), fProgress, true);
                                m_vUncappedOffset.y = this.GetUncappedOffsetYFromCappedOffsetY(fY);
                                m_pGameObject_Root.transform.SetPositionY(fY);
                                bReturningOffsetToConstraints_Y = true;
                            }
                    }
                }
                else
                {
                    m_bHasWaitedAFrameSinceUserHadControl = true;
                }
            }
            else
            {
                // Any frame with user control re-arms the one-frame delay.
                m_bHasWaitedAFrameSinceUserHadControl = false;
            }

            // While not returning, the timer restarts and the start value is re-recorded each
            // frame, so a return always eases from the value held on the frame it began.
            if (!bReturningScaleToConstraints)
            {
                m_fElapsedTimeReturningScaleToConstraints = 0f;
                m_fScaleAtBeginningOfReturnToConstraints = fScale;
            }

            if (!bReturningOffsetToConstraints_X)
            {
                m_fElapsedTimeReturningOffsetToConstraints_X = 0f;
                m_fOffsetAtBeginningOfReturnToConstraints_X = vOffset.x;
            }

            if (!bReturningOffsetToConstraints_Y)
            {
                m_fElapsedTimeReturningOffsetToConstraints_Y = 0f;
                m_fOffsetAtBeginningOfReturnToConstraints_Y = vOffset.y;
            }

            Vector2 vCurrentOffset = GetOffset();
            float fCurrentScale = GetScale();

            // Exact comparison; any change this frame notifies subclasses once.
            if (vCurrentOffset != vPreviousOffset || fPreviousScale != fCurrentScale)
            {
                HandleViewChange();
            }
        }

        /// <summary>
        /// Sets the scale-1 offset range that keeps the map covering the screen. With
        /// UseMapEdgesAsHardBounds each soft bound moves inward by MaxTranslationBeyondSoftBounds
        /// to leave room for elastic overshoot before the map edge; with 50, X [-2000, 0] becomes
        /// [-1950, -50].
        /// </summary>
        public void RefreshBounds()
        {
            m_vScreenSize = JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen.V2;
            m_fScreenWidth = m_vScreenSize.x;
            m_fScreenHeight = m_vScreenSize.y;

            m_fMaxY = 0f;
            m_fMinY = -(this.GetFullSize().y - m_fScreenHeight);

            m_fMaxX = 0f;
            m_fMinX = -(this.GetFullSize().x - m_fScreenWidth);


            if (m_jMapConfig.UseMapEdgesAsHardBounds)
            {
                float fExtraTranslation = m_jMapConfig.MaxTranslationBeyondSoftBounds.Float;

                m_fMaxX -= fExtraTranslation;
                m_fMaxY -= fExtraTranslation;

                m_fMinX += fExtraTranslation;
                m_fMinY += fExtraTranslation;
                   
            }
        }

        public Vector2 GetOffset()
        {
            return m_pGameObject_Root.transform.GetLocalPositionXY();
        }

        /// <summary>
        /// X scale only; every scale write in this class sets X and Y together.
        /// </summary>
        public float GetScale()
        {
            return m_pGameObject_Root.transform.GetScaleX();
        }

        public void CancelThrow()
        {
            m_pSwipeThrowHandler.CancelThrow();
        }

        /// <summary>
        /// Stops any seek and throw and marks user control, which suspends the return-to-bounds
        /// easing, then notifies the director script runner.
        /// </summary>
        public void OnTouchDown()
        {
            m_bUserHasControl = true;
            DisableSeek();
            m_pSwipeThrowHandler.CancelThrow();

            DirectorScriptRunner.Get.Notify_ManualContinue();
        }

        /// <summary>
        /// Clearing control lets the easing start on the Update after the next one.
        /// </summary>
        public void OnTouchUp()
        {
            m_bUserHasControl = false;
            m_pSwipeThrowHandler.Notify_TouchEnded();
        }

        /// <summary>
        /// A second click within 0.25 s zooms to StartingMapScale around the tapped point. The
        /// destination comes from a trial run: centre on the tapped map position, rescale about the
        /// screen centre, hard-clamp, read the grid location at the centre, then restore scale and
        /// offset and seek there. The clamp keeps the target inside the bounds at the new scale.
        /// </summary>
        public void OnTouchClick(Vector2 vTouchLocation)
        {
            if (m_fTimeSincePreviousClick < 0.25f && !DebugOptions.Get.DisableMapDoubleClick)
            {
                Vector2 vMapPosition = GetMapPositionFromScreenPosition(vTouchLocation);

                //Cache offset and scale
                Vector2 vCurrentMapOffset = GetOffset();
                float fCurrentMapScale = GetScale();

                //Zoom in around touch position such that the resulting view matches the starting scale
                Vector2 vOffsetToCenterOnMapPosition = GetOffsetToCenterOnMapPosition(vMapPosition);
                Vector2 vCurMapOffset = GetOffset();
                ApplyTouchDisplacement(vOffsetToCenterOnMapPosition - vCurMapOffset);

                //Set scale while preserving center of the screen
                SetScaleWhilePreservingCenterOfView(0.5f * m_vScreenSize, m_jMapConfig.StartingMapScale.Float);

                ClampMapOffset(true);

                Vector2 vGridLocationAtCenterOfScreen = this.GetGridLocationAtCenterOfView();
                // Scale is restored before offset because the scale call shifts the offset, which
                // SetOffset then overwrites along with the uncapped offset.
                SetScaleWhilePreservingCenterOfView(0.5f * m_vScreenSize, fCurrentMapScale);
                SetOffset(vCurrentMapOffset);
                SeekToGridLocation(vGridLocationAtCenterOfScreen, true, "DoubleTap", m_jMapConfig.StartingMapScale.Float);
            }

            // Reset on every click, so three quick clicks count as two double clicks.
            m_fTimeSincePreviousClick = 0f;
        }

        /// <summary>
        /// The delta goes to the throw handler and through the elastic clamp, and HandleViewChange
        /// fires at once instead of waiting for Update.
        /// </summary>
        public void OnTouchMove(Vector2 vTouchDisplacement)
        {
            m_bUserHasControl = true;
            DisableSeek();
            m_pSwipeThrowHandler.Notify_Move(vTouchDisplacement);

            this.ApplyTouchDisplacement(vTouchDisplacement);

            HandleViewChange();
        }

        /// <summary>
        /// OnTouchPinch multiplies the gesture's relative scale onto this value.
        /// </summary>
        public void OnStartTouchPinch()
        {
            m_bUserHasControl = true;
            DisableSeek();
            m_fStartingPinchScale = m_fUncappedScale;
        }

        /// <summary>
        /// fRelativeScale is relative to the pinch start. Only the excess over a soft limit passes
        /// through fall-off: from 1 with relative scale 3 and soft max 2, uncapped is 3 and
        /// displayed is 2 + f(1). Scaling keeps the touch centre fixed.
        /// </summary>
        public void OnTouchPinch(float fRelativeScale, Vector2 vTouchCenter)
        {
            m_bUserHasControl = true;
            DisableSeek();

            m_fUncappedScale = m_fStartingPinchScale * fRelativeScale;

            float fCappedScale = m_fUncappedScale;

            if (fCappedScale < GetMinMapScale())
            {
                fCappedScale = GetMinMapScale() - m_fFunction_MinScaleFallOff.Evaluate(GetMinMapScale() - fCappedScale);
            }
            else if (fCappedScale > GetMaxMapScale())
            {
                fCappedScale = GetMaxMapScale() + m_fFunction_MaxScaleFallOff.Evaluate(fCappedScale - GetMaxMapScale());
            }

            this.SetScaleWhilePreservingCenterOfView(vTouchCenter, fCappedScale);

            this.HandleViewChange();
        }

        /// <summary>
        /// Screen size can change on rotation, so bounds are refreshed and the offset re-clamped
        /// elastically; the null check skips this when there is no root.
        /// </summary>
        public virtual void Notify_DeviceOrientationChanged()
        {
            if (m_pGameObject_Root != null)
            {
                this.RefreshBounds();
                this.ClampMapOffset();

                this.HandleViewChange();
            }
        }

        /// <summary>
        /// Grid to screen: spacing vectors, then scale, then offset. With r = 2, grid (1,1) gives
        /// (0,-2); at scale 1.5 and offset (100,50) it lands at (100,47).
        /// </summary>
        public Vector2 GetScreenPositionFromGridLocation(Vector2 vGridLocation)
        {
            Vector2 vOffset = m_pGameObject_Root.transform.GetLocalPositionXY();
            float fScale = this.GetScale();
            Vector2 vScreenPosition = new Vector2();
            vScreenPosition.x = vGridLocation.x * m_vSpacingX.x + vGridLocation.y * m_vSpacingY.x;
            vScreenPosition.y = vGridLocation.y * m_vSpacingY.y + vGridLocation.x * m_vSpacingX.y;
            vScreenPosition *= fScale;
            vScreenPosition += vOffset;

            return vScreenPosition;
        }

        /// <summary>
        /// Same spacing map without scale or offset, giving a position local to the root.
        /// </summary>
        public Vector2 GetWorldPositionFromGridLocation(Vector2 vGridLocation)
        {
            return (vGridLocation.x * m_vSpacingX + vGridLocation.y * m_vSpacingY);
        }

        /// <summary>
        /// Returns (0, -k·h) with k = m_fVerticalPixelsPerGridHeight; for r = 2 and h = 1 that is
        /// (0, -2.449). GetGridHeightOffsetForPixelHeightOffset inverts it.
        /// </summary>
        public Vector2 GetPixelOffsetForGridHeightOffset(float fGridHeightOffset)
        {
            return new Vector2(0, -m_fVerticalPixelsPerGridHeight * fGridHeightOffset);
        }

        public float GetGridHeightOffsetForPixelHeightOffset(float fPixelHeightOffset)
        {
            return fPixelHeightOffset / (-m_fVerticalPixelsPerGridHeight);
        }

        /// <summary>
        /// Inverse of GetScreenPositionFromGridLocation: undo offset and scale, then solve the
        /// spacing equations. With sx = -r and sy = -1 they reduce to Y = -(r·py + px)/(2r) and X =
        /// Y + px/r; local (0,-2) with r = 2 gives (1,1). A zero scale divides by zero.
        /// </summary>
        public Vector2 GetGridLocationFromScreenPosition(Vector2 vScreenPosition)
        {
            Vector2 vOffset = m_pGameObject_Root.transform.GetLocalPositionXY();
            float fScale = this.GetScale();
            vScreenPosition -= vOffset;
            vScreenPosition /= fScale;

            float vGridLocation_Y = (vScreenPosition.y * m_vSpacingY.x + vScreenPosition.x * m_vSpacingY.y) / (2f * m_vSpacingY.x * m_vSpacingY.y);
            float vGridLocation_X = vGridLocation_Y + -vScreenPosition.x / m_vSpacingY.x;

            return new Vector2(vGridLocation_X, vGridLocation_Y);
        }

        /// <summary>
        /// Linear part only, so it suits displacements; numerically it equals
        /// GetWorldPositionFromGridLocation.
        /// </summary>
        public Vector2 GetPixelDisplacementFromGridDisplacement(Vector2 vGridDisplacement)
        {
            return new Vector2(vGridDisplacement.x * m_vSpacingX.x + vGridDisplacement.y * m_vSpacingY.x,
                                vGridDisplacement.y * m_vSpacingY.y + vGridDisplacement.x * m_vSpacingX.y);
        }

        /// <summary>
        /// Uses m_vScreenSize, so it is meaningful only after RefreshBounds.
        /// </summary>
        public Vector2 GetGridLocationAtCenterOfView()
        {
            Vector2 vGridLocation = GetGridLocationFromScreenPosition(0.5f * m_vScreenSize);

            return vGridLocation;
        }

        public Vector2 GetMapPositionFromScreenPosition(Vector2 vScreenPosition)
        {
            Vector2 vOffset = GetOffset();
            float fScale = GetScale();
            return (vScreenPosition - vOffset) / fScale;
        }

        public Vector2 GetScreenPositionFromMapPosition(Vector2 vMapPosition)
        {
            Vector2 vOffset = GetOffset();
            float fScale = GetScale();
            return fScale * vMapPosition + vOffset;
        }

        /// <summary>
        /// Goes through screen space with the current offset and scale, which cancel out.
        /// </summary>
        public Vector2 GetGridLocationFromMapPosition(Vector2 vMapPosition)
        {
            return GetGridLocationFromScreenPosition(GetScreenPositionFromMapPosition(vMapPosition));
        }

        /// <summary>
        /// Starts or retargets a move that brings the grid location to screen centre while
        /// interpolating to fScale, or to the current scale when fScale is null. With bNewSeek
        /// false and a progressor present, only the target changes; progress and initial distance
        /// and scale carry on, even after DisableSeek. A new seek already centred at its target
        /// scale ends at once.
        /// </summary>
        public void SeekToGridLocation(Vector2 vGridLocation, bool bNewSeek, string strSeekContext, float? fScale = null)
        {
            m_vSeekGridLocation = vGridLocation;
            m_strSeekContext = strSeekContext;
            m_fSeekScale = fScale == null ? this.GetScale() : fScale.Value;

            if (bNewSeek || m_pSeekProgressor == null)
            {
                m_pSeekProgressor = new Progressor_0to1(m_jMapConfig.SeekContexts[m_strSeekContext].SeekTime);
                Vector2 vGridScreenPosition = GetScreenPositionFromGridLocation(m_vSeekGridLocation.Value);
                Vector2 vCenterOfScreen = 0.5f * m_vScreenSize;
                Vector2 vDifference = vCenterOfScreen - vGridScreenPosition;
                m_fSeekInitialDistance = vDifference.magnitude;
                m_fSeekInitialScale = this.GetScale();

                if (m_fSeekInitialDistance == 0 && m_fSeekScale == m_fSeekInitialScale)
                {
                    DisableSeek();
                }
            }
        }

        /// <summary>
        /// Coroutine: optionally blocks touch, starts a seek that keeps the current scale, and
        /// yields each frame until IsSeeking is false. When touch is not blocked, a touch-down or
        /// drag ends it early through DisableSeek.
        /// </summary>
        public IEnumerator SeekToGridLocationAndWaitForSettle(Vector2 vGridLocation, bool bNewSeek, string strSeekContext, bool bInterruptable = true)
        {
            TouchBlocker pTouchBlocker = null;

            if (!bInterruptable)
            {
                pTouchBlocker = new TouchBlocker();
                pTouchBlocker.BlockTouch(false);
            }

            this.SeekToGridLocation(vGridLocation, bNewSeek, strSeekContext);

            while (this.IsSeeking())
            {
                yield return CoroutineCaches.NextFrame;
            }

            if (!bInterruptable && pTouchBlocker != null)
            {
                pTouchBlocker.UnblockTouch();
            }
        }

        /// <summary>
        /// With a context name, true only while a seek with that context is active; null or empty
        /// matches any seek.
        /// </summary>
        public bool IsSeeking(string strSeekContext = null)
        {
            if (!string.IsNullOrEmpty(strSeekContext) && m_strSeekContext != strSeekContext)
            {
                return false;
            }

            return m_vSeekGridLocation != null;
        }

        /// <summary>
        /// Clears only target and scale; the progressor and context name remain.
        /// </summary>
        public void DisableSeek()
        {
            m_vSeekGridLocation = null;
            m_fSeekScale = null;
        }

        /// <summary>
        /// Called after offset or scale changes from touch, orientation change or Update; empty
        /// here for subclasses to override.
        /// </summary>
        protected virtual void HandleViewChange()
        {
        }

        /// <summary>
        /// Sets displayed and uncapped offset alike, with no clamping.
        /// </summary>
        protected void SetOffset(Vector2 vOffset)
        {
            m_pGameObject_Root.transform.SetPositionXY(vOffset);

            m_vUncappedOffset = vOffset;
        }

        /// <summary>
        /// Offset that puts a root-local position at screen centre at the current scale, centre −
        /// scale·p: p = (200,100), scale 2 and a 1000 by 800 screen give (100, 200).
        /// </summary>
        protected Vector2 GetOffsetToCenterOnMapPosition(Vector2 vMapPosition)
        {
            // move vMapPosition to (0,0)
            Vector2 vMapOffset = -vMapPosition;

            // scale offset to current magnitude
            vMapOffset *= GetScale();

            // put zero-relative position on screen center
            Vector2 vScreenCenter = JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen.V2;
            vMapOffset += vScreenCenter / 2f;

            return vMapOffset;
        }

        /// <summary>
        /// Hard mode clamps m_vUncappedOffset into the bounds and writes it. Elastic mode measures
        /// the excess past a bound, e.g. 30 past a max of 0, and translates back by 30 − f(30),
        /// leaving bound + f(30). Because this translate is relative, that holds only if the
        /// transform equals m_vUncappedOffset first, as ApplyTouchDisplacement ensures. An axis
        /// whose min exceeds its max, as when the scaled map is smaller than the screen, is
        /// untouched.
        /// </summary>
        protected void ClampMapOffset(bool bHardClampWithNoElasticity = false)
        {
            float fMinOffsetX = GetMinOffsetX();
            float fMaxOffsetX = GetMaxOffsetX();
            float fMinOffsetY = GetMinOffsetY();
            float fMaxOffsetY = GetMaxOffsetY();

            Vector2 vFallOff = Vector2.zero;

            if (bHardClampWithNoElasticity)
            {
                if (fMinOffsetX <= fMaxOffsetX)
                {
                    if (m_vUncappedOffset.x < fMinOffsetX)
                    {
                        m_vUncappedOffset.x = fMinOffsetX;
                    }
                    else if (m_vUncappedOffset.x > fMaxOffsetX)
                    {
                        m_vUncappedOffset.x = fMaxOffsetX;
                    }
                }

                if (fMinOffsetY <= fMaxOffsetY)
                {
                    if (m_vUncappedOffset.y < fMinOffsetY)
                    {
                        m_vUncappedOffset.y = fMinOffsetY;
                    }
                    else if (m_vUncappedOffset.y > fMaxOffsetY)
                    {
                        m_vUncappedOffset.y = fMaxOffsetY;
                    }
                }

                m_pGameObject_Root.transform.SetPositionXY(m_vUncappedOffset);
            }
            else
            {

                if (fMinOffsetX <= fMaxOffsetX)
                {
                    if (m_vUncappedOffset.x < fMinOffsetX)
                    {
                        vFallOff.x = m_vUncappedOffset.x - fMinOffsetX;
                    }
                    else if (m_vUncappedOffset.x > fMaxOffsetX)
                    {
                        vFallOff.x = m_vUncappedOffset.x - fMaxOffsetX;
                    }
                }

                if (fMinOffsetY <= fMaxOffsetY)
                {
                    if (m_vUncappedOffset.y < fMinOffsetY)
                    {
                        vFallOff.y = m_vUncappedOffset.y - fMinOffsetY;
                    }
                    else if (m_vUncappedOffset.y > fMaxOffsetY)
                    {
                        vFallOff.y = m_vUncappedOffset.y - fMaxOffsetY;
                    }
                }


                if (vFallOff.x > 0f)
                {
                    vFallOff.x = vFallOff.x - m_fFunction_TranslateFallOff.Evaluate(vFallOff.x);
                }
                else if (vFallOff.x < 0f)
                {
                    vFallOff.x = vFallOff.x + m_fFunction_TranslateFallOff.Evaluate(-vFallOff.x);
                }



                if (vFallOff.y > 0f)
                {
                    vFallOff.y = vFallOff.y - m_fFunction_TranslateFallOff.Evaluate(vFallOff.y);
                }
                else if (vFallOff.y < 0f)
                {
                    vFallOff.y = vFallOff.y + m_fFunction_TranslateFallOff.Evaluate(-vFallOff.y);
                }



                m_pGameObject_Root.transform.TranslateXY(-vFallOff);

                // Final hard stop at the map edges for the current scale, X in [screen width −
                // width·scale, 0]; m_vUncappedOffset is left unchanged.
                if (m_jMapConfig.UseMapEdgesAsHardBounds)
                {
                    Vector2 vOffset = m_pGameObject_Root.transform.GetLocalPositionXY();
                    float fScale = this.GetScale();

                    float vMinX, vMinY;

                    vMinX = -this.GetFullSize().x * fScale + m_fScreenWidth;
                    vMinY = -this.GetFullSize().y * fScale + m_fScreenHeight;

                    if (vOffset.x < vMinX)
                    {
                        vOffset.x = vMinX;
                    }

                    if (vOffset.y < vMinY)
                    {
                        vOffset.y = vMinY;
                    }

                    if (vOffset.x > 0)
                    {
                        vOffset.x = 0;
                    }

                    if (vOffset.y > 0)
                    {
                        vOffset.y = 0;
                    }

                    m_pGameObject_Root.transform.SetPositionXY(vOffset);
                }
            }
        }

        /// <summary>
        /// Soft limits used by pinch and easing; the hard config values only feed the fall-off
        /// curves.
        /// </summary>
        protected virtual float GetMinMapScale()
        {
            return m_jMapConfig.MinMapScale_Soft.Float;
        }

        protected virtual float GetMaxMapScale()
        {
            return m_jMapConfig.MaxMapScale_Soft.Float;
        }

        /// <summary>
        /// Every pan path goes through here: throw, drag, seek steps and zoom compensation.
        /// </summary>
        protected void ApplyTouchDisplacement(Vector2 vTouchDisplacement)
        {
            m_vUncappedOffset += vTouchDisplacement;
            m_pGameObject_Root.transform.SetPositionXY(m_vUncappedOffset);
            ClampMapOffset(false);
        }

        /// <summary>
        /// Keeps the point under vCenterOfView fixed: new offset = C − (C − O)·s1/s0, applied as a
        /// shift of (C − O)(1 − s1/s0). From scale 1 to 2 about (500,400) with offset 0 the shift
        /// is (−500,−400), and point (500,400) stays at 2·500 − 500 = 500. The shift passes through
        /// the elastic clamp, which can move it near a bound.
        /// </summary>
        private void SetScaleWhilePreservingCenterOfView(Vector2 vCenterOfView, float fNewScale)
        {
            float fPreviousScale = GetScale();
            m_pGameObject_Root.transform.SetScaleXY(fNewScale, fNewScale);
            m_fUncappedScale = GetUncappedScaleFromCappedScale(fNewScale);
            Vector2 vMapOffset = GetOffset();
            ApplyTouchDisplacement((vCenterOfView - vMapOffset) * (1f - fNewScale / fPreviousScale));
        }

        /// <summary>
        /// Equals scale × m_fMaxY, so a bound of 0 stays 0.
        /// </summary>
        private float GetMaxOffsetY()
        {
            return m_fMaxY + (GetScale() - 1) * (m_fMaxY);
        }

        /// <summary>
        /// Without an edge inset this is screen height − scale·full height: full height 2000,
        /// screen 800 and scale 2 give −3200.
        /// </summary>
        private float GetMinOffsetY()
        {
            return m_fMinY - (GetScale() - 1) * (m_fScreenHeight - m_fMinY);
        }

        private float GetMaxOffsetX()
        {
            return m_fMaxX + (GetScale() - 1) * (m_fMaxX);
        }

        private float GetMinOffsetX()
        {
            return m_fMinX - (GetScale() - 1) * (m_fScreenWidth - m_fMinX);
        }

        /// <summary>
        /// Inverts the scale fall-off so a displayed scale set by easing or seeking maps back to
        /// the pinch value that would produce it; inside the soft range it is unchanged.
        /// </summary>
        private float GetUncappedScaleFromCappedScale(float fCappedScale)
        {
            if (fCappedScale > GetMaxMapScale())
            {
                return GetMaxMapScale() + m_fFunction_MaxScaleFallOff.GetInputFromOutput(fCappedScale - GetMaxMapScale());
            }
            else if (fCappedScale < GetMinMapScale())
            {
                return GetMinMapScale() - m_fFunction_MinScaleFallOff.GetInputFromOutput(GetMinMapScale() - fCappedScale);
            }
            else
            {
                return fCappedScale;
            }
        }

        /// <summary>
        /// Same inversion for offsets, against the bounds at the current scale.
        /// </summary>
        private float GetUncappedOffsetXFromCappedOffsetX(float fCappedX)
        {
            if (fCappedX > GetMaxOffsetX())
            {
                return GetMaxOffsetX() + m_fFunction_TranslateFallOff.GetInputFromOutput(fCappedX - GetMaxOffsetX());
            }
            else if (fCappedX < GetMinOffsetX())
            {
                return GetMinOffsetX() - m_fFunction_TranslateFallOff.GetInputFromOutput(GetMinOffsetX() - fCappedX);
            }
            else
            {
                return fCappedX;
            }
        }

        private float GetUncappedOffsetYFromCappedOffsetY(float fCappedY)
        {
            if (fCappedY > GetMaxOffsetY())
            {
                return GetMaxOffsetY() + m_fFunction_TranslateFallOff.GetInputFromOutput(fCappedY - GetMaxOffsetY());
            }
            else if (fCappedY < GetMinOffsetY())
            {
                return GetMinOffsetY() - m_fFunction_TranslateFallOff.GetInputFromOutput(GetMinOffsetY() - fCappedY);
            }
            else
            {
                return fCappedY;
            }
        }

        /// <summary>
        /// The handler is null after Destroy; otherwise it runs with multipliers of 1 and the map
        /// moves by velocity × delta time through the elastic clamp.
        /// </summary>
        private void UpdateSwipeThrowHandler(float fDeltaTime)
        {
            if (m_pSwipeThrowHandler != null)
            {
                m_pSwipeThrowHandler.Update(fDeltaTime, 1f, 1f, false);

                if (m_pSwipeThrowHandler.HasThrowVelocity())
                {
                    this.ApplyTouchDisplacement(m_pSwipeThrowHandler.GetThrowVelocity() * fDeltaTime);
                }
            }
        }

        /// <summary>
        /// RefreshBounds and the edge hard stop in ClampMapOffset read this.
        /// </summary>
        protected abstract Vector2 GetFullSize();

        /// <summary>
        /// Scales and distances are ScreenFloat values read through .Float.
        /// </summary>
        public class JSON_MapConfig : RALREVAN.Util.JSON_Base
        {
            /// <summary>
            /// Must be at least 1 for the constructor's asin; it is the horizontal step of one grid
            /// unit.
            /// </summary>
            public float MapTileRatio_XOverY;
            public ScreenFloat StartingMapScale;
            public ScreenFloat MinMapScale_Soft;
            public ScreenFloat MaxMapScale_Soft;
            public ScreenFloat MinMapScale_Hard;
            public ScreenFloat MaxMapScale_Hard;
            public ScreenFloat MaxTranslationBeyondSoftBounds;
            public bool UseMapEdgesAsHardBounds;
            public float TimeToReturnToMinScale;
            public float TimeToReturnToMaxScale;
            public float TimeToReturnToTranslationConstraints;
            public float ExponentToReturnToMinScale;
            public float ExponentToReturnToMaxScale;
            public float ExponentToReturnToTranslationConstraints;
            /// <summary>
            /// One is subtracted before it goes to the throw handler for an out-of-bounds axis.
            /// </summary>
            public float ThrowDecelerationMultiplierWhenBeyondTranslationConstraints;
            public bool UseIndependentThrowDeceleration;
            /// <summary>
            /// Keyed by context name and indexed directly by Update and SeekToGridLocation;
            /// double-tap uses the key DoubleTap.
            /// </summary>
            public Dictionary<string, JSON_SeekContext> SeekContexts;
            public SwipeThrowHandler.JSON_SwipeThrowHandlerConfig SwipeThrowHandlerConfig;

            public class JSON_SeekContext : RALREVAN.Util.JSON_Base
            {
                public float SeekExponent;
                public float SeekTime;
                public RALREVAN.Util.Math.SinusoidShape SinusoidShape;
            }
        }
    }
}
