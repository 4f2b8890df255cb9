/*
 * Sends analytics events through the shared SwrveComponent's SDK as named events. Initialize must
 * run before any logging, or LogEvent fails on a null component.
 */
namespace RALREVAN.Analytics {
    using System.Collections.Generic;

    using RALREVAN.Analytics;

    public class SwrveManager : IAnalytics
    {
        private SwrveComponent swrveComponent;
        
        public SwrveManager ()
        {
        }

        public void Initialize() {
            // Caches the singleton once, so later calls reuse it.
            swrveComponent = SwrveComponent.Instance;
        }
    
        public void LogEvent(string eventName, Dictionary<string, string> eventData) {
            swrveComponent.SDK.NamedEvent (eventName, eventData);
        }

        /// <summary>
        /// Forwards to LogEvent, so the event reaches the SDK exactly as a plain named event would.
        /// </summary>
        public void LogEventWithValueIncrease(string eventName, Dictionary<string, string> eventData, double valueIncrease) {
            LogEvent (eventName, eventData);
        }
    }
}
