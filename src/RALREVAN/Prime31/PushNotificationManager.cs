/*
 * Engine game component for push and local notifications, registered before scene load by
 * GameComponentRegistrar. Each constructor publishes itself through the static Get, so Get returns
 * the most recently constructed instance and is null before the first one. The badge count lives
 * only in memory. Scheduling, cancelling, credentials, refreshing and resetting are no-ops, and
 * the Notify_ hooks are empty virtuals for subclasses to override.
 */
namespace RALREVAN.Prime31
{
    public class PushNotificationManager : GameComponent
    {
        /// <summary>
        /// Starts at zero, and only IncreaseBadgeCount changes it, since RefreshBadgeCount and
        /// ResetBadgeCount do nothing.
        /// </summary>
        protected int m_iBadgeCount;

        private static PushNotificationManager s_instance;

        public static PushNotificationManager Get
        {
            get
            {
                return s_instance;
            }
        }

        public PushNotificationManager()
            : base()
        {
            // A later construction overwrites this, and Get switches to the newer instance.
            PushNotificationManager.s_instance = this;
        }

        ~PushNotificationManager()
        {
            // This runs only when the garbage collector finalizes this object, and clears Get only
            // when no newer instance has taken its place.
            if (PushNotificationManager.s_instance == this)
                PushNotificationManager.s_instance = null;

        }
        public void Initialize()
        {
            // RefreshBadgeCount is empty, so Initialize leaves the count as it was.
            this.RefreshBadgeCount();
        }

        public void Uninitialize()
        {

        }

        public void ScheduleLocalNotification(int iTimeInSeconds, string message, string action)
        {
            // do nothing.
        }

        public void ScheduleLocalNotification(int iTimeInSeconds, string message, string action, int badgeCount, string sound, string launchImage)
        {
            //do nothing
        }

        public void CancelAllLocalNotifications()
        {
            // do nothing.
        }

        public void SetPushIOCredentials(string apiKey)
        {
            // do nothing.
        }

        public int GetBadgeCount()
        {
            return this.m_iBadgeCount;
        }

        public void IncreaseBadgeCount()
        {
            this.m_iBadgeCount++;
        }

        public void RefreshBadgeCount()
        {
            // do nothing.
        }

        public void ResetBadgeCount()
        {
            // do nothing.
        }

        public virtual void Notify_Suspend()
        {
        }

        public virtual void Notify_Resume()
        {
        }

        public virtual void Notify_Startup()
        {
        }

        public virtual void Notify_ApplicationQuit()
        {
        }

    }
}
