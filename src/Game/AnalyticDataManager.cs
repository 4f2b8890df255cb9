/*
 * Builds session analytics events (session start, first action and session end) and hands them to
 * AnalyticsManager. It also schedules away-awhile local notifications and keeps a persisted count
 * of distinct play days. The constructor registers the newest instance as a static singleton read
 * through Get. OnApplicationResume calls LogEvent_StartSession unless game logic is still
 * initializing, and that method reads the stored last action before resetting it. The last-action
 * data set in LogEvent_FirstAction feeds both the session end event and the next session start's
 * context.
 */
using System;
using System.Collections.Generic;
using RALREVAN; 
using RALREVAN.WB;
using UnityEngine;
using URLManager = RALREVAN.WB.URLManager;
using Util = RALREVAN.Util;

namespace Game
{
    public class AnalyticDataManager : RALREVAN.WB.AnalyticDataManager
    {
        /// <summary>
        /// Number of distinct play days at which PlayerEngaged is logged; once the count reaches
        /// it, day tracking stops.
        /// </summary>
        private const int SESSIONS_BEFORE_LOGGING_ENGAGEMENT = 7;

        /// <summary>
        /// Newest constructed instance; Get returns null before any construction or after its
        /// finalizer cleared it.
        /// </summary>
        private static AnalyticDataManager s_instance;

        public AnalyticDataManager()
        {
            s_instance = this;
        }

        ~AnalyticDataManager()
        {
            // The reference check keeps an older instance's finalizer from clearing a newer
            // instance's registration.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public static AnalyticDataManager Get
        {
            get
            {
                return s_instance;
            }
        }

		public override void LogEvent_FirstAction(string strPrimaryContext, string strSecondaryContext)
		{
			// Track the Secondary for Last Action reporting on new session, for when the player doesn't close the game properly.
			AssignLastActionData(strPrimaryContext, strSecondaryContext);

			// This is the first action in a session, so log Session First Action.
			AnalyticsManager.Session_FirstAction tInfo = new AnalyticsManager.Session_FirstAction();
			// Both contexts are also stored by AssignLastActionData above, so a later session end
			// or restart can still report them.
			tInfo.PrimaryContext = strPrimaryContext;
			tInfo.SecondaryContext = strSecondaryContext;

			AnalyticsManager.Get.LogEvent_SessionFirstAction(tInfo);
		}

		public void LogEvent_StartSession()
        {
            // Keeps the previous last action, then resets last-action data, so a session ended without any recorded action
            // reports "SessionStarted" as its last action.
            var previousLastActionPrimaryContext = Get.LastActionPrimaryContext;
            Get.AssignLastActionData("SessionStarted", "SessionStarted");

            AnalyticsManager.Session_Start tInfo = new AnalyticsManager.Session_Start();
            tInfo.Player_Level = RALREVAN.WB.LevelManager.Get.GetLevel("xp");
            tInfo.HardCurrency_Amount = ResourceManager.Get.GetResourceCount("hc");
            tInfo.SoftCurrency_Amount = ResourceManager.Get.GetResourceCount("sc");
            tInfo.IAP_Amount = MTXManager.Get.CurrencySpentOnIAP;
            tInfo.IAP_Count = MTXManager.Get.TotalIAPPurchases;
            tInfo.SessionStartType = SessionStartType.AppStart;
            tInfo.Voucher1_Amount = ResourceManager.Get.GetResourceCount("AirlineTicket1");
            tInfo.Voucher2_Amount = ResourceManager.Get.GetResourceCount("AirlineTicket2");
            tInfo.Voucher3_Amount = ResourceManager.Get.GetResourceCount("AirlineTicket3");
            tInfo.Voucher4_Amount = ResourceManager.Get.GetResourceCount("AirlineTicket4");
            tInfo.FileSync_Version = RALREVAN.PersistentDataManager.Get.Data.CurrentInputFileVersionForCurrentBuild;
			tInfo.DeviceInfo = new AnalyticsManager.Session_Start.DeviceInfoAnalytic { DeviceModel = Util.Device.GetDeviceModel(),
                                                                                        DeviceType = SystemInfo.deviceType.ToString(),
                                                                                        OS = SystemInfo.operatingSystem,
                                                                                        OS_Version = Util.Device.GetIOSVersion().ToString(),
                                                                                        GraphicsDeviceVersion = Util.Device.GetGraphicsDeviceVersion(),
                                                                                        BundleID = Util.Device.BundleId,
                                                                                        APIHost = URLManager.Get.ApiHost };
			// Uses the last action stored before this method overwrote it.
			tInfo.SessionStartContext = previousLastActionPrimaryContext;
			tInfo.KochavaDeviceID = Kochava.GetKochavaDeviceId();
            // Dividing by 3600 turns the seconds count into hours, e.g. 7200 becomes 2.
            tInfo.TimeSinceLastSession = TimeManager.Get.GetTimeSinceMoment(Get.GetMomentOfLastSession()) / 3600; // Get in hours

            AnalyticsManager.Get.LogEvent_SessionStart(tInfo);

            // Runs after the start event is sent, so the engagement event for a seventh day
            // follows that day's session start.
            UpdateSessionPersistence();
        }

        private void UpdateSessionPersistence()
        {
            // Counts up the number of days on which a session was started.
            // After a certain number of such days, 
            // log a milestone so we can track how many players are "engaged" by the 7th day.
            var manager = RALREVAN.WB.PersistentDataManager.Get;
            var data = manager.Data;
            // Once the count reaches seven, this whole block is skipped, so no further day checks
            // or saves happen.
            if(data.NumberOfDailySessions < SESSIONS_BEFORE_LOGGING_ENGAGEMENT)
            {
                var currentDay = TimeManager.Get.GetCurrentDayIndex();
                // A strict comparison counts several sessions on one day once and ignores an
                // earlier day index; for example, days 10, 10, 11 add 2.
                if(currentDay > data.LastDayPlayed)
                {
                    data.LastDayPlayed = currentDay;
                    ++data.NumberOfDailySessions;
                    // An equality test fires the event exactly once, on the day the count first
                    // reaches seven.
                    if (data.NumberOfDailySessions == SESSIONS_BEFORE_LOGGING_ENGAGEMENT)
                    {
                        AnalyticsManager.Get.LogEvent_PlayerEngaged();
                    }
                    // Saves only when the day data actually changed.
                    manager.ForceImmediateSave();
                }
            }
        }

        public override void OnApplicationResume()
        {
            base.OnApplicationResume();
            // While game logic is initializing, a resume logs no session start.
            if (!GameLogic.Get.IsInitializing)
            {
                LogEvent_StartSession();
            }
        }

        protected override void LogEvent_LastAction()
        {
			AnalyticsManager.SessionEnd tInfo = new AnalyticsManager.SessionEnd();
			tInfo.LastAction_PrimaryContext = LastActionPrimaryContext;
			tInfo.LastAction_SecondaryContext = LastActionSecondaryContext;
            // Contexts come from the latest AssignLastActionData: either a real first action or
            // "SessionStarted" if none happened since the session began.
            tInfo.Session_Length = GetCurrentSessionTime_Minutes();
			AnalyticsManager.Get.LogEvent_SessionEnd(tInfo);
        }

        protected override void LocalNotification_AwayAwhile()
        {
            // Each tuning entry becomes its own notification, scheduled after its own Time value.
            List<JSON_Tuning_Base.JSON_AppNotificatioNData.JSON_AppNotificationTimeData> timeDatas = RALREVAN.JSONData.Get.Tuning_Base.AppNotificationData.TimeAway;
            for(int i = 0; i < timeDatas.Count; i++)
            {
                JSON_Tuning_Base.JSON_AppNotificatioNData.JSON_AppNotificationTimeData data = timeDatas[i];
                // The localized text has its <TownName> placeholder replaced with the homeworld
                // name.
                string notificationText = data.TextKey.LocalizeKey().Replace("<TownName>", GameLogic.Get.HomeworldName);
                RALREVANAppNotificationManager.NotificationData notificationData = new RALREVANAppNotificationManager.NotificationData(notificationText, data.Time, -1, true);

                // The notification data is built before this check. Empty text, or the away-awhile
                // setting being off, skips only the scheduling.
                if (!string.IsNullOrEmpty(notificationText) && SettingsManager.Get.NotificationAwayAwhile)
                {
                    // The ID comes from the list index, so index 2 gives "AwayAwhile_2" and each
                    // entry gets a distinct ID.
                    RALREVANAppNotificationManager.Get.LocalNotification(notificationData, "AwayAwhile_<ID>".Replace("<ID>", i.ToString()), (int)LocalNotificationCategory.AwayAwhile, false);
                }
            }
        }
    }
}
