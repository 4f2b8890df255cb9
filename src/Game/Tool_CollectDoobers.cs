using RALREVAN;

namespace Game
{
	public class Tool_CollectDoobers : RALREVAN.WB2D.Tool_CollectDoobers
	{
		public Tool_CollectDoobers():base()
		{
		}

		//Consume the 'FirstAction' state the moment we collect doobers,
		//which is the very first thing a player does in each zone when
		//they trigger the 'Collect' tip.
		public override void Activate()
		{
			// The flag is cleared before the log call, so only the first qualifying tool
			// activation in a zone is recorded.
			if (AnalyticDataManager.Get.FirstAction) {
				AnalyticDataManager.Get.FirstAction = false;
				AnalyticDataManager.Get.LogEvent_FirstAction(
					"CollectedDoober", // Tip that was tapped for the first time if tutorial isn't finished
					"CollectedDoober"); // Tip that it leads to, locking in the 'TutorialResult'
			}
			base.Activate ();
		}
	}
}
