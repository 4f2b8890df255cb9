/*
 * Turns touches on the world's touch view into tool actions, world panning, edge autoscroll and
 * pinch zoom. Create builds the touch view, which calls back into the handlers here, and a
 * swipe-throw handler that keeps the view coasting after a swipe ends. Update and LateUpdate drive
 * both; LateUpdate applies the coasting displacement each frame. A touch starts with clicking
 * allowed. Moving past a distance or hold-time threshold, a pinch, or a bubble taking the finger
 * turns the click off, so a pan never ends as a click. Touches owned by bubble views go to
 * BubbleViewManager instead of reaching the tools.
 */
using System;
using System.IO; // filesizes
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.Util;
using RALREVAN.WB;

#region WorldInput

namespace RALREVAN.WB2D
{
    //--------------------------------------------------------
    public class WorldInput : GameComponent
    {
        /// <summary>
        /// Singleton set on construction and cleared by the finalizer of that same instance; the last instance wins.
        /// </summary>
        private static WorldInput s_instance;
        public static WorldInput Get { get { return s_instance; } }
        public WorldInput() { s_instance = this; }
        ~WorldInput() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
        //--------------------------------------------------------
        GameObject m_pTK2DRoot;
        TouchableView m_pTouchableView;
        //--------------------------------------------------------
        float m_fStartingWorldScale;
        float m_fStartingPinchScale;
        /// <summary>
        /// Where the current touch went down; OnTouchMove measures pan distance from here to decide
        /// when to turn off the click.
        /// </summary>
        Vector2 m_vStartTouchLocation;
        /// <summary>
        /// Set per touch by OnTouchDown and turned on by panning, pinching or bubble suppression;
        /// OnTouchClick reads it.
        /// </summary>
        bool m_bClickDisabledForThisTouch;
        //--------------------------------------------------------
        bool m_bAutoscrollActive;
        //--------------------------------------------------------
        RALREVAN.TK2D.SwipeThrowHandler m_pSwipeThrowHandler;
        public RALREVAN.TK2D.SwipeThrowHandler SwipeThrowHandler { get { return m_pSwipeThrowHandler; } }
        /// <summary>
        /// True while the user is panning, autoscrolling or the view is still coasting from a
        /// throw; cleared when a touch ends with no throw, or when a throw stops and no move is
        /// active.
        /// </summary>
        bool PanIsActive;
        //--------------------------------------------------------
        public void Create()
        {

            // The root object doubles as the created flag, so a second Create call builds nothing
            // new.
            if (m_pTK2DRoot == null)
            {
                m_pTK2DRoot = MTLTK2D.Get.CreateEmptyGameObject("World Input", null);

                // The touch view routes each touch phase to the handlers below; OnTouchUp_Always
                // is passed separately from OnTouchUp.
                m_pTouchableView = new TouchableView(
                    m_pTK2DRoot,
                    OnTouchDown,
                    OnTouchMove,
                    OnTouchUp,
                    OnTouchUp_Always,
                    OnTouchClick,
                    OnTouchPinch);

                // Throw tuning comes from the world view tuning data.
                m_pSwipeThrowHandler = new RALREVAN.TK2D.SwipeThrowHandler(JSONData.Get.Tuning_WB.WorldView.SwipeThrowHandlerConfig);
            }
        }
        //--------------------------------------------------------
        public void Destroy()
        {
            // The touch view is released before the root object it was built on.
            RALREVANEngine.SafeDestroy(ref m_pTouchableView);
            MTLTK2D.SafeDestroy(ref m_pTK2DRoot);
        }
        //--------------------------------------------------------
        public void EnableInput()
        {
            if (m_pTouchableView != null) { m_pTouchableView.EnableInput(); }
        }
        //--------------------------------------------------------
        public void DisableInput()
        {
            if (m_pTouchableView != null) { m_pTouchableView.DisableInput(); }
        }
        //--------------------------------------------------------
        public override void Update(float fDeltaTime)
        {
            if (m_pTouchableView != null) { m_pTouchableView.Update(fDeltaTime); }
        }
        //--------------------------------------------------------
        public override void LateUpdate(float fDeltaTime)
        {
            if (m_pTouchableView != null) { m_pTouchableView.LateUpdate(fDeltaTime); }

            if (m_pSwipeThrowHandler != null)
            {
                // The swipe handler is advanced every frame, even with no active touch, so a throw
                // keeps decaying after the finger lifts.
                m_pSwipeThrowHandler.Update(fDeltaTime, 1.0f, 1.0f, false);

                if (m_pSwipeThrowHandler.HasThrowVelocity())
                {
                    // Throw velocity times frame time gives this frame's displacement: a velocity
                    // of (200, 0) at 0.02 s moves the view by (4, 0).
                    WorldView.Get.ApplyTouchDisplacement(m_pSwipeThrowHandler.GetThrowVelocity() * fDeltaTime);
                    EventHandler.Get.Notify_WorldViewChanged();
                }
                else if (!m_pSwipeThrowHandler.IsMoveActive())
                    PanIsActive = false;
            }
        }
        //--------------------------------------------------------
        public void SimulateTouchDown(Vector2 vTouchLocation, int iFingerID)
        {
            // The location is passed through UnconvertSimulatedTouchPosition before reaching the
            // touch view; this needs Create to have run.
            m_pTouchableView.SimulateTouchDown(TouchableViewTouchLocationConverter.Get.UnconvertSimulatedTouchPosition(vTouchLocation), iFingerID);
        }
        //--------------------------------------------------------
        public void SimulateTouchUp(Vector2 vTouchLocation, int iFingerID)
        {
            m_pTouchableView.SimulateTouchUp(TouchableViewTouchLocationConverter.Get.UnconvertSimulatedTouchPosition(vTouchLocation), iFingerID);
        }
        //--------------------------------------------------------
        public bool IsPinchActive()
        {
            // Unlike HasAnActiveTouch, this does not check the touch view for null, so Create must
            // have run.
            return m_pTouchableView.IsPinchActive();
        }
        //--------------------------------------------------------
        public bool IsPanActive()
        {
            return PanIsActive;
        }
        //--------------------------------------------------------
        public bool HasAnActiveTouch()
        {
            // Returns false before Create, when there is no touch view.
            return (m_pTouchableView != null) && m_pTouchableView.HasAnActiveTouch();
        }
        //--------------------------------------------------------
        void OnTouchDown(Vector2 vTouchLocation, int iFingerID)
        {
            // A new touch stops any coasting from an earlier swipe.
            m_pSwipeThrowHandler.CancelThrow();

            m_vStartTouchLocation = vTouchLocation;
            m_bClickDisabledForThisTouch = false;

            // Click is turned off at once when a bubble view keeps this finger from panning the
            // world.
            if (BubbleViewManager.Get.ShouldSuppressWorldPan(iFingerID))
                m_bClickDisabledForThisTouch = true;

            // Tools and the touch-down event are skipped for a finger already active in a bubble
            // view.
            if (!BubbleViewManager.Get.IsFingerIDActive(iFingerID))
            {
                ToolManager.Get.Handle_TouchDownAtGridLocation(vTouchLocation);

                EventHandler.Get.Notify_TouchDownInWorld();
            }
        }
        //--------------------------------------------------------
        void OnTouchMove(Vector2 vTouchLocation, Vector2 vTouchDisplacement, float fDuration, int iFingerID)
        {
            // A suppressed finger only drives the bubble's drag and edge autoscroll; tools never
            // see the move and the world does not pan.
            if (BubbleViewManager.Get.ShouldSuppressWorldPan(iFingerID))
            {
                BubbleViewManager.Get.Notify_WorldInput_TouchDisplacement(vTouchLocation, vTouchDisplacement, iFingerID);
                HandleAutoScroll(vTouchLocation);
                return;
            }

            // The click turns off at or beyond the distance threshold, but only strictly beyond
            // the hold-time threshold.
            Vector2 vTouchDelta = m_vStartTouchLocation - vTouchLocation;
            if (vTouchDelta.magnitude >= JSONData.Get.Tuning_WB.WorldView.PanDistanceToDisableClick.V2.x ||
                fDuration > JSONData.Get.Tuning_WB.WorldView.PanHoldTimeToDisableClick)
            {
                m_bClickDisabledForThisTouch = true;
            }

            bool bWorldPanShouldUseGridSwipe;
            bool bWorldPanShouldActivateAutoscroll;
            ToolManager.Get.Handle_TouchMoveAtGridLocation(vTouchLocation, out bWorldPanShouldUseGridSwipe, out bWorldPanShouldActivateAutoscroll);

            // Autoscroll needs both a confirmed pan, meaning the click is off, and the tool's
            // request; a small early move cannot trigger it.
            if (m_bClickDisabledForThisTouch)
            {
                if (bWorldPanShouldActivateAutoscroll)
                {
                    HandleAutoScroll(vTouchLocation);
                    PanIsActive = true;
                }
            }
            // Grid swiping does not depend on the click flag, so the view pans from the first move
            // the tool allows.
            if (bWorldPanShouldUseGridSwipe)
            {
                HandleUserScroll(vTouchDisplacement);
                PanIsActive = true;
                DirectorScriptRunner.Get.Notify_ManualContinue();
            }

            // The bubble manager is told of every unsuppressed move as well, after the tool and
            // the pan have handled it.
            BubbleViewManager.Get.Notify_WorldInput_TouchDisplacement(vTouchLocation, vTouchDisplacement, iFingerID);
        }
        //--------------------------------------------------------
        void OnTouchUp(Vector2 vTouchLocation)
        {
            // Ending the touch lets the swipe handler decide whether a throw follows; if one does,
            // PanIsActive stays true until LateUpdate sees the throw stop.
            m_pSwipeThrowHandler.Notify_TouchEnded();
            if (!m_pSwipeThrowHandler.HasThrowVelocity())
                PanIsActive = false;

            ToolManager.Get.Handle_TouchUpAtGridLocation(vTouchLocation);
        }
        //--------------------------------------------------------
        void OnTouchUp_Always(Vector2 vTouchLocation, int iFingerID)
        {
            BubbleViewManager.Get.Notify_WorldInput_TouchUp(iFingerID);
        }
        //--------------------------------------------------------
        void OnTouchClick(Vector2 vTouchLocation, float fDuration)
        {
            // Only a touch that never panned, pinched or was bubble-suppressed produces a click.
            if (!m_bClickDisabledForThisTouch)
            {
                EventHandler.Get.Notify_ClickInWorld();
                ToolManager.Get.Handle_TouchClickAtGridLocation(vTouchLocation);
                DirectorScriptRunner.Get.Notify_ManualContinue();
            }
        }
        //--------------------------------------------------------
        void OnTouchPinch(Vector2 vTouchLocation0, Vector2 vTouchLocation1, Vector2 vTouchDisplacement, float fScale, float fRotation, bool bStartingPinch)
        {
            // Two identical touch locations give no usable pinch, so the frame is ignored
            // entirely.
            if (RALREVAN.Util.Math.SafeEquals(vTouchLocation0, vTouchLocation1))
                return;

            // The first pinch frame turns off the click and records the baselines that later
            // frames compare against.
            if (bStartingPinch)
            {
                m_bClickDisabledForThisTouch = true;
                m_fStartingWorldScale = WorldView.Get.GetWorldScale();
                m_fStartingPinchScale = fScale;
            }

            bool bWorldPinchShouldZoom;
            ToolManager.Get.Handle_TouchPinchAtGridLocation(vTouchLocation0, vTouchLocation1, out bWorldPinchShouldZoom);

            // The zoom factor is the pinch scale relative to its start: starting at 100, a current
            // 150 gives 1.5.
            if (bWorldPinchShouldZoom)
                HandleUserPinch(vTouchLocation0, vTouchLocation1, fScale / m_fStartingPinchScale);
        }
        //--------------------------------------------------------
        public void HandleAutoScroll(Vector2 vTouchLocation)
        {
            float fInitialScrollableBorderWidth = JSONData.Get.Tuning_WB.WorldView.AutoscrollStartBorder.V2.x;
            float fExpandedScrollableBorderWidth = JSONData.Get.Tuning_WB.WorldView.AutoscrollBackBorder.V2.x;
            // Autoscroll begins only inside the narrower start border; once running it continues
            // inside the wider back border, so small jitter at the edge does not stop it.
            float fScrollableBorderWidth =
                    m_bAutoscrollActive ?
                    fExpandedScrollableBorderWidth :
                    fInitialScrollableBorderWidth;

            float fMinPixelsPerSecond = JSONData.Get.Tuning_WB.WorldView.AutoscrollSpeedMin.V2.x;
            float fMaxPixelsPerSecond = JSONData.Get.Tuning_WB.WorldView.AutoscrollSpeedMax.V2.x;

            Vector2 vScreenSize = RALREVAN.TK2D.JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen_Landscape.V2;
            Vector2 vTouchWorldDisplacement = Vector2.zero;

            // Left and right are checked exclusively and so are top and bottom, but the two axes
            // are independent, so a corner scrolls diagonally.
            if (vTouchLocation.x < fScrollableBorderWidth)
            {
                // The factor is always measured against the back border, even while the start
                // border applies. With a start border of 50, a back border of 100 and x = 20, the
                // factor is (100 - 20) / 100 = 0.8. Since autoscroll can only start below x = 50,
                // it never starts with a factor below 0.5.
                float fInterpVal = (fExpandedScrollableBorderWidth - vTouchLocation.x) / fExpandedScrollableBorderWidth;
                float fDisplacementSpeed = RALREVAN.Util.Math.GetInterpolatedValue(fMinPixelsPerSecond, fMaxPixelsPerSecond, fInterpVal, false);
                vTouchWorldDisplacement.x = fDisplacementSpeed * RALREVANEngine.Get.DeltaTime;
            }
            else if (vTouchLocation.x > vScreenSize.x - fScrollableBorderWidth)
            {
                // Mirror of the left edge measured from the right screen edge; the displacement is
                // negated so the view moves the opposite way.
                float fInterpVal = (vTouchLocation.x - (vScreenSize.x - fExpandedScrollableBorderWidth)) / fExpandedScrollableBorderWidth;
                float fDisplacementSpeed = RALREVAN.Util.Math.GetInterpolatedValue(fMinPixelsPerSecond, fMaxPixelsPerSecond, fInterpVal, false);
                vTouchWorldDisplacement.x = -fDisplacementSpeed * RALREVANEngine.Get.DeltaTime;
            }

            // Same rule as the horizontal axis, using the y coordinate against the same border
            // widths.
            if (vTouchLocation.y < fScrollableBorderWidth)
            {
                float fInterpVal = (fExpandedScrollableBorderWidth - vTouchLocation.y) / fExpandedScrollableBorderWidth;
                float fDisplacementSpeed = RALREVAN.Util.Math.GetInterpolatedValue(fMinPixelsPerSecond, fMaxPixelsPerSecond, fInterpVal, false);
                vTouchWorldDisplacement.y = fDisplacementSpeed * RALREVANEngine.Get.DeltaTime;
            }
            else if (vTouchLocation.y > vScreenSize.y - fScrollableBorderWidth)
            {
                float fInterpVal = (vTouchLocation.y - (vScreenSize.y - fExpandedScrollableBorderWidth)) / fExpandedScrollableBorderWidth;
                float fDisplacementSpeed = RALREVAN.Util.Math.GetInterpolatedValue(fMinPixelsPerSecond, fMaxPixelsPerSecond, fInterpVal, false);
                vTouchWorldDisplacement.y = -fDisplacementSpeed * RALREVANEngine.Get.DeltaTime;
            }

            // Leaving the border, or a zero frame time, turns autoscroll off, and the next call
            // uses the narrower start border again.
            m_bAutoscrollActive = vTouchWorldDisplacement != Vector2.zero;

            if (m_bAutoscrollActive)
            {
                WorldView.Get.ApplyTouchDisplacement(vTouchWorldDisplacement);
                EventHandler.Get.Notify_WorldViewChanged();

                // Any scroll driven by the user's touch turns off person seeking.
                PersonSeekManager.Get.DisableSeeking();
            }
        }
        //--------------------------------------------------------
        void HandleUserScroll(Vector2 vTouchDisplacement)
        {
            // The raw touch displacement is applied to the view directly.
            WorldView.Get.ApplyTouchDisplacement(vTouchDisplacement);
            EventHandler.Get.Notify_WorldViewChanged();

            // The swipe handler records each move so that it can work out a throw velocity when
            // the touch ends.
            m_pSwipeThrowHandler.Notify_Move(vTouchDisplacement);

            PersonSeekManager.Get.DisableSeeking();
        }
        //--------------------------------------------------------
        void HandleUserPinch(Vector2 vTouchLocation0, Vector2 vTouchLocation1, float fScale)
        {
            // Zoom is centred on the midpoint between the two fingers.
            Vector2 vMidpoint = 0.5f * (vTouchLocation0 + vTouchLocation1);

            // The new scale is absolute: a baseline world scale of 1.5 and a relative factor of
            // 1.5 set the world scale to 2.25.
            WorldView.Get.ApplyTouchPinch(fScale * m_fStartingWorldScale, vMidpoint);
            EventHandler.Get.Notify_WorldViewChanged();

            PersonSeekManager.Get.DisableSeeking();
        }
    }
}
#endregion
