/*
 * Customizes the building hurry menu for this game. It picks the progress bar color from the
 * building's kind and tells the director script runner about a manual continue before the base
 * hurry handling. It asks the tutorial manager whether to pulse the hurry button or show a
 * scripted presentation, and logs the hard currency spent on a rush as an analytics event.
 */
using UnityEngine;
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;
using static RALREVAN.WB.JSON_Menus_WB;
using RALREVAN.TK2D;
using Extensions_Colors = RALREVAN.Extensions_Colors;
using ResourceSpecManager = RALREVAN.TK2D.ResourceSpecManager;

namespace Game {
	public class Menu_Context_Building_Hurry : RALREVAN.WB2D.Menu_Context_Building_Hurry {
		public Menu_Context_Building_Hurry() {}

		protected override Color GetProgressBarColor() {
			JSON_Menus_WB.JSON_Context_Building_Hurry.JSON_ProgressColor config = JSONData.Get.Menus_WB.Context_Building_Hurry.Color_ProgressBar;
			JSON_Menus_Game.JSON_Context_Building_Hurry.JSON_Color_ProgressBar otherConfig = JSONData.Get.Menus_Game.Context_Building_Hurry.Color_ProgressBar;

			Color actionColor = Color.white;



			// Checks run in priority order and the first match wins: production or utility
			// structures, then landmarks, then buildings with a production structure, then hotels,
			// then houses, with DecalColor as the fallback. The first three colors come from the
			// WB menu config, the rest from the game menu config.
			if (ProductionStructureManager.Get.IsProductionStructure(BuildingObject.UniqueInstanceID) ||
				UtilitiesManager.Get.IsUtilityStructure(BuildingObject.Spec.UniqueWorldObjectID)) {
				actionColor = config.PresourceColor.ToColor();
			} else {
				if (BuildingObject.IsLandmark()) {
					actionColor = config.LandmarkColor.ToColor();
				}
				else if (BuildingObject.HasProductionStructure()) {
					actionColor = config.ProductionColor.ToColor();
				} else if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHotel(BuildingObject.Spec.UniqueWorldObjectID)) {
					actionColor = otherConfig.HotelColor.ToColor();
				}
				else if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHouse(BuildingObject.Spec.UniqueWorldObjectID)) {
					actionColor = otherConfig.HouseColor.ToColor();
				} else {
					actionColor = otherConfig.DecalColor.ToColor();
				}
			}
			return actionColor;
		}

		protected override void OnClick_Hurry(tk2dUIItem pItem) {
			DirectorScriptRunner.Get.Notify_ManualContinue();
			base.OnClick_Hurry(pItem);
		}

		protected override bool ShouldPulseHurryButton(out JSON_AssetMap_TK2D.JSON_ViewAnimationConfig pConfig) {
			// The pulse config is set on every call, even when the method returns false.
			pConfig = JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["Default_Pulse"].AnimationConfig;
			return TutorialManager.Get.ShouldPulseHurryButton(BuildingObject.Spec.UniqueWorldObjectID, BuildingObject.ObjectID_Instance);
		}

		protected override bool ShouldShowScriptedPresentation() {
			return TutorialManager.Get.ShouldShowBuildingHurryPresentation(BuildingObject.Spec.UniqueWorldObjectID, BuildingObject.ObjectID_Instance);
		}

		protected override void LogEvent_RushedConstruction(ResourceCollection pCost) {
			AnalyticsManager.HardCurrencySpend pEvent = default(AnalyticsManager.HardCurrencySpend);

			// Assigning the last action data first makes the contexts read next describe this
			// rush.
			AnalyticDataManager.Get.AssignLastActionData("RushedBuilding", BuildingObject.Spec.UniqueWorldObjectID);
			pEvent.PrimaryContext = AnalyticDataManager.Get.LastActionPrimaryContext;
			pEvent.SecondaryContext = AnalyticDataManager.Get.LastActionSecondaryContext;

			ResourceSpec spec = ResourceSpecManager.Get.GetResourceSpec("hc");
			pEvent.Currency_Name = spec.UniqueResourceCode;
			// Spending is logged as a negative amount: a cost of 5 hc gives -5.
			pEvent.Currency_Amount = -pCost.GetResourceCount("hc");
			pEvent.Amount_Left = ResourceManager.Get.GetResourceCount("hc", true);

			AnalyticsManager.Get.LogEvent_HardCurrencySpend(pEvent);
		}
	}
}
