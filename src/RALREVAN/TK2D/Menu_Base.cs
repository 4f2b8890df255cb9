/*
 * Builds and runs a menu out of 2D Toolkit sprites. Menu_Base creates a root object with nested
 * scale, offset and position parents. It then adds a touch interceptor, an optional background,
 * and whatever texts, sprites, buttons, rectangles and scrollable menus a derived class asks for,
 * keeping each in a dictionary keyed by name, ID or config. Later passes work through those
 * dictionaries: RefreshAlpha and SetRenderLayer push alpha and layer to the tracked items, Update
 * advances scrollable menus and the sine-based bounce and pulse animations, and Destroy tears
 * everything down. Opening and closing can run as coroutines that interpolate fade, scale and
 * interceptor alpha while pushing and popping a blur.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN.Util;
using Math = RALREVAN.Util.Math;

namespace RALREVAN.TK2D
{
    /// <summary>
    /// Base for menus. A derived class calls one of the protected Create overloads first, because
    /// nearly every other member reads the parent objects or the menu config those overloads set
    /// up. It then adds content through the Create helpers. Update must be called every frame for
    /// scrollable menus and view animations to advance. Showing is true from Create until Destroy,
    /// and a static count of showing menus goes up and down with it.
    /// </summary>
    public class Menu_Base : View
    {
        // Local sprite/text depth
        //
        // Each sprite/text we create at a particular depth will be offset from the 
        // root object by the amount specified by these values. Menu items can easily
        // call the following for easy specification of depth:
        //
        //    public override int ResolveLocalSpriteDepth(LocalSpriteDepth eLocalSpriteDepth)
        //        {
        //        return (int)eLocalSpriteDepth;
        //        }
        //
        // Each of these values are relative to the root of the menu. So:
        //  Rectangle_Back will be at z = 19,
        //  Rectangle_Mid will be at z = 18,
        //  Rectangle_Front will be at z = 17,
        //  etc..
        public enum LocalSpriteDepth
            {
            /// <summary>
            /// Sentinel for "no depth chosen". It is never a real offset, so never pass it through
            /// ResolveLocalSpriteDepth into a sprite.
            /// </summary>
            UNSPECIFIED = -1,

            /// <summary>
            /// Scrollable menus get the range from Scroller_Min to Scroller_Max, the nearest band.
            /// CreateScrollableMenu uses Scroller_Min when no depth is given.
            /// </summary>
            Scroller_Min       = 0,
            Scroller_Max       =12,

            Text               =13, // slightly in front of all our background items (border include)
            Text_Outline       =14, // behind text
            ButtonDecal        =15, // slightly in front of button background
            Button             =16,

            Rectangle_Front    =17, // these are convenience names for "one in front of another"
            Rectangle_Mid      =18,
            Rectangle_Back     =19,

            /// <summary>
            /// The largest offset, so the menu background sits behind every other built-in layer.
            /// CreateBackground uses this value.
            /// </summary>
            Background         =20,

            /// <summary>
            /// One past the last real value, usable as a count of depth slots from 0 to 20.
            /// </summary>
            COUNT              =21,

            // Client-sent interface things:
            LAST               =20,
            }

        /// <summary>
        /// Metadata attached to each button created through the string-based CreateButton overloads
        /// and the Close and Back buttons. If the caller gives none, the name passed to
        /// CreateButton is stored here.
        /// </summary>
        protected class ButtonInfo
            {
            public string ButtonName;

            public ButtonInfo(string strButtonName)
                {
                ButtonName = strButtonName;
                }
            }

        /// <summary>
        /// Per-view state for the bounce and pulse animations that UpdateAnimatedViews advances
        /// each frame. It is keyed by the view's Transform in
        /// m_dct_pViewTransform_to_pAnimationData.
        /// </summary>
        protected class ViewAnimationData
            {
            /// <summary>
            /// Phase in radians fed to Mathf.Sin for the bounce offset. It grows by pi divided by
            /// Time_Bounce each second.
            /// </summary>
            public float SinInputForBounce;
            /// <summary>
            /// Local position the bounce offset is added to, and the position StopAnimateView
            /// restores.
            /// </summary>
            public Vector2 StartPosition;
            /// <summary>
            /// Phase in radians for the pulse scale. It starts at 0, so the pulse begins halfway
            /// between scale 1 and Scale_Pulse.
            /// </summary>
            public float SinInputForPulse;
            public JSON_AssetMap_TK2D.JSON_ViewAnimationConfig Config;

            public ViewAnimationData(JSON_AssetMap_TK2D.JSON_ViewAnimationConfig pConfig, Vector2 vStartPosition)
                {
                Config = pConfig;
                StartPosition = vStartPosition;

                // The bounce gets a random starting phase between 0 and 2 pi. Several views built
                // on the same frame therefore start at different heights instead of moving
                // together. The guard matches the one in UpdateAnimatedViews, so a view that never
                // bounces keeps phase 0.
                if (Config.Time_Bounce > 0.0f && Config.Offset_Bounce != null)
                    {
                    SinInputForBounce = Math.GetRandomValueInRange(0.0f, 2.0f * Mathf.PI);
                    }

                if (Config.Time_Pulse > 0.0f)
                    {
                    SinInputForPulse = 0.0f;
                    }
                }
            }

        /// <summary>
        /// Maps a depth slot to the local z offset used for created sprites, texts and buttons. A
        /// derived menu can override this to shift or reorder its layers. All the default depths in
        /// this class pass through here.
        /// </summary>
        public virtual int ResolveLocalSpriteDepth(LocalSpriteDepth eLocalSpriteDepth)
            {
            return (int)eLocalSpriteDepth;
            }

        /// <summary>
        /// Innermost parent. All content created by this class, except the touch interceptor, is
        /// parented here, so moving it moves the whole menu body.
        /// </summary>
        protected GameObject PositionParent
            {
            get { return m_pPositionParent; }
            }

        /// <summary>
        /// Parent whose scale drives the open and close zoom. Its position is the pivot set by
        /// SetScaleOrigin.
        /// </summary>
        protected GameObject ScaleParent
            {
            get { return m_pScaleParent; }
            }

        protected Button Background
            {
            get { return m_pButton_Background; }
            }

        protected Button TouchInterceptor
            {
            get { return m_pButton_TouchInterceptor; }
            }

        /// <summary>
        /// Gates RefreshAlpha. While false, alpha changes made through Alpha are stored but not
        /// pushed to any view. OpenPresentation and ClosePresentation set it to true when they
        /// start an animation.
        /// </summary>
        protected bool TranslucencyEnabled { get; set; }

        /// <summary>
        /// Static, so one flag is shared by every menu instance. This class only stores it; it
        /// never reads it.
        /// </summary>
        protected static bool Translucent
            {
            get { return s_bTranslucent; }
            set { s_bTranslucent = value; }
            }

        /// <summary>
        /// Menu-wide fade factor from 0 to 1. RefreshAlpha multiplies or applies it to the tracked
        /// views, and UpdatePresentation writes it each animation frame.
        /// </summary>
        protected float Alpha
            {
            get { return m_fAlpha; }
            set { m_fAlpha = value; }
            }

        /// <summary>
        /// True from the moment a timed close starts until Destroy. OnClick_Close and
        /// OnClick_TouchInterceptor check it so that a second tap does not restart the close.
        /// </summary>
        public bool IsClosing
            {
            get { return m_bClosing; }
            }

        /// <summary>
        /// A menu counts as showing exactly while its root object exists. Create sets the root and
        /// Destroy clears it.
        /// </summary>
        public bool Showing
            {
            get { return m_pTK2DRoot != null; }
            }

        /// <summary>
        /// Reads the static count, which goes up in Create and down in Destroy once per root. It
        /// stays correct only if every created menu is eventually destroyed.
        /// </summary>
        public static bool IsAnyMenuShowing
            {
            get { return s_iNumMenusShowing > 0; }
            }

        public JSON_AssetMap_TK2D.JSON_MenuConfig MenuConfig
            {
            get { return m_pMenuConfig; }
            }

        /// <summary>
        /// A menu that is showing and whose presentation config asks for AutoClose animates out,
        /// and ClosePresentation destroys it at the end. Every other case destroys it at once.
        /// ClosePresentation can still call Destroy directly when the close time is zero.
        /// </summary>
        public virtual void Close()
            {
            if (Showing && 
                m_pMenuConfig != null && 
                    m_pMenuConfig.PresentationConfig != null &&
                        m_pMenuConfig.PresentationConfig.AutoClose)
                ClosePresentation();
            else
                Destroy();
            }

        /// <summary>
        /// Teardown. Any object may be destroyed only once, so everything runs under the root
        /// check, and the showing count is decremented only when a root actually existed. Calling
        /// Destroy twice therefore does not count the menu twice.
        /// </summary>
        public override void Destroy()
            {
            if (m_pTK2DRoot != null)
                {
                // Animation entries are dropped before the views are destroyed, so
                // UpdateAnimatedViews never reaches a transform that has already gone.
                m_dct_pViewTransform_to_pAnimationData.Clear();

                MTLTK2D.SafeDestroyAndClear(m_dct_pConfig_to_pSprite);
                MTLTK2D.SafeDestroyAndClear(m_dct_strName_to_ButtonDecal);
                MTLTK2D.SafeDestroyAndClear(m_dct_strName_to_pButton);

                MTLTK2D.SafeDestroy(ref m_pButton_Close);
                MTLTK2D.SafeDestroy(ref m_pButton_Background);
                MTLTK2D.SafeDestroy(ref m_pButton_TouchInterceptor);

                RALREVANEngine.SafeDestroyAndClear(m_dct_strID_to_pText);
                RALREVANEngine.SafeDestroyAndClear(m_dct_strID_to_pScrollableMenu);
                RALREVANEngine.SafeDestroyAndClear(m_dct_strHandleID_to_pRectangle);

                MTLTK2D.SafeDestroy(ref m_pPositionParent);
                MTLTK2D.SafeDestroy(ref m_pTK2DRoot);

                s_iNumMenusShowing--;
                }

            // Stop any running open or close coroutine; otherwise it would keep touching objects
            // destroyed above.
            RALREVANEngine.Get.SafeStopCoroutine(ref m_pPresentationCoroutine);

            // Each blur push made by OpenPresentation that ClosePresentation has not popped is
            // popped here with zero fade time. This keeps the blur manager's stack balanced even
            // if the menu is destroyed mid-animation.
            for (int i = 0; i < m_iBlurPushCounter; i++)
                BlurManager.Get.PopEnableBlur(0.0f);
            m_iBlurPushCounter = 0;

            m_pMenuConfig = null;

            m_bClosing = false;

            // Unregistering runs for every call, even when the root was already null.
            MenuManager.Get.RemoveMenu(this);

            base.Destroy();
            }

        /// <summary>
        /// Call this once per frame. Scrollable menus and view animations only advance here, and
        /// only while the menu is showing.
        /// </summary>
        public virtual void Update(float fDeltaTime)
            {
            // A menu that opts in ignores the caller's delta and uses Time.unscaledDeltaTime. That
            // value is unaffected by Time.timeScale, so animations keep running while the game is
            // paused with a time scale of 0.
            if (UseUnscaledDeltaTime())
                fDeltaTime = Time.unscaledDeltaTime;

            // Update our scrollable menus
            //
            if (Showing)
                {
                foreach (ScrollableMenu pScrollableMenu in m_dct_strID_to_pScrollableMenu.Values)
                    {
                    pScrollableMenu.Update(fDeltaTime);
                    }

                UpdateAnimatedViews(fDeltaTime);
                }
            }

        /// <summary>
        /// Default says no. A derived menu returns true to be closed on clicks outside it; whatever
        /// reads this is outside this class.
        /// </summary>
        public virtual bool ShouldCloseWhenWorldClicked()
            {
            return false;
            }

        public virtual bool UseUnscaledDeltaTime()
            {
            return false;
            }

        /// <summary>
        /// Creates or updates the text stored under strID and returns it. A null config, or no text
        /// and no TextKey, removes any existing text under that ID and returns null, so passing
        /// null is how a caller hides a text.
        /// </summary>
        public RALREVANText SetText(string strID,
                               RALREVANText.JSON_TextConfig jTextConfig,
                               string strText              = null,
                               int? iDepth_Text            = null)
            {
            if (jTextConfig == null)
                {
                ClearText(strID);
                return null;
                }

            if (strText == null && jTextConfig.TextKey == null)
                {
                ClearText(strID);
                return null;
                }

            RALREVANText pText = m_dct_strID_to_pText.TryGetValueOrReturnDefault(strID);
            if (pText == null)
                {
                // Create
                int iDepth = (iDepth_Text == null) ? ResolveLocalSpriteDepth(LocalSpriteDepth.Text) : iDepth_Text.Value;
                pText = new RALREVANText(jTextConfig,
                                    iDepth,
                                    m_pPositionParent.transform,
                                    MTLTK2D.Get.CurrentRenderLayer,
                                    strText);
                m_dct_strID_to_pText.Add(strID, pText);
                }
            else
                {
                // Modify
                pText.SetText(strText ?? jTextConfig.TextKey.LocalizeKey());
                }

            // A newly created text starts at full alpha, so it is refreshed to match the menu's
            // current fade.
            RefreshAlpha();

            return pText;
            }

        /// <summary>
        /// Stops any animation on the text, restoring its start position and scale, destroys it,
        /// and forgets the ID. An unknown ID does nothing.
        /// </summary>
        public void ClearText(string strID)
            {
            RALREVANText pText = m_dct_strID_to_pText.TryGetValueOrReturnDefault(strID);
            if (pText != null)
                {
                StopAnimateView(pText.transform);

                RALREVANEngine.SafeDestroy(ref pText);
                m_dct_strID_to_pText.Remove(strID);
                }
            }

        public RALREVANText GetText(string strID)
            {
            return m_dct_strID_to_pText.TryGetValueOrReturnDefault(strID);
            }

        /// <summary>
        /// Re-lays out the parents, background and touch interceptor from the menu config.
        /// Individual buttons, texts and sprites stay where they are, so a derived menu that
        /// depends on orientation must reposition them itself.
        /// </summary>
        public virtual void Notify_DeviceOrientationChanged()
            {
            if (Showing)
                {
                PositionParentObjects();
                PositionBackground();
                PositionTouchInterceptor();
                }
            }

        /// <summary>
        /// Uses the Rectangle_Front slot, 17, as the default depth.
        /// </summary>
        public tk2dSprite CreateSprite(JSON_AssetMap_TK2D.JSON_SpriteConfig pConfig)
            {
            return CreateSprite(pConfig, (float)ResolveLocalSpriteDepth(LocalSpriteDepth.Rectangle_Front));
            }

        /// <summary>
        /// The config object itself is the key, so calling this again with the same config replaces
        /// the earlier sprite instead of adding a second one. A null config returns null.
        /// </summary>
        public tk2dSprite CreateSprite(JSON_AssetMap_TK2D.JSON_SpriteConfig pConfig, float fDepth_Local)
            {
            if (pConfig == null)
                {
                DestroySprite(pConfig);
                return null;
                }

            tk2dSprite pSprite = m_dct_pConfig_to_pSprite.TryGetValueOrReturnDefault(pConfig);
            // Destroys any sprite already built from this config and stops its animation. Without
            // this, the Add below would throw on the duplicate key.
            DestroySprite(pConfig);

            // Create
            //
            pSprite = TK2DFactory.Get.CreateSprite(null, pConfig.Asset, fDepth_Local, PositionParent.transform);

            if (pConfig.Pos != null)
                pSprite.SetPositionXY(pConfig.Pos.V2);

            if (pConfig.Size != null)
                pSprite.SetScaleForSize(pConfig.Size.V2);

            // Color is applied first and ColorKey second, so a ColorKey wins when both are set.
            if (pConfig.Color != null)
                pSprite.SetColor(pConfig.Color.ToColor());

            if (!string.IsNullOrEmpty(pConfig.ColorKey))
                pSprite.SetColor(pConfig.ColorKey.ColorizeKey());

            // Cache
            //
            m_dct_pConfig_to_pSprite.Add(pConfig, pSprite);

            return pSprite;
            }

        public void DestroySprite(JSON_AssetMap_TK2D.JSON_SpriteConfig pConfig)
            {
            tk2dSprite pSprite = m_dct_pConfig_to_pSprite.TryGetValueOrReturnDefault(pConfig);
            if (pSprite != null)
                {
                StopAnimateView(pSprite.transform);

                MTLTK2D.SafeDestroy(ref pSprite);
                m_dct_pConfig_to_pSprite.Remove(pConfig);
                }
            }

        /// <summary>
        /// Builds the sprite as CreateSprite does, then registers it for bounce and pulse animation
        /// at Rectangle_Front depth.
        /// </summary>
        public tk2dSprite CreateAnimatedSprite(JSON_AssetMap_TK2D.JSON_SpriteConfig pSpriteConfig,
                                               JSON_AssetMap_TK2D.JSON_ViewAnimationConfig pAnimationConfig)
            {
            return CreateAnimatedSprite(pSpriteConfig,
                                        pAnimationConfig,
                                        (float)ResolveLocalSpriteDepth(LocalSpriteDepth.Rectangle_Front));
            }            

        public tk2dSprite CreateAnimatedSprite(JSON_AssetMap_TK2D.JSON_SpriteConfig pSpriteConfig,
                                               JSON_AssetMap_TK2D.JSON_ViewAnimationConfig pAnimationConfig,
                                               float fDepth_Local)
            {
            // The animation's rest position is the config's Pos when one is given. Otherwise it is
            // wherever the new sprite sits locally. Both the bounce offset and StopAnimateView use
            // that position.
            tk2dSprite pSprite = CreateSprite(pSpriteConfig, fDepth_Local);
            if (pSprite != null)
                StartAnimateView(pSprite.transform, pAnimationConfig, pSpriteConfig.Pos != null ? pSpriteConfig.Pos.V2 : (Vector2?)null);

            return pSprite;
            }

        /// <summary>
        /// Defaults to Rectangle_Front depth.
        /// </summary>
        public tk2dSlicedSprite CreateSlicedSprite(JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig pConfig)
            {
            return CreateSlicedSprite(pConfig, (float)ResolveLocalSpriteDepth(LocalSpriteDepth.Rectangle_Front));
            }

        /// <summary>
        /// Unlike CreateSprite, the sliced sprite is not stored in any dictionary. It therefore
        /// receives no RefreshAlpha or SetRenderLayer updates and is not destroyed by name; the
        /// caller owns it. Pos, Anchor and Size are read without null checks.
        /// </summary>
        public tk2dSlicedSprite CreateSlicedSprite(JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig pConfig,
                                                   float fDepth)
            {
            tk2dSlicedSprite pSprite = TK2DFactory.Get.CreateSlicedSprite(null,
                                                                          pConfig.Asset,
                                                                          pConfig.Borders,
                                                                          fDepth,
                                                                          PositionParent.transform);

            pSprite.SetPositionXY(pConfig.Pos.V2);
            pSprite.anchor = pConfig.Anchor;
            pSprite.SetDimensions(pConfig.Size.V2);

            if (pConfig.Color != null)
                pSprite.SetColor(pConfig.Color.ToColor());
            
            if (!string.IsNullOrEmpty(pConfig.ColorKey))
                pSprite.SetColor(pConfig.ColorKey.ColorizeKey());

            return pSprite;
            }

        /// <summary>
        /// Scales the scale parent, which zooms everything beneath it around the pivot set by
        /// SetScaleOrigin. The touch interceptor is not affected.
        /// </summary>
        public void SetScale(float fX, float fY)
            {
            ScaleParent.transform.SetScaleXY(fX, fY);
            }

        public void SetScale(Vector2 vScale)
            {
            ScaleParent.transform.SetScaleXY(vScale);
            }

        /// <summary>
        /// Returns the scale parent's x and y scale. ClosePresentation reads only x, because
        /// presentation scale is always applied uniformly.
        /// </summary>
        public Vector2 GetScale()
            {
            return ScaleParent.transform.GetScaleXY();
            }

        public Vector2 GetLocalPosition()
            {
            return m_pPositionParent.transform.GetLocalPositionXY();
            }

        /// <summary>
        /// Converts the position parent's world position from pixels to virtual units by dividing
        /// each axis by the resolution scale. For example, a world position of (200, 100) at a
        /// resolution scale of (2, 2) gives (100, 50).
        /// </summary>
        public Vector2 GetWorldPosition()
            {
            Vector2 vPositionInPixels = m_pPositionParent.transform.GetWorldPositionXY();
            Vector2 vResolutionScale = MTLTK2D.Get.ResolutionScale;
            return new Vector2(vPositionInPixels.x / vResolutionScale.x,
                               vPositionInPixels.y / vResolutionScale.y);
            }

        /// <summary>
        /// Moves the whole menu, touch interceptor included, because the root is the outermost
        /// object.
        /// </summary>
        public void SetPositionRoot(Vector2 vOffset)
            {
            m_pTK2DRoot.transform.SetPositionXY(vOffset);
            }

        public Vector2 GetPositionRoot()
            {
            return m_pTK2DRoot.transform.GetLocalPositionXY();
            }

        /// <summary>
        /// Makes the menu scale about vScaleOrigin. The scale parent moves to the origin and the
        /// offset parent below it moves back by the same amount, so at scale 1 the content does not
        /// move. A content point p ends up at origin + scale × (p − origin). With origin (100, 50)
        /// and scale 0.5, a point at (300, 50) lands at (200, 50), while the origin itself stays at
        /// (100, 50).
        /// </summary>
        public void SetScaleOrigin(Vector2 vScaleOrigin)
            {
            ScaleParent.transform.SetPositionXY(vScaleOrigin);
            m_pPositionOffsetParent.transform.SetPositionXY(-m_pScaleParent.transform.GetLocalPositionXY());
            }

        /// <summary>
        /// LayerMask.NameToLayer returns -1 for an unknown layer name, and that value is passed on
        /// unchanged. Rectangles are covered here but are not alpha-refreshed in RefreshAlpha, and
        /// sliced sprites from CreateSlicedSprite are not covered at all.
        /// </summary>
        public virtual void SetRenderLayer(string strRenderLayer)
            {
            int iLayer = LayerMask.NameToLayer(strRenderLayer);

            if (m_pButton_Background != null)
                m_pButton_Background.SetLayer(iLayer);

            if (m_pButton_TouchInterceptor != null)
                m_pButton_TouchInterceptor.SetLayer(iLayer);

            if (m_pButton_Close != null)
                m_pButton_Close.SetLayer(iLayer);

            foreach (KeyValuePair<string, RALREVANText> kvPair in m_dct_strID_to_pText)
                kvPair.Value.SetLayer(iLayer);

            foreach (KeyValuePair<string, ScrollableMenu> kvPair in m_dct_strID_to_pScrollableMenu)
                kvPair.Value.SetLayer(iLayer);

            foreach (KeyValuePair<string, Rectangle> kvPair in m_dct_strHandleID_to_pRectangle)
                kvPair.Value.SetLayer(iLayer);

            foreach (KeyValuePair<string, Button> kvPair in m_dct_strName_to_pButton)
                kvPair.Value.SetLayer(iLayer);

            foreach (KeyValuePair<string, tk2dSprite> kvPair in m_dct_strName_to_ButtonDecal)
                kvPair.Value.SetLayer(iLayer);

            foreach (KeyValuePair<JSON_AssetMap_TK2D.JSON_SpriteConfig, tk2dSprite> kvPair in m_dct_pConfig_to_pSprite)
                kvPair.Value.SetLayer(iLayer);

            foreach (KeyValuePair<JSON_AssetMap_TK2D.JSON_SpriteConfig, tk2dSprite> kvPair in m_dct_pConfig_to_pSprite)
                kvPair.Value.SetLayer(iLayer);
            }

        /// <summary>
        /// Closes only for menus that have a presentation config and are not already closing. A
        /// menu without a presentation config therefore ignores its close button, and a second tap
        /// during a close animation is ignored.
        /// </summary>
        public virtual void OnClick_Close(tk2dUIItem pItem)
            {
            if (m_pMenuConfig != null &&
                    m_pMenuConfig.PresentationConfig != null &&
                        m_bClosing == false)
                {
                Close();
                }
            }

        /// <summary>
        /// Builds the bare hierarchy: root → Scale Parent → Position Offset Parent → Position
        /// Parent, each starting at (0, 0). Increments the static count that Destroy decrements.
        /// The root's local depth is iMinDepth; every child depth is an offset from it.
        /// </summary>
        protected void Create(string strName,
                              int iMinDepth)
            {
            s_iNumMenusShowing++;

            // Root
            m_pTK2DRoot = MTLTK2D.Get.CreateEmptyGameObject(strName, MTLTK2D.Get.ParentObject);
            m_pTK2DRoot.transform.SetLocalDepth(iMinDepth);

            // Scale parent
            m_pScaleParent = MTLTK2D.Get.CreateEmptyGameObject("Scale Parent", m_pTK2DRoot);
            m_pScaleParent.transform.SetPositionXY(0.0f, 0.0f);

            // Position offset parent
            m_pPositionOffsetParent = MTLTK2D.Get.CreateEmptyGameObject("Position Offset Parent", m_pScaleParent);
            m_pPositionOffsetParent.transform.SetPositionXY(0.0f, 0.0f);

            // Position parent
            m_pPositionParent = MTLTK2D.Get.CreateEmptyGameObject("Position Parent", m_pPositionOffsetParent);
            m_pPositionParent.transform.SetPositionXY(0.0f, 0.0f);
            }

        /// <summary>
        /// Full setup for a config-driven menu. pMenuConfig must not be null, because the touch
        /// interceptor and background read it without checks.
        /// </summary>
        protected void Create(string strName,
                              int iMinDepth,
                              int iDepth_Global_TouchInterceptor,
                              JSON_AssetMap_TK2D.JSON_MenuConfig pMenuConfig)
            {
            Create(strName, iMinDepth);
            
            m_pMenuConfig = pMenuConfig;

            // Needed so that we can make *this* menu (if it has a background) swallow touch downs
            // Do this first so we're at the bottom
            PositionParentObjects();

            CreateTouchInterceptor(iDepth_Global_TouchInterceptor);
            CreateBackground();

            // Set alpha
            //
            Alpha = 1.0f;
            // TranslucencyEnabled is still false at this point, so this call applies nothing
            // unless a derived class enabled translucency earlier. OpenPresentation enables it
            // when an open animation runs.
            RefreshAlpha();

            // Presentation
            //
            if (m_pMenuConfig != null &&
                    m_pMenuConfig.PresentationConfig != null &&
                        m_pMenuConfig.PresentationConfig.AutoOpen)
                OpenPresentation();

            // Register itself with the menu manager
            //
            // Do this LAST since it might destroy us on registration!
            MenuManager.Get.RegisterTopMenu(this);
            }

        /// <summary>
        /// Overrides the configured background size. The position parent's RectTransform gets the
        /// new size, which GetBackgroundSize then returns when anchoring buttons. This assumes a
        /// background button exists, because m_pButton_Background is used without a null check.
        /// </summary>
        protected void SetBackgroundSize(Vector2 vBackgroundSize)
            {
            RectTransform pRectTransform = m_pPositionParent.transform as RectTransform;
            pRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, vBackgroundSize.x);
            pRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, vBackgroundSize.y);
            m_pButton_Background.SetDimensions(vBackgroundSize);
            }

        /// <summary>
        /// Turns the background's collider on so that touches over the background are caught by it
        /// instead of reaching what is underneath. The background must exist.
        /// </summary>
        protected void EnableBackgroundTouchSwallow()
            {
            m_pButton_Background.EnableCollider();
            }

        protected void DisableBackgroundTouchSwallow()
            {
            m_pButton_Background.DisableCollider();
            }

        // Button stuff
        //
        protected Button CreateButton(string strName,
                                      string strText,
                                      Action<tk2dUIItem> onClick,
                                      Vector2 vPos,
                                      Vector2 vSize,
                                      ButtonInfo pButtonInfo   = null,
                                      float? fLocalDepth       = null)
            {
            return CreateButton(strName,
                                strText,
                                onClick,
                                vPos,
                                vSize,
                                m_pPositionParent.transform,
                                pButtonInfo,
                                fLocalDepth);
            }

        /// <summary>
        /// Same as above with an explicit parent. Only onDown, which is empty, and onClick are
        /// wired; the move, drag and up handlers are null.
        /// </summary>
        protected Button CreateButton(string strName,
                                      string strText,
                                      Action<tk2dUIItem> onClick,
                                      Vector2 vPos,
                                      Vector2 vSize,
                                      Transform parentTransform,
                                      ButtonInfo pButtonInfo   = null,
                                      float? fLocalDepth       = null)
            {
            return CreateButton(strName,
                                strText,
                                onDown,
                                null,
                                null,
                                null,
                                onClick,
                                vPos,
                                vSize,
                                parentTransform,
                                pButtonInfo,
                                fLocalDepth);
            }

        /// <summary>
        /// A non-null fLocalDepth is truncated to an int, so 16.7 becomes 16. The button is stored
        /// under strName, and because Dictionary.Add throws on a duplicate key, DestroyButton must
        /// be called before a name is reused.
        /// </summary>
        protected Button CreateButton(string strName,
                                      string strText,
                                      Action<tk2dUIItem> onDown,
                                      Action<tk2dUIItem> onMove,
                                      Action<tk2dUIItem> onDragOver,
                                      Action<tk2dUIItem> onUp,
                                      Action<tk2dUIItem> onClick,
                                      Vector2 vPos,
                                      Vector2 vSize,
                                      Transform parentTransform,
                                      ButtonInfo pButtonInfo   = null,
                                      float? fLocalDepth       = null)
            {
            Button pButton = StandardWidgets.Get.CreateSlicedButtonWithMoveAndDragAndDrop(strText,
                                                                                          fLocalDepth == null 
                                                                                            ? ResolveLocalSpriteDepth(LocalSpriteDepth.Button) 
                                                                                            : (int)fLocalDepth,
                                                                                          onDown,
                                                                                          onMove,
                                                                                          onDragOver,
                                                                                          onUp,
                                                                                          onClick,
                                                                                          parentTransform,
                                                                                          tk2dBaseSprite.Anchor.UpperLeft,
                                                                                          vPos,
                                                                                          vSize);
            if (pButtonInfo == null)
                pButton.ButtonInfo = new ButtonInfo(strName);
            else
                pButton.ButtonInfo = pButtonInfo;
            
            m_dct_strName_to_pButton.Add(strName, pButton);
            
            // A new button starts at full alpha; this refresh matches it to the menu's current
            // fade.
            RefreshAlpha();
            
            return pButton;
            }
        
        /// <summary>
        /// Config-driven button. A null config destroys any existing button and decal with that
        /// name and returns null, so passing null removes it. Otherwise it chooses a plain or
        /// sliced button, positions it relative to the background, colors it, optionally adds a
        /// decal sprite, and may register a named animation. As with the other overloads, a name
        /// still in use makes the dictionary Add throw.
        /// </summary>
        protected Button CreateButton(string               strName,
                                      JSON_AssetMap_TK2D.JSON_ButtonConfig pButtonConfig,
                                      Action<tk2dUIItem>   onClick,
                                      out tk2dSprite       pButtonDecal,
                                      Action<tk2dUIItem>   onDown        = null,
                                      Action<tk2dUIItem>   onUp          = null,
                                      Action<tk2dUIItem>   onMove        = null,
                                      Action<tk2dUIItem>   onDragOver    = null,
                                      string               strDecalOverride = null,
                                      float?               fLocalDepth   = null)
            {
            Button pButton = null;
            pButtonDecal = null;

            // Clean up?
            if (pButtonConfig == null)
                {
                DestroyButton(strName);
                }
            else
                {
                // Create image
                if (pButtonConfig.Borders == null && pButtonConfig.IsSliced == false)
                    {
                    pButton = TK2DFactory.Get.CreateButton(null,
                                                           pButtonConfig.Asset_Normal,
                                                           pButtonConfig.Asset_Pressed,
                                                           null,
                                                           null,
                                                           fLocalDepth == null
                                                                ? ResolveLocalSpriteDepth(LocalSpriteDepth.Button)
                                                                : fLocalDepth.Value,
                                                           onDown,
                                                           onMove,
                                                           onDragOver,
                                                           onUp,
                                                           onClick,
                                                           m_pPositionParent.transform,
                                                           false);

                    if (pButtonConfig.Size != null)
                        pButton.SetScaleForSize(pButtonConfig.Size.V2);
                    }
                else
                    {
                    pButton = TK2DFactory.Get.CreateSlicedButton(null,
                                                                 pButtonConfig.Asset_Normal,
                                                                 pButtonConfig.Asset_Pressed,
                                                                 pButtonConfig.Borders, 
                                                                 tk2dBaseSprite.Anchor.MiddleCenter,
                                                                 null,
                                                                 null,
                                                                 fLocalDepth == null
                                                                    ? ResolveLocalSpriteDepth(LocalSpriteDepth.Button)
                                                                    : fLocalDepth.Value,
                                                                 onDown,
                                                                 onMove,
                                                                 onDragOver,
                                                                 onUp,
                                                                 onClick,
                                                                 m_pPositionParent.transform,
                                                                 false);

                    pButton.SetDimensions(pButtonConfig.Size.V2);
                    }

                // Position is Pos plus the background size multiplied axis by axis by the vector
                // for AnchorInBackground. For example, with a 400×300 background, an anchor vector
                // of (1, 0) and Pos (-20, 10), the button lands at (380, 10).
                pButton.SetPositionXY(pButtonConfig.Pos.V2 +
                                        Extensions_Vectors.GetProduct(GetBackgroundSize(),
                                                           Utility.GetVectorFromSpriteAnchor(pButtonConfig.AnchorInBackground)));

                // For each of the normal and pressed states, the color key is applied after the
                // plain color, so the key wins when both are set.
                if (pButtonConfig.Color_Normal != null)
                    pButton.SetNormalColor(pButtonConfig.Color_Normal.ToColor());

                if (!string.IsNullOrEmpty(pButtonConfig.ColorKey_Normal))
                    pButton.SetNormalColor(pButtonConfig.ColorKey_Normal.ColorizeKey());

                if (pButtonConfig.Color_Pressed != null)
                    pButton.SetPressedColor(pButtonConfig.Color_Pressed.ToColor());

                if (!string.IsNullOrEmpty(pButtonConfig.ColorKey_Pressed))
                    pButton.SetPressedColor(pButtonConfig.ColorKey_Pressed.ColorizeKey());

                // Cache
                m_dct_strName_to_pButton.Add(strName, pButton);

                // Decal sprite
                //
                if (!string.IsNullOrEmpty(pButtonConfig.Asset_Decal) ||
                    !string.IsNullOrEmpty(strDecalOverride))
                    {
                    // The decal is a child of the button at local depth -1, one step in front of
                    // it. An override asset takes precedence over the config's Asset_Decal.
                    tk2dSprite pDecal = TK2DFactory.Get.CreateSprite(null,
                                                                     strDecalOverride ?? pButtonConfig.Asset_Decal,
                                                                     -1,
                                                                     pButton.transform);

                    if (pButtonConfig.Offset_Decal != null)
                        pDecal.SetPositionXY(pButtonConfig.Offset_Decal.V2);

                    if (pButtonConfig.Size_Decal != null)
                        {
                        // This should never have to update, since the button itself will never change size
                        pDecal.SetScaleForSize(pButtonConfig.Size_Decal.V2);
                        }
                    else
                        {
                        // Use the decal's asset size
                        //
                        // This is likely in Pixels. Msut convert it to virtual pixels
                        pDecal.SetScaleXY(pButtonConfig.Asset_Decal_Scale);
                        }

                    // Dividing by the button's scale cancels what the decal inherits from its
                    // parent. For example, a button at scale 2 and a decal at scale 1 gives a
                    // decal local scale of 0.5, so the decal's net scale is 1.
                    if (pButtonConfig.ScaleDecalIndependently)
                        {
                        // Undo scale relative to button, since we will ALWAYS be consistant size
                        Vector2 vDecalScale = pDecal.GetScaleXY();
                        pDecal.SetScaleXY(vDecalScale.x * (1.0f / pButton.GetScaleX()), // if r 10.0f, x * (1 / 10.0f)
                                          vDecalScale.y * (1.0f / pButton.GetScaleY()));// if r 10.0f, y * (1 / 10.0f)
                        }

                    // Rotation is always applied, including a value of 0.
                    pDecal.SetRotation_Degrees(pButtonConfig.Asset_Decal_Rotation);

                    if (!string.IsNullOrEmpty(pButtonConfig.ColorKey_Decal))
                        pDecal.SetColor(pButtonConfig.ColorKey_Decal.ColorizeKey());

                    pButtonDecal = pDecal;
                    m_dct_strName_to_ButtonDecal.Add(strName, pDecal);
                    }
                }

            // Refresh alpha
            //
            RefreshAlpha();

            // Initialize any Decal/BackgroundScale animations we were told to register
            if (pButtonConfig != null && string.IsNullOrEmpty(pButtonConfig.AnimationContext) == false)
                {
                pButton.RegisterAnimation(pButtonConfig.AnimationContext,
                                          pButtonDecal == null ? null : pButtonDecal.transform,
                                          pButtonConfig.InjectCenteredTransformForDecalAnimation,
                                          pButtonConfig.UseUnscaledDeltaTimeForButtonAnimation);
                }

            return pButton;
            }

        /// <summary>
        /// Convenience overload for callers that do not need the decal out parameter; the behaviour
        /// is identical.
        /// </summary>
        protected Button CreateButton(string               strName,
                                      JSON_AssetMap_TK2D.JSON_ButtonConfig pButtonConfig,
                                      Action<tk2dUIItem>   onClick,
                                      Action<tk2dUIItem>   onDown = null,
                                      Action<tk2dUIItem>   onUp   = null,
                                      Action<tk2dUIItem>   onMove = null,
                                      Action<tk2dUIItem>   onDragOver = null,
                                      string               strDecalOverride = null,
                                      float?               fLocalDepth = null)
            {
            tk2dSprite pDecal;
            return CreateButton(strName,
                                pButtonConfig,
                                onClick,
                                out pDecal,
                                onDown,
                                onUp,
                                onMove,
                                onDragOver,
                                strDecalOverride,
                                fLocalDepth);
            }

        /// <summary>
        /// Reapplies a config's position and size to an existing button, for example after the
        /// background size changes. Pos must not be null. An unknown name does nothing.
        /// </summary>
        protected void RepositionButton(string strName,
                                        JSON_AssetMap_TK2D.JSON_ButtonConfig pButtonConfig)
            {
            Button pButton = GetButton(strName);
            if (pButton != null)
                {
                pButton.SetPositionXY(pButtonConfig.Pos.V2 +
                                        Extensions_Vectors.GetProduct(GetBackgroundSize(),
                                                            Utility.GetVectorFromSpriteAnchor(pButtonConfig.AnchorInBackground)));

                if (pButtonConfig.Size != null)
                    {
                    // A sliced button is resized by setting its dimensions; a plain one is resized
                    // by scaling, matching the way CreateButton sized it.
                    if (pButton.Sliced == true)
                        pButton.SetDimensions(pButtonConfig.Size.V2);
                    else
                        pButton.SetScaleForSize(pButtonConfig.Size.V2);
                    }
                }
            }

        protected void RepositionText(string strID, RALREVANText.JSON_TextConfig jConfig)
            {
            RALREVANText pText = GetText(strID);
            if (pText != null)
                pText.PositionFromConfig(jConfig);
            }

        /// <summary>
        /// Looks the sprite up by the config object it was created from. Unlike CreateSprite, this
        /// reads Pos without a null check.
        /// </summary>
        protected void RepositionSprite(JSON_AssetMap_TK2D.JSON_SpriteConfig pConfig)
            {
            tk2dSprite pSprite = m_dct_pConfig_to_pSprite.TryGetValueOrReturnDefault(pConfig);
            if (pSprite != null)
                {
                pSprite.SetPositionXY(pConfig.Pos.V2);

                if (pConfig.Size != null)
                    pSprite.SetScaleForSize(pConfig.Size.V2);
                }
            }

        protected tk2dSprite GetSprite(JSON_AssetMap_TK2D.JSON_SpriteConfig pConfig)
            {
            return m_dct_pConfig_to_pSprite.TryGetValueOrReturnDefault(pConfig);
            }

        // Creates a grid button at the center of row,col
        protected Button CreateGridButton(string strName, string strText, Action<tk2dUIItem> onClick, float fColumn, float fRow)
            {
            return CreateButton(strName, 
                                strText,
                                onClick,
                                m_pMenuConfig.GetGridButtonPosition(fColumn, fRow),
                                m_pMenuConfig.Size_GridButtons.V2);
            }

        /// <summary>
        /// Destroys the decal first and then the button, stopping the animation of each so that no
        /// destroyed transform stays in the animation dictionary. An unknown name does nothing.
        /// </summary>
        protected void DestroyButton(string strName)
            {
            tk2dSprite pDecal = m_dct_strName_to_ButtonDecal.TryGetValueOrReturnDefault(strName);
            if (pDecal != null)
                {
                StopAnimateView(pDecal.transform);

                MTLTK2D.SafeDestroy(ref pDecal);
                m_dct_strName_to_ButtonDecal.Remove(strName);
                }

            Button pButton = m_dct_strName_to_pButton.TryGetValueOrReturnDefault(strName);
            if (pButton != null)
                {
                StopAnimateView(pButton.transform);

                MTLTK2D.SafeDestroy(ref pButton);
                m_dct_strName_to_pButton.Remove(strName);
                }
            }

        protected Button GetButton(string strName)
            {
            return m_dct_strName_to_pButton.TryGetValueOrReturnDefault(strName);
            }

        protected tk2dSprite GetButtonDecal(string strName)
            {
            return m_dct_strName_to_ButtonDecal.TryGetValueOrReturnDefault(strName);
            }

        /// <summary>
        /// Uses the sliced-button highlight, so it is intended for buttons made by the
        /// StandardWidgets overloads. An unknown name does nothing.
        /// </summary>
        protected void HighlightButton(string strName)
            {
            Button pButton = GetButton(strName);
            if (pButton != null)
                StandardWidgets.Get.HighlightSlicedButton(pButton);
            }

        protected void UnhighlightButton(string strName)
            {
            Button pButton = GetButton(strName);
            if (pButton != null)
                StandardWidgets.Get.UnhighlightSlicedButton(pButton);            
            }

        // Rectangle stuff
        //
        protected Rectangle CreateRectangle(string strHandleID,
                                            JSON_AssetMap_TK2D.JSON_RectangleConfig pRectangleConfig,
                                            int iLocalSpriteDepth,
                                            bool bThinBorders = false)
            {
            Rectangle pRectangle = new Rectangle(pRectangleConfig.Pos.V2,
                                                 pRectangleConfig.Size.V2,
                                                 pRectangleConfig.Color_Border.ToColor(),
                                                 pRectangleConfig.Color_Fill.ToColor(),
                                                 iLocalSpriteDepth,
                                                 m_pPositionParent,
                                                 pRectangleConfig.Anchor,
                                                 bThinBorders);

            m_dct_strHandleID_to_pRectangle.Add(strHandleID, pRectangle);
            return pRectangle;
            }

        /// <summary>
        /// Destroys the rectangle and forgets the handle; an unknown handle does nothing.
        /// </summary>
        protected void DestroyRectangle(string strHandleID)
            {
            Rectangle pRectangle = null;
            if (m_dct_strHandleID_to_pRectangle.TryGetValue(strHandleID, out pRectangle))
                {
                RALREVANEngine.SafeDestroy(ref pRectangle);
                m_dct_strHandleID_to_pRectangle.Remove(strHandleID);
                }
            }

        protected Rectangle GetRectangle(string strHandleID)
            {
            return m_dct_strHandleID_to_pRectangle.TryGetValueOrReturnDefault(strHandleID);
            }
        
        // Scrollable menu stuff
        //
        protected void DestroyScrollableMenu(string strContext)
            {
            ScrollableMenu pScrollableMenu = null;
            if (m_dct_strID_to_pScrollableMenu.TryGetValue(strContext, out pScrollableMenu))
                {
                RALREVANEngine.SafeDestroy(ref pScrollableMenu);
                m_dct_strID_to_pScrollableMenu.Remove(strContext);
                }
            }

        /// <summary>
        /// Click handler for scrollable-menu masks, installed only when CreateScrollableMenu is
        /// asked to enable mask colliders. The touch is converted into the position parent's local
        /// space and tested against the box spanned by the origin and Size_Background, then
        /// dispatched to one of the two virtual hooks below.
        /// </summary>
        private void OnClick_ScrollableMasks(tk2dUIItem pItem)
            {
            // Figure out if we were directly on the menu background, or outside of it
            // If we're outside of it, do nothing
            if (Math.IsVectorWithinAABB(pItem.GetMostRecentLocalTouchPosition(PositionParent.transform),
                                        Vector2.zero,
                                        m_pMenuConfig.Size_Background.V2))
                {
                // Inside the background, do behavior for derived classes
                OnClick_ScrollableMasks_OverBackground();
                }
            else
                {
                // Outside the background, do behavior for derived classes
                OnClick_ScrollableMasks_NotOverBackground();
                }
            }

        protected virtual void OnClick_ScrollableMasks_OverBackground()
            {

            }

        protected virtual void OnClick_ScrollableMasks_NotOverBackground()
            {
            
            }

        /// <summary>
        /// The menu type can be ScrollableMenu or a derived type, created through its parameterless
        /// constructor. A type outside that hierarchy makes the as-cast yield null. The new menu is
        /// stored under strID, where Update advances it each frame and RefreshAlpha and
        /// SetRenderLayer reach it; an ID already in use makes Dictionary.Add throw.
        /// </summary>
        protected ScrollableMenu CreateScrollableMenu(string strID,
                                                      JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig pScrollableMenuConfig,
                                                      Action<int> action_onClick_Entry                 = null,
                                                      Action<int, bool> action_onMove                  = null,
                                                      Action<int> action_onUp                          = null,
                                                      Action<int> action_onDown                        = null,
                                                      string strMaskAsset_LeftOrTop                    = null,
                                                      string strMaskAsset_RightOrBottom                = null,
                                                      Type tScrollableMenu                             = null,
                                                      bool bHorizontalScroll                           = false,
                                                      int iLocalDepth                                  = -1,
                                                      ScrollableMenu.del_DynamicCreateEntry func_DynamicCreateEntry = null,
                                                      bool bShowDefaultVisuals                         = true,
                                                      Action<Vector2> action_OnDown_Scroller           = null,
                                                      bool bEnableCollidersForMasks                    = false)
            {
            // -1 is the sentinel for "use the default", which is the Scroller_Min slot, 0.
            if (iLocalDepth == -1)
                iLocalDepth = ResolveLocalSpriteDepth(LocalSpriteDepth.Scroller_Min);

            if (tScrollableMenu == null)
                tScrollableMenu = typeof(ScrollableMenu);

            ScrollableMenu pScrollableMenu = Activator.CreateInstance(tScrollableMenu) as ScrollableMenu;

            pScrollableMenu.Create(PositionParent,
                                   pScrollableMenuConfig,
                                   iLocalDepth,
                                   action_onClick_Entry,
                                   action_onMove,
                                   action_onUp,
                                   action_onDown,
                                   strMaskAsset_LeftOrTop,
                                   strMaskAsset_RightOrBottom,
                                   bHorizontalScroll,
                                   func_DynamicCreateEntry,
                                   action_OnDown_Scroller);

            if (bEnableCollidersForMasks)
                pScrollableMenu.EnableMaskColliders(OnClick_ScrollableMasks);

            // By default the shared button border asset and a black border color are applied; pass
            // false to keep the scrollable menu's own visuals.
            if (bShowDefaultVisuals)
                {
                pScrollableMenu.SetBorderAsset(JSONData.Get.AssetMap_TK2D.Shared.Border,
                                               JSONData.Get.AssetMap_TK2D.Shared.Borders_Buttons,
                                               tk2dBaseSprite.Anchor.UpperLeft);

                pScrollableMenu.SetBorderColor(Color.black);
                }

            m_dct_strID_to_pScrollableMenu.Add(strID, pScrollableMenu);

            return pScrollableMenu;
            }

        protected ScrollableMenu GetScrollableMenu(string strContext)
            {
            return m_dct_strID_to_pScrollableMenu.TryGetValueOrReturnDefault(strContext);
            }

        // Close button stuff
        //
        protected Button CreateCloseButton()
            {
            m_pButton_Close = StandardWidgets.Get.CreateSlicedButton("X",
                                                                     ResolveLocalSpriteDepth(LocalSpriteDepth.Button),
                                                                     onDown,
                                                                     OnClick_Close,
                                                                     m_pPositionParent.transform,
                                                                     tk2dBaseSprite.Anchor.MiddleCenter,
                                                                     m_pMenuConfig.Pos_Button_Close.V2,
                                                                     m_pMenuConfig.Size_Button_Close.V2);

            m_pButton_Close.ButtonInfo = new ButtonInfo("Close");
            return m_pButton_Close;
            }

        /// <summary>
        /// Same wiring as the close button but labelled "&lt;=", and it also closes through
        /// OnClick_Close.
        /// </summary>
        protected Button CreateBackButton()
            {
            m_pButton_Close = StandardWidgets.Get.CreateSlicedButton("<=",
                                                                     ResolveLocalSpriteDepth(LocalSpriteDepth.Button),
                                                                     onDown,
                                                                     OnClick_Close,
                                                                     m_pPositionParent.transform,
                                                                     tk2dBaseSprite.Anchor.MiddleCenter,
                                                                     m_pMenuConfig.Pos_Button_Close.V2,
                                                                     m_pMenuConfig.Size_Button_Close.V2);

            m_pButton_Close.ButtonInfo = new ButtonInfo("Close");
            return m_pButton_Close;
            }

        /// <summary>
        /// Takes the caller's click handler instead of closing. Unlike the other two variants, it
        /// uses an upper-center anchor, sets no ButtonInfo, and refreshes alpha.
        /// </summary>
        protected Button CreateOKButton(Action<tk2dUIItem> onClick_OK)
            {
            m_pButton_Close = StandardWidgets.Get.CreateSlicedButton("OK",
                                                                     ResolveLocalSpriteDepth(LocalSpriteDepth.Button),
                                                                     onDown,
                                                                     onClick_OK,
                                                                     m_pPositionParent.transform,
                                                                     tk2dBaseSprite.Anchor.UpperCenter,
                                                                     m_pMenuConfig.Pos_Button_Close.V2,
                                                                     m_pMenuConfig.Size_Button_Close.V2);

            RefreshAlpha();
            return m_pButton_Close;
            }

        // Called by movers so that they can keep tk2d stuff happening with alphas
        //
        protected virtual void RefreshAlpha()
            {
            if (TranslucencyEnabled)
                {
                if (m_pButton_Background != null)
                    m_pButton_Background.SetAlpha(Alpha * (m_tColor_Background.a / 255.0f));

                if (m_pButton_Close != null)
                    m_pButton_Close.SetAlpha(Alpha);

                foreach (KeyValuePair<string, RALREVANText> kvPair in m_dct_strID_to_pText)
                    kvPair.Value.SetAlpha(Alpha);

                foreach (KeyValuePair<string, Button> kvPair in m_dct_strName_to_pButton)
                    kvPair.Value.SetAlpha(Alpha);

                foreach (KeyValuePair<string, tk2dSprite> kvPair in m_dct_strName_to_ButtonDecal)
                    kvPair.Value.SetAlpha(Alpha);

                foreach (KeyValuePair<string, ScrollableMenu> kvPair in m_dct_strID_to_pScrollableMenu)
                    kvPair.Value.SetAlpha(Alpha);

                foreach (KeyValuePair<JSON_AssetMap_TK2D.JSON_SpriteConfig, tk2dSprite> kvPair in m_dct_pConfig_to_pSprite)
                    kvPair.Value.SetAlpha(Alpha);
                }
            }

        /// <summary>
        /// Empty handler passed as the default down callback for created buttons.
        /// </summary>
        protected void onDown(tk2dUIItem pItem)
            {

            }

        protected virtual void OnDown_TouchInterceptor(tk2dUIItem pItem)
            {
            }

        /// <summary>
        /// Tapping outside the menu closes it only when the presentation config sets
        /// CloseOnTouchInterceptorClick and no close is already running.
        /// </summary>
        protected virtual void OnClick_TouchInterceptor(tk2dUIItem pItem)
            {
            if (m_pMenuConfig != null &&
                    m_pMenuConfig.PresentationConfig != null &&
                        m_bClosing == false &&
                            m_pMenuConfig.PresentationConfig.CloseOnTouchInterceptorClick)
                {
                Close();
                }
            }

        protected virtual void OnClick_Background(tk2dUIItem pItem)
            {
            }

        /// <summary>
        /// Starts the open presentation. Each blur push is counted so that ClosePresentation or
        /// Destroy can pop it. m_pMenuConfig must not be null.
        /// </summary>
        protected void OpenPresentation()
            {
            if (m_pMenuConfig.PresentationConfig != null)
                {
                // Blur
                //
                if (m_pMenuConfig.PresentationConfig.DoBlur)
                    {
                    m_iBlurPushCounter++;
                    BlurManager.Get.PushEnableBlur(m_pMenuConfig.PresentationConfig.PresentationTime_Open);
                    }

                // Audio
                //
                if (ShouldPlayOpenAndCloseAudioClip())
                    {
                    AudioManager.Get.PlayAudio(GetOpenAudioClipContext(),
                                               1.0f);
                    }

                // Menu
                //
                if (Mathf.Approximately(m_pMenuConfig.PresentationConfig.PresentationTime_Open, 0.0f) == false)
                    {
                    m_bClosing = false;
                    TranslucencyEnabled = true;

                    if (m_pPresentationCoroutine != null)
                        RALREVANEngine.Get.SafeStopCoroutine(ref m_pPresentationCoroutine);

                    m_pPresentationCoroutine = Handle_OpenPresentation();
                    RALREVANEngine.Get.StartCoroutine(m_pPresentationCoroutine);
                    }
                }
            }

        /// <summary>
        /// Starts the close presentation, or destroys the menu immediately when there is no config,
        /// no presentation config, or a close time of 0. In that case Destroy pops any remaining
        /// blur.
        /// </summary>
        protected void ClosePresentation()
            {
            // if presentation not specified, destroy now
            if (m_pMenuConfig != null &&
                    m_pMenuConfig.PresentationConfig != null &&
                        Mathf.Approximately(m_pMenuConfig.PresentationConfig.PresentationTime_Close, 0.0f) == false)
                {
                // Blur
                //
                if (m_iBlurPushCounter > 0)
                    {
                    BlurManager.Get.PopEnableBlur(m_pMenuConfig.PresentationConfig.PresentationTime_Close);
                    m_iBlurPushCounter--;
                    }

                // Audio
                //
                if (ShouldPlayOpenAndCloseAudioClip())
                    {
                    AudioManager.Get.PlayAudio(GetCloseAudioClipContext(),
                                               1.0f);
                    }

                // Menu
                //
                // Disable button colliders
                foreach (KeyValuePair<string, Button> kvPair in m_dct_strName_to_pButton)
                    kvPair.Value.DisableCollider();

                // Set up close time
                m_bClosing = true;
                TranslucencyEnabled = true;

                // If we're currently opening, just start closign immediately
                if (m_pPresentationCoroutine != null)
                    RALREVANEngine.Get.SafeStopCoroutine(ref m_pPresentationCoroutine);
                else
                    {
                    // We've finished opening, take our current values
                    //
                    m_fMenuFade_Current = Alpha;
                    m_fMenuScale_Current = GetScale().x;
                    m_fBackgroundFade_Current = m_pButton_TouchInterceptor.GetAlpha();
                    m_fPresentationTimer = m_pMenuConfig.PresentationConfig.PresentationTime_Close;
                    }

                m_pPresentationCoroutine = Handle_ClosePresentation();
                RALREVANEngine.Get.StartCoroutine(m_pPresentationCoroutine);
                }
            else
                Destroy();
            }

        /// <summary>
        /// Re-applies the configured background size and puts the background at the position
        /// parent's origin. Only a sliced background is resized. The RectTransform size is also
        /// reset, which undoes any earlier SetBackgroundSize.
        /// </summary>
        protected void PositionBackground()
            {
            if (m_pButton_Background != null)
                {
                if (m_pButton_Background.Sliced == true)
                    m_pButton_Background.SetDimensions(m_pMenuConfig.Size_Background.V2);
                
                m_pButton_Background.SetPositionXY(0.0f, 0.0f);

                Vector2 vBackgroundSize = m_pMenuConfig.Size_Background.V2;
                RectTransform pRectTransform = m_pPositionParent.transform as RectTransform;
                pRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, vBackgroundSize.x);
                pRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, vBackgroundSize.y);
                }
            }

        /// <summary>
        /// Re-applies the configured size and position to the touch interceptor, which lives under
        /// the root and is not moved by the position parent.
        /// </summary>
        protected void PositionTouchInterceptor()
            {
            if (m_pButton_TouchInterceptor != null)
                {
                m_pButton_TouchInterceptor.SetDimensions(m_pMenuConfig.Size_TouchInterceptor.V2);
                m_pButton_TouchInterceptor.SetPositionXY(m_pMenuConfig.Pos_TouchInterceptor.V2);
                }
            }

        /// <summary>
        /// Registers a transform for bounce and pulse animation in UpdateAnimatedViews. The rest
        /// position is the given one, or the transform's current local position. A transform that
        /// is already registered makes Dictionary.Add throw, so call StopAnimateView first to
        /// restart.
        /// </summary>
        protected void StartAnimateView(Transform pViewTransform, 
                                        JSON_AssetMap_TK2D.JSON_ViewAnimationConfig pConfig,
                                        Vector2? vStartPosition = null)
            {
            Vector2 vStartPosition_Actual = pViewTransform.GetLocalPositionXY();
            if (vStartPosition != null)
                vStartPosition_Actual = vStartPosition.Value;

            m_dct_pViewTransform_to_pAnimationData.Add(pViewTransform,
                                                       new ViewAnimationData(pConfig, vStartPosition_Actual));
            }

        /// <summary>
        /// Puts the view back at its rest position and at scale (1, 1), then forgets it. An
        /// unregistered transform is left untouched, and removing it is harmless.
        /// </summary>
        protected void StopAnimateView(Transform pViewTransform)
            {
            ViewAnimationData pAnimationData = m_dct_pViewTransform_to_pAnimationData.TryGetValueOrReturnDefault(pViewTransform);
            if (pAnimationData != null)
                {
                pViewTransform.SetPositionXY(pAnimationData.StartPosition);
                pViewTransform.SetScaleXY(Vector2.one);
                }

            m_dct_pViewTransform_to_pAnimationData.Remove(pViewTransform);
            }

        protected ViewAnimationData GetAnimationDataForTransform(Transform pViewTransform)
            {
            return m_dct_pViewTransform_to_pAnimationData.TryGetValueOrReturnDefault(pViewTransform);
            }

        /// <summary>
        /// Hook called once when an open coroutine completes.
        /// </summary>
        protected virtual void PostOpenPresentation()
            {
            }

        /// <summary>
        /// Hook called when the close coroutine completes. An override that does not call the base
        /// keeps the menu alive after it has faded out.
        /// </summary>
        protected virtual void PostClosePresentation()
            {
            Destroy();
            }
        
        /// <summary>
        /// With the default of true, the open and close audio clips are played at volume 1 when a
        /// presentation runs.
        /// </summary>
        protected virtual bool ShouldPlayOpenAndCloseAudioClip()
            {
            return true;
            }

        protected virtual int GetOpenAudioClipContext()
            {
            return AudioClipContexts.Get.Menu_Open_Default;
            }

        protected virtual int GetCloseAudioClipContext()
            {
            return AudioClipContexts.Get.Menu_Close_Default;
            }

        /// <summary>
        /// Reparents the whole menu root, touch interceptor included.
        /// </summary>
        protected void SetParentTransform(Transform pParentTransform)
            {
            m_pTK2DRoot.transform.SetParent(pParentTransform);
            }

        // Internal functions
        //
        private void CreateTouchInterceptor(int iDepth_Global_TouchInterceptor)
            {
            m_pButton_TouchInterceptor = StandardWidgets.Get.CreateSlicedButton(string.Empty,
                                                                                0,
                                                                                OnDown_TouchInterceptor,
                                                                                OnClick_TouchInterceptor,
                                                                                m_pTK2DRoot.transform,
                                                                                tk2dBaseSprite.Anchor.UpperLeft,
                                                                                m_pMenuConfig.Pos_TouchInterceptor.V2,
                                                                                m_pMenuConfig.Size_TouchInterceptor.V2,
                                                                                true,
                                                                                true);

            m_pButton_TouchInterceptor.SetColor(Color.black);
            m_pButton_TouchInterceptor.SetAlpha(0.0f);

            // Whether touches pass through to views behind the menu depends only on
            // DisallowTouchesIntoViewsBehindMenu; without a presentation config they pass through.
            if (m_pMenuConfig.PresentationConfig != null && m_pMenuConfig.PresentationConfig.DisallowTouchesIntoViewsBehindMenu)
                m_pButton_TouchInterceptor.DisallowTouchesToTouchableViewsBelowButton();
            else
                m_pButton_TouchInterceptor.AllowTouchesToTouchableViewsBehindButton();

            // Its global depth is set after creation, placing it at the depth the caller gave
            // instead of relative to the menu root.
            m_pButton_TouchInterceptor.SetGlobalDepth(iDepth_Global_TouchInterceptor);
            }

        private void CreateBackground()
            {
            // Create the background
            //
            if (m_pMenuConfig.Asset_Background != null)
                {
                // A sliced background is used when borders are given or IsSliced is set, and it is
                // sized to Size_Background. A plain background keeps the asset's own scale. Both
                // use the same asset for normal and pressed, so pressing the background does not
                // change its look.
                if (m_pMenuConfig.Borders_Background != null || m_pMenuConfig.IsSliced)
                    {
                    m_pButton_Background = TK2DFactory.Get.CreateSlicedButton(null,
                                                                              m_pMenuConfig.Asset_Background,
                                                                              m_pMenuConfig.Asset_Background,
                                                                              m_pMenuConfig.Borders_Background,
                                                                              m_pMenuConfig.Anchor_SlicedBackground,
                                                                              null,
                                                                              null,
                                                                              ResolveLocalSpriteDepth(LocalSpriteDepth.Background),
                                                                              onDown,
                                                                              null,
                                                                              null,
                                                                              null,
                                                                              OnClick_Background,
                                                                              m_pPositionParent.transform,
                                                                              true);

                    m_pButton_Background.SetDimensions(m_pMenuConfig.Size_Background.V2);
                    }
                else
                    {
                    m_pButton_Background = TK2DFactory.Get.CreateButton(null,
                                                                        m_pMenuConfig.Asset_Background,
                                                                        m_pMenuConfig.Asset_Background,
                                                                        null,
                                                                        null,
                                                                        ResolveLocalSpriteDepth(LocalSpriteDepth.Background), // furthest back
                                                                        onDown,
                                                                        null,
                                                                        null,
                                                                        null,
                                                                        OnClick_Background,
                                                                        m_pPositionParent.transform,
                                                                        true);
                    }

                m_pButton_Background.SetPositionXY(0.0f, 0.0f);

                // The background color starts white. A plain color replaces it, and a color key
                // replaces that, so the key wins. RefreshAlpha later reads this color's alpha
                // byte.
                if (m_pMenuConfig.Color_Background != null)
                    m_tColor_Background = m_pMenuConfig.Color_Background.ToColor();

                if (!string.IsNullOrEmpty(m_pMenuConfig.ColorKey_Background))
                    m_tColor_Background = m_pMenuConfig.ColorKey_Background.ColorizeKey();

                m_pButton_Background.SetColor(m_tColor_Background);
                }

            // Set the overlay dimensions
            //
            Vector2 vBackgroundSize = m_pMenuConfig.Size_Background.V2;
            RectTransform pRectTransform = m_pPositionParent.transform as RectTransform;
            pRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, vBackgroundSize.x);
            pRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, vBackgroundSize.y);
            }
        
        /// <summary>
        /// Places the position parent at Pos_Background and sets the scale pivot. The pivot is
        /// Pos_Background plus Pos_ScaleOrigin when given, otherwise the background's center: Pos
        /// (100, 200) with size (400, 300) gives a pivot of (300, 350).
        /// </summary>
        private void PositionParentObjects()
            {
            if (m_pMenuConfig != null)
                {
                // Position offset parent
                m_pPositionParent.transform.SetPositionXY(m_pMenuConfig.Pos_Background.V2);

                // Scale origin
                if (m_pMenuConfig.Pos_ScaleOrigin != null)
                    SetScaleOrigin(m_pMenuConfig.Pos_Background.V2 + m_pMenuConfig.Pos_ScaleOrigin.V2);
                else
                    SetScaleOrigin(m_pMenuConfig.Pos_Background.V2 + 0.5f * m_pMenuConfig.Size_Background.V2);
                }
            }

        /// <summary>
        /// Interpolates fade, scale and interceptor alpha from the Start values to the End values
        /// over the open time. Because the loop is do-while and updates before yielding, the first
        /// visible frame is already one delta in, and even a very short time runs at least one
        /// step.
        /// </summary>
        private IEnumerator Handle_OpenPresentation()
            {
            // Cache values usedto animate menu, then start at first frame (0.0f elapsed time)
            float fMenuFade_Start = m_pMenuConfig.PresentationConfig.MenuFade_Start;
            float fMenuFade_End = m_pMenuConfig.PresentationConfig.MenuFade_End;
            float fMenuScale_Start = m_pMenuConfig.PresentationConfig.MenuScale_Start;
            float fMenuScale_End = m_pMenuConfig.PresentationConfig.MenuScale_End;
            float fBackgroundFade_Start = m_pMenuConfig.PresentationConfig.BackgroundFade_Start;
            float fBackgroundFade_End = m_pMenuConfig.PresentationConfig.BackgroundFade_End;
            float fTime = m_pMenuConfig.PresentationConfig.PresentationTime_Open;

            m_fMenuFade_Current = fMenuFade_Start;
            m_fMenuScale_Current = fMenuScale_Start;
            m_fBackgroundFade_Current = fBackgroundFade_Start;
            m_fPresentationTimer = 0.0f;

            Progressor_0to1 pProg = new Progressor_0to1(fTime);

            do
                {
                float fDeltaTime = UseUnscaledDeltaTime() == false ? Time.deltaTime : Time.unscaledDeltaTime;

                pProg.Update(fDeltaTime);
                UpdatePresentation(pProg.Progress,
                                   fMenuFade_Start,
                                   fMenuFade_End,
                                   fMenuScale_Start,
                                   fMenuScale_End,
                                   fBackgroundFade_Start,
                                   fBackgroundFade_End);

                m_fPresentationTimer = pProg.ElapsedTime;

                yield return CoroutineCaches.NextFrame;
                }
            while (!pProg.Finished);

            m_fMenuFade_Current = fMenuFade_End;
            m_fMenuScale_Current = fMenuScale_End;
            m_fBackgroundFade_Current = fBackgroundFade_End;
            // Stores the close duration so that a later ClosePresentation reverses over the full
            // close time.
            m_fPresentationTimer = m_pMenuConfig.PresentationConfig.PresentationTime_Close;

            PostOpenPresentation();
            yield break;
            }

        /// <summary>
        /// Reverses toward the open's Start values, starting from wherever the menu currently is.
        /// The duration is m_fPresentationTimer as ClosePresentation left it. When the close
        /// finishes, PostClosePresentation runs, and by default it destroys the menu.
        /// </summary>
        private IEnumerator Handle_ClosePresentation()
            {
            // Cache values used to animate menu, then do 1.0f - original alphas (since we do 1.0f - progress)
            float fMenuFade_Start = m_fMenuFade_Current;
            float fMenuFade_End = m_pMenuConfig.PresentationConfig.MenuFade_Start;
            float fMenuScale_Start = m_fMenuScale_Current;
            float fMenuScale_End = m_pMenuConfig.PresentationConfig.MenuScale_Start;
            float fBackgroundFade_Start = m_fBackgroundFade_Current;
            float fBackgroundFade_End = m_pMenuConfig.PresentationConfig.BackgroundFade_Start;
            float fTime = m_fPresentationTimer;
            
            Progressor_0to1 pProg = new Progressor_0to1(fTime);

            do
                {
                float fDeltaTime = UseUnscaledDeltaTime() == false ? Time.deltaTime : Time.unscaledDeltaTime;

                pProg.Update(fDeltaTime);
                UpdatePresentation(pProg.Progress,
                                   fMenuFade_Start,
                                   fMenuFade_End,
                                   fMenuScale_Start,
                                   fMenuScale_End,
                                   fBackgroundFade_Start,
                                   fBackgroundFade_End);

                m_fPresentationTimer = pProg.ElapsedTime;

                yield return CoroutineCaches.NextFrame;
                } 
            while (!pProg.Finished);

            m_fMenuFade_Current = fMenuFade_End;
            m_fMenuScale_Current = fMenuScale_End;
            m_fBackgroundFade_Current = fBackgroundFade_End;
            m_fPresentationTimer = m_pMenuConfig.PresentationConfig.PresentationTime_Open;

            PostClosePresentation();
            yield break;
            }

        /// <summary>
        /// Writes the interpolated values back to the current fields first; ClosePresentation reads
        /// them if it interrupts an open. Then it applies them: Alpha through RefreshAlpha, a
        /// uniform scale on the scale parent, and the interceptor's alpha directly.
        /// </summary>
        private void UpdatePresentation(float fProgress,
                                        float fMenuFade_Start,
                                        float fMenuFade_End,
                                        float fMenuScale_Start,
                                        float fMenuScale_End,
                                        float fBackgroundFade_Start,
                                        float fBackgroundFade_End)
            {
            m_fMenuFade_Current = Math.GetInterpolatedValue(fMenuFade_Start, fMenuFade_End, fProgress, true);
            m_fMenuScale_Current = Math.GetInterpolatedValue(fMenuScale_Start, fMenuScale_End, fProgress, true);
            m_fBackgroundFade_Current = Math.GetInterpolatedValue(fBackgroundFade_Start, fBackgroundFade_End, fProgress, true);

            Alpha = m_fMenuFade_Current;
            RefreshAlpha();

            SetScale(m_fMenuScale_Current,
                     m_fMenuScale_Current);

            m_pButton_TouchInterceptor.SetAlpha(m_fBackgroundFade_Current);
            }

        /// <summary>
        /// Overwrites each registered view's position and scale every frame, so other code that
        /// moves an animated view is overridden on the next Update.
        /// </summary>
        private void UpdateAnimatedViews(float fDeltaTime)
            {
            foreach (KeyValuePair<Transform, ViewAnimationData> kvPair in m_dct_pViewTransform_to_pAnimationData)
                {
                Transform pTransform = kvPair.Key;
                ViewAnimationData pAnimData = kvPair.Value;

                if (pAnimData.Config.Time_Bounce > 0.0f && pAnimData.Config.Offset_Bounce != null)
                    {
                    // Because the absolute value of the sine repeats every pi, one full bounce
                    // takes Time_Bounce seconds. With Time_Bounce 0.5 and Offset_Bounce (0, 10),
                    // the phase advances 2 pi per second, so the offset moves from 0 to a peak of
                    // 10 after 0.25 s and back to 0 at 0.5 s, plus the random starting phase.
                    pAnimData.SinInputForBounce += fDeltaTime * (Mathf.PI / pAnimData.Config.Time_Bounce);

                    Vector2 vPositionOffset = pAnimData.Config.Offset_Bounce.V2 * Mathf.Abs(Mathf.Sin(pAnimData.SinInputForBounce));
                    pTransform.SetPositionXY(pAnimData.StartPosition + vPositionOffset);
                    }

                if (pAnimData.Config.Time_Pulse > 0.0f)
                    {
                    Vector2 vScale_Start = Vector2.one;
                    float fScale_End = pAnimData.Config.Scale_Pulse;

                    // The sine repeats every 2 pi, so one full pulse takes twice Time_Pulse.
                    // Progress (sin + 1) / 2 is 0.5 at phase 0, 1 at phase pi/2 and 0 at phase 3
                    // pi/2, moving the scale between (1, 1) and Scale_Pulse.
                    pAnimData.SinInputForPulse += fDeltaTime * (Mathf.PI / pAnimData.Config.Time_Pulse);
                    float fProgress = (Mathf.Sin(pAnimData.SinInputForPulse) + 1.0f) / 2.0f;
                    Vector2 vPulseScale = Math.GetInterpolatedVectorPosition(vScale_Start, new Vector2(fScale_End, fScale_End), fProgress, true);
                    
                    pTransform.SetScaleXY(vPulseScale);
                    }
                }
            }

        /// <summary>
        /// Reads back the size that CreateBackground, PositionBackground or SetBackgroundSize gave
        /// the position parent's RectTransform; buttons are anchored from it.
        /// </summary>
        private Vector2 GetBackgroundSize()
            {
            return ((RectTransform)m_pPositionParent.transform).rect.size;
            }

        // Data
        //
        private static int s_iNumMenusShowing = 0;
        /// <summary>
        /// Shared by all menus; stored through the Translucent property.
        /// </summary>
        private static bool s_bTranslucent = false;

        /// <summary>
        /// Outermost object of the menu. Null means the menu is not showing, and most members
        /// assume it exists.
        /// </summary>
        private GameObject m_pTK2DRoot;
        private GameObject m_pScaleParent;
        private GameObject m_pPositionOffsetParent;
        private GameObject m_pPositionParent;

        /// <summary>
        /// Background, touch interceptor and close, back or OK button. They are kept in fields
        /// outside the dictionaries, so RefreshAlpha and SetRenderLayer handle each one separately.
        /// </summary>
        private Button m_pButton_Background;
        private Button m_pButton_TouchInterceptor;
        private Button m_pButton_Close;

        private Dictionary<string, RALREVANText> m_dct_strID_to_pText = new Dictionary<string, RALREVANText>();
        private Dictionary<string, ScrollableMenu> m_dct_strID_to_pScrollableMenu = new Dictionary<string, ScrollableMenu>();
        private Dictionary<string, Rectangle> m_dct_strHandleID_to_pRectangle = new Dictionary<string, Rectangle>();

        private Dictionary<string, Button> m_dct_strName_to_pButton = new Dictionary<string, Button>();
        private Dictionary<string, tk2dSprite> m_dct_strName_to_ButtonDecal = new Dictionary<string, tk2dSprite>();
        /// <summary>
        /// Keyed by the config object's identity, so two equal-looking configs make two sprites and
        /// reusing the same config replaces its sprite.
        /// </summary>
        private Dictionary<JSON_AssetMap_TK2D.JSON_SpriteConfig, tk2dSprite> m_dct_pConfig_to_pSprite =
                new Dictionary<JSON_AssetMap_TK2D.JSON_SpriteConfig, tk2dSprite>();

        /// <summary>
        /// Views currently animated by UpdateAnimatedViews; entries are added by StartAnimateView
        /// and removed by StopAnimateView or Destroy.
        /// </summary>
        private Dictionary<Transform, ViewAnimationData> m_dct_pViewTransform_to_pAnimationData =
                new Dictionary<Transform, ViewAnimationData>();

        private float m_fAlpha;
        /// <summary>
        /// Background color as applied in CreateBackground. Its alpha byte scales the background in
        /// RefreshAlpha.
        /// </summary>
        private Color32 m_tColor_Background = Color.white;

        private JSON_AssetMap_TK2D.JSON_MenuConfig m_pMenuConfig;

        // Presentation
        private IEnumerator m_pPresentationCoroutine = null;
        private bool m_bClosing = false;
        /// <summary>
        /// Last interpolated fade, scale and interceptor alpha of the presentation.
        /// ClosePresentation starts from them when it interrupts an open.
        /// </summary>
        private float m_fMenuFade_Current;
        private float m_fMenuScale_Current;
        private float m_fBackgroundFade_Current;
        /// <summary>
        /// During an animation, the elapsed time. After one finishes, the duration of the opposite
        /// animation. ClosePresentation uses it as the close duration.
        /// </summary>
        private float m_fPresentationTimer;
        /// <summary>
        /// Number of blur pushes this menu has made and not yet popped; ClosePresentation pops one
        /// and Destroy pops the rest.
        /// </summary>
        private int m_iBlurPushCounter = 0;
        }
    }
