/*
 * Keeps a persisted opt-in flag for app notifications and stores it in the game context restore
 * code, except in Lean mode. When the flag is set, either by the player or by a restore, the
 * Android notification handler is registered.
 */
using Google.Protobuf;
using RALREVAN;


namespace Game
{

    public class RALREVANAppNotificationManager : RALREVAN.RALREVANAppNotificationManager 
    {
        private static RALREVANAppNotificationManager s_instance = null;
        public RALREVANAppNotificationManager()
        {
            s_instance = this;
        }

        ~RALREVANAppNotificationManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }


        public static RALREVANAppNotificationManager Get { get { return s_instance; } }


		#region Save System Callbacks         
        

		/// <summary>
		/// Persisted opt-in flag. It starts false and becomes true only through EnableNotifications
		/// or a restore.
		/// </summary>
		private bool m_bNotificationsEnabled = false;
		
        public void WriteToRestoreCode(IMessage pMessage, int iMode)
        {
            // In Lean mode the opt-in is neither written nor read, so it is carried
            // only by the other restore modes.
            if (iMode == (int)RestoreCodeMode.Lean)
                return;

            // pMessage must be a GameContextData. Otherwise the as-cast gives null and the
            // assignment below throws.
            GameContextData pGameContextData = pMessage as GameContextData;

            RALREVANAppNotificationManagerData pData = new RALREVANAppNotificationManagerData();
            pData.NotificationsEnabled = m_bNotificationsEnabled;
            
            // The flag travels as a serialized nested message in a bytes field.
            pGameContextData.RalrevanAppNotificationManagerData = pData.ToByteString();
        }



        public void ReadFromRestoreCode(IMessage pMessage, int iMode)
        {
            if (iMode == (int)RestoreCodeMode.Lean)
                return;

            GameContextData pGameContextData = pMessage as GameContextData;

            RALREVANAppNotificationManagerData pData = new RALREVANAppNotificationManagerData();
            // Merged into a fresh message. Empty bytes leave the protobuf default of false.
            pData.MergeFrom(pGameContextData.RalrevanAppNotificationManagerData);

            m_bNotificationsEnabled = pData.NotificationsEnabled;
        }

		/// <summary>
		/// A save is requested only on the false-to-true change. Registration is attempted on every
		/// call, but EnableNotificationsImpl guards against repeats.
		/// </summary>
		public void EnableNotifications()
		{
			if (m_bNotificationsEnabled == false)
			{
				m_bNotificationsEnabled = true;
				RequestSave();
			}
			EnableNotificationsImpl();
		}

		/// <summary>
		/// Re-registers after a restore only if the restored flag is on. A false flag leaves
		/// registration untouched.
		/// </summary>
		public override void PostRestore()
		{
			if (m_bNotificationsEnabled)
			{
				EnableNotificationsImpl();
			}
		}

		private void EnableNotificationsImpl()
		{
			// Registration happens once. Pending local notifications are cancelled only at that
			// first registration.
			if (Get.IsAppNotificationRegistered(NotificationPlatform.Android) == false)
			{
				Get.RegisterAppNotification(NotificationPlatform.Android, new AppNotification_Android_Prime31());
				Get.CancelAllLocalNotifications();
			}
		}


		private void RequestSave()
		{
			GameSaver.Get.RequestSave(17);
		}

        #endregion
    }

}
