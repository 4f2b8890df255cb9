/*
 * Holds the app's saved state: command history, player and authenticator ids, known social names,
 * split-test assignment with an optional override for the next run, the input file version, audio
 * group settings and time and session tracking. Initialize gives a new save its defaults, and
 * Deserialize fills every field from a SimpleJSON node through the JSON_BaseSimple base. The
 * fields are public so the serializer can reach them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN;
using RALREVAN.Util;
using SimpleJSON;



//============================
// SaveGameData.cs
//============================
namespace RALREVAN
{
	/// <summary>
	/// Save game data.
	/// </summary>
	[Serializable]
	public class SaveGameData : JSON_BaseSimple
	{
		public List<string> CommandLineHistory;

		public string AnonymousPlayerId;

		public Dictionary<string, string> AuthenticatorIds; //running list of all the ids each authenticator has returned.

		public Dictionary<string, string> SocialNames; //running list of known player names.

		/* Split Testing */
		#region Split Testing
		public int SplitNumber;

		public string SplitRegion;

		/// <summary>
		/// Stays null unless a saved override is found while deserializing.
		/// </summary>
		public OverrideData OverrideDataForNextRun;
		
		[Serializable]
		public class OverrideData : JSON_BaseSimple
		{
			public int SplitNumber;

			public string SplitRegion;
			
			public string Language;
			
			public bool OverrideEnabled_SplitNumber;
			
			public bool OverrideEnabled_SplitRegion;
			
			public bool OverrideEnabled_Language;
			
			/// <summary>
			/// Starts with split 50, region "US" and language "English", with every enable flag
			/// false.
			/// </summary>
			public OverrideData()
			{
				this.SplitNumber = 50;
				this.SplitRegion = "US";
				this.Language = "English";
				this.OverrideEnabled_SplitNumber = false;
				this.OverrideEnabled_SplitRegion = false;
				this.OverrideEnabled_Language = false;
			}
			
			/// <summary>
			/// Overwrites every field from the node, with no fallback to the constructor defaults.
			/// </summary>
			public override void Deserialize(JSONNode pNode)
			{
				this.SplitNumber = pNode["SplitNumber"].AsInt;
				this.SplitRegion = pNode["SplitRegion"].Value;
				this.Language = pNode["Language"].Value;
				this.OverrideEnabled_SplitNumber = pNode["OverrideEnabled_SplitNumber"].AsBool;
				this.OverrideEnabled_SplitRegion = pNode["OverrideEnabled_SplitRegion"].AsBool;
				this.OverrideEnabled_Language = pNode["OverrideEnabled_Language"].AsBool;
			}
		}
		#endregion

		#region Version Control
		public int CurrentInputFileVersionForCurrentBuild;
		#endregion Version Control

		#region Audio
		//We don't need to save the master volume, ever.

		public Dictionary<string, float> AudioGroupVolumes;

		public Dictionary<string, bool> AudioGroupEnabled;
		#endregion Audio

		#region Time
		public double CurrentAppTime;

        public int MomentLastPromptedForOptionalUpdate;

        public int LastDayPlayed;
        public int NumberOfDailySessions;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="SaveGameData"/> class.
		/// Nothing is set here; the fields are filled by Initialize or Deserialize.
		/// </summary>
		public SaveGameData()
		{
		}

		/// <summary>
		/// TimeManager.Get must already exist, since LastDayPlayed is taken from the current day
		/// index. The split number and input file version start at -1, and the session count starts
		/// at 1.
		/// </summary>
		public virtual void Initialize()
		{
			this.CommandLineHistory = new List<string> ();

			this.AnonymousPlayerId = null;

			this.AuthenticatorIds = new Dictionary<string, string> ();

			this.SocialNames = new Dictionary<string, string> ();
			
			this.SplitNumber = -1;
			
			this.SplitRegion = null;
			
			this.OverrideDataForNextRun = null;
			
			this.CurrentInputFileVersionForCurrentBuild = -1;
			
			this.AudioGroupVolumes = new Dictionary<string, float>();

			this.AudioGroupEnabled = new Dictionary<string, bool>();

			this.CurrentAppTime = 0;

            this.MomentLastPromptedForOptionalUpdate = 0;
			
            this.LastDayPlayed = TimeManager.Get.GetCurrentDayIndex();
            this.NumberOfDailySessions = 1;
		}

		public override void Deserialize(JSONNode pNode)
		{
			// Each history entry is turned into a string with an explicit cast.
			JSONArray jsonArray = pNode ["CommandLineHistory"].AsArray;
			this.CommandLineHistory = new List<string> (jsonArray.Count);
			for (int i = 0; i < jsonArray.Count; i++) {
				this.CommandLineHistory.Add ((string)jsonArray [i]);
			}

			this.AnonymousPlayerId = pNode ["AnonymousPlayerId"];

			this.AuthenticatorIds = pNode.GetStringToStringDictionary_Optional ("AuthenticatorIds", new Dictionary<string, string> ());

			this.SocialNames = pNode.GetStringToStringDictionary_Optional ("SocialNames", new Dictionary<string, string> ());
			
			this.SplitNumber = pNode ["SplitNumber"].AsInt;
			
			this.SplitRegion = pNode ["SplitRegion"].Value;

			// The override is read as a string value and parsed only when it is not null and not
			// the text "null"; otherwise the field keeps its earlier value.
			string overrideDataStr = pNode ["OverrideDataForNextRun"].Value;
			if (overrideDataStr != null && overrideDataStr != "null") {
				this.OverrideDataForNextRun = new OverrideData ();
				this.OverrideDataForNextRun.Deserialize (overrideDataStr);
			}

			this.CurrentInputFileVersionForCurrentBuild = pNode ["CurrentInputFileVersionForCurrentBuild"].AsInt;

			JSONClass volumesNode = pNode ["AudioGroupVolumes"].AsObject;
			this.AudioGroupVolumes = new Dictionary<string, float>();
			// Volumes are rebuilt from scratch, with each member of the JSON object read as a
			// float.
			foreach (KeyValuePair<string, JSONNode> kvp in volumesNode) {
				this.AudioGroupVolumes.Add (kvp.Key, kvp.Value.AsFloat);
			}

			JSONClass enabledNode = pNode ["AudioGroupEnabled"].AsObject;
			this.AudioGroupEnabled = new Dictionary<string, bool>();
			foreach (KeyValuePair<string, JSONNode> kvp in enabledNode) {
				this.AudioGroupEnabled.Add (kvp.Key, kvp.Value.AsBool);
			}

			// The app time is read as a double, so any fractional part of the saved value is
			// kept.
			this.CurrentAppTime = pNode ["CurrentAppTime"].AsDouble;

			this.MomentLastPromptedForOptionalUpdate = pNode ["MomentLastPromptedForOptionalUpdate"].AsInt;
			
			this.LastDayPlayed = pNode ["LastDayPlayed"].AsInt;
			// The session count is read from the key "NumberOfSessions", not from a key named
			// after the field.
			this.NumberOfDailySessions = pNode ["NumberOfSessions"].AsInt;
		}
	}
}
