/*
 * Keeps an in-memory record of scheduled local notifications without showing any, while the push
 * notification calls do nothing. Entries are indexed twice, by context string and by category
 * number. CreateLocalNotification replaces any entry with the same context and records the new one
 * only when its delay is over the tuned threshold. The cancel methods remove entries by a single
 * context or by a whole category.
 */
using System.Collections.Generic;

namespace RALREVAN {

	public class AppNotification_Editor_Default : IAppNotification, IDestroyable {

		public class LocalNotification {
			public string Context;
			public int    Category;
		}

		/// <summary>
		/// One entry per context; a newer notification with the same context replaces the old one.
		/// </summary>
		Dictionary<string, LocalNotification>       m_dct_strContext_to_pLocalNotification   = new Dictionary<string, LocalNotification>();
		/// <summary>
		/// Lists the contexts of each category, so a whole category can be cancelled in one call.
		/// </summary>
		Dictionary<int, HashSet<string>>             m_dct_iCategory_to_set_strContexts       = new Dictionary<int, HashSet<string>>();


		public AppNotification_Editor_Default() {}

		public void Create() {}

		public void Destroy() {}

		// Immediate Messages
		public void CreatePushNotification(string strText) {}

		public void CreateLocalNotification(string strContext, int iCategory, string strText, bool bImmediate, int iDelay, int iBadgeValue, bool bPlaysSound, string strSoundFileName) {

			// Clear out the existing
			if(m_dct_strContext_to_pLocalNotification.ContainsKey(strContext)) {
				m_dct_strContext_to_pLocalNotification.Remove(strContext);
			}

			// Alias
			int iThreshold = JSONData.Get.Tuning_Base.AppNotificationData.NotificationThreshold_Seconds;
			// The comparison is strict: with a threshold of 60, a delay of 60 isn't recorded and a
			// delay of 61 is.
			if(iThreshold < iDelay) {
				m_dct_strContext_to_pLocalNotification.Add(strContext, new LocalNotification{Context = strContext, Category = iCategory});
				// Also files the context under its category, which is what
				// CancelLocalNotificationsForCategory later walks.
				m_dct_iCategory_to_set_strContexts.TryGetValueOrInsertAndReturnNew(iCategory).Add(strContext);
			}
		}

		public void ClearAllPushNotifications() {}

		public void ClearAllLocalNotifications() {
			// Remove all local contexts
			m_dct_strContext_to_pLocalNotification.Clear();
			m_dct_iCategory_to_set_strContexts.Clear();
		}

		public void CancelLocalNotification(string strContext) {

			if(m_dct_strContext_to_pLocalNotification.ContainsKey(strContext)) {

				// Remove it from the mapping
				LocalNotification pNotification = m_dct_strContext_to_pLocalNotification[strContext];
				m_dct_strContext_to_pLocalNotification.Remove(strContext);

				// The category's set is looked up through the stored entry, since the caller
				// passes only the context.
				HashSet<string> set_strContexts = m_dct_iCategory_to_set_strContexts.TryGetValueOrReturnDefault(pNotification.Category);
				if(set_strContexts != null) {
					set_strContexts.Remove(strContext);
				}

			}
		}

		public void CancelLocalNotificationsForCategory(int iCategory) {
			HashSet<string> pContexts = m_dct_iCategory_to_set_strContexts.TryGetValueOrReturnDefault(iCategory);
			if(pContexts != null) {
				// Only the other dictionary changes inside this loop, so iterating the set is not
				// disturbed.
				foreach(string strContext in pContexts) {
					m_dct_strContext_to_pLocalNotification.Remove(strContext);
				}
				// The category's set is dropped after its contexts are removed.
				m_dct_iCategory_to_set_strContexts.Remove(iCategory);
			}
		}
	}
}
