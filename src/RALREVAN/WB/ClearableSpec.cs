/*
 * Holds one clearable world object's ids and audio context from a property row, and asks the
 * economy for the reward granted when that object is cleared.
 */
namespace RALREVAN.WB
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	public class ClearableSpec
	{
		private string m_strUniqueWorldObjectID;
		private string m_strClearableToolID;
		private string m_strClearAudioClipContext;
		
		public ClearableSpec( Dictionary<string,string> properties )
		{
			m_strUniqueWorldObjectID = properties.GetString("Unique World Object ID");
			m_strClearableToolID = properties.GetString("Clearable Tool ID");
			m_strClearAudioClipContext = properties.GetString("Clear Audio Clip Context");
		}
		
		#region Accessors
		public string UniqueWorldObjectID { get { return m_strUniqueWorldObjectID; } }
		public string ClearableToolID { get { return m_strClearableToolID; } }
		public string ClearAudioClipContext { get { return m_strClearAudioClipContext; } }
		#endregion		
		
		public ResourceCollection GetClearReward()
		{
			// A new argument map on each call passes this object's id as CLEARABLE_ID to the
			// "ClearableClear" resource collection, so the reward is looked up at call time.
			Dictionary<string, object> dctArguments = new Dictionary<string, object>();
			dctArguments.Add( "CLEARABLE_ID", m_strUniqueWorldObjectID );
			return EconomyManager.Get.GetResourceCollection( "ClearableClear", dctArguments, false, false );
		}
	}
}
