/*
 * Drives the HUD level bar: the player's level, an XP progress bar and optional XP texts, all laid
 * out from the HUD config. Create builds the objects and snaps the display once. UpdateXPDisplay
 * sets a new target XP on a lagged value, and each Update call moves the shown XP toward it. That
 * Update recomputes the level span, the bar ratio and the texts, then resizes the bar and an
 * invisible clickable button around the width of the current-XP text. A coroutine flag limits how
 * often the counting sound plays, and a progressor scales the root while the bar is pulsing.
 */
using System.Collections.Generic;

using UnityEngine;

using RALREVAN.TK2D;
using RALREVAN.Util;

using static RALREVAN.WB.JSON_Menus_WB;
using RALREVAN;

namespace RALREVAN.WB
{
    public class LevelBar: View
    {
        public enum LocalSpriteDepth
        {
            Level_Text,
            Level_Background,

            UserXPBar_Text,
            UserXPBar_Bar,
            UserXPBar_Button,
            UserXPBar_Background,
            UserXPBar_MinDepth,
            /// <summary>
            /// MaxDepth is pinned to 11, so 7 to 10 have no names, COUNT becomes 12 and LAST is an
            /// alias of 11. Only UserXPBar_MinDepth (6) is used here, as the button depth.
            /// </summary>
            UserXPBar_MaxDepth = 11,
            COUNT,
            LAST = UserXPBar_MaxDepth
        }
        /// <summary>
        /// Receives the lagged current XP and returns the progress passed straight to the bar.
        /// Unlike the computed ratio, this result is not clamped before SetProgress.
        /// </summary>
        public delegate float del_OverrideLevelBarRatio(long iCurrentXP);

        /// <summary>
        /// One of these clips is picked at random each time the counting sound is allowed to play.
        /// </summary>
        private static List<int> s_lst_iCountingSFX =
            new List<int> { AudioClipContexts.Get.CountingXP_01,
                            AudioClipContexts.Get.CountingXP_02,
                            AudioClipContexts.Get.CountingXP_03,
                            AudioClipContexts.Get.CountingXP_04 };

        private JSON_HUD m_jConfig;
        private GameObject m_pRootObject;
        private Button m_pButton_ClickableLevelBar;

        private tk2dSprite m_pSprite_Icon_UserLevel;

        private RALREVANText m_pText_XPRatio;
        private RALREVANText m_pText_UserLevel;
        private RALREVANText m_pText_CurrentXP;
        private RALREVANText m_pText_XPRemaining;

        private ProgressBar m_pProgressBar;

        /// <summary>
        /// The XP the bar actually shows. UpdateXPDisplay sets its true value, and Update moves
        /// LaggedValue toward it or snaps it there.
        /// </summary>
        private LaggedDouble m_lfXP_Current = new LaggedDouble();
        
        private bool m_bPulsing;
        /// <summary>
        /// Created anew each time PulseDisplay(true) is called. It is kept after pulsing is turned
        /// off so the current cycle can run to its end.
        /// </summary>
        private Progressor_0to1 m_pProg_Pulse;

        /// <summary>
        /// True for Time_BetweenXPCounting_SFX seconds after a counting sound starts, so Update
        /// does not start another one meanwhile.
        /// </summary>
        private bool m_bCurrentlyPlayingCountingSFX;

        private del_OverrideLevelBarRatio m_fnOverrideLevelBarRatio;

        /// <summary>
        /// Maps the character count of the current-XP string, commas included, to its measured
        /// width with every digit drawn as '8'. Each length is measured only once.
        /// </summary>
        private Dictionary<int, int> m_dct_iNumDigitsOrCommas_to_iTextWidth = 
            new Dictionary<int, int>(ValueComparers.s_IntCompare);

        public tk2dSprite UserLevelIcon { get { return m_pSprite_Icon_UserLevel; } }
        public GameObject RootObject { get { return m_pRootObject; } }

        public void Create(GameObject pRootObject, 
                           bool bShowDisplayLevel = true, 
                           bool bShowUserXPTextOnBar = true, 
                           bool bShowCurrentXP = true, 
                           bool bShowRemaining = true)
        {
            m_jConfig = JSONData.Get.Menus_WB.HUD;
            Vector2 pos_LevelBar = m_jConfig.Pos_LevelBar.V2;

            m_pRootObject = MTLTK2D.Get.CreateEmptyGameObject("LevelBar_Root", pRootObject);
            m_pRootObject.transform.SetPositionXY(pos_LevelBar);

            m_pProgressBar = new ProgressBar(m_pRootObject,
                                             m_jConfig.XPProgressBar,
                                             (int)SpriteDepths.Get.HUD_LevelBar_MinDepth + 5,
                                             ProgressBar.Orientation.Right,
                                             0.0f);
            // Places the ProgressBar transform at the background position minus the bar offset
            // minus half the bar size. For example, background (100,20), offset (4,0) and size
            // (80,10) give (56,15).
            m_pProgressBar.transform.SetPositionXY(m_jConfig.XPProgressBar.Pos_Background.V2 -
                                                   m_jConfig.XPProgressBar.Offset_Bar.V2 -
                                                   m_jConfig.XPProgressBar.Size_Bar.V2 / 2);

            // First set up the numbers
            if (m_jConfig.TextConfig_CurrentXP != null)
            {
                m_pText_CurrentXP = new RALREVANText(m_jConfig.TextConfig_CurrentXP,
                                                (int)SpriteDepths.Get.HUD_LevelBar_MinDepth + 2,
                                                m_pRootObject.transform,
                                                MTLTK2D.Get.CurrentRenderLayer);
            }

            // Then the UI background item
            m_pSprite_Icon_UserLevel = TK2DFactory.Get.CreateSprite(null,
                                                                    m_jConfig.UserLevelBackplate,
                                                                    (int)SpriteDepths.Get.HUD_LevelBar_MinDepth + 1,
                                                                    m_pRootObject.transform);

            m_pSprite_Icon_UserLevel.SetPositionXY(m_jConfig.Offset_Icon_UserLevel.V2);

            // Then set up the level number
            if (m_jConfig.TextConfig_UserLevel != null)
            {
                // Parented to the level icon rather than the root, so the level number follows the
                // icon when UpdateBarPositionAndSize moves it.
                m_pText_UserLevel = new RALREVANText(m_jConfig.TextConfig_UserLevel,
                                                (int)SpriteDepths.Get.HUD_LevelBar_MinDepth,
                                                m_pSprite_Icon_UserLevel.transform,
                                                MTLTK2D.Get.CurrentRenderLayer);
                m_pText_UserLevel.SetGlobalDepth((int)SpriteDepths.Get.HUD_LevelBar_MinDepth);
            }

            // Then set up the ratio
            if (m_jConfig.TextConfig_XPRatio != null)
            {
                m_pText_XPRatio = new RALREVANText(m_jConfig.TextConfig_XPRatio,
                                              (int)SpriteDepths.Get.HUD_LevelBar_MinDepth + 2,
                                              m_pRootObject.transform,
                                              MTLTK2D.Get.CurrentRenderLayer);
            }

            // Then the remaining xp
            if (m_jConfig.TextConfig_XPRemaining != null)
            {
                m_pText_XPRemaining = new RALREVANText(m_jConfig.TextConfig_XPRemaining,
                                                  (int)SpriteDepths.Get.HUD_LevelBar_MinDepth + 2,
                                                  m_pRootObject.transform,
                                                  MTLTK2D.Get.CurrentRenderLayer);
            }

            // Every text is optional in the config, and these setters skip any text that was not
            // built.
            SetShowDisplayLevel(bShowDisplayLevel);
            SetShowUserXPRatio(bShowUserXPTextOnBar);
            SetShowCurrentXP(bShowCurrentXP);
            SetShowRemaining(bShowRemaining);

            // Built with an empty label and zero size. UpdateXPButtonPositionAndSize gives it its
            // real place and size. It hangs off the outer pRootObject, not m_pRootObject, which is
            // why that method adds the bar root's local position.
            m_pButton_ClickableLevelBar = StandardWidgets.Get.CreateSlicedButton(string.Empty,
                                                                            (int)LocalSpriteDepth.UserXPBar_MinDepth,
                                                                            null,
                                                                            OnClick_LevelBar,
                                                                            pRootObject.transform,
                                                                            tk2dBaseSprite.Anchor.UpperLeft,
                                                                            Vector2.zero,
                                                                            Vector2.zero);

            // Fully transparent, so the button only supplies a clickable collider over the bar.
            // SetAlpha never touches it.
            m_pButton_ClickableLevelBar.SetAlpha(0.0f);

            m_pButton_ClickableLevelBar.RegisterAnimation("Default", 
                                                          m_pRootObject.transform,
                                                          false,
                                                          false);

            // Forced and caught up, so the first display is exact, the ratio mapping is built, and
            // no counting sound plays.
            Update(0, true, true);
        }
        public override void Destroy()
        {
            // Stops the counting-sound coroutine before its owner's objects go away.
            this.StopAllTrackedCoroutines();

            // The level text is a child of the icon sprite, so it is released before the icon. The
            // root is released last, after everything parented under it.
            RALREVANEngine.SafeDestroy(ref m_pText_UserLevel);
            MTLTK2D.SafeDestroy(ref m_pSprite_Icon_UserLevel);
            MTLTK2D.SafeDestroy(ref m_pButton_ClickableLevelBar);

            RALREVANEngine.SafeDestroy(ref m_pText_CurrentXP);
            RALREVANEngine.SafeDestroy(ref m_pText_XPRemaining);
            RALREVANEngine.SafeDestroy(ref m_pText_XPRatio);

            RALREVANEngine.SafeDestroy(ref m_pProgressBar);

            RALREVANEngine.SafeDestroy(ref m_pRootObject);

            base.Destroy();
        }
        /// <summary>
        /// Each part may be null because its config entry was absent. The clickable button is left
        /// out on purpose, so it stays invisible.
        /// </summary>
        public void SetAlpha(float fAlpha)
        {
            if (m_pText_XPRatio != null)
            {
                m_pText_XPRatio.SetAlpha(fAlpha);
            }
            if (m_pProgressBar != null)
            {
                m_pProgressBar.SetAlpha(fAlpha);
            }
            if (m_pText_CurrentXP != null)
            {
                m_pText_CurrentXP.SetAlpha(fAlpha);
            }
            if (m_pText_UserLevel != null)
            {
                m_pText_UserLevel.SetAlpha(fAlpha);
            }
            if (m_pText_XPRemaining != null)
            {
                m_pText_XPRemaining.SetAlpha(fAlpha);
            }

            if (m_pSprite_Icon_UserLevel != null)
            {
                m_pSprite_Icon_UserLevel.SetAlpha(fAlpha);
            }
        }
        /// <summary>
        /// Outside a forced call, the XP block only runs while the lagged XP is still moving. The
        /// pulse block below runs independently of it.
        /// </summary>
        public void Update(float fDeltaTime, 
                           bool bForceUpdate = false,
                           bool bCatchUpImmediately = false)
        {
            if (bForceUpdate || !m_lfXP_Current.IsCaughtUp())
            {
                // The level before advancing. It is compared with the level after advancing to
                // tell when the display crosses into a new level.
                int iCurrentLevel = LevelRequirementsManager.Get.GetLevelForExperience(
                    (long)m_lfXP_Current.LaggedValue, "xp");
                if (bCatchUpImmediately)
                {
                    m_lfXP_Current.CatchUp();
                }
                else
                {
                    m_lfXP_Current.Update(fDeltaTime);
                }
                long iCurrentXP = (long)m_lfXP_Current.LaggedValue;

                int iNewLevel = LevelRequirementsManager.Get.GetLevelForExperience(iCurrentXP, "xp");
                // The current level's XP span runs from its own threshold to the next level's
                // threshold. For example, with thresholds 1000 and 2500 and a shown XP of 1600,
                // the span is 1500, the numerator 600 and the ratio 0.4.
                long iNewLevelExperienceBegin =
                    LevelRequirementsManager.Get.GetExperienceRequiredForLevel(iNewLevel, "xp");
                long iNewLevelExperienceEnd =
                    LevelRequirementsManager.Get.GetExperienceRequiredForLevel(iNewLevel + 1, "xp");
                
                long iXPNeededAmountWithinLevel = iNewLevelExperienceEnd - iNewLevelExperienceBegin;
                long iXPRatioNumerator = iCurrentXP - iNewLevelExperienceBegin;

                // Only non-forced updates make noise, which includes UpdateXPDisplay calls that
                // only catch up immediately. At most one clip starts per throttle window.
                if (!bForceUpdate && !m_bCurrentlyPlayingCountingSFX)
                {
                    AudioManager.Get.PlayAudio(s_lst_iCountingSFX.GetRandomMember());
                    RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_WaitForCountingSFX(), string.Empty));
                }

                // The mapping depends only on the level's XP span, so it is rebuilt on a forced
                // update or a level change, and not on every step.
                if (bForceUpdate || iCurrentLevel != iNewLevel)
                {
                    m_pProgressBar.SetProgressToDisplayProgressMapping(
                        BuildDisplayRatioMapping(iXPNeededAmountWithinLevel));
                }

                if (m_fnOverrideLevelBarRatio != null)
                {
                    m_pProgressBar.SetProgress(m_fnOverrideLevelBarRatio(iCurrentXP));
                }
                else
                {
                    // The cast makes this float division rather than long division. The clamp
                    // keeps the value in 0..1 before the mapping is applied.
                    m_pProgressBar.SetProgress((iXPRatioNumerator / (float)iXPNeededAmountWithinLevel).GetClampedValue_0To1());
                }

                SetDisplayText(iNewLevel,
                               iCurrentXP,
                               iXPRatioNumerator,
                               iXPNeededAmountWithinLevel);

                // Resizing the background and bar to the text width only happens in expanding
                // layouts. The button is refitted every time because its width always follows the
                // text.
                if (m_jConfig.ExpandBasedOnCurrentXP)
                {
                    UpdateBarPositionAndSize();
                }
                UpdateXPButtonPositionAndSize();
            }

            // After pulsing is turned off, this keeps running until the last cycle finishes, so
            // the scale ends its curve instead of snapping. While pulsing, PulseDisplay has
            // already created the progressor.
            if (m_bPulsing || (m_pProg_Pulse != null && !m_pProg_Pulse.Finished))
            {
                m_pProg_Pulse.Update(fDeltaTime);
                m_pRootObject.transform.SetScaleXY(InspectorTuning.Get.GetCurve(m_jConfig.AnimationCurve_Pulse).Evaluate(m_pProg_Pulse.Progress));
                // Restarting a finished cycle is what makes the pulse loop for as long as
                // m_bPulsing stays true.
                if (m_pProg_Pulse.Finished && m_bPulsing)
                {
                    m_pProg_Pulse.Reset();
                }
            }
        }
        public void UpdateXPDisplay(bool bForceUpdate, bool bCatchUpImmediately)
        {
            // The target comes from LevelManager, ignoring pending doobers. The catch-up time is
            // chosen between the configured min and max times, scaled by how large the change is
            // against MinAmountForMaxTime.
            m_lfXP_Current.SetTrueValueAndFixedCatchupTime(LevelManager.Get.GetXP_IgnorePendingDoobers("xp"),
                                                           m_jConfig.ResourceUpdate_XP_MinTime,
                                                           m_jConfig.ResourceUpdate_XP_MaxTime,
                                                           m_jConfig.ResourceUpdate_XP_MinAmountForMaxTime);
            // Otherwise nothing is redrawn here, and later Update calls animate toward the new
            // value.
            if (bForceUpdate || bCatchUpImmediately)
            {
                Update(0, bForceUpdate, bCatchUpImmediately);
            }
        }
        public void SetShowDisplayLevel(bool bShowDisplayLevel)
        {
            if (m_pText_UserLevel != null)
            {
                m_pText_UserLevel.SetShow(bShowDisplayLevel);
            }
        }
        public void SetShowUserXPRatio(bool bShowUserXPRatio)
        {
            if (m_pText_XPRatio != null)
            {
                m_pText_XPRatio.SetShow(bShowUserXPRatio);
            }
        }
        public void SetShowCurrentXP(bool bShowCurrentXP)
        {
            if (m_pText_CurrentXP != null)
            {
                m_pText_CurrentXP.SetShow(bShowCurrentXP);
            }
        }
        public void SetShowRemaining(bool bShowRemaining)
        {
            if (m_pText_XPRemaining != null)
            {
                m_pText_XPRemaining.SetShow(bShowRemaining);
            }
        }
        public void EnableExperienceButton()
        {
            m_pButton_ClickableLevelBar.EnableCollider();
        }
        public void DisableExperienceButton()
        {
            m_pButton_ClickableLevelBar.DisableCollider();
        }
        /// <summary>
        /// Show and Hide also switch the collider, so a hidden bar cannot be clicked through the
        /// invisible button.
        /// </summary>
        public void Show()
        {
            m_pRootObject.Show();
            m_pButton_ClickableLevelBar.EnableCollider();
        }
        public void Hide()
        {
            m_pRootObject.Hide();
            m_pButton_ClickableLevelBar.DisableCollider();
        }
        public void PulseDisplay(bool bOn)
        {
            m_bPulsing = bOn;
            // Turning pulsing on always restarts from progress 0. Turning it off leaves the
            // existing progressor for Update to finish.
            if (m_bPulsing)
            {
                m_pProg_Pulse = new Progressor_0to1(m_jConfig.Time_Pulse);
            }
        }

        public bool IsCaughtUp()
        {
            return m_lfXP_Current.IsCaughtUp();
        }
        
        /// <summary>
        /// Passing null restores the computed within-level ratio on the next Update that redraws.
        /// </summary>
        public void SetBarOverrideRatioFunction(del_OverrideLevelBarRatio fnOverrideLevelBarRatio)
        {
            m_fnOverrideLevelBarRatio = fnOverrideLevelBarRatio;
        }

        // Private functions
        private void OnClick_LevelBar(tk2dUIItem pItem)
        {
            Menu_UserInfo_Visitor.Get.Create();
        }

        /// <summary>
        /// Gives ProgressBar three points that map real progress to shown progress: 0, the ratio
        /// worth 1 XP, and 1. With a 500 XP span the 1 XP point is 0.002. With MinBarWidth 20 and a
        /// max bar width of 200, that point shows 0.1, so even 1 XP already fills a visible part of
        /// the bar.
        /// </summary>
        private SortedDictionary<float, float> BuildDisplayRatioMapping(long iTotalXPWithinCurrentLevel)
        {
            SortedDictionary<float, float> sd_ret = new SortedDictionary<float, float>();

            if (m_jConfig.ExpandBasedOnCurrentXP)
            {
                sd_ret[0] = 0; // we match 0 to 0
                float fBarWidthAtMinXP = m_jConfig.MinBarWidth.Float / m_pProgressBar.GetMaxBarSize().x;
                float fRatioAtMinXP = 1.0f / iTotalXPWithinCurrentLevel;
                sd_ret[fRatioAtMinXP] = fBarWidthAtMinXP;
            }
            else
            {
                // Without expansion, the fill shown at 0 XP and at 1 XP comes straight from the
                // config.
                sd_ret[0] = m_jConfig.RatioForXPBar_0XP;
                float fRatioAtMinXP = 1.0f / iTotalXPWithinCurrentLevel;
                sd_ret[fRatioAtMinXP] = m_jConfig.RatioForXPBar_1XP;
            }
            // If the span is 1 XP, the 1 XP key is also 1.0, and this line overwrites it.
            sd_ret[1.0f] = 1.0f; // we match 1 to 1

            return sd_ret;
        }

        /// <summary>
        /// Returns 0 when there is no current-XP text or its string is empty.
        /// </summary>
        private float GetCurrentXPTextWidth()
        {
            if (m_pText_CurrentXP == null)
            {
                return 0;
            }
            string strCurrentXP = m_pText_CurrentXP.GetText();
            int iNumCharsInXPText = strCurrentXP.Length;
            int iCurrentXPTextWidth = m_dct_iNumDigitsOrCommas_to_iTextWidth.TryGetValueOrReturnDefault(iNumCharsInXPText);
            // A cached 0 means the length has not been measured yet. Measuring a same-length
            // string of '8's gives all numbers of that length one width, so the layout does not
            // shift as single digits change. For example, "12,345" is measured as "88,888".
            if (iNumCharsInXPText > 0 && iCurrentXPTextWidth == 0)
            {
                System.Text.StringBuilder stbNumbers = Text.GetSharedStringBuilder();
                stbNumbers.Append(strCurrentXP);

                for (int idxChar = 0; idxChar < iNumCharsInXPText; ++idxChar)
                {
                    if (stbNumbers[idxChar] != ',')
                    {
                        stbNumbers[idxChar] = '8'; // replace all numbers with '8'
                    }
                }

                // The text is swapped only to measure it and is put back two lines later. Any
                // reorder must keep the restore.
                m_pText_CurrentXP.SetText(stbNumbers.ToString());
                iCurrentXPTextWidth = Mathf.RoundToInt(m_pText_CurrentXP.GetWidth());
                m_dct_iNumDigitsOrCommas_to_iTextWidth[iNumCharsInXPText] = iCurrentXPTextWidth;
                m_pText_CurrentXP.SetText(strCurrentXP);
            }
            return iCurrentXPTextWidth;
        }
        /// <summary>
        /// For example, a text width of 60 with background extras 10 and 12 gives a background
        /// width of 82. Bar extras 8 and 8 plus an offset of |4| give a bar width of 80.
        /// </summary>
        private void UpdateBarPositionAndSize()
        {
            float fCurrentXPTextWidth = GetCurrentXPTextWidth();
            float fNewWidth_Background = fCurrentXPTextWidth
                                             + m_jConfig.ExtraWidth_Background_Left.Float 
                                                + m_jConfig.ExtraWidth_Background_Right.Float;
            float fNewWidth_Bar = fCurrentXPTextWidth
                                      + m_jConfig.ExtraWidth_Bar_Left.Float
                                        + m_jConfig.ExtraWidth_Bar_Right.Float
                                            + Mathf.Abs(m_jConfig.XPProgressBar.Offset_Bar.V2.x);
            Vector2 v2_NewBackgroundSize = new Vector2(fNewWidth_Background,
                                                       m_pProgressBar.GetBackgroundSize().y);
            Vector2 v2_NewBarSize = new Vector2(fNewWidth_Bar,
                                                m_pProgressBar.GetCurrentBarSize().y);
            m_pProgressBar.SetBackgroundAndBarSize(v2_NewBackgroundSize, v2_NewBarSize);
            // Moving the transform left by half the new background width keeps the background
            // centred on Pos_Background.x as it grows.
            m_pProgressBar.transform.SetPositionX(m_jConfig.XPProgressBar.Pos_Background.V2.x - 
                                                  m_pProgressBar.GetBackgroundSize().x / 2.0f);
            Vector2 v2_NewIconPos = m_jConfig.Offset_Icon_UserLevel.V2;
            // The icon moves left by half the text width and the remaining-XP text moves right by
            // the same amount. Both stay at the edges of the centred, widened bar, and both are
            // rounded to whole units.
            v2_NewIconPos.x -= fCurrentXPTextWidth / 2.0f;
            v2_NewIconPos = v2_NewIconPos.GetRoundedVector();
            m_pSprite_Icon_UserLevel.SetPositionXY(v2_NewIconPos);

            if (m_pText_XPRemaining != null)
            {
                float fRemainingPosX = m_jConfig.TextConfig_XPRemaining.Pos.V2.x + 
                                       fCurrentXPTextWidth / 2.0f;
                fRemainingPosX = Mathf.Round(fRemainingPosX);
                m_pText_XPRemaining.SetPositionX(fRemainingPosX);
            }
        }
        private void UpdateXPButtonPositionAndSize()
        {
            float fNumericalTextWidth = GetCurrentXPTextWidth();
            // The same width as the background gets in UpdateBarPositionAndSize, so the button
            // covers the grown background.
            float fNewWidth_Button = fNumericalTextWidth
                                         + m_jConfig.ExtraWidth_Background_Left.Float
                                         + m_jConfig.ExtraWidth_Background_Right.Float;
            Vector2 v2_IconHalfSize = m_pSprite_Icon_UserLevel.GetPositionXY()
                                          + m_pSprite_Icon_UserLevel.GetSize() * 0.5f;
    
            Vector2 v2_NormalizedButtonLowerLeftPosition = (m_pProgressBar.GetBackgroundPositionXY()
                                                                 - new Vector2(fNewWidth_Button, 0) * 0.5f);
            Vector2 v2_DiffOfIconTopRightToNormalizedLowerLeftButton = 
                v2_IconHalfSize - v2_NormalizedButtonLowerLeftPosition;
            Vector2 v2_ButtonPositionWithinRoot;
            Vector2 v2_ButtonSnappedDimensions;
            {
                Vector2 v2_IconSize = m_pSprite_Icon_UserLevel.GetSize();
                // The button width is this horizontal gap, taken as an absolute value, plus the
                // background-based width. Its height is always the bar height.
                v2_ButtonPositionWithinRoot = new Vector2(Mathf.Abs(v2_IconSize.x - v2_DiffOfIconTopRightToNormalizedLowerLeftButton.x),
                                                          0);
                v2_ButtonSnappedDimensions = new Vector2(v2_ButtonPositionWithinRoot.x + fNewWidth_Button,
                                                         m_pProgressBar.GetCurrentBarSize().y);
            }
            // The button lives under the outer root, so the bar root's local position is added to
            // work in the button's parent space.
            Vector2 v2_ButtonLocalPosition = m_pRootObject.transform.GetLocalPositionXY()
                                             + m_jConfig.Offset_Icon_UserLevel.V2;
            // Shifts left by half the text width, matching the icon shift in
            // UpdateBarPositionAndSize, and by half the icon's width. The vertical position
            // follows the progress bar, and the result is rounded.
            v2_ButtonLocalPosition.x -= fNumericalTextWidth * 0.5f + m_pSprite_Icon_UserLevel.GetSize().x * 0.5f;
            {
                Vector2 v2_LevelBarLocalPosition = m_pRootObject.transform.GetLocalPositionXY();
                v2_ButtonLocalPosition.y = v2_LevelBarLocalPosition.y + 
                                           m_pProgressBar.GetPositionXY().y;
                v2_ButtonLocalPosition = v2_ButtonLocalPosition.GetRoundedVector();
                m_pButton_ClickableLevelBar.SetPositionXY(v2_ButtonLocalPosition);
                m_pButton_ClickableLevelBar.SetDimensions(v2_ButtonSnappedDimensions);
            }
        }
        /// <summary>
        /// For example, level 7, current 12345, numerator 600 and denominator 1500 give the ratio
        /// "600 / 1,500". The remaining 900 goes through the abbreviated format, and the other
        /// numbers through the separator format.
        /// </summary>
        private void SetDisplayText(int iLevel, 
                                    long iUserXP_Current,
                                    long iUserXP_Numerator,
                                    long iUserXP_Denominator)
        {
            string strCurrentXP = Text.ConvertToStringWithDecimalSeparators(iUserXP_Current);
            string strNumerator = Text.ConvertToStringWithDecimalSeparators(iUserXP_Numerator);
            string strDenominator = Text.ConvertToStringWithDecimalSeparators(iUserXP_Denominator);
            string strRemaining = Text.GetAbbreviatedNumber(iUserXP_Denominator - iUserXP_Numerator);

            string strXP_Ratio = strNumerator + " / " + strDenominator;
            string strLevel = iLevel.ToString();

            if (m_pText_XPRatio != null)
            {
                m_pText_XPRatio.SetText(strXP_Ratio);
            }
            if (m_pText_CurrentXP != null)
            {
                m_pText_CurrentXP.SetText(strCurrentXP);
            }
            if (m_pText_XPRemaining != null)
            {
                m_pText_XPRemaining.SetText(strRemaining);
            }
            if (m_pText_UserLevel != null)
            {
                m_pText_UserLevel.SetText(strLevel);
            }
        }

        // IEnumerators
        private System.Collections.IEnumerator Handle_WaitForCountingSFX()
        {
            m_bCurrentlyPlayingCountingSFX = true;
            yield return new WaitForSeconds(m_jConfig.Time_BetweenXPCounting_SFX);
            m_bCurrentlyPlayingCountingSFX = false;
        }
    }
}
