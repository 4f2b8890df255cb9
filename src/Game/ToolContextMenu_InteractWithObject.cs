/*
 * Game-level version of the building interaction tool's context menu. It forwards resource and
 * social-event notifications to storage and hotel menus, then passes them to the base class.
 * RefreshInterface opens game-specific menus based on the building tapped: storage inventories,
 * landmarks, party-hosting buildings and parcel structures. Each Create helper builds a menu only
 * when BuildingContextMenu is still null, so once one menu has been built, later calls in the same
 * refresh leave it in place.
 */
using System;
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;
using RALREVAN.Util;
using RALREVAN.TK2D;
using LevelManager = RALREVAN.WB.LevelManager;

namespace Game
{
	public class ToolContextMenu_InteractWithObject : RALREVAN.WB2D.ToolContextMenu_InteractWithObject
	{
		public ToolContextMenu_InteractWithObject(RALREVAN.WB2D.Tool_InteractWithObject pTool):base(pTool)
		{
		}

		public override void Notify_ResourcesChanged()
		{
			if(BuildingContextMenu != null)
			{
				// Only a storage menu receives this notification. The base class is notified
				// afterwards whatever menu type is open.
				if(BuildingContextMenu is Menu_Context_Building_Storage) { (BuildingContextMenu as Menu_Context_Building_Storage).Notify_ResourcesChanged(); }
			}
			base.Notify_ResourcesChanged();
		}

		public override void Notify_SocialUserEventChanged(int iEventType)
		{
			if(BuildingContextMenu != null)
			{
				// Party-related social events are passed only to an open hotel menu.
				if(BuildingContextMenu is Menu_Context_Building_Hotel) { (BuildingContextMenu as Menu_Context_Building_Hotel).Notify_SocialUserEventChanged(iEventType); }
			}
			base.Notify_SocialUserEventChanged(iEventType);
		}

		protected override void RefreshInterface()
		{
			base.RefreshInterface();
			// The base refresh has already run. While the world editor is showing, none of the
			// game-specific menus or landmark actions run.
			if(Menu_WorldEditor.Get.Showing) { return; }

			BuildingObject_Game pBuildingObject = Tool.WorldObject as BuildingObject_Game;
			if(pBuildingObject != null)
			{
				BuildingSpec_Game pBuildingSpec = pBuildingObject.Spec as BuildingSpec_Game;
				// Inventory IDs are checked in their configured order. The first ID whose special
				// structure code the building has opens the storage menu, and the break stops it
				// from trying any others.
				foreach(int iInventoryID in JSONData.Get.Tuning_Game.SpecialStructureCodes.ResourceInventoryStructures.IDs)
				{
					if(pBuildingObject.BaseSpec.SpecialStructureCodes.Contains(GameUtility.GetSpecialStructureCodeForInventory(iInventoryID)))
					{
						CreateStorageContextMenu(iInventoryID);
						break;
					}
				}

				string strLandmarkStructure = pBuildingObject.Spec.LandmarkStructure;
				// The landmark check does not depend on the storage check above, so a storage
				// building can also run a landmark action. Landmark actions happen only once the
				// building is restored.
				if(!string.IsNullOrEmpty(strLandmarkStructure))
				{
					if(pBuildingObject.IsRestored())
					{
						if(strLandmarkStructure == "Bank" && !TutorialManager.Get.IsBankLocked())
						{
							// Below the required level, no achievements menu opens. Instead a
							// floating message appears over the building's view.
							if(LevelManager.Get.GetLevel("xp", false) >= JSONData.Get.Tuning_Game.RequiredLevelForAchievements)
							{
								Menu_Achievements.Get.Create();
							}
							else
							{
								BuildingView_2D baseView = pBuildingObject.BaseView as BuildingView_2D;
								bool useShorterWording = !LevelManager.Get.ShouldDisplayFullExperience();
								// The short form shows one text with the required level in place
								// of <LEVEL>. The full form shows an icon text plus the
								// abbreviated XP needed to reach that level.
								if(useShorterWording)
								{
									string displayString = JSONData.Get.Tuning_Game.TextKey_Achievements_NotUnlocked_Detail_Normal.LocalizeKey().Replace("<LEVEL>", JSONData.Get.Tuning_Game.RequiredLevelForAchievements.ToString());
									FloatingTextPresentationManager.Get.PresentText("NotUnlocked_Default", displayString, "NotUnlocked_Default", baseView.GetParentObject(), 0);
								}
								else
								{
									string lockedDescText = JSONData.Get.Tuning_Game.TextKey_Achievements_NotUnlocked_Detail_WithIcon.LocalizeKey();
									string requiredLevelText = Text.GetAbbreviatedNumber(LevelRequirementsManager.Get.GetExperienceRequiredForLevel(JSONData.Get.Tuning_Game.RequiredLevelForAchievements, "xp"));
									FloatingTextPresentationManager.Get.PresentText("NotUnlocked_WithIcon_Default", lockedDescText, "NotUnlocked_WithIcon_Default", baseView.GetParentObject(), 0);
									FloatingTextPresentationManager.Get.PresentText("NotUnlockedLevel_Default", requiredLevelText, "NotUnlockedLevel_Default", baseView.GetParentObject(), 0, "xp");
								}
							}
						}
						else if(strLandmarkStructure == "Theater" && !TutorialManager.Get.IsTheaterLocked())
						{
							// The Theater and Mailbox open their menus only once the tutorial has
							// unlocked them. A locked landmark does nothing.
							Menu_IncentivizedAds.Get.Create();
						}
						else if(strLandmarkStructure == "Mailbox" && !TutorialManager.Get.IsMailboxLocked())
						{
							Menu_Inbox.Get.Create();
						}
					}
				}
				else if(pBuildingSpec.CanHostParties)
				{
					CreateHotelContextMenu(pBuildingObject);
				}
				else if(pBuildingSpec.SpecialStructureCodes.Contains("PennysParcels") && pBuildingObject.IsConstructed())
				{
					PennysParcelsManager.Get.Notify_WorldObjectTapped();
				}
			}
		}

		protected override RALREVAN.WB2D.Menu_Context_Building_Production_Base CreateQueueProductionMenu(int iUniqueProductionStructureInstanceID)
		{
			ProductionStructure pProductionStructure = ProductionStructureManager.Get.GetProductionStructure(iUniqueProductionStructureInstanceID) as ProductionStructure;
			// Marina structures get the marina menu. Every other result, including a lookup that
			// isn't a ProductionStructure, gets the queue menu.
			if(pProductionStructure is ProductionStructure_Marina) { return new Menu_Context_Building_MarinaProduction(); }
			return new Menu_Context_Building_ProductionQueue();
		}

		protected override RALREVAN.WB2D.Menu_Context_Building_Production_Base CreateSingleSlotProductionMenu(int iUniqueProductionStructureInstanceID)
		{
			// The same single-slot menu is used for every structure, so the ID isn't read.
			return new Menu_Context_Building_ProductionSingleSlot();
		}

		protected override void CreateUpgradeContextMenu()
		{
			// Keeps whichever menu is already open rather than replacing it.
			if(BuildingContextMenu == null)
			{
				Menu_Context_Building_Upgrade pMenu = new Menu_Context_Building_Upgrade();
				pMenu.Create(Tool.WorldObject as BuildingObject);
				BuildingContextMenu = pMenu;
			}
		}

		protected override void CreateUpgradeSocialHelpContextMenu()
		{
			if(BuildingContextMenu == null)
			{
				BuildingObject pBuildingObject = Tool.WorldObject as BuildingObject;
				Menu_Context_Building_SocialHelp_Upgrade pMenu = new Menu_Context_Building_SocialHelp_Upgrade();
				pMenu.Create(pBuildingObject);
				BuildingContextMenu = pMenu;
			}
		}

		protected override void CreateHurryContextMenu()
		{
			if(BuildingContextMenu == null)
			{
				Menu_Context_Building_Hurry pMenu = new Menu_Context_Building_Hurry();
				pMenu.Create(Tool.WorldObject as BuildingObject);
				BuildingContextMenu = pMenu;
			}
		}

		protected override void CreateClearableContextMenu()
		{
			if(BuildingContextMenu == null)
			{
				Menu_Context_Clearable pMenu = new Menu_Context_Clearable();
				pMenu.Create(Tool.WorldObject as BuildingObject);
				BuildingContextMenu = pMenu;
			}
		}

		protected override bool UniqueBuildingChecksSucceeded(BuildingObject pObject)
		{
			// While the tutorial is unfinished, the Bank, Mailbox and Theater can be used only if
			// their lock is off. After the tutorial they follow the base checks.
			if(pObject.Spec.UniqueWorldObjectID == "L_Bank" && !TutorialManager.Get.IsTutorialFinished())
			{
				return !TutorialManager.Get.IsBankLocked();
			}
			else if(pObject.Spec.UniqueWorldObjectID == "L_Mailbox" && !TutorialManager.Get.IsTutorialFinished())
			{
				return !TutorialManager.Get.IsMailboxLocked();
			}
			else if(pObject.Spec.UniqueWorldObjectID == "L_Theater" && !TutorialManager.Get.IsTutorialFinished())
			{
				return !TutorialManager.Get.IsTheaterLocked();
			}

			return base.UniqueBuildingChecksSucceeded(pObject);
		}

		protected override Menu_Context_Base CreateInteractiveDecorationMenu()
		{
			return new Menu_Context_Building_InteractiveDecoration();
		}

		private void CreateStorageContextMenu(int iInventoryID)
		{
			if(BuildingContextMenu == null)
			{
				Menu_Context_Building_Storage pMenu = new Menu_Context_Building_Storage();
				pMenu.Create(iInventoryID, CenterGridLocation);
				BuildingContextMenu = pMenu;
			}
		}

		private void CreateHotelContextMenu(BuildingObject_Game pBuildingObject)
		{
			if(BuildingContextMenu == null)
			{
				HotelMenu_PartyState menuState = PartyManager.Get.GetMenuState(pBuildingObject);
				// When the party state is NONE, no hotel menu is created and BuildingContextMenu
				// stays null.
				if(menuState != HotelMenu_PartyState.NONE)
				{
					Menu_Context_Building_Hotel pMenu = new Menu_Context_Building_Hotel();
					pMenu.Create(pBuildingObject, menuState);
					BuildingContextMenu = pMenu;
				}
			}
		}
	}
}
