/*
 * Builds the deed-style card face on top of the base card menu. It maps the base menu's depth
 * slots onto its own depth enum. After the base build, Show resolves one object for the card: a
 * building or person in auto-storage among the card's object IDs, or else the inventory's next
 * object ID. From that object it draws the name, icon, decals, a cost line and a hotel-upgrade
 * badge. Whether the cost line appears depends on tutorial and unlock state and on placed versus
 * acquired counts. The sprites are kept in fields and released in Destroy.
 */
using RALREVAN;
using RALREVAN.WB;
using UnityEngine;
using RALREVAN.TK2D;
using System;
using LevelManager = RALREVAN.WB.LevelManager;
using ResourceSpecManager = RALREVAN.TK2D.ResourceSpecManager;

namespace Game
{
	public class View_Deed : View_Card
	{
		#region types

		/// <summary>
		/// Values rise from Scroller_Min 0 and Scroller_Max 12 through Text 13 and Cost_Background
		/// 20 to Background 27. COUNT is 28, and LAST aliases Background.
		/// </summary>
		public enum LocalSpriteDepth
		{
			UNSPECIFIED = -1,

			Scroller_Min,
			Scroller_Max = 12,

			Text,
			Text_Outline,

			ButtonDecal,
			Button,

			HotelUpgrade_TextBackground,
			HotelUpgrade_Icon,

			Cost_Icon,
			Cost_Background,
			
			ObjectDecal_Front,
			ObjectIcon,
			Rectangle_Front,
			ObjectDecal_Back,
			Rectangle_Mid,
			Rectangle_Back,
			Background,
			
			COUNT,
			LAST = Background
		}

		#endregion

		#region public methods
		
		public View_Deed (CardSpec pCardSpec, int iIndex, AppearanceContext eAppearanceContext)
			: base (pCardSpec, iIndex, eAppearanceContext)
		{
		}

		/// <summary>
		/// Any base slot not listed here, including Scroller_Min, resolves to depth 0.
		/// </summary>
		public override int ResolveLocalSpriteDepth (Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
		{
			switch (eLocalSpriteDepth) {
				case Menu_Base.LocalSpriteDepth.Scroller_Max:
					return (int) LocalSpriteDepth.Scroller_Max;
				case Menu_Base.LocalSpriteDepth.Text:
					return (int) LocalSpriteDepth.Text;
				case Menu_Base.LocalSpriteDepth.Text_Outline:
					return (int) LocalSpriteDepth.Text_Outline;
				case Menu_Base.LocalSpriteDepth.ButtonDecal:
					return (int) LocalSpriteDepth.ButtonDecal;
				case Menu_Base.LocalSpriteDepth.Button:
					return (int) LocalSpriteDepth.Button;
				case Menu_Base.LocalSpriteDepth.Rectangle_Front:
					return (int) LocalSpriteDepth.Rectangle_Front;
				case Menu_Base.LocalSpriteDepth.Rectangle_Mid:
					return (int) LocalSpriteDepth.Rectangle_Mid;
				case Menu_Base.LocalSpriteDepth.Rectangle_Back:
					return (int) LocalSpriteDepth.Rectangle_Back;
				case Menu_Base.LocalSpriteDepth.Background:
					return (int) LocalSpriteDepth.Background;
				default:
					return (int) LocalSpriteDepth.Scroller_Min;
			}
		}

		/// <summary>
		/// All seven sprite fields that Show may fill are released before the base teardown,
		/// whether or not the last Show created them. Because the base Show calls Destroy, this
		/// also runs at the start of every Show.
		/// </summary>
		public override void Destroy ()
		{
			RALREVAN.TK2D.MTLTK2D.SafeDestroy (ref m_pSprite_ObjectDecal_Front);

			RALREVAN.TK2D.MTLTK2D.SafeDestroy (ref m_pSprite_ObjectIcon);

			RALREVAN.TK2D.MTLTK2D.SafeDestroy (ref m_pSprite_ObjectDecal_Back);

			RALREVAN.TK2D.MTLTK2D.SafeDestroy (ref m_pSprite_Background_Cost);

			RALREVAN.TK2D.MTLTK2D.SafeDestroy (ref m_pSprite_CostIcon);
			
			RALREVAN.TK2D.MTLTK2D.SafeDestroy (ref m_pSprite_HotelUpgrade_TextBackground);

			RALREVAN.TK2D.MTLTK2D.SafeDestroy (ref m_pSprite_HotelUpgrade_Icon);

			base.Destroy ();
		}

		#endregion
		
		#region reimplemented methods

		/// <summary>
		/// The base build runs first: it clears the previous sprites and creates the menu. The deed
		/// parts then get their own push and pop of layer 10.
		/// </summary>
		public override void Show ()
		{
			base.Show ();

			RALREVAN.TK2D.MTLTK2D.Get.PushRenderLayer (10);

			/// object

			CardSpec pCardSpec = base.CardSpec;
			JSON_Menus_Game.JSON_View_Card_Deed pDeedConfig = JSONData.Get.Menus_Game.View_Card_Deed;
			
			// The inner rectangle goes to depth 26, behind the property-colour band at 23.
			CreateRectangle ("Rect_Inner", pDeedConfig.RectangleConfig_InnerView, (int) LocalSpriteDepth.Rectangle_Back);

			// Only cards in a property set get a colour band. The colour is looked up by casting
			// the set ID to an index.
			if (pCardSpec.PropertySetID != PropertySetID.NONE) {
				Color pPropSetColor = (Color) JSONData.Get.AssetMap_Game.PropertySetColors [(int) pCardSpec.PropertySetID].ColorizeKey ();
				RALREVAN.TK2D.Rectangle pPropSetRect = CreateRectangle ("PropertyColor", pDeedConfig.RectangleConfig_PropertyColor, (int) LocalSpriteDepth.Rectangle_Front);

				pPropSetRect.SetColor_Fill (pPropSetColor);
			}
			
			string sObjectID = null;
			bool bHasAutoStoredObject = false;

			// The IDs are checked in order, and the first one with an auto-stored building or
			// person wins. For each ID, buildings are checked before people.
			for (int ii = 0; ii < pCardSpec.ObjectIDs.Length; ii++) {
				string sTestObjectID = pCardSpec.ObjectIDs [ii];

				if (BuildingStorageManager.Get.HasAutoStoredBuilding (sTestObjectID)) {
					sObjectID = sTestObjectID;
					bHasAutoStoredObject = true;
					break;
				}

				if (PersonStorageManager.Get.HasAutoStoredPerson (sTestObjectID)) {
					sObjectID = sTestObjectID;
					bHasAutoStoredObject = true;
					break;
				}
			}

			// Without an auto-stored match, the inventory picks the object. A null or empty result
			// skips every part of the face that depends on the object.
			if (!bHasAutoStoredObject) {
				sObjectID = CardInventory.Get.GetNextObjectID (pCardSpec);
			}

			if (!string.IsNullOrEmpty (sObjectID)) {
				// A building spec takes precedence over a person spec. If neither is found, the
				// name shows as empty and the cost stays null, so the cost line is skipped.
				RALREVAN.WB.BuildingSpec pBuildingSpec = RALREVAN.WB2D.WorldObjectSpecManager.Get.GetBuildingSpec (sObjectID);
				PersonSpec_Game pPersonSpec = PersonSpecManager.Get.GetPersonSpec (sObjectID) as PersonSpec_Game;

				string sObjectName = null;
				ResourceCollection pPlacingCost = null;

				if (pBuildingSpec != null) {
					sObjectName = pBuildingSpec.GetDisplayName ();
					pPlacingCost = pBuildingSpec.GetNextPurchaseTransaction ();
				} else if (pPersonSpec != null) {
					sObjectName = pPersonSpec.GetDisplayName ();
					pPlacingCost = pPersonSpec.PlacingCost;
				}

				// Rent cards use the coloured text style, and all other inventory types use the
				// uncoloured one.
				if (this.CardSpec.InventoryType == CardInventoryType.Rent) {
					SetText ("Text_ObjectName", pDeedConfig.TextConfig_ColoredBuilding, sObjectName ?? string.Empty);
				} else {
					SetText ("Text_ObjectName", pDeedConfig.TextConfig_UncoloredBuilding, sObjectName ?? string.Empty);
				}
				
				RALREVAN.TK2D.RALREVANText pObjectNameText = GetText ("Text_ObjectName");

				if (JSONData.Get.AssetMap_Game.PropertiesWithAltTextColor.Contains (pCardSpec.PropertySetID)) {
					pObjectNameText.SetColor ((Color) pDeedConfig.Color_CardText_Alternate.ToColor ());
				}

				// With no property set there is no colour band, so the name moves to its alternate
				// position.
				if (pCardSpec.PropertySetID == PropertySetID.NONE) {
					pObjectNameText.SetPositionXY (pDeedConfig.Pos_ObjectName_Alternate.V2);
				}

				Vector2 vDecalPos, vObjIconPos;
				string sDecalAssetBack;
				Color pColorDecalBack;
				
				// Cards with no set use the alternate decal positions, back asset and colour.
				// Cards in a set tint the back decal with their set colour.
				if (pCardSpec.PropertySetID == PropertySetID.NONE) {
					vDecalPos = pDeedConfig.Pos_ObjectDecal_Front_Alternate.V2;
					vObjIconPos = pDeedConfig.Pos_ObjectIcon_Alternate.V2;
					 sDecalAssetBack = pDeedConfig.Asset_ObjectDecal_Back_Alternate;
					pColorDecalBack = pDeedConfig.Color_ObjectDecal_Back_Alternate.ToColor ();
				} else {
					vDecalPos = pDeedConfig.Pos_ObjectDecal_Front.V2;
					vObjIconPos = pDeedConfig.Pos_ObjectIcon.V2;
					sDecalAssetBack = pDeedConfig.Asset_ObjectDecal_Back;
					pColorDecalBack = (Color) JSONData.Get.AssetMap_Game.PropertySetColors [(int) pCardSpec.PropertySetID].ColorizeKey ();
				}

				// Only the first icon listed for the object is drawn.
				string sObjectIconAssetName = CardSpecManager.Get.GetObjectIconsFromObjectID (sObjectID) [ 0 ];

				// The sprites are parented to PositionParent, so they follow MoveCard's position
				// and scale.
				m_pSprite_ObjectDecal_Front = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite (null, pDeedConfig.Asset_ObjectDecal_Front, (int) LocalSpriteDepth.ObjectDecal_Front, PositionParent.transform);
				m_pSprite_ObjectDecal_Front.SetPositionXY (vDecalPos);

				m_pSprite_ObjectIcon = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite (null, sObjectIconAssetName, (int) LocalSpriteDepth.ObjectIcon, PositionParent.transform);
				m_pSprite_ObjectIcon.SetPositionXY (vObjIconPos);

				m_pSprite_ObjectDecal_Back = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite (null, sDecalAssetBack, (int) LocalSpriteDepth.ObjectDecal_Back, PositionParent.transform);
				m_pSprite_ObjectDecal_Back.SetPositionXY (pDeedConfig.Pos_ObjectDecal_Back.V2);
				m_pSprite_ObjectDecal_Back.SetColor (pColorDecalBack);

				bool bUpgradeNeeded;
				string sPromptingAmountText;

				// An untutorial-locked, unlocked card needs no upgrade and gets no prompt. A
				// tutorial-locked card needs an upgrade but gets no prompt. A locked card with
				// none placed is prompted with its next unlock level, or with the XP that level
				// needs when full experience is shown; for example, level 5 shows "5" or the
				// abbreviated XP for level 5. A locked card that has some placed gets no prompt.
				bool bLockedFromTutorial = TutorialManager.Get.IsCardTutorialLocked (this.CardSpec);
				if (!bLockedFromTutorial && CardInventory.Get.IsCardUnlocked (this.CardSpec)) {
					bUpgradeNeeded = false;
					sPromptingAmountText = null;
				} else {
					bUpgradeNeeded = true;
					if (bLockedFromTutorial) {
						sPromptingAmountText = null;
					} else if (CardInventory.Get.GetNumCardsPlaced (this.CardSpec) == 0) {
						long iLevelOfNextUnlock = CardInventory.Get.GetLevelOfNextUnlock (this.CardSpec);

						if (LevelManager.Get.ShouldDisplayFullExperience ()) {
							iLevelOfNextUnlock = LevelRequirementsManager.Get.GetExperienceRequiredForLevel ((int) iLevelOfNextUnlock, "xp");
						}

						sPromptingAmountText = RALREVAN.Util.Text.GetAbbreviatedNumber (iLevelOfNextUnlock);
					} else {
						sPromptingAmountText = null;
					}
				}

				// This count is compared with iAcquiredCards below to decide whether another copy
				// can be placed.
				int iNumCardsPlaced = CardInventory.Get.GetNumCardsPlaced (this.CardSpec);
				int iAcquiredCards;

				// Prorated Building Cards only show cards unlocked from evolution. This is a change from age 1 and 2, which
				// showed you all of the unlocked cards in your inventory, not just what you could buy with your acquired buildings.

				if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHouseOrHotel (sObjectID)) {
					// For houses and hotels, a card that needs an upgrade counts only its placed
					// cards, so placed < acquired can't hold. An unlocked card adds the cards
					// still in inventory.
					if (bUpgradeNeeded) {
						iAcquiredCards = iNumCardsPlaced;
					} else {
						iAcquiredCards = CardInventory.Get.GetNumCardsPlaced (this.CardSpec) + CardInventory.Get.GetNumCardsInInventory (this.CardSpec);
					}
				} else {
					// Objects that are not houses or hotels count every unlocked card.
					iAcquiredCards = CardInventory.Get.GetNumCardsUnlocked (this.CardSpec);
				}
				
				// Cost to purchase building

				if (pPlacingCost != null) {
					// A cost is shown only when another copy can be placed (for example, 2 placed
					// of 3 acquired), the card has unlimited uses, or the object comes from
					// storage. It is also shown only when there is no prompt text. With 3 placed
					// of 3 acquired and limited uses, the cost is hidden.
					if (iNumCardsPlaced < iAcquiredCards || this.CardSpec.UnlimitedUses || bHasAutoStoredObject) {
						if (sPromptingAmountText == null) {
							if (!bHasAutoStoredObject) {
								foreach (string sResourceCode in pPlacingCost.GetResourceCodes ()) {
									// Counts are negated for display, so a count of -1500 shows as
									// 1500 with separators.
									string sCostText = RALREVAN.Util.Text.ConvertToStringWithDecimalSeparators (-pPlacingCost.GetResourceCount (sResourceCode));

									SetText ("Text_Cost", pDeedConfig.TextConfig_Cost, sCostText ?? string.Empty);

									// Affordability is checked against the whole transaction, not
									// just this resource.
									if (!ResourceManager.Get.CanAffordTransaction (pPlacingCost, false)) {
										GetText ("Text_Cost").SetColor ((Color) pDeedConfig.Color_CostIfCannotAfford.ToColor ());
									}

									// The icon is parented to the cost text, so its depth is
									// relative to it: Cost_Icon 19 minus Text 13 gives 6.
									m_pSprite_CostIcon = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite (null, ResourceSpecManager.Get.GetAsset (sResourceCode, "Large Card Icon"), (int) (LocalSpriteDepth.Cost_Icon - LocalSpriteDepth.Text), GetText ("Text_Cost").transform);
									// The icon is moved left by half the text width: text 80 wide
									// shifts it 40 left of Pos_CostIcon.
									Vector2 vTextSize = GetText ("Text_Cost").GetSize () * 0.5f;
									Vector2 vResIconPos = new Vector2 (pDeedConfig.Pos_CostIcon.V2.x - vTextSize.x, pDeedConfig.Pos_CostIcon.V2.y);
									m_pSprite_CostIcon.SetPositionXY (vResIconPos);
								}
							} else {
								// An object placed from storage gets the cost text with null
								// content and no resource icon.
								SetText ("Text_Cost", pDeedConfig.TextConfig_Cost, null);
							}

							string sCostBackgroundAssetName = pDeedConfig.Asset_Background_Cost;
							m_pSprite_Background_Cost = RALREVAN.TK2D.TK2DFactory.Get.CreateSlicedSprite (null, sCostBackgroundAssetName, null, (int) (LocalSpriteDepth.Cost_Background), PositionParent.transform);
							m_pSprite_Background_Cost.anchor = pDeedConfig.Anchor_Background_Cost;
							// The background widens with the text: a configured width of 30 plus
							// text 80 wide gives 110.
							Vector2 vCostSize = new Vector2 (pDeedConfig.Size_Background_Cost.V2.x + GetText ("Text_Cost").GetSize ().x, pDeedConfig.Size_Background_Cost.V2.y);
							m_pSprite_Background_Cost.SetDimensions (vCostSize);
							m_pSprite_Background_Cost.SetPositionXY (pDeedConfig.Pos_Background_Cost.V2);
						}
					}
				}

				// This checks the spec's first object ID, not the resolved sObjectID, and it runs
				// only when an object was resolved.
				if (HouseHotelProgressionManager.Get.IsHotelUpgradeID (pCardSpec.ObjectIDs [0])) {
					SetText ("Text_HotelUpgrade", pDeedConfig.TextConfig_HotelUpgrade, null);

					m_pSprite_HotelUpgrade_TextBackground = RALREVAN.TK2D.TK2DFactory.Get.CreateSlicedSprite (null, pDeedConfig.SlicedSpriteConfig_HotelUpgrade_Background.Asset, pDeedConfig.SlicedSpriteConfig_HotelUpgrade_Background.Borders, (int) LocalSpriteDepth.HotelUpgrade_TextBackground, PositionParent.transform);
					m_pSprite_HotelUpgrade_TextBackground.anchor = pDeedConfig.SlicedSpriteConfig_HotelUpgrade_Background.Anchor;
					m_pSprite_HotelUpgrade_TextBackground.SetPositionXY (pDeedConfig.SlicedSpriteConfig_HotelUpgrade_Background.Pos.V2);
					m_pSprite_HotelUpgrade_TextBackground.SetDimensions (pDeedConfig.SlicedSpriteConfig_HotelUpgrade_Background.Size.V2);

					m_pSprite_HotelUpgrade_Icon = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite (null, pDeedConfig.SpriteConfig_HotelUpgrade_Icon.Asset, (int)LocalSpriteDepth.HotelUpgrade_Icon, PositionParent.transform);
					m_pSprite_HotelUpgrade_Icon.SetPositionXY (pDeedConfig.SpriteConfig_HotelUpgrade_Icon.Pos.V2);
					m_pSprite_HotelUpgrade_Icon.SetScaleForSize (pDeedConfig.SpriteConfig_HotelUpgrade_Icon.Size.V2);
				}
			}

			RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer ();
		}

		#endregion

		#region protected methods

		/// <summary>
		/// The base Show calls this while creating the menu. From inventory, the house-or-hotel
		/// variant is chosen from the inventory's next object ID, ignoring any auto-stored match.
		/// Every other context passes null.
		/// </summary>
		override protected RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig GetMenuConfig ()
		{
			if (CurrentAppearanceContext == AppearanceContext.PopupFromInventory) {
				if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHouseOrHotel (CardInventory.Get.GetNextObjectID (this.CardSpec))) {
					return JSONData.Get.Menus_Game.View_Card_Deed.MenuConfig_FromInventory_HouseOrHotel;
				} else {
					return JSONData.Get.Menus_Game.View_Card_Deed.MenuConfig_FromInventory_NonHouseOrHotel;
				}
			} else {
				return null;
			}
		}

		/// <summary>
		/// MoveCardAndDestroy sends deed cards to one configured screen point.
		/// </summary>
		override protected Vector2 GetDestinationPosition ()
		{
			return JSONData.Get.ScreenPositions_Game.Views.Card.Destination_Cards.V2;
		}

		#endregion

		#region data
		
		/// <summary>
		/// Show creates these only when their conditions hold; Destroy releases each one.
		/// </summary>
		tk2dSprite m_pSprite_ObjectDecal_Front;
		tk2dSprite m_pSprite_ObjectIcon;
		tk2dSprite m_pSprite_ObjectDecal_Back;

		tk2dSlicedSprite m_pSprite_Background_Cost;
		tk2dSprite m_pSprite_CostIcon;

		tk2dSlicedSprite m_pSprite_HotelUpgrade_TextBackground;
		tk2dSprite m_pSprite_HotelUpgrade_Icon;
		
		#endregion
	}
}
