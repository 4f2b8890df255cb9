// Stands in for the AppLovin ads SDK that mediates for Google Mobile Ads: it only notes its set-up.
using StandIns;

public static class AppLovin
{
	public static void SetSdkKey(string sdkKey)
	{
		ServiceLog.Report("AppLovin", "sdk key " + sdkKey);
	}

	public static void InitializeSdk()
	{
		ServiceLog.Report("AppLovin", "initialize");
	}
}
