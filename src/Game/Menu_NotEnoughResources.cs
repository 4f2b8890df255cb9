/*
 * Extends the library's not-enough-resources menu with tutorial and analytics hooks. After the
 * base menu is built, it may run a director script dialog for the description context. When the
 * tutorial says the missing resources are free, it adds a scripted presentation and pulses the buy
 * button. Opening and closing are reported to the tutorial, with the close report depending on
 * whether a purchase was tapped.
 */
using UnityEngine;

using System;

using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using ResourceSpecManager = RALREVAN.TK2D.ResourceSpecManager;

using static Game.JSON_Menus_Game;

namespace Game
{
	public class Menu_NotEnoughResources : RALREVAN.WB.Menu_NotEnoughResources
	{
		public Menu_NotEnoughResources()
		{
		}

		public override void Create(string strDescriptionContext, ResourceCollection pResources_Missing, ResourceCollection pResources_AlternateCost, string strSecondaryContext)
		{
			base.Create(strDescriptionContext, pResources_Missing, pResources_AlternateCost, strSecondaryContext);
			
			// The dialog coroutine is tracked by the director script runner and started on the
			// engine object.
			if (TutorialManager.Get.ShouldShowNotEnoughResourcesDialog(strDescriptionContext))
			{
				RALREVANEngine.Get.StartCoroutine(DirectorScriptRunner.Get.TrackCoroutine(DirectorScriptRunner.Get.RunDirectorScript("Menu_NotEnoughResources_Dialogs", strDescriptionContext), String.Empty));
			}
			
			if (IsNotEnoughFree(strDescriptionContext))
			{
				CreateScriptedPresentation(JSONData.Get.Menus_Game.NotEnoughResources.ScriptedPresentationConfig);
				
				StartAnimateView( 	m_pButton_Buy.ButtonObject.transform,
									JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["Default_Pulse"].AnimationConfig );
			}

			TutorialManager.Get.Notify_NotEnoughResourcesMenuOpened(strSecondaryContext);
		}

		public override void Close()
		{
			if (WasPurchaseTapped())
			{
				TutorialManager.Get.Notify_NotEnoughResourcesMenuClosedViaPurchase(m_strSecondaryContext);
			}
			else
			{
				TutorialManager.Get.Notify_NotEnoughResourcesMenuClosedWithoutPurchase(m_strSecondaryContext);
			}
			
			// The director script is told to continue after the tutorial is notified and before
			// the base menu closes, so a script waiting on this menu can resume.
			DirectorScriptRunner.Get.Notify_ManualContinue();
			
			base.Close();
		}

		public override bool IsNotEnoughFree(string strDescriptionContext)
		{
			return TutorialManager.Get.IsMissingResourcesFree(strDescriptionContext);
		}

		public override void LogEvent_PurchasedMissingResources()
		{
			AnalyticDataManager.Get.AssignLastActionData("PurchasedMissingResources", m_strSecondaryContext);
			
			AnalyticsManager.HardCurrencySpend pBalanceParams = new AnalyticsManager.HardCurrencySpend();
			// Amount_Left is the current hard currency minus the cost's hard currency, and
			// Currency_Amount is the negated cost. For example, 50 held and a cost of 20 log 30
			// left and -20.
			pBalanceParams.Amount_Left = ResourceManager.Get.GetResourceCount("hc") - m_pCost.GetResourceCount("hc");
			pBalanceParams.Currency_Amount = -m_pCost.GetResourceCount("hc");
			pBalanceParams.Currency_Name = ResourceSpecManager.Get.GetResourceSpec("hc").UniqueResourceCode;
			pBalanceParams.PrimaryContext = AnalyticDataManager.Get.LastActionPrimaryContext;
			pBalanceParams.SecondaryContext = AnalyticDataManager.Get.LastActionSecondaryContext;
			
			AnalyticsManager.Get.LogEvent_HardCurrencySpend(pBalanceParams);
		}

		protected override void OnClick_Buy(tk2dUIItem pItem)
		{
			// Only forwards to the base handler, which performs the purchase.
			base.OnClick_Buy(pItem);
		}
	}
}
