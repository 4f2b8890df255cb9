/*
 * Supplies the secondary analytics context for interactive decoration menus, built from the
 * localized name of the structure's resource.
 */
using UnityEngine;
using System;
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;
using static RALREVAN.WB.JSON_Menus_WB;
using RALREVAN.TK2D;
using ResourceSpecManager = RALREVAN.TK2D.ResourceSpecManager;

namespace Game {
	public class Menu_Context_Building_InteractiveDecoration : RALREVAN.WB2D.Menu_Context_Building_InteractiveDecoration {
		public Menu_Context_Building_InteractiveDecoration() {}

		protected override string GetSecondaryContext() {
			// The placeholder is swapped for the localized name, giving "InteractiveResource:"
			// followed by that name.
			return "InteractiveResource:<NAME>".Replace("<NAME>", ResourceSpecManager.Get.GetResourceSpec(m_pStructure.Spec.Resource).TextKey_Name.LocalizeKey());
		}
	}
}
