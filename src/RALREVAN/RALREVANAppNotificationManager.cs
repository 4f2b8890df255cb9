/*
 * Keeps one notification handler per platform and forwards every send or cancel request to each
 * registered handler in turn. Registering a handler calls its Create before storing it, and
 * unregistering calls Destroy before removing it, so a stored handler has been created and not yet
 * destroyed. The most recently constructed manager is exposed through the static accessor.
 */
using System.Collections.Generic;

namespace RALREVAN
{
	public class RALREVANAppNotificationManager : GameComponent{
	
		// Types
		public enum NotificationPlatform { Editor, iOS, Android };
		public struct NotificationData
		{	
			/// <summary>
			/// Optional arguments default to -1 for delay and badge and to no sound;
			/// LocalNotification passes these values to every handler unchanged.
			/// </summary>
			public NotificationData(string strText, int iDelaySeconds = -1, int iBadgeValue = -1, bool bPlaysSound = false, string strSoundFileName = null)
			{
				m_strText = strText;
				m_iDelay = iDelaySeconds;
				m_iBadgeValue = iBadgeValue;
				m_bPlaysSound = bPlaysSound;
				m_strSoundFileName = strSoundFileName;
			}
			
			public string Text { get { return m_strText; } }
			public int DelaySeconds { get { return m_iDelay; } }
			public int BadgeValue { get { return m_iBadgeValue; } }
			public bool PlaysSound { get { return m_bPlaysSound; } }
			public string SoundFileName { get { return m_strSoundFileName; } }
			
			
			// Members
			private string m_strText;
			private int m_iDelay;
			private int m_iBadgeValue;
			private bool m_bPlaysSound;
			private string m_strSoundFileName;

		}
		
		// Members
		private static RALREVANAppNotificationManager s_instance;
		
		/// <summary>
		/// Keyed by platform, so at most one handler per platform; registering the same platform
		/// twice makes Dictionary.Add throw after the new handler's Create has already run.
		/// </summary>
		private Dictionary<NotificationPlatform, IAppNotification> m_dct_eType_to_pAppNotification = new Dictionary<NotificationPlatform, IAppNotification>();
		
		public RALREVANAppNotificationManager()
		{
			s_instance = this;
		}
		
		~RALREVANAppNotificationManager()
		{
			// ReferenceEquals keeps an older instance's finalizer from clearing a newer instance
			// that has since replaced it.
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
		
    	// Interface
    	public static RALREVANAppNotificationManager Get { get { return s_instance; } }
		
		// app notification interface
		public void RegisterAppNotification(NotificationPlatform eType, IAppNotification pAppNotification)
		{
			pAppNotification.Create();
			m_dct_eType_to_pAppNotification.Add(eType, pAppNotification);
		}
		
		public void UnregisterAppNotification(NotificationPlatform eType)
		{
			// The indexer throws KeyNotFoundException for a platform that was never registered, so
			// callers can check IsAppNotificationRegistered first.
			m_dct_eType_to_pAppNotification[eType].Destroy();
			
			m_dct_eType_to_pAppNotification.Remove(eType);
		}
		
		public bool IsAppNotificationRegistered(NotificationPlatform eType)
		{
			return m_dct_eType_to_pAppNotification.ContainsKey(eType);
		}

		public void UnregisterAll()
		{
			UnregisterAllAppNotifications();
		}

		// view info about local notifications
		public void LocalNotification(NotificationData pData, string strContext, int iCategory, bool bIsImmediate)
		{
			// Each registered handler gets the same data and context; with no handlers registered,
			// nothing happens.
			foreach (var kvp_eType_to_pAppNotification in m_dct_eType_to_pAppNotification)
			{
				kvp_eType_to_pAppNotification.Value.CreateLocalNotification(strContext, iCategory, pData.Text, bIsImmediate, pData.DelaySeconds, pData.BadgeValue, pData.PlaysSound, pData.SoundFileName);
			}
		}
		
		public void PushNotification(NotificationData pData)
		{
			foreach (var kvp_eType_to_pAppNotification in m_dct_eType_to_pAppNotification)
			{
				kvp_eType_to_pAppNotification.Value.CreatePushNotification(pData.Text);
			}
		}
		
		public void CancelLocalNotification(string strContext)
		{
			foreach (var kvp_eType_to_pAppNotification in m_dct_eType_to_pAppNotification)
			{
				kvp_eType_to_pAppNotification.Value.CancelLocalNotification(strContext);
			}
		}
		
		public void CancelAllLocalNotifications()
		{
			foreach (var kvp_eType_to_pAppNotification in m_dct_eType_to_pAppNotification)
			{
				kvp_eType_to_pAppNotification.Value.ClearAllLocalNotifications();
			}
		}
		
		public void CancelLocalNotificationsForCategory(int iCategory)
		{
			foreach (var kvp_eType_to_pAppNotification in m_dct_eType_to_pAppNotification)
			{
				kvp_eType_to_pAppNotification.Value.CancelLocalNotificationsForCategory(iCategory);
			}
		}

		public virtual void PostRestore()
		{
			
		}

		// helper methods
		private void UnregisterAllAppNotifications()
		{
			// Every handler is destroyed during enumeration and the map is cleared only
			// afterwards, because removing entries inside the foreach would invalidate the
			// enumerator.
			foreach (var kvp_eType_to_pAppNotification in m_dct_eType_to_pAppNotification)
			{
				kvp_eType_to_pAppNotification.Value.Destroy();
			}
			
			m_dct_eType_to_pAppNotification.Clear();
		}
	}
}
