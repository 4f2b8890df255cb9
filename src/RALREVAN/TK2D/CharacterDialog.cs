/*
 * Builds a tk2d dialog box for a speaking character, animates it on and off screen, and types
 * dialog text into it. Show reads the tuning config, builds a parent → background → scale helper →
 * content object hierarchy with the sliced background sprite, the texts and the character sprites,
 * and then slides or scales the box into place. Dialog measures the text and grows the box if it
 * needs more lines than the layout allows. It then fades the text in character by character using
 * inline color tags, and afterwards shows a pulsing prompt. Hide sets m_bHiding, which makes the
 * typing and resize loops stop at their next frame, then animates the box out and destroys it.
 * Show must run first, because the other methods read m_pLayoutConfig and the objects it creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;

namespace RALREVAN.TK2D
{
    /// <summary>
    /// A View whose helper coroutines run on RALREVANEngine and are registered through
    /// TrackCoroutine, so that Destroy can stop them all with StopAllTrackedCoroutines.
    /// </summary>
    public class CharacterDialog : View
    {
        /// <summary>
        /// Show parses these names from a string with Enum.Parse, so the string must match a member
        /// name or Enum.Parse throws.
        /// </summary>
        public enum TransitionInType
        {
            SlideIn_FromLeft,
            SlideIn_FromRight,
            SlideIn_FromTop,
            SlideIn_FromBottom,
            ScaleIn_FromCenter,
        }

        /// <summary>
        /// Hide parses these names from a string with Enum.Parse, so the string must match a member
        /// name or Enum.Parse throws.
        /// </summary>
        public enum TransitionOutType
        {
            SlideOut_ToLeft,
            SlideOut_ToRight,
            SlideOut_ToTop,
            SlideOut_ToBottom,
            ScaleOut_ToCenter,
        }

        /// <summary>
        /// Pushed onto MTLTK2D while sprites and texts are created, so everything the dialog builds
        /// is created under this layer.
        /// </summary>
        private int m_iRenderLayer;
        private GameObject m_pGameObject_Parent;
        private GameObject m_pGameObject_Background;
        /// <summary>
        /// Placed at half the background size, so scaling it shrinks or grows the box around the
        /// box's centre rather than its corner.
        /// </summary>
        private GameObject m_pGameObject_Background_ScaleHelper;
        /// <summary>
        /// Offset back by minus half the size, so its children sit at the background's own origin
        /// while the scale helper is at scale 1.
        /// </summary>
        private GameObject m_pGameObject_ContentObject;
        private tk2dSlicedSprite m_pSprite_Background;
        private tk2dSprite m_pSprite_Character;
        private tk2dSprite m_pSprite_CharacterBackground;
        private RALREVANText m_pText_CharacterName;
        private RALREVANText m_pText_CharacterDialog;
        private RALREVANText m_pText_TapToContinue;
        private tk2dBaseSprite m_pSprite_Prompt;
        /// <summary>
        /// The pulsing prompt coroutine, kept so DisablePrompt can stop it.
        /// </summary>
        private IEnumerator m_pCoroutine_DialogDisplay;
        private string m_strMood;
        private string m_strCharacter;
        private string m_strLayout;
        /// <summary>
        /// Key into the config's Locations table; Show falls back to the layout name when no
        /// location is given.
        /// </summary>
        private string m_strLocation;
        /// <summary>
        /// The full expanded text of the current line, kept so an orientation rebuild can restore
        /// it. Hide sets it to null.
        /// </summary>
        private string m_strDialog;
        /// <summary>
        /// Read on every frame of the typing loop, so calling HurryDialog while a line is typing
        /// speeds it up from the next frame.
        /// </summary>
        private bool m_bHurryDialog;
        private bool m_bIsPromptEnabled;
        private bool m_bShowTapToContinueText;
        /// <summary>
        /// Set by Hide; Dialog and Handle_ResizeForDialog check it after each frame and exit, so
        /// they stop touching objects that Hide is about to destroy.
        /// </summary>
        private bool m_bHiding;
        private JSON_Tuning_TK2D.JSON_CharacterDialog m_pConfig;
        private JSON_Tuning_TK2D.JSON_CharacterDialog.JSON_LayoutConfig m_pLayoutConfig;
        /// <summary>
        /// Assigned only in Handle_ResizeForDialog, so it stays (0,0) until a line has overflowed
        /// the layout's line limit.
        /// </summary>
        private Vector2 m_vBackgroundSize_End;

        public CharacterDialog(int iRenderLayer)
        {
            m_iRenderLayer = iRenderLayer;
        }

        public int RenderLayer
        {
            get { return m_iRenderLayer; }
            set { m_iRenderLayer = value; }
        }

        protected string Character
        {
            get { return m_strCharacter; }
        }

        protected JSON_Tuning_TK2D.JSON_CharacterDialog Config
        {
            get { return m_pConfig; }
        }

        protected JSON_Tuning_TK2D.JSON_CharacterDialog.JSON_LayoutConfig LayoutConfig
        {
            get { return m_pLayoutConfig; }
        }

        protected GameObject ContentObject
        {
            get { return m_pGameObject_ContentObject; }
        }

        protected tk2dSlicedSprite Sprite_Background
        {
            get { return m_pSprite_Background; }
        }

        protected RALREVANText Text_CharacterDialog
        {
            get { return m_pText_CharacterDialog; }
        }

        /// <summary>
        /// Returns the size from the last resize, or (0,0) if no dialog line has needed extra
        /// height yet.
        /// </summary>
        public Vector2 GetDesiredBackgroundSize()
        {
            return m_vBackgroundSize_End;
        }

        /// <summary>
        /// Stores the request, builds the display, and then yields until the chosen in-transition
        /// finishes. Slide starts are just off screen on one axis and keep the destination's other
        /// coordinate. For example, with a screen 1024 wide, SlideIn_FromRight starts at x = 1024
        /// at the destination's y and slides only along x.
        /// </summary>
        public virtual IEnumerator Show(string strCharacter, string strMood, string strLayout, string strTransitionInType, bool bShowTapToContinueText, string strLocation = null)
        {
            m_strMood = strMood;
            m_strCharacter = strCharacter;
            m_strLayout = strLayout;

            m_bShowTapToContinueText = bShowTapToContinueText;
            // An empty or null location means the layout name is also used as the location key.
            m_strLocation = (!string.IsNullOrEmpty(strLocation)) ? strLocation : m_strLayout;

            m_pConfig = JSONData.Get.Tuning_TK2D.CharacterDialog;
            m_pLayoutConfig = m_pConfig.Layouts[m_strLayout];

            // Create all board objects.
            CreateDisplay();

            Vector2 vBackgroundSize = m_pLayoutConfig.Size_Background.V2;
            Vector2 vScreenSize = JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen_Landscape.V2;
            // Parsed after CreateDisplay, so a bad name throws with the display objects already
            // built.
            TransitionInType eTransitionInType = (TransitionInType)Enum.Parse(typeof(TransitionInType), strTransitionInType);
            Vector2 vEndPosition = GetBackgroundDestination();

            // Animate the display in based on the type supplied.
            if (eTransitionInType == TransitionInType.ScaleIn_FromCenter)
            {
                // The box is placed at its destination and collapsed to zero scale, so only the
                // scale animates, from 0 up to 1.
                m_pGameObject_Background.transform.SetPositionXY(vEndPosition);
                m_pGameObject_Background_ScaleHelper.transform.SetScaleXY(0, 0);
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ScaleDialog(m_pGameObject_Background_ScaleHelper.transform.GetScaleX(), 1, InspectorTuning.Get.CharacterDialogs.Curve_ScaleOut, InspectorTuning.Get.CharacterDialogs.Time_ScaleOut)));
            }
            else if (eTransitionInType == TransitionInType.SlideIn_FromLeft)
            {
                // Starts one background width left of zero, so for a 400-wide box x runs from -400
                // to the destination x.
                Vector2 vStartPosition = new Vector2(-vBackgroundSize.x, vEndPosition.y);
                m_pGameObject_Background.transform.SetPositionXY(vStartPosition);
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SlideDialog(vStartPosition, vEndPosition, InspectorTuning.Get.CharacterDialogs.Curve_SlideIn, InspectorTuning.Get.CharacterDialogs.Time_SlideIn)));
            }
            else if (eTransitionInType == TransitionInType.SlideIn_FromRight)
            {
                Vector2 vStartPosition = new Vector2(vScreenSize.x, vEndPosition.y);
                m_pGameObject_Background.transform.SetPositionXY(vStartPosition);
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SlideDialog(vStartPosition, vEndPosition, InspectorTuning.Get.CharacterDialogs.Curve_SlideIn, InspectorTuning.Get.CharacterDialogs.Time_SlideIn)));
            }
            else if (eTransitionInType == TransitionInType.SlideIn_FromTop)
            {
                // The same off-screen offset as the left case, applied on y using minus the
                // background height.
                Vector2 vStartPosition = new Vector2(vEndPosition.x, -vBackgroundSize.y);
                m_pGameObject_Background.transform.SetPositionXY(vStartPosition);
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SlideDialog(vStartPosition, vEndPosition, InspectorTuning.Get.CharacterDialogs.Curve_SlideIn, InspectorTuning.Get.CharacterDialogs.Time_SlideIn)));
            }
            else if (eTransitionInType == TransitionInType.SlideIn_FromBottom)
            {
                // Starts at the screen height on y, keeping the destination x.
                Vector2 vStartPosition = new Vector2(vEndPosition.x, vScreenSize.y);
                m_pGameObject_Background.transform.SetPositionXY(vStartPosition);
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SlideDialog(vStartPosition, vEndPosition, InspectorTuning.Get.CharacterDialogs.Curve_SlideIn, InspectorTuning.Get.CharacterDialogs.Time_SlideIn)));
            }

            yield break;
        }

        /// <summary>
        /// Animates the box out from its current position, then destroys all of its objects.
        /// m_bHiding is set first so that a Dialog or resize coroutine still running exits at its
        /// next frame.
        /// </summary>
        public virtual IEnumerator Hide(string strTransitionOutType)
        {
            m_bHiding = true;

            TransitionOutType eTransitionOutType = (TransitionOutType)Enum.Parse(typeof(TransitionOutType), strTransitionOutType);
            // Slides begin from the box's current local position, so a box that was moved after
            // Show leaves from where it actually is.
            Vector2 vStartPosition = m_pGameObject_Background.transform.GetLocalPositionXY();

            Vector2 vBackgroundSize = m_pLayoutConfig.Size_Background.V2;
            Vector2 vScreenSize = JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen_Landscape.V2;

            // Animate the display out based on the type supplied.
            if (eTransitionOutType == TransitionOutType.ScaleOut_ToCenter)
            {
                // Shrinks from whatever scale the helper has now down to zero.
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ScaleDialog(m_pGameObject_Background_ScaleHelper.transform.GetScaleX(), 0, InspectorTuning.Get.CharacterDialogs.Curve_ScaleOut, InspectorTuning.Get.CharacterDialogs.Time_ScaleOut)));
            }
            else if (eTransitionOutType == TransitionOutType.SlideOut_ToLeft)
            {
                // Each slide target keeps the start coordinate on the other axis; the off-screen
                // values mirror the ones Show uses.
                Vector2 vEndPosition = new Vector2(-vBackgroundSize.x, vStartPosition.y);
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SlideDialog(vStartPosition, vEndPosition, InspectorTuning.Get.CharacterDialogs.Curve_SlideOut, InspectorTuning.Get.CharacterDialogs.Time_SlideOut)));
            }
            else if (eTransitionOutType == TransitionOutType.SlideOut_ToRight)
            {
                Vector2 vEndPosition = new Vector2(vScreenSize.x, vStartPosition.y);
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SlideDialog(vStartPosition, vEndPosition, InspectorTuning.Get.CharacterDialogs.Curve_SlideOut, InspectorTuning.Get.CharacterDialogs.Time_SlideOut)));
            }
            else if (eTransitionOutType == TransitionOutType.SlideOut_ToTop)
            {
                Vector2 vEndPosition = new Vector2(vStartPosition.x, -vBackgroundSize.y);
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SlideDialog(vStartPosition, vEndPosition, InspectorTuning.Get.CharacterDialogs.Curve_SlideOut, InspectorTuning.Get.CharacterDialogs.Time_SlideOut)));
            }
            else if (eTransitionOutType == TransitionOutType.SlideOut_ToBottom)
            {
                Vector2 vEndPosition = new Vector2(vStartPosition.x, vScreenSize.y);
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SlideDialog(vStartPosition, vEndPosition, InspectorTuning.Get.CharacterDialogs.Curve_SlideOut, InspectorTuning.Get.CharacterDialogs.Time_SlideOut)));
            }

            // Runs only after the out-animation has completed, so the box stays visible while it
            // moves.
            Destroy();

            // Cleared so that a later orientation rebuild finds no text to restore.
            m_strDialog = null;

            yield break;
        }

        /// <summary>
        /// Types one line of dialog into the box, first growing the box if the text needs more
        /// lines than the layout allows. When typing ends it shows the prompt if the layout names a
        /// prompt asset. The visible length comes from total elapsed time multiplied by the current
        /// speed, so the loop needs no per-character state.
        /// </summary>
        public IEnumerator Dialog(string strDialog)
        {
            // Converts the text before measuring, so the height calculation sees the real line
            // breaks. A null argument throws inside Replace in the base GetTextOverride.
            m_strDialog = GetTextOverride(strDialog);

            // Removes the prompt left from the previous line before the new text starts appearing.
            DisablePrompt();

            // Returns -1 when the text fits within the allowed number of lines, so no resize
            // happens.
            float fExcessHeight = GetExcessDialogTextHeight();
            if (fExcessHeight > 0)
            {
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_ResizeForDialog(fExcessHeight, false)));
                // Hide may have started during the resize animation; typing into a box that is
                // being destroyed is skipped.
                if (m_bHiding)
                {
                    yield break;
                }
            }

            // Reset at the start of each line, so a HurryDialog call made before Dialog starts is
            // overwritten by the debug option.
            m_bHurryDialog = DebugOptions.Get.QuickDirectorScript;

            float fSpeed_CharPerSec_Normal = InspectorTuning.Get.CharacterDialogs.Speed_NormalText;
            float fSpeed_CharPerSec_Hurry = InspectorTuning.Get.CharacterDialogs.Speed_HurriedText;

            // Builds the tag that hides every character after the typing position. The tag is made
            // from Color.clear.
            StringBuilder pStringBuilder = RALREVAN.Util.Text.GetSharedStringBuilder();
            string strColor_Invisible = pStringBuilder.AppendFormat("<#{0}>", Color.clear.ToHex()).ToString();

            // Each character takes one character interval to fade in, so the newest character
            // reaches full alpha just as the next one starts to appear.
            float fTime_CharToFadeIn_Normal = 1.0f / fSpeed_CharPerSec_Normal;
            float fTime_CharToFadeIn_Hurry = 1.0f / fSpeed_CharPerSec_Hurry;

            // With an empty string, floor(fIndex) < 0 is false, so the loop ends after a single
            // frame.
            int iNumChar = m_strDialog.Length;
            float fIndex = 0;                              // The current render position in the string (can be a decimal value).
            int iIndex = 0;                             // The current render position in the string (to the character precision).
            float fElapsedTime = 0.0f;                         // The amount of time that has passed since the string began being displayed.

            do
            {
                string strDialog_Modified = m_strDialog;

                // Update the total amount of elpased time.
                fElapsedTime += RALREVANEngine.Get.DeltaTime;

                // Update the renderable string length (from left to right).
                fIndex = fElapsedTime * ((!m_bHurryDialog) ? fSpeed_CharPerSec_Normal : fSpeed_CharPerSec_Hurry);
                // Rounded up, so a character that has only partly started counts. iIndex is the
                // first position that is fully hidden.
                iIndex = Mathf.CeilToInt(fIndex);

                // Keeps the Insert call below within the string's bounds once typing has passed
                // the end of the text.
                if (iIndex > iNumChar)
                {
                    iIndex = iNumChar;
                }

                // Make all following text invisible.
                strDialog_Modified = strDialog_Modified.Insert(iIndex, strColor_Invisible);

                // Walks backwards from the typing position and inserts a black tag whose alpha
                // grows with how long each character has been showing. Inserting at lower indices
                // after higher ones keeps the earlier indices pointing into the unchanged prefix.
                // Example: at 20 chars/s and 0.12 s elapsed, iIndex is 3; index 3 has delay 0.15
                // and gets no tag; index 2 has delay 0.1 and alpha 0.02 / 0.05 = 0.4; index 1 has
                // alpha 1, which ends the walk.
                int iReverseIndex = iIndex;
                while (iReverseIndex >= 0)
                {
                    // A character's delay is its index divided by the current speed, that is, the
                    // time at which it starts fading in.
                    float fDelay = ((float)iReverseIndex / ((!m_bHurryDialog) ? fSpeed_CharPerSec_Normal : fSpeed_CharPerSec_Hurry));
                    if (fElapsedTime > fDelay)
                    {
                        float fTimeDiff = fElapsedTime - fDelay;

                        float fAlpha = Mathf.Min(1.0f, fTimeDiff / ((!m_bHurryDialog) ? fTime_CharToFadeIn_Normal : fTime_CharToFadeIn_Hurry));
                        Color pColor = Color.black;
                        pColor.a = fAlpha;

                        strDialog_Modified = strDialog_Modified.Insert(iReverseIndex, "<#" + pColor.ToHex() + ">");
                        // Earlier characters have smaller delays, so they are fully opaque as
                        // well, and the opaque tag already covers them up to the next inserted
                        // tag.
                        if (fAlpha == 1)
                        {
                            break;
                        }
                    }

                    iReverseIndex--;
                }

                m_pText_CharacterDialog.SetText(strDialog_Modified);

                // Waits one frame and then leaves at once if Hide started meanwhile.
                yield return CoroutineCaches.NextFrame;
                if (m_bHiding)
                {
                    yield break;
                }
            }
            while (Mathf.Floor(fIndex) < iNumChar);

            // Hurrying applies to one line only.
            m_bHurryDialog = false;

            if (!string.IsNullOrEmpty(m_pLayoutConfig.Asset_Prompt))
            {
                EnablePrompt();
            }
        }

        /// <summary>
        /// Replaces only the character sprite. The vignette background is recreated only when it is
        /// null, so it is kept across mood changes. m_strMood is not updated here.
        /// </summary>
        public IEnumerator MoodChange(string strMood)
        {
            MTLTK2D.SafeDestroy(ref m_pSprite_Character);
            CreateCharacterSprite(strMood);

            yield break;
        }

        /// <summary>
        /// The typing loop recomputes its position as total elapsed time multiplied by the speed,
        /// so switching jumps ahead. For example, 1 s at 20 chars/s followed by a hurried speed of
        /// 60 puts the position at 60 on the next frame.
        /// </summary>
        public void HurryDialog()
        {
            m_bHurryDialog = true;
        }

        /// <summary>
        /// Creates the prompt sprite as a child of the background sprite, places it just right of
        /// the end of the last dialog line, and starts its pulsing coroutine. The depth is relative
        /// to the background because the sprite is parented to it.
        /// </summary>
        public void EnablePrompt()
        {
            MTLTK2D.Get.PushRenderLayer(m_iRenderLayer);
            m_pSprite_Prompt = TK2DFactory.Get.CreateSprite(null, m_pLayoutConfig.Asset_Prompt, SpriteDepths.Get.Character_Dialog_Text - SpriteDepths.Get.Character_Dialog_Background, m_pSprite_Background.transform);
            MTLTK2D.Get.PopRenderLayer();

            // The middle-right point of the last line is added to the dialog text's position,
            // shifted by the layout's prompt offset.
            Vector2 vDialogPosition = m_pText_CharacterDialog.GetPositionXY();

            Vector2 vPromptOffset = GetPromptPosition();
            Vector2 vPrompt_WorldPosition = vDialogPosition + vPromptOffset + m_pLayoutConfig.Offset_Prompt.V2;
            m_pSprite_Prompt.SetPositionXY(vPrompt_WorldPosition);

            m_bIsPromptEnabled = true;
            m_pCoroutine_DialogDisplay = TrackCoroutine(Handle_PromptDisplay());
            RALREVANEngine.Get.StartCoroutine(m_pCoroutine_DialogDisplay);
        }

        /// <summary>
        /// Stops the pulsing coroutine before destroying the sprite it sets the alpha of, then
        /// clears the flag that keeps that loop running.
        /// </summary>
        public void DisablePrompt()
        {
            MTLTK2D.Get.SafeStopCoroutine(ref m_pCoroutine_DialogDisplay);
            MTLTK2D.SafeDestroy(ref m_pSprite_Prompt);
            m_bIsPromptEnabled = false;
        }

        /// <summary>
        /// Stops tracked coroutines first so none of them touch objects destroyed below, then
        /// removes the texts and sprites, then the game objects from child to parent.
        /// </summary>
        public override void Destroy()
        {
            StopAllTrackedCoroutines();

            DisablePrompt();

            RALREVANEngine.SafeDestroy(ref m_pText_TapToContinue);
            MTLTK2D.SafeDestroy(ref m_pSprite_Background);
            RALREVANEngine.SafeDestroy(ref m_pText_CharacterName);
            RALREVANEngine.SafeDestroy(ref m_pText_CharacterDialog);

            MTLTK2D.SafeDestroy(ref m_pSprite_CharacterBackground);
            MTLTK2D.SafeDestroy(ref m_pSprite_Character);

            MTLTK2D.SafeDestroy(ref m_pGameObject_Background_ScaleHelper);
            MTLTK2D.SafeDestroy(ref m_pGameObject_Background);
            MTLTK2D.SafeDestroy(ref m_pGameObject_Parent);

            base.Destroy();
        }

        /// <summary>
        /// Empties only the shown text; m_strDialog is kept for an orientation rebuild.
        /// </summary>
        public void ClearDialog()
        {
            m_pText_CharacterDialog.SetText(string.Empty);
        }

        /// <summary>
        /// Rebuilds the whole display for the new orientation and snaps it to its destination
        /// without any transition. If a line was being shown, its full text appears at once and the
        /// prompt is restored.
        /// </summary>
        public virtual void Notify_DeviceOrientationChanged()
        {
            Destroy();
            CreateDisplay();

            Vector2 vNewBackgroundPosition = GetBackgroundDestination();
            m_pGameObject_Background.transform.SetPositionXY(vNewBackgroundPosition);

            DisablePrompt();

            float fExcessHeight = GetExcessDialogTextHeight();
            if (fExcessHeight > 0)
            {
                // The instant path of Handle_ResizeForDialog never yields, so StartCoroutine runs
                // it to completion before the text is set below.
                RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_ResizeForDialog(fExcessHeight, true)));
            }

            if (!string.IsNullOrEmpty(m_strDialog))
            {
                m_pText_CharacterDialog.SetText(m_strDialog);
                m_bHurryDialog = false;

                if (!string.IsNullOrEmpty(m_pLayoutConfig.Asset_Prompt))
                {
                    EnablePrompt();
                }
            }
        }

        /// <summary>
        /// Hook for subclasses to rewrite dialog text. The base version turns each literal
        /// backslash-n pair into a newline character.
        /// </summary>
        protected virtual string GetTextOverride(string strDialogText)
        {
            strDialogText = strDialogText.Replace("\\n", "\n");
            return strDialogText;
        }

        /// <summary>
        /// The character sprite is created only when the layout gives Pos_Character, and the
        /// vignette background only when the layout gives Pos_CharacterBackground. Both are
        /// parented to the content object.
        /// </summary>
        protected virtual void CreateCharacterSprite(string strMood)
        {
            DirectorScriptCharacterSpec pSpec = DirectorScriptCharacterSpecManager.Get.GetDirectorScriptCharacterSpecs(m_strCharacter);
            if (m_pLayoutConfig.Pos_Character != null)
            {
                m_pSprite_Character = TK2DFactory.Get.CreateSprite(null, pSpec.GetMoodAsset(strMood), SpriteDepths.Get.Character_Dialog_Character, m_pGameObject_ContentObject.transform);
                m_pSprite_Character.SetPositionXY(m_pLayoutConfig.Pos_Character.V2);
            }

            if (m_pLayoutConfig.Pos_CharacterBackground != null && m_pSprite_CharacterBackground == null)
            {
                m_pSprite_CharacterBackground = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_VignetteBackground, SpriteDepths.Get.Character_Dialog_CharacterBackground, m_pGameObject_ContentObject.transform);
                m_pSprite_CharacterBackground.SetPositionXY(m_pLayoutConfig.Pos_CharacterBackground.V2);
            }
        }

        /// <summary>
        /// Grows the background by the excess height and moves the anchored texts so they keep
        /// their place relative to the resized box. The end values come from the layout config and
        /// not from the current state, so repeated resizes do not add up, while the start values
        /// come from the current state so the animation is continuous. For example, with an anchor
        /// vector y of 1 and an excess of 30, each text's end y is 30 below its layout position;
        /// with y of 0 the texts stay where they are.
        /// </summary>
        protected virtual IEnumerator Handle_ResizeForDialog(float fExcessTextHeight, bool bUpdateInstantly)
        {
            Vector2 vBackgroundDimensions_Start = m_pSprite_Background.GetDimensions();
            Vector2 vDialogOrigin_Start = m_pText_CharacterDialog.GetPositionXY();
            Vector2 vBackgroundAnchorPoint = Utility.GetVectorFromSpriteAnchor(m_pLayoutConfig.Anchor_Background);
            // Stored in a field so that GetDesiredBackgroundSize and
            // GetPositionOfBackgroundAfterDialogFinishes can report the final size even while the
            // animation is still running.
            m_vBackgroundSize_End = m_pLayoutConfig.Size_Background.V2;
            m_vBackgroundSize_End.y += fExcessTextHeight;
            Vector2 vDialogOrigin_End = m_pLayoutConfig.TextConfig_Dialog.Pos.V2;
            vDialogOrigin_End.y -= fExcessTextHeight * vBackgroundAnchorPoint.y;

            // The name and tap-to-continue texts are anchored to the background, so they are
            // shifted by the same amount as the dialog text when the box changes size.
            Vector2 vCharacterNameOrigin_Start = Vector2.zero;
            Vector2 vCharacterNameOrigin_End = Vector2.zero;
            if (m_pText_CharacterName != null)
            {
                vCharacterNameOrigin_Start = m_pText_CharacterName.GetPositionXY();
                vCharacterNameOrigin_End = m_pLayoutConfig.TextConfig_CharacterName.Pos.V2;
                vCharacterNameOrigin_End.y -= fExcessTextHeight * vBackgroundAnchorPoint.y;
            }

            Vector2 vTapToContinueOrigin_Start = Vector2.zero;
            Vector2 vTapToContinueOrigin_End = Vector2.zero;
            if (m_pText_TapToContinue != null)
            {
                vTapToContinueOrigin_Start = m_pText_TapToContinue.GetPositionXY();
                vTapToContinueOrigin_End = m_pLayoutConfig.TextConfig_TapToContinueText.Pos.V2;
                vTapToContinueOrigin_End.y -= fExcessTextHeight * vBackgroundAnchorPoint.y;
            }

            if (bUpdateInstantly)
            {
                m_pSprite_Background.SetDimensions(m_vBackgroundSize_End);
                m_pText_CharacterDialog.SetPositionXY(vDialogOrigin_End);
                if (m_pText_CharacterName != null)
                {
                    m_pText_CharacterName.SetPositionXY(vCharacterNameOrigin_End);
                }

                if (m_pText_TapToContinue != null)
                {
                    m_pText_TapToContinue.SetPositionXY(vTapToContinueOrigin_End);
                }
            }
            else
            {
                // The debug quick option shortens the resize to 0.1 s.
                float fTotalTime = (!DebugOptions.Get.QuickDirectorScript) ? m_pConfig.Time_ResizeBackground : 1.0f / 10.0f;
                Progressor_0to1 pProgressor = new Progressor_0to1(fTotalTime);

                do
                {
                    pProgressor.Update(RALREVANEngine.Get.DeltaTime);

                    Vector2 vBackgroundDimensions_Temp = RALREVAN.Util.Math.GetInterpolatedVectorPosition(vBackgroundDimensions_Start, m_vBackgroundSize_End, pProgressor.Progress, true);
                    Vector2 vDialogOrigin_Temp = RALREVAN.Util.Math.GetInterpolatedVectorPosition(vDialogOrigin_Start, vDialogOrigin_End, pProgressor.Progress, true);
                    m_pSprite_Background.SetDimensions(vBackgroundDimensions_Temp);
                    m_pText_CharacterDialog.SetPositionXY(vDialogOrigin_Temp);
                    if (m_pText_CharacterName != null)
                    {
                        Vector2 vCharacterNameOrigin_Temp = RALREVAN.Util.Math.GetInterpolatedVectorPosition(vCharacterNameOrigin_Start, vCharacterNameOrigin_End, pProgressor.Progress, true);
                        m_pText_CharacterName.SetPositionXY(vCharacterNameOrigin_Temp);
                    }

                    if (m_pText_TapToContinue != null)
                    {
                        Vector2 vTapToContinueOrigin_Temp = RALREVAN.Util.Math.GetInterpolatedVectorPosition(vTapToContinueOrigin_Start, vTapToContinueOrigin_End, pProgressor.Progress, true);
                        m_pText_TapToContinue.SetPositionXY(vTapToContinueOrigin_Temp);
                    }

                    yield return CoroutineCaches.NextFrame;
                    // Stops resizing if Hide started, because Hide will destroy these objects.
                    if (m_bHiding)
                    {
                        yield break;
                    }
                }
                while (!pProgressor.Finished);
            }
        }

        /// <summary>
        /// Builds the parent object at the origin, then the background, the texts and the character
        /// sprites, all while m_iRenderLayer is pushed. The background comes first because the
        /// texts are parented to m_pSprite_Background.
        /// </summary>
        protected virtual void CreateDisplay()
        {
            m_pGameObject_Parent = MTLTK2D.Get.CreateEmptyGameObject("Character Dialog", MTLTK2D.Get.ParentObject);
            m_pGameObject_Parent.transform.SetPositionXY(Vector2.zero);

            MTLTK2D.Get.PushRenderLayer(m_iRenderLayer);
            CreateBackground();
            CreateTextMesh_DisplayName();
            CreateCharacterSprite(m_strMood);
            CreateTextMesh_CharacterDialog();

            if (m_bShowTapToContinueText)
            {
                CreateTapToContinueText();
            }

            MTLTK2D.Get.PopRenderLayer();
        }

        /// <summary>
        /// Moves the background from the start position to the end position over fTime seconds,
        /// passing progress through the curve. The progressor is updated before its first use, so
        /// the first frame already shows one delta of movement, and the loop always runs at least
        /// one frame.
        /// </summary>
        private IEnumerator SlideDialog(Vector2 vStartPosition, Vector2 vEndPosition, AnimationCurve pCurve, float fTime)
        {
            m_pGameObject_Background.transform.SetPositionXY(vEndPosition);

            Progressor_0to1 pProg = new Progressor_0to1(fTime);
            do
            {
                pProg.Update(RALREVANEngine.Get.DeltaTime);

                float fCurveEvaluation = pCurve.Evaluate(pProg.Progress);
                m_pGameObject_Background.transform.SetPositionXY(RALREVAN.Util.Math.GetInterpolatedVectorPosition(vStartPosition, vEndPosition, fCurveEvaluation));

                yield return CoroutineCaches.NextFrame;
            }
            while (!pProg.Finished);
        }

        /// <summary>
        /// Applies a uniform X/Y scale to the scale helper, which pivots around the box centre
        /// because of the offsets set in CreateBackground.
        /// </summary>
        private IEnumerator ScaleDialog(float fStartScale, float fEndScale, AnimationCurve pCurve, float fTime)
        {
            Progressor_0to1 pProg = new Progressor_0to1(fTime);
            do
            {
                pProg.Update(RALREVANEngine.Get.DeltaTime);

                float fCurveEvaluation = pCurve.Evaluate(pProg.Progress);
                float fScale = RALREVAN.Util.Math.GetInterpolatedValue(fStartScale, fEndScale, fCurveEvaluation);
                m_pGameObject_Background_ScaleHelper.transform.SetScaleXY(fScale, fScale);

                yield return CoroutineCaches.NextFrame;
            }
            while (!pProg.Finished);
        }

        private Vector2 GetPromptPosition()
        {
            // The middle-right point of the last line, which EnablePrompt adds to the dialog text
            // position.
            return m_pText_CharacterDialog.GetPositionOfLine_Last(TextAlignmentOptions.MidlineRight);
        }

        /// <summary>
        /// Alpha is |sin(t)|, which repeats every π seconds: about 1 at 1.57 s and about 0 at 3.14
        /// s. The loop ends once DisablePrompt clears m_bIsPromptEnabled.
        /// </summary>
        private IEnumerator Handle_PromptDisplay()
        {
            float fElapsedTime = 0.0f;
            while (m_bIsPromptEnabled)
            {
                fElapsedTime += RALREVANEngine.Get.DeltaTime;
                float fAlpha = Mathf.Abs(Mathf.Sin(fElapsedTime));
                if (m_pSprite_Prompt != null)
                {
                    m_pSprite_Prompt.SetAlpha(fAlpha);
                }

                yield return CoroutineCaches.NextFrame;
            }
        }

        /// <summary>
        /// Converts the background's current global position from the layout anchor to eAnchor,
        /// using the final resized size. Example: anchor vectors (0,0) to (1,0) with a size of
        /// (400,200) add 400 to x. While no resize has happened the size is (0,0), so the current
        /// position is returned unchanged.
        /// </summary>
        public Vector2 GetPositionOfBackgroundAfterDialogFinishes(tk2dBaseSprite.Anchor eAnchor)
        {
            Vector2 vOldMeshAnchor = Utility.GetVectorFromSpriteAnchor(m_pLayoutConfig.Anchor_Background);
            Vector2 vNewMeshAnchor = Utility.GetVectorFromSpriteAnchor(eAnchor);
            Vector2 vGlobalBackgroundPosition = MTLTK2D.Get.GetGlobalPosition(m_pSprite_Background.transform);
            Vector2 vNew_BackgroundSize = m_vBackgroundSize_End;

            Vector2 vNewBackgroundPosition = vGlobalBackgroundPosition + (vNewMeshAnchor - vOldMeshAnchor).GetProduct(vNew_BackgroundSize);
            return vNewBackgroundPosition;
        }

        private void CreateBackground()
        {
            Vector2 vBackgroundSize = m_pLayoutConfig.Size_Background.V2;
            // Rounded so the scale pivot falls on whole units; a 400×250 box gives (200,125).
            Vector2 vHalfSize = new Vector2(Mathf.Round(0.5f * (vBackgroundSize.x)), Mathf.Round(0.5f * (vBackgroundSize.y)));

            // Offsets the sprite by its size multiplied by the AnchorWithinBackground vector, so
            // the box sits correctly inside the content object.
            Vector2 vBackgroundSpriteOffset = vBackgroundSize.GetProduct(Utility.GetVectorFromSpriteAnchor(m_pLayoutConfig.AnchorWithinBackground));

            m_pGameObject_Background = MTLTK2D.Get.CreateEmptyGameObject("Background", m_pGameObject_Parent);
            m_pGameObject_Background.transform.SetPositionXY(Vector2.zero);

            m_pGameObject_Background_ScaleHelper = MTLTK2D.Get.CreateEmptyGameObject("Background Scale Helper", m_pGameObject_Background);
            // The helper sits at +half and the content at -half, so the net offset is zero while
            // scaling pivots around the box centre.
            m_pGameObject_Background_ScaleHelper.transform.SetPositionXY(vHalfSize);
            m_pGameObject_ContentObject = MTLTK2D.Get.CreateEmptyGameObject("Content Object", m_pGameObject_Background_ScaleHelper);
            m_pGameObject_ContentObject.transform.SetPositionXY(-vHalfSize);

            m_pSprite_Background = TK2DFactory.Get.CreateSlicedSprite(null, m_pLayoutConfig.Asset_Background, m_pLayoutConfig.Borders_Background, SpriteDepths.Get.Character_Dialog_Background, m_pGameObject_ContentObject.transform);
            m_pSprite_Background.SetDimensions(vBackgroundSize);
            if (m_pLayoutConfig.Color_Background != null)
            {
                m_pSprite_Background.SetColor(m_pLayoutConfig.Color_Background.ToColor());
            }

            m_pSprite_Background.SetPositionXY(vBackgroundSpriteOffset);
            // The anchor is set after positioning; Handle_ResizeForDialog reads this same anchor
            // to decide how far to shift the texts.
            m_pSprite_Background.anchor = m_pLayoutConfig.Anchor_Background;
        }

        /// <summary>
        /// The character spec is looked up even when the layout has no name config; the name text
        /// is created only when that config exists.
        /// </summary>
        private void CreateTextMesh_DisplayName()
        {
            DirectorScriptCharacterSpec pSpec = DirectorScriptCharacterSpecManager.Get.GetDirectorScriptCharacterSpecs(m_strCharacter);
            string strDisplayName = pSpec.DisplayNameKey.LocalizeKey();

            if (m_pLayoutConfig.TextConfig_CharacterName != null)
            {
                m_pText_CharacterName = new RALREVANText(m_pLayoutConfig.TextConfig_CharacterName, SpriteDepths.Get.Character_Dialog_Text - SpriteDepths.Get.Character_Dialog_Background, m_pSprite_Background.transform, MTLTK2D.Get.CurrentRenderLayer, strDisplayName);
            }
        }

        private void CreateTextMesh_CharacterDialog()
        {
            m_pText_CharacterDialog = new RALREVANText(m_pLayoutConfig.TextConfig_Dialog, SpriteDepths.Get.Character_Dialog_Text - SpriteDepths.Get.Character_Dialog_Background, m_pSprite_Background.transform, MTLTK2D.Get.CurrentRenderLayer, string.Empty);
        }

        private float GetExcessDialogTextHeight()
        {
            m_pText_CharacterDialog.SetText(m_strDialog);
            float fTextHeight;

            List<string> pAllLines = m_pText_CharacterDialog.GetAllLines();
            int iNumLines = pAllLines.Count;

            int iMaxLinesBeforeExpanding = m_pLayoutConfig.DialogTextLinesAllowedBeforeResizing.Int;
            if (iNumLines > iMaxLinesBeforeExpanding)
            {
                string strExcess = string.Empty;
                for (int iLineNumber = iMaxLinesBeforeExpanding; iLineNumber < pAllLines.Count; iLineNumber++)
                {
                    strExcess += pAllLines[iLineNumber];
                }

                m_pText_CharacterDialog.SetText(strExcess);
                fTextHeight = m_pText_CharacterDialog.GetHeight();
            }
            else
            {
                fTextHeight = -1;
            }

            m_pText_CharacterDialog.SetText(string.Empty);

            return fTextHeight;
        }

        private void CreateTapToContinueText()
        {
            // Created with null text; only the text config from the layout is passed.
            m_pText_TapToContinue = new RALREVANText(m_pLayoutConfig.TextConfig_TapToContinueText, SpriteDepths.Get.Character_Dialog_Text - SpriteDepths.Get.Character_Dialog_Background, m_pSprite_Background.transform, MTLTK2D.Get.CurrentRenderLayer, null);
        }

        /// <summary>
        /// Looks up m_strLocation, which is the layout name when Show received no location, in the
        /// config's Locations table.
        /// </summary>
        private Vector2 GetBackgroundDestination()
        {
            return m_pConfig.Locations.TryGetValueOrReturnDefault(m_strLocation).V2;
        }
    }
}
