// Stands in for Prime31's Etcetera plugin for Android: alerts, the e-mail composer, the store's review page and local notifications, written to the console.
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

		/// <summary>
		/// Nobody is there to read the alert: on the next frame it is answered with its last
		/// button (the only one, or the negative one).
		/// </summary>
		public static void showAlert(string title, string message, string positiveButton)
		{
			ShowAlert(title, message, positiveButton, positiveButton);
		}

		public static void showAlert(string title, string message, string positiveButton, string negativeButton)
		{
			ShowAlert(title, message, positiveButton + " / " + negativeButton, negativeButton);
		}

		private static void ShowAlert(string strTitle, string strMessage, string strButtons, string strAnswer)
		{
			ServiceLog.Report("Etcetera", "alert \"" + strTitle + "\": " + strMessage + " [" + strButtons + "] answered " + strAnswer);
			P31Device.Answer(() => EtceteraAndroidManager.RaiseAlertButtonClicked(strAnswer));
		}

		public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
		{
			ServiceLog.Report("Etcetera", "e-mail to " + toAddress + " \"" + subject + "\": " + text);
		}

		public static void openReviewPageInPlayStore(bool openInBrowser)
		{
			ServiceLog.Report("Etcetera", "open the store's review page");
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
