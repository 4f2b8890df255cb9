/*
 * Game-level inventory popup indicator that stays on top while the board game presentation or the
 * market storefront is showing. It plays a per-inventory sound from tuning and shortens its hold
 * time when the tutorial asks for it.
 */
using System.Collections.Generic;

using UnityEngine;

using RALREVAN.WB;

namespace Game
{
	public class InventoryPopupIndicator : RALREVAN.WB.InventoryPopupIndicator
	{
		private static InventoryPopupIndicator s_instance;

		public InventoryPopupIndicator()
		{
			s_instance = this;
		}
		
		public static new InventoryPopupIndicator Get
		{
			get
			{
				return s_instance;
			}
		}

		~InventoryPopupIndicator()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		protected override bool ShouldBeAlwaysOnTop()
		{
			return BoardGamePresentation.Get.IsShowing || Menu_PlayerMarket_Storefront.Get.Showing;
		}
		protected override void PlayAudioForInventory(int iInventoryID)
		{
			Dictionary<string, AudioClipContext> dct_InventorySFX = JSONData.Get.Tuning_Game.InventoryPopupIndicatorData.InventorySFX;
			// Sounds are keyed by the inventory ID as a string; an ID with no entry plays nothing.
			if(dct_InventorySFX.ContainsKey(iInventoryID.ToString()) == true)
			{
				AudioManager.Get.PlayAudio(dct_InventorySFX[iInventoryID.ToString()]);
			}
		}

		protected override float GetHoldTimeAfterLastGood()
		{
			// The half-second hold applies only when the tutorial asks for it and no relevant
			// doobers remain; otherwise the base hold time is used.
			if(TutorialManager.Get.ShouldShortenInventoryPopupIndicator() == true && GetNumRelevantDoobers() == 0)
			{
				return 0.5f;
			}

			return base.GetHoldTimeAfterLastGood();
		}
	}
}
