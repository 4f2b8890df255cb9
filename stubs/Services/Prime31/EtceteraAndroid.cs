// Stands in for Prime31's Etcetera plugin for Android: alerts (one with a choice waits for the player's tap on a button), the e-mail composer, the store's review page and local notifications, written to the console.
using System;
using StandIns;

namespace Prime31
{
	public class AndroidNotificationConfiguration
	{
		public long secondsFromNow;
		public string title;
		public bool sound;

		public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
		{
			this.secondsFromNow = secondsFromNow;
			this.title = title;
		}
	}

	public static class EtceteraAndroidManager
	{
		public static event Action<string> alertButtonClickedEvent;
		public static event Action alertCancelledEvent;

		internal static void RaiseAlertButtonClicked(string strButton) { if (alertButtonClickedEvent != null) alertButtonClickedEvent(strButton); }
	}

	public static class EtceteraAndroid
	{
		private static int s_iLastNotificationId;
		// The buttons of the alert that waits for the player's choice, if one is open.
		private static string[] s_ary_strOpenAlertButtons;

		/// <summary>
		/// There is nothing to choose: on the next frame the alert is answered with its only
		/// button.
		/// </summary>
		public static void showAlert(string title, string message, string positiveButton)
		{
			ServiceLog.Report("Etcetera", "alert \"" + title + "\": " + message + " [" + positiveButton + "] answered " + positiveButton);
			P31Device.Answer(() => EtceteraAndroidManager.RaiseAlertButtonClicked(positiveButton));
		}

		/// <summary>
		/// The alert stays open until the player taps one of its buttons (PressAlertButton).
		/// </summary>
		public static void showAlert(string title, string message, string positiveButton, string negativeButton)
		{
			s_ary_strOpenAlertButtons = new string[] { positiveButton, negativeButton };
			ServiceLog.Report("Etcetera", "alert \"" + title + "\": " + message + " [" + positiveButton + " / " + negativeButton + "]");
		}

		/// <summary>
		/// The device's side: the player taps the open alert's button of that text, which answers
		/// the alert on the next frame; false when no open alert has such a button.
		/// </summary>
		public static bool PressAlertButton(string strButton)
		{
			if (s_ary_strOpenAlertButtons == null || Array.IndexOf(s_ary_strOpenAlertButtons, strButton) < 0)
			{
				return false;
			}
			s_ary_strOpenAlertButtons = null;
			ServiceLog.Report("Etcetera", "alert answered " + strButton);
			P31Device.Answer(() => EtceteraAndroidManager.RaiseAlertButtonClicked(strButton));
			return true;
		}

		public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
		{
			ServiceLog.Report("Etcetera", "e-mail to " + toAddress + " \"" + subject + "\": " + text);
		}

		public static void openReviewPageInPlayStore(bool openInBrowser)
		{
			ServiceLog.Report("Etcetera", "open the store's review page of " + UnityEngine.Application.bundleIdentifier);
		}

		/// <summary>
		/// Notes the notification and gives it an id.
		/// </summary>
		public static int scheduleNotification(AndroidNotificationConfiguration notificationConfig)
		{
			s_iLastNotificationId++;
			ServiceLog.Report("Etcetera", "notification " + s_iLastNotificationId + " in " + notificationConfig.secondsFromNow + " s: " + notificationConfig.title + (notificationConfig.sound ? " (sound)" : string.Empty));
			return s_iLastNotificationId;
		}

		public static void cancelNotification(int notificationId)
		{
			ServiceLog.Report("Etcetera", "cancel notification " + notificationId);
		}

		public static void cancelAllNotifications()
		{
			ServiceLog.Report("Etcetera", "cancel all notifications");
		}
	}
}
