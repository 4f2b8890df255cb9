/*
 * Fans each analytics call out to every registered backend. AddManager creates backends with
 * Activator and stores them in a list. RegisterDelegates then initializes each one and chains its
 * LogEvent and LogEventWithValueIncrease methods onto two multicast delegates, so backends added
 * after that call are not reached. The protected LogEvent overloads, meant for derived managers,
 * build a dictionary and invoke those delegates unless analytics logging is switched off in the
 * debug options.
 */
using System;
using System.Collections.Generic;

namespace RALREVAN
{
	/// <summary>
	/// Singleton that is used to delegate Analytics tracking to other managers
	/// </summary>
	public class AnalyticsManager : GameComponent
	{

		#region OBJECT

		/**********************************************/
		/**                  OBJECT                  **/
		/********************************************/

		public AnalyticsManager()
		{
			s_instance = this;
		}

		~AnalyticsManager()
		{
			if (ReferenceEquals(s_instance, this))
			{
				s_instance = null;
			}
		}

		#endregion

		#region PROPERTIES

		public static AnalyticsManager Get
		{
			get
			{
				return s_instance;
			}
		}

		#endregion

		#region METHODS_PUBLIC 
		public virtual void RegisterDelegates()
		{
			// The flag turns true only when the list holds at least one backend. With none, the
			// delegates stay null and the logging methods skip invoking them.
			m_delegateRegistered = false;

			foreach (Analytics.IAnalytics analyticsManager in m_lst_analyticsManagers)
			{
				m_delegateRegistered = true;
				analyticsManager.Initialize();

				m_del_LogEvent += analyticsManager.LogEvent;
				m_del_LogEventWithValueIncrease += analyticsManager.LogEventWithValueIncrease;
			}
		}

		public void AddManager<T>() where T : Analytics.IAnalytics
		{
			m_lst_analyticsManagers.Add(Activator.CreateInstance<T>());
		}

		public void AddManager<T>(string appId) where T : Analytics.AnalyticWithAppId
		{
			var instance = Activator.CreateInstance<T>();
			// AppId is assigned after construction because Activator.CreateInstance<T> uses the
			// parameterless constructor.
			instance.AppId = appId;
			m_lst_analyticsManagers.Add(instance);
		}

		#endregion

		#region METHODS_PRIVATE 
		protected void LogEvent(string eventName, Dictionary<string, string> eventData)
		{
			if(DebugOptions.Get.DisableAnalyticsLogs)
			{
				return;
			}

			// Without this check, a registration with no backends would invoke a null delegate and
			// throw NullReferenceException.
			if (m_delegateRegistered)
			{
				m_del_LogEvent(eventName, eventData);
			}
		}

		protected void LogEventWithValueIncrease(string eventName, Dictionary<string, string> eventData, double valueIncrease)
		{
			if (DebugOptions.Get.DisableAnalyticsLogs)
			{
				return;
			}

			if (m_delegateRegistered)
			{
				m_del_LogEventWithValueIncrease(eventName, eventData, valueIncrease);
			}
		}

		protected void LogEvent(string eventName, string valueName, int eventValue)
		{
			string eventNameLocal = eventName;
			Dictionary<string, string> eventData = new Dictionary<string, string>();
			// Wraps one value in a new single-entry dictionary. For example, ("level", "score", 5)
			// sends {"score": "5"} under the event "level".
			eventData.Add(valueName, eventValue.ToString());
			LogEvent(eventNameLocal, eventData);
		}

		protected void LogEvent(string eventName, string valueName, string eventValue)
		{
			string eventNameLocal = eventName;
			Dictionary<string, string> eventData = new Dictionary<string, string>();
			eventData.Add(valueName, eventValue);
			LogEvent(eventNameLocal, eventData);
		}

		protected void LogEvent(string eventName, string valueName, float eventValue)
		{
			string eventNameLocal = eventName;
			Dictionary<string, string> eventData = new Dictionary<string, string>();
			eventData.Add(valueName, eventValue.ToString());
			LogEvent(eventNameLocal, eventData);
		}

		protected void LogEvent(string strEventKey, AnalyticEventData pData)
		{
			// ToEventData converts the payload, so the AnalyticEventData instance supplies the
			// dictionary that every backend receives.
			LogEvent(strEventKey, pData.ToEventData());
        }

        protected Analytics.del_LogEvent m_del_LogEvent;
		protected Analytics.del_LogEventWithValueIncrease m_del_LogEventWithValueIncrease;

		/// <summary>
		/// Only RegisterDelegates sets this flag, and it stays false until that method runs with at
		/// least one backend in the list.
		/// </summary>
		protected bool m_delegateRegistered;
		protected List<Analytics.IAnalytics> m_lst_analyticsManagers = new List<Analytics.IAnalytics>();

		#endregion
		#region MEMBERS
		private static AnalyticsManager s_instance;
		#endregion
	}
}
