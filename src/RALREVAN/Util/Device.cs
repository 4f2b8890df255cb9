using System;
using UnityEngine;

namespace RALREVAN.Util {
public static class Device {
	public static string BundleId = Application.bundleIdentifier;

	public static int GetIOSVersion() {
#if UNITY_IPHONE
		string[] chunks = iPhoneSettings.systemVersion.Split(new char[]{'.'});
		return int.Parse(chunks[0]);
#else
		return 0;
#endif
	}

	public static bool IsIPhone() {
#if UNITY_IPHONE
		return iPhone.generation < iPhoneGeneration.iPad1Gen;
#else
		return false;
#endif
	}

	public static bool IsIPad() {
#if UNITY_IPHONE
		return iPhone.generation >= iPhoneGeneration.iPad1Gen;
#else
		return false;
#endif
	}

	public static string GetDeviceModel() {
		string strModel = SystemInfo.deviceModel;
		// i guess when it's simulating, the device model is some other thing, so
		int iIndex = strModel.IndexOf( ',' );
		if( 0 <= iIndex ) {
			strModel = strModel.Substring(0, iIndex);
		}
		
		return strModel;
	}

	public static string GetGraphicsDeviceVersion() {
		return SystemInfo.graphicsDeviceVersion;
	}

	public static string GetCurrentLanguage() {
		string strLanguage = "English";
		if(!String.IsNullOrEmpty(DebugOptions.Get.LanguageOverride)) {
			strLanguage = DebugOptions.Get.LanguageOverride;
		}
	
		if(PersistentDataManager.Get.Data != null && PersistentDataManager.Get.Data.OverrideDataForNextRun != null && PersistentDataManager.Get.Data.OverrideDataForNextRun.OverrideEnabled_Language) {
			strLanguage = PersistentDataManager.Get.Data.OverrideDataForNextRun.Language;
		}
		
		return strLanguage;
	}

	public static string GetCountryCode() {
		#if UNITY_ANDROID
		AndroidJavaClass localeClass = new AndroidJavaClass("java.util.Locale");
		AndroidJavaObject defaultLocale = localeClass.CallStatic<AndroidJavaObject>("getDefault");
		return defaultLocale.Call<string>("getCountry");
		#else
		return null;
		#endif
	}

	public static void StartAddAccountMenu() {
		// nothing to do if we're not on android
#if UNITY_ANDROID
		AndroidJavaClass settingsClass = new AndroidJavaClass("android.provider.Settings");
		string strAddAccountAction = settingsClass.GetStatic<string>("ACTION_ADD_ACCOUNT");
		
		AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", strAddAccountAction);
		
		AndroidJavaClass jcUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = jcUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.Call("startActivity", intent);
#endif
	}

	public static TimeSpan GetMonoTime() {
		return TimeSpan.FromSeconds( Time.realtimeSinceStartup );
	}
}
}
