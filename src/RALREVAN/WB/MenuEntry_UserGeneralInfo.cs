/*
 * Builds one row of the user info scroll menu that shows a single labelled number for one of four
 * kinds. The constructor keeps the tab config and adds the row to its menu. FillEntry then picks
 * that kind's text key and text configs. It builds a sliced background sprite and parents a title
 * text and an amount text to it. Destroy removes these three objects before handing off to the
 * base class.
 */
namespace RALREVAN.WB
{
    using RALREVAN.TK2D;
    using UnityEngine;

    public class MenuEntry_UserGeneralInfo : MenuEntry_UserInfoBase
    {
        /// <summary>
        /// Tab config shared by all four kinds; each kind reads its own text key and its own title
        /// and amount text configs from it.
        /// </summary>
        private JSON_Menus_WB.JSON_HUD_UserInfo.JSON_TabData m_pConfig;
        private RALREVANText m_pText_Amount;
        private RALREVANText m_pText_Title;
        private tk2dSlicedSprite m_pSprite_Background;

        /// <summary>
        /// The row's background, title and amount are built later by FillEntry, not in this
        /// constructor.
        /// </summary>
        public MenuEntry_UserGeneralInfo(ScrollableMenu pScrollableMenu, JSON_Menus_WB.JSON_HUD_UserInfo.JSON_TabData pConfig) : base(pScrollableMenu)
        {
            this.m_pConfig = pConfig;
            pScrollableMenu.AddEntry(this);
        }

        /// <summary>
        /// END and any other unlisted value reach the default branch and leave the row with no
        /// background or texts.
        /// </summary>
        public void FillEntry(EntryType eType, int iAmount)
        {
            switch (eType)
            {
                case EntryType.HouseUpgrades:
                    this.FillEntryAsHouseUpgrades(iAmount);
                    break;

                case EntryType.PlayerVisits:
                    this.FillEntryAsPlayerVisits(iAmount);
                    break;

                case EntryType.FollowerCount:
                    this.FillEntryAsFollowerCount(iAmount);
                    break;

                case EntryType.LikeCount:
                    this.FillEntryAsLikeCount(iAmount);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Every FillEntryAs method creates the background first, because CreateTitle and
        /// CreateAmount read its transform as their parent and would throw on a null sprite.
        /// </summary>
        private void FillEntryAsFollowerCount(int iAmount)
        {
            this.CreateBackground();
            this.CreateTitle(this.m_pConfig.TextKey_Follower.LocalizeKey(), this.m_pConfig.TextConfig_TitleFollowerInfo);
            // The count is shown via int.ToString with no abbreviation, so 1250 appears as "1250".
            this.CreateAmount(iAmount.ToString(), this.m_pConfig.TextConfig_FollowerAmountInfo);
        }

        private void FillEntryAsHouseUpgrades(int iAmount)
        {
            this.CreateBackground();
            this.CreateTitle(this.m_pConfig.TextKey_HouseUpgrade.LocalizeKey(), this.m_pConfig.TextConfig_TitleHouseUpgradeInfo);
            this.CreateAmount(iAmount.ToString(), this.m_pConfig.TextConfig_HouseUpgradeAmountInfo);
        }

        private void FillEntryAsLikeCount(int iAmount)
        {
            this.CreateBackground();
            this.CreateTitle(this.m_pConfig.TextKey_Like.LocalizeKey(), this.m_pConfig.TextConfig_TitleLikeInfo);
            this.CreateAmount(iAmount.ToString(), this.m_pConfig.TextConfig_LikeAmountInfo);
        }

        private void FillEntryAsPlayerVisits(int iAmount)
        {
            this.CreateBackground();
            this.CreateTitle(this.m_pConfig.TextKey_PlayerVisits.LocalizeKey(), this.m_pConfig.TextConfig_TitlePlayerVisitsInfo);
            this.CreateAmount(iAmount.ToString(), this.m_pConfig.TextConfig_PlayerVisitsAmountInfo);
        }

        /// <summary>
        /// The texts go before the background they are parented to, and the base class goes last so
        /// its own background and registered sprites are removed after this row's parts.
        /// </summary>
        public override void Destroy()
        {
            RALREVANEngine.SafeDestroy<RALREVANText>(ref this.m_pText_Title);
            RALREVANEngine.SafeDestroy<RALREVANText>(ref this.m_pText_Amount);
            MTLTK2D.SafeDestroy<tk2dSlicedSprite>(ref this.m_pSprite_Background);
            base.Destroy();
        }

        private void CreateAmount(string strText, RALREVANText.JSON_TextConfig pConfig)
        {
            this.m_pText_Amount = new RALREVANText(pConfig, -8f, this.m_pSprite_Background.transform, MTLTK2D.Get.CurrentRenderLayer, strText, false, null);
        }

        private void CreateBackground()
        {
            // This background lives in this class's own field, apart from the one the base class's
            // CreateBackground fills, so only this class's Destroy releases it; its depth argument
            // 8f is the same value ResolveLocalSpriteDepth gives Background.
            this.m_pSprite_Background = RALREVAN.TK2D.TK2DFactory.Get.CreateSlicedSprite(null, this.m_pConfig.Asset_GeneralBackground, null, 8f, this.ParentTransform);
            this.m_pSprite_Background.SetPositionXY(this.m_pConfig.Pos_GeneralBackground.V2);
            this.m_pSprite_Background.SetDimensions(this.m_pConfig.Size_GeneralBackground.V2);
            this.m_pSprite_Background.anchor = this.m_pConfig.Anchor_GeneralBackground;
        }

        private void CreateTitle(string strText, RALREVANText.JSON_TextConfig pConfig)
        {
            this.m_pText_Title = new RALREVANText(pConfig, -8f, this.m_pSprite_Background.transform, MTLTK2D.Get.CurrentRenderLayer, strText, false, null);
        }

        /// <summary>
        /// Maps the shared depth slots onto the consecutive values 0 to 8 in the listed order; any
        /// value not listed also yields 0, the same as Text.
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
                    return 3;

                case MenuEntry_Base.LocalSpriteDepth.Border_Highlight:
                    return 4;

                case MenuEntry_Base.LocalSpriteDepth.Rectangle_Front:
                    return 5;

                case MenuEntry_Base.LocalSpriteDepth.Rectangle_Mid:
                    return 6;

                case MenuEntry_Base.LocalSpriteDepth.Rectangle_Back:
                    return 7;

                case MenuEntry_Base.LocalSpriteDepth.Background:
                    return 8;
            }
            return 0;
        }

        /// <summary>
        /// END only marks the end of the list; FillEntry builds nothing for it.
        /// </summary>
        public enum EntryType
        {
            HouseUpgrades,
            PlayerVisits,
            FollowerCount,
            LikeCount,
            END
        }

        /// <summary>
        /// Holds the same numbering ResolveLocalSpriteDepth returns; COUNT is one past the highest
        /// slot and LAST shares Background's value 8.
        /// </summary>
        public enum LocalSpriteDepth
        {
            UNSPECIFIED = -1,
            Text = 0,
            Text_Outline = 1,
            Button = 2,
            Content = 3,
            Border_Highlight = 4,
            Rectangle_Front = 5,
            Rectangle_Mid = 6,
            Rectangle_Back = 7,
            Background = 8,
            COUNT = 9,
            LAST = 8
        }
    }
}
