// Stands in for the Localytics analytics SDK: sessions and tagged events are written to the console, nothing is sent.
using System.Collections.Generic;
using StandIns;

namespace Prime31
{
	public static class Localytics
	{
		public static void init(string appKey)
		{
			ServiceLog.Report("Localytics", "init with app key " + appKey);
		}

		public static void startSession()
		{
			ServiceLog.Report("Localytics", "start session");
		}

		/// <summary>
		/// Only reports the flag; the real Localytics SDK switches its own debug log output on or
		/// off with it.
		/// </summary>
		public static void setLoggingEnabled(bool loggingEnabled)
		{
			ServiceLog.Report("Localytics", "logging " + (loggingEnabled ? "on" : "off"));
		}

		public static void tagEventWithAttributes(string eventName, Dictionary<string, string> attributes)
		{
			ServiceLog.Report("Localytics", "event " + eventName + ServiceLog.Payload(attributes));
		}

		public static void tagEventWithAttributesAndCustomerValue(string eventName, Dictionary<string, string> attributes, long customerValueIncrease)
		{
			ServiceLog.Report("Localytics", "event " + eventName + ServiceLog.Payload(attributes) + " customer value +" + customerValueIncrease);
		}
	}
}
