/*
 * Shows and hides one skip button, either for a cinematic or for any other context, which uses the
 * town-tour positions. ShowSkipButton builds the button, then its text and close icon under one
 * child content object, and slides the button from off-screen to on-screen. HideSkipButton waits
 * for any scale animation to stop, slides the button back out and destroys all three objects. The
 * context stored by ShowSkipButton later decides both the slide-out positions and what a click
 * does. Shutdown and HideSkipButtonImmediately tear everything down at once and reset both
 * transition flags.
 */
using RALREVAN;
using RALREVAN.TK2D;
namespace Game
{
    public class SkipButtonManager : RALREVAN.GameComponent
    {
        private static SkipButtonManager s_instance;
        /// <summary>
        /// Every context other than Cinematic takes the else branches below, so TutorialTour uses
        /// the TownTour position settings and DirectorScriptRunner's skip flag.
        /// </summary>
        public enum Context
        {
            Cinematic = 0,
            TutorialTour = 1,
        }
        /// <summary>
        /// Null when no button exists; DoesSkipButtonExist and both slide loops test it.
        /// </summary>
        private RALREVAN.TK2D.Button m_pButton_Skip;
        private RALREVAN.TK2D.RALREVANText m_pText_Button_Skip;
        private tk2dSprite m_pSprite_CloseIcon;
        /// <summary>
        /// Written only by ShowSkipButton and read by HideSkipButton and OnClick_Skip, so a hide or
        /// a click follows the latest show.
        /// </summary>
        private SkipButtonManager.Context m_eContext;
        private bool m_bTransitioningIn = false;
        private bool m_bTransitioningOut = false;
        public SkipButtonManager()
        {
            SkipButtonManager.s_instance = this;
        }
        public void Shutdown()
        {
            this.StopAllTrackedCoroutines();
            // Text and icon go before the button that parents their content object. The fields are
            // passed by ref so the helper can clear them, and the null checks elsewhere rely on
            // that.
            RALREVAN.RALREVANEngine.SafeDestroy<RALREVAN.TK2D.RALREVANText>(ref this.m_pText_Button_Skip);
            RALREVAN.TK2D.MTLTK2D.SafeDestroy<tk2dSprite>(ref this.m_pSprite_CloseIcon);
            RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref this.m_pButton_Skip);
            this.m_bTransitioningIn = false;
            this.m_bTransitioningOut = false;
        }
        public bool DoesSkipButtonExist()
        {
            return this.m_pButton_Skip != null;
        }
        public bool IsSkipButtonTransitioningIn()
        {
            return this.m_bTransitioningIn;
        }
        public bool IsSkipButtonTransitioningOut()
        {
            return this.m_bTransitioningOut;
        }
        /// <summary>
        /// A coroutine, so nothing happens until the caller iterates it; the flag stays true until
        /// the slide ends.
        /// </summary>
        public System.Collections.IEnumerator ShowSkipButton(SkipButtonManager.Context eContext)
        {
            this.m_bTransitioningIn = true;
            this.m_eContext = eContext;
            UnityEngine.Vector2 vPos_Start;
            UnityEngine.Vector2 vPos_End;
            float fDepth;
            // Both branches use depth -1; only the tuning positions differ by context.
            if (this.m_eContext == SkipButtonManager.Context.Cinematic)
            {
                fDepth = -1f;
                vPos_Start = JSONData.Get.Tuning_Game.SkipButton.Pos_Button_Cinematic_OffScreen.V2;
                vPos_End = JSONData.Get.Tuning_Game.SkipButton.Pos_Button_Cinematic_OnScreen.V2;
            }
            else
            {
                fDepth = -1f;
                vPos_Start = JSONData.Get.Tuning_Game.SkipButton.Pos_Button_TownTour_OffScreen.V2;
                vPos_End = JSONData.Get.Tuning_Game.SkipButton.Pos_Button_TownTour_OnScreen.V2;
            }
            // Render layer 10 is pushed only around building the button, text, icon and animation,
            // and is popped before the slide starts.
            RALREVAN.TK2D.MTLTK2D.Get.PushRenderLayer(10);
            this.m_pButton_Skip = RALREVAN.TK2D.TK2DFactory.Get.CreateSlicedButton(
                    null,
                    JSONData.Get.Tuning_Game.SkipButton.ButtonConfig.Asset_Normal,
                    JSONData.Get.Tuning_Game.SkipButton.ButtonConfig.Asset_Pressed,
                    JSONData.Get.Tuning_Game.SkipButton.ButtonConfig.Borders,
                    tk2dBaseSprite.Anchor.MiddleCenter,
                    null, null, fDepth, null, null, null, null,
                    new System.Action<tk2dUIItem>(this.OnClick_Skip),
                    RALREVAN.TK2D.MTLTK2D.Get.ParentObject.transform);
            this.m_pButton_Skip.SetPositionXY(vPos_Start);
            this.m_pButton_Skip.SetDimensions(JSONData.Get.Tuning_Game.SkipButton.ButtonConfig.Size.V2);
            // Adds half the button height to two of the four touch extents and nothing to the
            // others; a button 80 high gains 40 on each of those two sides.
            this.m_pButton_Skip.SetTouchExtents(0f, 0.5f * JSONData.Get.Tuning_Game.SkipButton.ButtonConfig.Size.V2.y, 0f, 0.5f * JSONData.Get.Tuning_Game.SkipButton.ButtonConfig.Size.V2.y);
            // Text and icon hang off a separate content object, which is also the animation
            // target, so that animation moves the visuals and not the transform the slide drives.
            UnityEngine.GameObject pButtonContent = new UnityEngine.GameObject();
            pButtonContent.transform.SetParent(this.m_pButton_Skip.transform);
            pButtonContent.transform.SetPositionXY(0f, 0f);
            pButtonContent.transform.SetLocalDepth(0f);
            pButtonContent.transform.SetScaleXY(1f);
            this.m_pText_Button_Skip = new RALREVAN.TK2D.RALREVANText(JSONData.Get.Tuning_Game.SkipButton.ButtonTextConfig, -1f, pButtonContent.transform, 10, null, false, null);
            this.m_pSprite_CloseIcon = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, JSONData.Get.Tuning_Game.SkipButton.SpriteConfig_CloseIcon.Asset, -1f, pButtonContent.transform);
            this.m_pSprite_CloseIcon.SetPositionXY(JSONData.Get.Tuning_Game.SkipButton.SpriteConfig_CloseIcon.Pos.V2);
            if (JSONData.Get.Tuning_Game.SkipButton.ButtonConfig.AnimationContext != null)
            {
                this.m_pButton_Skip.RegisterAnimation(JSONData.Get.Tuning_Game.SkipButton.ButtonConfig.AnimationContext, pButtonContent.transform, false, false);
            }
            RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer();
            // Each frame advances the progressor by deltaTime, eases it with PositionOnParabola
            // and places the button between the start and end positions by the eased value.
            RALREVAN.Progressor_0to1 pProg = new RALREVAN.Progressor_0to1(JSONData.Get.Tuning_Game.SkipButton.Button_SlideIn_Duration);
            for (; ; )
            {
                // Updating before positioning means the frame on which Finished turns true still
                // applies its position before the loop breaks.
                pProg.Update(UnityEngine.Time.deltaTime);
                float fProgress = RALREVAN.Util.Math.PositionOnParabola(pProg.Progress, 0.8f, 1.1f);
                // HideSkipButtonImmediately or Shutdown can destroy the button mid-slide; the
                // check lets the loop run out its duration without touching it.
                if (this.m_pButton_Skip != null)
                {
                    this.m_pButton_Skip.SetPositionXY(RALREVAN.Util.Math.GetInterpolatedVectorPosition(vPos_Start, vPos_End, fProgress));
                }
                if (pProg.Finished)
                {
                    break;
                }
                yield return RALREVAN.CoroutineCaches.NextFrame;
            }
            this.m_bTransitioningIn = false;
            yield break;
        }
        /// <summary>
        /// Expects a button built by ShowSkipButton, since m_pButton_Skip is used before any null
        /// check.
        /// </summary>
        public System.Collections.IEnumerator HideSkipButton()
        {
            this.m_bTransitioningOut = true;
            // Disabling the collider first keeps further clicks from reaching OnClick_Skip while
            // the button leaves.
            this.m_pButton_Skip.DisableCollider();
            // Waits one end-of-frame at a time until any scale animation on the button stops.
            while (this.m_pButton_Skip != null && this.m_pButton_Skip.IsAnimatingScale())
            {
                yield return RALREVAN.CoroutineCaches.EndOfFrame;
            }
            UnityEngine.Vector2 vPos_Start;
            UnityEngine.Vector2 vPos_End;
            if (this.m_eContext == SkipButtonManager.Context.Cinematic)
            {
                vPos_Start = JSONData.Get.Tuning_Game.SkipButton.Pos_Button_Cinematic_OnScreen.V2;
                vPos_End = JSONData.Get.Tuning_Game.SkipButton.Pos_Button_Cinematic_OffScreen.V2;
            }
            else
            {
                vPos_Start = JSONData.Get.Tuning_Game.SkipButton.Pos_Button_TownTour_OnScreen.V2;
                vPos_End = JSONData.Get.Tuning_Game.SkipButton.Pos_Button_TownTour_OffScreen.V2;
            }
            RALREVAN.Progressor_0to1 pProg = new RALREVAN.Progressor_0to1(JSONData.Get.Tuning_Game.SkipButton.Button_SlideOut_Duration);
            for (; ; )
            {
                pProg.Update(UnityEngine.Time.deltaTime);
                // Mirrors the slide-in easing. With a linear blend, the position is lerp(on, off,
                // 1 − f(1 − p)), which equals lerp(off, on, f(1 − p)). So at p = 0.25 the button
                // sits where the slide-in had it at 0.75.
                float fProgress = 1f - RALREVAN.Util.Math.PositionOnParabola(1f - pProg.Progress, 0.8f, 1.1f);
                if (this.m_pButton_Skip != null)
                {
                    this.m_pButton_Skip.SetPositionXY(RALREVAN.Util.Math.GetInterpolatedVectorPosition(vPos_Start, vPos_End, fProgress));
                }
                if (pProg.Finished)
                {
                    break;
                }
                yield return RALREVAN.CoroutineCaches.NextFrame;
            }
            // Destruction waits until the slide finishes and uses the same order as Shutdown.
            RALREVAN.RALREVANEngine.SafeDestroy<RALREVAN.TK2D.RALREVANText>(ref this.m_pText_Button_Skip);
            RALREVAN.TK2D.MTLTK2D.SafeDestroy<tk2dSprite>(ref this.m_pSprite_CloseIcon);
            RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref this.m_pButton_Skip);
            this.m_bTransitioningOut = false;
            yield break;
        }
        /// <summary>
        /// A ShowSkipButton slide still running keeps looping, but its null check stops it from
        /// positioning the destroyed button.
        /// </summary>
        public void HideSkipButtonImmediately()
        {
            RALREVAN.RALREVANEngine.SafeDestroy<RALREVAN.TK2D.RALREVANText>(ref this.m_pText_Button_Skip);
            RALREVAN.TK2D.MTLTK2D.SafeDestroy<tk2dSprite>(ref this.m_pSprite_CloseIcon);
            RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref this.m_pButton_Skip);
            this.m_bTransitioningIn = false;
            this.m_bTransitioningOut = false;
        }
        private void OnClick_Skip(tk2dUIItem pItem)
        {
            // Cinematic clicks notify CinematicSystem; every other context sets
            // DirectorScriptRunner's SkipFlag.
            if (this.m_eContext == SkipButtonManager.Context.Cinematic)
            {
                CinematicSystem.Get.Notify_SkipButtonClicked();
            }
            else
            {
                DirectorScriptRunner.Get.SkipFlag = true;
            }
            // The hide runs on the engine's coroutine host, wrapped by TrackCoroutine.
            RALREVAN.RALREVANEngine.Get.StartCoroutine(base.TrackCoroutine(this.HideSkipButton(), string.Empty));
        }
        public static SkipButtonManager Get
        {
            get
            {
                return SkipButtonManager.s_instance;
            }
        }
        /// <summary>
        /// Clears Get when the collector finalizes this instance, only if Get still returns it.
        /// </summary>
        ~SkipButtonManager()
        {
            if (SkipButtonManager.s_instance == this)
            {
                SkipButtonManager.s_instance = null;
            }
        }
    }
}
