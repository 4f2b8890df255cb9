/*
 * Adds tutorial behavior to the production queue menu: scripted presentations for queueing and
 * hurrying, and a one-time queue-expand tutorial run through a director script when the
 * GardeningSupplier's queue is full.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;
using static RALREVAN.WB.JSON_Menus_WB;
using RALREVAN.TK2D;

namespace Game {
	public class Menu_Context_Building_ProductionQueue : RALREVAN.WB2D.Menu_Context_Building_ProductionQueue {
		public Menu_Context_Building_ProductionQueue() {}

		public override void Create(RALREVAN.WB2D.ProductionStructure pProductionStructure, WorldObject pWorldObject, RALREVAN.WB.JSON_Menus_WB.JSON_View_Paged_DraggableEntries pViewConfig = null) {
			base.Create(pProductionStructure, pWorldObject, null);

			if (TutorialManager.Get.ShouldShowProductionTutorial()) {
				CreateScriptedPresentation(JSONData.Get.Menus_Game.Context_Building_Production.ScriptedPresentationConfig_QueueTutorial);
			}

			// The hurry presentation is only shown here once an action in the queue has started.
			if (Structure.ActionQueue.HasActionThatIsStarted() && TutorialManager.Get.ShouldShowProductionHurryPresentation()) {
				CreateScriptedPresentation(JSONData.Get.Menus_Game.Context_Building_Production.ScriptedPresentationConfig_Hurry);
			}

			CheckForFullQueueTutorialModule();
		}

		public override void Update(float fDeltaTime) {
			base.Update(fDeltaTime);

			// The expand presentation ends once the queue has more slots than the structure starts
			// with, which means an expansion has happened.
			if (ScriptedPresentationConfig == JSONData.Get.Menus_Game.Context_Building_Production.ScriptedPresentationConfig_Expand &&
				QueueSlotList.GetActionQueue().GetNumQueueSlots() > Structure.Spec.GetStartingQueueSlots()) {
				StopScriptedPresentation();
			}
		}

		public override void Destroy() {
			StopAllTrackedCoroutines();
			base.Destroy();
		}

		public void CreateTutorialHelper() {}

		public override void Notify_ProductionGoodQueued(RALREVAN.WB.ProductionStructure pProductionStructure) {
			// The hurry presentation is restarted before the base handles the queued good, and the
			// full-queue check runs after the base handling.
			if (TutorialManager.Get.ShouldShowProductionHurryPresentation()) {
				StopScriptedPresentation();
				CreateScriptedPresentation(JSONData.Get.Menus_Game.Context_Building_Production.ScriptedPresentationConfig_Hurry);
			}

			base.Notify_ProductionGoodQueued(pProductionStructure);
			CheckForFullQueueTutorialModule();
		}

		public override void Notify_ProductionGoodFinished(RALREVAN.WB.ProductionStructure pProductionStructure) {
			StopScriptedPresentation();
			base.Notify_ProductionGoodFinished(pProductionStructure);
		}

		void CheckForFullQueueTutorialModule() {
			// All conditions must hold. The tutorial must allow the module, the structure must be
			// the GardeningSupplier, and no queue slot may be available (-1). No expansion may
			// have happened yet, either as a recorded DS_QueueExpand action or in the manager's
			// count.
			if (TutorialManager.Get.CanRunQueueExpandModule() &&
				Structure.Spec.ProductionStructureID == "GardeningSupplier" &&
				QueueSlotList.GetActionQueue().GetNextAvailableQueueSlot() == -1 &&
				ActionTracker.Get.GetNumberOfTimesActionHasOccurred("DS_QueueExpand", false) == 0 &&
				ProductionStructureManager.Get.GetTotalNumberOfQueueExpansions() == 0) {
				RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RunFullQueueTutorialModule()));
			}
		}

		IEnumerator RunFullQueueTutorialModule() {
			// Waits for the director script to finish, then swaps in the expand presentation that
			// Update stops after the queue grows.
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(DirectorScriptRunner.Get.RunDirectorScript("Tutorial_QueueExpand/QueueExpand")));
			StopScriptedPresentation();
			CreateScriptedPresentation(JSONData.Get.Menus_Game.Context_Building_Production.ScriptedPresentationConfig_Expand);
		}
	}
}
