/*
 * Pulses the hurry button and shows a scripted presentation while a free hurry is offered and the
 * tutorial message manager wants the prioritized free indicator.
 */
using UnityEngine;
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;
using static RALREVAN.WB.JSON_Menus_WB;
using RALREVAN.TK2D;

namespace Game {
	public class Menu_Context_Building_ProductionSingleSlot : RALREVAN.WB2D.Menu_Context_Building_ProductionSingleSlot {
		/// <summary>
		/// Records whether the pulse and presentation are running. This lets Update start and stop
		/// them once per change instead of every frame, and keeps the indicator's show and hide
		/// calls paired.
		/// </summary>
		bool m_bShowingHurryPresentation;

		public Menu_Context_Building_ProductionSingleSlot() {}

		public override void Update(float fDeltaTime) {
			base.Update(fDeltaTime);

			// Starting checks ShouldShowPrioritizedFreeIndicator, while stopping waits until
			// ShouldContinueShowingPrioritizedFreeIndicator turns false.
			if (Showing) {
				if (!m_bShowingHurryPresentation) {
					if (ShouldShowHurryPresentation()) {
						m_bShowingHurryPresentation = true;

						StartAnimateView(m_pHurryButton.ButtonObject.transform, GetPulseHurryConfig());
						StartAnimateView(m_pHurryButton.OverlayObject.transform, GetPulseHurryConfig());

						CreateScriptedPresentation(m_pConfig.ScriptedPresentationConfig);
						TutorialMessageManager.Get.ShowingPrioritizedFreeIndicator();
					}
				} else {
					if (!ShouldContinueShowingHurryPresentation()) {
						m_bShowingHurryPresentation = false;

						StopAnimateView(m_pHurryButton.ButtonObject.transform);
						StopAnimateView(m_pHurryButton.OverlayObject.transform);

						StopScriptedPresentation();
						TutorialMessageManager.Get.HidingPrioritizedFreeIndicator();
					}
				}
			}
		}

		protected override void DestroyProducingDisplay() {
			// Resetting the flag and hiding the indicator here lets a later producing display
			// start the presentation again.
			if (m_bShowingHurryPresentation) {
				m_bShowingHurryPresentation = false;
				TutorialMessageManager.Get.HidingPrioritizedFreeIndicator();
			}

			base.DestroyProducingDisplay();
		}

		bool ShouldShowHurryPresentation() {
			return m_bShowingProducingDisplay && m_bIsFree && TutorialMessageManager.Get.ShouldShowPrioritizedFreeIndicator();
		}

		bool ShouldContinueShowingHurryPresentation() {
			return m_bShowingProducingDisplay && m_bIsFree && TutorialMessageManager.Get.ShouldContinueShowingPrioritizedFreeIndicator();
		}

		JSON_AssetMap_TK2D.JSON_ViewAnimationConfig GetPulseHurryConfig() {
			return JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["Default_Pulse"].AnimationConfig;
		}
	}
}
