/*
 * Tints the social help upgrade menu's title background with the color of the building's property
 * set.
 */
using UnityEngine;
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;
using static RALREVAN.WB.JSON_Menus_WB;
using RALREVAN.TK2D;

namespace Game {
	public class Menu_Context_Building_SocialHelp_Upgrade : RALREVAN.WB2D.Menu_Context_Building_SocialHelp_Upgrade {
		public Menu_Context_Building_SocialHelp_Upgrade() {}

		public override void Create(BuildingObject pBuildingObject) {
			base.Create(pBuildingObject);

			// Only the first card ID for the building is used, so one must exist. The card's
			// property set ID, cast to int, indexes the color table.
			string strCardID = CardSpecManager.Get.GetCardIDsFromObjectID(pBuildingObject.Spec.UniqueWorldObjectID)[0];
			CardSpec pCardSpec = CardSpecManager.Get.GetCardSpec(strCardID);

			Color pPropertyColor = JSONData.Get.AssetMap_Game.PropertySetColors[(int)pCardSpec.PropertySetID].ColorizeKey();
			GetRectangle("Rectangle_TitleBackground").SetColor_Fill(pPropertyColor);
		}
	}
}
