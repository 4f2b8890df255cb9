/*
 * Game-specific clearable context menu that ties the base menu to the tutorial and to analytics.
 * Create tells the tutorial manager which clearable is selected, and Destroy clears that
 * selection. Update starts at most one scripted presentation per Create, picked by the clearable's
 * tool ID. The overrides supply the cleared-clearable analytics event and a secondary context that
 * names the tool.
 */
using System;
using RALREVAN;
using RALREVAN.Util;
using RALREVAN.TK2D;
using ResourceSpecManager = RALREVAN.TK2D.ResourceSpecManager;

namespace Game
{
	public class Menu_Context_Clearable : RALREVAN.WB2D.Menu_Context_Clearable
	{
		private bool m_bRunningPresentation;

		public Menu_Context_Clearable()
			: base()
		{ }

		public override void Create(RALREVAN.WB.BuildingObject pObject)
		{
			// Reset on each Create so the presentation can start again for a newly opened menu.
			m_bRunningPresentation = false;
			base.Create(pObject);
			// The as cast passes null when the object is not a BuildingObject_Game.
			TutorialManager.Get.SetSelectedClearable( pObject as BuildingObject_Game );
		}

		public override void Update(float fDeltaTime)
		{
			base.Update(fDeltaTime);
			if (Showing  && !m_bRunningPresentation)
			{
				if (TutorialManager.Get.ShouldShowClearableMenuScriptedPresentation())
				{	// Tutorial: Tutorial Script Runner
					CreateScriptedPresentation(JSONData.Get.Menus_Game.Context_Clearable.ScriptedPresentationConfigs[m_pClearableSpec.ClearableToolID]);
					// Set once started so later frames don't create the presentation again while
					// this menu stays open.
					m_bRunningPresentation = true;
				}
			}
		}

		public override void Destroy()
		{
			TutorialManager.Get.SetSelectedClearable(null);
			base.Destroy();
		}

		#region Private Methods
		protected override void LogEvent_ClearedClearable(RALREVAN.WB.BuildingSpec pBuildingSpec, long lAlternateCostSpent)
		{
				AnalyticDataManager.Get.AssignLastActionData("ClearedClearable","Clearable:<NAME>".Replace("<NAME>", pBuildingSpec.UniqueWorldObjectID));
				AnalyticsManager.Clearable_Cleared pEvent = new AnalyticsManager.Clearable_Cleared();
				pEvent.ClearableID = pBuildingSpec.UniqueWorldObjectID;
				pEvent.Num_LifetimeClearables = ActionTracker.Get.GetNumberOfTimesActionHasOccurred("ClearedClearable");
				pEvent.Spent_To_Complete = lAlternateCostSpent;
				AnalyticsManager.Get.LogEvent_ClearableCleared(pEvent);
		}
		protected override string GetSecondaryContext()
		{
			return "ClearableTool:<NAME>".Replace("<NAME>", ResourceSpecManager.Get.GetResourceSpec(m_pClearableSpec.ClearableToolID).TextKey_Name.LocalizeKey());
		}
		#endregion
	}
}
