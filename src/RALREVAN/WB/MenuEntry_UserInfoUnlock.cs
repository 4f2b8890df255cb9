/*
 * Builds the user info rows about progress: the XP bar for the current level, the rewards of the
 * next level, and the next landmark that can be restored. CanCreateEntryType lets the caller skip
 * the landmark row when none is available. FillEntry records the kind before building, because the
 * ribbon's text names depend on it. The reward and landmark rows share a ribbon made by
 * CreateRibbonWithText and parent their content to it. The landmark banner loads asynchronously:
 * FillEntry starts the load, a coroutine creates the sprite once the texture is ready, and Destroy
 * unloads the handle.
 */
namespace RALREVAN.WB
{
    using RALREVAN.TK2D;
    using RALREVAN.Util;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    using UnityEngine;

    public class MenuEntry_UserInfoUnlock : MenuEntry_UserInfoBase
    {
        private JSON_Menus_WB.JSON_HUD_UserInfo.JSON_TabData m_pConfig;
        /// <summary>
        /// Set by FillEntry before any building, so CreateRibbonWithText can add it to its text
        /// names.
        /// </summary>
        private EntryType m_eType;
        private tk2dSpriteFromTexture m_pSprite_LandmarkBanner;
        private UIResourceCostList m_pResources;
        /// <summary>
        /// XP gained within the current level and the XP span of that level, both measured from the
        /// XP required for the current level; only the XP bar row sets them.
        /// </summary>
        private long m_iXP_Denominator;
        private long m_iXP_Numerator;
        /// <summary>
        /// -1 means no banner load is held; Destroy unloads only when the value differs.
        /// </summary>
        private long m_lLandmarkBannerAssetHandle = -1L;
        private RALREVANText m_pText_Landmark;
        private ProgressBar m_pXPProgressBar;

        public MenuEntry_UserInfoUnlock(ScrollableMenu pScrollableMenu, JSON_Menus_WB.JSON_HUD_UserInfo.JSON_TabData pConfig) : base(pScrollableMenu)
        {
            this.m_pConfig = pConfig;
            pScrollableMenu.AddEntry(this);
        }

        /// <summary>
        /// Only NextLandmarkRestore can be refused, when no landmark is available at the current XP
        /// level; every other kind, END included, is allowed.
        /// </summary>
        public static bool CanCreateEntryType(EntryType eTabType)
        {
            switch (eTabType)
            {
                case EntryType.NextLevelResources:
                    return true;

                case EntryType.NextLandmarkRestore:
                {
                    int iXPLevel = LevelManager.Get.GetLevel("xp", false);
                    return (LandmarkSpecManager.Get.GetNextAvailableLandmark(iXPLevel) != null);
                }
            }
            return true;
        }

        public void FillEntry(EntryType eType)
        {
            // Stored first because the ribbon's text names read it.
            this.m_eType = eType;
            switch (eType)
            {
                case EntryType.XPBarDisplay:
                    this.FillEntryAsXPBarDisplay();
                    break;

                case EntryType.NextLevelResources:
                    this.FillEntryAsNextLevelResources();
                    break;

                case EntryType.NextLandmarkRestore:
                    this.FillEntryAsNextLevelLandmarkRestore();
                    break;

                default:
                    break;
            }
        }

        private void FillEntryAsNextLevelLandmarkRestore()
        {
            // Repeats the CanCreateEntryType lookup; if no landmark is found the row stays empty.
            int iXPLevel = LevelManager.Get.GetLevel("xp", false);
            LandmarkSpec pNextAvaibleLandmark = LandmarkSpecManager.Get.GetNextAvailableLandmark(iXPLevel);
            if (pNextAvaibleLandmark != null)
            {
                // The ribbon shows the XP required for the level at which the landmark unlocks.
                long iExperienceToLevelUp = LevelRequirementsManager.Get.GetExperienceRequiredForLevel(pNextAvaibleLandmark.LevelUnlocked, "xp");
                tk2dSprite pSpriteUnlockedBackground = this.CreateRibbonWithText(iExperienceToLevelUp);
                JSON_Menus_WB.JSON_HUD_UserInfo.JSON_TabData.JSON_UnlockedLandmark pUnlockedLandMark = this.m_pConfig.UnlockedLandmark;
                tk2dSprite sprite = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, pUnlockedLandMark.Asset_LockedBackground, -9f, pSpriteUnlockedBackground.transform);
                sprite.SetPositionXY(pUnlockedLandMark.Pos_LockedBackground.V2);
                Vector2 size = sprite.GetSize();
                // Scales the locked background from its native size to the configured size, e.g. a
                // 100x50 sprite with a 200x50 target gets scale (2, 1).
                Vector2 vBackgroundScale = new Vector2(pUnlockedLandMark.Size_LockedBackground.V2.x / size.x, pUnlockedLandMark.Size_LockedBackground.V2.y / size.y);
                sprite.SetScaleXY(vBackgroundScale);
                BuildingSpec pLandMarkBuilding = WorldObjectOrganizer.Get.GetLandmarkBuilding(pNextAvaibleLandmark.LandmarkID).Spec;
                RALREVANText.JSON_TextConfig pLandmarkTextConfig = this.m_pConfig.TextConfig_LandmarkTitle;
                this.m_pText_Landmark = new RALREVANText(pLandmarkTextConfig, -20f, pSpriteUnlockedBackground.transform, RALREVAN.TK2D.MTLTK2D.Get.CurrentRenderLayer, pLandMarkBuilding.GetDisplayName(), false, null);
                // The banner texture is looked up by the building's world object ID and loaded
                // from a runtime bundle; the handle is kept for the coroutine and for Destroy.
                ResourceLoadingManager.Get.BeginLoadingTextureFromRuntimeBundle(JSONData.Get.Menus_WB.FeatureTease.FeatureBackgrounds[pLandMarkBuilding.UniqueWorldObjectID], out this.m_lLandmarkBannerAssetHandle, string.Empty);
                // The banner sprite itself is created in Handle_ShowLandmarkBanner under the
                // ribbon, once the load has finished.
                RALREVANEngine.Get.StartCoroutine(base.TrackCoroutine(this.Handle_ShowLandmarkBanner(pSpriteUnlockedBackground.transform), string.Empty));
                this.AddSprite(sprite);
            }
        }

        private void FillEntryAsNextLevelResources()
        {
            // Rewards and required XP are those of the level after the current one, e.g. a player
            // at level 7 sees level 8.
            int iNextLevelXP = LevelManager.Get.GetLevel("xp", false) + 1;
            ResourceCollection rReward = LevelRewardsManager.Get.GetRewardsForLevelUp(iNextLevelXP, "xp");
            long iExperienceToLevelUp = LevelRequirementsManager.Get.GetExperienceRequiredForLevel(iNextLevelXP, "xp");
            tk2dSprite pSpriteUnlockedBackground = this.CreateRibbonWithText(iExperienceToLevelUp);
            ResourceCollection resources = null;
            if (rReward != null)
            {
                foreach (string id in rReward.GetResourceCodes())
                {
                    // Reward codes "sc" and "hc" are left out of the shown list; all other codes
                    // are copied with their counts.
                    if ((id != "sc") && (id != "hc"))
                    {
                        // Created lazily so it stays null when nothing qualifies, in which case no
                        // cost list is built.
                        if (resources == null)
                        {
                            resources = new ResourceCollection();
                        }
                        resources.SetResourceCount(id, rReward.GetResourceCount(id));
                    }
                }
                // Goods unlocked at that level are added too, with counts read from the same
                // reward collection; this step is only reached when rReward is not null.
                List<string> productionGoodsUnlockedForLevel = ProductionPipelineManager.Get.GetProductionGoodsUnlockedForLevel(iNextLevelXP);
                if (productionGoodsUnlockedForLevel != null)
                {
                    foreach (string strGood in productionGoodsUnlockedForLevel)
                    {
                        if (resources == null)
                        {
                            resources = new ResourceCollection();
                        }
                        resources.SetResourceCount(strGood, rReward.GetResourceCount(strGood));
                    }
                }
                if (resources != null)
                {
                    this.m_pResources = new UIResourceCostList(resources, this.m_pConfig.Resources, -6, "Level Up Reward Icon", pSpriteUnlockedBackground.transform, false, false, null, null, null, null, null, false, false);
                    // Each shown resource gets an Asset_New sprite at its icon's local position
                    // plus Pos_New, e.g. an icon at (40, 0) with offset (10, 12) gives (50, 12).
                    for (int i = 0; i < this.m_pResources.ResourceCostList.Count; i++)
                    {
                        UIResourceCost cost = this.m_pResources.ResourceCostList[i];
                        tk2dSprite sprite = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, this.m_pConfig.Asset_New, -5f, pSpriteUnlockedBackground.transform);
                        sprite.SetPositionXY(cost.Sprite_Icon.transform.GetLocalPositionXY() + this.m_pConfig.Pos_New.V2);
                        this.AddSprite(sprite);
                    }
                }
            }
        }

        private void FillEntryAsXPBarDisplay()
        {
            // This row places the ribbon sprite itself and does not add the Reach texts that
            // CreateRibbonWithText adds.
            tk2dSprite sprite = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, this.m_pConfig.Asset_RibbonEntryTitle, 20f, this.ParentTransform);
            sprite.SetPositionXY(this.m_pConfig.Pos_RibbonEntryTitles[base.ViewIndex].V2);
            this.AddSprite(sprite);
            base.SetText("Text_TownName", this.m_pConfig.TextConfig_TownName, GameLogic.Get.CurrentWorldName);
            base.SetText("Text_Title", this.m_pConfig.TextConfig_XPProgressTitle, this.m_pConfig.TextKey_XPProgressTitle.LocalizeKey());
            // The 3 passed here has the same value as ProgressBar_Min in this class's
            // LocalSpriteDepth.
            this.m_pXPProgressBar = new ProgressBar(this.ParentObject, this.m_pConfig.ProgressBarConfig, 3, ProgressBar.Orientation.Right, 0f);
            int iLevel = LevelManager.Get.GetLevel("xp", false);
            long iExperienceForLevel = LevelRequirementsManager.Get.GetExperienceRequiredForLevel(iLevel, "xp");
            // Both values are measured from the XP required for the current level, e.g. 1000
            // required now, 1500 for the next level and 1200 held give 200 of 500, a progress of
            // 0.4.
            this.m_iXP_Numerator = ResourceManager.Get.GetResourceCount("xp", false) - iExperienceForLevel;
            this.m_iXP_Denominator = LevelManager.Get.GetTotalXPForNextLevel("xp", false) - iExperienceForLevel;
            // BuildDisplayRatioMapping reads m_iXP_Denominator, so it must run after the line
            // above, and the mapping is set before the first SetProgress call.
            this.m_pXPProgressBar.SetProgressToDisplayProgressMapping(this.BuildDisplayRatioMapping());
            this.m_pXPProgressBar.SetProgress(((float) this.m_iXP_Numerator) / ((float) this.m_iXP_Denominator));
            string strNumerator = RALREVAN.Util.Text.GetAbbreviatedNumber(this.m_iXP_Numerator);
            string strDenominator = RALREVAN.Util.Text.GetAbbreviatedNumber(this.m_iXP_Denominator);
            // The localized text is a template whose <NUMERATOR> and <DENOMINATOR> placeholders
            // are replaced by the abbreviated values.
            StringBuilder sbProgressText = new StringBuilder(this.m_pConfig.TextKey_XPProgress.LocalizeKey());
            sbProgressText = sbProgressText.Replace("<NUMERATOR>", strNumerator);
            sbProgressText = sbProgressText.Replace("<DENOMINATOR>", strDenominator);
            base.SetText("Text_Progress", this.m_pConfig.TextConfig_XPProgress, sbProgressText.ToString());
            tk2dSprite pSpriteXPIcon = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, ResourceSpecManager.Get.GetAsset("xp", "User Info Progress Icon"), 2f, this.ParentTransform);
            pSpriteXPIcon.SetPositionXY(this.m_pConfig.Pos_XPIcon.V2);
        }

        private tk2dSprite CreateRibbonWithText(long iAmount)
        {
            // Ribbon and currency icon use depths 20 and 19, the values of Title_Background and
            // Icon_Currency in LocalSpriteDepth.
            tk2dSprite sprite = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, this.m_pConfig.Asset_RibbonEntryTitle, 20f, this.ParentTransform);
            sprite.SetPositionXY(this.m_pConfig.Pos_RibbonEntryTitles[base.ViewIndex].V2);
            tk2dSprite pSpriteCurrency = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, this.m_pConfig.Asset_TitleCurrency, 19f, this.ParentTransform);
            pSpriteCurrency.SetPositionXY(this.m_pConfig.Pos_TitleCurrency.V2);
            // Text names carry the kind, e.g. "Reach_NextLevelResources", so each kind's labels
            // get their own names.
            base.SetText("Reach_" + this.m_eType, this.m_pConfig.TextConfig_Reach, this.m_pConfig.TextKey_Reach.LocalizeKey());
            string abbreviatedNumber = RALREVAN.Util.Text.GetAbbreviatedNumber(iAmount);
            base.SetText("Reach_Amount_" + this.m_eType, this.m_pConfig.TextConfig_ReachAmount, abbreviatedNumber);
            base.SetText("ToUnlock_" + this.m_eType, this.m_pConfig.TextConfig_ToUnlock, this.m_pConfig.TextKey_ToUnlock.LocalizeKey());
            this.AddSprite(sprite);
            this.AddSprite(pSpriteCurrency);
            // Returned so the caller can parent its content to the ribbon.
            return sprite;
        }

        public override void Destroy()
        {
            MTLTK2D.SafeDestroy<tk2dSpriteFromTexture>(ref this.m_pSprite_LandmarkBanner);
            RALREVANEngine.SafeDestroy<ProgressBar>(ref this.m_pXPProgressBar);
            RALREVANEngine.SafeDestroy<RALREVANText>(ref this.m_pText_Landmark);
            RALREVANEngine.SafeDestroy<UIResourceCostList>(ref this.m_pResources);
            // The handle is reset after unloading so a second Destroy does not unload it again.
            if (this.m_lLandmarkBannerAssetHandle != -1L)
            {
                ResourceLoadingManager.Get.UnloadAsset(this.m_lLandmarkBannerAssetHandle);
                this.m_lLandmarkBannerAssetHandle = -1L;
            }
            base.Destroy();
        }

        private System.Collections.Generic.SortedDictionary<float, float> BuildDisplayRatioMapping()
        {
            // Maps actual progress to displayed progress at three points: 0, the share of a single
            // XP point, and 1; SortedDictionary keeps these keys in ascending order.
            SortedDictionary<float, float> dct_fProgress_to_fDisplayProgress = new SortedDictionary<float, float>();
            dct_fProgress_to_fDisplayProgress[0f] = this.m_pConfig.Ratio_DisplayProgress_0;
            // With a denominator of 500 this key is 0.002; with a denominator of 1 it equals 1,
            // and the next line overwrites its value with 1.
            float fSingleXPProgress = 1f / this.m_iXP_Denominator;
            dct_fProgress_to_fDisplayProgress[fSingleXPProgress] = this.m_pConfig.Ratio_DisplayProgress_1;
            dct_fProgress_to_fDisplayProgress[1f] = 1f;
            return dct_fProgress_to_fDisplayProgress;
        }

        private IEnumerator Handle_ShowLandmarkBanner(Transform pLandmarkBannerParent)
        {
            // Waits for the texture load started in FillEntryAsNextLevelLandmarkRestore before
            // reading the handle's asset.
            yield return RALREVANEngine.Get.StartCoroutine(base.TrackCoroutine(ResourceLoadingManager.Get.WaitForAssetToLoad(this.m_lLandmarkBannerAssetHandle), string.Empty));
            // Render layer 9 is pushed only around the sprite creation and popped right after, so
            // later sprites use the layer that was current before.
            MTLTK2D.Get.PushRenderLayer(9);
            Texture2D pTexture = ResourceLoadingManager.Get.GetAssetIfLoaded(this.m_lLandmarkBannerAssetHandle) as Texture2D;
            this.m_pSprite_LandmarkBanner = RALREVAN.TK2D.TK2DFactory.Get.CreateSpriteFromTexture(pTexture, -8f, pLandmarkBannerParent);
            this.m_pSprite_LandmarkBanner.SetPositionXY(this.m_pConfig.UnlockedLandmark.Pos_Background.V2);
            MTLTK2D.Get.PopRenderLayer();
            Vector2 vBannerSize = this.m_pSprite_LandmarkBanner.GetSize();
            // Same native-to-target scaling as the locked background, using the banner's
            // configured size.
            Vector2 vBannerScale = new Vector2(this.m_pConfig.UnlockedLandmark.Size_Background.V2.x / vBannerSize.x, this.m_pConfig.UnlockedLandmark.Size_Background.V2.y / vBannerSize.y);
            this.m_pSprite_LandmarkBanner.SetScaleXY(vBannerScale);
        }

        /// <summary>
        /// Maps the shared slots onto this class's wider numbering, leaving 3 to 8 and 11 to 20 for
        /// the progress bar, banners and resource layers listed in LocalSpriteDepth; any other
        /// value yields 0.
        /// </summary>
        public override int ResolveLocalSpriteDepth(MenuEntry_Base.LocalSpriteDepth eLocalSpriteDepth)
        {
            switch (eLocalSpriteDepth)
            {
                case MenuEntry_Base.LocalSpriteDepth.Text:
                    return 0;

                case MenuEntry_Base.LocalSpriteDepth.Text_Outline:
                    return 1;

                case MenuEntry_Base.LocalSpriteDepth.Button:
                    return 2;

                case MenuEntry_Base.LocalSpriteDepth.Content:
                    return 9;

                case MenuEntry_Base.LocalSpriteDepth.Border_Highlight:
                    return 10;

                case MenuEntry_Base.LocalSpriteDepth.Rectangle_Front:
                    return 21;

                case MenuEntry_Base.LocalSpriteDepth.Rectangle_Mid:
                    return 22;

                case MenuEntry_Base.LocalSpriteDepth.Rectangle_Back:
                    return 23;

                case MenuEntry_Base.LocalSpriteDepth.Background:
                    return 24;
            }
            return 0;
        }

        /// <summary>
        /// FillEntry has no case for END and builds nothing for it.
        /// </summary>
        public enum EntryType
        {
            XPBarDisplay,
            NextLevelResources,
            NextLandmarkRestore,
            END
        }

        public enum LocalSpriteDepth
        {
            UNSPECIFIED = -1,
            Text = 0,
            Text_Outline = 1,
            Button = 2,
            ProgressBar_Min = 3,
            ProgressBar_Max = 8,
            Content = 9,
            Border_Highlight = 10,
            LockedBanner = 11,
            Banner = 12,
            ResourceIcon_New = 13,
            Resources_Min = 14,
            Resources_Max = 17,
            ResourceIcon_Background = 18,
            Icon_Currency = 19,
            Title_Background = 20,
            Rectangle_Front = 21,
            Rectangle_Mid = 22,
            Rectangle_Back = 23,
            Background = 24,
            COUNT = 25,
            LAST = 24
        }
    }
}
