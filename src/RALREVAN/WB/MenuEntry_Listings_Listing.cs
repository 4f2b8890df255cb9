using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.Util;
using System;
using UnityEngine;
using JSON_MenuEntry_Listings_Listing = RALREVAN.WB.JSON_Menus_WB.JSON_PlayerMarket_Listings.JSON_PlayerMarket_AuctionData;

namespace RALREVAN.WB
{
    /// <summary>
    /// Competitive scroll menu item for listings/sales.
    /// </summary>
    public class MenuEntry_Listings_Listing : View
    {
        #region Enumerations

        /// <summary>
        /// Values correspond to sprite depths relative to the base depth used in this menu entry's parent transform.
        /// Lower values are in front of higher values. Note that this is not what tk3dCamera actually uses to depth-test primitives;
        /// it's just an easier way to control how the graphics of a particular UI entry are layered relative to each other.
        /// </summary>
        public enum RelativeSpriteDepth : int
        {
            Text                    = -4,   // Lowest value must be encapsulated in parentheses
            TextOutline             = -3,
            Background_Front        = -2,
            Background_Back         = -1,
        }

        #endregion

        #region Instance variables

        /// <summary>
        /// Object that contains the actual shape of the entry, and which detects pointer events.
        /// </summary>
        private RALREVAN.TK2D.Button m_pRoot_Background;

        /// <summary>
        /// Information for the sale item.
        /// </summary>
        private PlayerMarketSaleInfo m_pSaleInfo;

        /// <summary>
        /// Name of item for sale.
        /// </summary>
        private RALREVANText m_pText_ItemName;

        /// <summary>
        /// Sprite for item for sale.
        /// </summary>
        private tk2dSprite m_pItem_Icon;

        /// <summary>
        /// Count or quantity of item for sale.
        /// </summary>
        private RALREVANText m_pText_ItemQuantity;

        /// <summary>
        /// Sprite for currency used for purchase.
        /// </summary>
        private tk2dSprite m_pCurrency_Icon;

        /// <summary>
        /// Count or cost of item for sale.
        /// </summary>
        private RALREVANText m_pText_CurrencyCost;

        /// <summary>
        /// Divider line for this entry.
        /// </summary>
        private Rectangle m_pDivider;

        /// <summary>
        /// Sprite for empty player profile picture.
        /// Note that it's expected for gameplay code to destroy this and replace it with m_pSprite_SocialProfile when a specific user's profile picture can be set.
        /// </summary>
        private tk2dSprite m_pProfile_Icon;

        /// <summary>
        /// Sprite for player profile picture, from Facebook or other social service.
        /// </summary>
        private tk2dSpriteFromTexture m_pSprite_SocialProfile;

        /// <summary>
        /// Border behind the player profile picture.
        /// </summary>
        private tk2dSprite m_pProfile_Background;

        /// <summary>
        /// Name of the player that sold the item
        /// </summary>
        private RALREVANText m_pText_PlayerName;

        /// <summary>
        /// Networth background
        /// </summary>
        private tk2dSprite m_pNetworth_Background;

        /// <summary>
        /// Networth background highlight
        /// </summary>
        private tk2dSprite m_pNetworth_Background_Highlight;

        /// <summary>
        /// Networth icon
        /// </summary>
        private tk2dSprite m_pNetworth_Icon;

        /// <summary>
        /// Networth
        /// </summary>
        private RALREVANText m_pText_NetWorth;

        #endregion

        #region Constructor

        /// <summary>
        /// Standard constructor.
        /// </summary>
        public MenuEntry_Listings_Listing(Button pRoot_Background)
        {
            // Store root
            m_pRoot_Background = pRoot_Background;
        }

        #endregion

        #region Instance methods

        /// <summary>
        /// The root object that contains the actual shape of the entry, and which detects pointer events.
        /// </summary>
        public Button Root
        {
            get
            {
                return m_pRoot_Background;
            }
        }

        /// <summary>
        /// Get the sale info for this sale.
        /// </summary>
        public PlayerMarketSaleInfo SaleInfo
        {
            get
            {
                return m_pSaleInfo;
            }
        }

        /// <summary>
        /// Create the account sale info.
        /// </summary>
        public virtual void CreateSaleInfo(TK2DFactory pTK2DFactory, JSON_MenuEntry_Listings_Listing pSharedData, PlayerMarketSaleInfo pSaleInfo)
        {
            // The sale info is stored first because TryAndLoadSocialProfilePicture reads its
            // social IDs, and Destroy uses a non-null value as the sign that the child shapes were
            // built.
            m_pSaleInfo = pSaleInfo;

            // Every shape below is parented to this transform, so moving or hiding the root button
            // carries the whole entry with it.
            Transform pParentTransform = m_pRoot_Background.transform; // The shapes of this entry are children of the root button
            ResourceSpec pResourceSpec = ResourceSpecManager.Get.GetResourceSpecFromMarketID(pSaleInfo.MarketID);

            // Create text
            m_pText_ItemName = new RALREVANText(pSharedData.TextConfig_ItemName, (float)RelativeSpriteDepth.Text, pParentTransform, MTLTK2D.Get.CurrentRenderLayer, ResourceSpecManager.Get.GetResourceSpec(pResourceSpec.UniqueResourceCode).TextKey_Name.LocalizeKey());

            // Create sprite representing item for sale
            string pSpriteName_ItemSale = ResourceSpecManager.Get.GetAsset(pResourceSpec.UniqueResourceCode, "Storefront Item Icon");
            // Item icon and currency icon share the Background_Front depth, so they sit behind the
            // text (-4) but in front of the back layer (-1).
            m_pItem_Icon = pTK2DFactory.CreateSprite(null, pSpriteName_ItemSale, (float)RelativeSpriteDepth.Background_Front, pParentTransform);
            m_pItem_Icon.SetPositionXY(pSharedData.Item_Icon_Pos.V2);
            float fScale = pSharedData.Item_Icon_Scale;
            // The same scale is used on both axes, so the icon keeps its aspect ratio.
            m_pItem_Icon.SetScaleXY(pSharedData.Item_Icon_Scale, pSharedData.Item_Icon_Scale);

            // Create sale quantity text
            m_pText_ItemQuantity = new RALREVANText(pSharedData.TextConfig_ItemCount, (float)RelativeSpriteDepth.Text, pParentTransform, MTLTK2D.Get.CurrentRenderLayer, "x" + pSaleInfo.Quantity);

            // Create sprite representing sale currency
            m_pCurrency_Icon = pTK2DFactory.CreateSprite(null, pSharedData.Currency_Icon_Asset, (float)RelativeSpriteDepth.Background_Front, pParentTransform);
            // The currency icon keeps the scale the factory gives it; only its position comes from
            // the shared data.
            m_pCurrency_Icon.SetPositionXY(pSharedData.Currency_Icon_Pos.V2);

            // Create currency quantity text
            m_pText_CurrencyCost = new RALREVANText(pSharedData.TextConfig_Currency, (float)RelativeSpriteDepth.Text, pParentTransform, MTLTK2D.Get.CurrentRenderLayer, " " + pSaleInfo.Price);


            // Create divider
            JSON_AssetMap_TK2D.JSON_RectangleConfig pRectangle = pSharedData.Divider_Rect;
            // The divider is parented to the root's game object, so it moves with the entry like
            // the other shapes.
            m_pDivider = new Rectangle(pRectangle.Pos.V2, pRectangle.Size.V2, pRectangle.Color_Border.ToColor(), pRectangle.Color_Fill.ToColor(), -1, pParentTransform.gameObject, pRectangle.Anchor, true);

            // Create default user picture
            m_pProfile_Background = pTK2DFactory.CreateSprite(null, pSharedData.Default_Profile_Border_Asset, (float)RelativeSpriteDepth.Background_Back, pParentTransform);
            // The border uses Background_Back so that the profile icon at Background_Front draws
            // over it.
            m_pProfile_Background.SetPositionXY(pSharedData.Profile_Background_Icon_Pos.V2);
            fScale = pSharedData.Profile_Background_Icon_Scale;
            m_pProfile_Background.SetScaleXY(fScale, fScale);

            // This default icon is created before the social picture is loaded, because
            // ReplaceProfilePicture copies its depth, parent, position and scale and then destroys
            // it.
            m_pProfile_Icon = pTK2DFactory.CreateSprite(null, pSharedData.Default_Profile_Icon_Asset, (float)RelativeSpriteDepth.Background_Front, pParentTransform);
            m_pProfile_Icon.SetPositionXY(pSharedData.Profile_Icon_Pos.V2);
            fScale = pSharedData.Profile_Icon_Scale;
            m_pProfile_Icon.SetScaleXY(fScale, fScale);

            // Replace default profile icon with social profile icon whenever player is using Facebook
            TryAndLoadSocialProfilePicture();

            // Create player name
            m_pText_PlayerName = new RALREVANText(pSharedData.TextConfig_PlayerName, (float)RelativeSpriteDepth.Text, pParentTransform, MTLTK2D.Get.CurrentRenderLayer, pSaleInfo.SellerName);

            // Create networth indicator graphic
            fScale = pSharedData.Networth_Scale;
            // The three networth sprites share one scale, so background, highlight and icon stay
            // in proportion.
            m_pNetworth_Background = pTK2DFactory.CreateSprite(null, pSharedData.Networth_Background_Icon, (float)RelativeSpriteDepth.Background_Back, pParentTransform);
            m_pNetworth_Background.SetPositionXY(pSharedData.Networth_Background_Pos.V2);
            m_pNetworth_Background.SetScaleXY(fScale, fScale);

            // The highlight sits one layer in front of the networth background it decorates.
            m_pNetworth_Background_Highlight = pTK2DFactory.CreateSprite(null, pSharedData.Networth_Background_Highlight_Icon, (float)RelativeSpriteDepth.Background_Front, pParentTransform);
            m_pNetworth_Background_Highlight.SetPositionXY(pSharedData.Networth_Background_Highlight_Pos.V2);
            m_pNetworth_Background_Highlight.SetScaleXY(fScale, fScale);

            // The icon is placed at the text depth, so it draws over both networth backgrounds.
            m_pNetworth_Icon = pTK2DFactory.CreateSprite(null, pSharedData.Networth_Icon_Asset, (float)RelativeSpriteDepth.Text, pParentTransform);
            m_pNetworth_Icon.SetPositionXY(pSharedData.Networth_Icon_Pos.V2);
            m_pNetworth_Icon.SetScaleXY(fScale, fScale);

            // Create networth text
            m_pText_NetWorth = new RALREVANText(pSharedData.TextConfig_NetWorth, (float)RelativeSpriteDepth.Text, pParentTransform, MTLTK2D.Get.CurrentRenderLayer, Text.GetAbbreviatedNumber((long)pSaleInfo.SellerXp).ToString());        
        }

        /// <summary>
        /// Clean up.
        /// </summary>
        public override void Destroy()
        {
            // Child shapes exist only after CreateSaleInfo has run, so they are destroyed only
            // when the sale info is set; clearing it first makes a second Destroy call skip this
            // block.
            if (m_pSaleInfo != null)
            {
                m_pSaleInfo = null;

                // Destroy things that are not contained within the root
                RALREVANEngine.SafeDestroy(ref m_pText_ItemName);
                MTLTK2D.SafeDestroy(ref m_pItem_Icon);
                RALREVANEngine.SafeDestroy(ref m_pText_ItemQuantity);
                MTLTK2D.SafeDestroy(ref m_pCurrency_Icon);
                RALREVANEngine.SafeDestroy(ref m_pText_CurrencyCost);

                // Destroy user profile pictures
                MTLTK2D.SafeDestroy(ref m_pProfile_Icon);
                // The social sprite exists only if a profile picture was loaded, and the default
                // icon only if it was not, so usually one of these two references is already null.
                MTLTK2D.SafeDestroy(ref m_pSprite_SocialProfile);
                MTLTK2D.SafeDestroy(ref m_pProfile_Background);

                RALREVANEngine.SafeDestroy(ref m_pText_PlayerName);

                MTLTK2D.SafeDestroy(ref m_pNetworth_Background);
                MTLTK2D.SafeDestroy(ref m_pNetworth_Background_Highlight);
                MTLTK2D.SafeDestroy(ref m_pNetworth_Icon);
                RALREVANEngine.SafeDestroy(ref m_pText_NetWorth);

                MTLTK2D.SafeDestroy(ref m_pProfile_Background);
                MTLTK2D.SafeDestroy(ref m_pProfile_Background);

                RALREVANEngine.SafeDestroy(ref m_pDivider);
            }

            // The root button is destroyed whether or not CreateSaleInfo ever ran, because the
            // constructor always stores it.
            MTLTK2D.SafeDestroy(ref m_pRoot_Background);
            base.Destroy();
        }

        /// <summary>
        /// Set the networth color on this item.
        /// </summary>
        public void SetNetworkBackgroundColor(Color pColor)
        {
            // This needs CreateSaleInfo to have run first, since the background sprite is created
            // there.
            m_pNetworth_Background.SetColor(pColor);
        }

        /// <summary>
        /// Fetch the player's social profile picture and display it.
        /// </summary>
        private void TryAndLoadSocialProfilePicture()
        {
            SocialServiceManager pSocialService = SocialServiceManager.Get;

            // Try and get Facebook ID
            if (!String.IsNullOrEmpty(m_pSaleInfo.FacebookId) && pSocialService.IsServiceLoggedIn(Social.SocialServiceType.Facebook))
            {
                string strServiceProfileID = m_pSaleInfo.FacebookId;
                
                // Try and load texture profile from cache
                Texture2D pTexture;
                // A cached texture is applied right away, so no coroutine is started.
                if (UserInfoCache.Get.TryToGetTextureFromCache(strServiceProfileID, out pTexture))
                {
                    // Texture was cached; just use it
                    ReplaceProfilePicture(pTexture);
                }
                else
                {
                    // The image was not loaded or in memory then go a get it form the service
                    RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pSocialService.GetProfilePicture(Social.SocialServiceType.Facebook, m_pSaleInfo.FacebookId, SwitchToSocialProfile), String.Empty));
                }
            }

            // Try and get Google Play ID
            else if (!String.IsNullOrEmpty(m_pSaleInfo.GooglePlayId) && pSocialService.IsServiceLoggedIn(Social.SocialServiceType.GooglePlay))
            {
                string strServiceProfileID = m_pSaleInfo.GooglePlayId;
                
                // Try and load texture profile from cache
                Texture2D pTexture;
                if (UserInfoCache.Get.TryToGetTextureFromCache(strServiceProfileID, out pTexture))
                {
                    // Texture was cached; just use it
                    ReplaceProfilePicture(pTexture);
                }
                else
                {
                    // The image was not loaded or in memory then go a get it form the service
                    RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pSocialService.GetProfilePicture(Social.SocialServiceType.GooglePlay, m_pSaleInfo.GooglePlayId, SwitchToSocialProfile), String.Empty));
                }
            }

        }

        /// <summary>
        /// Callback for social service query to retrieve the user's profile picture.
        /// </summary>
        private void SwitchToSocialProfile(string strServiceId, Texture2D pTexture, Social.SocialServiceError pError)
        {
            // Failed or empty results leave the default icon in place.
            if (pError == null && pTexture != null)
            {
                // Cache this profile for quicker lookup in the future (i.e. save on calls to Facebook)
                UserInfoCache.Get.RegisterProfileTexture(strServiceId, pTexture);

                // A null default icon means it was already replaced or the entry was destroyed
                // before the fetch returned, so the texture is only cached.
                if (m_pProfile_Icon != null)
                {
                    ReplaceProfilePicture(pTexture);
                }
            }
        }

        /// <summary>
        /// Replace the curent profile picture with a new one.
        /// </summary>
        /// <param name="pTexture"></param>
        private void ReplaceProfilePicture(Texture2D pTexture)
        {
            // Create a sprite for the social profile picture and make sure the depth layers are the same as the default profile icon it replaces
            MTLTK2D.Get.PushRenderLayer((int)RenderLayer.AboveBlur);
            // The new sprite takes the default icon's depth and parent, so it sits in the same
            // spot in the layering.
            m_pSprite_SocialProfile = TK2DFactory.Get.CreateSpriteFromTexture(pTexture, m_pProfile_Icon.GetLocalDepth(), m_pProfile_Icon.transform.parent);
            m_pSprite_SocialProfile.SetPositionXY(m_pProfile_Icon.GetPositionXY());
            // The target size is the default icon's scale times its size, so the picture fills
            // exactly the area the placeholder took up.
            m_pSprite_SocialProfile.SetScaleForSize(m_pProfile_Icon.GetScaleX() * m_pProfile_Icon.GetSize());

            // Register so that texture can be destroyed on scene muck clean-up
            UserInfoCache.Get.RegisterTextureSprite(pTexture, m_pSprite_SocialProfile);

            // The placeholder is destroyed only after its depth, position and scale have been
            // copied.
            MTLTK2D.SafeDestroy(ref m_pProfile_Icon);
            MTLTK2D.Get.PopRenderLayer();
        }

        #endregion
    }
}
