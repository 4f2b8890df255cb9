/*
 * Keeps a table of named events with the moment each is due, as given by TimeManager, and answers
 * how long remains until each. Scheduling, unscheduling and clearing all request a save of the
 * time context. The table is carried in the time context's restore-code packet as two parallel
 * lists, written and read in matching order.
 */
using System.Collections.Generic;
using Google.Protobuf;
using RALREVAN.Util;
using SimpleJSON;

namespace RALREVAN
{
	public class PeriodicEvents : GameComponent
	{
		/// <summary>
		/// Set by the latest constructor and cleared by its finalizer only while it is still the
		/// current instance.
		/// </summary>
		private static PeriodicEvents s_instance = null;

		public PeriodicEvents()
		{
			s_instance = this;
		}

		~PeriodicEvents()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public static PeriodicEvents Get
		{
			get { return s_instance; }
		}

		/// <summary>
		/// Event name to the moment it is due; there is one entry per name, so rescheduling
		/// replaces the earlier moment.
		/// </summary>
		private Dictionary<string, int> m_dct_strEvent_to_iMoment = new Dictionary<string, int>();

		/// <summary>
		/// Keys and values are added in the same enumeration order, so index i of each list forms
		/// one pair; the lists are stored as serialized bytes inside TimeContextData.
		/// </summary>
		public void WriteToRestoreCode( IMessage pMessage, int iMode )
		{
			if( iMode == (int)RestoreCodeMode.Lean ) {
				return;
			}

			var pTypedPacket = pMessage as TimeContextData;
			var pPeriodicEventsData = new PeriodicEventsData();
			foreach( var kvp in m_dct_strEvent_to_iMoment ) {
				pPeriodicEventsData.EventToMomentKeys.Add( kvp.Key );
				pPeriodicEventsData.EventToMomentValues.Add( kvp.Value );
			}

			pTypedPacket.PeriodicEventsData = pPeriodicEventsData.ToByteString( );
		}

		/// <summary>
		/// Rebuilds the table from the parallel lists by index; Dictionary.Add throws if the packet
		/// repeats a name.
		/// </summary>
		public void ReadFromRestoreCode( IMessage pMessage, int iMode )
		{
			if( iMode == 1 ) {
				return;
			}

			var pTypedPacket = pMessage as TimeContextData;
			var pPeriodicEventsData = new PeriodicEventsData();
			pPeriodicEventsData.MergeFrom( pTypedPacket.PeriodicEventsData );
			m_dct_strEvent_to_iMoment.Clear( );
			for( int i = 0; i < pPeriodicEventsData.EventToMomentKeys.Count; ++i ) {
				string strKey = pPeriodicEventsData.EventToMomentKeys[ i ];
				int iValue = pPeriodicEventsData.EventToMomentValues[ i ];
				m_dct_strEvent_to_iMoment.Add( strKey, iValue );
			}

		}

		/// <summary>
		/// int.MinValue means no delay was given: the delay is read from the tuning data for this
		/// event and parsed from day, hour, minute and second text into seconds.
		/// </summary>
		public void ScheduleEvent( string strEvent, int iTimeFromNow = int.MinValue )
		{
			if( iTimeFromNow == int.MinValue ) {
				string strTimeFromNow = JSONData.Get.Tuning_Base.PeriodicEvents.TryGetValueOrReturnDefault( strEvent );
				iTimeFromNow = Text.GetSecondsFromTimeText( strTimeFromNow, Text.TimeFormat.D_H_M_S );
			}

			m_dct_strEvent_to_iMoment[ strEvent ] = TimeManager.Get.GetFutureMomentFromNow( iTimeFromNow );
			RequestSave( );
		}

		public void UnscheduleEvent( string strEvent )
		{
			m_dct_strEvent_to_iMoment.Remove( strEvent );
			RequestSave( );
		}

		/// <summary>
		/// An event that was never scheduled is looked up through TryGetValueOrReturnDefault, so
		/// its result depends on that default moment; check IsEventScheduled first when that
		/// matters.
		/// </summary>
		public int GetTimeUntilEvent( string strEvent, bool bAllowNegativeTime = true )
		{
			var iMoment = m_dct_strEvent_to_iMoment.TryGetValueOrReturnDefault( strEvent );
			return TimeManager.Get.GetTimeUntilMoment( iMoment, bAllowNegativeTime );
		}

		public bool IsEventScheduled( string strEvent )
		{
			return m_dct_strEvent_to_iMoment.ContainsKey( strEvent );
		}

		public void UnscheduleAllEvents( )
		{
			m_dct_strEvent_to_iMoment.Clear( );
			RequestSave( );
		}

		private void RequestSave( )
		{
			GameSaver.Get.RequestSave( SaveGameContexts.Get.Time );
		}
	}
}
