/*
 * Builds one row of the Achievements scrollable menu for a single Achievement: a sliced
 * background, the title and description for the current step, one icon per step, and a grid
 * showing the reward. Below the text, the row shows one of two displays. While the step is not yet
 * collectible it shows a progress bar with a "current/required" count. Once it is collectible it
 * shows a Collect button. Once the achievement is fully collected it shows neither. Refresh
 * re-reads the achievement and swaps displays, destroying the one no longer needed. The Collect
 * click spawns reward doobers, notifies the achievement and the menu, then refreshes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using RALREVAN.Util;
using RALREVAN.TK2D;

// Encapsulates an menu entry for the Achievements menu
namespace RALREVAN.WB {
    public class MenuEntry_Achievement : MenuEntry_Base {
        #region Data
        #region Constants
        /// <summary>
        /// Local depth values for this entry; the first five copy the base enum's numbers so base
        /// requests resolve to identical values, and every name after Border_Highlight continues
        /// counting upward from it.
        /// </summary>
        public enum LocalSpriteDepth {
            UNSPECIFIED = (int)MenuEntry_Base.LocalSpriteDepth.UNSPECIFIED,

            Text                                    = (int)MenuEntry_Base.LocalSpriteDepth.Text,
            Text_Outline                            = (int)MenuEntry_Base.LocalSpriteDepth.Text_Outline,
            Button                                  = (int)MenuEntry_Base.LocalSpriteDepth.Button,
            Content                                 = (int)MenuEntry_Base.LocalSpriteDepth.Content,
            Border_Highlight                        = (int)MenuEntry_Base.LocalSpriteDepth.Border_Highlight,
            Icons,
            ProgressBar_MinDepth,
            /// <summary>
            /// Keeps the five values above ProgressBar_MinDepth free of other names before
            /// Rectangle_Front; the progress bar is created with MinDepth as its base depth.
            /// </summary>
            ProgressBar_MaxDepth = ProgressBar_MinDepth + 5,
            Rectangle_Front,
            Rectangle_Mid,
            Rectangle_Back,
            Background,

            COUNT,
            LAST = COUNT - 1,
        }
        #endregion // Constants

        #region Variables
        /// <summary>
        /// Set once in the constructor and read by every display helper, Refresh and the Collect
        /// handler; exposed read-only through the Achievement property.
        /// </summary>
        private Achievement                         m_pAchievement = null;

        // Entry
        private tk2dSlicedSprite                    m_pBackground = null;
        
        private RALREVANText                             m_pText_Title = null;
        private RALREVANText                             m_pText_Description = null;

        // Progress
        private tk2dSprite                          m_pAchievement_Icon = null;
        private RALREVANText                             m_pText_Progress = null;
        private RALREVANText                             m_pText_Reward = null;
        private ProgressBar                         m_pProgressBar = null;
        private UIResourceCostList                  m_pResourceGrid_Reward = null;
        private Button                              m_pButton_Collect = null;
        private RALREVANText                             m_pText_Collect = null;
        /// <summary>
        /// Holds one sprite per achievement step in step order; Refresh indexes it by step number,
        /// so its count must stay equal to GetNumStepsTotal.
        /// </summary>
        private List<tk2dSprite>                    m_lst_pSprites_StepIcons = new List<tk2dSprite>();
        #endregion // Variables
        #endregion // Data

        #region Methods
        public MenuEntry_Achievement(ScrollableMenu pScrollableMenu, Achievement pAchievement)
        {
            // Stored before anything else because the helpers called later in this constructor
            // read m_pAchievement.
            m_pAchievement = pAchievement;
            // The menu's current entry count is passed as this entry's index.
            Create(pScrollableMenu, pScrollableMenu.ScrollableMenuConfig, pScrollableMenu.ContentObject, pScrollableMenu.Entries.Count);

            // Clears the base background; this entry draws its own sliced background from the
            // Achievements config instead.
            this.SetBackgroundAsset((string)null);

            //----------------------------------------
            // Bg
            var tk2d = TK2DFactory.Get;
            var json = JSONData.Get.Menus_WB.Achievements;

            var pSlicedSpriteConfig = json.Entry_Background;
            m_pBackground = tk2d.CreateSlicedSprite((string)null, pSlicedSpriteConfig.Asset, pSlicedSpriteConfig.Borders,
                                                    (float) LocalSpriteDepth.Background, this.ParentTransform);
            m_pBackground.SetDimensions(pSlicedSpriteConfig.Size.V2);
            m_pBackground.SetPositionXY(pSlicedSpriteConfig.Pos.V2);
            
            //----------------------------------------
            // Title
            {
                m_pText_Title = new RALREVANText(
                    jTextConfig       : json.TextConfig_Name,
                    fLocalDepth      : (float) LocalSpriteDepth.Text,
                    pParent  : this.ParentTransform,
                    iRenderLayer: MTLTK2D.Get.CurrentRenderLayer,                                           
                    strText           : pAchievement.GetLocalizedNameForCurrentStep());
            }

            //----------------------------------------
            // Description
            {
                m_pText_Description = new RALREVANText(
                    jTextConfig       : json.TextConfig_Description,
                    fLocalDepth      : (float) LocalSpriteDepth.Text,
                    pParent  : this.ParentTransform,
                    iRenderLayer: MTLTK2D.Get.CurrentRenderLayer,                                           
                    strText           : pAchievement.GetLocalizedDescriptionForCurrentStep());
            }

            // On the first build there is nothing to tear down, so only the create or refresh path
            // runs; a fully collected achievement gets no progress bar and no button.
            if (!m_pAchievement.HasBeenFullyCollected())
            {
                if (m_pAchievement.IsCollectible())
                {
                    CreateCollectibleDisplay();
                }
                else
                {
                    RefreshDefaultDisplay();
                }
            }

            //----------------------------------------
            // Achievement steps
            {
                // Step icon
                for (int i = 0; i < m_pAchievement.GetNumStepsTotal(); ++i)
                {
                    string strIconAsset;
                    {
                        // Steps below the collected-reward count show the complete asset. For
                        // example, with 3 steps and 1 collected, step 0 is complete and steps 1
                        // and 2 are incomplete. The JSON AchievementSteps array must have at least
                        // GetNumStepsTotal entries.
                        if (i < m_pAchievement.NumStepRewardsCollected)
                        {
                            strIconAsset = JSONData.Get.Menus_WB.Achievements.AchievementSteps[i].Asset_Complete;
                        }
                        else
                        {
                            strIconAsset = JSONData.Get.Menus_WB.Achievements.AchievementSteps[i].Asset_Incomplete;
                        }
                    }
                    // The same JSON step entry supplies the icon's position and a uniform X/Y
                    // scale.
                    var pJSONStep = JSONData.Get.Menus_WB.Achievements.AchievementSteps[i];


                    // Icon
                    var pStepIcon = tk2d.CreateSprite(null, strIconAsset, (float) LocalSpriteDepth.Icons, this.ParentTransform);
                    pStepIcon.SetPositionXY(pJSONStep.Pos_Icon.V2);
                    pStepIcon.SetScaleXY(pJSONStep.Scale, pJSONStep.Scale);

                    m_lst_pSprites_StepIcons.Add(pStepIcon);
                }
            }


            //----------------------------------------
            // Rewards
            var pReward = m_pAchievement.GetReward();

            // With no reward the grid is not created and m_pResourceGrid_Reward stays null;
            // SetAlpha checks for that.
            if (pReward != null)
            {
                m_pResourceGrid_Reward = new UIResourceCostList(
                    pResourceCollection: pReward,
                    pConfig          : JSONData.Get.Menus_WB.Achievements.ResourceGrid_Reward,
                    iDepth_Local     : (int) LocalSpriteDepth.Icons,
                    strIconContext   : "Achievement Reward Icon",
                    pParentTransform : this.ParentTransform
                    );
            }

            //----------------------------------------
            // Register
            pScrollableMenu.AddEntry(this);
        } // end Create()

        /// <summary>
        /// Maps each depth the base class asks for onto this entry's enum. The rectangle and
        /// background requests land on this entry's shifted values, past the icon and progress-bar
        /// range. Anything unlisted, such as UNSPECIFIED, falls back to Text.
        /// </summary>
        public override int ResolveLocalSpriteDepth(MenuEntry_Base.LocalSpriteDepth eLocalSpriteDepth)
        {
            switch (eLocalSpriteDepth)
            {
                case MenuEntry_Base.LocalSpriteDepth.Text:                         { return (int)LocalSpriteDepth.Text; } 
                case MenuEntry_Base.LocalSpriteDepth.Text_Outline:                 { return (int)LocalSpriteDepth.Text_Outline; } 
                case MenuEntry_Base.LocalSpriteDepth.Button:                       { return (int)LocalSpriteDepth.Button; } 
                case MenuEntry_Base.LocalSpriteDepth.Content:                      { return (int)LocalSpriteDepth.Content; } 
                case MenuEntry_Base.LocalSpriteDepth.Border_Highlight:             { return (int)LocalSpriteDepth.Border_Highlight; } 

                case MenuEntry_Base.LocalSpriteDepth.Rectangle_Front:              { return (int)LocalSpriteDepth.Rectangle_Front; }
                case MenuEntry_Base.LocalSpriteDepth.Rectangle_Mid:                { return (int)LocalSpriteDepth.Rectangle_Mid; }
                case MenuEntry_Base.LocalSpriteDepth.Rectangle_Back:               { return (int)LocalSpriteDepth.Rectangle_Back; }
                case MenuEntry_Base.LocalSpriteDepth.Background:                   { return (int)LocalSpriteDepth.Background; }

                default:                                            { return (int)LocalSpriteDepth.Text; }
            }
        }

        public Achievement Achievement
        {
            get
            {
                return m_pAchievement;
            }
        }

        #region Initialization
        #region Destruction
        /// <summary>
        /// Releases every owned piece and calls both display teardowns whatever state the entry is
        /// in. base.Destroy runs last.
        /// </summary>
        public override void Destroy()
        {
            RALREVANEngine.SafeDestroy(ref m_pResourceGrid_Reward);

            MTLTK2D.SafeDestroyAndClear(m_lst_pSprites_StepIcons);
            
            MTLTK2D.SafeDestroy(ref m_pBackground);

            RALREVANEngine.SafeDestroy(ref m_pText_Title);
            RALREVANEngine.SafeDestroy(ref m_pText_Description);
            
            RALREVANEngine.SafeDestroy(ref m_pText_Reward);

            DestroyDefaultDisplay();
            DestroyCollectibleDisplay();

            base.Destroy();
        }
        #endregion // Destruction
        #endregion // Initialization

        #region Refreshing
        /// <summary>
        /// Updates the texts and step icons in place on the sprites made by the constructor. It
        /// then moves to the right display, destroying the other one. The reward grid is always
        /// destroyed and rebuilt from a fresh GetReward, not updated.
        /// </summary>
        public override void Refresh()
        {
            m_pText_Title.SetText(       m_pAchievement.GetLocalizedNameForCurrentStep());
            m_pText_Description.SetText( m_pAchievement.GetLocalizedDescriptionForCurrentStep());

            for (int i = 0; i < m_pAchievement.GetNumStepsTotal(); ++i)
            {
                string strIconAsset;
                {
                    if (i < m_pAchievement.NumStepRewardsCollected)
                    {
                        strIconAsset = JSONData.Get.Menus_WB.Achievements.AchievementSteps[i].Asset_Complete;
                    }
                    else
                    {
                        strIconAsset = JSONData.Get.Menus_WB.Achievements.AchievementSteps[i].Asset_Incomplete;
                    }
                }

                // Re-points an existing sprite rather than creating one, relying on the list
                // holding a sprite for every step.
                m_lst_pSprites_StepIcons[i].SafeSetSprite(strIconAsset);
            }


            if (!m_pAchievement.HasBeenFullyCollected())
            {
                if (m_pAchievement.IsCollectible())
                {
                    DestroyDefaultDisplay();
                    // CreateCollectibleDisplay does nothing if the button already exists, so
                    // repeated refreshes in this state do not stack buttons.
                    CreateCollectibleDisplay();
                }
                else
                {
                    DestroyCollectibleDisplay();
                    // Updates the bar and count if they exist, otherwise builds them.
                    RefreshDefaultDisplay();
                }
            }
            else
            {
                DestroyDefaultDisplay();
                DestroyCollectibleDisplay();
            }
            RALREVANEngine.SafeDestroy(ref m_pResourceGrid_Reward);

            var pReward = m_pAchievement.GetReward();

            if (pReward != null)
            {
                m_pResourceGrid_Reward = new UIResourceCostList(
                    pResourceCollection: pReward,
                    pConfig          : JSONData.Get.Menus_WB.Achievements.ResourceGrid_Reward,
                    iDepth_Local     : (int) LocalSpriteDepth.Icons,
                    strIconContext   : "Achievement Reward Icon",
                    pParentTransform : this.ParentTransform
                    );
            }
        } // end Refresh()

        /// <summary>
        /// Applies one alpha to every piece this entry owns that currently exists. The null checks
        /// are needed because the displays and the reward grid come and go with the achievement's
        /// state. The step icons are not checked, since the constructor always fills that list.
        /// </summary>
        public override void SetAlpha(float fAlpha)
        {
            if (m_pProgressBar != null)
            {
                m_pProgressBar.SetAlpha(fAlpha);
            }

            if (m_pResourceGrid_Reward != null)
            {
                m_pResourceGrid_Reward.SetAlpha(fAlpha);
            }

            foreach (tk2dSprite pSprite in m_lst_pSprites_StepIcons)
            {
                pSprite.SetAlpha(fAlpha);
            }
            
            if (m_pBackground != null)
            {
                m_pBackground.SetAlpha(fAlpha);
            }
            
            if (m_pText_Title != null)
            {
                m_pText_Title.SetAlpha(fAlpha);
            }

            if (m_pText_Description != null)
            {
                m_pText_Description.SetAlpha(fAlpha);
            }
            
            if (m_pAchievement_Icon != null)
            {
                m_pAchievement_Icon.SetAlpha(fAlpha);
            }

            if (m_pText_Progress != null)
            {
                m_pText_Progress.SetAlpha(fAlpha);
            }

            if (m_pText_Reward != null)
            {
                m_pText_Reward.SetAlpha(fAlpha);
            }
            
            base.SetAlpha(fAlpha);
        }
        #endregion // Refreshing
        #endregion // Methods

        #region Events
        /// <summary>
        /// Collect handler. The reward doobers are spawned on the AlwaysOnTop render layer, and the Pop
        /// at the end must match the Push here.
        /// </summary>
        private void OnClick_Collect(tk2dUIItem pItem)
        {
            // Doobers created below spawn on this layer; the PopRenderLayer at the end restores
            // the previous layer.
            MTLTK2D.Get.PushRenderLayer((int)RenderLayer.AlwaysOnTop);


            // Play exchange for items
            {
                var pReward = m_pAchievement.GetReward();

                // One doober is spawned per resource code whose count is positive; zero or
                // negative counts spawn nothing.
                var resourceCodes = pReward.GetResourceCodes();

                foreach (string strResourceCode in resourceCodes)
                {
                    long lAmount = pReward.GetResourceCount(strResourceCode);

                    if (lAmount > 0)
                    {
                        ResourceDooberManager
                            .Get
                            .CreateResourceDooberAtScreenLocation(JSONData.Get.Menus_WB.Achievements.Pos_DooberStart.V2,
                                                                  strResourceCode,
                                                                  lAmount,
                                                                  "AchievementReward");
                    }
                }
                
            }
            
            
            // The achievement is told first so that the menu notification and the Refresh below
            // read the advanced step and collected count.
            m_pAchievement.Notify_CollectedStepReward();
            
            Menu_Achievements.Get.Notify_AchievementRewardCollected();

            // Only refreshes while the menu is visible.
            if (Menu_Achievements.Get.Showing)
            {
                Refresh();
            }
            
            MTLTK2D.Get.PopRenderLayer();
        }
        #endregion // Events

        #region Helper Functions

        /// <summary>
        /// Pairs actual progress with displayed progress: key 0 maps to the configured
        /// RatioForProgressBar_0 and key 1 maps to 1. SortedDictionary keeps the keys in ascending
        /// order. The progress bar receives this mapping right after it is created.
        /// </summary>
        private SortedDictionary<float, float> BuildDisplayRatioMapping()
        {
            var pReturnValue = new SortedDictionary<float, float>();

            pReturnValue[0f] = JSONData.Get.Menus_WB.Achievements.RatioForProgressBar_0;
            pReturnValue[1f] = 1f;

            return pReturnValue;
        }
        
        /// <summary>
        /// Computes a clamped fill ratio and a "current/required" label. For example, 3 of 10 gives
        /// 0.3 and "3/10", and 12 of 10 clamps to 1 but still reads "12/10". The division is done
        /// in float, so a required count of zero does not throw. The first call builds the whole
        /// default group; later calls only update the bar and the text.
        /// </summary>
        private void RefreshDefaultDisplay()
        {
            long lCurrent = m_pAchievement.GetCurrentNumberForCurrentStep();
            long lRequired = m_pAchievement.GetRequiredNumberForCurrentStep();

            float fPercentage = RALREVAN.Util.Math.GetClampedValue_0To1((float)lCurrent / (float)lRequired);
            string strText = String.Format("{0}/{1}", lCurrent, lRequired);
            
            // m_pProgressBar serves as the marker for the whole group; DestroyDefaultDisplay
            // clears all four fields together, so they are either all present or all null.
            if (m_pProgressBar == null)
            {
                var json = JSONData.Get.Menus_WB.Achievements;
                
                //----------------------------------------
                // Progress
                {
                    ProgressBar.ConfigData pConfigData = json.CompletionProgressBar;

                    // The bar starts at the computed ratio and is given ProgressBar_MinDepth as
                    // its base depth.
                    m_pProgressBar = new ProgressBar(this.ParentObject, pConfigData, (int)LocalSpriteDepth.ProgressBar_MinDepth, ProgressBar.Orientation.Right, fPercentage);
                    m_pProgressBar.SetBarColor(json.CompletionProgress_Color.ToColor());

                    m_pProgressBar.SetProgressToDisplayProgressMapping(this.BuildDisplayRatioMapping());


                    m_pText_Progress = new RALREVANText(
                        jTextConfig       : json.TextConfig_Progress,
                        fLocalDepth      : (float) LocalSpriteDepth.Text,
                        pParent  : this.ParentTransform,
                        iRenderLayer: MTLTK2D.Get.CurrentRenderLayer,
                        strText           : strText);


                    // Icon
                    m_pAchievement_Icon = TK2DFactory.Get.CreateSprite(null,
                                                                       json.Achievement_Icon_Asset,
                                                                       (float)LocalSpriteDepth.Icons,
                                                                       ParentTransform);
                    m_pAchievement_Icon.SetPositionXY(json.Achievement_Icon_Pos.V2);

                    // Text
                    m_pText_Reward = new RALREVANText(
                        jTextConfig       : json.TextConfig_RewardsLabel,
                        fLocalDepth      : (float) LocalSpriteDepth.Text,
                        pParent  : this.ParentTransform,
                        iRenderLayer: MTLTK2D.Get.CurrentRenderLayer,
                        strText           : null);
                        
                }
            }
            else
            {
                m_pProgressBar.SetProgress(fPercentage);
                m_pText_Progress.SetText(strText);
            }
        } // end RefreshDefaultDisplay()

        private void DestroyDefaultDisplay()
        {
            RALREVANEngine.SafeDestroy(ref m_pProgressBar);
            RALREVANEngine.SafeDestroy(ref m_pText_Progress);
            MTLTK2D.SafeDestroy(ref m_pAchievement_Icon);
            RALREVANEngine.SafeDestroy(ref m_pText_Reward);
        }

        
        /// <summary>
        /// Builds the Collect button and its label only when no button exists, so Refresh can call
        /// it on every pass.
        /// </summary>
        private void CreateCollectibleDisplay()
        {
            if (m_pButton_Collect == null)
            {
                //----------------------------------------
                // Create Button                                    
                {
                    var json = JSONData.Get.Menus_WB.Achievements;
                    var pButtonConfig = json.ButtonConfig_Collect;

                    // Only the click callback is set; it routes to OnClick_Collect.
                    m_pButton_Collect = TK2DFactory.Get.CreateSlicedButton
                    (strAtlasName           : null,
                     strTextureName_Normal  : pButtonConfig.Asset_Normal,
                     strTextureName_Pressed : pButtonConfig.Asset_Pressed,
                     borders                : json.Border_Collect,
                     eAnchor                : json.Anchor_Collect,
                     jTextConfig            : null,
                     strText                : null,
                     fDepth                 : (float)LocalSpriteDepth.Icons,
                     action_onTouchDown     : null,
                     action_onTouchMove     : null,
                     action_onTouchDragOver : null,
                     action_onTouchUp       : null,
                     action_onTouchClick    : OnClick_Collect,
                     pParentTransform       : this.ParentTransform,
                     bDisableAudioClip_OnClick: false);
                    

                    m_pButton_Collect.SetDimensions(json.Size_Collect.V2);
                    m_pButton_Collect.SetPositionXY(pButtonConfig.Pos.V2);
                    
                    m_pText_Collect = new RALREVANText
                    (jTextConfig        : json.TextConfig_Collect,
                     fLocalDepth       : (float)LocalSpriteDepth.Text,
                     pParent   : this.ParentTransform,
                     iRenderLayer: MTLTK2D.Get.CurrentRenderLayer,
                     strText            : null);

                    // Registers the label's transform under the button's "Default" animation so
                    // the label follows the button.
                    m_pButton_Collect.RegisterAnimation("Default", m_pText_Collect.transform, false, false);
                }
            }
        }

        
        /// <summary>
        /// Removes the Collect button and its label; Refresh calls it when the achievement is no
        /// longer collectible or is fully collected.
        /// </summary>
        private void DestroyCollectibleDisplay()
        {
            MTLTK2D.SafeDestroy(ref m_pButton_Collect);
            RALREVANEngine.SafeDestroy(ref m_pText_Collect);
        }
        #endregion // Helper Functions
    } // end class MenuEntry_Achievement
} // end namespace
