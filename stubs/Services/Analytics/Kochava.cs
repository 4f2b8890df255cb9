// Stands in for the Kochava attribution SDK: events are written to the console, nothing is sent.
using StandIns;

public static class Kochava
{
	private static string s_strDeviceId;

	public static void FireEvent(string eventName, string eventData)
	{
		ServiceLog.Report("Kochava", "event " + eventName + " " + eventData);
	}

	/// <summary>
	/// An id made once per run for this device.
	/// </summary>
	public static string GetKochavaDeviceId()
	{
		if (s_strDeviceId == null)
		{
			s_strDeviceId = System.Guid.NewGuid().ToString("N");
		}
		return s_strDeviceId;
	}
}
