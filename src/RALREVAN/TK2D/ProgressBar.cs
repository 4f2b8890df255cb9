/*
 * Builds a tk2d progress bar under a new child object: a background sprite, a sliced bar sprite,
 * an optional lower bar and an optional animated highlight, all laid out from a JSON-read
 * ConfigData. The constructor creates the sprites and then calls PositionAndSizeBar. SetProgress
 * and SetProgressLower clamp and store a 0..1 value and call PositionAndSizeBar again, which
 * passes each value through an optional sorted fill-to-display map and resizes the bar along the
 * orientation's axis. The highlight cycles through Start frames, a sliding Bar asset and Finish
 * frames, and only SetProgress advances it using Time.deltaTime, so it animates only while
 * SetProgress is called every frame.
 */
using RALREVAN;
using RALREVAN.Util;
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.TK2D
{
    /// <summary>
    /// Provides an element to display the progress of some operation.
    /// Can contain configurable variations on the background asset, and the bar asset.
    /// </summary>
    public class ProgressBar :
        IDestroyable
    {
        #region Public Enumerations

        //------------------------------------------------------------------------------------

        /// <summary>
        /// The preset ways in which the progress bar lengthens to signify increase in progress.
        /// </summary>
        public enum Orientation
        {
            /// <summary>
            /// Right and Down keep the bar at Offset_Bar as it grows. Left and Up shift it by the
            /// unfilled remainder, so the filled part sits against the far edge of the full bar
            /// rectangle.
            /// </summary>
            Up = 0,
            Down,
            Left,
            Right,
        }

        /// <summary>
        /// Each value is cast to int and passed to the sprite factory as that sprite's local depth.
        /// </summary>
        public enum LocalSpriteDepth
        {
            /// <summary>
            /// An asset that animates in front of the loading bar.
            /// </summary>
            Highlight = 0,

            /// <summary>
            /// The front part of the loading bar that increases in size in relation to the progress value.
            /// </summary>
            Bar = 1,

            /// <summary>
            /// An optional bar, that is in front of the back bar and behind the front bar.
            /// This provides a simple way to display the pre and post progress of a single operation.
            /// </summary>
            Bar_Lower = 2,

            /// <summary>
            /// The back part of the loading bar.
            /// </summary>
            Background = 3,

            /// <summary>
            /// An optional additional bar behind the back bar.
            /// </summary>
            Bar_Behind = 4,

            /// <summary>
            /// An optional additional bar behind the lower bar.
            /// </summary>
            Bar_Lower_Behind = 5,
            /// <summary>
            /// COUNT is 6 because it follows Bar_Lower_Behind = 5, and LAST aliases that same
            /// value.
            /// </summary>
            COUNT,
            LAST = Bar_Lower_Behind,
        }

        //------------------------------------------------------------------------------------

        enum HighlightState
        {
            /// <summary>
            /// The states cycle Start, then Bar, then Finish, then back to Start, as driven by
            /// GetNextHighlightAsset.
            /// </summary>
            Start,
            Bar,
            Finish,
        }

        #endregion

        #region Private Fields from Provided Parameters

        /// <summary>
        /// Holds the child object the constructor creates, not the parent passed in. Every sprite
        /// is parented to its transform, and Show, Hide and SetPositionXY act on it.
        /// </summary>
        GameObject m_pGameObject_Parent;
        ConfigData m_pConfig;
        Orientation m_eOrientation;

        /// <summary>
        /// Applied by the constructor as the container's local depth.
        /// </summary>
        int m_iMinLocalDepth = -1;

        /// <summary>
        /// Full-fill size of the bar. PositionAndSizeBar scales one axis of it by the display
        /// progress, and SetBackgroundAndBarSize replaces it.
        /// </summary>
        Vector2 m_vBarSize;
        #endregion

        #region Private Fields to Track Updates

        tk2dBaseSprite m_pSprite_Background;
        tk2dSlicedSprite m_pSprite_Bar;
        tk2dSlicedSprite m_pSprite_LowerBar;
        /// <summary>
        /// The setters clamp this to 0..1, but the constructor stores its argument unclamped.
        /// </summary>
        float m_f0to1_Progress;
        /// <summary>
        /// Starts at 0, so the lower bar stays hidden until SetProgressLower gives it a non-zero
        /// display value.
        /// </summary>
        float m_f0to1_Progress_Lower;

        /// <summary>
        /// The map from the progress rate to the presented progress of the loading bar.
        /// This is used to handle things like scaling when the loading progress bar is composed of an asset surrounded by a frame.
        /// </summary>
        SortedDictionary<float, float> m_sdct_fFillProgress_to_fDisplayProgress;

        /// <summary>
        /// Starts equal to ConfigData.sc_fSmallestVisibleProgressRatioKey. SetSmallestVisibleRatio
        /// moves the map entry stored under this key to a new key and then remembers that new key.
        /// </summary>
        float m_fSmallestVisibleProgressRatioKey = -99f;

        #endregion

        #region Private Highlight Fields

        /// <summary>
        /// Created only when HighlightConfig is present. Every use checks it for null.
        /// </summary>
        tk2dBaseSprite m_pHighlightSprite;

        /// <summary>
        /// Has two meanings. In Start and Finish it is a countdown lowered by Time.deltaTime. In
        /// Bar it is the highlight's x position.
        /// </summary>
        float m_fHighlightTracker = -1f;
        /// <summary>
        /// Starts at -1 so that the first increment in the Start state selects element 0.
        /// </summary>
        int m_iHighlightAssetIndex = -1;
        HighlightState m_eLoadingHighlightState;

        #endregion

        #region Properties

        public Transform transform
        {
            get { return m_pGameObject_Parent.transform; }
        }

        public float Progress
        {
            get { return m_f0to1_Progress; }
        }

        #endregion

        #region Highlight

        /// <summary>
        /// Advances the highlight state machine by one step and returns the name of the asset to
        /// show next. It also resets the tracker for the new step. For example, with three start
        /// assets, calls move the index from -1 to 0, 1 and 2, each adding HighlightFPS to the
        /// countdown. The fourth call sets the tracker to 0, switches to Bar and returns
        /// HighlightBarAsset.
        /// </summary>
        string GetNextHighlightAsset()
        {
            ConfigData.HighlightAnimationConfig pConfig = m_pConfig.HighlightConfig;
            switch (m_eLoadingHighlightState)
            {
                case HighlightState.Start:
                    {
                        m_iHighlightAssetIndex++;
                        string[] arr = pConfig.HighlightStartAssets;
                        if (m_iHighlightAssetIndex < arr.Length)
                        {
                            // The value is added rather than assigned, so any overshoot carries
                            // into the next frame. A tracker of -0.01 plus 0.1 gives 0.09.
                            m_fHighlightTracker += pConfig.HighlightFPS;
                            return arr[m_iHighlightAssetIndex];
                        }

                        // End of the Start animation, move onto the Bar state.
                        m_fHighlightTracker = 0f;
                        m_eLoadingHighlightState = HighlightState.Bar;
                        return pConfig.HighlightBarAsset;
                    }
                case HighlightState.Bar:
                    {
                        // The tracker turns back into a countdown and the first finish frame is
                        // returned. This needs HighlightFinishAssets to have at least one entry.
                        m_fHighlightTracker = pConfig.HighlightFPS;
                        m_eLoadingHighlightState = HighlightState.Finish;
                        m_iHighlightAssetIndex = 0;
                        return pConfig.HighlightFinishAssets[m_iHighlightAssetIndex];
                    }
                case HighlightState.Finish:
                    {
                        m_iHighlightAssetIndex++;
                        string[] arr = pConfig.HighlightFinishAssets;
                        if (m_iHighlightAssetIndex < arr.Length)
                        {
                            m_fHighlightTracker += pConfig.HighlightFPS;
                            return arr[m_iHighlightAssetIndex];
                        }
                        
                        // End of the Finish animation, move onto the beginning of the Start state.
                        m_fHighlightTracker += pConfig.HighlightFPS;
                        m_eLoadingHighlightState = HighlightState.Start;
                        m_iHighlightAssetIndex = 0;
                        return pConfig.HighlightStartAssets[m_iHighlightAssetIndex];
                    }
                default:
                    throw new Exception("Invalid HighlightState!");
            }
        }

        #endregion

        #region Constructor & Destructor

        /// <summary>
        /// The steps run in order. The container is created and placed, then the background, then
        /// the bar sprites, then the map, and only then PositionAndSizeBar, since it reads both the
        /// bar sprites and the map. The config's map is copied into a new SortedDictionary, so
        /// SetSmallestVisibleRatio changes only this bar's copy.
        /// </summary>
        public ProgressBar(GameObject pGameObject_Parent, ConfigData pConfig, int iMinLocalDepth, Orientation eOrientation, float f0to1_Progress)
        {
            // Creates a child named "Progress Bar" under the given parent. Everything else hangs
            // off this child.
            m_pGameObject_Parent = MTLTK2D.Get.CreateEmptyGameObject("Progress Bar", pGameObject_Parent);

            m_pConfig = pConfig;
            m_iMinLocalDepth = iMinLocalDepth;
            m_eOrientation = eOrientation;
            m_f0to1_Progress = f0to1_Progress;

            // Pos_Background places the whole container. Sprite positions after this are relative
            // to it.
            m_pGameObject_Parent.transform.SetPositionXY(m_pConfig.Pos_Background.V2);
            m_pGameObject_Parent.transform.SetLocalDepth(m_iMinLocalDepth);

            // Create and setup the background sprite.
            if (m_pConfig.SlicedBackground)
            {
                // The sliced path also uses Background_Borders and Size_Background, which are
                // optional in JSON but read here.
                m_pSprite_Background = TK2DFactory.Get.CreateSlicedSprite(null, m_pConfig.Background, m_pConfig.Background_Borders, (int)LocalSpriteDepth.Background, m_pGameObject_Parent.transform);
                (m_pSprite_Background as tk2dSlicedSprite).SetDimensions(m_pConfig.Size_Background.V2);
                (m_pSprite_Background as tk2dSlicedSprite).anchor = m_pConfig.Anchor_Background;
            }
            else
                m_pSprite_Background = TK2DFactory.Get.CreateSprite(null, m_pConfig.Background, (int)LocalSpriteDepth.Background, m_pGameObject_Parent.transform);
            // Tinting happens only when a colour key is set. ColorizeKey turns the key string into
            // a Color.
            if (!string.IsNullOrEmpty(m_pConfig.ColorKey_Background))
                m_pSprite_Background.SetColor(m_pConfig.ColorKey_Background.ColorizeKey());
            // The background sits at the container origin. The bars are then offset from it by
            // Offset_Bar.
            m_pSprite_Background.SetPositionXY(0f, 0f);

            // Create and setup the bar sprite.
            m_vBarSize = m_pConfig.Size_Bar.V2;
            // Creates the bar and, if configured, the lower bar.
            CreateBar();

            // Setup the progress to display progress map if one was provided.
            if (pConfig.GetFillProgressToDisplayProgress() != null)
                SetProgressToDisplayProgressMapping(new SortedDictionary<float, float>(pConfig.GetFillProgressToDisplayProgress()));
            // Sets the initial size, position and visibility from the constructor's progress value
            // and a lower progress of 0.
            PositionAndSizeBar();

            // Setup the highlight if configured.
            if (m_pConfig.HighlightConfig != null)
            {
                // GetNextHighlightAsset moves the index from -1 to 0 in the Start state and
                // returns the first start frame. If the start list is empty, it instead moves
                // straight to the Bar asset. The sprite stays hidden until SetProgress finds the
                // bar wide enough.
                m_pHighlightSprite = TK2DFactory.Get.CreateSprite(null, GetNextHighlightAsset(), (int)LocalSpriteDepth.Highlight, m_pGameObject_Parent.transform);
                m_pHighlightSprite.Hide();
            }
        }

        /// <summary>
        /// Passes each sprite and the container to MTLTK2D.SafeDestroy by reference. After this,
        /// SetProgress, SetPositionXY and the size getters, which dereference without null checks,
        /// are not meant to be called.
        /// </summary>
        public void Destroy()
        {
            MTLTK2D.SafeDestroy(ref m_pSprite_Bar);
            MTLTK2D.SafeDestroy(ref m_pSprite_LowerBar);
            MTLTK2D.SafeDestroy(ref m_pSprite_Background);
            MTLTK2D.SafeDestroy(ref m_pGameObject_Parent);
            MTLTK2D.SafeDestroy(ref m_pHighlightSprite);
        }

        #endregion

        #region Simple Interface

        public void Show()
        {
            m_pGameObject_Parent.Show();
        }

        public void Hide()
        {
            m_pGameObject_Parent.Hide();
        }

        /// <summary>
        /// Also drives the highlight animation from Time.deltaTime, so it is meant to be called
        /// once per frame while the bar is on screen.
        /// </summary>
        public void SetProgress(float f0to1_Progress)
        {
            f0to1_Progress = Mathf.Clamp01(f0to1_Progress);
            m_f0to1_Progress = f0to1_Progress;
            PositionAndSizeBar();

            // Update the highlight if there is one.
            if (m_pHighlightSprite != null)
            {
                // The highlight check always uses the bar's width (x), whatever the orientation.
                Vector2 vBarDimensions = m_pSprite_Bar.GetDimensions();
                // The highlight shows only while the filled width exceeds the right offset. For
                // example, with an offset of 20, a fill of 15 hides it and a fill of 25 shows it.
                if (vBarDimensions.x > m_pConfig.HighlightConfig.HighlightXRightOffset.V2.x)
                {
                    m_pHighlightSprite.Show();
                    // In the Bar state the tracker is a position rather than a countdown, so it is
                    // not decremented here.
                    if (m_eLoadingHighlightState != HighlightState.Bar)
                    {
                        m_fHighlightTracker -= Time.deltaTime;
                        if (m_fHighlightTracker < 0)
                            m_pHighlightSprite.SetSprite(GetNextHighlightAsset());
                    }
                    UpdateHighlightForState();
                }
                else
                {
                    // Resets to the state before the first frame. On the next visible call the
                    // tracker is -1 - deltaTime, which is below 0, so the first start frame is
                    // fetched again.
                    m_pHighlightSprite.Hide();
                    m_fHighlightTracker = -1f;
                    m_eLoadingHighlightState = HighlightState.Start;
                    m_iHighlightAssetIndex = -1;
                }
            }
        }

        /// <summary>
        /// Places the highlight along x for the current state. Start pins it at 0. Bar slides it by
        /// HighlightBarPixelsPerSecond.x per second until it reaches the fill width minus
        /// HighlightXRightOffset.x, and then switches to the Finish frames pinned at that point.
        /// For example, with a width of 200, an offset of 20 and a speed of 100, it reaches 180
        /// after 1.8 seconds.
        /// </summary>
        void UpdateHighlightForState()
        {
            ConfigData.HighlightAnimationConfig pConfig = m_pConfig.HighlightConfig;
            switch (m_eLoadingHighlightState)
            {
                case HighlightState.Start:
                    {
                        m_pHighlightSprite.SetPositionX(0);
                        break;
                    }
                case HighlightState.Bar:
                    {
                        float fFillDistance = m_pSprite_Bar.GetDimensions().x;
                        float fDistance_HighlightFinish = fFillDistance - pConfig.HighlightXRightOffset.V2.x;

                        // Only the x component of the configured speed is used.
                        m_fHighlightTracker += pConfig.HighlightBarPixelsPerSecond.V2.x * Time.deltaTime;
                        if (m_fHighlightTracker < fDistance_HighlightFinish)
                        {
                            m_pHighlightSprite.SetPositionX(m_fHighlightTracker);
                        }
                        else
                        {
                            // Advancing from Bar enters Finish and turns the tracker back into a
                            // countdown. The position is clamped to the end point so it does not
                            // overshoot.
                            m_pHighlightSprite.SetSprite(GetNextHighlightAsset());
                            m_pHighlightSprite.SetPositionX(fDistance_HighlightFinish);
                        }
                        break;
                    }
                case HighlightState.Finish:
                    {
                        float fFillDistance = m_pSprite_Bar.GetDimensions().x;
                        float fDistance_HighlightFinish = fFillDistance - pConfig.HighlightXRightOffset.V2.x;
                        // Recomputed every call, so the Finish frames follow the fill end if
                        // progress changes meanwhile.
                        m_pHighlightSprite.SetPositionX(fDistance_HighlightFinish);
                        break;
                    }
            }
        }

        /// <summary>
        /// Updates only the lower bar's fill. The highlight is not touched.
        /// </summary>
        public void SetProgressLower(float f0to1_Progress)
        {
            f0to1_Progress = Mathf.Clamp01(f0to1_Progress);
            m_f0to1_Progress_Lower = f0to1_Progress;
            PositionAndSizeBar();
        }

        /// <summary>
        /// Returns the container's local position, or zero when there is no container.
        /// </summary>
        public Vector2 GetPositionXY()
        {
            if (m_pGameObject_Parent != null)
                return m_pGameObject_Parent.transform.GetLocalPositionXY();
            return new Vector2(0f, 0f);
        }

        /// <summary>
        /// Returns zero when the bar sprite is absent.
        /// </summary>
        public Vector2 GetBarPositionXY()
        {
            if (m_pSprite_Bar != null)
                return m_pSprite_Bar.GetPositionXY();
            return Vector2.zero;
        }

        public Vector2 GetBackgroundPositionXY()
        {
            if (m_pSprite_Background != null)
                return m_pSprite_Background.GetPositionXY();
            return Vector2.zero;
        }

        public void SetPositionXY(Vector2 vPosition)
        {
            m_pGameObject_Parent.transform.SetPositionXY(vPosition);
        }

        /// <summary>
        /// Returns the bar's current, progress-scaled size, whereas GetMaxBarSize returns the
        /// full-fill size.
        /// </summary>
        public Vector2 GetCurrentBarSize()
        {
            return m_pSprite_Bar.GetSize();
        }

        public Vector2 GetMaxBarSize()
        {
            return m_vBarSize;
        }

        public Vector2 GetBackgroundSize()
        {
            // The constructor creates the background as either a plain sprite or a sliced sprite,
            // so the two types are checked in turn.
            if (m_pSprite_Background is tk2dSprite)
                return (m_pSprite_Background as tk2dSprite).GetSize();
            else
                return (m_pSprite_Background as tk2dSlicedSprite).GetSize();
        }

        /// <summary>
        /// Distort the shape of the progress bar by changing its world dimensions.
        /// </summary>
        public void SetBackgroundAndBarSize(Vector2 vBackgroundSize, Vector2 vBarSize)
        {
            // A plain background is scaled to reach the size, while a sliced one is resized. The
            // bar dimensions set here are then overwritten along the fill axis by
            // PositionAndSizeBar, using the new m_vBarSize.
            if (m_pSprite_Background is tk2dSprite)
                (m_pSprite_Background as tk2dSprite).SetScaleForSize(vBackgroundSize);
            else
                (m_pSprite_Background as tk2dSlicedSprite).SetDimensions(vBackgroundSize);
            m_pSprite_Bar.SetDimensions(vBarSize);
            if (m_pSprite_LowerBar != null)
                m_pSprite_LowerBar.SetDimensions(vBarSize);
            m_vBarSize = vBarSize;
            PositionAndSizeBar();
        }

        /// <summary>
        /// Sets the map between the progress value to the displayed progress bar size.
        /// Presumably, to direct the loading status to an asset even when the progress is broken up somewhere between where the asset starts and ends.
        /// </summary>
        public void SetProgressToDisplayProgressMapping(SortedDictionary<float, float> sdct_fFillProgress_to_fDisplayProgress)
        {
            // The dictionary is stored by reference, and SetSmallestVisibleRatio later edits it in
            // place. Passing null turns mapping off. The change shows at the next
            // PositionAndSizeBar call, because nothing is redrawn here.
            m_sdct_fFillProgress_to_fDisplayProgress = sdct_fFillProgress_to_fDisplayProgress;
        }

        /// <summary>
        /// Dereferences the map, so a map must have been set. It acts only when the map holds an
        /// entry under the current key. For example, {-99: 0.05, 1: 1} with the argument 0.01
        /// becomes {0.01: 0.05, 1: 1}, and 0.01 becomes the key for later calls. The bar is not
        /// redrawn.
        /// </summary>
        public void SetSmallestVisibleRatio(float fSmallestVisibleProgressRatio)
        {
            if (m_sdct_fFillProgress_to_fDisplayProgress.ContainsKey(m_fSmallestVisibleProgressRatioKey))
            {
                float fDictionary_fSmallestVisibleDisplayProgressRatio = m_sdct_fFillProgress_to_fDisplayProgress[m_fSmallestVisibleProgressRatioKey];
                m_sdct_fFillProgress_to_fDisplayProgress.Remove(m_fSmallestVisibleProgressRatioKey);
                m_fSmallestVisibleProgressRatioKey = fSmallestVisibleProgressRatio;
                m_sdct_fFillProgress_to_fDisplayProgress[m_fSmallestVisibleProgressRatioKey] = fDictionary_fSmallestVisibleDisplayProgressRatio;
            }
        }

        public void SetBarColor(Color pColor)
        {
            if (m_pSprite_Bar != null)
                m_pSprite_Bar.SetColor(pColor);
        }

        public void SetLowerBarColor(Color pColor)
        {
            if (m_pSprite_LowerBar != null)
                m_pSprite_LowerBar.SetColor(pColor);
        }

        public void SetAlpha_Background(float fAlpha)
        {
            if (m_pSprite_Background != null)
                m_pSprite_Background.SetAlpha(fAlpha);
        }

        /// <summary>
        /// The highlight gets the same alpha, so it fades together with the bar.
        /// </summary>
        public void SetAlpha_Bar(float fAlpha)
        {
            if (m_pSprite_Bar != null)
                m_pSprite_Bar.SetAlpha(fAlpha);
            if (m_pHighlightSprite != null)
                m_pHighlightSprite.SetAlpha(fAlpha);
        }

        public void SetAlpha_LowerBar(float fAlpha)
        {
            if (m_pSprite_LowerBar != null)
                m_pSprite_LowerBar.SetAlpha(fAlpha);
        }

        /// <summary>
        /// Applies one alpha to the background, the bar and the highlight, and the lower bar.
        /// </summary>
        public void SetAlpha(float fAlpha)
        {
            SetAlpha_Background(fAlpha);
            SetAlpha_Bar(fAlpha);
            SetAlpha_LowerBar(fAlpha);
        }

        /// <summary>
        /// Applies the layer to the background and both bars. NameToLayer returns -1 for an unknown
        /// name, and that value is passed on as is.
        /// </summary>
        public void SetRenderLayer(string strRenderLayer)
        {
            int iLayer = LayerMask.NameToLayer(strRenderLayer);
            if (m_pSprite_Background != null)
                m_pSprite_Background.SetLayer(iLayer);
            if (m_pSprite_Bar != null)
                m_pSprite_Bar.SetLayer(iLayer);
            if (m_pSprite_LowerBar != null)
                m_pSprite_LowerBar.SetLayer(iLayer);
        }

        #endregion

        #region Internal Logic

        //------------------------------------------------------------------------------------

        /// <summary>
        /// Create the progress bar sprites.
        /// </summary>
        void CreateBar()
        {
            // PlaceBarBehindBackground picks depth Bar_Behind (4) instead of Bar (1). The lower
            // bar likewise picks 5 instead of 2. Both bars share Bar_Borders and Anchor_Bar.
            m_pSprite_Bar = TK2DFactory.Get.CreateSlicedSprite(null, m_pConfig.Bar, m_pConfig.Bar_Borders, m_pConfig.PlaceBarBehindBackground ? (int)LocalSpriteDepth.Bar_Behind : (int)LocalSpriteDepth.Bar, m_pGameObject_Parent.transform);
            m_pSprite_Bar.anchor = m_pConfig.Anchor_Bar;
            // There is no lower bar when Bar_Lower is null or empty. Every later use checks
            // m_pSprite_LowerBar for null.
            if (!string.IsNullOrEmpty(m_pConfig.Bar_Lower))
            {
                m_pSprite_LowerBar = TK2DFactory.Get.CreateSlicedSprite(null, m_pConfig.Bar_Lower, m_pConfig.Bar_Borders, m_pConfig.PlaceBarBehindBackground ? (int)LocalSpriteDepth.Bar_Lower_Behind : (int)LocalSpriteDepth.Bar_Lower, m_pGameObject_Parent.transform);
                m_pSprite_LowerBar.anchor = m_pConfig.Anchor_Bar;
            }
        }

        /// <summary>
        /// Sizes and positions both bars from the stored progress values. Fills above 0.5 round
        /// down and fills at or below 0.5 round up, so a tiny non-zero value shows at least one
        /// unit and a near-full value stays short of full. With a width of 200, a display value of
        /// 0.001 gives ceil(0.2) = 1, 0.999 gives floor(199.8) = 199, and 1 gives 200. With Left
        /// and a fill of 150, the bar sits at Offset_Bar + (50, 0).
        /// </summary>
        void PositionAndSizeBar()
        {
            bool bFillFlipCondition_Horizontal = false;
            bool bFillFlipCondition_Vertical = false;

            bool bVisible_Horizontal = false;
            bool bVisible_Vertical = false;
            switch (m_eOrientation)
            {
                case Orientation.Right:
                    {
                        bVisible_Horizontal = true;
                        break;
                    }
                case Orientation.Left:
                    {
                        bVisible_Horizontal = true;
                        bFillFlipCondition_Horizontal = true;
                        break;
                    }
                case Orientation.Down:
                    {
                        bVisible_Vertical = true;
                        break;
                    }
                case Orientation.Up:
                    {
                        bVisible_Vertical = true;
                        bFillFlipCondition_Vertical = true;
                        break;
                    }
            }

            // With a map in place, these display values can differ from the raw progress.
            float f0to1_DisplayProgress = GetDisplayProgressFromProgress(m_f0to1_Progress);
            float f0to1_DisplayProgress_Lower = GetDisplayProgressFromProgress(m_f0to1_Progress_Lower);

            // Hide the bar when the display progress is 0.
            m_pSprite_Bar.SetShow(f0to1_DisplayProgress != 0f);
            if (m_pSprite_LowerBar != null)
                m_pSprite_LowerBar.SetShow(f0to1_DisplayProgress_Lower != 0f);

            // Set the size of the bars while maintaining positional cohesion.
            if (bVisible_Horizontal)
            {
                // This is the horizontal axis. The bar's height stays at the full m_vBarSize.y.
                float f_Size_Fill = f0to1_DisplayProgress > 0.5f ? Mathf.Floor(m_vBarSize.x * f0to1_DisplayProgress) : Mathf.Ceil(m_vBarSize.x * f0to1_DisplayProgress);
                m_pSprite_Bar.SetDimensions(new Vector2(f_Size_Fill, m_vBarSize.y));
                if (bFillFlipCondition_Horizontal)
                    m_pSprite_Bar.SetPositionXY(m_pConfig.Offset_Bar.V2 + new Vector2(m_vBarSize.x - f_Size_Fill, 0));
                else
                    m_pSprite_Bar.SetPositionXY(m_pConfig.Offset_Bar.V2);

                if (m_pSprite_LowerBar != null)
                {
                    f_Size_Fill = f0to1_DisplayProgress_Lower > 0.5f ? Mathf.Floor(m_vBarSize.x * f0to1_DisplayProgress_Lower) : Mathf.Ceil(m_vBarSize.x * f0to1_DisplayProgress_Lower);
                    m_pSprite_LowerBar.SetDimensions(new Vector2(f_Size_Fill, m_vBarSize.y));
                    if (bFillFlipCondition_Horizontal)
                        m_pSprite_LowerBar.SetPositionXY(m_pConfig.Offset_Bar.V2 + new Vector2(m_vBarSize.x - f_Size_Fill, 0));
                    else
                        m_pSprite_LowerBar.SetPositionXY(m_pConfig.Offset_Bar.V2);
                }
            }
            else if (bVisible_Vertical)
            {
                // This is the vertical axis, using the same rounding. The width stays at the full
                // m_vBarSize.x.
                float f_Size_Fill = f0to1_DisplayProgress > 0.5f ? Mathf.Floor(m_vBarSize.y * f0to1_DisplayProgress) : Mathf.Ceil(m_vBarSize.y * f0to1_DisplayProgress);
                m_pSprite_Bar.SetDimensions(new Vector2(m_vBarSize.x, f_Size_Fill));
                if (bFillFlipCondition_Vertical)
                    m_pSprite_Bar.SetPositionXY(m_pConfig.Offset_Bar.V2 + new Vector2(0, m_vBarSize.y - f_Size_Fill));
                else
                    m_pSprite_Bar.SetPositionXY(m_pConfig.Offset_Bar.V2);

                if (m_pSprite_LowerBar != null)
                {
                    f_Size_Fill = f0to1_DisplayProgress_Lower > 0.5f ? Mathf.Floor(m_vBarSize.y * f0to1_DisplayProgress_Lower) : Mathf.Ceil(m_vBarSize.y * f0to1_DisplayProgress_Lower);
                    m_pSprite_LowerBar.SetDimensions(new Vector2(m_vBarSize.x, f_Size_Fill));
                    if (bFillFlipCondition_Vertical)
                        m_pSprite_LowerBar.SetPositionXY(m_pConfig.Offset_Bar.V2 + new Vector2(0, m_vBarSize.y - f_Size_Fill));
                    else
                        m_pSprite_LowerBar.SetPositionXY(m_pConfig.Offset_Bar.V2);
                }
            }
        }

        /// <summary>
        /// Translates progress values to the increments of the loading bar if a progress to display progress mapping is in place.
        /// If no mapping is present, then directly return the progress value.
        /// </summary>
        float GetDisplayProgressFromProgress(float f0to1)
        {
            // With no map, the progress passes through unchanged. With a map, GetInterpInfo
            // supplies two values and an interpolant for f0to1, and Math.GetInterpolatedValue
            // combines them. The too-low and too-high flags are not consulted here.
            if (m_sdct_fFillProgress_to_fDisplayProgress == null)
                return f0to1;

            float fLower, fUpper, fInterpolant;
            bool bError_TooLow;
            bool bError_TooHigh;
            m_sdct_fFillProgress_to_fDisplayProgress.GetInterpInfo(f0to1, 
                out fLower, out fUpper, out fInterpolant, out bError_TooLow, out bError_TooHigh);
            return RALREVAN.Util.Math.GetInterpolatedValue(fLower, fUpper, fInterpolant, false);
        }

        #endregion

        #region ProgressBar Config

        //------------------------------------------------------------------------------------

        public class ConfigData :
            JSON_BaseSimple
        {
            #region Constants

            /// <summary>
            /// The default dictionary key to use as the smallest portion of the bar to show.
            /// This provides a way to not have to hardcode this into the data being read in as it is hacked into the code here for now.
            /// </summary>
            public const float sc_fSmallestVisibleProgressRatioKey = -99f;

            #endregion

            #region Read Data

            // This set of variables is stored instead of InfoTK2D instances for the assets to make it more convenient to create multiple pro bars with similar configurations but different assets for portraits showing stats/health/etc.
            public ScreenVector2 Pos_Background;
            /// <summary>
            /// Read only when SlicedBackground is true, where it sets the sliced background's
            /// dimensions.
            /// </summary>
            public ScreenVector2 Size_Background;
            /// <summary>
            /// When null or empty, the background keeps its default colour.
            /// </summary>
            public string ColorKey_Background;

            /// <summary>
            /// Position of the bar relative to the container. Left and Up orientations add the
            /// unfilled remainder to it.
            /// </summary>
            public ScreenVector2 Offset_Bar;
            /// <summary>
            /// Full-fill bar size. It is copied into m_vBarSize when the bar is built.
            /// </summary>
            public ScreenVector2 Size_Bar;
            public tk2dBaseSprite.Anchor Anchor_Background = tk2dBaseSprite.Anchor.UpperLeft;
            public tk2dBaseSprite.Anchor Anchor_Bar = tk2dBaseSprite.Anchor.UpperLeft;

            public string Background;
            public ScreenNineGridBorders Background_Borders;
            public string Bar;
            public ScreenNineGridBorders Bar_Borders;
            /// <summary>
            /// True gives a sliced background built with Background_Borders. False gives a plain
            /// sprite.
            /// </summary>
            public bool SlicedBackground;

            /// <summary>
            /// Optional. It controls whether a lower bar exists.
            /// </summary>
            public string Bar_Lower;
            public bool PlaceBarBehindBackground;

            /// <summary>
            /// When null, no highlight sprite is created.
            /// </summary>
            public HighlightAnimationConfig HighlightConfig;

            /// <summary>
            /// String-keyed form of the map. PostReadOrganize parses its keys into the float map.
            /// </summary>
            public SortedDictionary<string, float> FillProgressToDisplayProgress;

            #endregion

            #region Public Interface & Private Processing

            public ConfigData() { }
            public ConfigData(bool callBasePost) :
                base(callBasePost)
            { }

            /// <summary>
            /// The progress to display progress mapping with the key stored as the parsed float.
            /// </summary>
            SortedDictionary<float, float> m_sdct_fFillProgress_to_fDisplayProgress;
            /// <summary>
            /// Returns the internal map itself. ProgressBar's constructor copies it before use.
            /// </summary>
            public SortedDictionary<float, float> GetFillProgressToDisplayProgress()
            {
                return m_sdct_fFillProgress_to_fDisplayProgress;
            }

            /// <summary>
            /// Pos_Background, Offset_Bar, Size_Bar, Background, Bar and SlicedBackground are
            /// required. The other fields fall back to null, false or UpperLeft.
            /// </summary>
            public override void Deserialize(JSONNode pNode)
            {
                Pos_Background = pNode.GetObject<ScreenVector2>("Pos_Background");
                Size_Background = pNode.GetObject_Optional<ScreenVector2>("Size_Background", null);
                Anchor_Background = pNode.GetEnum_Optional<tk2dBaseSprite.Anchor>("Anchor_Background", tk2dBaseSprite.Anchor.UpperLeft);

                Offset_Bar = pNode.GetObject<ScreenVector2>("Offset_Bar");
                Size_Bar = pNode.GetObject<ScreenVector2>("Size_Bar");
                Anchor_Bar = pNode.GetEnum_Optional<tk2dBaseSprite.Anchor>("Anchor_Bar", tk2dBaseSprite.Anchor.UpperLeft);

                Background = pNode.GetString("Background");
                Bar = pNode.GetString("Bar");
                SlicedBackground = pNode.GetBool("SlicedBackground");
                Background_Borders = pNode.GetObject_Optional<ScreenNineGridBorders>("Background_Borders", null);
                Bar_Borders = pNode.GetObject_Optional<ScreenNineGridBorders>("Bar_Borders", null);

                Bar_Lower = pNode.GetString_Optional("Bar_Lower", null);
                PlaceBarBehindBackground = pNode.GetBool_Optional("PlaceBarBehindBackground");

                HighlightConfig = pNode.GetObject_Optional<HighlightAnimationConfig>("HighlightConfig", null);

                // The float-keyed map is read straight from the node and is null when the key is
                // absent.
                m_sdct_fFillProgress_to_fDisplayProgress = pNode.GetSortedFloatToFloatDictionary_Optional("FillProgressToDisplayProgress");
            }

            /// <summary>
            /// When the string-keyed field is set, the float map is rebuilt from it and replaces
            /// the one read in Deserialize. Keys are parsed with the invariant culture, so "0.5"
            /// becomes 0.5 in any locale. Two keys that parse to the same float make Add throw.
            /// </summary>
            public override void PostReadOrganize()
            {
                base.PostReadOrganize();
                if (FillProgressToDisplayProgress != null)
                {
                    m_sdct_fFillProgress_to_fDisplayProgress = new SortedDictionary<float, float>();
                    foreach (var pPair in FillProgressToDisplayProgress)
                        m_sdct_fFillProgress_to_fDisplayProgress.Add(float.Parse(pPair.Key, System.Globalization.CultureInfo.InvariantCulture), pPair.Value);
                }
            }

            #endregion

            #region Highlight Config

            //------------------------------------------------------------------------------------

            public class HighlightAnimationConfig :
                JSON_BaseSimple
            {
                #region Read from Config

                /// <summary>
                /// Added to the countdown that SetProgress lowers by Time.deltaTime, so it works as
                /// seconds per frame.
                /// </summary>
                public float HighlightFPS;
                public ScreenVector2 HighlightBarPixelsPerSecond;
                /// <summary>
                /// Its x component is both the minimum bar width for showing the highlight and the
                /// distance the slide stops short of the fill end.
                /// </summary>
                public ScreenVector2 HighlightXRightOffset;

                public string[] HighlightStartAssets;
                public string HighlightBarAsset;
                public string[] HighlightFinishAssets;

                #endregion

                #region Public Interface & Private Processing

                public HighlightAnimationConfig() { }
                public HighlightAnimationConfig(bool callBasePost) :
                    base(callBasePost)
                { }

                /// <summary>
                /// Every field is required. Each JSON array element is converted to a string and
                /// copied into a fresh array, so either list may be empty.
                /// </summary>
                public override void Deserialize(JSONNode pNode)
                {
                    HighlightFPS = pNode.GetFloat("HighlightFPS");
                    HighlightBarPixelsPerSecond = pNode.GetObject<ScreenVector2>("HighlightBarPixelsPerSecond");
                    HighlightXRightOffset = pNode.GetObject<ScreenVector2>("HighlightXRightOffset");

                    var pArray = pNode.GetArray("HighlightStartAssets");
                    int iLen = pArray.Count;
                    HighlightStartAssets = new string[iLen];
                    for (int i = 0; i < iLen; ++i)
                        HighlightStartAssets[i] = pArray[i];

                    HighlightBarAsset = pNode.GetString("HighlightBarAsset");

                    pArray = pNode.GetArray("HighlightFinishAssets");
                    iLen = pArray.Count;
                    HighlightFinishAssets = new string[iLen];
                    for (int i = 0; i < iLen; ++i)
                        HighlightFinishAssets[i] = pArray[i];
                }

                #endregion
            }

            #endregion
        }

        #endregion
    }
}
