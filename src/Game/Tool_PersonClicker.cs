/*
 * Person clicker that logs the first-action analytics event with the tapped person's ID on
 * activation. While inactive it passes a tap to a person found near the touched grid location, and
 * does nothing while the world editor menu is showing.
 */
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;
using RALREVAN.TK2D;
using UnityEngine;

namespace Game
{
	/* \cond DOXYGEN_EXCLUDE */
	public class Tool_PersonClicker : RALREVAN.WB2D.Tool_PersonClicker
	{
		public Tool_PersonClicker()
			: base()
		{

		}

		public override void Activate()
		{
			if(AnalyticDataManager.Get.FirstAction == true)
			{
				AnalyticDataManager.Get.FirstAction = false;
				AnalyticDataManager.Get.LogEvent_FirstAction("TappedPerson","Person:<NAME>"
					.Replace("<NAME>",Person.Spec.UniquePersonID));
			}

			base.Activate();

		}

		public override bool Handle_TouchClickAtGridLocation_WhenInactive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation)
		{
			if (Menu_WorldEditor.Get.Showing == true) { return false; }

			// Check for person. Will return the person if it exists.
			Person pPerson = PersonManager.Get.GetPersonNearTouchedGridLocation(vPreciseGridLocation, new int[] { 1, 5, 2 });
			if (pPerson == null) { return false; }

			// The person was clicked. Handle the click.
			return pPerson.HandleClicked();
		}

		/// <summary>
		/// Returning true keeps the inactive tap handling above enabled while visiting.
		/// </summary>
		public override bool AllowInactiveFunctionsWhenVisiting()
		{
			return true;
		}
	}
	/* \endcond */
}
