using System.Collections.Generic;


namespace RALREVAN.Analytics
{
    public abstract class AnalyticWithAppId : IAnalytics
    {
        protected string m_appId;


        /// <summary>
        /// Write-only; implementations read m_appId, so set it before Initialize.
        /// </summary>
        public string AppId
        {
            set { m_appId = value; }
        }

        public abstract void Initialize();

        public abstract void LogEvent(string eventName, Dictionary<string, string> eventData);

        // Heyzap does not log increase in event logging, using the default logEvent() tracker.
        // Need to specify revenue increase for available SDKs. This is guessing whether for the
        // given event certain revenue increase should be added into the accumulated revenues.
        public virtual void LogEventWithValueIncrease(string eventName, Dictionary<string, string> eventData, double valueIncrease)
        {
            LogEvent(eventName, eventData);
        }
    }
}
