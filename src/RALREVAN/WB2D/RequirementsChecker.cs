/*
 * Adds requirement expressions and a menu check that read the interaction tool's open context
 * menu. Evaluate tests known names by substring and returns "True" or "False" text, and passes
 * anything else to the base checker. The text between the parentheses supplies the parameters.
 */
using RALREVAN.WB2D;
using RALREVAN.WB;
using RALREVAN.Util;

namespace RALREVAN.WB2D {
	public class RequirementsChecker : RALREVAN.WB.RequirementsChecker {
		private static RequirementsChecker _instance;

		public RequirementsChecker() {
			_instance = this;
		}

		public static new RequirementsChecker Get {
			get {
				return _instance;
			}
		}

		~RequirementsChecker() {
			if (ReferenceEquals(_instance, this)) _instance = null;
		}

		protected override string Evaluate(string strExpression) {
			string expressionBody = Text.GetTextBetweenCharacters(strExpression, '(', ')');

			if (strExpression.Contains("IsStorageUpgradeMenuOpenWithInsufficientGoods")) {
				if (ToolManager.Get.IsToolActive<Tool_InteractWithObject>()) {
					var tool = ToolManager.Get.GetTool<Tool_InteractWithObject>();
					if (tool.ContextMenu != null) {
						Menu_Context_Building_Storage menu = tool.ContextMenu.BaseMenu as Menu_Context_Building_Storage;
						if (menu != null) {
							// Needs the storage menu showing in its upgrade view for the inventory
							// whose ID is the first parameter; only then do insufficient resources
							// give True.
							if (menu.Showing && menu.ShowingUpgradeDisplay && menu.InventoryID == GetInventoryIDFromParameters(expressionBody)) {
								if (!menu.HasSufficientResourcesToUpgrade()) {
									return true.ToString();
								}
							}
						}
					}
				}

				return false.ToString();
			}

			if (strExpression.Contains("IsProductionStructureMenuOpen")) {
				string strPSFromParameters = GetProductionStructureFromParameters(expressionBody);

				if (ToolManager.Get.IsToolActive<Tool_InteractWithObject>()) {
					var tool = ToolManager.Get.GetTool<Tool_InteractWithObject>();

					if (tool.ContextMenu != null) {
						Menu_Context_Building_Production_Base menu = tool.ContextMenu.BaseMenu as Menu_Context_Building_Production_Base;
						if (menu != null) {
							if (menu.Showing) {
								BuildingObject pBuildingObject = tool.WorldObject as BuildingObject;
								// Matches when the selected building's spec names the same
								// production structure as the parameter.
								if (pBuildingObject != null && pBuildingObject.Spec.ProductionStructure == strPSFromParameters) {
									return true.ToString();
								}
							}
						}
					}
				}

				return false.ToString();
			}

			return base.Evaluate(strExpression);
		}

		protected override bool IsMenuOpen(string strMenu) {
			if (strMenu == "Context_Clearable") {
				if (ToolManager.Get.IsToolActive<Tool_InteractWithObject>()) {
					var tool = ToolManager.Get.GetTool<Tool_InteractWithObject>();
					if (tool.ContextMenu != null) {
						Menu_Context_Clearable menu = tool.ContextMenu.BaseMenu as Menu_Context_Clearable;
						// Any clearable context menu on the active tool counts, without checking
						// whether it is showing.
						if (menu != null) {
							return true;
						}
					}
				}
				return false;
			}

			return base.IsMenuOpen(strMenu);
		}

		private int GetInventoryIDFromParameters(string strParameters) {
			var split = strParameters.Split(',');
			// Only the first comma-separated value is read, so "12,3" gives 12; int.Parse throws
			// if that value is not an integer.
			return int.Parse(split[0]);
		}

	}
}
