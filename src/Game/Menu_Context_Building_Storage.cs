/*
 * Ties the storage menu to the tutorial and game data. The tutorial manager decides presentations,
 * button pulses and back button disabling per inventory ID, and upgrade sounds are looked up by
 * that ID. Hard currency spent on storage resources is logged to analytics.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;
using static RALREVAN.WB.JSON_Menus_WB;
using RALREVAN.TK2D;
using ResourceSpecManager = RALREVAN.TK2D.ResourceSpecManager;

namespace Game {
	public class Menu_Context_Building_Storage : RALREVAN.WB2D.Menu_Context_Building_Storage {
		public Menu_Context_Building_Storage() {}
		
		public override void Update(float fDeltaTime) {
			base.Update(fDeltaTime);

			if (TutorialManager.Get.ShouldShowUpgradeItemsStrategyPresentation()) {
				// Creating only when another config is current avoids recreating the presentation
				// each frame.
				if (ScriptedPresentationConfig != JSONData.Get.Menus_Game.Context_Building_Storage.ScriptedPresentationConfig_UpgradeItemsStrategy) {
					CreateScriptedPresentation(JSONData.Get.Menus_Game.Context_Building_Storage.ScriptedPresentationConfig_UpgradeItemsStrategy);
				}
			} else if (ScriptedPresentationConfig == JSONData.Get.Menus_Game.Context_Building_Storage.ScriptedPresentationConfig_UpgradeItemsStrategy) {
				StopScriptedPresentation();
			}
		}

		protected override bool ShouldShowScriptedPresentation() {
			return TutorialManager.Get.ShouldShowStorageUpgradePresentation(m_iInventoryID);
		}

		protected override bool ShouldPulseUpgradeButton() {
			return TutorialManager.Get.ShouldPulseStorageUpgradeButton(m_iInventoryID);
		}

		protected override JSON_AssetMap_TK2D.JSON_ViewAnimationConfig GetUpgradePulseConfig() {
			return JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["Default_Pulse"].AnimationConfig;
		}

		protected override bool ShouldPulseIncreaseStorageButton() {
			return TutorialManager.Get.ShouldPulseStorageGOButton(m_iInventoryID);
		}

		protected override JSON_AssetMap_TK2D.JSON_ViewAnimationConfig GetPulseIncreaseStorageConfig() {
			return JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["Default_Pulse"].AnimationConfig;
		}

		protected override void PlayAudioForStorageUpgrade() {
			Dictionary<string, AudioClipContext> pConfig = JSONData.Get.Tuning_Game.StorageUpgradeData.UpgradeSFX;
			// Sounds are keyed by the inventory ID as a string, so inventory 2 uses key "2". An ID
			// without an entry plays nothing.
			if (pConfig.ContainsKey(m_iInventoryID.ToString())) {
				AudioManager.Get.PlayAudio(pConfig[m_iInventoryID.ToString()]);
			}
		}

		protected override bool ShouldDisableBackButton() {
			return TutorialManager.Get.ShouldDisableStorageUpgradeBackButton(m_iInventoryID);
		}

		protected override void LogEvent_PurhasedStorageResources(ResourceCollection pCost, string strPurchasedResource) {
			ResourceSpec spec = ResourceSpecManager.Get.GetResourceSpec(strPurchasedResource);
			// The last action data is assigned before the event reads its contexts, so both
			// describe this purchase. The secondary context is "Resource:" plus the resource code.
			AnalyticDataManager.Get.AssignLastActionData("PurchasedStorageResource", "Resource:<NAME>".Replace("<NAME>", spec.UniqueResourceCode));

			AnalyticsManager.HardCurrencySpend pEvent = default(AnalyticsManager.HardCurrencySpend);
			pEvent.Amount_Left = ResourceManager.Get.GetResourceCount("hc", false);
			// The cost is logged as a negative amount: 10 hc spent gives -10.
			pEvent.Currency_Amount = -pCost.GetResourceCount("hc");
			pEvent.Currency_Name = ResourceSpecManager.Get.GetResourceSpec("hc").UniqueResourceCode;
			pEvent.PrimaryContext = AnalyticDataManager.Get.LastActionPrimaryContext;
			pEvent.SecondaryContext = AnalyticDataManager.Get.LastActionSecondaryContext;
			AnalyticsManager.Get.LogEvent_HardCurrencySpend(pEvent);
		}
	}
}
