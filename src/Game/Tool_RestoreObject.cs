/*
 * Extends building restoration only by logging a first-action analytics event, with the building's
 * world object ID, before the base activation runs.
 */
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;

namespace Game
{
	public class Tool_RestoreObject : Tool_RestoreBuilding
	{
		#region Public Functions
		
		public override void Activate()
		{
			if (AnalyticDataManager.Get.FirstAction)
			{
				AnalyticDataManager.Get.FirstAction = false;
				AnalyticDataManager.Get.LogEvent_FirstAction("RestoredBuilding","Building:<NAME>".Replace("<NAME>",BuildingObject.Spec.UniqueWorldObjectID));
			}
			
			base.Activate();
		}
		#endregion
	}
}
