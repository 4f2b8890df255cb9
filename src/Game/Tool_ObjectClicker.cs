/*
 * Game-specific object clicker that logs a first-action analytics event on activation, adds a
 * tutorial gate to building moves, and routes building taps to game menus. In the home world it
 * defers to the base handler, and when the interact tool is then active it opens landmark menus
 * and starts a dice roll or shows level-requirement floaters. Elsewhere it finds the touched
 * building itself to open market or cargo menus, and deactivates tools when no building is hit.
 */
namespace Game
{
	using RALREVAN;
	using RALREVAN.WB;
    using RALREVAN.WB2D;
    using RALREVAN.TK2D;
	using UnityEngine;
	using LevelManager = RALREVAN.WB.LevelManager;
	using Util = RALREVAN.Util;

	/* \cond DOXYGEN_EXCLUDE */
	public class Tool_ObjectClicker : RALREVAN.WB2D.Tool_ObjectClicker
	{
		public Tool_ObjectClicker()
			: base()
		{

		}

		public override void Activate()
		{
			// Clearing the flag first means later activations skip this block; the <NAME>
			// placeholder is replaced by the tapped object's unique world object ID.
			if(AnalyticDataManager.Get.FirstAction == true)
			{
				AnalyticDataManager.Get.FirstAction = false;
				AnalyticDataManager.Get.LogEvent_FirstAction("TappedObject","Object:<NAME>"
					.Replace("<NAME>",WorldObject.BaseSpec.UniqueWorldObjectID));
			}
			
			base.Activate();
		}

		protected override bool CanMoveBuilding(BuildingObject pObject)
		{
			// The tutorial and the base rules must both allow the move; the tutorial check comes
			// first and short-circuits the base call.
			return TutorialManager.Get.CanMoveBuildings() && base.CanMoveBuilding(pObject);
		}

		public override bool Handle_TouchClickAtGridLocation_WhenInactive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation)
		{
            // The base handler always runs, but only the home-world path uses its result.
            bool bResult = base.Handle_TouchClickAtGridLocation_WhenInactive(vTouchLocation, vPreciseGridLocation);
 			
			// Check if touching the world-view.
			if (GameLogic.Get.IsInHomeWorld() == true)
			{
				if (bResult == false) { return false; }
				
				// Attempt to load the auction house UI if that is what was clicked on.
				if (ToolManager.Get.IsToolActive<Tool_InteractWithObject>())
				{
					// Check if the auction house.
					Tool_InteractWithObject pTool =  ToolManager.Get.GetTool<Tool_InteractWithObject>();
					BuildingObject pBuilding = pTool.WorldObject as BuildingObject;
					// The interacted object may not be a building; the base result is then passed
					// through unchanged.
					if (pBuilding == null) { return bResult; }

                    // Landmark menus open only for restored buildings, and each landmark test is a
                    // separate if, so a spec that matches none does nothing here.
                    if (pBuilding.IsRestored() == true)
                    {

                        if (pBuilding.Spec.LandmarkStructure == "AuctionHouse")
                        {
                            Menu_PlayerMarket_Storefront.Get.Create(true);
                        }

                        if (pBuilding.Spec.LandmarkStructure == "Newsstand")
                        {
                            Menu_PlayerMarket_Listings.Get.Create();
                        }

                        if (pBuilding.Spec.LandmarkStructure == "Museum")
                        {
                            Menu_Museum_Gallery.Get.Create();
                        }

                        if (pBuilding.Spec.LandmarkStructure == "Theater")
                        {
                            IncentivizedAdsManager.Get.PreloadAd(null);
                        }
                    }

                    // The dice-roll check sits outside the restored test, so it applies to any
                    // building whose special structure codes include DiceRoll.
                    if (pBuilding.BaseSpec.SpecialStructureCodes.Contains("DiceRoll") == true)
                    {
				        long lXPCount = ResourceManager.Get.GetResourceCount("xp", true);
				        // Level is derived from total xp and compared with the tuned minimum;
				        // equal passes, e.g. level 5 meets a minimum of 5 but level 4 does not.
				        int iPlayerLevel = LevelRequirementsManager.Get.GetLevelForExperience(lXPCount, "xp");
				        bool bMeetsExperienceRequirement = (JSONData.Get.Tuning_Game.DiceRollConstraints.MinimumLevelRequired <= iPlayerLevel);
				        
				        if(true == bMeetsExperienceRequirement)
				        {
				        	RALREVANEngine.Get.StartCoroutine(HUD.Get.TrackCoroutine(MenuClickHandler.Get.Handle_Click_InGame_Roll(), string.Empty));
        				}
				        else
				        {
					        JSON_Tuning_Game.JSON_DiceRollConstraints pDiceRollConstraints = JSONData.Get.Tuning_Game.DiceRollConstraints;
					        string strMinimumLevel = Util.Text.GetAbbreviatedNumber(LevelRequirementsManager.Get.GetExperienceRequiredForLevel(pDiceRollConstraints.MinimumLevelRequired, "xp"));
					        
					        // Two floaters appear at the tapped grid position: one with the
					        // localized not-met text, one with the abbreviated xp required for the
					        // minimum level, tagged with the xp resource.
					        FloatingTextPresentationManager.Get.PresentText(
					        	"Island_DiceRollRequirementsNotMet_WithIcon", // strFloaterPrefabKey,
					        	pDiceRollConstraints.TextKey_DiceRollNotMet.LocalizeKey(), // strLocalizedText,
					        	"Island_DiceRollRequirementsNotMet_WithIcon", // strIconAtlasName,
					        	WorldView.Get.FloatingWorldTextRoot, // pParentObject,
					        	WorldView.Get.GetWorldPositionFromGridLocation(vPreciseGridLocation), // vPosition,
					        	SpriteDepths.Get.InGame_FloatingTextMinDepth, // fDepth,
					        	null, // eFloaterResource,
					        	null, null, null, null, null
					        );
					        
					        FloatingTextPresentationManager.Get.PresentText(
					        	"Island_DiceRollRequirementsNotMetLevel", // strFloaterPrefabKey,
					        	strMinimumLevel, // strLocalizedText,
					        	"Island_DiceRollRequirementsNotMetLevel", // strIconAtlasName,
					        	WorldView.Get.FloatingWorldTextRoot, // pParentObject,
					        	WorldView.Get.GetWorldPositionFromGridLocation(vPreciseGridLocation), // vPosition,
					        	SpriteDepths.Get.InGame_FloatingTextMinDepth, // fDepth,
					        	"xp", // eFloaterResource,
					        	null, null, null, null, null
					        );
				        }
                    }
				}
				
				return bResult;
			}


            // Outside the home world the touched building is looked up directly from the grid
            // location converted to an integer cell.
            WorldObject pWorldObject = WorldObjectManager.Get.GetWorldObjectTouchableAtGridLocation(new Vector2i(vPreciseGridLocation), true);
            BuildingObject pTouchedBuilding = pWorldObject as BuildingObject;
            if (pTouchedBuilding != null)
            {
                int iLevel = LevelManager.Get.GetLevel("xp", true);
                // The storefront and newsstand need both the market flag and the unlock level; a
                // level below LevelUnlocked_Storefront locks them.
                bool bIsLockedByLevel = iLevel < JSONData.Get.Tuning_WB.NPCWorld.LevelUnlocked_Storefront;
                if (JSONData.Get.Tuning_WB.NPCWorld.AllowPlayerMarket == true && bIsLockedByLevel == false)
                {
                    // The storefront needs a restored auction house, but the newsstand opens
                    // whether or not it is restored; both report the tap as handled.
                    if (pTouchedBuilding.IsRestored() == true && pTouchedBuilding.Spec.LandmarkStructure == "AuctionHouse")
                    {
						Menu_PlayerMarket_Storefront.Get.Create(true);
						return true;
                    }

                    if (pTouchedBuilding.Spec.LandmarkStructure == "Newsstand")
                    {
						Menu_PlayerMarket_Listings.Get.Create();
						return true;
                    }
                }

                // The cargo port menu opens only outside the NPC world, for a restored building
                // whose port context has an available shipment; this path still returns false.
                if (GameLogic.Get.IsInNPCWorld() == false &&
                    string.IsNullOrEmpty(pTouchedBuilding.Spec.TimedCargoShipmentPortContext) == false &&
                    pTouchedBuilding.IsRestored() == true &&
                    TimedCargoShipmentPortManager.Get.GetShipmentPort(pTouchedBuilding.Spec.TimedCargoShipmentPortContext).CurrentShipment.IsAvailable() == true)
                {
                    Menu_TimedCargoShipmentPort.Get.Create(pTouchedBuilding.Spec.TimedCargoShipmentPortContext);
                }
            }
            else
            {
                ToolManager.Get.DeactivateActiveTools();
            }

			return false;
		}

		public override bool Handle_TouchClickAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation)
		{
			// Same one-shot first-action logging as Activate, but with empty contexts.
			if(AnalyticDataManager.Get.FirstAction == true)
			{
				AnalyticDataManager.Get.FirstAction = false;
				AnalyticDataManager.Get.LogEvent_FirstAction(string.Empty,string.Empty);
			}
			
			return base.Handle_TouchClickAtGridLocation_WhenActive (vTouchLocation, vPreciseGridLocation);
			
		}
	}
	/* \endcond */
}
