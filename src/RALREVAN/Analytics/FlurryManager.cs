using System.Collections.Generic;

using UnityEngine;

using RALREVAN;
using System.Runtime.CompilerServices;

using Prime31;

using RALREVAN;

namespace RALREVAN.Analytics
{
    /// <summary>
    /// Initialize passes m_appId to Flurry, so the base class must have the app id set before
    /// Initialize runs.
    /// </summary>
    public class FlurryManager : AnalyticWithAppId
    {
        #region CTOR
        /// <summary> Creates a new instance of <see cref="FlurryManager"/>. </summary>
        public FlurryManager() { }
        #endregion CTOR

        public override void Initialize()
        {
            FlurryAnalytics.startSession(m_appId, true);    // Start a new session for flurry.
        }

        public override void LogEvent(string eventName, Dictionary<string, string> eventData)
        {
            FlurryAnalytics.logEvent(eventName, eventData, false);
        }
    }
}
