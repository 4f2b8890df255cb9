using Google.Protobuf;
using RALREVAN.Util;

namespace RALREVAN
{
	/// <summary>
	/// An instance of this object should be created so that all recording of data in Analytics is done to a consistent schema.
	/// 
	/// The AnalyticDataManager.Get is what should be instantated in one's game.
	/// </summary>
	public class AnalyticDataManager : GameComponent
	{
		/**********************************************/
		/**                GameObject               **/
		/********************************************/

		public AnalyticDataManager()
		{
			// The newest instance replaces the static one used by Get.
			s_instance = this;
		}

		~AnalyticDataManager()
		{
			if (object.ReferenceEquals(s_instance, this))
				s_instance = null;
		}

		public static AnalyticDataManager Get
		{
			get
			{
				return s_instance;
			}
		}

		public string LastActionPrimaryContext { get { return m_strLastActionPrimaryContext; } }
		public string LastActionSecondaryContext { get { return m_strLastActionSecondaryContext; } }
		public bool FirstAction { get { return m_bFirstAction; } set { m_bFirstAction = value; }}

		public void Initialize()
		{
			// A non-zero value means app time was checkpointed by Update and not yet folded into a
			// save. It is adopted, then zeroed so it is taken only once.
			if (PersistentDataManager.Get.Data.CurrentAppTime != 0d)
			{
				this.m_dTotalAppTime = PersistentDataManager.Get.Data.CurrentAppTime;
				// Session time starts from the restored total, so the current session begins at
				// zero.
				this.m_dAppStartTime = m_dTotalAppTime;

				PersistentDataManager.Get.Data.CurrentAppTime = 0d;
				PersistentDataManager.Get.RequestSave();

				this.RequestSave();
			}
		}

		/// <summary>
		/// Store the Current Moment as the first time the player started the application.
		/// </summary>
		public void SetMomentOfCreation()
		{
			m_iMomentOfCreation		= TimeManager.Get.GetCurrentMoment();
			m_iMomentOfLastSession	= m_iMomentOfCreation;

			this.RequestSave();
		}

		/// <summary>
		/// Track the total amount of time that the player has played the application by
		/// 
		/// 1. Tracking the total runtime without any concern of sessions.
		/// 2. Saving the current runtime to persistent memory every N seconds to mitigate time loss in the event of a disaster.
		/// </summary>
		public override void Update( float fDeltaTime )
		{
			base.Update(fDeltaTime);

			// Time is summed only while Update runs. Suspended time is not counted.
			m_dTotalAppTime							+= fDeltaTime;
			m_fElapsedTimeSinceLastRequest			+= fDeltaTime;

            // PersistentDataManager.Get may be initialized after this class (TitleScreen.Start vs Init Order in GameObjects.bundle)
            if (m_fElapsedTimeSinceLastRequest >= 10f && PersistentDataManager.Get != null)
			{
				PersistentDataManager.Get.Data.CurrentAppTime	= m_dTotalAppTime;
				PersistentDataManager.Get.RequestSave();

				m_fElapsedTimeSinceLastRequest		= 0f;
			}
		}

		/**********************************************/
		/**				IPERSISTANT				 **/
		/********************************************/
		public void WriteToRestoreCode( IMessage pMessage, int iMode )
		{
			// A database reset keeps the analytics data, so nothing is written.
			if (iMode == (int)RestoreCodeMode.Lean)
			{
				//Do nothing. We want to maintain the data.
				return;
			}

			AnalyticDataManager_BaseData pData = pMessage as AnalyticDataManager_BaseData;

			pData.AppTotalTime			= this.m_dTotalAppTime;
			pData.TimeSinceLastSession	= this.m_iMomentOfLastSession;
			pData.MomentOfCreation		= this.m_iMomentOfCreation;

			// Purchase totals and the cheater flag belong to MTXManager but are saved with this
			// message, and ReadFromRestoreCode writes them back.
			pData.TotalIAPAmount = MTXManager.Get.CurrencySpentOnIAP;
			pData.TotalIAPCount		= MTXManager.Get.TotalIAPPurchases;
			pData.FlaggedAsCheater	= MTXManager.Get.FlaggedAsCheater;

			IMessage pWriteDerivedData = this.WriteDerivedData();
			if (pWriteDerivedData != null)
			{
				// DerivedData is left unset when a subclass has no extra data. The read side then
				// skips it.
				pData.DerivedData = pWriteDerivedData.ToByteString();
			}
		}

		public void ReadFromRestoreCode( IMessage pMessage, int iMode )
		{
			if (iMode == (int)RestoreCodeMode.Lean)
			{
				//Do nothing. We want to maintain the data.
				return;
			}

			// A direct cast, unlike the write side, so a message of the wrong type throws here.
			AnalyticDataManager_BaseData pData = (AnalyticDataManager_BaseData)pMessage;

			this.m_dTotalAppTime		= pData.AppTotalTime;
			// Session time is counted from the moment of loading.
			this.m_dAppStartTime		= this.m_dTotalAppTime;
			this.m_iMomentOfLastSession = pData.TimeSinceLastSession;
			this.m_iMomentOfCreation	= pData.MomentOfCreation;

			MTXManager.Get.CurrencySpentOnIAP = pData.TotalIAPAmount;
			MTXManager.Get.TotalIAPPurchases	= pData.TotalIAPCount;
			MTXManager.Get.FlaggedAsCheater		= pData.FlaggedAsCheater;

			// Subclass data is read only when present. Saves without it leave the subclass state
			// untouched.
			if (!pData.DerivedData.IsEmpty)
			{
				this.ReadDerivedData(pData.DerivedData);
			}
		}

		/**********************************************/
		/**					 PUBLIC					 **/
		/********************************************/

		//======
		// Get
		//======
		public int GetCurrentTimestamp_Seconds()
		{
			// Each getter also requests a save, so calling them marks analytics data as changed.
			this.RequestSave();

			return (int)this.m_dTotalAppTime;
		}

		public int GetCurrentTimestamp_Minutes()
		{
			this.RequestSave();

			return (int)(this.m_dTotalAppTime / 60);
		}

		public int GetCurrentTimestamp_Days()
		{
			this.RequestSave();

			// App time is truncated to whole seconds before converting to days.
			return TimeManager.Get.GetDurationInDays((int)this.m_dTotalAppTime);
		}

		public int GetMomentOfLastSession()
		{
			this.RequestSave();

			return this.m_iMomentOfLastSession;
		}
		
		public int GetCurrentSessionTime_Minutes()
		{
			this.RequestSave();

			// Integer division truncates. For example, 150 s of session time gives 2 minutes.
			return ((int)(this.m_dTotalAppTime - this.m_dAppStartTime)) / 60;
		}

		//======
		// Set
		//======
		public void AssignLastActionData(string strPrimaryContext, string strSecondaryContext)
		{
			m_strLastActionPrimaryContext		= strPrimaryContext;
			m_strLastActionSecondaryContext		= strSecondaryContext;
		}

		public int GetTimeSinceMomentOfCreation_Days()
        {
			return TimeManager.Get.GetDurationInDays(TimeManager.Get.GetTimeSinceMoment(this.m_iMomentOfCreation));
		}

		//======
		// Misc
		//======
		public virtual void Shutdown()
		{
			//To be run on some exit within the application
		}

		//====================
		// Application State
		//====================
		public override void OnApplicationResume()
		{
			// A resume starts a new session for session-time purposes and resets the first-action
			// flag.
			this.m_dAppStartTime	= this.m_dTotalAppTime;
			this.m_bFirstAction		= true;
		}

		public override void OnApplicationSuspend()
		{
			// Do not log the "last action" or "time away" notification until the game has fully initialized.
			//	This prevents nonsensical errors from being triggered by the LogEvent_LastAction when the App
			//	suspends on Android (App Suspend required for getting executed on Applicaiton Close... very disappointed).

			this.m_iMomentOfLastSession = TimeManager.Get.GetCurrentMoment();
			// The save is requested before the subclass hooks run, and it does not depend on
			// initialization.
			RequestSave();

			if (!GameLogic.Get.IsInitializing)
			{
				this.LogEvent_LastAction();
				//Really don't like this here but we don't really have control over the application events since they are managed by Unity
				//so the best solution I have is to put it here so that it doesn't have to be included in every /Version/* spesific AnalyticsManager, which has proved
				//to be problematic at times.
				this.LocalNotification_AwayAwhile();
			}

			// Resetting here as well keeps time from before the suspend out of the next session.
			this.m_dAppStartTime = this.m_dTotalAppTime;
		}

		/**********************************************/
		/**					 VIRTUAL				 **/
		/********************************************/

		/// <summary>
		/// Use the recordFirstAction prefab per game.
		/// </summary>
		public virtual void LogEvent_FirstAction(string strPrimaryContext, string strSecondaryContext)
		{
		}

		/**********************************************/
		/**					 PROTECTED			     **/
		/********************************************/
		protected void RequestSave()
		{
			GameSaver.Get.RequestSave(SaveGameContexts.Get.AnalyticData);
		}

		protected virtual IMessage WriteDerivedData()
		{
			// Returning null means no derived data is written.
			return null;
		}

		protected virtual void ReadDerivedData(ByteString pBytes)
		{

		}

		//Since track data is the same across all games, this method is a generic data write
		protected virtual void LogEvent_LastAction()
		{
		}

		protected virtual void LocalNotification_AwayAwhile()
		{

		}

		//Helper Functions
		/// <summary>
		/// Generic Analytic Data creation with information relevant to all games
		/// </summary>
		protected AnalyticEventData_DeviceInfo GetDeviceInfoData()
		{
			AnalyticEventData_DeviceInfo dataTemp = new AnalyticEventData_DeviceInfo();
			dataTemp.DeviceModel = Device.GetDeviceModel();
			// Device type comes from the enum name as a string.
			dataTemp.DeviceType = UnityEngine.SystemInfo.deviceType.ToString();
			dataTemp.OS = UnityEngine.SystemInfo.operatingSystem;
			dataTemp.OS_Version = Device.GetIOSVersion().ToString();
			dataTemp.GraphicsDeviceVersion = Device.GetGraphicsDeviceVersion();
			dataTemp.BundleID = RALREVAN.Util.Device.BundleId;
			dataTemp.APIHost = URLManager.Get.ApiHost;
			return dataTemp;
		}

		/// <summary>
		/// A double so that long play totals keep sub-second precision as frame deltas are added.
		/// </summary>
		private double m_dTotalAppTime = 0f;
		private double m_dAppStartTime			= 0f;
		private float m_fElapsedTimeSinceLastRequest = 0f;

		private string m_strLastActionPrimaryContext;
		private string m_strLastActionSecondaryContext;
		private bool m_bFirstAction = true;

		private int m_iMomentOfLastSession	= 0;
		private int m_iMomentOfCreation		= 0;

		/**********************************************/
		/**					 PRIVATE			     **/
		/********************************************/
		private static AnalyticDataManager s_instance;
	}
}
