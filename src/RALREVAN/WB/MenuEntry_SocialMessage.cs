/*
 * Builds one inbox row for a social message. The constructor sets up the base entry, the
 * description text and the background, then the read-dependent title and colour through
 * RefreshForReadStatus, then the profile border and picture. A reward collection is built only for
 * a message that has a resource string and an unclaimed reward, and RefreshForRewardsStatus shows
 * or removes the item icon from that. Sprite creation is wrapped in AboveBlur render-layer
 * push/pop pairs that must stay balanced.
 */
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.Util;
using System.Collections.Generic;
using UnityEngine;
using JSONEntryConfig = RALREVAN.WB.JSON_Menus_WB.JSON_Inbox.JSON_EntryConfig;
namespace RALREVAN.WB
{
    public class MenuEntry_SocialMessage : MenuEntry_Base
    {
        #region Enumerations

        /// <summary>
        /// Member names become text-slot keys through ToString, so Title and Description address
        /// two separate text slots on the entry.
        /// </summary>
        private enum TextID
        {
            Title,
            Description,
        }

        #endregion
        
        private SocialMessage m_pMessage;
        /// <summary>
        /// Non-null only while an unclaimed reward exists; RefreshForRewardsStatus uses null versus
        /// non-null to decide whether the item icon is shown or destroyed.
        /// </summary>
        private ResourceCollection m_pResourceCollection;
        
        private tk2dSprite m_pSprite_ProfilePicture;
        private tk2dSprite m_pSprite_ProfileBorder;
        private tk2dSprite m_pSprite_Icon;
        
        private JSONEntryConfig m_jConfig;
        
        public MenuEntry_SocialMessage(ScrollableMenu pScrollableMenu, SocialMessage pMessage)
        {
            m_pMessage = pMessage;
            m_jConfig = JSONData.Get.Menus_WB.Inbox.EntryConfig;

            SocialMessageManager.MessageContextData pContext = SocialMessageManager.Get.GetMessageContext(m_pMessage.GetMessageData());

            // Everything created until the matching pop at the end of the constructor lands in the
            // AboveBlur layer.
            MTLTK2D.Get.PushRenderLayer((int)RenderLayer.AboveBlur);

            Create(pScrollableMenu, pScrollableMenu.ScrollableMenuConfig, pScrollableMenu.ContentObject, pScrollableMenu.Entries.Count, (int)LocalSpriteDepth.Button);

            SetText(TextID.Description.ToString(), m_jConfig.TextConfig_Description, pContext.ShortMessageKey.LocalizeKey());

            SetBackgroundAsset(m_jConfig.Asset_Background, null, State.ALL );
            
            // This call pushes and pops its own layer, which nests inside the constructor's push
            // without unbalancing it.
            RefreshForReadStatus();

            m_pSprite_ProfileBorder = TK2DFactory.Get.CreateSprite(null, m_jConfig.Asset_ProfileBorder, 7f, ParentTransform);
            m_pSprite_ProfileBorder.SetPositionXY(m_jConfig.Pos_ProfileBorder.V2);
            m_pSprite_ProfileBorder.SetScaleForSize(m_jConfig.Size_ProfileBorder.V2);
          
            m_pSprite_ProfilePicture = TK2DFactory.Get.CreateSprite(null, SocialMessageManager.Get.GetProfileAssetForSenderId(pMessage.SenderId), 5f, ParentTransform);
            m_pSprite_ProfilePicture.SetPositionXY(m_jConfig.Pos_ProfilePicture.V2);
            m_pSprite_ProfilePicture.SetScaleForSize(m_jConfig.Size_ProfilePicture.V2);

            // A message with a resource string whose reward is already claimed gets no collection,
            // so it never gets an item icon.
            if (!string.IsNullOrEmpty(m_pMessage.GetMessageData().ResourceString) && !pMessage.HasRewardBeenClaimed())
            {
                m_pResourceCollection = new ResourceCollection(m_pMessage.GetMessageData().ResourceString.GetLongCountMapFromString(false), false);
            }
            
            RefreshForRewardsStatus();
            MTLTK2D.Get.PopRenderLayer();
        }

        public override void Destroy()
        {
            MTLTK2D.SafeDestroy(ref m_pSprite_ProfilePicture);
            MTLTK2D.SafeDestroy(ref m_pSprite_ProfileBorder);
            MTLTK2D.SafeDestroy(ref m_pSprite_Icon);
            base.Destroy();
        }
        
        public void RefreshForReadStatus()
        {
            // The context is looked up again on each call instead of being stored on the entry.
            SocialMessageManager.MessageContextData pContext = SocialMessageManager.Get.GetMessageContext(m_pMessage.GetMessageData());

            MTLTK2D.Get.PushRenderLayer((int)RenderLayer.AboveBlur);
            if (m_pMessage.HasBeenRead())
            {
                SetBackgroundColor(m_jConfig.Color_Background_Read.ToColor(), State.ALL);
                // The old title is cleared first so the slot is rebuilt with the read-state text
                // config.
                ClearText(TextID.Title.ToString());
                SetText(TextID.Title.ToString(), m_jConfig.TextConfig_Title_Read, pContext.TitleKey.LocalizeKey());
            }
            else
            {
                SetBackgroundColor(Color.white, State.ALL);
                ClearText(TextID.Title.ToString());
                SetText(TextID.Title.ToString(), m_jConfig.TextConfig_Title_Unread, pContext.TitleKey.LocalizeKey());
            }
            MTLTK2D.Get.PopRenderLayer();
        }

        public void Notify_RewardsClaimed()
        {
            // Dropping the collection sends the refresh into its else branch, which destroys the
            // item icon.
            m_pResourceCollection = null;
            RefreshForRewardsStatus();
        }
        
        private void RefreshForRewardsStatus()
        {
            SocialMessageManager.MessageContextData pContext = SocialMessageManager.Get.GetMessageContext(m_pMessage.GetMessageData());

            if (m_pResourceCollection != null)
            {
                MTLTK2D.Get.PushRenderLayer((int)RenderLayer.AboveBlur);

                // If the message type has no icon map, the map stored under "Default" is used
                // instead.
                Dictionary<string, string> pDataSet =   m_jConfig.ItemIconsByMessageType.TryGetValueOrReturnDefault(pContext.MessageType) ??
                                                        m_jConfig.ItemIconsByMessageType.TryGetValueOrReturnDefault("Default");

                string strFirstSpec = m_pResourceCollection == null ? "Default" : m_pResourceCollection.GetFirstResource(); // Some messages do not have resources (like level up messages)
              
                // If the first resource name has no sprite entry, the "Default" sprite in that map
                // is used. An empty or missing result creates no icon.
                string strSprite = pDataSet.TryGetValueOrReturnDefault(strFirstSpec) ?? pDataSet.TryGetValueOrReturnDefault("Default");
                
                if (!string.IsNullOrEmpty(strSprite))
                {
                    m_pSprite_Icon = TK2DFactory.Get.CreateSprite(null, strSprite, 3f, ParentTransform);
                    m_pSprite_Icon.SetPositionXY(m_jConfig.Pos_ItemIcon.V2);
                }

                MTLTK2D.Get.PopRenderLayer();
            }
            else
            {
                // SafeDestroy takes the field by ref, so it covers the case where no icon was ever
                // created.
                MTLTK2D.SafeDestroy(ref m_pSprite_Icon);
            }
        }
    }
}
