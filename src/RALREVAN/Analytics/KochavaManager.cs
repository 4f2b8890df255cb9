/*
 * Adapters that forward analytics events to the Kochava SDK. Initialize does nothing, so no setup
 * is needed before LogEvent, and the event data reaches the SDK as one string.
 */
using System.Collections.Generic;


using RALREVAN;

namespace RALREVAN.Analytics
{
    public class KochavaManager : IAnalytics
    {
        #region CTOR
        /// <summary> Creates a new instance of <see cref="KochavaManager"/>. </summary>
        public KochavaManager() { }
        #endregion CTOR

        public void Initialize()
        {
        }

        public virtual void LogEvent(string eventName, Dictionary<string, string> eventData)
        {
            Kochava.FireEvent(eventName, eventData.ToString());
        }

        public void LogEventWithValueIncrease(string eventName, Dictionary<string, string> eventData, double valueIncrease)
        {
            // LogEvent is virtual, so a subclass that overrides it also handles every call made
            // through this method.
            LogEvent(eventName, eventData);
        }
    }
}
