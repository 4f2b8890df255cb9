/*
 * Builds one storage-menu card entry for a building or person. The constructor appends the entry
 * to the scrollable menu and tints it by card rarity. It then adds an inner rectangle and, when
 * the card has a property set, a rectangle in that set's colour. If the data carries a world
 * object ID, it also adds a name label, front and back decals, an icon, a level label for houses
 * and a sub-level progress bar for houses and hotels. A card with no property set uses alternate
 * positions, decal asset and colours. The class maps shared depth slots to its own numbers, moves
 * its extra sprites between render layers and destroys them.
 */
using System.Collections.Generic;
using UnityEngine;
using RALREVAN.TK2D;
using RALREVAN.WB;
using System;
using System.Linq;
using RALREVAN.Util;
using RALREVAN;
using RALREVAN.WB2D;
using WorldObjectSpecManager = RALREVAN.WB2D.WorldObjectSpecManager;


namespace Game
{
    public class MenuEntry_BuildingStorageCard : MenuEntry_Base
    {
        #region Constructor
        public MenuEntry_BuildingStorageCard(ScrollableMenu pScrollableMenu, CardSpec pCardSpec,
            BuildingStorageData pBuildingData)
        {
            m_pCardSpec = pCardSpec;

            // The entry's index is the current entry count, so it is appended after the existing
            // entries.
            Create(pScrollableMenu, pScrollableMenu.ScrollableMenuConfig, pScrollableMenu.ContentObject, pScrollableMenu.Entries.Count, 2);

            Color pRarityColor = CardSpecManager.Get.GetCardRaritySpec(m_pCardSpec.Rarity).Color;

            // Set the base color of the card button sprite to the color of the card's rarity.
            SetBackgroundColor(pRarityColor, State.ALL);

            // Create the main rectangle that makes the shape of each entry (that isn't the substituting "token cost" entry).
            m_pConfig = JSONData.Get.Menus_Game.BuildingStorage.EntryConfig_BuildingCard;

            // The inner rectangle is created for every entry, at the Rectangle_Back depth of 19.
            CreateRectangle("Rect_Inner", m_pConfig.RectangleConfig_InnerView, (int)MenuEntry_BuildingStorageCard.LocalSpriteDepth.Rectangle_Back);

            // Create the collection/set-type background color rectangle.
            if (m_pCardSpec.PropertySetID != PropertySetID.NONE)
            {
                // PropertySetColors is indexed by the property set's enum value; the same colour
                // is reused below for the back decal.
                Color pColorFill = JSONData.Get.AssetMap_Game.PropertySetColors[(int)m_pCardSpec.PropertySetID].ColorizeKey();
                Rectangle pColor = CreateRectangle("PropertyColor", m_pConfig.RectangleConfig_PropertyColor, (int)MenuEntry_BuildingStorageCard.LocalSpriteDepth.Rectangle_Front);
                pColor.SetColor_Fill(pColorFill);
            }

            // Create the card icon for building cards.
            string strObjectID = pBuildingData.UniqueWorldObjectID;
            bool bProgressHidden = false;
            // The name, decals, icon, level and progress bar exist only when an object ID is
            // present; otherwise the entry has just its rarity tint and rectangles.
            if (!string.IsNullOrEmpty(strObjectID))
            {
                BuildingSpec pBuildingSpec = WorldObjectSpecManager.Get.GetBuildingSpec(strObjectID);
                PersonSpec_Game pPersonSpec = PersonSpecManager.Get.GetPersonSpec(strObjectID) as PersonSpec_Game;

                string strObjectName;
                // A building spec is checked first and then a person spec; if neither matches, the
                // label is set to an empty string.
                if (pBuildingSpec != null)
                    strObjectName = pBuildingSpec.GetDisplayName();
                else if (pPersonSpec != null)
                    strObjectName = pPersonSpec.GetDisplayName();
                else
                    strObjectName = null;

                SetText("Text_ObjectName", m_pConfig.TextConfig_ObjectName, strObjectName ?? string.Empty);

                RALREVANText pText = GetText("Text_ObjectName");
                // Some property sets use the alternate text colour.
                if (JSONData.Get.AssetMap_Game.PropertiesWithAltTextColor.Contains(m_pCardSpec.PropertySetID))
                    pText.SetColor(m_pConfig.Color_CardText_Alternate.ToColor());

                // With no property set there is no colour rectangle, so the name moves to its
                // alternate position.
                if (m_pCardSpec.PropertySetID == PropertySetID.NONE)
                    pText.SetPositionXY(m_pConfig.Pos_ObjectName_Alternate.V2);


                Vector2 pos_ObjectDecalFront;
                Vector2 pos_ObjectIcon;
                string decalBack;
                Color decalBackColor;
                // No property set selects alternate positions, the alternate back decal and its
                // configured colour. Any other set uses the standard positions and the set's own
                // colour.
                if (m_pCardSpec.PropertySetID == PropertySetID.NONE)
                {
                    pos_ObjectDecalFront = m_pConfig.Pos_ObjectDecal_Front_Alternate.V2;
                    pos_ObjectIcon = m_pConfig.Pos_ObjectIcon_Alternate.V2;
                    decalBack = m_pConfig.Asset_ObjectDecal_Back_Alternate;
                    decalBackColor = m_pConfig.Color_ObjectDecal_Back_Alternate.ToColor();
                }
                else
                {
                    pos_ObjectDecalFront = m_pConfig.Pos_ObjectDecal_Front.V2;
                    pos_ObjectIcon = m_pConfig.Pos_ObjectIcon.V2;
                    decalBack = m_pConfig.Asset_ObjectDecal_Back;
                    decalBackColor = JSONData.Get.AssetMap_Game.PropertySetColors[(int)m_pCardSpec.PropertySetID].ColorizeKey();
                }

                m_pSprite_ObjectDecal_Front = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_ObjectDecal_Front, (int)MenuEntry_BuildingStorageCard.LocalSpriteDepth.ObjectDecal_Front, ParentTransform);
                m_pSprite_ObjectDecal_Front.SetPositionXY(pos_ObjectDecalFront);

                // Only the first icon returned for the object ID is used.
                m_pSprite_ObjectIcon = TK2DFactory.Get.CreateSprite(null, CardSpecManager.Get.GetObjectIconsFromObjectID(strObjectID)[0], (int)MenuEntry_BuildingStorageCard.LocalSpriteDepth.Content, ParentTransform);
                m_pSprite_ObjectIcon.SetPositionXY(pos_ObjectIcon);
                m_pSprite_ObjectIcon.SetScaleXY(m_pConfig.Scale_ObjectIcon);

                m_pSprite_ObjectDecal_Back = TK2DFactory.Get.CreateSprite(null, decalBack, (int)MenuEntry_BuildingStorageCard.LocalSpriteDepth.ObjectDecal_Back, ParentTransform);
                m_pSprite_ObjectDecal_Back.SetPositionXY(m_pConfig.Pos_ObjectDecal_Back.V2);
                m_pSprite_ObjectDecal_Back.SetColor(decalBackColor);


                // Only houses show a level label. For example, with a level of 3, "<LEVEL>" in the
                // localized text becomes "3".
                if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHouse(strObjectID))
                {
                    SetText("Text_Level", m_pConfig.TextConfig_Level, m_pConfig.TextKey_Level.LocalizeKey().Replace("<LEVEL>", pBuildingData.Level.ToString()));
                }

                // True for both houses and hotels; this flag gates the progress bar below.
                bProgressHidden = HouseHotelProgressionManager.Get.IsWorldObjectIDAHouseOrHotel(strObjectID);
            }


            // Create the progress bar of progress towards the next level for houses and hotels.
            if (bProgressHidden)
            {
                float fBuildingLevelProgress = pBuildingData.SubLevelProgress;

                // The bar is placed at the ProgressBar_Min depth (4) and starts at the building's
                // sub-level progress.
                m_pProgress_Level = new ProgressBar(ParentObject, m_pConfig.ProgressLevel, (int)LocalSpriteDepth.ProgressBar_Min, ProgressBar.Orientation.Right, fBuildingLevelProgress);
                // The display mapping is set only for progress above zero, so an entry with zero
                // progress keeps the bar's default mapping.
                if (fBuildingLevelProgress > 0.0f)
                    m_pProgress_Level.SetProgressToDisplayProgressMapping(ProgressToDisplayMap());
                m_pProgress_Level.SetProgress(fBuildingLevelProgress);

                m_pProgress_Level.SetBarColor(m_pConfig.ProgressColor.ToColor());
            }
        }
        #endregion

        #region Data

        private CardSpec m_pCardSpec;
        private tk2dSprite m_pSprite_ObjectDecal_Front;
        private tk2dSprite m_pSprite_ObjectIcon;
        private tk2dSprite m_pSprite_ObjectDecal_Back;
        private ProgressBar m_pProgress_Level;

        /// <summary>
        /// CardCount_Text through NetWorthIcon take the values 0 to 3. ProgressBar_Min is 4 and
        /// ProgressBar_Max is 9, which reserves 4 to 9 for the bar, and Text continues at 10 up to
        /// Background at 20. COUNT is 21 and LAST is an alias of Background.
        /// </summary>
        public enum LocalSpriteDepth
        {
            UNSPECIFIED = -1,

            CardCount_Text = 0,
            CardCount_TextOutline,
            CardCount_Back,
            NetWorthIcon,

            ProgressBar_Min,
            ProgressBar_Max = 9,

            Text,   // 10
            Text_Outline,   // 11
            Button, // 12
            ObjectDecal_Front,  //  13
            Content, // 14
            Border_Highlight,   //  15
            Rectangle_Front,    //  16
            ObjectDecal_Back, //  17
            Rectangle_Mid,  //  18
            Rectangle_Back, //  19
            Background,     //  20

            COUNT,

            LAST = Background,
        }
        #endregion

        #region Implementation - Handlers - TK2DUIManager

        /// <summary>
        /// Returns the numbers that this class's enum gives the same-named slots, so the two must
        /// be changed together. Any slot not listed, such as ObjectDecal_Front, falls through to 0,
        /// the same value as CardCount_Text.
        /// </summary>
        public override int ResolveLocalSpriteDepth(MenuEntry_Base.LocalSpriteDepth eLocalSpriteDepth)
        {
            switch (eLocalSpriteDepth)
            {
            case MenuEntry_Base.LocalSpriteDepth.Text:
                return 10;
            case MenuEntry_Base.LocalSpriteDepth.Text_Outline:
                return 11;
            case MenuEntry_Base.LocalSpriteDepth.Button:
                return 12;
            case MenuEntry_Base.LocalSpriteDepth.Content:
                return 14;
            case MenuEntry_Base.LocalSpriteDepth.Border_Highlight:
                return 15;
            case MenuEntry_Base.LocalSpriteDepth.Rectangle_Front:
                return 16;
            case MenuEntry_Base.LocalSpriteDepth.Rectangle_Mid:
                return 18;
            case MenuEntry_Base.LocalSpriteDepth.Rectangle_Back:
                return 19;
            case MenuEntry_Base.LocalSpriteDepth.Background:
                return 20;
            }

            return 0;
        }
        #endregion

        #region Implementation - Handlers - ScrollableMenu

        public override void SetRenderLayer(int iRenderLayer)
        {
            // The null checks are needed because these sprites exist only when the entry was built
            // with an object ID.
            if (m_pSprite_ObjectDecal_Front != null)
            {
                m_pSprite_ObjectDecal_Front.gameObject.layer = iRenderLayer;
            }
            if (m_pSprite_ObjectIcon != null)
            {
                m_pSprite_ObjectIcon.gameObject.layer = iRenderLayer;
            }
            if (m_pSprite_ObjectDecal_Back != null)
            {
                m_pSprite_ObjectDecal_Back.gameObject.layer = iRenderLayer;
            }
            base.SetRenderLayer(iRenderLayer);
        }
        #endregion

        #region Configuration

        private JSON_Menus_Game.JSON_BuildingStorage.JSON_EntryConfig_BuildingCard m_pConfig;

        #endregion

        #region Utility Functions
        public override void Destroy()
        {

            // These three sprites are created by this class, so they are released here before the
            // base teardown.
            MTLTK2D.SafeDestroy(ref m_pSprite_ObjectDecal_Back);
            MTLTK2D.SafeDestroy(ref m_pSprite_ObjectDecal_Front);
            MTLTK2D.SafeDestroy(ref m_pSprite_ObjectIcon);
            base.Destroy();
        }

        /// <summary>
        /// Builds a two-point mapping: progress 0 maps to DisplayMinimumRatio and progress 1 maps
        /// to DisplayMaximumRatio. For example, with settings of 0.1 and 0.9 the map holds {0→0.1,
        /// 1→0.9}.
        /// </summary>
        private SortedDictionary<float, float> ProgressToDisplayMap()
        {
            SortedDictionary<float, float> dict = new SortedDictionary<float, float>();
            dict.Add(0f, m_pConfig.DisplayMinimumRatio);
            dict.Add(1f, m_pConfig.DisplayMaximumRatio);
            return dict;
        }
        #endregion
    }
}
