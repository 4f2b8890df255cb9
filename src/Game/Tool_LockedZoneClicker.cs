using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;

namespace Game
{
	public class Tool_LockedZoneClicker : RALREVAN.WB2D.Tool_LockedZoneClicker
	{
		public Tool_LockedZoneClicker():base()
		{
		}

		//Consume the 'FirstAction' state the moment we tap on a locked zone,
		//which is the very first thing a player does in each zone if they
		//haven't yet managed to unlock it.
		public override void Activate()
		{
			// Clearing the flag first means that later taps on a locked zone log nothing. The zone
			// ID is put into the result string.
			if (AnalyticDataManager.Get.FirstAction) {
				AnalyticDataManager.Get.FirstAction = false;
				AnalyticDataManager.Get.LogEvent_FirstAction(
					"TappedZone", // Tip that was tapped for the first time if tutorial isn't finished
					"Zone:<NAME>".Replace("<NAME>", ZoneID.ToString())); // What locked zone it leads to, locking the 'TutorialResult'
			}
			base.Activate();
		}
	}
}
