/*
 * Builds and runs a level-up popup. Create gathers the rewards for the new level and splits them
 * into item rewards and at most one currency reward. CreateDisplay then lays out the title, the
 * level or XP amount, both reward grids and the accept button, and OpenImpl animates the amount in
 * and swaps the music. Handle_DooberPresentation turns each reward into a flying doober and only
 * finishes once Notify_DooberDestroyed has removed every doober from m_lst_pDoobers. Create must
 * run before the presentation, because the reward collections, the grids and the per-icon sprite
 * lists it fills are shared by index with the doober code.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using RALREVAN.TK2D;
using RALREVAN.Util;

namespace RALREVAN.WB
{
    public class Menu_LevelUp : Menu_Base
    {
        /// <summary>
        /// Menu-local depth slots. Each entry is written as the previous slot plus one, so the
        /// entries from NewIcons to Background take the consecutive values 31 to 47.
        /// </summary>
        public enum LocalSpriteDepth
        {
            /// <summary>
            /// Used by the "new" badge sprites in CreateDisplay.
            /// </summary>
            UNSPECIFIED = -1,

            ResourceDetails_Min     = 0,
            /// <summary>
            /// Evaluates to 17, so the range covers the 18 slots 0 through 17.
            /// </summary>
            ResourceDetails_Max     = 0   + 17,

            Scroller_Min            = 18,
            /// <summary>
            /// Evaluates to 30, so the scroller range is 18 through 30 and NewIcons starts right
            /// after it at 31.
            /// </summary>
            Scroller_Max            = 18  + 12,

            NewIcons                = 30  + 1,

            ResourceDisplay_Min     = 31  + 1,
            ResourceDisplay_Max     = 31  + 4,

            ResourceIcon_Background = 35  + 1,

            LevelTitleIcon          = 36  + 1,

            LevelIcon               = 37  + 1,

            ButtonDecal             = 38  + 1,
            Button                  = 39  + 1,

            Text                    = 40  + 1,
            Text_Outline            = 41  + 1,

            Rectangle_Front         = 42  + 1,
            Rectangle_Mid           = 43  + 1,
            Rectangle_Back          = 44  + 1,

            TitleBackground         = 45  + 1,
            Background              = 46  + 1,

            /// <summary>
            /// Evaluates to 57, which leaves values 48 to 56 unused between Background and this
            /// slot.
            /// </summary>
            BackgroundEffect        = 56  + 1,

            /// <summary>
            /// Implicitly 58, one past BackgroundEffect, so LAST equals 57.
            /// </summary>
            COUNT,
            LAST                    = COUNT - 1
        }

        //--------------------------------------------------------------------------
        private static Menu_LevelUp s_instance = null;
        /// <summary>
        /// Refers to the most recently constructed instance, or null after the finalizer of that
        /// same instance has run.
        /// </summary>
        public static Menu_LevelUp  Get        { get {return s_instance;} }

        //--------------------------------------------------------------------------
        public Menu_LevelUp()
        {
            // Each new instance overwrites the static reference, so the latest one wins.
            s_instance = this;
        }

        //--------------------------------------------------------------------------
        public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
        {
            // Translates the shared base-menu depth names into this menu's slot values; only these
            // ten names have a mapping.
            switch (eLocalSpriteDepth)
            {
                case Menu_Base.LocalSpriteDepth.Scroller_Min:    return (int)LocalSpriteDepth.Scroller_Min;
                case Menu_Base.LocalSpriteDepth.Scroller_Max:    return (int)LocalSpriteDepth.Scroller_Max;
                case Menu_Base.LocalSpriteDepth.ButtonDecal:     return (int)LocalSpriteDepth.ButtonDecal;
                case Menu_Base.LocalSpriteDepth.Button:          return (int)LocalSpriteDepth.Button;
                case Menu_Base.LocalSpriteDepth.Text:            return (int)LocalSpriteDepth.Text;
                case Menu_Base.LocalSpriteDepth.Text_Outline:    return (int)LocalSpriteDepth.Text_Outline;
                case Menu_Base.LocalSpriteDepth.Rectangle_Front: return (int)LocalSpriteDepth.Rectangle_Front;
                case Menu_Base.LocalSpriteDepth.Rectangle_Mid:   return (int)LocalSpriteDepth.Rectangle_Mid;
                case Menu_Base.LocalSpriteDepth.Rectangle_Back:  return (int)LocalSpriteDepth.Rectangle_Back;
                case Menu_Base.LocalSpriteDepth.Background:      return (int)LocalSpriteDepth.Background;
            }

            // Any other base value falls back to 0, which is the same slot as ResourceDetails_Min.
            return 0;
        }

        //--------------------------------------------------------------------------
        ~Menu_LevelUp()
        {
            // Clears the static reference only if it still points at this object, so collecting an
            // older instance cannot wipe a newer one.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        //--------------------------------------------------------------------------
        public int CurrentLevel { get { return m_iLevel; } }

        //==========================================================================
        public virtual void Create(int iLevel, string strXPResourceCode)
        {
            // Tears down any earlier popup first. This also resets the world-music flag, stops
            // tracked coroutines and clears both reward collections before they are rebuilt.
            Destroy();

            // This push is paired with the pop at the end of the method, and CreateDisplay nests a
            // second push and pop of the same layer inside it.
            MTLTK2D.Get.PushRenderLayer(9);

            m_iLevel = iLevel;
            m_strXPResourceCode = strXPResourceCode;

            m_pConfig = JSONData.Get.Menus_WB.LevelUp;

            // The rewards here can mix currency and items. If this is null, both m_pRewards and
            // m_pCurrencyReward stay null and no unlocked goods are added.
            ResourceCollection pRewards = LevelRewardsManager.Get.GetRewardsForLevelUp(m_iLevel, m_strXPResourceCode);

            if (pRewards != null)
            {
                // Every code except "sc" and "hc" is copied into m_pRewards. The collection is
                // created lazily, so it stays null when there are no item rewards, and later code
                // checks for that null.
                foreach (string strResourceCode in pRewards.GetResourceCodes())
                {
                    if ((strResourceCode == "sc"
                     ||  strResourceCode == "hc"))
                    {
                        continue;
                    }

                    if (m_pRewards == null)
                    {
                        m_pRewards = new ResourceCollection();
                    }

                    m_pRewards.SetResourceCount(strResourceCode, pRewards.GetResourceCount(strResourceCode));
                }

                // Goods unlocked at this level are listed as rewards with a count of 1. This only
                // happens when the level has a reward collection at all.
                List<string> lst_strUnlockedGoodsCodes = ProductionPipelineManager.Get.GetProductionGoodsUnlockedForLevel(m_iLevel);

                if (lst_strUnlockedGoodsCodes != null)
                {
                    foreach (string strProductionGoodsCode in lst_strUnlockedGoodsCodes)
                    {
                        if (m_pRewards == null)
                        {
                            m_pRewards = new ResourceCollection();
                        }

                        m_pRewards.SetResourceCount(strProductionGoodsCode, 1);
                    }
                }

                // Only one currency reward is kept, and soft currency takes priority. For example,
                // with sc=100 and hc=5 only 100 "sc" is stored; with sc=0 and hc=5 the stored
                // reward is 5 "hc".
                long iSoftRewardAmount = pRewards.GetResourceCount("sc");
                long iHardRewardAmount = pRewards.GetResourceCount("hc");

                if (iSoftRewardAmount > 0) { m_pCurrencyReward = new ResourceCollection("sc", iSoftRewardAmount); }
                else
                if (iHardRewardAmount > 0) { m_pCurrencyReward = new ResourceCollection("hc", iHardRewardAmount); }
            }

            // When presentation is suppressed, no display is built and the OK handler runs at
            // once, which hands straight over to the reward presentation.
            if (!DebugOptions.Get.SuppressLevelUpPresentation)
            {
                Vector2 vPos = m_pConfig.Pos_VFX_BackgroundEffect.V2;

                CreateDisplay();

                // Uses the position read before CreateDisplay and the BackgroundEffect slot (57)
                // as its depth.
                m_pEmitter_BackgroundEffect = VFXManager.Get.CreateVFX(m_pConfig.VFXContext_BackgroundEffect, PositionParent.transform, vPos, (float)LocalSpriteDepth.BackgroundEffect, null, -1);

                TranslucencyEnabled = true;

                // Wrapping the coroutine in TrackCoroutine lets the StopAllTrackedCoroutines call
                // in Destroy stop the open animation partway through.
                RALREVANEngine.Get.StartCoroutine(TrackCoroutine(OpenImpl(), ""));
            }
            else
            {
                OnClick_OK();
            }

            MTLTK2D.Get.PopRenderLayer();
        }

        //--------------------------------------------------------------------------
        public virtual bool IsReady(string strXPResourceCode)
        {
            // Ready only when this menu is hidden, no level-up presentation has started, no
            // award-on-spawn doobers still carry this XP code, and no character dialog is up. This
            // holds the popup back until the pending XP has landed.
            return !Showing
                && !LevelUpManager.Get.PresentationStarted
                && ResourceDooberManager.Get.GetTotalResourcesOfAllAwardOnSpawnDoobers().GetResourceCount(strXPResourceCode) == 0
                && DirectorScriptRunner.Get.IsShowingCharacterDialog() == false;
        }

        //--------------------------------------------------------------------------
        public virtual IEnumerator Handle_DooberPresentation()
        {
            // The accept button and its overlay are hidden while doobers fly. The null check
            // covers the case where CreateDisplay never ran.
            if (m_pButton_Accept != null)
            {
                m_pButton_Accept.Hide();

                m_pSprite_Overlay_Accept.Hide();
            }

            // Item rewards spawn first and currency second. Each yield waits for that collection's
            // spawn loop, including its delays, before the next one starts. The flag makes only
            // the item grid hide its icons.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SpawnDoobersForCollection(m_pRewards,        m_pResourceDisplay_Rewards,  true),  ""));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SpawnDoobersForCollection(m_pCurrencyReward,  m_pResourceDisplay_Currency, false), ""));

            // After spawning, the coroutine polls each frame. It ends only when
            // Notify_DooberDestroyed has removed every doober added during spawning.
            yield return CoroutineCaches.NextFrame;

            while (m_lst_pDoobers.Count > 0)
            {
                yield return CoroutineCaches.NextFrame;
            }
        }

        //--------------------------------------------------------------------------
        public override void Destroy()
        {
            // Clearing this flag means a Close after Destroy will not fade the world music back
            // in.
            m_bPlayWorldMusicWhenFinished = false;

            // Closes any details popup that OnDown_Icon may have opened.
            Menu_ResourceDetails.Get.Close();

            // Tracked coroutines are stopped before the sprites that OpenImpl,
            // SpawnDoobersForCollection and ScaleDownBackground touch are destroyed.
            StopAllTrackedCoroutines();

            m_lst_pDoobers.Clear();

            m_pRewards        = null;
            m_pCurrencyReward = null;

            VFXManager.Get.DeleteVFX(ref m_pEmitter_BackgroundEffect);

            MTLTK2D.SafeDestroy(ref m_pSprite_FullXPIcon);

            MTLTK2D.SafeDestroy(ref m_pSprite_TitleBackground);
            MTLTK2D.SafeDestroy(ref m_pSprite_TitleImage);

            MTLTK2D.SafeDestroy(ref m_pSprite_Overlay_Accept);

            // Emptying these lists keeps them aligned by index with the reward grid built by the
            // next CreateDisplay.
            MTLTK2D.SafeDestroyAndClear(m_lst_pSprites_NewIcons);

            MTLTK2D.SafeDestroyAndClear(m_lst_pSprites_ResourceBackgrounds);

            RALREVANEngine.SafeDestroy<UIResourceCostList>(ref m_pResourceDisplay_Rewards);
            RALREVANEngine.SafeDestroy<UIResourceCostList>(ref m_pResourceDisplay_Currency);

            // The presentation parent is normally destroyed at the end of OpenImpl. This covers a
            // Destroy that happens mid-animation.
            MTLTK2D.SafeDestroy(ref m_pParentObject_Presentation);

            base.Destroy();
        }

        //--------------------------------------------------------------------------
        public override void Close()
        {
            // When presentation is suppressed nothing was shown or started, so Close skips all of
            // this.
            if (!DebugOptions.Get.SuppressLevelUpPresentation)
            {
                m_lst_pDoobers.Clear();

                m_pRewards        = null;
                m_pCurrencyReward = null;

                ClosePresentation();

                if (AudioManager.Get.IsLoopedAudioPlaying(AudioClipContexts.Get.LevelUpMusic))
                {
                    AudioManager.Get.StopLoopedAudio_FadeOut(AudioClipContexts.Get.LevelUpMusic, JSONData.Get.Tuning_WB.Audio.FadeOutTime_LevelUpMusic);
                }

                // The world music only comes back if OpenImpl faded it out when the popup opened.
                if (m_bPlayWorldMusicWhenFinished)
                {
                    AudioManager.Get.PlayLoopedAudio_FadeIn(AudioClipContexts.Get.WorldMusic, JSONData.Get.Tuning_WB.Audio.FadeInTime_WorldMusic_LevelUp);
                }
            }
        }

        //--------------------------------------------------------------------------
        public override void Update(float fDeltaTime)
        {
            base.Update(fDeltaTime);

            if (Showing)
            {
                // Each reward background spins by its speed times the frame time. For example, a
                // speed of 30 with a delta of 0.02 adds 0.6 degrees per frame.
                for (int i = 0, iNumSprites = m_lst_pSprites_ResourceBackgrounds.Count; i < iNumSprites; i++)
                {
                    m_lst_pSprites_ResourceBackgrounds[i].Rotate_Degrees(m_pConfig.Angle_IconBackground_RotationSpeed * fDeltaTime);
                }
            }
        }

        //--------------------------------------------------------------------------
        public void Notify_DooberDestroyed(ResourceDoober pDoober)
        {
            // Doobers this menu did not spawn are ignored, so any caller can report destructions
            // freely.
            if (m_lst_pDoobers.Contains(pDoober))
            {
                m_lst_pDoobers.Remove(pDoober);
            }
        }

        //==========================================================================

        //--------------------------------------------------------------------------
        protected virtual void CreateDisplay()
        {
            MTLTK2D.Get.PushRenderLayer(9);

            // Base-menu creation with this menu's name, depth range, touch-interceptor depth and
            // layout config.
            Create("Menu Level Up", SpriteDepths.Get.Menu_LevelUp_MinDepth, SpriteDepths.Get.Menu_LevelUp_TouchInterceptor, m_pConfig.MenuConfig);

            m_pSprite_TitleBackground = TK2DFactory.Get.CreateSlicedSprite(null, m_pConfig.Asset_TitleBackground, null, (float)LocalSpriteDepth.TitleBackground, PositionParent.transform);

            m_pSprite_TitleBackground.anchor = m_pConfig.Anchor_TitleBackground;

            m_pSprite_TitleBackground.SetPositionXY(m_pConfig.Pos_TitleBackground.V2);
            m_pSprite_TitleBackground.SetDimensions(m_pConfig.Size_TitleBackground.V2);

            SetText("Text_Title", m_pConfig.TextConfig_Title, m_pConfig.TextKey_Title.LocalizeKey());

            // When ShouldDisplayFullExperience returns false, the level number is shown. Otherwise
            // the XP total for the level is shown together with an XP icon.
            bool bIsMaxLevel = !LevelManager.Get.ShouldDisplayFullExperience();

            if (bIsMaxLevel) { CreateLevelDisplay    (m_pConfig); }
            else             { CreateFullXPDisplay   (m_pConfig); }

            // The "collect" text and the currency grid exist only when Create stored a currency
            // reward. The currency grid gets no press handlers, unlike the item grid.
            if (m_pCurrencyReward != null)
            {
                SetText("Text_Collect", m_pConfig.TextConfig_Collect, m_pConfig.TextKey_Collect.LocalizeKey());

                m_pResourceDisplay_Currency = new UIResourceCostList(m_pCurrencyReward, m_pConfig.ResourceGrid_CurrencyReward, 32, "Level Up Reward Icon", PositionParent.transform, false, false, null, null, null, null, null, false, true);
            }

            // The collider stays off until PostOpenPresentation, so OK cannot be pressed during
            // the opening animation.
            m_pButton_Accept = CreateButton("Button_Accept", m_pConfig.ButtonConfig_Accept, OnClick_OK);

            m_pButton_Accept.DisableCollider();

            m_pSprite_Overlay_Accept = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_Overlay_Accept, (float)LocalSpriteDepth.ButtonDecal, PositionParent.transform);
            m_pSprite_Overlay_Accept.SetPositionXY(m_pButton_Accept.GetPositionXY());

            // Registers the overlay so it follows the button's "Default" animation.
            m_pButton_Accept.RegisterAnimation("Default", m_pSprite_Overlay_Accept.transform);

            if (m_pRewards != null)
            {
                // Press and release on an item icon open and close the details popup through
                // OnDown_Icon and OnUp_Icon.
                m_pResourceDisplay_Rewards = new UIResourceCostList(m_pRewards, m_pConfig.ResourceGrid_Rewards, 32, "Level Up Reward Icon", PositionParent.transform, false, false, null, null, null, OnDown_Icon, OnUp_Icon, false, false);

                // One spinning background and one "new" badge are added per grid entry, in grid
                // order. Index i in both lists therefore matches ResourceCostList entry i, which
                // HideResource and SpawnDoobersForCollection rely on.
                foreach (UIResourceCost pResource in m_pResourceDisplay_Rewards.ResourceCostList)
                {
                    tk2dSprite pSprite_ResourceBackground = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_IconBackground, (float)LocalSpriteDepth.ResourceIcon_Background, PositionParent.transform);
                    pSprite_ResourceBackground.SetPositionXY(pResource.Sprite_Icon.GetPositionXY());
                    // A random start angle between 0 and 360 keeps the spinning backgrounds out of
                    // step with each other.
                    pSprite_ResourceBackground.SetRotation_Degrees(Util.Math.GetRandomValueInRange(0, 360));
                    pSprite_ResourceBackground.SetColor(m_pConfig.Color_IconBackground.ToColor());

                    m_lst_pSprites_ResourceBackgrounds.Add(pSprite_ResourceBackground);

                    tk2dSprite pSprite_NewIcon = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_NewIcon, (float)LocalSpriteDepth.UNSPECIFIED, PositionParent.transform);
                    pSprite_NewIcon.SetPositionXY(pResource.Sprite_Icon.GetPositionXY() + m_pConfig.Offset_NewIcon.V2);

                    m_lst_pSprites_NewIcons.Add(pSprite_NewIcon);
                }
            }

            MTLTK2D.Get.PopRenderLayer();
        }

        //--------------------------------------------------------------------------
        protected override void RefreshAlpha()
        {
            // Pushes the menu's current Alpha to each optional piece. The null checks cover pieces
            // that only some layouts create.
            if (m_pSprite_TitleBackground  != null) { m_pSprite_TitleBackground.SetAlpha(Alpha); }
            if (m_pSprite_TitleImage       != null) { m_pSprite_TitleImage.     SetAlpha(Alpha); }

            if (m_pSprite_Overlay_Accept   != null) { m_pSprite_Overlay_Accept. SetAlpha(Alpha); }

            if (m_pResourceDisplay_Rewards  != null) { m_pResourceDisplay_Rewards. SetAlpha(Alpha); }
            if (m_pResourceDisplay_Currency != null) { m_pResourceDisplay_Currency.SetAlpha(Alpha); }

            if (m_pSprite_FullXPIcon        != null) { m_pSprite_FullXPIcon.       SetAlpha(Alpha); }

            foreach (tk2dSprite pSprite in m_lst_pSprites_ResourceBackgrounds)
            {
                pSprite.SetAlpha(Alpha);
            }

            foreach (tk2dSprite pSprite in m_lst_pSprites_NewIcons)
            {
                pSprite.SetAlpha(Alpha);
            }

            base.RefreshAlpha();
        }

        //--------------------------------------------------------------------------
        protected override void PostOpenPresentation()
        {
            base.PostOpenPresentation();

            // Runs after the base open presentation, which unlocks the accept button disabled in
            // CreateDisplay.
            m_pButton_Accept.EnableCollider();
        }

        //--------------------------------------------------------------------------
        protected virtual void ModifyDoober(ResourceDoober pDoober) {}

        //--------------------------------------------------------------------------
        private void OnClick_OK(tk2dUIItem pItem = null)
        {
            // The default null item lets Create call this directly when presentation is
            // suppressed.
            LevelUpManager.Get.DoLevelRewardPresentation(m_iLevel, m_strXPResourceCode, false);
        }

        //--------------------------------------------------------------------------
        private void OnDown_Icon(tk2dUIItem pItem)
        {
            // Opens a simple details popup anchored to the pressed icon; OnUp_Icon closes it on
            // release.
            Menu_ResourceDetails.Get.Create(pItem.transform, 0, UIResourceCost.GetButtonInfo(pItem), Menu_ResourceDetails.Appearance.Simple);
        }

        //--------------------------------------------------------------------------
        private void OnUp_Icon(tk2dUIItem pItem)
        {
            Menu_ResourceDetails.Get.Close();
        }

        //--------------------------------------------------------------------------
        private IEnumerator OpenImpl()
        {
            // The menu starts fully transparent, and RefreshAlpha pushes that value to every
            // sprite at once.
            Alpha = 0.0f;
            RefreshAlpha();

            AudioManager.Get.PlayAudio(AudioClipContexts.Get.LevelUpPresentation, 1.0f);

            // The music swap only happens when a level-up track is configured. World music is
            // faded out only if it is playing, and the flag recorded here lets Close bring it
            // back.
            if (AudioManager.Get.IsAudioClipSet(AudioClipContexts.Get.LevelUpMusic))
            {
                if (AudioManager.Get.IsLoopedAudioPlaying(AudioClipContexts.Get.WorldMusic))
                {
                    AudioManager.Get.StopLoopedAudio_FadeOut(AudioClipContexts.Get.WorldMusic, JSONData.Get.Tuning_WB.Audio.FadeOutTime_WorldMusic_LevelUp);
                    m_bPlayWorldMusicWhenFinished = true;
                }

                AudioManager.Get.PlayLoopedAudio_FadeIn(AudioClipContexts.Get.LevelUpMusic, JSONData.Get.Tuning_WB.Audio.FadeInTime_LevelUpMusic);
            }

            // This temporary parent sits at the amount text's configured position, so scaling it
            // grows the text (and XP icon) about that point rather than about the menu origin.
            m_pParentObject_Presentation = MTLTK2D.Get.CreateEmptyGameObject("Level Up Presentation");
            m_pParentObject_Presentation.transform.SetPositionXY(PositionParent.transform.GetLocalPositionXY() + m_pConfig.TextConfig_LevelUpAmount.Pos.V2);

            // The text is moved under the parent at zero offset and forced to full alpha, so it
            // stays visible while the rest of the menu is still at 0.
            m_pText_LevelUpAmount.transform.SetParent(m_pParentObject_Presentation.transform);
            m_pText_LevelUpAmount.SetPositionXY(Vector2.zero);
            m_pText_LevelUpAmount.SetAlpha(1.0f);

            if (m_pSprite_FullXPIcon != null)
            {
                m_pSprite_FullXPIcon.transform.SetParent(m_pParentObject_Presentation.transform);
                m_pSprite_FullXPIcon.SetAlpha(1.0f);

                // The icon is re-placed relative to the text's new spot under the parent.
                PositionXPIconNextToLevelUpAmount();
            }

            // Phase one grows the scale from 0 to Scale_End over the start time. With Scale_End
            // 1.5 at progress 0.5, the scale is 0.75. The do-while loop always runs at least one
            // frame.
            Progressor_0to1 pProg = new Progressor_0to1(m_pConfig.LevelUpPresentationConfig.Time_StartScale_LevelUpAmount);

            do
            {
                pProg.Update(RALREVANEngine.Get.DeltaTime);

                float fScale = Util.Math.GetInterpolatedValue(0.0f, m_pConfig.LevelUpPresentationConfig.Scale_End_LevelUpAmount, pProg.Progress);

                m_pParentObject_Presentation.transform.SetScaleXY(fScale, fScale);

                yield return CoroutineCaches.NextFrame;
            }
            while(!pProg.Finished);

            // The rest of the menu opens between the two phases, while the amount is at its
            // largest.
            OpenPresentation();

            // Phase two settles the scale from Scale_End back to 1. With Scale_End 1.5 at progress
            // 0.5, the scale is 1.25.
            pProg = new Progressor_0to1(m_pConfig.LevelUpPresentationConfig.Time_ScaleSettle_LevelUpAmount);

            do
            {
                pProg.Update(RALREVANEngine.Get.DeltaTime);

                float fScale = Util.Math.GetInterpolatedValue(m_pConfig.LevelUpPresentationConfig.Scale_End_LevelUpAmount, 1.0f, pProg.Progress);

                m_pParentObject_Presentation.transform.SetScaleXY(fScale, fScale);

                yield return CoroutineCaches.NextFrame;
            }
            while(!pProg.Finished);

            // The text returns to the menu at its configured position, so the temporary parent can
            // be destroyed.
            m_pText_LevelUpAmount.transform.SetParent(PositionParent.transform);
            m_pText_LevelUpAmount.SetPositionXY(m_pConfig.TextConfig_LevelUpAmount.Pos.V2);
            m_pText_LevelUpAmount.SetAlpha(1.0f);

            if (m_pSprite_FullXPIcon != null)
            {
                m_pSprite_FullXPIcon.transform.SetParent(PositionParent.transform);
                m_pSprite_FullXPIcon.SetAlpha(1.0f);

                PositionXPIconNextToLevelUpAmount();
            }

            // Destroyed only after the text and icon have been moved out of it.
            MTLTK2D.SafeDestroy(ref m_pParentObject_Presentation);
        }

        //--------------------------------------------------------------------------
        private void HideResource(int iIndex)
        {
            // Hides both the grid entry and its "new" badge; iIndex must be valid for both lists.
            m_pResourceDisplay_Rewards.ResourceCostList[iIndex].Hide();

            m_lst_pSprites_NewIcons[iIndex].Hide();
        }

        //--------------------------------------------------------------------------
        private IEnumerator ScaleDownBackground(tk2dSprite pBackground)
        {
            // Shrinks the scale by speed times frame time each frame until it reaches 0 or below,
            // then hides the sprite. It needs a positive ScaleSpeed_IconBackground to end. With a
            // speed of 2 and a delta of 0.1, the scale goes 0.8, 0.6, 0.4, 0.2, 0.0.
            float fScale = 1.0f;

            while (fScale > 0.0f)
            {
                fScale -= m_pConfig.ScaleSpeed_IconBackground * RALREVANEngine.Get.DeltaTime;

                pBackground.SetScaleXY(fScale, fScale);

                yield return CoroutineCaches.NextFrame;
            }

            pBackground.Hide();
        }

        //--------------------------------------------------------------------------
        private IEnumerator SpawnDoobersForCollection(ResourceCollection pCollection, UIResourceCostList pResourceDisplay, bool bNonCurrencyReward)
        {
            if (pCollection != null)
            {
                // The codes list is only used for its count. Each code is read from grid entry i,
                // which assumes the grid was built from this same collection and is at least that
                // long.
                List<string> lst_strResourceCodes = new List<string>(pCollection.GetResourceCodes());

                int iNumResources = lst_strResourceCodes.Count;

                for (int iResourceIndex = 0; iResourceIndex < iNumResources; ++iResourceIndex)
                {
                    UIResourceCost pResource = pResourceDisplay.ResourceCostList[iResourceIndex];

                    string  strResourceCode = pResource.ResourceCode;
                    Vector2 vOffset         = pResourceDisplay.GetOffsetPositionForResourceIndex(iResourceIndex);
                    // The screen position adds up the menu background position, the grid's
                    // first-resource position, the icon offset and this entry's offset within the
                    // grid.
                    Vector2 vPos            = m_pConfig.MenuConfig.Pos_Background.V2 + pResourceDisplay.Config.Pos_FirstResource.V2 + pResourceDisplay.Config.Offset_ResourceIcon.V2 + vOffset;

                    long iAmount = pCollection.GetResourceCount(strResourceCode);

                    // Zero or negative amounts get no doober and no delay, and their icon stays
                    // visible.
                    if (iAmount > 0)
                    {
                        ResourceDoober pDoober = ResourceDooberManager.Get.CreateResourceDooberAtScreenLocation(vPos, strResourceCode, iAmount, "LevelUp", -1.0f, null) as ResourceDoober;

                        ModifyDoober(pDoober);

                        m_lst_pDoobers.Add(pDoober);

                        // Only item rewards hide their icon and shrink their background. The
                        // currency grid has no background sprites, so its indices must not reach
                        // the background list.
                        if (bNonCurrencyReward)
                        {
                            HideResource(iResourceIndex);
             
                            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ScaleDownBackground(m_lst_pSprites_ResourceBackgrounds[iResourceIndex]), ""));
                        }

                        // Spreads the doobers out in time by the configured delay.
                        yield return new WaitForSeconds(m_pConfig.DooberDelay);
                    }
                }
            }
        }

        //--------------------------------------------------------------------------
        private void CreateLevelDisplay(JSON_Menus_WB.JSON_LevelUp pConfig)
        {
            // The localized level string has its "<LEVEL>" token replaced, for example "Level
            // <LEVEL>" with level 7 becomes "Level 7".
            SetText("Text_Amount", pConfig.TextConfig_LevelUpAmount, pConfig.TextKey_Level.LocalizeKey().Replace("<LEVEL>", m_iLevel.ToString()));

            // Kept so OpenImpl can move and scale this text.
            m_pText_LevelUpAmount = GetText("Text_Amount");
        }

        //--------------------------------------------------------------------------
        private void CreateFullXPDisplay(JSON_Menus_WB.JSON_LevelUp pConfig)
        {
            // Looks up the XP required for this level under the "xp" resource code and formats it
            // with separators.
            long iCurrentExperience = LevelRequirementsManager.Get.GetExperienceRequiredForLevel(m_iLevel, "xp");
            string strCurrentExperience = Util.Text.ConvertToStringWithDecimalSeparators(iCurrentExperience);

            SetText("Text_Amount", pConfig.TextConfig_LevelUpAmount, strCurrentExperience);

            m_pText_LevelUpAmount = GetText("Text_Amount");

            // The position set here is replaced straight away by
            // PositionXPIconNextToLevelUpAmount.
            m_pSprite_FullXPIcon = TK2DFactory.Get.CreateSprite(null, ResourceSpecManager.Get.GetAsset("xp", "Level Up Icon"), (float)LocalSpriteDepth.LevelIcon, PositionParent.transform);
            m_pSprite_FullXPIcon.SetPositionXY(pConfig.Offset_XPIcon.V2);

            PositionXPIconNextToLevelUpAmount();
        }

        //--------------------------------------------------------------------------
        private void PositionXPIconNextToLevelUpAmount()
        {
            // Starts from the text's x minus half its width, then adds the configured offset. For
            // text at x=100 with a width of 80 and an offset of (-20, 0), the icon lands at x=40.
            Vector2 vPos = m_pText_LevelUpAmount.GetPositionXY();
            vPos.x = vPos.x - m_pText_LevelUpAmount.GetWidth() / 2.0f;

            vPos += m_pConfig.Offset_XPIcon.V2;

            m_pSprite_FullXPIcon.SetPositionXY(vPos);
        }

        //==========================================================================

        //--------------------------------------------------------------------------
        protected int                 m_iLevel                  = 0;
        protected string              m_strXPResourceCode       = "";
        /// <summary>
        /// Loaded in Create and read by every display and animation step afterwards.
        /// </summary>
        private JSON_Menus_WB.JSON_LevelUp m_pConfig                 = null;

        private tk2dSlicedSprite      m_pSprite_TitleBackground = null;
        private tk2dSprite            m_pSprite_TitleImage      = null;

        private UIResourceCostList    m_pResourceDisplay_Rewards  = null;
        private UIResourceCostList    m_pResourceDisplay_Currency = null;
 
        private TK2D.Button           m_pButton_Accept          = null;
        private tk2dSprite            m_pSprite_Overlay_Accept  = null;

        /// <summary>
        /// Item rewards and unlocked goods; null when the level has none.
        /// </summary>
        private ResourceCollection    m_pRewards                = null;
        /// <summary>
        /// Holds at most one currency entry, either "sc" or "hc".
        /// </summary>
        private ResourceCollection    m_pCurrencyReward         = null;

        private VFXManager.RALREVANParticleSystem m_pEmitter_BackgroundEffect = null;

        private RALREVANText               m_pText_LevelUpAmount     = null;

        /// <summary>
        /// Created only by CreateFullXPDisplay, and null when the level number is shown instead.
        /// </summary>
        private tk2dSprite       m_pSprite_FullXPIcon = null;

        /// <summary>
        /// Both lists are aligned by index with the item grid's ResourceCostList.
        /// </summary>
        private List<tk2dSprite>      m_lst_pSprites_ResourceBackgrounds = new List<tk2dSprite>();
        private List<tk2dSprite>      m_lst_pSprites_NewIcons             = new List<tk2dSprite>();
        /// <summary>
        /// Doobers still in flight. Handle_DooberPresentation waits for this list to empty.
        /// </summary>
        private List<ResourceDoober>  m_lst_pDoobers                      = new List<ResourceDoober>();

        /// <summary>
        /// Exists only during OpenImpl's scale animation.
        /// </summary>
        private GameObject            m_pParentObject_Presentation     = null;

        /// <summary>
        /// Set in OpenImpl when world music was faded out, and read by Close.
        /// </summary>
        private bool                  m_bPlayWorldMusicWhenFinished    = false;
    }
}
