#pragma warning disable 114, 108
using UnityEngine;
using RALREVAN.TK2D;

namespace RALREVAN.WB
{
    public class MenuEntry_WorldRecovery : RALREVAN.TK2D.MenuEntry_Base
    {
        private tk2dSlicedSprite m_pSprite_Background;
        private tk2dSprite m_pSprite_NetWorth;
        private tk2dSprite m_pSprite_SC;
        private tk2dSprite m_pSprite_HC;
        private tk2dSprite m_pSprite_ConfirmOverlay;
        private RALREVAN.TK2D.Button m_pButton_Confirm;
        /// <summary>
        /// Copied from the save record so the confirm handler knows which save to load.
        /// </summary>
        private RALREVAN.ServerCommunication.UserId m_pUserId;
        /// <summary>
        /// Despite its name, this animates the confirm button's press and release, not the
        /// background sprite.
        /// </summary>
        private RALREVAN.TK2D.AnimatedButtonHelper m_pHelper_Background;

        // Public
        public enum LocalSpriteDepth
        {
            /// <summary>
            /// After UNSPECIFIED = -1, the values count up from Text = 0: Icon_Resource is 2,
            /// Button is 4 and Background is 11, matching the depths used in the constructor and in
            /// ResolveLocalSpriteDepth.
            /// </summary>
            UNSPECIFIED = -1,
            Text = 0,
            Text_Outline,

            Icon_Resource,

            ButtonDecal,

            Button,

            Content,
            Border_Highlight,

            Rectangle_Front,
            Rectangle_Mid,
            Rectangle_Back,

            BackgroundButton,
            Background,

            /// <summary>
            /// COUNT is 12, one past LAST, and LAST is an alias for Background (11).
            /// </summary>
            COUNT,
            LAST = Background
        };
        public MenuEntry_WorldRecovery(RALREVAN.TK2D.ScrollableMenu pScrollableMenu, Ralrevan.Gameserver.Worldbuilder.Proto.SaveGameListData.Types.SaveGame pSaveData)
        {
            JSON_Menus_WB.JSON_WorldRecovery.JSON_WorldRecoveryEntryConfig pEntryConfig = JSONData.Get.Menus_WB.WorldRecovery.EntryConfig;

            // Passing the current entry count as the index places this row after the rows already
            // in the menu.
            base.Create(pScrollableMenu, pScrollableMenu.ScrollableMenuConfig, pScrollableMenu.ContentObject, pScrollableMenu.Entries.Count, 2);

            // Clears the base background for every state; the sliced sprite created next takes its
            // place.
            SetBackgroundAsset(null, null, State.ALL);

            // Depth 11 equals the Background value in ResolveLocalSpriteDepth, so it sorts behind
            // the rest of the row.
            m_pSprite_Background = RALREVAN.TK2D.TK2DFactory.Get.CreateSlicedSprite(null, pEntryConfig.Asset_Background, null, 11, ParentTransform);
            m_pSprite_Background.SetPositionXY(pEntryConfig.Pos_Background.V2);
            m_pSprite_Background.SetDimensions(pEntryConfig.Size_Background.V2);
            m_pSprite_Background.anchor = tk2dBaseSprite.Anchor.MiddleCenter;

            //-- Name
            SetText("WorldName", pEntryConfig.TextConfig_Title, pSaveData.Name);

            //-- Networth
            if (LevelManager.Get.ShouldDisplayFullExperience() == true)
            {
                // XP is shown only in the full experience; otherwise m_pSprite_NetWorth stays
                // null.
                SetText("NetWorth", pEntryConfig.TextConfig_NetWorth, pSaveData.Xp.ConvertToStringWithDecimalSeparators());
                RALREVAN.TK2D.RALREVANText pNetWorthText = GetText("NetWorth");
                m_pSprite_NetWorth = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, ResourceSpecManager.Get.GetAsset("xp", "World Confirmation Icon"), 2, ParentTransform);
                Vector2 pNetWorthPosition = pNetWorthText.GetPositionXY();
                // Shifts the icon half the text's width left of the text's position. A text at x =
                // 100 with width 40 gives x = 80 before the configured offset is added.
                pNetWorthPosition = new Vector2(pNetWorthPosition.x - pNetWorthText.GetWidth() * 0.5f, pNetWorthText.GetPositionXY().y);
                pNetWorthPosition += pEntryConfig.Offset_NetWorthIcon.V2;
                m_pSprite_NetWorth.SetPositionXY(pNetWorthPosition);
                m_pSprite_NetWorth.SetScaleForSize(pEntryConfig.Size_NetWorth.V2);
            }

            //-- SC
            SetText("SC", pEntryConfig.TextConfig_SC, pSaveData.SoftCurrency.ConvertToStringWithDecimalSeparators());
            RALREVAN.TK2D.RALREVANText pSCText = GetText("SC");
            // Depth 2 is Icon_Resource; the SC and HC icons use the same placement rule as the XP
            // icon.
            m_pSprite_SC = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, ResourceSpecManager.Get.GetAsset("sc", "World Confirmation Icon"), 2, ParentTransform);
            Vector2 pSCPosition = pSCText.GetPositionXY();
            pSCPosition = new Vector2(pSCPosition.x - pSCText.GetWidth() * 0.5f, pSCText.GetPositionXY().y);
            pSCPosition += pEntryConfig.Offset_SCIcon.V2;
            m_pSprite_SC.SetPositionXY(pSCPosition);
            m_pSprite_SC.SetScaleForSize(pEntryConfig.Size_SC.V2);

            //-- HC
            SetText("HC", pEntryConfig.TextConfig_HC, pSaveData.HardCurrency.ConvertToStringWithDecimalSeparators());
            RALREVAN.TK2D.RALREVANText pHCText = GetText("HC");
            m_pSprite_HC = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, ResourceSpecManager.Get.GetAsset("hc", "World Confirmation Icon"), 2, ParentTransform);
            Vector2 pHCPosition = pHCText.GetPositionXY();
            pHCPosition = new Vector2(pHCPosition.x - pHCText.GetWidth() * 0.5f, pHCText.GetPositionXY().y);
            pHCPosition += pEntryConfig.Offset_HCIcon.V2;
            m_pSprite_HC.SetPositionXY(pHCPosition);
            m_pSprite_HC.SetScaleForSize(pEntryConfig.Size_HC.V2);

            //-- Last Played
            SetText("LastPlayed", pEntryConfig.TextConfig_LastPlayed, pEntryConfig.TextKey_LastPlayed.LocalizeKey());
            string sLastPlayedDate = pSaveData.LastPlayed.ToDateTime().ToString(pEntryConfig.TextFormat_Date);
            string sLastPlayedTime = pSaveData.LastPlayed.ToDateTime().ToString(pEntryConfig.TextFormat_Time);
            // The localized template carries <DATE> and <TIME> placeholders, each replaced by the
            // last-played value formatted with its own config format string.
            SetText("LastPlayedTime", pEntryConfig.TextConfig_LastPlayedTime, pEntryConfig.TextKey_LastPlayedTime.LocalizeKey().Replace("<DATE>", sLastPlayedDate).Replace("<TIME>", sLastPlayedTime));

            //-- Confirm Button
            m_pButton_Confirm = RALREVAN.TK2D.TK2DFactory.Get.CreateButton(null, pEntryConfig.Asset_ConfirmButtonNormal, pEntryConfig.Asset_ConfirmButtonPressed, null, null, 4, null, null, null, null, OnClick_Confirm, ParentTransform, false);
            m_pButton_Confirm.SetPositionXY(pEntryConfig.Pos_ConfirmButton.V2);

            // Because the overlay is a child of the button, its configured position is an offset
            // from the button, and the overlay moves with it.
            m_pSprite_ConfirmOverlay = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, pEntryConfig.Asset_ConfirmOverlay, -1, m_pButton_Confirm.transform);
            m_pSprite_ConfirmOverlay.SetPositionXY(pEntryConfig.Offset_ConfirmOverlay.V2);

            // Uses the "Default" animation tuning and animates the button's own transform under
            // the "Decal" key.
            m_pHelper_Background = new RALREVAN.TK2D.AnimatedButtonHelper(m_pButton_Confirm, new System.Collections.Generic.Dictionary<string, Transform> { { "Decal", m_pButton_Confirm.transform } }, RALREVAN.TK2D.JSONData.Get.Tuning_TK2D.AnimatedButtonConfigs["Default"], RALREVAN.TK2D.TK2DFactory.Get, false);
            // Registers the overlay for the same "Default" animation so it reacts to presses
            // together with the button.
            m_pButton_Confirm.RegisterAnimation("Default", m_pSprite_ConfirmOverlay.transform, false, false);

            m_pUserId = (RALREVAN.ServerCommunication.UserId)pSaveData.UserId;

            // Registered last, once every child object exists.
            pScrollableMenu.AddEntry(this);
        }

        // Public
        public override int ResolveLocalSpriteDepth(RALREVAN.TK2D.MenuEntry_Base.LocalSpriteDepth eLocalSpriteDepth)
        {
            // Any depth not listed, such as Icon_Resource, returns 0, the same as Text.
            switch (eLocalSpriteDepth)
            {
                case RALREVAN.TK2D.MenuEntry_Base.LocalSpriteDepth.Text: return 0;
                case RALREVAN.TK2D.MenuEntry_Base.LocalSpriteDepth.Text_Outline: return 1;
                case RALREVAN.TK2D.MenuEntry_Base.LocalSpriteDepth.Button: return 4;
                case RALREVAN.TK2D.MenuEntry_Base.LocalSpriteDepth.Content: return 5;
                case RALREVAN.TK2D.MenuEntry_Base.LocalSpriteDepth.Border_Highlight: return 6;
                case RALREVAN.TK2D.MenuEntry_Base.LocalSpriteDepth.Rectangle_Front: return 7;
                case RALREVAN.TK2D.MenuEntry_Base.LocalSpriteDepth.Rectangle_Mid: return 8;
                case RALREVAN.TK2D.MenuEntry_Base.LocalSpriteDepth.Rectangle_Back: return 9;
                case RALREVAN.TK2D.MenuEntry_Base.LocalSpriteDepth.Background: return 11;
                default: return 0;
            }
        }
        public void EntryClicked()
        {
            // Acts exactly like tapping confirm; the null item is fine because the handler never
            // reads it.
            OnClick_Confirm(null);
        }
        public void EntryMoved()
        {
            // Plays the release animation so the button does not look pressed after the menu
            // starts dragging.
            m_pHelper_Background.SimulateOnUp();
        }
        public void EntryDown()
        {
            // Plays the pressed animation when the menu reports a touch on this row.
            m_pHelper_Background.SimulateOnDown();
        }
        public override void Destroy()
        {
            // Tracked coroutines are stopped before any child object is destroyed.
            StopAllTrackedCoroutines();
            RALREVAN.TK2D.MTLTK2D.SafeDestroy<tk2dSprite>(ref m_pSprite_NetWorth);
            RALREVAN.TK2D.MTLTK2D.SafeDestroy<tk2dSprite>(ref m_pSprite_SC);
            RALREVAN.TK2D.MTLTK2D.SafeDestroy<tk2dSprite>(ref m_pSprite_HC);
            RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pButton_Confirm);
            RALREVAN.TK2D.MTLTK2D.SafeDestroy<tk2dSprite>(ref m_pSprite_ConfirmOverlay);
            RALREVANEngine.SafeDestroy<RALREVAN.TK2D.AnimatedButtonHelper>(ref m_pHelper_Background);
            // The base class is torn down last, after this row's own sprites, button and helper.
            base.Destroy();
        }

        // Private
        private void OnClick_Confirm(tk2dUIItem pItem)
        {
            // Runs on the engine-wide object rather than this row, and passes the stored user id
            // to the identity manager's save loader.
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(IdentityManager.Get.LoadSaveGame(m_pUserId), ""));
        }
    }
}

#pragma warning restore 114, 108
