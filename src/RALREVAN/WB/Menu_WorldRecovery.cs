/*
 * Builds a menu that lists saved games fetched from the server. Create first tears down any
 * earlier build, then makes the title, close and back buttons, a scroller and optional recovery
 * text and button, all inside render layer 9. The entries arrive later from a tracked coroutine
 * that waits for the server reply and builds a limited batch of entries per frame. The scroller's
 * click, down and move callbacks forward to the entry at the given index. Destroy stops that
 * coroutine before removing the scroller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Google.Protobuf;
using Ralrevan;
using static RALREVAN.ServerCommunication;
using ICSharpCode.SharpZipLib;
using RALREVAN.TK2D;
using RALREVAN.Util; 
using Ralrevan.Gameserver.Worldbuilder.Proto;
namespace RALREVAN.WB
{    
    public class Menu_WorldRecovery : global::RALREVAN.TK2D.Menu_Base
    {
        private static Menu_WorldRecovery s_instance;
        private RALREVAN.TK2D.Button m_pButton_Close;
        private tk2dSprite m_pDecal_Close;
        private Button m_pButton_Back;
        private tk2dSprite m_pSprite_Back;
        private tk2dSlicedSprite m_pSprite_TitleBackground;
        private tk2dSlicedSprite m_pSprite_ScrollerBackground;
        /// <summary>
        /// Filled by FetchEntries from the server reply and emptied by Destroy.
        /// </summary>
        private List<SaveGameListData.Types.SaveGame> m_lst_pSavedGames = new List<SaveGameListData.Types.SaveGame>();

        public Menu_WorldRecovery()
        {
            // The newest instance becomes the one returned by Get; the finalizer clears it only if
            // it is still that instance.
            s_instance = this;
        }

        public static Menu_WorldRecovery Get
        {
            get { return s_instance; }
        }

        ~Menu_WorldRecovery()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        //------------------------------------------------------------------------
        // Enums
        //------------------------------------------------------------------------
        public enum LocalSpriteDepth
        {
            UNSPECIFIED = -1,

            Scroller_Min,
            /// <summary>
            /// Reserves the whole nested scroller range. The nested COUNT is 16, so Scroller_Min =
            /// 0 and Scroller_Max = 15, and the members after it run from ScrollerBackground = 16
            /// to Background = 25, with COUNT = 26.
            /// </summary>
            Scroller_Max = Scroller_Min + (int)ScrollableMenu_WorldRecovery.LocalSpriteDepth.COUNT - 1,

            ScrollerBackground,

            Text,
            Text_Outline,

            ButtonDecal,
            Button,

            Rectangle_Front,

            Rectangle_Mid,

            Rectangle_Back,

            BackgroundTitle,
            Background,

            COUNT,
            LAST = COUNT - 1
        }

        /// <summary>
        /// Fixes the depths of the scroller's own parts inside the 0..15 range reserved by the
        /// outer enum.
        /// </summary>
        public class ScrollableMenu_WorldRecovery : ScrollableMenu
        {
            //------------------------------------------------------------------------
            // ScrollableMenu_WorldRecovery.LocalSpriteDepth
            // These are resolved on the creation.  Once you CreateScrollableMenu, 
            // The depths are determined at that point.
            //------------------------------------------------------------------------
            public enum LocalSpriteDepth
            {
                Scroller_Border = 0,          // Border around the scroller.
                Scroller_Mask_Start,          // Const Depth needed for the Masks to work.
                Entry_MinDepth,
                /// <summary>
                /// Entry_MaxDepth is pinned at 13, so entries use depths 2 through 13 and the later
                /// members continue at 14 and 15.
                /// </summary>
                Entry_MaxDepth = 13,
                Scroller_Background,          // The background backing that thing.
                Scroller_Mask_End,            // Const Depth needed for the Masks to work.
                COUNT,
                LAST = (COUNT - 1)
            }

            //------------------------------------------------------------------------
            // PUBLIC FUNCTIONS
            //------------------------------------------------------------------------
            override public int ResolveLocalSpriteDepth(global::RALREVAN.TK2D.ScrollableMenu.LocalSpriteDepth eLocalSpriteDepth)
            {
                // These numbers repeat the nested enum's values; changing one without the other
                // puts sprites out of order.
                switch (eLocalSpriteDepth)
                {
                    case global::RALREVAN.TK2D.ScrollableMenu.LocalSpriteDepth.Scroller_Border: return 0;
                    case global::RALREVAN.TK2D.ScrollableMenu.LocalSpriteDepth.Scroller_Mask_Start: return 1;
                    case global::RALREVAN.TK2D.ScrollableMenu.LocalSpriteDepth.Entry_MinDepth: return 2;
                    case global::RALREVAN.TK2D.ScrollableMenu.LocalSpriteDepth.Entry_MaxDepth: return 13;
                    case global::RALREVAN.TK2D.ScrollableMenu.LocalSpriteDepth.Scroller_Background: return 14;
                    case global::RALREVAN.TK2D.ScrollableMenu.LocalSpriteDepth.Scroller_Mask_End: return 15;


                    default: return 0;      // If I made a mistake, don't break, but mis-order things.
                }
            }
        };

        

        /// <summary>
        /// Maps the base menu's depth names to this menu's values, for example Button to 20 and
        /// Background to 25. Any base value not listed resolves to 0.
        /// </summary>
        override public int ResolveLocalSpriteDepth(RALREVAN.TK2D.Menu_Base.LocalSpriteDepth eLocalSpriteDepth) 
        { 
            switch(eLocalSpriteDepth)
            {
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Scroller_Max: return (int)LocalSpriteDepth.Scroller_Max;
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.ButtonDecal: return (int)LocalSpriteDepth.ButtonDecal;
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Button: return (int)LocalSpriteDepth.Button;
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Text: return (int)LocalSpriteDepth.Text;
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Text_Outline: return (int)LocalSpriteDepth.Text_Outline;
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Front: return (int)LocalSpriteDepth.Rectangle_Front;
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Mid: return (int)LocalSpriteDepth.Rectangle_Mid;
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Back: return (int)LocalSpriteDepth.Rectangle_Back;
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Background: return (int)LocalSpriteDepth.Background;
            }

            return 0; 
        }

        /// <summary>
        /// Destroy runs first so a repeated Create replaces the menu instead of duplicating it.
        /// Sprites and buttons are built between PushRenderLayer(9) and PopRenderLayer. Entries are
        /// requested only after the pop, and the coroutine pushes the layer again itself.
        /// </summary>
        public void Create() 
        {
            Destroy();
            JSON_Menus_WB.JSON_WorldRecovery config = JSONData.Get.Menus_WB.WorldRecovery;

            MTLTK2D.Get.PushRenderLayer(9);


            Create("Menu_WorldRecovery", SpriteDepths.Get.Menu_WorldRecovery_MinDepth, SpriteDepths.Get.Menu_WorldRecovery_TouchInterceptor, config.MenuConfig);

            m_pSprite_TitleBackground = TK2DFactory.Get.CreateSlicedSprite(null, config.Asset_TitleBackground, null, (float)LocalSpriteDepth.BackgroundTitle, PositionParent.transform);
            m_pSprite_TitleBackground.SetPositionXY(config.Pos_TitleBackground.V2);
            m_pSprite_TitleBackground.SetDimensions(config.Size_TitleBackground.V2);
            m_pSprite_TitleBackground.anchor = config.Anchor_TitleBackground;

            m_pButton_Close = TK2DFactory.Get.CreateButton(
                null,
                config.ButtonConfig_Close.Asset_Normal,
                config.ButtonConfig_Close.Asset_Pressed,
                null, null, (float)LocalSpriteDepth.Button,
                null, null, null, null, OnClick_CloseAllMenus,
                PositionParent.transform);

            m_pButton_Close.SetPositionXY(config.ButtonConfig_Close.Pos.V2);
            // The decal is parented to its button at depth -1 and registered with the button's
            // animation, so it moves with the button.
            m_pDecal_Close = TK2DFactory.Get.CreateSprite(null, config.ButtonConfig_Close.Asset_Decal, -1, m_pButton_Close.transform);
            m_pDecal_Close.SetPositionXY(config.ButtonConfig_Close.Offset_Decal.V2);
            m_pDecal_Close.SetScaleForSize(config.Size_IconClose.V2);
            m_pButton_Close.RegisterAnimation(config.ButtonConfig_Close.AnimationContext, m_pDecal_Close.transform, false);

            m_pButton_Back = TK2DFactory.Get.CreateButton(
                null,
                config.ButtonConfig_Back.Asset_Normal,
                config.ButtonConfig_Back.Asset_Pressed,
                null, null, (float)LocalSpriteDepth.Button,
                null, null, null, null, OnClick_Back,
                PositionParent.transform);

            m_pButton_Back.SetPositionXY(config.ButtonConfig_Back.Pos.V2);
            m_pSprite_Back = TK2DFactory.Get.CreateSprite(null, config.ButtonConfig_Back.Asset_Decal, -1, m_pButton_Back.transform);
            m_pSprite_Back.SetPositionXY(config.ButtonConfig_Back.Offset_Decal.V2);
            m_pSprite_Back.SetScaleForSize(config.Size_IconBack.V2);
            m_pButton_Back.RegisterAnimation(config.ButtonConfig_Back.AnimationContext, m_pSprite_Back.transform, false);


            // Clears any scroller left under this name before creating it; the entry callbacks
            // look it up by the same name.
            DestroyScrollableMenu("WorldRecovery");
            global::RALREVAN.TK2D.ScrollableMenu eventsScrollableMenu = CreateScrollableMenu("WorldRecovery", config.ScrollableMenuConfig_WorldRecovery, OnClick_Entry, OnMove_Entry, null, action_onDown: OnDown_Entry, tScrollableMenu: typeof(Menu_WorldRecovery.ScrollableMenu_WorldRecovery));
            m_pSprite_ScrollerBackground = TK2DFactory.Get.CreateSlicedSprite(null, config.ScrollableMenuConfig_WorldRecovery.Asset_ScrollerBorder,
                config.ScrollableMenuConfig_WorldRecovery.Border_ScrollBorder, (float)LocalSpriteDepth.ScrollerBackground,
                PositionParent.transform);
            m_pSprite_ScrollerBackground.anchor = config.Anchor_ScrollerBackground;
            m_pSprite_ScrollerBackground.SetDimensions(config.ScrollableMenuConfig_WorldRecovery.Size_ScrollerBorder.V2);
            m_pSprite_ScrollerBackground.SetPositionXY(config.ScrollableMenuConfig_WorldRecovery.Pos_ScrollerBorder.V2);
           
            SetText("Title", config.TextConfig_Title, config.TextKey_Title.LocalizeKey(), (int)LocalSpriteDepth.Text);
            SetText("MenuDetail", config.TextConfig_MenuDetail, config.TextKey_MenuDetail.LocalizeKey());
            // The recovery text, the recovery button and its label are each optional in the
            // config.
            if (config.TextConfig_RecoveryCodeDetail != null)
            {
                SetText("Text_RecoveryDetail", config.TextConfig_RecoveryCodeDetail);
            }
            if (config.ButtonConfig_WorldRecovery != null)
            {
                CreateButton("Button_WorldRecovery", config.ButtonConfig_WorldRecovery, OnClick_WorldRecovery);
            }
            // Also needs ButtonConfig_WorldRecovery, because the label is registered to that
            // button's animation context.
            if (config.TextConfig_RecoveryCodeButton != null)
            {
                RALREVANText text = SetText("Text_RecoveryButton", config.TextConfig_RecoveryCodeButton);
                GetButton("Button_WorldRecovery").RegisterAnimation(config.ButtonConfig_WorldRecovery.AnimationContext, text.transform, false);
            }

            MTLTK2D.Get.PopRenderLayer();

            CreateEntries(eventsScrollableMenu); 
        }

        /// <summary>
        /// Stops tracked coroutines first so a running FetchEntries cannot add entries to a
        /// scroller being destroyed. It then clears the saved-game list so a later Create starts
        /// empty.
        /// </summary>
        public override void Destroy()
        {
            StopAllTrackedCoroutines();

            DestroyScrollableMenu("WorldRecovery");

            MTLTK2D.SafeDestroy(ref m_pButton_Close);
            MTLTK2D.SafeDestroy(ref m_pDecal_Close);

            m_lst_pSavedGames.Clear();
            
            base.Destroy();
        }

        public override void Close()
        {
            base.Close();
        }
        public override bool ShouldCloseWhenWorldClicked()
        {
            return true;
        }
        /// <summary>
        /// The index is a position in the WorldRecovery scroller's Entries; the call is forwarded
        /// to that entry.
        /// </summary>
        void OnClick_Entry(int iIndex)
        {
            MenuEntry_WorldRecovery entry = GetScrollableMenu("WorldRecovery").Entries[iIndex] as MenuEntry_WorldRecovery;
            entry.EntryClicked();
        }
        void OnDown_Entry(int iIndex)
        {
            MenuEntry_WorldRecovery entry = GetScrollableMenu("WorldRecovery").Entries[iIndex] as MenuEntry_WorldRecovery;
            entry.EntryDown();
        }
        void OnMove_Entry(int iIndex, bool bUserControlled)
        {
            MenuEntry_WorldRecovery entry = GetScrollableMenu("WorldRecovery").Entries[iIndex] as MenuEntry_WorldRecovery;
            entry.EntryMoved();
        }

        //------------------------------------------------------------------------
        // PRIVATE FUNCTIONS
        //------------------------------------------------------------------------
        private void CreateEntries(global::RALREVAN.TK2D.ScrollableMenu pScrollable)
        {
            // Tracked so Destroy can stop it through StopAllTrackedCoroutines.
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(FetchEntries(pScrollable)));
        }

        /// <summary>
        /// Waits for the saved-game list, then creates one entry per save in list order.
        /// </summary>
        private IEnumerator FetchEntries(ScrollableMenu pScrollable)
        {
            var pResult = new Response<SaveGameListData>();
            yield return ServerCommunication.Get.GetSaveGameList(pResult);

            // Any non-zero response code is handed to the error handler and no entries are
            // created; neither are they when no payload was merged.
            if (pResult.responseCode != 0)
            {
                GameLogic.Get.HandleError(pResult.message);
            }
            else if (pResult.data != null)
            {

                m_lst_pSavedGames.AddRange(pResult.data.SaveGames);

                JSON_Tuning_WB.JSON_WorldRecoveryData pConfig = JSONData.Get.Tuning_WB.WorldRecoveryData;
                MTLTK2D.Get.PushRenderLayer(9);
                // Spreads creation over frames. With MaximumEntryCreationsPerFrame = 5 it yields
                // after entries 0, 5, 10 and so on, so the first frame builds one entry and later
                // frames five. The value must be positive, since 0 makes the modulo throw. The
                // layer is popped before each yield and pushed again after it, so it never stays
                // pushed across a frame.
                for (int i=0; i< m_lst_pSavedGames.Count; i++)
                {
                    SaveGameListData.Types.SaveGame pSaveData = m_lst_pSavedGames[i];
                    new MenuEntry_WorldRecovery(pScrollable, pSaveData);
                    if (i % pConfig.MaximumEntryCreationsPerFrame == 0)
                    {
                        MTLTK2D.Get.PopRenderLayer();
                        yield return CoroutineCaches.NextFrame;
                        MTLTK2D.Get.PushRenderLayer(9);
                    }
                }
                MTLTK2D.Get.PopRenderLayer();
            }

        }

        //------------------------------------------------------------------------
        // CALLBACKS
        //------------------------------------------------------------------------
        private void OnClick_Back(tk2dUIItem pItem)
        {
            Close();
        }
        /// <summary>
        /// Raises the world-click notification rather than calling Close directly.
        /// </summary>
        private void OnClick_CloseAllMenus(tk2dUIItem pItem)
        {
            EventHandler.Get.Notify_ClickInWorld();
        }

        /// <summary>
        /// Closes this menu and the settings menu before opening the manual recovery menu.
        /// </summary>
        private void OnClick_WorldRecovery(tk2dUIItem pItem)
        {
            Close();
            Menu_Settings.Get.Close();
            Menu_ManualWorldRecovery.Get.Create();
        }
    }
}
