/*
 * Analytics adapter that sends tagged events to the Localytics SDK, using the app id held by the
 * base class. Initialize must run first: it sets up the SDK, lets subclasses add custom
 * dimensions, then opens a session.
 */
using System.Collections.Generic;

using UnityEngine;

using RALREVAN;
using System.Runtime.CompilerServices;

using Prime31;

using RALREVAN;

namespace RALREVAN.Analytics
{
    public class LocalyticsManager : AnalyticWithAppId
    {
        #region CTOR
        /// <summary> Creates a new instance of <see cref="LocalyticsManager"/>. </summary>
        public LocalyticsManager() { }
        #endregion CTOR


        public override void Initialize()
        {
            Localytics.init(m_appId);
            // Runs after init and before startSession, so dimensions set by a subclass override
            // are in place when the session begins.
            InitCustomDimensions();
            Localytics.startSession();
            Localytics.setLoggingEnabled(true);
        }
        public override void LogEvent(string eventName, Dictionary<string, string> eventData)
        {
            Localytics.tagEventWithAttributes(eventName, eventData);
        }

        public override void LogEventWithValueIncrease(string eventName, Dictionary<string, string> eventData, double valueIncrease)
        {
            // The cast to long drops the fraction toward zero: a value increase of 2.9 is reported
            // as 2.
            Localytics.tagEventWithAttributesAndCustomerValue(eventName, eventData, (long)valueIncrease);
        }

        protected virtual void InitCustomDimensions()
        {
        }
    }
}
