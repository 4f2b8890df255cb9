/*
 * Tracks the player's ships in an active list and an inactive list, each ship holding an integer
 * slot, plus the set of slots currently on voyage and a sorted list of freed slots. New ships
 * appear only when a ship resource count rises above the recorded account in
 * Notify_ResourcesChanged. Each created or repaired ship adds a marina queue slot, and active ship
 * i is paired with marina queue slot i. Ships move between lists through DeactivateShip,
 * RepairShip and SalvageShip, and a completed social help task whose ID encodes a slot can also
 * trigger a repair. State is written to and read from protobuf messages, after which
 * RestoreShipLocations places each ship.
 */
#region Using Statements

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;


using RALREVAN;
using RALREVAN.WB;
using static RALREVAN.ServerCommunication;
using Google.Protobuf;

#endregion

namespace Game
{
	public class ShipManager : GameComponent, ISocialHelpSystem
	{
		#region Variables

		private static ShipManager s_instance = null;

		/// <summary>
		/// Order matters: index i of this list is used as marina queue slot i by
		/// RestoreShipLocations and DeactivateShip, and new or repaired ships are appended at the
		/// end.
		/// </summary>
		private List<Ship> m_lst_pActiveShips = new List<Ship>();
		/// <summary>
		/// Re-sorted by Slot whenever DeactivateShip adds a ship; repaired and salvaged ships leave
		/// this list.
		/// </summary>
		private List<Ship> m_lst_pInactiveShips = new List<Ship>();

		/// <summary>
		/// Ship resource counts as of the last Notify_ResourcesChanged; ships are created only for
		/// the amount a count rises above this record.
		/// </summary>
		private ResourceCollection m_pAccountedForShipResources = new ResourceCollection();

		/// <summary>
		/// Slots of active ships sent out by QueueVoyage and not yet sent back by QueueReturn or
		/// found returning on restore.
		/// </summary>
		private HashSet<int> m_set_iShipsOnVoyage = new HashSet<int>();
		/// <summary>
		/// Slots freed by SalvageShip, kept ascending so GetFirstOpenSlot hands out the lowest one
		/// first.
		/// </summary>
		private List<int> m_lst_iOpenSlots = new List<int>();

		#endregion


		#region Initialization

		/// <summary>
		/// The finalizer clears the singleton only if it still points at this instance, so a newer
		/// manager stays registered.
		/// </summary>
		public ShipManager() 									{ s_instance = this;}
		~ShipManager() 											{ if (s_instance == this) { s_instance = null; } }

		public static ShipManager Get							{ get { return s_instance; } }

		#endregion


		#region GameComponent Overrides

		public void WriteToRestoreCode(Google.Protobuf.IMessage pMessage, int iMode)
		{
			// Lean mode stores no ship data, and ReadFromRestoreCode skips it the same way, so the
			// two stay symmetrical.
			if (iMode == (int)RestoreCodeMode.Lean) { return; }

			ShipManager_GameData data = new ShipManager_GameData();

			for (int i = 0; i < m_lst_pActiveShips.Count; ++i)		{ data.ActiveShips.Add(m_lst_pActiveShips[i].WriteData(iMode)); }
			for (int i = 0; i < m_lst_pInactiveShips.Count; ++i)	{ data.InactiveShips.Add(m_lst_pInactiveShips[i].WriteData(iMode)); }

			data.AccountedForShipResources = m_pAccountedForShipResources.WriteData(iMode);
			
			foreach (int iSlot in m_set_iShipsOnVoyage)				{ data.ShipsOnVyage.Add(iSlot);}
			for (int i = 0; i < m_lst_iOpenSlots.Count; ++i)		{ data.OpenSlots.Add(m_lst_iOpenSlots[i]); }

			// Ship data is stored as serialized bytes inside the context message, so pMessage must
			// be a GameContextData.
			GameContextData gameData = pMessage as GameContextData;
			gameData.ShipManagerData = data.ToByteString();
		}

		public void ReadFromRestoreCode(Google.Protobuf.IMessage pMessage, int iMode)
		{
			if (iMode == (int)RestoreCodeMode.Lean) { return; }

			GameContextData gameData = pMessage as GameContextData;
			ShipManager_GameData data = new ShipManager_GameData();
			data.MergeFrom(gameData.ShipManagerData);

			// Restored entries are added to whatever the lists already hold rather than replacing
			// it; saved order is kept, which RestoreShipLocations relies on.
			for (int i = 0; i < data.ActiveShips.Count; ++i)		{ m_lst_pActiveShips.Add(new Ship(iMode, data.ActiveShips[i])); }
			for (int i = 0; i < data.InactiveShips.Count; ++i)		{ m_lst_pInactiveShips.Add(new Ship(iMode, data.InactiveShips[i])); }

			m_pAccountedForShipResources = new ResourceCollection(iMode, data.AccountedForShipResources);
			
			for (int i = 0; i < data.ShipsOnVyage.Count; ++i)		{ m_set_iShipsOnVoyage.Add(data.ShipsOnVyage[i]); }
			for (int i = 0; i < data.OpenSlots.Count; ++i)			{ m_lst_iOpenSlots.Add(data.OpenSlots[i]); }
		}

		/// <summary>
		/// Run after ReadFromRestoreCode and once the marina queue exists, since active ship i is
		/// read against marina queue slot i.
		/// </summary>
		public void RestoreShipLocations()
		{
			for (int i = 0; i < m_lst_pActiveShips.Count; ++i)
			{
				ActionQueue pQueue = ProductionStructureManager.Get.MarinaStructure.ActionQueue;
				ActionQueueSlot pSlot = pQueue.GetQueueSlot(i);
				if (pSlot.QueueableAction != null)
				{
					int iTimeUntilMoment = TimeManager.Get.GetTimeUntilMoment(pSlot.QueueableAction.GetQueueableActionInfo().MomentOfCompletion, false);
					// Example: with a threshold of 30 and 10 left, the ship restores as Returning
					// with 10 and is no longer counted as on voyage; with 100 left it restores at
					// sea.
					if (iTimeUntilMoment < GameUtility.GetTimeThresholdToReturnToDock())
					{
						// It's supposed to have been back already
						m_lst_pActiveShips[i].RestoreShipLocation(ShipRestoreState.Returning, iTimeUntilMoment);	
						m_set_iShipsOnVoyage.Remove(m_lst_pActiveShips[i].Slot);
					}
					else
					{
						// It's supposed to be out to sea
						m_lst_pActiveShips[i].RestoreShipLocation(ShipRestoreState.Ocean, 0);
					}
				}
				else
				{
					// The ship is supposed to be in the marina
					m_lst_pActiveShips[i].RestoreShipLocation(ShipRestoreState.Dock, 0);
				}
			}

			for (int i = 0; i < m_lst_pInactiveShips.Count; ++i)
			{
				// All inactive ships must be in the marina
				m_lst_pInactiveShips[i].RestoreShipLocation(ShipRestoreState.Dock, 0);
			}
		}

		public override void Update(float fDeltaTime)
		{
			base.Update(fDeltaTime);

			// Counts are read once, so ships appended during this loop are first updated on the
			// next call.
			int iNumActive = m_lst_pActiveShips.Count;
			for (int i = 0; i < iNumActive; ++i)		{ m_lst_pActiveShips[i].Update(fDeltaTime); }

			int iNumInactive = m_lst_pInactiveShips.Count;
			for (int i = 0; i < iNumInactive; ++i)		{ m_lst_pInactiveShips[i].Update(fDeltaTime); }
		}

		#endregion

		
		#region Public Functions

		public void Notify_ResourcesChanged()
		{
			// Adjust our account
			ResourceCollection pNewAccount = new ResourceCollection();
			// Example: account 2, current count 5 gives a delta of 3, so AddShips creates three
			// ships; a falling count creates nothing and removes no ship.
			foreach (string strResourceCode in ShipSpecManager.Get.GetAllShipResourceCodes())
			{
				pNewAccount.SetResourceCount(strResourceCode, ResourceManager.Get.GetResourceCount(strResourceCode));
				
				long lDelta = pNewAccount.GetResourceCount(strResourceCode) - m_pAccountedForShipResources.GetResourceCount(strResourceCode);
				if (lDelta > 0)
				{
					// Give the new ships
					AddShips(ShipSpecManager.Get.GetShipSpec(strResourceCode), (int)lDelta);
				}
			}

			// See if our account has changed
			if (m_pAccountedForShipResources.IsEqual(pNewAccount) == false)
			{
				// The account is replaced even when counts only fell, so a later rise is measured
				// from the lower value.
				m_pAccountedForShipResources = pNewAccount;

				GameSaver.Get.RequestSave(17);
			}
		}

		/// <summary>
		/// Expects an inactive ship; lowering its resource by one means a later
		/// Notify_ResourcesChanged sees no rise and makes no replacement, and the slot returns to
		/// the sorted open list for reuse.
		/// </summary>
		public void SalvageShip(Ship pShip)
		{
			ResourceManager.Get.AddResourceCount(pShip.Spec.ResourceCode, -1);
			m_lst_pInactiveShips.Remove(pShip);
			m_lst_iOpenSlots.Add(pShip.Slot);
			m_lst_iOpenSlots.Sort();

			GameSaver.Get.RequestSave(17);

			RALREVANEngine.SafeDestroy(ref pShip);
		}

		public void DeactivateShip(Ship pShip)
		{
			// The list index is the marina queue slot to remove, so it must be read before the
			// ship leaves the list.
			int iSlot = m_lst_pActiveShips.IndexOf(pShip);

			m_lst_pActiveShips.Remove(pShip);
			ProductionStructureManager.Get.RemoveSlotFromMarina(iSlot);

			m_lst_pInactiveShips.Add(pShip);
			m_lst_pInactiveShips.Sort(delegate(Ship x, Ship y)
			{
				return x.Slot.CompareTo(y.Slot);
			});

			GameSaver.Get.RequestSave(17);
		}

		public void UseShip(int iIndex)
		{
			// A ship still on voyage is first queued to sail back; QueueReturn does nothing for a
			// ship not on voyage.
			QueueReturn(m_lst_pActiveShips[iIndex].Slot);
			m_lst_pActiveShips[iIndex].Use();

			GameSaver.Get.RequestSave(17);
		}

		public void RepairShip(Ship pShip)
		{
			// Appending to the active list while adding one marina queue slot keeps list index and
			// queue position aligned.
			pShip.Repair();
			m_lst_pInactiveShips.Remove(pShip);
			m_lst_pActiveShips.Add(pShip);
			ProductionStructureManager.Get.AddQueueSlotToMarina();

			EventHandler.Get.Notify_ActionOccurred("RepairShips", 1, true);

			GameSaver.Get.RequestSave(17);
		}
		
		public Ship GetActiveShip(int iIndex)
		{
			return m_lst_pActiveShips[iIndex];
		}

		public void QueueVoyage(int iSlot)
		{
			m_set_iShipsOnVoyage.Add(iSlot);
			// Needs an active ship with this slot; the slot is recorded as on voyage before the
			// sailing state is queued.
			m_lst_pActiveShips.Find(delegate(Ship ship) { return ship.Slot == iSlot; }).QueueState(Ship.ShipAIState.SailFromMarinaToOcean);

			GameSaver.Get.RequestSave(17);
		}

		public void QueueReturn(int iSlot)
		{
			// Only slots recorded on voyage are sent back, so repeated calls queue at most one
			// return and request one save.
			if (m_set_iShipsOnVoyage.Contains(iSlot))
			{
				m_lst_pActiveShips.Find(new Predicate<Ship>(delegate(Ship ship) { return ship.Slot == iSlot; })).QueueState(Ship.ShipAIState.SailFromOceanToMarina);
				m_set_iShipsOnVoyage.Remove(iSlot);

				GameSaver.Get.RequestSave(17);
			}
		}

		public int GetFirstOpenSlot()
		{
			// Example: open slots [2, 5] gives 2; with no open slots and 4 ships in total it gives
			// 4.
			if (m_lst_iOpenSlots.Count > 0) { return m_lst_iOpenSlots[0]; }
			return GetNumShips();
		}

		public List<Ship> GetInactiveShips()
		{
			// Returns a copy the caller may change; an empty list gives null rather than an empty
			// list.
			if (m_lst_pInactiveShips.Count > 0)
			{
				return new List<Ship>(m_lst_pInactiveShips);
			}
			else
			{
				return null;
			}
		}

		public Ship GetShipNearTouchedGridLocation(Vector2 vPreciseGridLocation)
		{
			Vector2 vTouchRadius = JSONData.Get.Tuning_Game.ShipInteraction.TouchRadius.V2;

			Vector2 vPrecisePixelLocation = vPreciseGridLocation;
			Vector2 vShipTouchSize = JSONData.Get.Tuning_Game.ShipInteraction.Size.V2;

			// Define the touch area
			Rect pTouchArea = new Rect(vPrecisePixelLocation - vTouchRadius, vTouchRadius * 2);

			Ship pResultShip = null;
			float fDistToClosestPoint = float.MaxValue;

			// Check all the ships
			List<Ship> lst_pAllShips = new List<Ship>(m_lst_pActiveShips);
			lst_pAllShips.AddRange(m_lst_pInactiveShips);
			foreach (Ship ship in lst_pAllShips)
			{
				// A ship's touch point is its position plus half of the configured Size, the
				// centre of its touch box.
				Vector2 vPos = new Vector2(ship.View.Position.x + (vShipTouchSize.x * .5f), ship.View.Position.y + (vShipTouchSize.y * .5f));
				if (pTouchArea.Contains(vPos))
				{
					float dist = Vector2.Distance(pTouchArea.center, vPos);
					// Strict less-than keeps the first ship found on ties, and active ships are
					// checked before inactive ones.
					if (dist < fDistToClosestPoint)
					{
						fDistToClosestPoint = dist;
						pResultShip = ship;
					}
				}
			}

			return pResultShip;
		}

        public void ClearShips()
        {
            // Destroys every ship and forgets voyage and open-slot records; the resource account
            // is left as it was.
            RALREVANEngine.SafeDestroyAndClear(m_lst_pActiveShips);
            RALREVANEngine.SafeDestroyAndClear(m_lst_pInactiveShips);
            m_set_iShipsOnVoyage.Clear();
            m_lst_iOpenSlots.Clear();
        }

        #endregion


        #region Social Help Functions

        public string CreateNewHelpTaskIDForShipRepair(Ship pShip)
        {
            // The ID is the Ships context name, a colon and the slot, for example "Ships:3", and
            // ConvertHelpTaskIDToShipIndex reads it back.
            return ConvertShipIndexToHelpTaskID(pShip.Slot);
        }

		public bool TryHandleCompletedHelpTask(string strHelpTaskID, UserId pHelperID, string strWorldName)
		{
			int iShipIndex;
			// Returns true for any ship task ID even when no ship is repaired; repair happens only
			// while the ship is still inactive, so a repeated completion repairs nothing twice.
			if (ConvertHelpTaskIDToShipIndex(strHelpTaskID, out iShipIndex))
			{
				Ship pShip = GetShipFromSlot(iShipIndex);
				if (pShip != null && m_lst_pInactiveShips.Contains(pShip))
				{
					RepairShip(pShip);

					PushNotification_RepairedShip();
				}

				return true;
			}
			return false;
		}

		public bool TryHandleCreatedHelpTask(string strHelpTaskID)
		{
			int iShipIndex;
			// Created ship tasks need no action; the result only tells whether the ID belongs to
			// ships.
			if (ConvertHelpTaskIDToShipIndex(strHelpTaskID, out iShipIndex))
			{
				return true;
			}
			return false;
		}

		public bool TryHandleCanceledHelpTask(string strHelpTaskID)
		{
			int iShipIndex;
			if (ConvertHelpTaskIDToShipIndex(strHelpTaskID, out iShipIndex))
			{
				Ship pShip = GetShipFromSlot(iShipIndex);
				// A ship found in either list is marked unhelpable.
				if (pShip != null) { pShip.MarkAsUnhelpable(); }

				return true;
			}
			return false;
		}

		public IEnumerator SendThankYouNoteAndDeleteHelpTask(string strHelpTaskID)
		{
			yield break;
		}

		#endregion


		#region Private Functions

		/// <summary>
		/// Each ship gets its own marina queue slot, keeping the active list and marina queue the
		/// same length.
		/// </summary>
		private void AddShips(ShipSpec pShipSpec, int iCount)
		{
			for (int i = 0; i < iCount; ++i)
			{
				CreateShip(pShipSpec);
				ProductionStructureManager.Get.AddQueueSlotToMarina();
			}
		}

		private void CreateShip(ShipSpec pShipSpec)
		{
			int iFirstSlot = GetFirstOpenSlot();
			// GetFirstOpenSlot may return the ship count, which is not in the open list, so
			// removal is conditional.
			if (m_lst_iOpenSlots.Contains(iFirstSlot)) { m_lst_iOpenSlots.Remove(iFirstSlot); }
			Ship pShip = new Ship(pShipSpec, iFirstSlot);
			m_lst_pActiveShips.Add(pShip);

			GameSaver.Get.RequestSave(17);
		}

		private int GetNumShips()
		{
			return m_lst_pActiveShips.Count + m_lst_pInactiveShips.Count;
		}

		private Ship GetShipFromSlot(int iShipIndex)
		{
			Ship pShip = null;
			// Active ships are searched before inactive ones; the first ship with a matching slot
			// wins, or null if none match.
			List<Ship> lst_AllShips = new List<Ship>(m_lst_pActiveShips);
			lst_AllShips.AddRange(m_lst_pInactiveShips);
			foreach (Ship s in lst_AllShips)
			{
				if (s.Slot == iShipIndex)
				{
					pShip = s;
					break;
				}
			}
			return pShip;
		}

		private string ConvertShipIndexToHelpTaskID(int iShipIndex)
		{
			return HelpContextID.Ships.ToString() + ":" + iShipIndex.ToString();
		}

		private bool ConvertHelpTaskIDToShipIndex(string strHelpTaskID, out int iShipIndex)
		{
			// Splits on the colon; the first part must equal the Ships context name and the second
			// is parsed as the slot, so "Ships:3" gives 3.
			string[] strValues = strHelpTaskID.Split(":"[0]);
			if (strValues.Length > 0 && strValues[0] == HelpContextID.Ships.ToString())
			{
				iShipIndex = int.Parse(strValues[1]);
				return true;
			}
			iShipIndex = 0;
			return false;
		}

		private void PushNotification_RepairedShip()
		{
			RALREVANAppNotificationManager.NotificationData pData = new RALREVANAppNotificationManager.NotificationData(JSONData.Get.Tuning_Game.AppNotificationData.TextKey_ShipRestored.LocalizeKey());
			RALREVANAppNotificationManager.Get.PushNotification(pData);
		}

		#endregion
	}
}
