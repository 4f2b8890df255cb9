/*
 * Context menu for a landmark that has not yet been restored. Create opens it at the building's
 * grid center with a restore button, a localized description and the landmark's restore-cost list.
 * Clicking the button starts a tracked coroutine that charges the cost. On success the coroutine
 * only sets a flag, and the next Update starts the restore and switches the interact tool to the
 * building.
 */
using System.Collections;
using UnityEngine;
using RALREVAN.TK2D;

namespace RALREVAN.WB2D {

public class Menu_Context_Building_RestoreLandmark : Menu_Context_Base
{
	public void Create(
						Vector2 vBuildingCenterGridPos,
						string strLandmarkID,
						RALREVAN.WB.BuildingObject pBuildingObject
						) {
		// m_pConfig is assigned before CreateContextMenu, because that call and every child below
		// read from it.
		m_pConfig = JSONData.Get.Menus_WB.Context_Building_RestoreLandmark;

		CreateContextMenu("Menu Context Building Restore Landmark",
						  SpriteDepths.Get.Menu_LandmarkContextMenu_MinDepth,
						  SpriteDepths.Get.Menu_LandmarkContextMenu_TouchInterceptor,
						  vBuildingCenterGridPos,
						  Vector2.zero,
						  m_pConfig.MenuContextBuildingConfig);
		m_pBuildingObject = pBuildingObject;
		m_strLandmarkID = strLandmarkID;

		RALREVAN.WB.LandmarkSpec lLandmarkSpec = RALREVAN.WB.LandmarkSpecManager.Get.GetLandmarkSpec(m_strLandmarkID);
		int lDesiredResidentLevel = lLandmarkSpec.LevelUnlocked;

		m_pButton_Restore = RALREVAN.TK2D.TK2DFactory.Get.CreateButton(null, m_pConfig.Button_Restore_Normal, m_pConfig.Button_Restore_Pressed, null, null, 16, null, null, null, null, OnClick_Restore, this.PositionParent.transform);
		m_pButton_Restore.SetPositionXY(m_pConfig.Pos_Button_Restore.V2);

		SetText("Text_Description", m_pConfig.TextConfig_Description, m_pConfig.TextKey_Description.LocalizeKey());

		m_pLandmarkRestoreCost = new RALREVAN.TK2D.UIResourceCostList(
			lLandmarkSpec.RestoreCost,
			m_pConfig.ResourceGrid_Cost,
			13,
			"Landmark Restore Context Menu Cost Icon",
			this.PositionParent.transform,
			false,
			false
			);

		// Runs after the button, text and cost list exist.
		FinishCreation();
	}

	public override void Destroy() {
		// Stopping tracked coroutines first prevents a late transaction result from setting the
		// restore flag on a destroyed menu.
		StopAllTrackedCoroutines();

		RALREVANEngine.SafeDestroy(ref m_pLandmarkRestoreCost);
		RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pButton_Restore);

		base.Destroy();
	}

	public override void Update(float fDeltaTime) {
		base.Update(fDeltaTime);

		if(m_bRestoreAndDeactivate) {
			// The flag is cleared before acting, so one successful transaction starts exactly one
			// restore.
			m_bRestoreAndDeactivate = false;

			m_pBuildingObject.StartRestore();
			ToolManager.Get.DeactivateActiveTools();
			ToolManager.Get.GetTool<Tool_InteractWithObject>().Configure(m_pBuildingObject, false);
			ToolManager.Get.ActivateTool<Tool_InteractWithObject>();
		}
	}

	private void OnClick_Restore(tk2dUIItem pItem) {
		RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_Click_Restore(), string.Empty));
	}

	private IEnumerator Handle_Click_Restore() {

		// The spec is looked up again at click time, so the cost charged is the spec's current
		// RestoreCost.
		RALREVAN.WB.LandmarkSpec lSpec = RALREVAN.WB.LandmarkSpecManager.Get.GetLandmarkSpec(m_strLandmarkID);

		RALREVAN.WB.ResourceTransactionManager.ResourceTransactionResult lTransactionResult = new RALREVAN.WB.ResourceTransactionManager.ResourceTransactionResult();
		yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RALREVAN.WB.ResourceTransactionManager.Get.AttemptResourceTransactionOrOfferAlternateTransaction(lSpec.RestoreCost,
																				   "Default",
																				   lTransactionResult,
																				   "RestoreLandmark"), string.Empty));

		// Any state other than Success leaves the landmark untouched and the menu open.
		if(lTransactionResult.State == RALREVAN.WB.ResourceTransactionManager.TransactionResults.Success) {

			m_bRestoreAndDeactivate = true;
		}

	}

	RALREVAN.TK2D.Button m_pButton_Restore;
	RALREVAN.TK2D.UIResourceCostList m_pLandmarkRestoreCost;

	RALREVAN.WB.BuildingObject m_pBuildingObject;
	string m_strLandmarkID;

	/// <summary>
	/// Set only by the restore coroutine on success and consumed by the next Update.
	/// </summary>
	bool m_bRestoreAndDeactivate;

	RALREVAN.WB.JSON_Menus_WB.JSON_Context_Building_RestoreLandmark m_pConfig;
}

}
