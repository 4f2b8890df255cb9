/*
 * Shows one inbox message in a popup. The popup holds a sender portrait inside a clickable border,
 * a title, the body text and the sender name. While a reward is unclaimed it adds a resource grid
 * with a claim button; otherwise it shows close and delete buttons. Create reads the message's
 * context data for localization keys and button labels, then picks a layout depending on whether
 * the message carries a resource string. Claiming spawns resource doobers from the grid icons,
 * marks the reward claimed and swaps the claim button for close and delete. Claiming and deleting
 * both report to Menu_Inbox.Get so its list stays aligned with SocialMessageManager's messages.
 */
using System;
using RALREVAN;
using RALREVAN.TK2D;
using UnityEngine;

namespace RALREVAN.WB
{
    public class Menu_InboxMessage :
        Menu_Base
    {
        public Menu_InboxMessage()
        {
            s_instance = this;
        }

        /// <summary>
        /// The unnumbered members count upward from 17, so ProfilePicture is 24, ProfileBorder 25,
        /// MessageBackground 26 and Background 27; ResolveLocalSpriteDepth returns the matching
        /// numbers.
        /// </summary>
        public enum LocalSpriteDepth
        {
            UNSPECIFIED = -1,
            Scroller_Min = 0,
            Scroller_Max = 12,
            ResourceGrid_Min = 13,
            ResourceGrid_Max = 16,
            Text = 17,
            Text_Outline,
            ButtonDecal,
            Button,
            Rectangle_Front,
            Rectangle_Mid,
            Rectangle_Back,
            ProfilePicture,
            ProfileBorder,
            MessageBackground,
            Background,
            COUNT,
            LAST = Background,
        }

        public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
        {
            switch (eLocalSpriteDepth)
            {
                case Menu_Base.LocalSpriteDepth.Scroller_Max: return 12;
                case Menu_Base.LocalSpriteDepth.ButtonDecal: return 19;
                case Menu_Base.LocalSpriteDepth.Button: return 20;
                case Menu_Base.LocalSpriteDepth.Text: return 17;
                case Menu_Base.LocalSpriteDepth.Text_Outline: return 18;
                case Menu_Base.LocalSpriteDepth.Rectangle_Front: return 21;
                case Menu_Base.LocalSpriteDepth.Rectangle_Mid: return 22;
                case Menu_Base.LocalSpriteDepth.Rectangle_Back: return 23;
                case Menu_Base.LocalSpriteDepth.Background: return 27;
                // Any Menu_Base value not listed resolves to 0, the bottom of the scroller range.
                default:
                    return 0;
            }
        }

        private static Menu_InboxMessage s_instance;

        private tk2dSprite m_pSprite_ProfilePicture;
        private Button m_pButton_ProfileBorder;

        private JSON_Menus_WB.JSON_InboxMessage m_jConfig;

        /// <summary>
        /// Parsed reward amounts; left null when the message has no unclaimed reward.
        /// </summary>
        private ResourceCollection m_pResourceCollection;
        /// <summary>
        /// Reward icons; OnClick_Claim reads their screen positions before destroying the grid.
        /// </summary>
        private UIResourceCostList m_pResourceGrid;

        private SocialMessage m_pMessage;
        private SocialMessageManager.MessageContextData m_jMessageContextData;

        /// <summary>
        /// Label keys for the claim button (WithResources) and the close button (NoResources),
        /// chosen by message type.
        /// </summary>
        private JSON_Menus_WB.JSON_InboxMessage.JSON_ButtonText m_pButtonText;

        private enum ButtonID
        {
            Delete,
            Close,
            Claim,
            Profile,
        }

        public static Menu_InboxMessage Get
        {
            get
            {
                return s_instance;
            }
        }

        ~Menu_InboxMessage()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        /// <summary>
        /// Exposes the shown message to derived menus.
        /// </summary>
        protected SocialMessage Message
        {
            get
            {
                return m_pMessage;
            }
        }

        public virtual void Create(SocialMessage pMessage)
        {
            m_jConfig = JSONData.Get.Menus_WB.InboxMessage;
            m_pMessage = pMessage;
            
            // All content until the PopRenderLayer near the end of Create is placed on layer 9.
            MTLTK2D.Get.PushRenderLayer(9);

            Create("Menu Inbox Message",
                SpriteDepths.Get.Menu_InboxMessage_MinDepth,
                SpriteDepths.Get.Menu_InboxMessage_TouchInterceptor,
                m_jConfig.MenuConfig);

            CreateSlicedSprite(m_jConfig.SlicedSpriteConfig_MessageBackground, (float)LocalSpriteDepth.MessageBackground);

            // The border is a button under PositionParent, and pressing it runs OnClick_Profile.
            m_pButton_ProfileBorder = TK2DFactory.Get.CreateButton(null,
                m_jConfig.Asset_ProfileBorder,
                m_jConfig.Asset_ProfileBorder,
                null,
                null,
                (float)LocalSpriteDepth.ProfileBorder,
                null,
                null,
                null,
                null,
                OnClick_Profile,
				PositionParent.transform,
                false );

            string strProfilePicture = SocialMessageManager.Get.GetProfileAssetForSenderId(m_pMessage.SenderId);
            // The portrait is created as a child of the border's transform, so it sits inside the
            // border's hierarchy.
            m_pSprite_ProfilePicture = TK2DFactory.Get.CreateSprite(
                null,
                strProfilePicture,
                -1f,
                m_pButton_ProfileBorder.transform);

            // Only senders that OnClick_Profile can visit, which are players and the NPC, get the
            // press animation on the portrait.
            if (SocialMessageManager.Get.IsSenderAPlayer(m_pMessage.SenderId) ||
                SocialMessageManager.Get.IsSenderTheNPC(m_pMessage.SenderId))
            {
                m_pButton_ProfileBorder.RegisterAnimation("Default", m_pSprite_ProfilePicture.transform, true, false);
            }

            m_jMessageContextData = SocialMessageManager.Get.GetMessageContext(m_pMessage.GetMessageData());
            // Uses the labels for the message type, falling back to the "Default" entry when that
            // type has none.
            m_pButtonText = m_jConfig.ButtonTextByMessageType.TryGetValueOrReturnDefault(m_jMessageContextData.MessageType)
                         ?? m_jConfig.ButtonTextByMessageType.TryGetValueOrReturnDefault("Default");

            // Takes the reward layout only when a resource string exists and the reward is still
            // unclaimed; a message whose reward was already claimed takes the else branch with
            // close and delete.
            if (!string.IsNullOrEmpty(m_pMessage.GetMessageData().ResourceString) 
                && !m_pMessage.HasRewardBeenClaimed())
            {
                // Turns the resource string into resource-code counts that both the grid and
                // OnClick_Claim read.
                m_pResourceCollection = new ResourceCollection(Util.Text.GetLongCountMapFromString(m_pMessage.GetMessageData().ResourceString, false), false);

                CreateButton_Claim();

                m_pButton_ProfileBorder.SetPositionXY(m_jConfig.Pos_ProfileBorder_WithResources.V2);
                m_pButton_ProfileBorder.SetScaleForSize(m_jConfig.Size_ProfileBorder_WithResources.V2);

                m_pSprite_ProfilePicture.SetPositionXY(m_jConfig.Pos_ProfilePicture_WithResources.V2);
                m_pSprite_ProfilePicture.SetScaleForSize(m_jConfig.Size_ProfilePicture_WithResources.V2);

                // The grid starts at ResourceGrid_Min (13); the enum reserves depths up to 16 for
                // it.
                m_pResourceGrid = new UIResourceCostList(m_pResourceCollection,
                    m_jConfig.ResourceGrid,
                    (int) LocalSpriteDepth.ResourceGrid_Min,
                    "Inbox Message Resource Icon",
                    PositionParent.transform,
                    false,
                    false
                    );
            }
            else
            {
                m_pResourceCollection = null;

                CreateButton_Close();
                CreateButton_Delete();

                m_pButton_ProfileBorder.SetPositionXY(m_jConfig.Pos_ProfileBorder_NoResources.V2);
                m_pButton_ProfileBorder.SetScaleForSize(m_jConfig.Size_ProfileBorder_NoResources.V2);

                m_pSprite_ProfilePicture.SetPositionXY(m_jConfig.Pos_ProfilePicture_NoResources.V2);
                m_pSprite_ProfilePicture.SetScaleForSize(m_jConfig.Size_ProfilePicture_NoResources.V2);
            }
           
            string strSenderName = SocialMessageManager.Get.GetDisplayName(m_pMessage);
            // The text layout depends only on whether a resource string exists, not on the claim
            // state. So an already claimed reward message pairs the WithResources text with the
            // NoResources portrait layout.
            if (!string.IsNullOrEmpty(m_pMessage.GetMessageData().ResourceString))
            {
                SetText("Text_Title", m_jConfig.TextConfig_Title_WithResources, m_jMessageContextData.TitleKey.LocalizeKey());
                // Any <WORLDNAME> placeholder in the localized body is replaced with the current
                // world name.
                SetText("Text_Message", m_jConfig.TextConfig_Message_WithResources, 
                    m_jMessageContextData.LongMessageKey.LocalizeKey().Replace("<WORLDNAME>", GameLogic.Get.CurrentWorldName));

                // The sender-name label is skipped when the display name is null or empty.
                if (!string.IsNullOrEmpty(strSenderName))
                {
                    SetText("Text_SenderName", m_jConfig.TextConfig_SenderName_WithResources, strSenderName);
                }
            }
            else
            {
                SetText("Text_Title", m_jConfig.TextConfig_Title_NoResources, m_jMessageContextData.TitleKey.LocalizeKey());
                SetText("Text_Message", m_jConfig.TextConfig_Message_NoResources, 
                    m_jMessageContextData.LongMessageKey.LocalizeKey().Replace("<WORLDNAME>", GameLogic.Get.CurrentWorldName));

                if (!string.IsNullOrEmpty(strSenderName))
                {
                    SetText("Text_SenderName", m_jConfig.TextConfig_SenderName_NoResources, strSenderName);
                }
            }
            MTLTK2D.Get.PopRenderLayer();

            ActionTracker.Get.TrackAction("OpenedMailMessage", 1);
        }

        public override void Destroy()
        {
            // Releases the three objects this class created itself, then base.Destroy tears down
            // the buttons and texts made through the base helpers.
            MTLTK2D.SafeDestroy(ref m_pSprite_ProfilePicture);
            MTLTK2D.SafeDestroy(ref m_pButton_ProfileBorder);
            RALREVANEngine.SafeDestroy(ref m_pResourceGrid);

            base.Destroy();
        }

        #region Callbacks

        public override void OnClick_Close(tk2dUIItem pItem)
        {
            // Disables close and delete before closing so neither responds to further taps while
            // the menu goes away.
            Button pButton_Close = GetButton(ButtonID.Close.ToString());
            pButton_Close.DisableResponse();
            Button pButton_Delete = GetButton(ButtonID.Delete.ToString());
            pButton_Delete.DisableResponse();
            Close();
        }

        public override bool ShouldCloseWhenWorldClicked()
        {
            return true;
        }

        public override void Close()
        {
            base.Close();
            // The tracked action name carries the message context, for example
            // "ClosedInboxMessage_" followed by that context value.
            ActionTracker.Get.TrackAction("ClosedInboxMessage_" + m_pMessage.GetMessageData().MessageContext, 1);
        }

        protected virtual void OnClick_Claim(tk2dUIItem pItem)
        {
            // Walks the grid entries rather than the collection so each doober starts at its own
            // icon's screen position; entries whose count is zero or less spawn nothing.
            int iNumResources = m_pResourceGrid.ResourceCostList.Count;
            for (int i = 0; i < iNumResources; ++i)
            {
                string strResourceCode = m_pResourceGrid.ResourceCostList[i].ResourceCode;
                long count = m_pResourceCollection.GetResourceCount(strResourceCode);
                if (count > 0)
                {
                    ResourceDooberManager.Get.CreateResourceDooberAtScreenLocation(
                        MTLTK2D.Get.GetGlobalPosition(m_pResourceGrid.ResourceCostList[i].Sprite_Icon.transform),
                        strResourceCode, 
                        count, 
                        "Inbox_ClaimGift");
                }
            }
            // The grid is destroyed only after the loop because the start positions come from its
            // icons. The message is marked claimed before Menu_Inbox is told, so the list entry's
            // Notify_RewardsClaimed runs after the state change.
            m_pMessage.MarkRewardAsClaimed();
            Menu_Inbox.Get.Notify_MessageRewardsClaimed(m_pMessage);
            DestroyButton_Claim();
            DestroyRewards();
            // After claiming, the buttons switch to close and delete, while the portrait keeps its
            // WithResources position and size.
            CreateButton_Close();
            CreateButton_Delete();
        }

        protected void OnClick_Delete(tk2dUIItem pItem)
        {
            Button pButton_Close = GetButton(ButtonID.Close.ToString());
            pButton_Close.DisableResponse();
            Button pButton_Delete = GetButton(ButtonID.Delete.ToString());
            pButton_Delete.DisableResponse();
            // The index is taken before DeleteMessage so IndexOf still finds the message.
            // Menu_Inbox removes the entry at that index and treats a count of 1 as about to be
            // empty.
            Menu_Inbox.Get.Notify_MessageDeleted(SocialMessageManager.Get.Messages.IndexOf(m_pMessage));
            SocialMessageManager.Get.DeleteMessage(m_pMessage);
            Close();
        }

        private void OnClick_Profile(tk2dUIItem pItem)
        {
            // Players are visited by sender id and the NPC by passing null; for any other sender
            // the click does nothing. The three flags are cleared first so the visit is not
            // counted as coming from market listings and opens neither the storefront nor the
            // social menu on arrival.
            if (SocialMessageManager.Get.IsSenderAPlayer(m_pMessage.SenderId))
            {
                VisitManager.Get.SetVisitOccurredThroughPlayerMarketListings(false);
                VisitManager.Get.SetShouldOpenStorefrontOnArrival(false);
                VisitManager.Get.SetShouldOpenSocialMenuOnArrival(false);

                MenuClickHandler.Get.OnClick_Visit(m_pMessage.SenderId);
            }
            else if (SocialMessageManager.Get.IsSenderTheNPC(m_pMessage.SenderId))
            {
                VisitManager.Get.SetVisitOccurredThroughPlayerMarketListings(false);
                VisitManager.Get.SetShouldOpenStorefrontOnArrival(false);
                VisitManager.Get.SetShouldOpenSocialMenuOnArrival(false);

                MenuClickHandler.Get.OnClick_Visit(null);
            }
        }

        #endregion

        #region Creation / Destruction

        private void CreateButton_Claim()
        {
            MTLTK2D.Get.PushRenderLayer(9);
            // RegisterAnimation below ties the label's transform to the button's "Default"
            // animation, so the text moves with the button.
            Button pButton = this.CreateButton(ButtonID.Claim.ToString(), m_jConfig.ButtonConfig_Close, OnClick_Claim);
            RALREVANText pText = SetText("Text_Claim", m_jConfig.TextConfig_Claim, m_pButtonText.WithResources.LocalizeKey());
            pButton.RegisterAnimation("Default", pText.transform, false, false);
            MTLTK2D.Get.PopRenderLayer();
        }

        private void DestroyButton_Claim()
        {
            // Removes both the claim button and its separate label, which base helpers created
            // under different names.
            DestroyButton(ButtonID.Claim.ToString());
            ClearText("Text_Claim");
        }

        private void CreateButton_Close()
        {
            // Pushes layer 9 itself because OnClick_Claim calls this outside Create's push/pop
            // pair.
            MTLTK2D.Get.PushRenderLayer(9);
            Button pButton = this.CreateButton(ButtonID.Close.ToString(), m_jConfig.ButtonConfig_Close, OnClick_Close);
            RALREVANText pText = SetText("Text_Close", m_jConfig.TextConfig_Close, m_pButtonText.NoResources.LocalizeKey());
            pButton.RegisterAnimation("Default", pText.transform, false, false);
            MTLTK2D.Get.PopRenderLayer();
        }

        private void CreateButton_Delete()
        {
            MTLTK2D.Get.PushRenderLayer(9);
            this.CreateButton(ButtonID.Delete.ToString(), m_jConfig.ButtonConfig_Delete, OnClick_Delete);
            MTLTK2D.Get.PopRenderLayer();
        }

        private void DestroyRewards()
        {
            // Only the grid is removed; m_pResourceCollection keeps its parsed counts.
            RALREVANEngine.SafeDestroy(ref m_pResourceGrid);
        }

        #endregion
    }
}
