/*
 * Adapts the resource details menu to this game's cards and landmarks. It picks descriptions and
 * display names for them, and when no production structure is found it opens the card inventory at
 * a card that produces the resource. It also ties order-help requests to the building-upgrade
 * context menu, action tracking and the tutorial. Cards are checked before landmarks in both
 * lookups, and anything else falls back to the base menu.
 */
using UnityEngine;
using Ralrevan.Gameserver.Worldbuilder.Proto;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using System.IO;
using System.Collections.Generic;

namespace Game
{
    public class Menu_ResourceDetails : RALREVAN.WB.Menu_ResourceDetails
    {
        private static Menu_ResourceDetails s_instance;
        public Menu_ResourceDetails() { s_instance = this; }

        public static Menu_ResourceDetails Get
		{
			get
			{
				return s_instance;
			}
		}

		~Menu_ResourceDetails() { if (ReferenceEquals(s_instance, this)) s_instance = null; }

        protected override string GetDescription()
        {
            // Card resources take their description from the card table and landmarks from the
            // landmark table, keyed by the resource code. A code that is both a card and a
            // landmark uses the card text.
            if (CardSpecManager.Get.GetCardSpec(ResourceCode) != null)
            {
                return JSONData.Get.Menus_Game.ResourceDetails.TextKey_Description_Cards[ResourceCode].LocalizeKey();
            }

            if (LandmarkSpecManager.Get.GetLandmarkSpec(ResourceCode) != null)
            {
                return JSONData.Get.Menus_Game.ResourceDetails.TextKey_Description_Landmarks[ResourceCode].LocalizeKey();
            }

            return base.GetDescription();
        }

        protected override string GetDisplayName()
        {
            // For a card, the name comes from the next object the card would yield. A building
            // spec is checked before a person spec, and if neither exists null is returned without
            // falling back to the base name.
            CardSpec pCardSpec = CardSpecManager.Get.GetCardSpec(ResourceCode);

            if (pCardSpec != null)
            {
                string strObjectID = CardInventory.Get.GetNextObjectID(pCardSpec);

                BuildingSpec pBuildingSpec = WorldObjectSpecManager.Get.GetBuildingSpec(strObjectID);
                PersonSpec_Game pPersonSpec = PersonSpecManager.Get.GetPersonSpec(strObjectID) as PersonSpec_Game;

                string strReturnValue;

                if (pBuildingSpec != null)
                {
                    strReturnValue = pBuildingSpec.GetDisplayName();
                }
                else if (pPersonSpec != null)
                {
                    strReturnValue = pPersonSpec.GetDisplayName();
                }
                else
                {
                    strReturnValue = null;
                }

                return strReturnValue;
            }

            // A landmark's name is taken from its placed building in the world, so this branch
            // applies only when that building is found.
            BuildingObject pLandmarkBuilding = WorldObjectOrganizer.Get.GetLandmarkBuilding(ResourceCode);

            if (pLandmarkBuilding != null)
            {
                return pLandmarkBuilding.Spec.GetDisplayName();
            }

            return base.GetDisplayName();
        }

        protected override void GoToStructure_NotFound(string strProductionStructureID)
        {
            // The base handling runs first; the card inventory is then opened on top of it when a
            // matching card exists.
            base.GoToStructure_NotFound(strProductionStructureID);

            // open card inventory to specific card

            List<string> lstWorldObjectIDs = WorldObjectSpecManager.Get.GetWorldObjectIDsForProductionStructureID(strProductionStructureID);

            CardSpec pMatchingCardSpec = null;
            // Walks the world objects for the structure in order and takes the first card ID of
            // the first object that has any. For example, if the first object has no cards and the
            // second has ["A","B"], card "A" is used.
            for (int i = 0; i < lstWorldObjectIDs.Count; ++i)
            {
                List<string> lstCardIDs = CardSpecManager.Get.GetCardIDsFromObjectID(lstWorldObjectIDs[i]);
                if (lstCardIDs != null && lstCardIDs.Count > 0)
                {
                    pMatchingCardSpec = CardSpecManager.Get.GetCardSpec(lstCardIDs[0]);
                    break;
                }
            }

            if (pMatchingCardSpec != null)
            {
                EventHandler.Get.Notify_ClickInWorld();
                // Opens the inventory on the card's first filter type and then presents that card.
                Menu_Inventory.Get.Create(pMatchingCardSpec.InventoryType, pMatchingCardSpec.CardFilterTypes[0], true, pMatchingCardSpec);
                Menu_Inventory.Get.PresentCard(pMatchingCardSpec);
            }
        }

        protected override void OnHelpTaskCreated()
        {
            // Only acts while the interact-with-object tool is active; the upgrade menu is told
            // only if it is that tool's current context menu and is showing.
            if (ToolManager.Get.IsToolActive<Tool_InteractWithObject>())
            {
                Menu_Context_Building_Upgrade pMenu = ToolManager.Get.GetTool<Tool_InteractWithObject>().ContextMenu.BaseMenu as Menu_Context_Building_Upgrade;
                if (pMenu != null && pMenu.Showing)
                {
                    pMenu.Notify_SocialHelpRequested();
                }

                ActionTracker.Get.TrackAction(
                    "OrderHelpRequest",
                    1,
                    true,
                    /* Leveling progress is tracked server side for actions done with social help (that is, helping someone else), but we also need
                     * to track actions client side so we can unlock the next perk.  Setting leveling to true, so the next Perk unlocks. */
                    true);
            }
        }

        protected override bool ShouldPulseRequestHelpButton()
        {
            return TutorialManager.Get.ShouldShowPresentationForRequestingOrderHelp();
        }

        protected override JSON_AssetMap_TK2D.JSON_ViewAnimationConfig GetPulseRequestHelpButtonConfig()
        {
            return JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["Default_Pulse"].AnimationConfig;
        }

        protected override void CreateUI_RequestHelp()
        {
            base.CreateUI_RequestHelp();
            // Logs the tutorial step only when the help button is to be pulsed.
            if (ShouldPulseRequestHelpButton() && TutorialManager.Get.ShouldShowPresentationForRequestingOrderHelp())
            {
                TutorialManager.Get.LogTutorialStep(TutorialStep.TutorialStep_12_0050_OpenGoodContextMenu, false);
            }
        }

        protected override bool IsUnlocked()
        {
            // Building-upgrade views skip the base unlock check and always return true.
            if (AppearanceType == Appearance.BuildingUpgrade)
            {
                // The menu should show up for building upgrades, even if something costs a resource that's not unlocked.
                return true;
            }

            return base.IsUnlocked();
        }
    }
}
