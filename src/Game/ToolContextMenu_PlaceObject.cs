/*
 * Extends the placement context menu with tutorial hooks: a JSON-configured scripted presentation
 * can be started and stopped, the tutorial gates the cancel button, and cancelling stops placement
 * before deactivating every tool except the world editor.
 */
namespace Game
{
	using RALREVAN;
	using RALREVAN.WB;
	using RALREVAN.WB2D;
	using UnityEngine;
	using RALREVAN.TK2D;

	/* \cond DOXYGEN_EXCLUDE */
	public class ToolContextMenu_PlaceObject : RALREVAN.WB2D.ToolContextMenu_PlaceObject
	{
        public ToolContextMenu_PlaceObject(RALREVAN.WB2D.Tool_PlaceObject pTool, bool bAllowFlip, bool bAllowCycleArt, bool bDisableCycleArt, bool bAllowSell, bool bAllowStore)
            : base(pTool, bAllowFlip, bAllowCycleArt, bDisableCycleArt, bAllowSell, bAllowStore)
        {
		}
		
		public void StartConfirmTutorialScriptedPresentation()
		{
			CreateScriptedPresentation(JSONData.Get.Menus_Game.Context_PlaceObject.ScriptedPresentationConfig_ConfirmTutorial);
		}

		public void StopCurrentScriptedPresentation()
		{
			StopScriptedPresentation();
		}

		protected override bool ShouldEnableCancelButton()
		{
			if(TutorialManager.Get.ShouldDisableCancelBuildingPlacement())
			{
				// While the tutorial lock is on, cancel stays enabled only when moving an existing
				// object, not for a new placement.
				return Tool.IsMovingPreExistingObject();
			}
			else
			{
				return base.ShouldEnableCancelButton();
			}
		}

		protected override void OnClick_Cancel(tk2dUIItem pItem)
		{
			// Cancel the placement, then deactivate every tool except the world editor.
			ToolManager.Get.GetTool<Tool_PlaceObject>().CancelPlacement();
			ToolManager.Get.DeactivateAllToolsExcept<Tool_WorldEditor>();
		}
	}
	/* \endcond */
}
