/*
 * Extends the base sell-building menu so that confirming a sale returns the building's cards to
 * the inventory, drops the building from the current level's metrics and requests a save before
 * the base confirm runs. It also picks a different description text for buildings that are none of
 * the listed special kinds. The newest constructed instance is exposed through the static Get.
 */
using System;
using System.Runtime.CompilerServices;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;

namespace Game
{
	public class Menu_SellBuilding : RALREVAN.WB.Menu_SellBuilding
	{
		public static Menu_SellBuilding Get
		{
			get
			{
				return s_instance;
			}
		}

		/// <summary>
		/// Each new instance replaces the static one, so Get returns the most recently constructed
		/// menu.
		/// </summary>
		public Menu_SellBuilding()
		{
			s_instance = this;
		}

		~Menu_SellBuilding()
		{
			// The identity check keeps a finalizer on an older instance from clearing a newer
			// instance's registration.
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		protected override void OnClick_Confirm(tk2dUIItem pItem)
		{
			// Every card ID linked to this building's world-object ID is restored as its card
			// spec, so all cards placed on the building come back to the inventory.
			foreach (string cardInstanceID in CardSpecManager.Get.GetCardIDsFromObjectID(Building.Spec.UniqueWorldObjectID))
			{
				CardInventory.Get.RestoreCard(CardSpecManager.Get.GetCardSpec(cardInstanceID));
			}
			// The metrics lists and the save request are updated before base.OnClick_Confirm, so
			// they are done before the base confirm handling runs.
			LevelMetrics curLevelMetric = GameMetricsManager.Get.Metrics.CurrentLevelMetrics;
			curLevelMetric.RentStructuresPlaced.Remove(Get.Building);
			curLevelMetric.BuildingsFinishedConstruction.Remove(Get.Building);
			GameSaver.Get.RequestSave(23);
			base.OnClick_Confirm(pItem);
		}

		protected override void GetDescriptionConfigAndText(out RALREVANText.JSON_TextConfig pDescriptionConfig, out string strDescription)
		{
			// The Decal text is used only when all six checks fail: not a production structure,
			// not a utility, not a landmark, no attached production structure, and neither hotel
			// nor house; any match falls back to the base description.
			if (!ProductionStructureManager.Get.IsProductionStructure(Building.UniqueInstanceID) && !UtilitiesManager.Get.IsUtilityStructure(Building.Spec.UniqueWorldObjectID) && !Building.IsLandmark() && !Building.HasProductionStructure() && !HouseHotelProgressionManager.Get.IsWorldObjectIDAHotel(Building.Spec.UniqueWorldObjectID) && !HouseHotelProgressionManager.Get.IsWorldObjectIDAHouse(Building.Spec.UniqueWorldObjectID))
			{
				JSON_Menus_Game.JSON_SellBuilding pSellConfig = JSONData.Get.Menus_Game.SellBuilding;
				pDescriptionConfig = pSellConfig.TextConfig_Description_Decal;
				// The localized text's <NAME> placeholder is replaced with the building's display
				// name.
				strDescription = Extensions_String.LocalizeKey(pSellConfig.TextKey_Description_Decal).Replace("<NAME>", base.Building.Spec.GetDisplayName());
			}
			else
			{
				base.GetDescriptionConfigAndText(out pDescriptionConfig, out strDescription);
			}
		}

		private static Menu_SellBuilding s_instance;
	}
}
