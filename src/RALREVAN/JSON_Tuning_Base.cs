using UnityEngine;
using System.Collections.Generic;

namespace RALREVAN
{
	/// <summary>
	/// Tuning settings read from JSON, with one nested object per feature area.
	/// </summary>
	public class JSON_Tuning_Base : RALREVAN.Util.JSON_Base
	{
		#region Properties
		/// <summary>
		/// Server locations and keys used to reach the backend.
		/// </summary>
		public Tuning_ServerURLs ServerURLs; // Base is "ServerURLs"

		public Tuning_Ads Ads; // Base is "Ads"

        public JSON_UserInfoCache UserInfoCache;

		/// <summary>
		/// Entries keyed by context name, holding screen-dependent string values.
		/// </summary>
		public Dictionary<string, ScreenString> VFXContexts;
        
        /// <summary>
        /// Kept as strings keyed by event name, so the readers of this data decide how to parse
        /// each value.
        /// </summary>
        public Dictionary<string, string> PeriodicEvents;

        public JSON_AppNotificatioNData AppNotificationData;


        public JSON_InAppPurchaseWarningPrompt InAppPurchaseWarningPrompt;

        public JSON_RatingsPrompt RatingsPrompt;

        public JSON_NotificationWarningPrompt NotificationWarningPrompt;

        public JSON_PromptForUpdate PromptForUpdate;

        public JSON_PromptForQuit PromptForQuit;

        /// <summary>
        /// Held as a string rather than a number, so the format is decided where it is parsed.
        /// </summary>
        public string Time_HandleReloadOnAppResume; // Base is "Time_HandleReloadOnAppResume"

        public string Apple_AppID;

        public JSON_CommandLine CommandLine;

        /// <summary>
        /// Screen-dependent magnification factors keyed by context name.
        /// </summary>
        public Dictionary<string, ScreenFloat> MagnificationsByContext;

        /// <summary>
        /// Intervals and times keyed by action name, kept as strings like the other time settings
        /// here.
        /// </summary>
        public Dictionary<string, string> ActionTracker_Intervals;

        public Dictionary<string, string> ActionTracker_Times;
		#endregion //Properties

		#region JSON_Objects

		public class Tuning_ServerURLs : RALREVAN.Util.JSON_Base
		{
			#region Properties
			public string StaticRoot; // Base is "StaticRoot"

			public string ApiHost; // Base is "ApiHost"

			/// <summary>
			/// A ushort, so the port is limited to 0 to 65535 when the JSON is read.
			/// </summary>
			public ushort ApiPort; // Base is "ApiPort"

			/// <summary>
			/// Named keys for server calls, looked up by string.
			/// </summary>
			public Dictionary<string, string> Keys;
			#endregion //Properties
		}//Tuning_ServerURLs
		
		public class Tuning_Ads : RALREVAN.Util.JSON_Base
		{
			#region Properties
			/// <summary>
			/// Stored as a short, so values above 32767 cannot be held here.
			/// </summary>
			public short MaxAdsAllowed; // Base is "MaxAdsAllowed"

			public int AdRespawnDelay; // Base is "AdRespawnDelay"

			/// <summary>
			/// A float chance value for offering an ad to watch.
			/// </summary>
			public float WatchAdChance; // Base is "WatchAdChance"

			public string ZoneID; // Base is "ZoneID"

			public string Release_ZoneID; // Base is "Release_ZoneID"

			public string iOSAdUnitID; // Base is "iOSAdUnitID"

			public string AndroidAdUnitID; // Base is "AndroidAdUnitID"

			public string AppLovinSDKKey; // Base is "AppLovinSDKKey"
			#endregion //Properties
		}//Tuning_Ads

        public class JSON_UserInfoCache : RALREVAN.Util.JSON_Base
        {
            #region Properties
            /// <summary>
            /// Delays in whole seconds between refreshing friend data and friend pictures.
            /// </summary>
            public int SecondsBetweenFriendUpdates;
            public int MinSecondsBetweenPictureUpdates;

            /// <summary>
            /// How many users go in each request batch, with TimeBetweenBatches as the pause
            /// between batches.
            /// </summary>
            public int RequestBatchSize;

            public float TimeBetweenBatches;

            //max number of friends we are caching data for. This shouldn't be more than 1-2 actual pages of facebook friends per
            //page, but we have room to play with this in here... just be aware that it won't matter if you have 5k friends if you only
            //cache about 150 of them and use up way too much time doing it. Instead, we pick the first few hundred in order. Not a super
            //fair system, but that is why you really only want like 150-500 here.
            //
            //There should only be like 500 friends on Facebook per page, unless you pass in the full url.
            public int MaxFriends;
            #endregion //Properties
        }//JSON_UserInfoCache
        
		public class JSON_AppNotificatioNData : RALREVAN.Util.JSON_Base
		{
			#region Properties
            /// <summary>
            /// Each entry pairs a text key with a time, one per away-time notification.
            /// </summary>
            public List<JSON_AppNotificationTimeData> TimeAway;

            /// <summary>
            /// Both values are in seconds, as the names state.
            /// </summary>
            public int NotificationRemovalInterval_Seconds;

            public int NotificationThreshold_Seconds;
			#endregion //Properties

            #region JSON_Objects

            public class JSON_AppNotificationTimeData : RALREVAN.Util.JSON_Base
            {
                #region Properties
                public string TextKey;

                /// <summary>
                /// The time away that this message belongs to.
                /// </summary>
                public int Time;
                #endregion //Properties
            }//JSON_AppNotificationTimeData
            #endregion //JSON_Objects
        }//JSON_AppNotificatioNData

        /// <summary>
        /// Values in the prompt classes below are text keys to look up, not display text.
        /// </summary>
        public class JSON_InAppPurchaseWarningPrompt : RALREVAN.Util.JSON_Base
        {
            #region Properties
            public string TextKey_Title; // Base is "TextKey_Title"

            public string TextKey_Message; // Base is "TextKey_Message"

            public string TextKey_ButtonAgree; // Base is "TextKey_ButtonAgree"
            #endregion //Properties
        }//JSON_InAppPurchaseWarningPrompt

        public class JSON_RatingsPrompt : RALREVAN.Util.JSON_Base
        {
            #region Properties
            public string TextKey_Title; // Base is "TextKey_Title"

            public string TextKey_Message_iOS; // Base is "TextKey_Message_iOS"

            public string TextKey_Message_Android; // Base is "TextKey_Message_Android"

            public string TextKey_ButtonDecline; // Base is "TextKey_ButtonDecline"

            public string TextKey_ButtonAgree; // Base is "TextKey_ButtonAgree"
            #endregion //Properties
        }//JSON_RatingsPrompt

        public class JSON_NotificationWarningPrompt : RALREVAN.Util.JSON_Base
        {
            #region Properties
            public string TextKey_Title; // Base is "TextKey_Title"

            public string TextKey_Message; // Base is "TextKey_Message"

            public string TextKey_ButtonDecline; // Base is "TextKey_ButtonDecline"

            public string TextKey_ButtonAgree; // Base is "TextKey_ButtonAgree"
            #endregion //Properties
        }//JSON_NotificationWarningPrompt

        public class JSON_PromptForUpdate : RALREVAN.Util.JSON_Base
        {
            #region Properties
            //Optional Update Specific Strings
            public string TextKey_Optional_Title; // Base is "TextKey_Optional_Title"

            public string TextKey_Optional_Message; // Base is "TextKey_Optional_Message"

            public string TextKey_Optional_UpdateButton; // Base is "TextKey_Optional_UpdateButton"

            /// <summary>
            /// Used only by the optional update prompt, since the required prompt has no cancel
            /// button field.
            /// </summary>
            public string TextKey_Optional_CancelButton;

            //Required Update Specific Strings
            public string TextKey_Required_Title; // Base is "TextKey_Required_Title"

            public string TextKey_Required_Message; // Base is "TextKey_Required_Message"

            public string TextKey_Required_UpdateButton; // Base is "TextKey_Required_UpdateButton"

            //No Going Back Update Specific Strings
            public string TextKey_NoGoingBack_SamePlatform_Title; // Base is "TextKey_NoGoingBack_SamePlatform_Title"

            public string TextKey_NoGoingBack_SamePlatform_Message; // Base is "TextKey_NoGoingBack_SamePlatform_Message"

            public string TextKey_NoGoingBack_SamePlatform_UpdateButton; // Base is "TextKey_NoGoingBack_SamePlatform_UpdateButton"

            public string TextKey_NoGoingBack_CrossPlatform_Title; // Base is "TextKey_NoGoingBack_CrossPlatform_Title"

            public string TextKey_NoGoingBack_CrossPlatform_Message; // Base is "TextKey_NoGoingBack_CrossPlatform_Message"

            public string TextKey_NoGoingBack_CrossPlatform_UpdateButton; // Base is "TextKey_NoGoingBack_CrossPlatform_UpdateButton"

            //How much time should have to pass before showing the no-skip-updates screen and the Update-Is-Available Screen again
            public string Time_BetweenPromptsForOptionalUpdate; // Base is "Time_BetweenPromptsForOptionalUpdate"
            #endregion //Properties
        }//JSON_PromptForUpdate

        public class JSON_PromptForQuit : RALREVAN.Util.JSON_Base
        {
            #region Properties
            public string TextKey_Quit_Title; // Base is "TextKey_Quit_Title"

            public string TextKey_Quit_Message; // Base is "TextKey_Quit_Message"

            public string TextKey_Quit_QuitButton; // Base is "TextKey_Quit_QuitButton"

            public string TextKey_Quit_ResumeButton; // Base is "TextKey_Quit_ResumeButton"
            #endregion //Properties
        }//JSON_PromptForQuit

        public class JSON_CommandLine : RALREVAN.Util.JSON_Base
        {
            #region Properties
            /// <summary>
            /// Screen-dependent position and size for the command line.
            /// </summary>
            public ScreenVector2 Pos; // Base is "Pos"

            public ScreenVector2 Size; // Base is "Size"
            #endregion //Properties
        }//JSON_CommandLine
        #endregion //JSON_Objects
    }//JSON_Tuning_Base
}//RALREVAN
