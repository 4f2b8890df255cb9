/*
 * Builds one card tile in a scrollable menu from a CardSpec. The constructor first works out lock
 * state from tutorial and inventory queries. It then picks the object the card shows, preferring
 * an auto-stored building or person over the inventory's next object, and creates sprites and
 * texts for the icon, name, cost, count, new marker and hotel upgrade. Flags set early (permanent
 * lock, temporary lock, count visibility, lock messages) steer the later blocks, so their order
 * matters. SetRenderLayer and Destroy work over the sprite fields, and Update animates the new
 * icon using the config the constructor stored.
 */
using System;
using RALREVAN;
using RALREVAN.TK2D;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// A card tile whose sprites are created only where the card's state calls for them, so any
    /// sprite field may still be null after construction.
    /// </summary>
    public class MenuEntry_Card : RALREVAN.TK2D.MenuEntry_Base
    {
        //========================================
        // Nested Classes/Structs:
        //========================================
        public enum LocalSpriteDepth {
            /// <summary>
            /// Starting at -1 makes CardCount_Text 0, so each member's integer value is its
            /// position in the list: Background is 23 and COUNT is 24. ResolveLocalSpriteDepth
            /// returns these same numbers for the base-class depths, so reordering this enum means
            /// updating that switch too.
            /// </summary>
            UNSPECIFIED = -1,

            CardCount_Text,
            CardCount_Back,
            NetWorthIcon,
            LockedText,
            LockedIcon,
            LockedCover,
            NewIcon,
            FreeToBuy,
            CrossOutIcon,
            Text,
            Text_Outline,
            Button,
            HotelUpgrade_TextBackground,
            HotelUpgrade_Icon,
            Cost_Icon,
            Cost_Background,
            ObjectDecal_Front,
            Content,
            Border_Highlight,
            Rectangle_Front,
            ObjectDecal_Back,
            Rectangle_Mid,
            Rectangle_Back,
            Background,

            COUNT,
            /// <summary>
            /// LAST aliases the final real layer, while COUNT stays one past it (24).
            /// </summary>
            LAST = Background
        }

        //----------------------------------------

        private enum TextID
        {
            /// <summary>
            /// Each member's ToString() is the key passed to SetText and GetText, so renaming a
            /// member changes the key that stores that text.
            /// </summary>
            Locked,
            Locked_Level,
            ObjectName,
            Cost,
            FreeToBuy,
            CardCount,
            HotelUpgrade
        }

        //========================================
        // Fields:
        //========================================
        private CardSpec m_pCardSpec;
        /// <summary>
        /// Set in the constructor and read again in Update for the new-icon curves and scale, so it
        /// must be assigned before any Update runs.
        /// </summary>
        private JSON_Menus_Game.JSON_Vault.JSON_EntryConfig_Card m_pConfig;

        //Fully Revealed Components:
        private tk2dSprite m_pSprite_ObjectDecal_Front = null;
        /// <summary>
        /// The object icon is drawn at Content depth and is tinted when the card is temporarily
        /// locked.
        /// </summary>
        private tk2dSprite m_pSprite_ObjectIcon = null;
        private tk2dSprite m_pSprite_ObjectDecal_Back = null;
        /// <summary>
        /// Sized each build to fit the cost text's width.
        /// </summary>
        private tk2dSlicedSprite m_pSprite_Background_Cost = null;
        private tk2dSprite m_pSprite_CostIcon = null;
        /// <summary>
        /// Created only when the placed/max count is visible.
        /// </summary>
        private tk2dSlicedSprite m_pSprite_Background_CardCount = null;

        //Locked Components:
        private tk2dSprite m_pSprite_LockedIcon = null;

        //Common Components:
        private tk2dSprite m_pSprite_NewIcon = null;

        //Free Cards:
        private tk2dSprite m_pSprite_CrossOutIcon = null;

        //Networth Cards:
        private tk2dSprite m_pSprite_NetWorth = null;

        //Hotel Upgrade:
        private tk2dSlicedSprite m_pSprite_HotelUpgrade_TextBackground = null;
        /// <summary>
        /// This and the text background are created only for unlocked hotel-upgrade cards.
        /// </summary>
        private tk2dSprite m_pSprite_HotelUpgrade_Icon = null;

        //========================================
        // Properties:
        //========================================
        public CardSpec Spec { get { return m_pCardSpec; } }

        //----------------------------------------

        //========================================
        // Constructor:
        //========================================
        public MenuEntry_Card(RALREVAN.TK2D.ScrollableMenu pScrollableMenu, CardSpec pCardSpec)
            : this(
                pScrollableMenu,
                pScrollableMenu.ScrollableMenuConfig,
                pScrollableMenu.ContentObject,
                pScrollableMenu.Entries.Count,
                2,
                pCardSpec
            )
        {
        }

        //----------------------------------------

        public MenuEntry_Card(RALREVAN.TK2D.ScrollableMenu pScrollableMenu, RALREVAN.TK2D.JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig pConfig, GameObject pContentObject, int iViewIndex, int iSpriteDepth, CardSpec pCardSpec)
        {
            // The spec is stored before base.Create so that Spec already holds this card during
            // creation.
            m_pCardSpec = pCardSpec;

            base.Create(pScrollableMenu, pConfig, pContentObject, iViewIndex, iSpriteDepth);

            //-------------------------

            {
                // The tile background takes the colour of the card's rarity in every state.
                Color pCardColor = CardSpecManager.Get.GetCardRaritySpec(m_pCardSpec.Rarity).Color;
                this.SetBackgroundColor(pCardColor, State.ALL);
            }

            //-------------------------

            m_pConfig = JSONData.Get.Menus_Game.Vault.EntryConfig_Card;

            // Centre of the inner-view rectangle, for example pos (10,20) and size (100,140) give
            // (60,90). Scaling pivots there, and the parent is offset by the negative so content
            // keeps its place; the tutorial pulse at the end then grows the card from its centre.
            Vector2 vRelativeCenter = m_pConfig.RectangleConfig_InnerView.Pos.V2 + m_pConfig.RectangleConfig_InnerView.Size.V2 * 0.5f;
            this.SetScalePosition(vRelativeCenter);
            this.SetParentOffsetPosition(-vRelativeCenter);

            //-------------------------
            // Rectangles:
            //-------------------------
            this.CreateRectangle("Rect_Inner", m_pConfig.RectangleConfig_InnerView, (int)LocalSpriteDepth.Rectangle_Back);

            //-------------------------
            // Locked/Disabled:
            //-------------------------
            bool bPermanentlyLocked = false;
            // These flags drive the later lock text, locked icon, count, cost and new-icon blocks.
            bool bTemporarilyLocked = false;
            bool bCardCountVisible = false;
            string sCardLockOverride = null;
            string sCardLockCustomMessage = null;

            // Fully available card: not held back by the tutorial and unlocked in the inventory.
            if(TutorialManager.Get.IsCardTutorialLocked(m_pCardSpec) == false && CardInventory.Get.IsCardUnlocked(m_pCardSpec))
            {
                // Cards with unlimited uses never show a placed/max count.
                bCardCountVisible = !m_pCardSpec.UnlimitedUses;
                bTemporarilyLocked = false;
                bPermanentlyLocked = false;
            }
            else
            {
                // A tutorial lock overrides everything else: the card counts as both permanently
                // and temporarily locked, shows the tutorial text, and hides the count.
                if(TutorialManager.Get.IsCardTutorialLocked(m_pCardSpec))
                {
                    bPermanentlyLocked = true;
                    bTemporarilyLocked = true;
                    bCardCountVisible = false;
                    sCardLockOverride = m_pConfig.TextKey_Locked_Tutorial.LocalizeKey();
                }
                else
                {
                    // Not unlocked in the inventory, so permanently locked. The next branch splits
                    // on whether copies are already placed.
                    bPermanentlyLocked = true;

                    // With nothing placed yet, the card is greyed out and shows when it will
                    // unlock.
                    if(CardInventory.Get.GetNumCardsPlaced(m_pCardSpec) == 0)
                    {
                        bTemporarilyLocked = true;
                        bCardCountVisible = false;
                        sCardLockOverride = m_pConfig.TextKey_Locked_First.LocalizeKey();
                        // The unlock level can be swapped for the experience that level needs,
                        // then abbreviated for display. Either way it goes into the Locked_Level
                        // text below.
                        long iLevel = CardInventory.Get.GetLevelOfNextUnlock(m_pCardSpec);
                        if(RALREVAN.WB.LevelManager.Get.ShouldDisplayFullExperience())
                        {
                            iLevel = RALREVAN.LevelRequirementsManager.Get.GetExperienceRequiredForLevel((int)iLevel, "xp");
                        }
                        sCardLockCustomMessage = RALREVAN.Util.Text.GetAbbreviatedNumber(iLevel);
                    }
                    else
                    {
                        // Copies already placed: the card stays permanently locked but keeps a
                        // visible count and no lock texts. Its max count then equals its placed
                        // count, so it reads full.
                        bCardCountVisible = true;
                        bTemporarilyLocked = false;
                        sCardLockOverride = null;
                        sCardLockCustomMessage = null;
                    }
                }
            }

            //-------------------------

            if(bPermanentlyLocked)
            {
                // In the placed-copies case both lock strings are null, so neither lock text is
                // drawn.
                if(sCardLockOverride != null)
                {
                    this.SetText(TextID.Locked.ToString(), m_pConfig.TextConfig_Locked, sCardLockOverride);
                    RALREVAN.TK2D.RALREVANText pLockText = this.GetText(TextID.Locked.ToString());

                    pLockText.SetLocalDepth((int)LocalSpriteDepth.LockedText);
                }

                // Only the nothing-placed case sets a custom message; the net-worth icon is drawn
                // next to it.
                if(sCardLockCustomMessage != null)
                {
                    this.SetText(TextID.Locked_Level.ToString(), m_pConfig.TextConfig_Locked_Level, sCardLockCustomMessage);
                    RALREVAN.TK2D.RALREVANText pLockLevelText = this.GetText(TextID.Locked_Level.ToString());

                    pLockLevelText.SetLocalDepth((int)LocalSpriteDepth.LockedText);

                    //-------------------------

                    m_pSprite_NetWorth = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_NetWorthIcon, (int)LocalSpriteDepth.NetWorthIcon, this.ParentTransform);
                    m_pSprite_NetWorth.SetPositionXY(m_pConfig.Pos_NetWorthIcon.V2);
                }
            }

            //-------------------------

            if(m_pCardSpec.PropertySetID != PropertySetID.NONE)
            {
                // The property set's enum value indexes PropertySetColors directly, so that list
                // needs an entry at every index the cards use.
                Color pObjectColor = JSONData.Get.AssetMap_Game.PropertySetColors[(int)m_pCardSpec.PropertySetID].ColorizeKey();

                //-------------------------
                // Rectangle Property Color:
                //-------------------------
                RALREVAN.TK2D.Rectangle pRectangle_Lock = this.CreateRectangle("PropertyColor", m_pConfig.RectangleConfig_PropertyColor, (int)LocalSpriteDepth.Rectangle_Front);
                // The coloured band reuses this same colour as the back decal in the property-set
                // branch below.
                pRectangle_Lock.SetColor_Fill(pObjectColor);
            }

            //----------------------------------------
            // To pick riht ojbect icon:
            //----------------------------------------

            string sObjectID = null;

            // An auto-stored object takes priority over the inventory's next object and hides the
            // count.
            bool bFoundStored = false;

            // The first object ID with a stored building or person wins. For each ID, buildings
            // are checked before persons.
            for(int i=0; i<m_pCardSpec.ObjectIDs.Length; i++)
            {
                string sIterObjectID = m_pCardSpec.ObjectIDs[i];

                if(RALREVAN.WB.BuildingStorageManager.Get.HasAutoStoredBuilding(sIterObjectID))
                {
                    sObjectID = sIterObjectID;
                    bFoundStored = true;
                    break;
                }
                else if(RALREVAN.WB.PersonStorageManager.Get.HasAutoStoredPerson(sIterObjectID))
                {
                    sObjectID = sIterObjectID;
                    bFoundStored = true;
                    break;
                }
            }

            //-------------------------

            if(bFoundStored == false)
            {
                // Without a stored object, the inventory decides which of the card's objects comes
                // next.
                sObjectID = CardInventory.Get.GetNextObjectID(m_pCardSpec);
            }
            else
            {
                // A stored object is shown instead of a countable placement, so the count is
                // hidden even if an earlier branch enabled it.
                bCardCountVisible = false;
            }

            //-------------------------

            if(string.IsNullOrEmpty(sObjectID) == false)
            {
                //-------------------------
                // Determine which spec we're using:
                //-------------------------

                RALREVAN.WB.BuildingSpec pBuildingSpec = RALREVAN.WB2D.WorldObjectSpecManager.Get.GetBuildingSpec(sObjectID);
                // Building specs take precedence; if neither lookup matches, the name and cost
                // stay null.
                PersonSpec_Game pPersonSpec = PersonSpecManager.Get.GetPersonSpec(sObjectID) as PersonSpec_Game;

                //-------------------------

                RALREVAN.ResourceCollection pCost = null;

                string sObjectName = null;
                if(pBuildingSpec != null)
                {
                    sObjectName = pBuildingSpec.GetDisplayName();
                    // Buildings use their next purchase transaction as the cost, while persons use
                    // a fixed placing cost.
                    pCost = pBuildingSpec.GetNextPurchaseTransaction();
                }
                else if(pPersonSpec != null)
                {
                    sObjectName = pPersonSpec.GetDisplayName();
                    pCost = pPersonSpec.PlacingCost;
                }

                //-------------------------

                bool bShowObjectName = true;
                Vector2 vDecalFrontPosition = Vector2.zero;
                Vector2 vObjectIconPosition = Vector2.zero;
                Vector2 vLockedPosition = Vector2.zero;
                string sGraphicID_DecalBack = null;
                Color pDecalBackColor;
                // Cards with no property set use the alternate layout and back-decal colour. In
                // that layout the object name is hidden while the card is temporarily locked.
                if(m_pCardSpec.PropertySetID == PropertySetID.NONE)
                {
                    vDecalFrontPosition = m_pConfig.Pos_ObjectDecal_Front_Alternate.V2;
                    vObjectIconPosition = m_pConfig.Pos_ObjectIcon_Alternate.V2;
                    sGraphicID_DecalBack = m_pConfig.Asset_ObjectDecal_Back_Alternate;
                    pDecalBackColor = m_pConfig.Color_ObjectDecal_Back_Alternate.ToColor();
                    vLockedPosition = m_pConfig.Pos_LockedIconAlternate.V2;
                    bShowObjectName = bTemporarilyLocked == false;
                }
                else
                {
                    vDecalFrontPosition = m_pConfig.Pos_ObjectDecal_Front.V2;
                    vObjectIconPosition = m_pConfig.Pos_ObjectIcon.V2;
                    sGraphicID_DecalBack = m_pConfig.Asset_ObjectDecal_Back;
                    vLockedPosition = m_pConfig.Pos_LockedIcon.V2;
                    // The property-set back decal uses the same colour as the property band
                    // rectangle.
                    pDecalBackColor = JSONData.Get.AssetMap_Game.PropertySetColors[(int)m_pCardSpec.PropertySetID].ColorizeKey();
                }

                //-------------------------
                string sBuildingIcon = CardSpecManager.Get.GetObjectIconsFromObjectID(sObjectID)[0];

                m_pSprite_ObjectDecal_Front = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_ObjectDecal_Front, (int)LocalSpriteDepth.ObjectDecal_Front, this.ParentTransform);
                m_pSprite_ObjectDecal_Front.SetPositionXY(vDecalFrontPosition);

                m_pSprite_ObjectIcon = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, sBuildingIcon, (int)LocalSpriteDepth.Content, this.ParentTransform);
                m_pSprite_ObjectIcon.SetPositionXY(vObjectIconPosition);
                m_pSprite_ObjectIcon.SetScaleXY(m_pConfig.Scale_ObjectIcon);

                // A temporarily locked card gets a lock icon at the layout's lock position and a
                // dimmed object icon.
                if(bTemporarilyLocked)
                {
                    m_pSprite_LockedIcon = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_LockedIcon, (int)LocalSpriteDepth.LockedIcon, this.ParentTransform);
                    m_pSprite_LockedIcon.SetPositionXY(vLockedPosition);

                    //-------------------------

                    m_pSprite_ObjectIcon.SetColor(m_pConfig.Color_CardIconDisabled.ToColor());
                }

                if(bShowObjectName)
                {
                    // Rent cards use the coloured building text config; all other inventory types
                    // use the uncoloured one.
                    if(this.Spec.InventoryType == CardInventoryType.Rent)
                    {
                        this.SetText(TextID.ObjectName.ToString(), m_pConfig.TextConfig_ColoredBuilding, sObjectName ?? string.Empty);
                    }
                    else
                    {
                        this.SetText(TextID.ObjectName.ToString(), m_pConfig.TextConfig_UncoloredBuilding, sObjectName ?? string.Empty);
                    }

                    RALREVAN.TK2D.RALREVANText pObjectNameText = GetText(TextID.ObjectName.ToString());

                    // Some property sets override the name colour, and no-set cards move the name
                    // to the alternate position.
                    if(JSONData.Get.AssetMap_Game.PropertiesWithAltTextColor.Contains(m_pCardSpec.PropertySetID))
                    {
                        pObjectNameText.SetColor(m_pConfig.Color_CardText_Alternate.ToColor());
                    }

                    if(m_pCardSpec.PropertySetID == PropertySetID.NONE)
                    {
                        pObjectNameText.SetPositionXY(m_pConfig.Pos_ObjectName_Alternate.V2);
                    }
                }

                //-------------------------

                m_pSprite_ObjectDecal_Back = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, sGraphicID_DecalBack, (int)LocalSpriteDepth.ObjectDecal_Back, this.ParentTransform);
                m_pSprite_ObjectDecal_Back.SetPositionXY(m_pConfig.Pos_ObjectDecal_Back.V2);
                m_pSprite_ObjectDecal_Back.SetColor(pDecalBackColor);

                //-------------------------

                int iNumPlaced = CardInventory.Get.GetNumCardsPlaced(m_pCardSpec);
                int iNumForMaxCost;

                // For houses and hotels, a permanently locked card caps max at its placed count,
                // while an unlocked one adds held copies (2 placed + 1 in inventory gives max 3).
                // Other objects use the number of cards unlocked.
                if(HouseHotelProgressionManager.Get.IsWorldObjectIDAHouseOrHotel(sObjectID))
                {
                    if(bPermanentlyLocked)
                    {
                        iNumForMaxCost = iNumPlaced;
                    }
                    else
                    {
                        iNumForMaxCost = CardInventory.Get.GetNumCardsPlaced(m_pCardSpec)
                                       + CardInventory.Get.GetNumCardsInInventory(m_pCardSpec);
                    }
                }
                else
                {
                    iNumForMaxCost = CardInventory.Get.GetNumCardsUnlocked(m_pCardSpec);
                }

                //-------------------------

                if(pCost != null)
                {
                    // Cost shows while more can be placed (2 < 3), for unlimited cards, or for a
                    // stored object. With 3 placed of 3 and neither exception, no cost block
                    // appears.
                    bool bShowCost = iNumPlaced < iNumForMaxCost ||
                                    m_pCardSpec.UnlimitedUses ||
                                    bFoundStored;

                    // Cost is suppressed while the unlock-level message is on the card.
                    if(bShowCost && sCardLockCustomMessage == null)
                    {
                        if(bFoundStored == false)
                        {
                            // Each resource code rewrites the same Cost text and cost icon field.
                            // The count is negated before formatting, so a stored -1500 reads as
                            // 1500 with separators.
                            foreach(string sResourceCode in pCost.GetResourceCodes())
                            {
                                string sResourceValue = RALREVAN.Util.Text.ConvertToStringWithDecimalSeparators(-pCost.GetResourceCount(sResourceCode));
                                this.SetText(TextID.Cost.ToString(), m_pConfig.TextConfig_Cost, sResourceValue);

                                // The cost turns to the cannot-afford colour, unless the tutorial
                                // makes this card free in that case; the free-to-buy block below
                                // handles that case.
                                if(RALREVAN.ResourceManager.Get.CanAffordTransaction(pCost, false) == false &&
                                   TutorialManager.Get.IsCardFreeIfCannotAfford(m_pCardSpec) == false)
                                {
                                    GetText(TextID.Cost.ToString()).SetColor(m_pConfig.Color_CostIfCannotAfford.ToColor());
                                }

                                // The icon is parented to the cost text's transform, so its
                                // position below is relative to that text.
                                m_pSprite_CostIcon = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, RALREVAN.ResourceSpecManager.Get.GetAsset(sResourceCode, "Small Card Icon"), (int)LocalSpriteDepth.LockedCover, this.GetText(TextID.Cost.ToString()).transform);
                                m_pSprite_CostIcon.SetScaleXY(m_pConfig.Scale_Icon, m_pConfig.Scale_Icon);

                                Vector2 vTextSize = this.GetText(TextID.Cost.ToString()).GetSize() * 0.5f;
                                Vector2 vIconPosition = m_pConfig.Pos_CostIcon.V2;
                                // The icon's x is moved left by half the text width. For example,
                                // icon x 40 and text width 60 give 40 - 30 = 10.
                                Vector2 vTextPosition = new Vector2(vIconPosition.x - vTextSize.x, m_pConfig.Pos_CostIcon.V2.y);

                                m_pSprite_CostIcon.SetPositionXY(vTextPosition);
                            }
                        }
                        else
                        {
                            // A stored object still gets a Cost text, but with no string passed
                            // in.
                            this.SetText(TextID.Cost.ToString(), m_pConfig.TextConfig_Cost, null);
                        }

                        //-------------------------

                        m_pSprite_Background_Cost = RALREVAN.TK2D.TK2DFactory.Get.CreateSlicedSprite(null, m_pConfig.Asset_Background_Cost, null, (int)LocalSpriteDepth.Cost_Background, this.ParentTransform);

                        m_pSprite_Background_Cost.anchor = m_pConfig.Anchor_Background_Cost;

                        //-------------------------

                        Vector2 vSize = new Vector2(m_pConfig.Size_Background_Cost.V2.x + this.GetText(TextID.Cost.ToString()).GetSize().x, m_pConfig.Size_Background_Cost.V2.y);

                        m_pSprite_Background_Cost.SetDimensions(vSize);
                        m_pSprite_Background_Cost.SetPositionXY(m_pConfig.Pos_Background_Cost.V2);
                    }
                }

                //-------------

                if(TutorialManager.Get.IsCardFreeIfCannotAfford(m_pCardSpec) &&
                   ResourceManager.Get.CanAffordTransaction(pCost, false) == false)
                {
                    this.SetText(TextID.FreeToBuy.ToString(), m_pConfig.TextConfig_FreeToBuy, null);
                    RALREVAN.TK2D.RALREVANText pFreeText = this.GetText(TextID.FreeToBuy.ToString());
                    pFreeText.Rotate_Degrees(m_pConfig.Rotation_Degrees_Text_FreeToBuy);
                    pFreeText.SetLocalDepth((int)LocalSpriteDepth.FreeToBuy);

                    m_pSprite_CrossOutIcon = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_CrossOutIcon, (int)LocalSpriteDepth.CrossOutIcon, this.ParentTransform);
                    m_pSprite_CrossOutIcon.SetPositionXY(m_pConfig.Pos_CrossOutIcon.V2);
                }
            }

            //-------------------------
            // Count:
            //-------------------------
            if(bCardCountVisible)
            {
                int iNumPlaced = CardInventory.Get.GetNumCardsPlaced(m_pCardSpec);
                int iNumForMaxCost;

                if(HouseHotelProgressionManager.Get.IsWorldObjectIDAHouseOrHotel(sObjectID))
                {
                    if(bPermanentlyLocked)
                    {
                        iNumForMaxCost = iNumPlaced;
                    }
                    else
                    {
                        iNumForMaxCost = CardInventory.Get.GetNumCardsPlaced(m_pCardSpec)
                                       + CardInventory.Get.GetNumCardsInInventory(m_pCardSpec);
                    }
                }
                else
                {
                    iNumForMaxCost = CardInventory.Get.GetNumCardsUnlocked(m_pCardSpec);
                }

                this.SetText(TextID.CardCount.ToString(), m_pConfig.TextConfig_CardCount, string.Concat(iNumPlaced.ToString(), "/", iNumForMaxCost.ToString()));
                RALREVAN.TK2D.RALREVANText pCardCountText = this.GetText(TextID.CardCount.ToString());

                pCardCountText.SetLocalDepth((int)LocalSpriteDepth.CardCount_Text);

                // A full count, such as 3/3, or over-full, is drawn in the disabled colour.
                if(iNumPlaced >= iNumForMaxCost)
                {
                    pCardCountText.SetColor(m_pConfig.Color_CardCountDisabled.ToColor());
                }

                //-------------------------

                m_pSprite_Background_CardCount = RALREVAN.TK2D.TK2DFactory.Get.CreateSlicedSprite(null, m_pConfig.SpriteConfig_CountBackground.Asset, m_pConfig.SpriteConfig_CountBackground.Borders, (int)LocalSpriteDepth.CardCount_Back, this.ParentTransform);

                m_pSprite_Background_CardCount.anchor = m_pConfig.SpriteConfig_CountBackground.Anchor;
                m_pSprite_Background_CardCount.SetPositionXY(m_pConfig.SpriteConfig_CountBackground.Pos.V2);
                m_pSprite_Background_CardCount.SetDimensions(m_pConfig.SpriteConfig_CountBackground.Size.V2);
            }

            //-------------------------
            // New:
            //-------------------------
            if(bPermanentlyLocked == false &&
               ((CardInventory.Get.IsCardNew(m_pCardSpec) && TutorialManager.Get.ShouldSuppressNewCardIndicators() == false) ||
                (TutorialManager.Get.GetCardSpecIDForForcedNewIndicator() == m_pCardSpec.CardID)))
            {
                m_pSprite_NewIcon = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_NewIcon, (int)LocalSpriteDepth.NewIcon, this.ParentTransform);
                m_pSprite_NewIcon.SetPositionXY(m_pConfig.Pos_NewIcon.V2);
                m_pSprite_NewIcon.SetScaleXY(m_pConfig.Scale_NewIcon.V2);
            }

            //-------------------------
            // Hotel Upgrade:
            //-------------------------
            if(bPermanentlyLocked == false && HouseHotelProgressionManager.Get.IsHotelUpgradeID(pCardSpec.ObjectIDs[0]))
            {
                this.SetText(TextID.HotelUpgrade.ToString(), m_pConfig.TextConfig_HotelUpgrade, null);

                //-------------------------

                m_pSprite_HotelUpgrade_TextBackground = RALREVAN.TK2D.TK2DFactory.Get.CreateSlicedSprite(null, m_pConfig.SlicedSpriteConfig_HotelUpgrade_Background.Asset, m_pConfig.SlicedSpriteConfig_HotelUpgrade_Background.Borders, (int)LocalSpriteDepth.HotelUpgrade_TextBackground, this.ParentTransform);

                m_pSprite_HotelUpgrade_TextBackground.anchor = m_pConfig.SlicedSpriteConfig_HotelUpgrade_Background.Anchor;
                m_pSprite_HotelUpgrade_TextBackground.SetPositionXY(m_pConfig.SlicedSpriteConfig_HotelUpgrade_Background.Pos.V2);
                m_pSprite_HotelUpgrade_TextBackground.SetDimensions(m_pConfig.SlicedSpriteConfig_HotelUpgrade_Background.Size.V2);

                //-------------------------

                m_pSprite_HotelUpgrade_Icon = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, m_pConfig.SpriteConfig_HotelUpgrade_Icon.Asset, (int)LocalSpriteDepth.HotelUpgrade_Icon, this.ParentTransform);

                m_pSprite_HotelUpgrade_Icon.SetPositionXY(m_pConfig.SpriteConfig_HotelUpgrade_Icon.Pos.V2);
                m_pSprite_HotelUpgrade_Icon.SetScaleForSize(m_pConfig.SpriteConfig_HotelUpgrade_Icon.Size.V2);
            }

            //-------------------------

            if(this.ShouldPulseCard())
            {
                this.StartAnimateView(this.ScaleTransform, this.GetCardPulseConfig());
            }
        }

        //========================================
        // Public Methods:
        //========================================
        public override int ResolveLocalSpriteDepth(RALREVAN.TK2D.MenuEntry_Base.LocalSpriteDepth eLocalSpriteDepth)
        {
            // Maps the base class's depth names to this class's LocalSpriteDepth numbers, for
            // example Content to 17 and Background to 23, so base-created parts interleave with
            // this card's own sprites. Depths not listed fall back to 0.
            switch(eLocalSpriteDepth)
            {
                case RALREVAN.TK2D.MenuEntry_Base.LocalSpriteDepth.Text: return 9;

                case RALREVAN.TK2D.MenuEntry_Base.LocalSpriteDepth.Text_Outline: return 10;

                case RALREVAN.TK2D.MenuEntry_Base.LocalSpriteDepth.Button: return 11;

                case RALREVAN.TK2D.MenuEntry_Base.LocalSpriteDepth.Content: return 17;

                case RALREVAN.TK2D.MenuEntry_Base.LocalSpriteDepth.Border_Highlight: return 18;

                case RALREVAN.TK2D.MenuEntry_Base.LocalSpriteDepth.Rectangle_Front: return 19;

                case RALREVAN.TK2D.MenuEntry_Base.LocalSpriteDepth.Rectangle_Mid: return 21;

                case RALREVAN.TK2D.MenuEntry_Base.LocalSpriteDepth.Rectangle_Back: return 22;

                case RALREVAN.TK2D.MenuEntry_Base.LocalSpriteDepth.Background: return 23;

                default: return 0;
            }
        }

        //----------------------------------------

        public override void Destroy()
        {
            // The pulse animation on the scale transform is stopped before the sprites it moves
            // are destroyed.
            this.StopAnimateView(this.ScaleTransform);

            // Each sprite is passed by ref; the texts made with SetText are not handled here.
            RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pSprite_ObjectDecal_Front);
            RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pSprite_ObjectIcon);
            RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pSprite_ObjectDecal_Back);
            RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pSprite_Background_Cost);
            RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pSprite_CostIcon);
            RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pSprite_Background_CardCount);

            RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pSprite_LockedIcon);
            RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pSprite_NewIcon);

            RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pSprite_NetWorth);

            RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pSprite_HotelUpgrade_TextBackground);
            RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pSprite_HotelUpgrade_Icon);

            base.Destroy();
        }

        //----------------------------------------

        public override void SetRenderLayer(int iRenderLayer)
        {
            // Each sprite is optional depending on the card's state, so every field is
            // null-checked before its layer is set.
            if(m_pSprite_ObjectDecal_Front != null)
            {
                m_pSprite_ObjectDecal_Front.gameObject.layer = iRenderLayer;
            }

            if(m_pSprite_ObjectIcon != null)
            {
                m_pSprite_ObjectIcon.gameObject.layer = iRenderLayer;
            }

            if(m_pSprite_ObjectDecal_Back != null)
            {
                m_pSprite_ObjectDecal_Back.gameObject.layer = iRenderLayer;
            }

            if(m_pSprite_Background_Cost != null)
            {
                m_pSprite_Background_Cost.gameObject.layer = iRenderLayer;
            }

            if(m_pSprite_CostIcon != null)
            {
                m_pSprite_CostIcon.gameObject.layer = iRenderLayer;
            }

            if(m_pSprite_Background_CardCount != null)
            {
                m_pSprite_Background_CardCount.gameObject.layer = iRenderLayer;
            }

            if(m_pSprite_LockedIcon != null)
            {
                m_pSprite_LockedIcon.gameObject.layer = iRenderLayer;
            }

            if(m_pSprite_NewIcon != null)
            {
                m_pSprite_NewIcon.gameObject.layer = iRenderLayer;
            }

            if(m_pSprite_NetWorth != null)
            {
                m_pSprite_NetWorth.gameObject.layer = iRenderLayer;
            }

            if(m_pSprite_CrossOutIcon != null)
            {
                m_pSprite_CrossOutIcon.gameObject.layer = iRenderLayer;
            }

            if(m_pSprite_HotelUpgrade_TextBackground != null)
            {
                m_pSprite_HotelUpgrade_TextBackground.gameObject.layer = iRenderLayer;
            }

            if(m_pSprite_HotelUpgrade_Icon != null)
            {
                m_pSprite_HotelUpgrade_Icon.gameObject.layer = iRenderLayer;
            }

            //-------------------------

            base.SetRenderLayer(iRenderLayer);
        }

        //----------------------------------------

        public override void Update(float fDeltaTime)
        {
            // The base update runs first, then the new icon bounces if it exists and is showing.
            base.Update(fDeltaTime);

            //-------------------------

            if(m_pSprite_NewIcon != null && m_pSprite_NewIcon.IsShowing())
            {
                // A shared HUD timer wrapped into one bounce period keeps every card's icon in
                // step. For example, timer 2.5 with duration 1 evaluates the curves at 0.5.
                float fTimer = HUD.Get.NewIconBounceTimer % JSONData.Get.Tuning_Game.Menus.NewIcon_BounceDuration;
                // The curves multiply the configured scale on each axis separately, so a curve
                // value of 1 leaves that axis at its configured size.
                Vector2 vScale = m_pConfig.Scale_NewIcon.V2;
                vScale.x *= RALREVAN.InspectorTuning.Get.GetCurve(m_pConfig.Curve_ScaleX_NewIcon).Evaluate(fTimer);
                vScale.y *= RALREVAN.InspectorTuning.Get.GetCurve(m_pConfig.Curve_ScaleY_NewIcon).Evaluate(fTimer);

                m_pSprite_NewIcon.SetScaleXY(vScale);
            }
        }

        //========================================
        // Protected Methods:
        //========================================
        protected bool ShouldPulseCard()
        {
            // The tutorial decides per card whether it pulses; the constructor checks this once at
            // creation.
            return TutorialManager.Get.ShouldPulseCard(m_pCardSpec);
        }
        
        //----------------------------------------

        protected RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_ViewAnimationConfig GetCardPulseConfig()
        {
            // Every pulsing card uses the tutorial's "Default_Pulse" animation; the key must exist
            // in that dictionary.
            return JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["Default_Pulse"].AnimationConfig;
        }
    }
}
