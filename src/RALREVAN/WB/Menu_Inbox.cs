/*
 * Shows the inbox: a scrolling list built from SocialMessageManager's messages, plus a title and a
 * close button. The static Get returns the most recently constructed instance. Create rebuilds
 * everything on render layer 9 and gives the scroller two entry builders, one for the clipped
 * initial fill and one for dynamic inserts. Both index the manager's Messages list, so scroller
 * entry i stands for message i. Other code keeps the list in step through the Notify_ methods as
 * messages are added, moved, deleted or claimed, and each of these does nothing unless the menu is
 * showing. Until a close begins, Update starts or stops the read-message tutorial presentation
 * every frame.
 */
using System;
using System.Linq;
using RALREVAN;
using static RALREVAN.ServerCommunication;
using RALREVAN.TK2D;

namespace RALREVAN.WB
{
    public class Menu_Inbox :
        Menu_ScriptedPresentation
    {
        public Menu_Inbox()
        {
            // Each new instance overwrites the static reference, so Get returns the latest one
            // constructed.
            s_instance = this;
        }

        /// <summary>
        /// Local draw order for this menu's sprites; the numbers match what ResolveLocalSpriteDepth
        /// returns for the shared Menu_Base names.
        /// </summary>
        public enum LocalSpriteDepth
        {
            UNSPECIFIED = -1,
            Text_Empty = 0,
            Scroller_Min = 1,
            Scroller_Max = 13,
            ButtonDecal = 14,
            Button = 15,
            Text = 16,
            Text_Outline = 17,
            Rectangle_Front = 18,
            Rectangle_Mid = 19,
            Rectangle_Back = 20,
            Background = 21,
            COUNT,
            LAST = Background,
        }

        /// <summary>
        /// Translates the shared Menu_Base depth names into this menu's LocalSpriteDepth numbers,
        /// for example Button to 15 and Background to 21.
        /// </summary>
        public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
        {
            switch (eLocalSpriteDepth)
            {
                case Menu_Base.LocalSpriteDepth.Scroller_Max: return 13;
                case Menu_Base.LocalSpriteDepth.ButtonDecal: return 14;
                case Menu_Base.LocalSpriteDepth.Button: return 15;
                case Menu_Base.LocalSpriteDepth.Text: return 16;
                case Menu_Base.LocalSpriteDepth.Text_Outline: return 17;
                case Menu_Base.LocalSpriteDepth.Rectangle_Front: return 18;
                case Menu_Base.LocalSpriteDepth.Rectangle_Mid: return 19;
                case Menu_Base.LocalSpriteDepth.Rectangle_Back: return 20;
                case Menu_Base.LocalSpriteDepth.Background: return 21;
                // Unlisted Menu_Base values land here: the one whose underlying value is 0 maps to
                // 1 (Scroller_Min in the local enum), and any other maps to 0 (Text_Empty).
                default:
                    return eLocalSpriteDepth == 0 ? 1 : 0;
            }
        }

        private static Menu_Inbox s_instance;

        private enum ButtonID
        {
            Close,
        }

        public static Menu_Inbox Get
        {
            get
            {
                return s_instance;
            }
        }

        ~Menu_Inbox()
        {
            // Clears the static reference only if it still points at this instance, so finalizing
            // an older menu does not wipe a newer one's registration.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        private JSON_Menus_WB.JSON_Inbox m_jConfig;

        /// <summary>
        /// Set once a close starts so Update stops re-creating the tutorial presentation; Create
        /// resets it for the next opening.
        /// </summary>
        private bool m_bClosing;

        public void Create()
        {
            HUDEventManager.Get.FlagEventTypeAsSeenIfShowing((int)HUDEventManager.EventType.UnreadMail);
            m_bClosing = false;

            m_jConfig = JSONData.Get.Menus_WB.Inbox;
            // Tears down any previous contents, so calling Create on a menu that is already built
            // rebuilds it instead of duplicating sprites and buttons.
            Destroy();
            m_iScriptedPresentationRenderLayer = 9;
            
            // Everything created until the matching PopRenderLayer at the end of Create goes to
            // layer 9, the same layer stored for the scripted presentation just above.
            MTLTK2D.Get.PushRenderLayer(9);

            Create("Menu Inbox",
                SpriteDepths.Get.Menu_Inbox_MinDepth,
                SpriteDepths.Get.Menu_Inbox_TouchInterceptor,
                m_jConfig.MenuConfig);

            SetText("Text_Title", m_jConfig.TextConfig_Title);
            CreateSlicedSprite(m_jConfig.SpriteConfig_TitleBackground);
            CreateButton(ButtonID.Close.ToString(), m_jConfig.ButtonConfig_Close, OnClick_Close);

            ScrollableMenu pScrollableMenu = null;
            // Used by DynamicInsertEntry in the Notify_ methods to build one entry for a given
            // message index.
            ScrollableMenu.del_DynamicCreateEntry pDynamicCreateEntry = new ScrollableMenu.del_DynamicCreateEntry(DynamicCreateMessageEntry);
            pScrollableMenu = CreateScrollableMenu("Messages", 
                m_jConfig.ScrollableMenuConfig, 
                OnClick_MessageEntry,
                null,
                null,
                null,
                null,
                null,
                null,
                false,
                -1,
                pDynamicCreateEntry);
            // The scroller gets the current message count and CreateMessageEntry and builds
            // entries by index as needed; with zero messages it gets 0, and ShowEmptyText below
            // fills the space.
            pScrollableMenu.EnableContentClipping(CreateMessageEntry, SocialMessageManager.Get.Messages.Count);

            pScrollableMenu.SetBackgroundAsset(m_jConfig.ScrollableMenuConfig.Asset_ScrollerBorder,
                m_jConfig.ScrollableMenuConfig.Border_ScrollBorder,
                tk2dBaseSprite.Anchor.UpperLeft);

            if (SocialMessageManager.Get.Messages.Count == 0)
            {
                ShowEmptyText();
            }

            MTLTK2D.Get.PopRenderLayer();
        }

        public override bool ShouldCloseWhenWorldClicked()
        {
            return true;
        }

        /// <summary>
        /// Removes the entry at the old index, then inserts one built by DynamicCreateMessageEntry
        /// from Messages[new index]. For example, a move from 5 to 0 drops entry 5 and creates a
        /// new entry 0, so the message must already sit at its new index. Update(0f) re-lays out
        /// the list without advancing time.
        /// </summary>
        public void Notify_MessageResorted(int iOldMessageIndex, int iNewMessageIndex)
        {
            if (Showing)
            {
                ScrollableMenu pScrollableMenu = GetScrollableMenu("Messages");

                pScrollableMenu.DynamicRemoveEntry(iOldMessageIndex);
                pScrollableMenu.DynamicInsertEntry(iNewMessageIndex);
                pScrollableMenu.Update(0f);
            }
        }

        public void Notify_MessageAdded(int iMessageIndex)
        {
            if (Showing)
            {
                ScrollableMenu pScrollableMenu = GetScrollableMenu("Messages");

                pScrollableMenu.DynamicInsertEntry(iMessageIndex);
                pScrollableMenu.Update(0f);

                // Hides the empty-list text whenever the manager's list is non-empty after the
                // insert.
                if (SocialMessageManager.Get.Messages.Count > 0)
                {
                    HideEmptyText();
                }
            }
        }

        public void Notify_MessageDeleted(int iMessageIndex)
        {
            if (Showing)
            {
                ScrollableMenu pScrollableMenu = GetScrollableMenu("Messages");

                pScrollableMenu.DynamicRemoveEntry(iMessageIndex);
                pScrollableMenu.Update(0f);

                // Menu_InboxMessage.OnClick_Delete calls this before
                // SocialMessageManager.DeleteMessage, so the message being deleted is still
                // counted; a count of 1 means the inbox is about to become empty.
                if (SocialMessageManager.Get.Messages.Count == 1)
                {
                    ShowEmptyText();
                }
            }
        }

        public void Notify_MessageRewardsClaimed(SocialMessage pMessage)
        {
            if (Showing)
            {
                int iNumMessages = SocialMessageManager.Get.Messages.Count;
                // Finds the message by reference; its index in Messages is also the index of its
                // scroller entry. If no message matches, nothing is refreshed.
                for (int i = 0; i < iNumMessages; ++i)
                {
                    if (pMessage == SocialMessageManager.Get.Messages[i])
                    {
                        MenuEntry_SocialMessage pEntry = GetScrollableMenu("Messages").Entries[i] as MenuEntry_SocialMessage;
                        pEntry.Notify_RewardsClaimed();
                        break;
                    }
                }
            }
        }

        public override void Update(float fDeltaTime)
        {
            base.Update(fDeltaTime);
            if (Showing && !m_bClosing)
            {
                JSON_AssetMap_TK2D.JSON_Menu_ScriptedPresentationConfig pConfig_ReadMessage = JSONData.Get.Menus_WB.Inbox.ScriptedPresentationConfig_ReadMessage;
                // The read-message presentation is created only when no presentation is running,
                // so one that is already active is never replaced.
                if (TutorialManager.Get.ShouldShowPresentationForReadingInboxMessage())
                {
                    if (ScriptedPresentationConfig == null)
                    {
                        CreateScriptedPresentation(pConfig_ReadMessage);
                    }
                }
                else
                {
                    // Stops only the read-message presentation; any other running presentation is
                    // left alone.
                    if (ScriptedPresentationConfig == pConfig_ReadMessage)
                    {
                        StopScriptedPresentation();
                    }
                }
            }
        }

        public override void OnClick_Close(tk2dUIItem pItem)
        {
            // The flag is raised before stopping the presentation so that the next Update, which
            // may run before the close finishes, does not start it again.
            m_bClosing = true;

            JSON_AssetMap_TK2D.JSON_Menu_ScriptedPresentationConfig pConfig_ReadMessage = JSONData.Get.Menus_WB.Inbox.ScriptedPresentationConfig_ReadMessage;
            if (ScriptedPresentationConfig == pConfig_ReadMessage)
            {
                StopScriptedPresentation();
            }

            Close();
        }

        protected override void OnClick_TouchInterceptor(tk2dUIItem pItem)
        {
            // Tapping outside the menu closes it the same way as the close button, so it needs the
            // same flag and presentation stop.
            m_bClosing = true;

            JSON_AssetMap_TK2D.JSON_Menu_ScriptedPresentationConfig pConfig_ReadMessage = JSONData.Get.Menus_WB.Inbox.ScriptedPresentationConfig_ReadMessage;
            if (ScriptedPresentationConfig == pConfig_ReadMessage)
            {
                StopScriptedPresentation();
            }

            base.OnClick_TouchInterceptor(pItem);
        }

        private void OnClick_MessageEntry(int iEntryIndex)
        {
            // The message view opens first; the message is then marked read before
            // RefreshForReadStatus so the entry redraws with the new read state.
            SocialMessage pMessage = SocialMessageManager.Get.Messages[iEntryIndex];
            Menu_InboxMessage.Get.Create(pMessage);
            pMessage.MarkAsRead();

            MenuEntry_SocialMessage pEntry = GetScrollableMenu("Messages").Entries[iEntryIndex] as MenuEntry_SocialMessage;
            pEntry.RefreshForReadStatus();
        }
        #region Creation / Destruction

        /// <summary>
        /// Builder passed to EnableContentClipping; it adds the entry to the scroller itself, while
        /// DynamicCreateMessageEntry only returns it.
        /// </summary>
        private void CreateMessageEntry(ScrollableMenu pScrollableMenu, int iEntryIndex)
        {
            SocialMessage pMessage = SocialMessageManager.Get.Messages[iEntryIndex];
            MenuEntry_Base pMenuEntry = new MenuEntry_SocialMessage(pScrollableMenu, pMessage);
            pScrollableMenu.AddEntry(pMenuEntry);
        }

        private MenuEntry_Base DynamicCreateMessageEntry(ScrollableMenu pScrollableMenu, int iEntryIndex)
        {
            SocialMessage pMessage = SocialMessageManager.Get.Messages[iEntryIndex];
            return new MenuEntry_SocialMessage(pScrollableMenu, pMessage);
        }

        private void ShowEmptyText()
        {
            // Pushes layer 9 itself because the Notify_ methods also call this, outside Create's
            // push/pop pair.
            MTLTK2D.Get.PushRenderLayer(9);
            SetText("Text_Empty", m_jConfig.TextConfig_Empty, null, 0);
            MTLTK2D.Get.PopRenderLayer();
        }

        private void HideEmptyText()
        {
            ClearText("Text_Empty");
        }

        #endregion
    }
}
