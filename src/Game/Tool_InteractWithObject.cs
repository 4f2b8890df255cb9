using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;
using RALREVAN.Util;
using RALREVAN.TK2D;

namespace Game
{
	public class Tool_InteractWithObject : RALREVAN.WB2D.Tool_InteractWithObject
	{
		public Tool_InteractWithObject() : base()
		{
		}

		//Consume the 'FirstAction' state the moment the player interacts with anything,
		//which is the very first thing they can do in each zone if the tutorial is complete
		public override void Activate()
		{
			// The first interaction logs the tapped object's unique ID as the result, and the flag
			// is cleared before logging.
			if (AnalyticDataManager.Get.FirstAction) {
				AnalyticDataManager.Get.FirstAction = false;
				AnalyticDataManager.Get.LogEvent_FirstAction(
					"InteractedWithObject", // Tip that was tapped for the first time if tutorial isn't finished
					"Object:<NAME>".Replace("<NAME>", WorldObject.BaseSpec.UniqueWorldObjectID)); // What world object / zone it leads to, locking the 'TutorialResult'
			}
			base.Activate ();
		}

		public override void Deactivate()
		{
			base.Deactivate();
		}

		/// <summary>
		/// Buildings that host parties can't be upgraded, and upgrading is only allowed when the tutorial permits it.
		/// </summary>
		public override bool CanUpgradeObject()
		{
			BuildingObject_Game pBuildingObject = WorldObject as BuildingObject_Game;
			if(pBuildingObject != null)
			{
				BuildingSpec_Game pBuildingSpec = pBuildingObject.Spec as BuildingSpec_Game;
				// The cast result is not null-checked, so a game building with a non-game spec
				// would throw here.
				if(pBuildingSpec.CanHostParties)
				{
					//Don't upgrade the hotels, they can upgrade their guestroom variants instead.
					return false;
				}
			}
			// Party-hosting buildings are refused before the tutorial and base checks run.
			return TutorialManager.Get.CanUpgradeBuildings() && base.CanUpgradeObject();
		}
	}
}
