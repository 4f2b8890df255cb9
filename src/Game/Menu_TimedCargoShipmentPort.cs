/*
 * Extends the base timed-cargo port menu with its analytics: one event when a single order is
 * filled and another when the full cargo shipment is sent. The secondary context it reports is the
 * fixed string "FilledParcelShipment".
 */
using System.Collections.Generic;
using System.Linq;
using RALREVAN;
using RALREVAN.WB;

namespace Game
{
	public class Menu_TimedCargoShipmentPort : RALREVAN.WB.Menu_TimedCargoShipmentPort
	{
		public static Menu_TimedCargoShipmentPort Get
		{
			get
			{
				return s_instance;
			}
		}

		public Menu_TimedCargoShipmentPort()
		{
			s_instance = this;
		}

		~Menu_TimedCargoShipmentPort()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		protected override string GetSecondaryContext()
		{
			return "FilledParcelShipment";
		}

		protected override void LogEvent_TimedCargoShipmentFilled(Menu_TimedCargoShipmentPort.UserShipmentCompletedType eType, long lAlternateCostSpent, ResourceCollection pCost, int iTimeRemaining)
		{
			AnalyticDataManager.Get.AssignLastActionData("AirportOrderCompleted", "AirportOrderCompleted");
			// Only the first resource code of the cost is logged: the codes are copied into a list
			// and index 0 is taken, so an empty cost throws, and for a cost with two resources
			// only the first code GetResourceCodes yields and its count are recorded.
			string strResourceCode = new List<string>(pCost.GetResourceCodes().ToList<string>())[0];
			AnalyticsManager.Airport_OrderCompleted pEvent = default(AnalyticsManager.Airport_OrderCompleted);
			pEvent.Count = pCost.GetResourceCount(strResourceCode);
			pEvent.ItemID = strResourceCode;
			// Each completion type maps to a label of the same name; any other value leaves
			// Relationship at its default.
			switch (eType)
			{
			case Menu_TimedCargoShipmentPort.UserShipmentCompletedType.Self:
				pEvent.Relationship = "Self";
				break;
			case Menu_TimedCargoShipmentPort.UserShipmentCompletedType.Stranger:
				pEvent.Relationship = "Stranger";
				break;
			case Menu_TimedCargoShipmentPort.UserShipmentCompletedType.Friend:
				pEvent.Relationship = "Friend";
				break;
			}
			pEvent.Spent_To_Complete = lAlternateCostSpent;
			pEvent.TimeRemaining = iTimeRemaining;
			AnalyticsManager.Get.LogEvent_AirportOrderCompleted(pEvent);
		}

		protected override void LogEvent_TimedCargoShipmentSent(long lAlternateCostSpent, int iTotalOrdersCompleted, int iNumHelped, int iTimeRemaining)
		{
			AnalyticsManager.Airport_FullCargo_Completed pEvent = default(AnalyticsManager.Airport_FullCargo_Completed);
			// The lifetime count is read from how often "CompleteCargoShipment" has been tracked,
			// not from the passed-in order total.
			pEvent.Num_Lifetime_Shipments = ActionTracker.Get.GetNumberOfTimesActionHasOccurred("CompleteCargoShipment", false);
			pEvent.NumHelped = iNumHelped;
			pEvent.Spent_To_Complete = lAlternateCostSpent;
			pEvent.Time_Remaining = iTimeRemaining;
			pEvent.Total_Number_Orders = iTotalOrdersCompleted;
			AnalyticsManager.Get.LogEvent_AirportFullCargoCompleted(pEvent);
		}

		private static Menu_TimedCargoShipmentPort s_instance;
	}
}
