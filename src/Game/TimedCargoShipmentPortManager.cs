using RALREVAN.WB;

namespace Game
{
	public class TimedCargoShipmentPortManager : RALREVAN.WB.TimedCargoShipmentPortManager
	{
		private static TimedCargoShipmentPortManager s_instance;
		public TimedCargoShipmentPortManager() { s_instance = this; }
		public static TimedCargoShipmentPortManager Get { get { return s_instance; } }
		~TimedCargoShipmentPortManager() { if (ReferenceEquals(s_instance, this)) s_instance = null; }

		#region RALREVAN.WB.TimedCargoShipmentPortManager overrides
		/// <summary>
		/// Arrivals are held back while the game is still initializing, on top of whatever the base
		/// class requires.
		/// </summary>
		public override bool CanShipmentArrive()
		{
			return base.CanShipmentArrive() && !GameLogic.Get.IsInitializing;
		}

		/// <summary>
		/// Deliberately empty, so no arrival notification is ever scheduled.
		/// </summary>
		public override void LocalNotification_ShipmentArrived(string strContext, int iTime_Seconds)
		{
			// We don't want people to have incentive to not play to close the app.
		}

		public override void LocalNotification_ShipmentDeparting(string strContext, int iTime_Seconds)
		{
			// We don't want people to have incentive to not play to close the app.
		}

		/// <summary>
		/// Only the airport's notification is cancelled; other contexts fall through. The airport
		/// spec is assumed to exist, since its result is dereferenced without a null check.
		/// </summary>
		public override void LocalNotification_CancelShipmentArriving(string strContext)
		{
			// As we cannot extract the airport context from the arriving context within here (or at least
			// not reliably), we'll just check if the context is from the airport.
			BuildingSpec pAirportBSpec = WorldObjectSpecManager.Get.GetBuildingSpec("L_Airport_PT01");
			if (strContext == pAirportBSpec.TimedCargoShipmentPortContext)
			{
				RALREVANAppNotificationManager.Get.CancelLocalNotification("Airport_Arrived");
			}
		}

		/// <summary>
		/// Same rule as the arrival cancel, for the departure notification.
		/// </summary>
		public override void LocalNotification_CancelShipmentDeparting(string strContext)
		{
			// As we cannot extract the airport context from the departing context within here (or at least
			// not reliably), we'll just check if the context is from the airport.
			BuildingSpec pAirportBSpec = WorldObjectSpecManager.Get.GetBuildingSpec("L_Airport_PT01");
			if (strContext == pAirportBSpec.TimedCargoShipmentPortContext)
			{
				RALREVANAppNotificationManager.Get.CancelLocalNotification("Airport_Departed");
			}
		}
		#endregion // RALREVAN.WB.TimedCargoShipmentPortManager overrides
	}
}
