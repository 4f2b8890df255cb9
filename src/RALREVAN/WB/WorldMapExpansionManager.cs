/*
 * Tracks which map zones are unlocked and prices each unlock. Initialize reads per-zone cost, time
 * and reward rows, plus per-expansion increments, from config. The getters add the increment once
 * for each zone already unlocked beyond zone 0, so prices rise with progress. Neighbour queries
 * combine the unlocked set with WorldMap's adjacency graph. The unlocked set is saved to and
 * loaded from a protobuf message. Subclasses supply the expansion visuals.
 */
using RALREVAN;
using Google.Protobuf;
using System.Collections;
using System.Collections.Generic;


namespace RALREVAN.WB
{
	public abstract class WorldMapExpansionManager : GameComponent
	{
		#region Semi-Private Types

		/// <summary>
		/// Holds one zone's values, or, as m_pExpandInfoPerExpandedZone, the amounts added per
		/// already-unlocked zone.
		/// </summary>
		private class ExpandInfo
		{
			public ResourceCollection	ExpandCost;
			public int					ExpandTime;
			public ResourceCollection	ExpandReward;
		}

		#endregion
		#region Construction

		public WorldMapExpansionManager()
		{
			s_instance = this;
		}

		#endregion
		#region Public Methods and Accessors

		public static WorldMapExpansionManager Get { get { return	s_instance; } }

		~WorldMapExpansionManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public List<int> AllZoneIDs { get { return m_lst_iAllZoneIDs; } }

		public void Initialize (Dictionary<string, List<Dictionary<string, string>>> dct_lst_Expansions)
		{
			// Zone 0 is always unlocked and listed, even with null config. The getters subtract it
			// through Count - 1, so the set must keep it.
			m_set_iUnlockedZoneIDs.Add (0);
            m_lst_iAllZoneIDs.Add (0);

			if (dct_lst_Expansions == null)
				return;

			foreach (Dictionary<string, string> dct_Expansion in dct_lst_Expansions["Default"])
			{
				int iZoneID = dct_Expansion.GetInt("Zone ID");

				ExpandInfo pInfo = new ExpandInfo();
				pInfo.ExpandCost = dct_Expansion.GetResourceCollection("Expand Cost", true);
				pInfo.ExpandTime = dct_Expansion.GetSecondsFromTimeText("Expand Time");
				pInfo.ExpandReward = dct_Expansion.GetResourceCollection("Expand Reward", false);

				// Add throws ArgumentException on a repeated Zone ID, so each configured zone
				// appears once in the list.
				m_dct_iZoneID_to_pExpandInfo.Add(iZoneID, pInfo);

				m_lst_iAllZoneIDs.Add(iZoneID);
			}

			// Only the first row of "Additional Data" is read. A missing "Default" or "Additional
			// Data" key makes the indexer throw KeyNotFoundException.
			List<Dictionary<string, string>> lst_dct = dct_lst_Expansions["Additional Data"];

			m_pExpandInfoPerExpandedZone.ExpandCost = lst_dct[0].GetResourceCollection("Increased Expand Cost Per Expanded Zone", true);
			m_pExpandInfoPerExpandedZone.ExpandTime = lst_dct[0].GetSecondsFromTimeText("Increased Expand Time Per Expanded Zone");
			m_pExpandInfoPerExpandedZone.ExpandReward = lst_dct[0].GetResourceCollection("Increased Expand Reward Per Expanded Zone", false);
		}

		public abstract IEnumerator CreateExpansionVisuals();
		public abstract void DestroyExpansionVisuals();

		public virtual void WriteToRestoreCode (IMessage pMessage, int iMode)
		{
			WorldStateContextData pWorldStateContextData = pMessage as WorldStateContextData;

			WorldMapExpansionManagerData pWorldMapExpansionManagerData = new WorldMapExpansionManagerData ();

			foreach (int iZoneID in m_set_iUnlockedZoneIDs)
				pWorldMapExpansionManagerData.UnlockedZoneIDs.Add (iZoneID);

			pWorldStateContextData.WorldMapExpansionManagerData = pWorldMapExpansionManagerData.ToByteString ();
		}

		public virtual void ReadFromRestoreCode (IMessage pMessage, int iMode)
		{
			WorldStateContextData pWorldStateContextData = pMessage as WorldStateContextData;

			WorldMapExpansionManagerData pWorldMapExpansionManagerData = new WorldMapExpansionManagerData (); 
			// Loaded IDs are added to the existing set without clearing it, so zone 0 stays and
			// repeated IDs collapse.
			pWorldMapExpansionManagerData.MergeFrom (pWorldStateContextData.WorldMapExpansionManagerData);

            for (int i = 0; i < pWorldMapExpansionManagerData.UnlockedZoneIDs.Count; ++i)
			    m_set_iUnlockedZoneIDs.Add (pWorldMapExpansionManagerData.UnlockedZoneIDs[i]);
		}

		public bool IsZoneUnlocked (int iZoneID)
		{
			return m_set_iUnlockedZoneIDs.Contains (iZoneID);
		}

		public bool IsZoneLocked (int iZoneID)
		{
			return !IsZoneUnlocked (iZoneID);
		}

		/// <summary>
		/// Special means not in the configured list, such as 255 or a map zone with no Default row.
		/// Such zones have no expand info, so the cost, time and reward getters throw
		/// KeyNotFoundException for them.
		/// </summary>
		public bool IsZoneSpecial (int iZoneID)
		{
			return !m_lst_iAllZoneIDs.Contains (iZoneID);
		}

		public bool AreZoneIDsUnlocked (HashSet<int> set_iZoneIDs)
		{
			// Suits the result of WorldMap.GetZoneIDsOfArea; an empty set counts as unlocked.
			return set_iZoneIDs.IsSubsetOf (m_set_iUnlockedZoneIDs);
		}

		public bool IsZoneAdjacentToAnUnlockedZone (int iZoneID)
		{
			// Neighbours come from the map graph and can include zone 0, so bordering the start
			// zone counts as bordering an unlocked zone.
			HashSet<byte> set_iNeighbors = WorldMap.Get.GetNeighborZonesForZoneID (iZoneID);
            if (set_iNeighbors != null)
            {
                foreach (byte iNeighbor in set_iNeighbors)
                {
                    if (IsZoneUnlocked (iNeighbor))
                        return true;
                }
            }

			return false;
		}

		public List<int> GetUnlockedZonesAdjacentToZone (int iZoneID)
		{
			List<int> lst_iResults = new List<int> ();

			foreach (int iNeighbor in WorldMap.Get.GetNeighborZonesForZoneID (iZoneID))
			{
				if (IsZoneUnlocked (iNeighbor))
					lst_iResults.Add (iNeighbor);
			}

			return lst_iResults;
		}

		public bool IsZoneAdjacentToALockedZone (int iZoneID)
		{
			foreach (int iNeighbor in WorldMap.Get.GetNeighborZonesForZoneID (iZoneID))
			{
				if (IsZoneUnlocked (iNeighbor) == false)
					return true;
			}

			return false;
		}

		public List<int> GetLockedZonesAdjacentToZone (int iZoneID)
		{
			List<int> lst_iResults = new List<int> ();

			foreach (int iNeighbor in WorldMap.Get.GetNeighborZonesForZoneID (iZoneID))
			{
				if (IsZoneUnlocked (iNeighbor) == false)
					lst_iResults.Add (iNeighbor);
			}

			return lst_iResults;
		}

        /// <summary>
        /// - Notes success to EventHandler.
        /// - Saves game by requesting save on world state.
        /// </summary>
		public virtual void UnlockZone (int iZoneID)
		{
			// Unlocking an ID that is already unlocked leaves the set unchanged but still sends
			// the event and the save request.
			m_set_iUnlockedZoneIDs.Add (iZoneID);

            EventHandler.Get.Notify_ActionOccurred ("ExpandLand", 1, false, false);

			// state changed

			GameSaver.Get.RequestSave (SaveGameContexts_WB.Get.WorldState);                     // tell world state context has new information to be saved
		}

		public ResourceCollection GetExpandCost (int iZoneID)
		{
			// Cost is the increment times (unlocked count - 1), plus the zone's base. With zone 0
			// and two expansions unlocked, an increment of 100 and a base of 500 give 100 × 2 +
			// 500 = 700.
			ResourceCollection pResult = new ResourceCollection (m_pExpandInfoPerExpandedZone.ExpandCost);
			pResult.MultiplyResourceCountsByFactor (m_set_iUnlockedZoneIDs.Count - 1, RoundType.CloserToZero);
			pResult.AddResourceCollection (m_dct_iZoneID_to_pExpandInfo[iZoneID].ExpandCost);
			return pResult;
		}

		public int GetExpandTime (int iZoneID)
		{
			// The same formula in seconds: base 3600, increment 600 and three unlocked zones give
			// 3600 + 600 × 2 = 4800.
			return m_dct_iZoneID_to_pExpandInfo[iZoneID].ExpandTime + m_pExpandInfoPerExpandedZone.ExpandTime * (m_set_iUnlockedZoneIDs.Count - 1);
		}

		public ResourceCollection GetExpandReward (int iZoneID)
		{
			ResourceCollection pResult = new ResourceCollection (m_pExpandInfoPerExpandedZone.ExpandReward);
			pResult.MultiplyResourceCountsByFactor (m_set_iUnlockedZoneIDs.Count - 1, RoundType.CloserToZero);
			pResult.AddResourceCollection (m_dct_iZoneID_to_pExpandInfo[iZoneID].ExpandReward);
			return pResult;
		}

		public void ClearUnlockedZoneIDs ()
		{
			m_set_iUnlockedZoneIDs.Clear ();
			// Zone 0 is re-added so the unlocked count never drops below one.
			m_set_iUnlockedZoneIDs.Add (0);
		}

		public int GetNumberOfLockedZones ()
		{
			// Compares counts only: five listed zones with two unlocked gives three.
			return m_lst_iAllZoneIDs.Count - m_set_iUnlockedZoneIDs.Count;
		}

		#endregion

		static WorldMapExpansionManager s_instance;

		Dictionary<int, ExpandInfo> m_dct_iZoneID_to_pExpandInfo = new Dictionary<int, ExpandInfo> (RALREVAN.Util.ValueComparers.s_IntCompare);
		ExpandInfo m_pExpandInfoPerExpandedZone = new ExpandInfo ();

		HashSet<int> m_set_iUnlockedZoneIDs = new HashSet<int> ();
		List<int> m_lst_iAllZoneIDs = new List<int> ();
	}
}
