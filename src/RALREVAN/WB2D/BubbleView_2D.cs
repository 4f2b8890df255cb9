/*
 * Draws and animates one floating bubble over the 2D world: a root object holds an optional touch
 * button and optional rotating ray sprites, and can later receive a glow, sliced background, decal
 * and text. The constructor builds these pieces, scales the root for the clamped location index
 * and calls UpdatePosition once, so the bubble is placed before its first frame. Each Update
 * recomputes position, scale and depth, advances the decal and root scale curves, spins the rays
 * and tracks the finger that touched the bubble. The touch handlers report to BubbleViewManager,
 * whose finger-ID collections are read and changed by OnDown, Update and the release and click
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RALREVAN.WB;
using RALREVAN.TK2D;
using Math = RALREVAN.Util.Math;

namespace RALREVAN.WB2D
{
    public class BubbleView_2D : BubbleView
    {
        private GameObject                          m_pRootObject;
        private TK2D.Button                         m_pButton_Bubble;
        private tk2dSprite                          m_pSprite_Glow;
        private tk2dSlicedSprite                    m_pSprite_SlicedBackground;
        private tk2dSprite                          m_pSprite_Decal;
        private GameObject                          m_pDecalScaleRoot;
        private TK2D.RALREVANText                        m_pText;

        /// <summary>
        /// Finger that pressed this bubble, or -1 when there is none. Update sets it back to -1 if
        /// the finger moves too far before the drag delay ends. OnUp, OnRelease and OnClick act
        /// only while it is 0 or more.
        /// </summary>
        private int                                 m_iActivatedFingerID = -1;

        /// <summary>
        /// Four anchor positions. The two plain ones place the bubble, and the two ground ones only
        /// feed the depth calculation in UpdatePosition. m_bFlipped picks the WhenFlipped pair.
        /// </summary>
        private Vector2                             m_vBasePosition;
        private Vector2                             m_vBasePosition_Ground;
        private Vector2                             m_vBasePosition_WhenFlipped;
        private Vector2                             m_vBasePosition_Ground_WhenFlipped;

        /// <summary>
        /// Phase fed to Sin for the hop. The constructor seeds it randomly, so bubbles made at the
        /// same moment do not hop in step.
        /// </summary>
        private float                               m_fSinInputForBounce;
        /// <summary>
        /// Seconds the current finger has been held, reset in OnDown. Update compares it to the
        /// drag delay, OnClick compares it to the click window, and it is passed to the drag-end
        /// action.
        /// </summary>
        private float                               m_fTimeElapsedSinceTouchDown;

        private del_Action                          m_fnAction_DragStart;
        private del_Action                          m_fnAction_DragOver;
        private del_Action_Drop                     m_fnAction_DragEnd;
        private del_Action                          m_fnAction_Click;

        private JSON_Tuning_WB2D._BubbleViewBehavior    m_pBehavior;
        private int                                 m_iLocationIndex;
        private string                              m_strTouchGroup;
        private bool                                m_bFlipped;
        /// <summary>
        /// Makes the drag-start action fire only once per touch; OnDown clears it.
        /// </summary>
        private bool                                m_bCalledDragStartFunction;

        private bool                                m_bBounceEnabled = true;

        private bool                                m_bSuppressWorldPan;
        private bool                                m_bIsDraggable;
        private bool                                m_bPulseEnabled;
        /// <summary>
        /// Animation clocks. The pulse timer restarts on each accepted PulseScale call. The glow
        /// timer wraps at the glow period. The bloop timer runs once, from creation up to
        /// BloopTime.
        /// </summary>
        private float                               m_fPulseTimer;
        private float                               m_fGlowTimer;
        private float                               m_fBloopTimer;

        /// <summary>
        /// Decal curve state, set by the curve overload of CreateDecal. Update runs the curve only
        /// when both curve names are non-null.
        /// </summary>
        private float                               m_fTime_Curve;
        private float                               m_fDuration_Curve;
        private string                              m_strCurveX;
        private string                              m_strCurveY;
        private Vector2                             m_vInitialScale;

        /// <summary>
        /// Root scale captured after the constructor applies the location scale. The behavior
        /// ScaleCurve multiplies this stored value rather than the current scale, so the effect
        /// does not compound from frame to frame.
        /// </summary>
        private Vector2                             m_vRootInitialScale;
        private float                               m_fBounceAngle;
        private float                               m_fTime_ScaleCurve;

        private List<ComplexRayData>                m_lst_pComplexRays;

        public BubbleView_2D(GameObject pParentObject, 
            bool bParentIsFlipped, 
            string strTouchGroup, 
            string strButtonAsset, 
            JSON_Tuning_WB2D._BubbleViewBehavior pBehavior,
            Vector2 vBasePosition,
            Vector2 vBasePosition_Ground = default(Vector2),
            Vector2 vBasePosition_WhenFlipped = default(Vector2),
            Vector2 vBasePosition_Ground_WhenFlipped = default(Vector2),
            int iLocationIndex = 0,
            
            del_Action             fnAction_DragStart = null,
            del_Action             fnAction_DragOver = null,
            del_Action_Drop        fnAction_DragEnd = null,
            del_Action             fnAction_Click = null,
            bool                bSuppressWorldPan = false,
            bool            bIsDraggable = false
            )
        {
            m_bFlipped = bParentIsFlipped;
            m_strTouchGroup = strTouchGroup;

           m_fnAction_DragStart = fnAction_DragStart;
           m_fnAction_DragOver = fnAction_DragOver;
            m_fnAction_DragEnd = fnAction_DragEnd;
            m_fnAction_Click = fnAction_Click;
           m_bSuppressWorldPan = bSuppressWorldPan;
           m_bIsDraggable = bIsDraggable;

            m_pBehavior = pBehavior;
            m_vBasePosition = vBasePosition;
            m_vBasePosition_Ground = vBasePosition_Ground;
            m_vBasePosition_WhenFlipped = vBasePosition_WhenFlipped;
            m_vBasePosition_Ground_WhenFlipped = vBasePosition_Ground_WhenFlipped;
            m_iLocationIndex = iLocationIndex;

            // Starts from the tuned angle. SetBounceAngleAndSpriteRotation can change it later,
            // and UpdatePosition tilts the hop direction by it.
            m_fBounceAngle = m_pBehavior.BounceAngle;

            m_pRootObject = MTLTK2D.Get.CreateEmptyGameObject("Bubble Root", pParentObject);

            // With no button asset the bubble gets no touch handling, and Hide, Show and Destroy
            // skip the button through their null checks.
            if (!String.IsNullOrEmpty(strButtonAsset))
            {
                // Draggable buttons route the release through OnRelease, which also reports the
                // drop. Plain buttons use OnUp instead.
                if (bIsDraggable)
                {
                    m_pButton_Bubble = TK2DFactory.Get.CreateButtonWithDynamicDraggableSprite(null, strButtonAsset, strButtonAsset, null,
                        strButtonAsset, null, null, 0.0f, 0.0f, Vector2.zero, 0.0f, OnDown, null, OnDragOver, null, null, OnRelease, OnClick,
                        m_pRootObject.transform, false);
                }
                else
                {
                    m_pButton_Bubble = TK2DFactory.Get.CreateButton(null, strButtonAsset, strButtonAsset, null, null, 0.0f, OnDown,
                    null,
                   OnDragOver,
                   OnUp,
                    OnClick,
                    m_pRootObject.transform, false);
                }

                m_pButton_Bubble.AllowTouchesToTouchableViewsBehindButton();

                m_pButton_Bubble.SetPositionXY(Vector2.zero);

                m_pButton_Bubble.DisableAudioClip_OnClick();

                if (m_pBehavior.TouchExtents != null)
                {
                    Vector2 vTouchExtents = m_pBehavior.TouchExtents.V2;

                    m_pButton_Bubble.SetTouchExtents(vTouchExtents.x, vTouchExtents.y, vTouchExtents.x, vTouchExtents.y);
                }

                m_pButton_Bubble.SetRotation_Degrees(m_pBehavior.Rotation);
            }

            if (m_pBehavior.Rays != null)
            {
                m_lst_pComplexRays = new List<ComplexRayData>();

                // Ray sprites get sort keys 1, 2, 3 and so on in array order, so later rays in the
                // tuning draw with higher keys. Each ray keeps its own spin rate, which Update
                // multiplies by delta time.
                int iStartRendererSortKey = 1;

                for (int i = 0; i < m_pBehavior.Rays.Length; i++)
                {
                    TK2D.JSON_AssetMap_TK2D.JSON_ComplexRays pRay = m_pBehavior.Rays[i];
                    ComplexRayData pRotationData = new ComplexRayData();

                    int iRendererSortKey = iStartRendererSortKey + i;

                    tk2dSprite pSprite_Glow = TK2DFactory.Get.CreateSprite(null, pRay.Asset, iRendererSortKey, m_pRootObject.transform);

                    if (pRay.Scale != null)
                    {
                        pSprite_Glow.SetScaleXY(pRay.Scale.Float);
                    }

                    pRotationData.Ray = pSprite_Glow;
                    pRotationData.Rotation_Degrees = pRay.Rotation_Degrees;
                    m_lst_pComplexRays.Add(pRotationData);
                }
            }

            // The tuning range is read as two elements, minimum then maximum. Without it, the
            // phase starts anywhere from 0 to PI, which covers one whole hop because the hop uses
            // the absolute sine.
            if (m_pBehavior.StartingBouncePhaseRange != null)
            {
                m_fSinInputForBounce = Math.GetRandomValueInRange(m_pBehavior.StartingBouncePhaseRange[0], m_pBehavior.StartingBouncePhaseRange[1]);
            }
            else
            {
                m_fSinInputForBounce = Math.GetRandomValueInRange(0.0f, (float)System.Math.PI);
            }

            // Clamps the location index to the last offset entry: with 3 offsets and index 5, the
            // bubble uses entry 2.
            int iBaseOffsetIndex = System.Math.Min(m_pBehavior.GetNumOffsets() - 1, m_iLocationIndex);
            Vector2 vInitialScale = m_pBehavior.GetScale(iBaseOffsetIndex);
            m_pRootObject.transform.SetScaleXY(vInitialScale);
            // Stored as the base that the behavior ScaleCurve multiplies in Update.
            m_vRootInitialScale = m_pRootObject.transform.GetScaleXY();

            // A zero delta places the bubble without advancing any timer.
            UpdatePosition(0.0f);
        }

        public GameObject RootObject
        {
            get { return m_pRootObject; }
        }

        public TK2D.Button Button
        {
            get { return m_pButton_Bubble; }
        }

        /// <summary>
        /// The order of steps matters here. UpdatePosition runs first and may set the root scale
        /// from a pulse or bloop. A behavior ScaleCurve, if set, then overwrites the root scale in
        /// the same frame.
        /// </summary>
        public override void Update(float fDeltaTime)
        {
            UpdatePosition(fDeltaTime);

            // Finger tracking runs only while the manager still lists this finger as authorized.
            // Once the manager drops the finger, the hold timer stops growing.
            if (m_iActivatedFingerID >= 0 && BubbleViewManager.Get.AuthorizedFingerIDs.Contains(m_iActivatedFingerID))
            {
                m_fTimeElapsedSinceTouchDown += fDeltaTime;

                // Draggable bubbles have no delay, so their finger becomes fully authorized on the
                // first Update after OnDown. Other bubbles wait for the tuned Time_DragDelay.
                float fDragDelay = m_bIsDraggable ? 0.0f : JSONData.Get.Tuning_WB2D.BubbleViewBehaviors.Time_DragDelay;

                if (m_fTimeElapsedSinceTouchDown >= fDragDelay)
                {
                    // This Add runs on every frame past the delay, not just once.
                    BubbleViewManager.Get.FullyAuthorizedFingerIDs.Add(m_iActivatedFingerID);

                    if (!m_bCalledDragStartFunction)
                    {
                        m_bCalledDragStartFunction = true;

                        if (m_fnAction_DragStart != null)
                        {
                            m_fnAction_DragStart(this);
                        }
                    }
                }
                else
                {
                    // Before the delay ends, a finger that travels more than 10 times the world
                    // scale factor's x (20 units with a factor of 2) is treated as leaving the
                    // bubble. It is removed from all three manager collections, and this bubble
                    // forgets it.
                    float fDistanceMoved = BubbleViewManager.Get.TouchID_to_DistanceMoved.TryGetValueOrReturnDefault<int, float>(m_iActivatedFingerID);

                    if (fDistanceMoved > 10.0f * JSONData.Get.ScreenPositions_WB.WorldScaleFactor.V2.x)
                    {
                        BubbleViewManager.Get.AuthorizedFingerIDs.Remove(m_iActivatedFingerID);
                        BubbleViewManager.Get.FullyAuthorizedFingerIDs.Remove(m_iActivatedFingerID);
                        BubbleViewManager.Get.TouchID_to_DistanceMoved.Remove(m_iActivatedFingerID);
                        m_iActivatedFingerID = -1;
                    }
                }
            }

            if ((m_strCurveX != null) && (m_strCurveY != null))
            {
                m_fTime_Curve += fDeltaTime;

                // Time wraps at m_fDuration_Curve so the curves loop: with a 2 second duration,
                // 4.5 seconds evaluates at 0.5.
                float fEval = m_fTime_Curve % m_fDuration_Curve;
                Vector2 vScale = m_vInitialScale;
                vScale.x *= InspectorTuning.Get.GetCurve(m_strCurveX).Evaluate(fEval);
                vScale.y *= InspectorTuning.Get.GetCurve(m_strCurveY).Evaluate(fEval);

                // Scales the decal root rather than the sprite, so the motion pivots on the anchor
                // that CreateDecal set.
                m_pDecalScaleRoot.transform.SetScaleXY(vScale);
            }

            if (m_pBehavior.ScaleCurve != null)
            {
                m_fTime_ScaleCurve += fDeltaTime;

                // Loops every ScaleDuration seconds, scaling from m_vRootInitialScale.
                float fEval = m_fTime_ScaleCurve % m_pBehavior.ScaleDuration;
                Vector2 vScale = m_vRootInitialScale;
                vScale *= InspectorTuning.Get.GetCurve(m_pBehavior.ScaleCurve).Evaluate(fEval);

                m_pRootObject.transform.SetScaleXY(vScale);
            }

            if (m_lst_pComplexRays != null)
            {
                for (int i = 0; i < m_lst_pComplexRays.Count; i++)
                {
                    ComplexRayData pRay = m_lst_pComplexRays[i];
                    // Rotation_Degrees is a rate in degrees per second: a value of 90 turns a ray
                    // a quarter turn each second.
                    pRay.Ray.Rotate_Degrees(fDeltaTime * m_lst_pComplexRays[i].Rotation_Degrees);
                }
            }
        }

        /// <summary>
        /// The new offset applies at once. The new slot's scale reaches the root only while a pulse
        /// or bloop is running, because UpdatePosition writes the scale only then.
        /// </summary>
        public override void RefreshLocationIndex(int iLocationIndex)
        {
            m_iLocationIndex = iLocationIndex;
            UpdatePosition(0.0f);
        }

        public override void SetFlip(bool bFlipped)
        {
            m_bFlipped = bFlipped;

            UpdatePosition(0.0f);
        }

        /// <summary>
        /// A pulse that is already running is not restarted; calls made during it are ignored.
        /// </summary>
        public override void PulseScale()
        {
            if (!m_bPulseEnabled)
            {
                m_bPulseEnabled = true;
                m_fPulseTimer = 0.0f;
            }
        }

        /// <summary>
        /// Destroys the child parts before the root object that parents them, then the ray list.
        /// </summary>
        public override void Destroy()
        {
            RALREVANEngine.SafeDestroy(ref m_pText);

            MTLTK2D.SafeDestroy(ref m_pSprite_Decal);
            MTLTK2D.SafeDestroy(ref m_pDecalScaleRoot);
            MTLTK2D.SafeDestroy(ref m_pSprite_SlicedBackground);
            MTLTK2D.SafeDestroy(ref m_pSprite_Glow);
            MTLTK2D.SafeDestroy(ref m_pButton_Bubble);
            MTLTK2D.SafeDestroy(ref m_pRootObject);
            RALREVANEngine.SafeDestroyAndClear(m_lst_pComplexRays);
        }

        /// <summary>
        /// Every part is optional, hence the null checks. Rays exist only when the behavior lists
        /// them.
        /// </summary>
        public override void Hide()
        {
            if (m_pButton_Bubble != null)
            {
                m_pButton_Bubble.Hide();
            }
            if (m_pSprite_Glow != null)
            {
                m_pSprite_Glow.Hide();
            }
            if (m_pSprite_Decal != null)
            {
                m_pSprite_Decal.Hide();
            }
            if (m_pSprite_SlicedBackground != null)
            {
                m_pSprite_SlicedBackground.Hide();
            }
            if (m_pText != null)
            {
                m_pText.Hide();
            }
            if (m_lst_pComplexRays != null)
            {
                for (int i = 0; i < m_lst_pComplexRays.Count; i++)
                {
                    m_lst_pComplexRays[i].Ray.Hide();
                }
            }
        }

        /// <summary>
        /// Mirrors Hide, part for part.
        /// </summary>
        public override void Show()
        {
            if (m_pButton_Bubble != null)
            {
                m_pButton_Bubble.Show();
            }
            if (m_pSprite_Glow != null)
            {
                m_pSprite_Glow.Show();
            }
            if (m_pSprite_Decal != null)
            {
                m_pSprite_Decal.Show();
            }
            if (m_pSprite_SlicedBackground != null)
            {
                m_pSprite_SlicedBackground.Show();
            }
            if (m_pText != null)
            {
                m_pText.Show();
            }
            if (m_lst_pComplexRays != null)
            {
                for (int i = 0; i < m_lst_pComplexRays.Count; i++)
                {
                    m_lst_pComplexRays[i].Ray.Show();
                }
            }
        }

        /// <summary>
        /// Only bubbles whose tuning names a glow asset get a glow. UpdatePosition then scales and
        /// positions it every frame.
        /// </summary>
        public override void CreateGlow()
        {
            if (!String.IsNullOrEmpty(JSONData.Get.Tuning_WB.ProductionGoodBubbles.Glow.Asset))
            {
                m_pSprite_Glow = TK2DFactory.Get.CreateSprite(null, JSONData.Get.Tuning_WB.ProductionGoodBubbles.Glow.Asset, 0.5f, m_pRootObject.transform);
                m_pSprite_Glow.SetPositionXY(0.0f, 0.0f);
            }
        }

        /// <summary>
        /// Each nullable override, when given, replaces the matching config value. Otherwise the
        /// anchor, size and position come from pConfig_Background.
        /// </summary>
        public virtual void CreateBackground(TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig pConfig_Background,
            tk2dBaseSprite.Anchor? eAnchorOverride = null,
            Vector2? vSizeOverride = null,
            Vector2? vPosOverride = null,
            float fDepth = 0)
        {
            m_pSprite_SlicedBackground = TK2DFactory.Get.CreateSlicedSprite(null, pConfig_Background.Asset, pConfig_Background.Borders, fDepth, m_pRootObject.transform);
            m_pSprite_SlicedBackground.anchor = (eAnchorOverride == null) ? pConfig_Background.Anchor : eAnchorOverride.Value;
            m_pSprite_SlicedBackground.SetDimensions((vSizeOverride == null) ? pConfig_Background.Size.V2 : vSizeOverride.Value);
            m_pSprite_SlicedBackground.SetPositionXY((vPosOverride == null) ? pConfig_Background.Pos.V2 : vPosOverride.Value);
            m_pSprite_SlicedBackground.SetColor(pConfig_Background.Color.ToColor());
        }

        /// <summary>
        /// Plain decal: the scale root sits at the bubble centre with unit scale. This overload
        /// does not set the curve names.
        /// </summary>
        public virtual tk2dSprite CreateDecal(string strAsset, Vector2 vPos, Vector2 vScale, float fDepth = -1)
        {
            m_pDecalScaleRoot = new GameObject();
            m_pDecalScaleRoot.transform.SetParent(m_pRootObject.transform);
            m_pDecalScaleRoot.transform.SetPositionXY(0.0f, 0.0f);
            m_pDecalScaleRoot.transform.SetScaleXY(1.0f);
            m_pDecalScaleRoot.transform.SetLocalDepth(0.0f);

            m_pSprite_Decal = TK2DFactory.Get.CreateSprite(null, strAsset, fDepth, m_pDecalScaleRoot.transform);
            m_pSprite_Decal.SetPositionXY(vPos);
            m_pSprite_Decal.SetScaleXY(vScale);
            return m_pSprite_Decal;
        }

        /// <summary>
        /// Animated decal: the scale root goes to vScaleAnchorPos and the sprite to its negative,
        /// so the sprite sits at the bubble centre while curve scaling pivots on the anchor. With
        /// anchor (0, -10) and a Y curve value of 0.5, the sprite's centre moves to (0, -5).
        /// Setting the curve names and resetting m_fTime_Curve starts the loop on the next Update.
        /// </summary>
        public virtual tk2dSprite CreateDecal(string strAsset, Vector2 vScaleAnchorPos,Vector2 vScale,string strAnimCurveX,string strAnimCurveY,float fDuration_Curve, float fDepth = -1)
        {
            m_pDecalScaleRoot = new GameObject();
            m_pDecalScaleRoot.transform.SetParent(m_pRootObject.transform);
            m_pDecalScaleRoot.transform.SetPositionXY(vScaleAnchorPos);
            m_pDecalScaleRoot.transform.SetScaleXY(1.0f);
            m_pDecalScaleRoot.transform.SetLocalDepth(0.0f);

            m_pSprite_Decal = TK2DFactory.Get.CreateSprite(null, strAsset, fDepth, m_pDecalScaleRoot.transform);
            m_pSprite_Decal.SetPositionXY(-vScaleAnchorPos);
            m_pSprite_Decal.SetScaleXY(vScale);

            m_fTime_Curve = 0.0f;
            m_strCurveX = strAnimCurveX;
            m_strCurveY = strAnimCurveY;
            m_fDuration_Curve = fDuration_Curve;
            m_vInitialScale = vScale;
            return m_pSprite_Decal;
        }

        /// <summary>
        /// The text is parented to the root, so it follows the bubble's hop, scale and depth.
        /// </summary>
        public TK2D.RALREVANText CreateText(TK2D.RALREVANText.JSON_TextConfig pConfig, string strText)
        {
            m_pText = new TK2D.RALREVANText(pConfig, -2, m_pRootObject.transform, MTLTK2D.Get.CurrentRenderLayer, strText, false);
            return m_pText;
        }

        /// <summary>
        /// Assumes the constructor created a button. Changes both the hop direction and the angle
        /// at which the button is drawn.
        /// </summary>
        public void SetBounceAngleAndSpriteRotation(float fRotation)
        {
            m_fBounceAngle = fRotation;

            m_pButton_Bubble.SetRotation_Degrees(fRotation);
        }

        /// <summary>
        /// While bounce is disabled the hop phase freezes, so the bubble holds its current height
        /// instead of dropping back to base.
        /// </summary>
        public void EnableBounce()
        {
            m_bBounceEnabled = true;
        }

        public void DisableBounce()
        {
            m_bBounceEnabled = false;
        }

        /// <summary>
        /// The manager may hand back a different finger ID through the out parameter, and that ID
        /// is the one this bubble tracks. Resetting the hold timer and the drag-start flag begins a
        /// fresh touch.
        /// </summary>
        private void OnDown(tk2dUIItem pItem)
        {
            int iFingerID = pItem.Touch.fingerId;

            BubbleViewManager.Get.OnDownBubble(iFingerID, m_strTouchGroup, m_bSuppressWorldPan, out iFingerID);
            m_iActivatedFingerID = iFingerID;
            m_fTimeElapsedSinceTouchDown = 0.0f;

            EventHandler.Get.Notify_TouchDownInWorld();

            m_bCalledDragStartFunction = false;
        }

        /// <summary>
        /// Drag-over actions fire only when the manager accepts this finger for this touch group.
        /// </summary>
        private void OnDragOver(tk2dUIItem pItem)
        {
            bool bSuccess;
            int iFingerID = pItem.Touch.fingerId;

            BubbleViewManager.Get.OnDragOverBubble(iFingerID, m_strTouchGroup, out bSuccess);

            if (!bSuccess)
            {
                return;
            }

            if (m_fnAction_DragOver != null)
            {
                m_fnAction_DragOver(this);
            }
        }

        /// <summary>
        /// Used by plain buttons on lift: disables clicks for this finger on all touchable views
        /// for the current frame.
        /// </summary>
        private void OnUp(tk2dUIItem pItem)
        {
            if (m_iActivatedFingerID >= 0)
            {
                TouchableView.DisableClicksForFingerIDForCurrentFrameForAllViews(m_iActivatedFingerID);
            }
        }

        /// <summary>
        /// Draggable buttons only. Reports the drop with the button's drag position and how long
        /// the finger was held.
        /// </summary>
        private void OnRelease(tk2dUIItem pItem)
        {
            if (m_iActivatedFingerID >= 0)
            {
                TouchableView.DisableClicksForFingerIDForCurrentFrameForAllViews(m_iActivatedFingerID);

                if (m_pButton_Bubble != null)
                {
                    if (m_fnAction_DragEnd != null)
                    {
                        m_fnAction_DragEnd(this, m_pButton_Bubble.DragPosition, m_fTimeElapsedSinceTouchDown);
                    }
                }
            }
        }

        private void OnClick(tk2dUIItem pItem)
        {
            if (m_iActivatedFingerID >= 0)
            {
                EventHandler.Get.Notify_ClickInWorld();

                // Click window: 0.25 seconds for plain bubbles. For draggable bubbles the window
                // is 0, and since the hold timer starts at 0 and never falls, their click action
                // never fires here. The world click event is sent either way.
                float fClickOnlyTime = m_bIsDraggable ? 0.0f : 0.25f;

                if (m_fTimeElapsedSinceTouchDown < fClickOnlyTime)
                {
                    if (m_fnAction_Click != null)
                    {
                        m_fnAction_Click(this);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds placement from scratch on each call. Position is the base for the flip state
        /// plus the location offset, the pulse offset and the hop. Scale is the location slot's
        /// scale times the pulse and bloop factors. Glow and depth follow.
        /// </summary>
        private void UpdatePosition(float fDeltaTime)
        {
            int iBaseOffsetIndex = System.Math.Min(m_pBehavior.GetNumOffsets() - 1, m_iLocationIndex);

            Vector2 vBasePosition = m_bFlipped ? m_vBasePosition_WhenFlipped : m_vBasePosition;
            Vector2 vBasePosition_Ground = m_bFlipped ? m_vBasePosition_Ground_WhenFlipped : m_vBasePosition_Ground;

            Vector2 vBaseOffset = m_pBehavior.GetOffset(iBaseOffsetIndex);
            vBasePosition += vBaseOffset;

            Vector2 vCurrentOffset = Vector2.zero;
            Vector2 vCurrentScale = m_pBehavior.GetScale(iBaseOffsetIndex);

            bool bScaleSet = false;

            // The pulse eases scale from 1 toward MaxScale and back using a hill value from
            // PositionOnParabola, and moves the bubble down by up to the tuned bounce height. The
            // frame that passes Duration ends the pulse but still writes the unpulsed scale, which
            // restores the slot scale.
            if (m_bPulseEnabled)
            {
                JSON_Tuning_WB.JSON_ProductionGoodBubbles.JSON_Pulse pPulse = JSONData.Get.Tuning_WB.ProductionGoodBubbles.Pulse;

                m_fPulseTimer += fDeltaTime;

                if (m_fPulseTimer > pPulse.Duration)
                {
                    m_bPulseEnabled = false;
                }
                else
                {
                    float f01 = m_fPulseTimer / pPulse.Duration;
                    float fHillOutput = Math.PositionOnParabola(0.0f, 1.0f, true, f01);
                    vCurrentScale *= Math.GetInterpolatedValue(1.0f, pPulse.MaxScale, fHillOutput, true);
                    vCurrentOffset.y = -Math.GetInterpolatedValue(0.0f, pPulse.Offset_BounceHeight.V2.y, fHillOutput, true);
                }

                bScaleSet = true;
            }

            bool bBloopPhase = false;

            // The bloop runs once from creation until BloopTime, multiplying scale by a parabola
            // of its progress, which is clamped to 0..1.
            if (m_fBloopTimer < m_pBehavior.BloopTime)
            {
                m_fBloopTimer += fDeltaTime;

                float f01Raw = UnityEngine.Mathf.Clamp01(m_fBloopTimer / m_pBehavior.BloopTime);
                float f01Parab = Math.PositionOnParabola(f01Raw, m_pBehavior.BloopParabolaX, m_pBehavior.BloopParabolaY);
                vCurrentScale *= f01Parab;
                bScaleSet = true;
                bBloopPhase = true;
            }

            Vector2 vBounceOffsetDelta = Vector2.zero;

            // The phase grows by PI every BouncePeriod seconds, and the absolute sine repeats
            // every PI, so one full up-and-down takes BouncePeriod seconds. With a 2 second
            // period, 0.5 seconds of delta adds about 0.785. During the bloop, the phase holds
            // until BounceAllowedAfterBloopTime.
            if (m_pBehavior.BounceAmplitude > 0)
            {
                if (m_bBounceEnabled && m_pBehavior.BouncePeriod > 0.0f)
                {
                    if (!bBloopPhase || m_fBloopTimer > m_pBehavior.BounceAllowedAfterBloopTime)
                    {
                        m_fSinInputForBounce += fDeltaTime * (float)System.Math.PI / m_pBehavior.BouncePeriod;
                    }
                }

                float fUpDown = System.Math.Abs(UnityEngine.Mathf.Sin(m_fSinInputForBounce));
                vBounceOffsetDelta = fUpDown * WorldView.Get.GetPixelOffsetForGridHeightOffset(m_pBehavior.BounceAmplitude);
                // Converts degrees to radians (PI/180) and negates the result: an angle of 90
                // rotates the hop offset by about -1.571 radians.
                Math.RotateVector(ref vBounceOffsetDelta, -m_fBounceAngle * 0.017453292f);
            }

            m_pRootObject.transform.SetPositionXY(vBasePosition + vCurrentOffset + vBounceOffsetDelta);

            // Without a pulse or bloop, the root scale is left at the constructor value or
            // whatever the ScaleCurve writes.
            if (bScaleSet)
            {
                m_pRootObject.transform.SetScaleXY(vCurrentScale);
            }

            if (m_pSprite_Glow != null)
            {
                // Inverting the root scale keeps the glow's base size independent of the bubble's
                // scale: a root scaled by 2 gives the glow a factor of 0.5 before its own pulse.
                Vector2 vCurrentGlowScale = new Vector2(1.0f / vCurrentScale.x, 1.0f / vCurrentScale.y);

                m_fGlowTimer += fDeltaTime;

                float fPeriod = JSONData.Get.Tuning_WB.ProductionGoodBubbles.Glow.Period;

                // Wraps the timer into one period: 2.3 with a 1 second period becomes about 0.3.
                while (m_fGlowTimer >= fPeriod)
                {
                    m_fGlowTimer -= fPeriod;
                }

                float f01Raw = m_fGlowTimer / fPeriod;
                float fPoP = Math.PositionOnParabola(0.0f, 1.0f, true, f01Raw);

                vCurrentGlowScale *= Math.GetInterpolatedValue(1.0f, JSONData.Get.Tuning_WB.ProductionGoodBubbles.Glow.MaxScale, fPoP, true);

                m_pSprite_Glow.SetScaleXY(vCurrentGlowScale);
                // Shifts the glow opposite to the pulse offset.
                m_pSprite_Glow.SetPositionXY(-vCurrentOffset);
            }

            // Depth comes from the ground point rather than the drawn point, so hopping and
            // pulsing do not change draw order. The ground y, between the world origin's y and the
            // far corner's y, maps onto the bubble depth range.
            Vector2 vScaleBasePos = m_pRootObject.transform.parent.GetLocalPositionXY() + vBasePosition_Ground + vBaseOffset;
            Vector2 vWorldOrigin = WorldView.Get.GetWorldPositionFromGridLocation(new Vector2i(0, 0));
            Vector2 vWorldSize = WorldView.Get.GetWorldPositionFromGridLocation(new Vector2i(WorldMap.Get.SizeX, WorldMap.Get.SizeY));
            float fDepth = Math.GetInterpolatedValue(SpriteDepths.Get.InGame_Bubble_MinDepth, SpriteDepths.Get.InGame_Bubble_MaxDepth, vWorldOrigin.y, vWorldSize.y, vScaleBasePos.y, true);
            m_pRootObject.transform.SetGlobalDepth(fDepth);
        }

        /// <summary>
        /// Pairs a ray sprite with its spin rate. Implementing IDestroyable lets Destroy pass the
        /// ray list to SafeDestroyAndClear.
        /// </summary>
        private struct ComplexRayData : IDestroyable
        {
            public tk2dSprite Ray;
            public float Rotation_Degrees;

            public void Destroy()
            {
                MTLTK2D.SafeDestroy(ref Ray);
            }
        }
    }
}
