/*
 * Estimates the current server time in whole seconds: the last fetched server time, plus device
 * seconds elapsed since that fetch, plus a debug offset that is saved with game data. Every
 * duration, deadline and day index here derives from that estimate. On resume, HandlePause shifts
 * the device mark so the estimate counts suspended time by the monotonic clock. Until
 * FetchTimeFromServer succeeds or runs offline, both marks hold -1.
 */
using System;
using Google.Protobuf;
using RALREVAN.Util;
using static RALREVAN.ServerCommunication;
using Ralrevan.Gameserver.Base.Proto;
using UnityEngine;
using System.Collections;
using RALREVAN;

namespace RALREVAN
{
	public class TimeManager : GameComponent
	{
		public const int SECONDS_IN_ONE_DAY = 60 * 60 * 24;

		private static TimeManager s_instance;
		private int m_iSecondsOnServer = -1;
		private float m_fSecondsOnDevice = -1.0f;
		private float m_fSuspendDeviceTime;
		private int m_iDebugTimeOffset;

		private TimeSpan m_momentOfMostRecentAppSuspend, m_momentOfMostRecentAppResume;

		public TimeManager()
		{
			s_instance = this;
		}

		static TimeManager()
		{
		}

		public static TimeManager Get
		{
			get { return s_instance; }
		}

		~TimeManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		/// <summary>
		/// Stores only the debug time offset, serialized into TimeContextData; mode 1 writes
		/// nothing. pMessage must be a TimeContextData.
		/// </summary>
		public void
				WriteToRestoreCode(IMessage pMessage, int iMode)
		{
			if (iMode == 1)
				return;

			TimeContextData pTimeContextData = pMessage as TimeContextData;
			TimeManagerData pTimeManagerData = new TimeManagerData();
			pTimeManagerData.DebugTimeOffset = m_iDebugTimeOffset;
			pTimeContextData.TimeManagerData = pTimeManagerData.ToByteString();
		}

		/// <summary>
		/// Mirrors WriteToRestoreCode: it restores only the debug offset, and mode 1 leaves the
		/// offset unchanged.
		/// </summary>
		public void
				ReadFromRestoreCode(IMessage pMessage, int iMode)
		{
			if (iMode == 1)
				return;

			TimeContextData pTimeContextData = pMessage as TimeContextData;
			TimeManagerData pTimeManagerData = new TimeManagerData();
			pTimeManagerData.MergeFrom(pTimeContextData.TimeManagerData);
			m_iDebugTimeOffset = pTimeManagerData.DebugTimeOffset;
		}

		/// <summary>
		/// Offline, the device UTC clock is used in place of the server. When the request fails,
		/// the old server seconds and the device mark both stay, so the estimate keeps counting
		/// from the last sync.
		/// </summary>
		public IEnumerator FetchTimeFromServer(Response<TimeResponseData> result)
		{
			if (!DebugOptions.Get.OfflineMode)
			{
				yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ServerCommunication.Get.GetServerTime(result)));
			}

			if (DebugOptions.Get.OfflineMode || result.responseCode == (int)ServerCommunication.ResponseCode.success)
				m_fSecondsOnDevice = Time.realtimeSinceStartup;

			if (DebugOptions.Get.OfflineMode)
			{
				m_iSecondsOnServer = (int) (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
			}
			else if (result.responseCode == (int)ServerCommunication.ResponseCode.success)
			{
				m_iSecondsOnServer = (int)result.data.Time.Seconds;
			}
		}

		public int GetTimeUntilMoment(int iMoment, bool bAllowNegativeTime = false)
		{
			int iSeconds = iMoment - GetEstimatedCurrentTimeOnServer();
			return bAllowNegativeTime ? iSeconds : System.Math.Max(0,iSeconds);
		}

		/// <summary>
		/// Keeps the fraction of elapsed device time that GetTimeUntilMoment drops. For example,
		/// server time 1000 at device mark 50.0, device time now 52.7 and moment 1010 give 10 - 2.7
		/// = 7.3. The integer version gives 1010 - 1002 = 8.
		/// </summary>
		public float GetPreciseTimeUntilMoment(int iMoment, bool bAllowNegativeTime = false)
		{
			int iSecondsOnServer = m_iSecondsOnServer + m_iDebugTimeOffset;

			float fSeconds = iMoment - iSecondsOnServer;
			fSeconds -= Time.realtimeSinceStartup - m_fSecondsOnDevice;

			return bAllowNegativeTime ? fSeconds : System.Math.Max(0f, fSeconds);
		}

		public int GetTimeSinceMoment(int iMoment, bool bAllowNegativeTime = false)
		{
			int iSeconds = GetEstimatedCurrentTimeOnServer() - iMoment;
			return bAllowNegativeTime ? iSeconds : System.Math.Max(0,iSeconds);
		}

		public int GetFutureMomentFromNow(int iTimeUntilMoment = 0)
		{
			return GetEstimatedCurrentTimeOnServer() + iTimeUntilMoment;
		}

		public int GetCurrentMoment()
		{
			return GetEstimatedCurrentTimeOnServer();
		}

		public bool HasMomentBeenReached(int iMoment)
		{
			// True once the moment is at or before the estimated time, because the clamped wait is
			// then zero.
			return GetTimeUntilMoment(iMoment, false) == 0;
		}

		public virtual int GetEstimatedCurrentTimeOnServer()
		{
			return m_iSecondsOnServer + (int)(Time.realtimeSinceStartup - m_fSecondsOnDevice) + m_iDebugTimeOffset;
		}

		public int GetDebugTimeOffset()
		{
			return m_iDebugTimeOffset;
		}

		/// <summary>
		/// Shifts every estimate here by the same amount. A save of the time context is requested
		/// so the offset persists.
		/// </summary>
		public void AdvanceDebugTimeOffset( int iSeconds )
		{
			m_iDebugTimeOffset += iSeconds;
			GameSaver.Get.RequestSave( SaveGameContexts.Get.Time );
		}

		/// <summary>
		/// Uses the monotonic marks set in HandlePause, so it reports the latest pause and resume
		/// pair.
		/// </summary>
		public int GetDurationOfMostRecentAppSuspension()
		{
			return (int)( m_momentOfMostRecentAppResume - m_momentOfMostRecentAppSuspend ).TotalSeconds;
		}

		public int GetCurrentDayIndex()
		{
			return GetCurrentMoment() / SECONDS_IN_ONE_DAY;
		}

		/// <summary>
		/// The time zone offset is added before dividing, so the index changes at local midnight
		/// rather than at a multiple of 86400 server seconds.
		/// </summary>
		public int GetCurrentLocalDayIndex()
		{
			return ( GetCurrentMoment() + GetTimeZoneOffset() ) / SECONDS_IN_ONE_DAY;
		}

		/// <summary>
		/// For example, 86000 local seconds into a day leaves 400. Exactly at local midnight it
		/// returns the full 86400 rather than zero.
		/// </summary>
		public int GetTimeRemainingInLocalDay()
		{
			return SECONDS_IN_ONE_DAY - ( ( GetCurrentMoment() + GetTimeZoneOffset() ) % SECONDS_IN_ONE_DAY );
		}
		
		public int GetDurationInDays( int iDuration )
		{
			return iDuration / SECONDS_IN_ONE_DAY;
		}
		
		/// <summary>
		/// A true call must come before the false call for the same suspension. On resume, the gap
		/// between monotonic time and realtimeSinceStartup over the suspension is taken off the
		/// device mark. For example, 300 monotonic seconds against 10 device seconds moves the mark
		/// back 290, so estimates advance by the full 300.
		/// </summary>
		public void HandlePause( bool bPaused )
		{
			if ( bPaused )
			{
				m_fSuspendDeviceTime = Time.realtimeSinceStartup;
				m_momentOfMostRecentAppSuspend = RALREVAN.Util.Device.GetMonoTime();
			}
			else
			{
				float fDeviceTimepassed = Time.realtimeSinceStartup - m_fSuspendDeviceTime;
				
				m_momentOfMostRecentAppResume = RALREVAN.Util.Device.GetMonoTime();
				float fMonoTimePassed = (float)(m_momentOfMostRecentAppResume - m_momentOfMostRecentAppSuspend).TotalSeconds;
				
				float fMonoTimeTimeDifference = fMonoTimePassed - fDeviceTimepassed;
				
				m_fSecondsOnDevice -= fMonoTimeTimeDifference;
			}
		}

		/// <summary>
		/// An override from -24 to 24 counts as hours, so 2 gives 7200 seconds. Any value outside
		/// that range falls back to the device's current UTC offset.
		/// </summary>
		private int GetTimeZoneOffset()
		{
			if( DebugOptions.Get.TimeZoneOverride >= -24
				&& DebugOptions.Get.TimeZoneOverride <= 24 )
			{
				return DebugOptions.Get.TimeZoneOverride * 60 * 60; //hours to seconds
			}
			return (int) TimeZone.CurrentTimeZone.GetUtcOffset( System.DateTime.Now ).TotalSeconds;
		}
	}
}
