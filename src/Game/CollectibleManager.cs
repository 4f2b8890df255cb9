/*
 * Tracks a player's collectible progress in three collections: how many of each collectible
 * resource has been spent on completed sets, which collectibles were tapped in the museum, and
 * which sets are complete. The Notify methods change this state and then request a game save, and
 * the query methods only read it. WriteToRestoreCode and ReadFromRestoreCode move all three
 * collections through a protobuf message that is stored as bytes on GameContextData, and both skip
 * Lean mode. Recording a completed set reads that set's spec from CollectibleSpecManager.
 */
using Dalvatia;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using RALREVAN.WB2D;
using System;
using System.Collections.Generic;
using Google.Protobuf;
using RALREVAN.Util;
using UnityEngine;
namespace Game
{
	public class CollectibleManager : GameComponent
	{
		/// <summary>
		/// The constructor sets this so Get returns the newest instance. The finalizer clears it
		/// only while it still points at that instance, so collecting an older object never wipes a
		/// newer one.
		/// </summary>
		private static CollectibleManager s_instance;

		private Dictionary<string, int> m_dct_strResourceCode_to_iNumSpent = new Dictionary<string, int>();

		private HashSet<string> m_set_strCollectiblesTappedInMuseum = new HashSet<string>();

		private HashSet<string> m_set_strCollectibleSetsCompleted = new HashSet<string>();

		public static CollectibleManager Get
		{
			get
			{
				return CollectibleManager.s_instance;
			}
		}

		public CollectibleManager()
		{
			CollectibleManager.s_instance = this;
		}

		~CollectibleManager()
		{
			if (CollectibleManager.s_instance == this)
			{
				CollectibleManager.s_instance = null;
			}
		}

		public void WriteToRestoreCode(IMessage pMessage, int iMode)
		{
			if (iMode == (int)RestoreCodeMode.Lean)
			{
				return;
			}
			GameContextData gameContextData = pMessage as GameContextData;
			CollectibleManager_GameData collectibleManager_GameData = new CollectibleManager_GameData();
			// Keys and values go into two parallel repeated fields in the same pass, so index i of
			// KeyResourceCode pairs with index i of ValueNumSpent. ReadFromRestoreCode depends on
			// that pairing.
			using (Dictionary<string, int>.Enumerator numSpentEnumerator = this.m_dct_strResourceCode_to_iNumSpent.GetEnumerator())
			{
				while (numSpentEnumerator.MoveNext())
				{
					KeyValuePair<string, int> numSpentEntry = numSpentEnumerator.Current;
					collectibleManager_GameData.KeyResourceCode.Add(numSpentEntry.Key);
					collectibleManager_GameData.ValueNumSpent.Add(numSpentEntry.Value);
				}
			}
			using (HashSet<string>.Enumerator tappedInMuseumEnumerator = this.m_set_strCollectiblesTappedInMuseum.GetEnumerator())
			{
				while (tappedInMuseumEnumerator.MoveNext())
				{
					string tappedCollectibleID = tappedInMuseumEnumerator.Current;
					collectibleManager_GameData.CollectiblesTappedInMuseum.Add(tappedCollectibleID);
				}
			}
			using (HashSet<string>.Enumerator setsCompletedEnumerator = this.m_set_strCollectibleSetsCompleted.GetEnumerator())
			{
				while (setsCompletedEnumerator.MoveNext())
				{
					string completedSetID = setsCompletedEnumerator.Current;
					collectibleManager_GameData.CollectibleSetsCompleted.Add(completedSetID);
				}
			}
			gameContextData.CollectibleManagerData = collectibleManager_GameData.ToByteString();
		}

		public void ReadFromRestoreCode(IMessage pMessage, int iMode)
		{
			if (iMode == (int)RestoreCodeMode.Lean)
			{
				return;
			}
			GameContextData gameContextData = pMessage as GameContextData;
			CollectibleManager_GameData collectibleManager_GameData = new CollectibleManager_GameData();
			// MergeFrom on a fresh message decodes the stored bytes. An empty ByteString gives
			// empty lists, so nothing is added.
			collectibleManager_GameData.MergeFrom(gameContextData.CollectibleManagerData);
			// Dictionary.Add throws on a key that is already present, so the spent counts must be
			// empty (for example after ClearData) before reading. The loop also assumes
			// ValueNumSpent is at least as long as KeyResourceCode.
			for (int i = 0; i < collectibleManager_GameData.KeyResourceCode.Count; i++)
			{
				this.m_dct_strResourceCode_to_iNumSpent.Add(collectibleManager_GameData.KeyResourceCode[i], collectibleManager_GameData.ValueNumSpent[i]);
			}
			for (int j = 0; j < collectibleManager_GameData.CollectiblesTappedInMuseum.Count; j++)
			{
				this.m_set_strCollectiblesTappedInMuseum.Add(collectibleManager_GameData.CollectiblesTappedInMuseum[j]);
			}
			for (int k = 0; k < collectibleManager_GameData.CollectibleSetsCompleted.Count; k++)
			{
				this.m_set_strCollectibleSetsCompleted.Add(collectibleManager_GameData.CollectibleSetsCompleted[k]);
			}
		}

		public void ClearData()
		{
			this.m_dct_strResourceCode_to_iNumSpent.Clear();
			this.m_set_strCollectiblesTappedInMuseum.Clear();
		}

		public void Notify_CollectibleSetCompleted(string strCollectibleSetID)
		{
			// Adding a set ID that is already recorded changes nothing in the set, but the counts
			// below are still incremented again on every call.
			this.m_set_strCollectibleSetsCompleted.Add(strCollectibleSetID);
			CollectibleSetSpec collectibleSetSpec = CollectibleSpecManager.Get.GetCollectibleSetSpec(strCollectibleSetID);
			using (List<string>.Enumerator enumerator = new List<string>(collectibleSetSpec.RequiredCollectibles).GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					string requiredCollectibleID = enumerator.Current;
					// Makes sure the key exists, so the indexer read on the next line cannot throw
					// KeyNotFoundException. Example: for a set needing A and B, with A already at
					// 2, A ends at 3 and B gains one.
					this.m_dct_strResourceCode_to_iNumSpent.TryGetValueOrInsertAndReturnNew(requiredCollectibleID);
					this.m_dct_strResourceCode_to_iNumSpent[requiredCollectibleID] = this.m_dct_strResourceCode_to_iNumSpent[requiredCollectibleID] + 1;
				}
			}
			GameSaver.Get.RequestSave((int)SaveGameContext.Game);
		}

		public bool HasCollectibleSetBeenCompleted(string strCollectibleSetID)
		{
			return this.m_set_strCollectibleSetsCompleted.Contains(strCollectibleSetID);
		}

		public int GetNumCollectiblesSpent(string strResourceCode)
		{
			// A collectible that was never spent returns the dictionary default instead of
			// throwing.
			return this.m_dct_strResourceCode_to_iNumSpent.TryGetValueOrReturnDefault(strResourceCode);
		}

		public void Notify_CollectibleTappedInMuseum(string strResourceCode)
		{
			this.m_set_strCollectiblesTappedInMuseum.Add(strResourceCode);
			GameSaver.Get.RequestSave((int)SaveGameContext.Game);
		}

		public bool HasBeenTappedInMuseum(string strResourceCode)
		{
			return this.m_set_strCollectiblesTappedInMuseum.Contains(strResourceCode);
		}
	}
}
