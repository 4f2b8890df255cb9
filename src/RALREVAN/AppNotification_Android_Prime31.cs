/*
 * Schedules and cancels Android local notifications through the EtceteraAndroid plugin, keeping
 * one pending notification per context string. A primary map from context to its record holds the
 * plugin-issued ID needed to cancel it, and a second index groups contexts by category so a whole
 * category can be cancelled at once. Every cancel path goes through the primary map, because the
 * category index can hold contexts that were since replaced. Coroutine tracking is handed to a
 * CoroutineTrackerGroup, which Destroy stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Prime31;

namespace RALREVAN
{
    public class AppNotification_Android_Prime31 : IAppNotification, ICoroutineTrackable, IDestroyable
    {
        #region INTERNAL CLASSES
        /// <summary>
        /// Record of one scheduled notification; ID is the value returned by scheduleNotification
        /// and is the only handle the plugin accepts for cancelling it.
        /// </summary>
        public class LocalNotification
        {
            public AndroidNotificationConfiguration Notification;
            public string Context;
            public int Category;
            public int ID;
        }
        #endregion INTERNAL CLASSES

        #region MEMBERS

        /// <summary>
        /// Primary store, at most one entry per context. A context appears here only while its
        /// notification is scheduled.
        /// </summary>
        private Dictionary<string, LocalNotification> m_dct_strContext_to_pLocalNotification = new Dictionary<string, LocalNotification>();
        /// <summary>
        /// Category index. Replacing a context in CreateLocalNotification does not remove it from
        /// its old set, so a set may name a context that now has another category or no
        /// notification; readers check the primary map first.
        /// </summary>
        private Dictionary<int, HashSet<string>> m_dct_iCategory_to_set_strContexts = new Dictionary<int, HashSet<string>>();

        private CoroutineTrackerGroup m_pCoroutineTrackerGroup = new CoroutineTrackerGroup();

        #endregion MEMBERS

        #region PUBLIC

        public void Create()
        {
        }

        public void Destroy()
        {
            StopAllTrackedCoroutines();

            m_dct_strContext_to_pLocalNotification.Clear();
        }

        public void CreatePushNotification(string strText)
        {
        }

        public void CreateLocalNotification(string strContext, int iCategory, string strText, bool bImmediate, int iDelay, int iBadgeValue, bool bPlaysSound, string strSoundFileName)
        {
            // A repeated context replaces the earlier one: the pending notification is cancelled
            // at the plugin before the new one is built, so two never stay pending for the same
            // context.
            if (m_dct_strContext_to_pLocalNotification.ContainsKey(strContext))
            {
                EtceteraAndroid.cancelNotification(m_dct_strContext_to_pLocalNotification[strContext].ID);
                m_dct_strContext_to_pLocalNotification.Remove(strContext);
            }

            // Negative delays are clamped, so a delay of -5 becomes 0.
            var notification = new AndroidNotificationConfiguration(Mathf.Max(0, iDelay), strText, string.Empty, strText);

            if (bPlaysSound == true)
            {
                notification.sound = true;
            }


            // Only delays strictly above the tuning threshold are scheduled: with a threshold of
            // 60, a delay of 60 schedules nothing while 61 does. When nothing is scheduled, any
            // earlier notification for the context has already been cancelled above.
            if (JSONData.Get.Tuning_Base.AppNotificationData.NotificationThreshold_Seconds < iDelay)
            {
                int iID = EtceteraAndroid.scheduleNotification(notification);

                LocalNotification pNewNotification = new LocalNotification();
                pNewNotification.Notification = notification;
                pNewNotification.Context = strContext;
                pNewNotification.Category = iCategory;
                pNewNotification.ID = iID;

                m_dct_strContext_to_pLocalNotification.Add(strContext, pNewNotification);
                // Adds the context to its category's set so CancelLocalNotificationsForCategory
                // can find it.
                m_dct_iCategory_to_set_strContexts.TryGetValueOrInsertAndReturnNew(iCategory).Add(strContext);
            }
        }

        public void ClearAllPushNotifications()
        {

        }

        /// <summary>
        /// Both local maps are emptied and the plugin cancels every notification, including any not
        /// tracked here.
        /// </summary>
        public void ClearAllLocalNotifications()
        {
            m_dct_strContext_to_pLocalNotification.Clear();
            m_dct_iCategory_to_set_strContexts.Clear();

            EtceteraAndroid.cancelAllNotifications();
        }

        public void CancelLocalNotification(string strContext)
        {
            if (m_dct_strContext_to_pLocalNotification.ContainsKey(strContext))
            {
                LocalNotification pLocalNotification = m_dct_strContext_to_pLocalNotification[strContext];
                EtceteraAndroid.cancelNotification(pLocalNotification.ID);

                m_dct_strContext_to_pLocalNotification.Remove(strContext);
                
                // Uses the category stored on the record, not one passed in; the null check covers
                // a category with no set.
                var hash = m_dct_iCategory_to_set_strContexts.TryGetValueOrReturnDefault(pLocalNotification.Category);

                if (hash != null)
                {
                    hash.Remove(strContext);
                }
            }
        }

        public void CancelLocalNotificationsForCategory(int iCategory)
        {
            var hash = m_dct_iCategory_to_set_strContexts.TryGetValueOrReturnDefault(iCategory);
            if (hash != null)
            {
                System.Diagnostics.Debug.Assert(hash.Count > 0, "Should never have a hash table with no entries.");

                foreach (string v in hash)
                {
                    LocalNotification pLocalNotification;
                    // The category check skips a context that was added to this set but later
                    // rescheduled under another category, so its newer notification is not
                    // cancelled.
                    if (m_dct_strContext_to_pLocalNotification.TryGetValue(v, out pLocalNotification) && pLocalNotification.Category == iCategory)
                    {
                        EtceteraAndroid.cancelNotification(pLocalNotification.ID);
                        // Removing from the primary map while iterating is allowed because only
                        // the hash set is being enumerated, and it is not changed inside the loop.
                        m_dct_strContext_to_pLocalNotification.Remove(v);
                    }
                }

                // The whole set is dropped after the loop instead of removing members during
                // enumeration.
                m_dct_iCategory_to_set_strContexts.Remove(iCategory);
            }
        }

        #endregion PUBLIC

        #region COROUTINE CONTROL
        /// <summary>
        /// Coroutines started with this tracking can be stopped together by Destroy or by context.
        /// </summary>
        public IEnumerator TrackCoroutine(IEnumerator coroutine, string strContext="")
        {
            return m_pCoroutineTrackerGroup.TrackCoroutine(coroutine, strContext);
        }

        public void StopAllTrackedCoroutines()
        {
            m_pCoroutineTrackerGroup.StopAllTrackedCoroutines();
        }

        public void StopAllTrackedCoroutinesForContext(string strContext)
        {
            m_pCoroutineTrackerGroup.StopAllTrackedCoroutinesForContext(strContext);
        }
        #endregion COROUTINE CONTROL

        #region COROUTINES
        /// <summary> Remove notifications older than a certain time. </summary>
        private IEnumerator RemoveCertainNotifications()
        {
            List<LocalNotification> lst_strContexts = new List<LocalNotification>();
            var pData = JSONData.Get.Tuning_Base.AppNotificationData;

            while (true)
            {
                lst_strContexts.Clear();

                foreach (var kvp in m_dct_strContext_to_pLocalNotification)
                {
                    if (kvp.Value.Notification.secondsFromNow <= pData.NotificationThreshold_Seconds)
                    {
                        lst_strContexts.Add(kvp.Value);
                    }
                }

                for (int i = 0; i < lst_strContexts.Count; ++i)
                {
                    CancelLocalNotification(lst_strContexts[i].Context);
                }

                yield return new WaitForSeconds((float)pData.NotificationRemovalInterval_Seconds);
            }
        }
        #endregion COROUTINES
    }
}
