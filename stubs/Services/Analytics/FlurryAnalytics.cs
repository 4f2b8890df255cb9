// Stands in for Flurry analytics through Prime31: sessions and events are written to the console, nothing is sent.
using System.Collections.Generic;
using StandIns;

namespace Prime31
{
	public static class FlurryAnalytics
	{
		public static void startSession(string apiKey, bool enableCrashReporting)
		{
			ServiceLog.Report("Flurry", "start session for key " + apiKey);
		}

		public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
		{
			ServiceLog.Report("Flurry", "event " + eventName + ServiceLog.Payload(parameters) + (isTimed ? " (timed)" : string.Empty));
		}
	}
}
