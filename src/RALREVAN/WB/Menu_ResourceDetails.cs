/*
 * Builds and runs a popup showing details for one resource: its name, its count, an inventory
 * icon, its production time, its ingredients, a button that jumps to the producing structure and,
 * in the home world, UI for asking others to help with a building order. Create loads a JSON
 * config keyed by the chosen appearance and builds every text and sprite inside a pushed render
 * layer. It also computes four candidate offsets around the anchor and places the popup above it;
 * UpdatePositionToFitOnScreen later picks among those offsets. Update keeps the help-request
 * countdown live, Notify_ResourcesChanged refreshes the counts, and Destroy tears down the owned
 * pieces before raising OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.Util;

namespace RALREVAN.WB {
	/// <summary>
	/// Only the most recently constructed instance is reachable through Get.
	/// </summary>
	public class Menu_ResourceDetails : Menu_ScriptedPresentation {
		/// <summary>
		/// Lower values draw in front: TutorialHand at 0 is topmost and TouchInterceptor at 17 is
		/// bottommost. COUNT is the 18 values from 0 to 17, which leaves out UNSPECIFIED, and LAST
		/// is the highest value.
		/// </summary>
		public enum LocalSpriteDepth {
			UNSPECIFIED		= -1,

			// This order of these is crucial for sprites which exist at the same depth as scripted presentations
			TutorialHand	= 0,	// Should always be on top of everything else.
			ResourceDisplay_Min = 1,
			ResourceDisplay_Max = 4,
			ProfilePicture = 5,
			ProfileBorder = 6,
			Scroller_Min = 7,
			Scroller_Max = 8,
			Text = 9,
			Text_Outline = 10,
			ButtonDecal = 11,
			Button = 12,
			Rectangle_Front = 13,
			Rectangle_Mid = 14,
			Rectangle_Back = 15,
			Background = 16,
			TouchInterceptor = 17, // Should always be on bottom.

			COUNT = 18,
			LAST = 17,
		}

		/// <summary>
		/// Create uses ToString of these members as keys into the JSON ResourceDetails config, so
		/// renaming a member needs a matching config key.
		/// </summary>
		public enum Appearance {
			Simple,
			SimpleWithCount, // A resource name and description, plus a texture count and icon in the top right
			SimpleWithCountLinkAndTime, // A resource name and description, plus a texture count & icon in top right, link to structure at center right, and time at bottom
			BuildingUpgrade,
			Production,
		}

		/// <summary>
		/// Pushed around every block that creates sprites, and also given to the scripted
		/// presentation when the request button pulses.
		/// </summary>
		private const int c_iRenderLayer = 9;
		/// <summary>
		/// Passed to SocialHelpManager both for the level needed to be helped and for the cooldown
		/// check.
		/// </summary>
		private const int c_iHelpPriority = 2;

		// ====== INSTANCE ======
		public Menu_ResourceDetails() {
			// Each construction overwrites the static instance, so the latest one wins.
			s_instance = this;
		}

		~Menu_ResourceDetails() {
			// Clears the static only if it still points here, so collecting an older instance does
			// not clear a newer one.
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		/// <summary>
		/// Raised at the very end of Destroy, after the base teardown has run.
		/// </summary>
		public event Action OnDestroy;

		/// <summary>
		/// Maps the shared base depths onto this menu's local order. Any base value not listed here
		/// falls to TutorialHand, which is depth 0, the front.
		/// </summary>
		public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth) {
			switch(eLocalSpriteDepth) {
			case Menu_Base.LocalSpriteDepth.Scroller_Min: return (int)LocalSpriteDepth.Scroller_Min;
			case Menu_Base.LocalSpriteDepth.Scroller_Max: return (int)LocalSpriteDepth.Scroller_Max;
			case Menu_Base.LocalSpriteDepth.Text: return (int)LocalSpriteDepth.Text;
			case Menu_Base.LocalSpriteDepth.Text_Outline: return (int)LocalSpriteDepth.Text_Outline;
			case Menu_Base.LocalSpriteDepth.ButtonDecal: return (int)LocalSpriteDepth.ButtonDecal;
			case Menu_Base.LocalSpriteDepth.Button: return (int)LocalSpriteDepth.Button;
			case Menu_Base.LocalSpriteDepth.Rectangle_Front: return (int)LocalSpriteDepth.Rectangle_Front;
			case Menu_Base.LocalSpriteDepth.Rectangle_Mid: return (int)LocalSpriteDepth.Rectangle_Mid;
			case Menu_Base.LocalSpriteDepth.Rectangle_Back: return (int)LocalSpriteDepth.Rectangle_Back;
			case Menu_Base.LocalSpriteDepth.Background: return (int)LocalSpriteDepth.Background;
			default: return (int)LocalSpriteDepth.TutorialHand;
			}
		}

		// ====== CLASS ======
		public static Menu_ResourceDetails Get { get { return s_instance; } }
		private static Menu_ResourceDetails s_instance;

		private Vector2 m_vSize;

		private UIResourceCostList m_pUIResourceCostDisplay_Ingredients;
		private UIResourceCostList m_pUIResourceCostDisplay_LevelLockXPReq;

		/// <summary>
		/// Static and rebuilt on every Create from the current size and config offset;
		/// UpdatePositionToFitOnScreen reads it, so that method needs a prior Create.
		/// </summary>
		private static Dictionary<Direction_2D_4Way, Vector2> s_dct_eOffsetDirection_to_vPosition = null;

		private tk2dSprite m_pSprite_InventoryIcon;

		private tk2dSlicedSprite m_pSprite_TimeBackground;

		private tk2dSprite m_pSprite_FullXPIcon;

		private Appearance m_eAppearance;

		protected Appearance AppearanceType { get { return m_eAppearance; } }


		/// <summary>
		/// Vertical edge of the name text, its Y plus half its height; the ingredient list and the
		/// legacy description are shifted by it so they sit clear of the name.
		/// </summary>
		private Vector2 m_vNameOffset;


		private string m_strResourceCode;
		public string ResourceCode { get { return m_strResourceCode; } }

		private BuildingObject m_pBuilding = null;

		private JSON_Menus_WB.JSON_ResourceDetails m_pConfig;

		/// <summary>
		/// Acts as a toggle: calling it again for the resource already shown closes the popup, and
		/// calling it for a different resource rebuilds. The render-layer push here must be matched
		/// by the pop at the end.
		/// </summary>
		public void Create(Transform pParentTransform, int iMinDepth_Global, string strResourceCode, Appearance eAppearance, BuildingObject pBuilding = null) {
			// If we're already showing this menu for the same resource and we seek to create it again, then we're closing the existing version.
			if(Showing && strResourceCode == m_strResourceCode) {
				// Same resource while showing means a second tap, so the popup closes instead of
				// rebuilding.
				Close();
				return;
			}

			// Do a proper destroy if we're already showing this
			if(Showing) {
				// Destroy clears the old resource code and the owned sprites and lists before new
				// ones are created.
				Destroy();
			}

			m_strResourceCode = strResourceCode;
			m_eAppearance = eAppearance;
			m_pBuilding = pBuilding;

			// Load the specific JSON configuration
			m_pConfig = JSONData.Get.Menus_WB.ResourceDetails[m_eAppearance.ToString()];

			// Create the bubble and associated text
			MTLTK2D.Get.PushRenderLayer(c_iRenderLayer);

			// The base Create must run before any SetText, CreateSprite or PositionParent use
			// below.
			Create("Menu Context Resource Details", iMinDepth_Global, 0, m_pConfig.MenuConfig);
			SetParentTransform(pParentTransform);
			SetPositionRoot(new Vector2(0, 0));

			// IsUnlocked in this class returns false only when a production spec exists, so the
			// locked branches further down can read the spec directly.
			bool bIsUnlocked = IsUnlocked();

			// Size depends on whether the resource is locked / unlocked, and what type of production good it is (/if it is one)
			m_vSize = GetSize();
			// GetSize picks the size from config by appearance and ingredient count; the offsets
			// below depend on it.
			SetBackgroundSize(m_vSize);

			Vector2 vOffset = m_pConfig.Offset.V2;

			// We'll mostly be using these positions as relative positions for the top boundary, since it's the most likely one we'll use unless we're
			// against the top or left screen boundary
			Vector2 vTopLeft = -(m_vSize / 2.0f);
			// Each entry is the popup's top-left corner relative to the anchor. Example: with size
			// (200,100) and offset (10,20), vTopLeft is (-100,-50); Up is (-100,-120), Down
			// (-100,20), Left (-210,-50) and Right (10,-50).
			s_dct_eOffsetDirection_to_vPosition = new Dictionary<Direction_2D_4Way, Vector2>() {
				{ Direction_2D_4Way.Up, vTopLeft + new Vector2(0, (-vOffset.y) - (m_vSize.y / 2.0f)) },
				{ Direction_2D_4Way.Left, vTopLeft + new Vector2((-vOffset.x) - (m_vSize.x / 2.0f), 0) },
				{ Direction_2D_4Way.Right, vTopLeft + new Vector2(vOffset.x + (m_vSize.x / 2.0f), 0.0f) },
				{ Direction_2D_4Way.Down, vTopLeft + new Vector2(0, vOffset.y + (m_vSize.y / 2.0f)) },
			};

			// Bigger texts are set first

			// Resource Name - Always present
			string strDisplayName = GetDisplayName();
			long iCurrentResourceCount = ResourceManager.Get.GetResourceCount(m_strResourceCode);
			// This is empty for resources that are not production goods, which suppresses the
			// bottom time text below.
			string strTextAtBottom = GetBottomText();
			SetText("Text_ResourceName", m_pConfig.TextConfig_ResourceName, strDisplayName ?? string.Empty);
			RALREVANText pNameText = GetText("Text_ResourceName");
			// Needed before the ingredient list and description are placed, since both are
			// translated by it.
			m_vNameOffset = new Vector2(0, pNameText.GetPositionY() + (pNameText.GetSize().y / 2.0f));

			// The spec is null for resources that are not production goods. The Production
			// appearance reads it without a check, so that appearance expects a production good.
			ProductionGoodSpec pProductionGoodSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(m_strResourceCode);

			if(bIsUnlocked) {
				if(eAppearance != Appearance.Simple) {
					// Resource Count - for this an all other appearances except Simple
					SetText("Text_ResourceCount", m_pConfig.TextConfig_ResourceCount, iCurrentResourceCount.ToString());
					// InventoryID indexes the configured icon array; out-of-range IDs and empty
					// names simply show no icon.
					if(ResourceSpecManager.Get.GetResourceSpec(strResourceCode).InventoryID < m_pConfig.Asset_InventoryIcons.Length) {
						string strInventoryIconName = m_pConfig.Asset_InventoryIcons[ResourceSpecManager.Get.GetResourceSpec(strResourceCode).InventoryID];
						if(!string.IsNullOrEmpty(strInventoryIconName)) {
							m_pSprite_InventoryIcon = TK2DFactory.Get.CreateSprite(null, strInventoryIconName, (int)LocalSpriteDepth.Rectangle_Front, PositionParent.transform);
							m_pSprite_InventoryIcon.SetPositionXY(m_pConfig.Pos_InventoryIcon.V2);
							m_vNameOffset = new Vector2(0, pNameText.GetPositionY() + (pNameText.GetSize().y / 2.0f));
						}
					}

					// Requires both a config entry for the time text and a non-empty production
					// time.
					if(m_pConfig.TextConfig_ProductionTime != null && !string.IsNullOrEmpty(strTextAtBottom)) {
						// Bottom text with background
						SetText("Text_ProductionTime", m_pConfig.TextConfig_ProductionTime, strTextAtBottom);
						// The background is parented to the time text and centered on it, so it
						// moves with the text.
						m_pSprite_TimeBackground = TK2DFactory.Get.CreateSlicedSprite(null, m_pConfig.Asset_TimeBackground, null, (int)LocalSpriteDepth.ResourceDisplay_Max, GetText("Text_ProductionTime").transform);
						m_pSprite_TimeBackground.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
						m_pSprite_TimeBackground.SetPositionXY(0, 0);
						m_pSprite_TimeBackground.SetDimensions(m_pConfig.Size_TimeBackground.V2);
					}

				}
				
				// Production Icons
				if(eAppearance == Appearance.Production) {
					m_pUIResourceCostDisplay_Ingredients = new UIResourceCostList(
						pProductionGoodSpec.IngredientTransaction, m_pConfig.ResourceGrid_Ingredients,
						(int)LocalSpriteDepth.ResourceDisplay_Min, "Production Structure Ingredient Icon", PositionParent.transform,
						false, false,
						ResourceManager.Get.GetFullResourceCollection(),
						Color.red
						);
					// Create translates the list by the name offset, while Notify_ResourcesChanged
					// later sets its position to that offset outright.
					m_pUIResourceCostDisplay_Ingredients.ParentObject.transform.TranslateXY(m_vNameOffset);
				}
				
				// Description - for all but production - Though we need it for going to structure buttons 
				else if(eAppearance == Appearance.BuildingUpgrade || eAppearance == Appearance.Simple || eAppearance == Appearance.SimpleWithCount || eAppearance == Appearance.SimpleWithCountLinkAndTime) {
					// GetDescription fills in the producing structure's name where the text has
					// the structure placeholder.
					string strDescription = GetDescription();
					SetText("Text_Description", m_pConfig.TextConfig_Description, strDescription ?? string.Empty);
					// Legacy layouts push the description down by the name offset; newer ones rely
					// on the configured position alone.
					if(m_pConfig.AdjustDescriptionBasedOnNameSize_Legacy) {
						GetText("Text_Description").TranslateXY(m_vNameOffset);
					}
				}

				// Go to structure button - for buildings and large ones
				if(eAppearance == Appearance.BuildingUpgrade || eAppearance == Appearance.SimpleWithCountLinkAndTime) {
					// The button is made only for production goods, because OnClick_GoToStructure
					// reads the spec's structure ID.
					if(pProductionGoodSpec != null) {
						tk2dSprite pButtonSprite;
						RALREVAN.TK2D.Button pButton_GoToStructure = CreateButton("Button_GoToStructure", m_pConfig.ButtonConfig_GoToStructure, OnClick_GoToStructure, out pButtonSprite);
						// The button sprite may come back null, in which case the animation is
						// registered without a transform.
						Transform pButtonSpriteTransform = pButtonSprite != null ? pButtonSprite.transform : null;
						pButton_GoToStructure.RegisterAnimation("Default", pButtonSpriteTransform);
					}
				}

				// Home house helping
				if(eAppearance == Appearance.BuildingUpgrade && pProductionGoodSpec != null && GameLogic.Get.IsInHomeWorld() && FeaturesManager.Get.IsFeatureEnabled("HouseOrderHelp")) {
					// The line that separates on the buildings and on the specific resource
					CreateSprite(m_pConfig.SpriteConfig_VerticalDivider);

					// Set by the call below; true means the player can still help with the
					// currently requested resource.
					bool bCanHelp_ComesFirstWayInArguments;
					// Null means the building has no open help request, which leads to the level
					// and cooldown checks.
					string strResourceIDCurrentlyRequested = BuildingOrderHelpManager.Get.GetRequestedResource(pBuilding, out bCanHelp_ComesFirstWayInArguments);

					// There are three outcomes: a request exists and can be helped, a request
					// exists and is already made, or no request exists.
					if(strResourceIDCurrentlyRequested != null) {
						if(bCanHelp_ComesFirstWayInArguments) {
							// If the request is for this resource, the helper's profile is shown;
							// if it is for another resource, a greyed request button with no click
							// handler and a disabled collider appears.
							if(m_strResourceCode == strResourceIDCurrentlyRequested) {
								SetText("Text_HelpedBy", m_pConfig.TextConfig_HelpedBy);
								CreateSprite(m_pConfig.SpriteConfig_HelpedBy_ProfileBorder, (int)LocalSpriteDepth.ProfileBorder);
								CreateSprite(m_pConfig.SpriteConfig_HelpedBy_ProfilePicture, (int)LocalSpriteDepth.ProfilePicture);
							} else {
								tk2dSprite pButtonSprite_RequestHelp;
								RALREVAN.TK2D.Button pButton_RequestHelp = CreateButton("Button_RequestHelp", m_pConfig.ButtonConfig_RequestHelp, null, out pButtonSprite_RequestHelp);
								pButton_RequestHelp.DisableCollider();
								pButton_RequestHelp.GetNormalSprite().SwitchToAlternateMaterial();
								pButtonSprite_RequestHelp.SwitchToAlternateMaterial();
								RALREVANText pText = SetText("Text_RequestHelp", m_pConfig.TextConfig_RequestHelp);
								pText.SetColor(Color.gray);
							}
						} else {
							// The request has already been made, so only a status text and sprite
							// are shown.
							SetText("Text_HelpRequested", m_pConfig.TextConfig_HelpRequested);
							CreateSprite(m_pConfig.SpriteConfig_HelpRequested);
						}
					} else {
						// With no open request, the player must first reach the level needed to be
						// helped.
						int iLevelRequiredToAskForHelp = SocialHelpManager.Get.GetUnlockLevel_ToBeHelped(c_iHelpPriority);
						int iCurrentLevel = LevelManager.Get.GetLevel("xp");
						bool bLevelLocked = iCurrentLevel < iLevelRequiredToAskForHelp;

						if(bLevelLocked) {
							RALREVANText pLockedDescriptionText = SetText("Text_LevelLocked", m_pConfig.TextConfig_LevelLocked_Description);
							pLockedDescriptionText.SetPositionXY(m_pConfig.Pos_RightSide_Center.V2);
							// Shows the XP total needed for that level as a one-item cost list
							// parented to the locked text.
							m_pUIResourceCostDisplay_LevelLockXPReq = new UIResourceCostList(
								new ResourceCollection("xp", LevelRequirementsManager.Get.GetExperienceRequiredForLevel(iLevelRequiredToAskForHelp, "xp")),
								m_pConfig.ResourceGrid_LevelLocked_XPRequired,
								-8,
								"Resource Details Level Locked XP Requirement Icon", pLockedDescriptionText.transform
								);
							// Lifts the cost list by half the text height so it sits against the
							// text.
							m_pUIResourceCostDisplay_LevelLockXPReq.ParentObject.transform.TranslateY(Mathf.Round(0.5f * pLockedDescriptionText.GetHeight()));

							// Recenters the pair vertically. Example: a first-resource Y of 30 and
							// an amount text height of 20 give round(0.5*(30+10)) = 20, so the
							// text moves down 20.
							float fMoveAmount = Mathf.Round((0.5f * (m_pConfig.ResourceGrid_LevelLocked_XPRequired.Pos_FirstResource.V2.y + (0.5f * m_pUIResourceCostDisplay_LevelLockXPReq.ResourceCostList[0].Text_Amount.GetHeight()))));
							pLockedDescriptionText.TranslateY(-fMoveAmount);
						} else {
							int iTimeUntilCanAskForHelp;
							// If help is still on cooldown, a countdown is built instead; Update
							// later swaps it for the request button once the cooldown ends.
							bool bCanAskForHelp = SocialHelpManager.Get.CanAskForHelp(c_iHelpPriority, out iTimeUntilCanAskForHelp);
							if(bCanAskForHelp) {
								CreateUI_RequestHelp();
							} else {
								CreateUI_RequestHelpTimeRemaining(iTimeUntilCanAskForHelp);
							}
						}
					}
				}
			}
			// Full Experience (Locked)
			else if(LevelManager.Get.ShouldDisplayFullExperience()) {
				// Unlock text
				if(m_pConfig.TextConfig_Unlock != null) {
					// Both locked branches need a production spec, which is guaranteed by how
					// IsUnlocked works here.
					SetText("Text_Unlock", m_pConfig.TextConfig_Unlock);
				}

				// Unlock amount text
				if(m_pConfig.TextConfig_UnlockAmount != null) {
					// Gets the XP total required for the level at which this good unlocks.
					long iLevelUnlockAmount = LevelRequirementsManager.Get.GetExperienceRequiredForLevel(pProductionGoodSpec.LevelRequired, "xp");
					string strUnlockNumber = Util.Text.GetAbbreviatedNumber(iLevelUnlockAmount);
					SetText("Text_UnlockAmount", m_pConfig.TextConfig_UnlockAmount, strUnlockNumber);

					// The XP icon is parented to the amount text and placed at a configured offset
					// from it.
					m_pSprite_FullXPIcon = TK2DFactory.Get.CreateSprite(
						null,
						ResourceSpecManager.Get.GetAsset("xp", "Resource Details Menu Icon"),
						(int)LocalSpriteDepth.ResourceDisplay_Max,
						GetText("Text_UnlockAmount").transform
					);
					m_pSprite_FullXPIcon.SetPositionXY(m_pConfig.Pos_ExperienceIcon.V2);
				}
			}
			// Normal (Locked)
			else {
				// For production 
				if(m_pConfig.TextConfig_Unlock != null) {
					// Replaces the level placeholder in the localized unlock text with the
					// required level.
					SetText("Text_Unlock", m_pConfig.TextConfig_Unlock, m_pConfig.TextConfig_Unlock.TextKey.LocalizeKey().Replace("<LEVEL>", pProductionGoodSpec.LevelRequired.ToString()));
				}
			}

			// The popup starts above the anchor; callers can move it later with
			// UpdatePositionToFitOnScreen.
			SetPositionXY(s_dct_eOffsetDirection_to_vPosition[Direction_2D_4Way.Up]);

			// Matches the push made before the base Create.
			MTLTK2D.Get.PopRenderLayer();
		}

		/// <summary>
		/// Coroutines are stopped first. The resource code is cleared, so a later Create for the
		/// same resource builds anew instead of closing. Listeners hear OnDestroy only after the
		/// base teardown.
		/// </summary>
		public override void Destroy() {
			StopAllTrackedCoroutines();

			m_strResourceCode = null;

			RALREVANEngine.SafeDestroy(ref m_pUIResourceCostDisplay_Ingredients);
			RALREVANEngine.SafeDestroy(ref m_pUIResourceCostDisplay_LevelLockXPReq);

			MTLTK2D.SafeDestroy(ref m_pSprite_InventoryIcon);
			MTLTK2D.SafeDestroy(ref m_pSprite_TimeBackground);

			base.Destroy();

			if(OnDestroy != null) {
				OnDestroy();
			}
		}

		public void SetPositionXY(Vector2 vPos) {
			// Rounds to whole units before moving PositionParent.
			vPos = vPos.GetRoundedVector();
			PositionParent.transform.SetPositionXY(vPos);
		}

		/// <summary>
		/// Tests each precomputed offset as a rect at the button position plus that offset against
		/// the HUD bounds. The first one that fits entirely is used at once. Otherwise the search
		/// keeps the smallest reported overlap, with special handling for the sides. The menu is
		/// then placed at the offset alone, relative to its parent.
		/// </summary>
		public void UpdatePositionToFitOnScreen(Vector2 vButtonPos) {
			// This whole thing is very janky and hacky but it gets the job done and that basically means out building inspect menu is close to vanilla HV

			Rect rectBoundsOnScreen = new Rect(JSONData.Get.Menus_WB.HUD.Pos_Bounds.V2.x, JSONData.Get.Menus_WB.HUD.Pos_Bounds.V2.y, JSONData.Get.Menus_WB.HUD.Size_Bounds.V2.x, JSONData.Get.Menus_WB.HUD.Size_Bounds.V2.y);

			// Up is the fallback if no candidate is ever recorded.
			Direction_2D_4Way eBestDirection = Direction_2D_4Way.Up;
			Vector2 vBestOverlap = Vector2.zero;
			foreach(KeyValuePair<Direction_2D_4Way, Vector2> pair in s_dct_eOffsetDirection_to_vPosition) {
				Rect rectPopup = new Rect(vButtonPos.x + pair.Value.x, vButtonPos.y + pair.Value.y, m_vSize.x, m_vSize.y);
				Vector2 vOverlap;
				// IsWithinBounds also reports the overlap vector that the fallback logic below
				// compares.
				if(rectPopup.IsWithinBounds(rectBoundsOnScreen, out vOverlap)) {
					SetPositionXY(pair.Value);
					return;
				}

				if(pair.Key == Direction_2D_4Way.Left || pair.Key == Direction_2D_4Way.Right) {
					// We usually want to prefer an up/down movement over a left/right movement, since parts of the bottom text might displace slightly over something outside of the bounds and that's acceptable.
					// Left Right is not
					if(vOverlap.x == 0 && vOverlap.y != 0) {
						vBestOverlap = vOverlap;
						eBestDirection = pair.Key;
						// The break ends the search on this side even if a later candidate would
						// have fitted entirely.
						break;
					}

					// If only left right are overlapping then we need to check the other values and avoid the early out condition
					if(vBestOverlap.x != 0 || vBestOverlap.y != 0) {
						if(vOverlap.sqrMagnitude < vBestOverlap.sqrMagnitude) {
							vBestOverlap = vOverlap;
							eBestDirection = pair.Key;
						}
					}
				} else {
					if(vBestOverlap.x != 0 || vBestOverlap.y != 0) {
						if(vOverlap.sqrMagnitude < vBestOverlap.sqrMagnitude) {
							vBestOverlap = vOverlap;
							eBestDirection = pair.Key;
						}
					} else {
						// The first up or down candidate that does not fit becomes the baseline
						// for the comparisons that follow.
						vBestOverlap = vOverlap;
						eBestDirection = pair.Key;
					}
				}
			}

			SetPositionXY(s_dct_eOffsetDirection_to_vPosition[eBestDirection]);
		}

		public override void Update(float fDeltaTime) {
			base.Update(fDeltaTime);

			// Runs every frame but only does work while the countdown text exists.
			UpdateRequestTimer();
		}

		#region Receive Notifications

		public void Notify_ResourcesChanged() {
			// The count text exists only for appearances other than Simple, and only when the
			// resource is unlocked.
			if(GetText("Text_ResourceCount") != null) {
				GetText("Text_ResourceCount").SetText(ResourceManager.Get.GetResourceCount(m_strResourceCode).ToString());
			}

			if(m_pUIResourceCostDisplay_Ingredients != null) {
				// The update may create sprites, so it runs inside the menu's render layer like
				// Create.
				MTLTK2D.Get.PushRenderLayer(c_iRenderLayer);

				ProductionGoodSpec pProductionGoodSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(m_strResourceCode);
				m_pUIResourceCostDisplay_Ingredients.UpdateValues(pProductionGoodSpec.IngredientTransaction, ResourceManager.Get.GetFullResourceCollection());
				// Sets the position absolutely to the name offset instead of translating, so
				// repeated updates do not drift.
				m_pUIResourceCostDisplay_Ingredients.ParentObject.transform.SetPositionXY(m_vNameOffset);

				MTLTK2D.Get.PopRenderLayer();
			}
		}

		#endregion Receive Notifications

		/// <summary>
		/// Closes the popup when another UI element is clicked.
		/// </summary>
		public void OnClick_OtherUIItem() {
			if(Showing) {
				Close();
			}
		}

		#region Protected
		protected override int GetDepth(string strDepth) {
			// Depth names from config are parsed against the local enum, so they must match its
			// member names.
			return (int)Extensions_String.ToEnum<LocalSpriteDepth>(strDepth);
		}

		protected virtual string GetDescription() {
			// The structure placeholder is filled only for production goods, using the tuning
			// prefix plus the structure ID as a localization key.
			string strText = ResourceSpecManager.Get.GetResourceSpec(m_strResourceCode).TextKey_Description.LocalizeKey();
			ProductionGoodSpec pProductionGood = ProductionPipelineManager.Get.GetProductionGoodSpec(m_strResourceCode);

			if(pProductionGood != null) {
				strText = strText.Replace("<STRUCTURE>", (JSONData.Get.Tuning_WB.ProductionStructureNameTextKeyPrefix + pProductionGood.ProductionStructureID).LocalizeKey());
			}
			return strText;
		}

		protected virtual string GetDisplayName() {
			return ResourceSpecManager.Get.GetResourceSpec(m_strResourceCode).TextKey_Name.LocalizeKey();
		}

		/// <summary>
		/// Clicking the background closes the popup after the base handling runs.
		/// </summary>
		protected override void OnClick_Background(tk2dUIItem pItem) {
			base.OnClick_Background(pItem);

			Close();
		}

		/// <summary>
		/// Hook with an empty default, called when no structure of the producing type exists.
		/// </summary>
		protected virtual void GoToStructure_NotFound(string strProductionStructureID) {
		}

		/// <summary>
		/// Hook with an empty default, called when the help manager's coroutine reports that the
		/// task was created.
		/// </summary>
		protected virtual void OnHelpTaskCreated() {

		}

		/// <summary>
		/// False by default, so the request button does not pulse unless a subclass overrides this.
		/// </summary>
		protected virtual bool ShouldPulseRequestHelpButton() {
			return false;
		}

		/// <summary>
		/// Read only when ShouldPulseRequestHelpButton returns true.
		/// </summary>
		protected virtual JSON_AssetMap_TK2D.JSON_ViewAnimationConfig GetPulseRequestHelpButtonConfig() {
			return null;
		}
		#endregion protected

		#region Private
		protected virtual void CreateUI_RequestHelp() {
			// This pushes its own layer because it is also called from Update, outside Create's
			// push and pop.
			MTLTK2D.Get.PushRenderLayer(c_iRenderLayer);
			SetText("Text_RequestHelp", m_pConfig.TextConfig_RequestHelp);
			tk2dSprite pSprite;
			RALREVAN.TK2D.Button pButton_RequestHelp = CreateButton("Button_RequestHelp", m_pConfig.ButtonConfig_RequestHelp, OnClick_RequestHelp, out pSprite);
			pButton_RequestHelp.RegisterAnimation("Default", pSprite != null ? pSprite.transform : null);

			if(ShouldPulseRequestHelpButton()) {
				// The scripted presentation uses this layer, so it must be set before the
				// presentation is created.
				m_iScriptedPresentationRenderLayer = c_iRenderLayer;
				StartAnimateView(pButton_RequestHelp.transform, GetPulseRequestHelpButtonConfig());
				CreateScriptedPresentation(m_pConfig.ScriptedPresentationConfig_RequestHelp);
			}
			MTLTK2D.Get.PopRenderLayer();
		}

		protected virtual bool IsUnlocked() {
			// Default for the structure icons themselves - they cannot be used until higher levels
			ProductionGoodSpec pProductionGoodSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(m_strResourceCode);
			// Resources that are not production goods count as unlocked.
			return (pProductionGoodSpec != null ? pProductionGoodSpec.IsUnlocked() : true);
		}

		private Vector2 GetSize() {
			// Production picks the first Size_Backgrounds entry whose numeric key is at least the
			// ingredient count, with locked goods counting as 0 ingredients. Example: with keys 2,
			// 4 and 6 and 3 ingredients, the entry at key 4 is used. This depends on the config
			// map's enumeration order, and zero is returned if no key is large enough.
			if(m_eAppearance == Appearance.Production) {
				ProductionGoodSpec pProductionGoodSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(m_strResourceCode);
				int iIngredientCount = (pProductionGoodSpec.IsUnlocked()) ? pProductionGoodSpec.Ingredients.Count : 0;

				foreach(var pair in m_pConfig.Size_Backgrounds) {
					if(iIngredientCount <= Util.Math.ConvertToInt(pair.Key)) return pair.Value.V2;
				}
				return Vector2.zero;
			} else {
				// Every other appearance uses the size entry at key 0.
				return m_pConfig.Size_Backgrounds["0"].V2;
			}
		}

		private string GetBottomText() {
			ProductionGoodSpec pProductionGoodSpec = ProductionPipelineManager.Get.GetProductionGoodSpec(m_strResourceCode);
			if(pProductionGoodSpec != null) {
                // Formats the production time with days, hours, minutes and seconds.
                return Util.Text.GetTimeText(pProductionGoodSpec.ProductionTime, Util.Text.TimeFormat.D_H_M_S);
			} else {
				return string.Empty;
			}
		}

		#region Actions

		private void OnClick_GoToStructure(tk2dUIItem pItem) {
			// Reachable only when the spec exists, since the button is created only in that case.
			string strProductionStructureID = ProductionPipelineManager.Get.GetProductionGoodSpec(m_strResourceCode).ProductionStructureID;
			List<ProductionStructure> lstProductionStructures = ProductionStructureManager.Get.GetProductionStructures(strProductionStructureID);

			// The first structure found is used; if none exist, the GoToStructure_NotFound hook
			// runs instead.
			if(lstProductionStructures != null && lstProductionStructures.Count > 0) {
				EventHandler.Get.Notify_ClickInWorld();

				// Active tools are turned off before the interact tool is set up on the
				// structure's building and activated.
				ToolManager.Get.DeactivateActiveTools();
				RALREVAN.WB.Tool_InteractWithObject pTool = ToolManager.Get.GetTool<RALREVAN.WB.Tool_InteractWithObject>();
				pTool.Configure(lstProductionStructures[0].BuildingObject, true);
				ToolManager.Get.ActivateTool<RALREVAN.WB.Tool_InteractWithObject>();
			} else {
				GoToStructure_NotFound(strProductionStructureID);
			}
		}

		private void OnClick_RequestHelp(tk2dUIItem pItem) {
			// The coroutine runs on the engine and is tracked by the help manager rather than this
			// menu. It asks for this resource's amount from the building's upgrade requirement, so
			// m_pBuilding must have been passed to Create.
			RALREVANEngine.Get.StartCoroutine(BuildingOrderHelpManager.Get.TrackCoroutine(BuildingOrderHelpManager.Get.CreateHelpTaskForBuilding(m_pBuilding, m_pBuilding.GetOrderID(), m_strResourceCode, m_pBuilding.GetResourceRequirementForUpgrade().GetResourceCount(m_strResourceCode), () => OnHelpTaskCreated()), string.Empty));
			Close();
		}

		/// <summary>
		/// Lays out the cooldown text and timer on the right side, with the icon attached to the
		/// timer.
		/// </summary>
		private void CreateUI_RequestHelpTimeRemaining(int iTimeUntilCanAskForHelp) {
			MTLTK2D.Get.PushRenderLayer(c_iRenderLayer);
			RALREVANText pText = SetText("Text_HelpRequestTimer_Description", m_pConfig.TextConfig_HelpRequestTimer_Description);
			pText.SetPositionXY(m_pConfig.Pos_RightSide_Center.V2);

			RALREVANText pTime = SetText("Text_HelpRequestTimer_Timer", m_pConfig.TextConfig_HelpRequestTimer_Time, Util.Text.GetTimeText(iTimeUntilCanAskForHelp, Util.Text.TimeFormat.HH_MM_SS));
			pTime.SetPositionXY(m_pConfig.Pos_RightSide_Center.V2 + m_pConfig.TextConfig_HelpRequestTimer_Time.Pos.V2);
			pTime.TranslateY(Mathf.Round(0.5f * pText.GetHeight()));

			tk2dSprite pSprite = CreateSprite(m_pConfig.SpriteConfig_HelpRequestTimer_Icon);
			// Parenting the icon to the timer makes it follow the timer's translations below.
			pSprite.transform.SetParent(pTime.transform);

			pSprite.SetPositionXY(m_pConfig.SpriteConfig_HelpRequestTimer_Icon.Pos.V2);

			float fTimeWidth = pTime.GetWidth();
			float fIconDistance = -m_pConfig.SpriteConfig_HelpRequestTimer_Icon.Pos.V2.x + (0.5f * pSprite.GetWidth());
			float fTotalWidthOfTimeText = fTimeWidth + fIconDistance;
			// Centers the timer and icon as one group. Example: a timer width of 60, an icon X of
			// -20 and an icon width of 16 give an icon distance of 28 and a total of 88, so the
			// timer moves by -(44-28) = -16.
			pTime.TranslateX(-(Mathf.Round((0.5f * fTotalWidthOfTimeText) - fIconDistance)));

			// Example: a timer Y of 24 and an icon height of 20 give round(0.5*(24+10)) = 17, so
			// both texts move down 17.
			float fMoveAmount = Mathf.Round((0.5f * (m_pConfig.TextConfig_HelpRequestTimer_Time.Pos.V2.y + (0.5f * pSprite.GetHeight()))));
			pText.TranslateY(-fMoveAmount);
			pTime.TranslateY(-fMoveAmount);
			MTLTK2D.Get.PopRenderLayer();
		}

		/// <summary>
		/// Removing the timer text also stops UpdateRequestTimer on later frames, since it checks
		/// for that text.
		/// </summary>
		private void DestroyUI_RequestHelpTimeRemaining() {
			ClearText("Text_HelpRequestTimer_Description");
			ClearText("Text_HelpRequestTimer_Timer");
			DestroySprite(m_pConfig.SpriteConfig_HelpRequestTimer_Icon);
		}

		private void UpdateRequestTimer() {
			RALREVANText pTimeRemainingText = GetText("Text_HelpRequestTimer_Timer");
			if(pTimeRemainingText != null) {
				int iTimeUntilCanAskForHelp;
				bool bCanAskForHelp = SocialHelpManager.Get.CanAskForHelp(c_iHelpPriority, out iTimeUntilCanAskForHelp);
				// While the cooldown runs, the timer is rewritten each frame; once it ends, the
				// countdown UI is replaced by the request button.
				if(!bCanAskForHelp) {
					pTimeRemainingText.SetText(Util.Text.GetTimeText(iTimeUntilCanAskForHelp, Util.Text.TimeFormat.HH_MM_SS));
				} else {
					DestroyUI_RequestHelpTimeRemaining();
					CreateUI_RequestHelp();
				}
			}
		}
		#endregion Actions
		#endregion Private
	}
}
