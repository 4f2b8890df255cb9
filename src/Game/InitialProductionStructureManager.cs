/*
 * Holds the starter flower fields of a new game just short of harvestable until
 * MakeInitialFlowersHarvestable is called. Each annex or foundation field added for a new game
 * gets a queued good whose completion is pushed to int.MaxValue, and its updates are turned off.
 * Once each field's visuals finish their initial delay, Update briefly sets its completion a few
 * seconds ahead and runs one update, so the field looks nearly done. Tracked fields are saved by
 * unique instance ID. On restore the IDs are read first, and PostRestore then rematches each
 * structure by ID and reapplies the held state.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf;

using RALREVAN;
using RALREVAN.Util;
using RALREVAN.WB;

namespace Game
{
	public class InitialProductionStructureManager : GameComponent
	{
		private static InitialProductionStructureManager s_instance;

		/// <summary>
		/// Stays true while any tracked field is still waiting for its visuals; Update clears it
		/// once none are waiting.
		/// </summary>
		private bool m_bMakeInitialFlowersPerpetuallyCloseToHarvestable;
		private List<ProductionStructure> m_lst_pInitialFlowerFields = new List<ProductionStructure>();
		/// <summary>
		/// IDs read from a restore code, kept so that PostRestore can match structures created
		/// afterwards.
		/// </summary>
		private List<int> m_lst_iRestoredFlowerFieldsIDs = new List<int>();

		public InitialProductionStructureManager()
		{
			s_instance = this;
		}

		public static InitialProductionStructureManager Get
		{
			get
			{
				return s_instance;
			}
		}

		~InitialProductionStructureManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public void WriteToRestoreCode(IMessage pMessage, int iMode)
		{
			if(iMode == (int)RestoreCodeMode.Lean)
			{
				return;
			}

			GameContextData pContextData = pMessage as GameContextData;
			InitialProductionStructureManager_GameData pPacket = new InitialProductionStructureManager_GameData();

			// Only unique instance IDs are written, so a restore needs PostRestore to turn them
			// back into structures.
			foreach(ProductionStructure productionStructure in m_lst_pInitialFlowerFields)
			{
				pPacket.InitialFlowerFields.Add(productionStructure.UniqueInstanceID);
			}

			pContextData.InitialProductionStructureManagerData = pPacket.ToByteString();
		}
		public void ReadFromRestoreCode(IMessage pMessage, int iMode)
		{
			if(iMode == (int)RestoreCodeMode.Lean)
			{
				return;
			}

			GameContextData pContextData = pMessage as GameContextData;
			InitialProductionStructureManager_GameData pPacket = new InitialProductionStructureManager_GameData();
			pPacket.MergeFrom(pContextData.InitialProductionStructureManagerData);

			// Both lists are cleared so that fields tracked before the restore do not mix with the
			// restored IDs.
			m_lst_pInitialFlowerFields.Clear();
			m_lst_iRestoredFlowerFieldsIDs.Clear();
			int iCount = pPacket.InitialFlowerFields.Count;
			for(int iCounter = 0; iCounter < iCount; iCounter++)
			{
				m_lst_iRestoredFlowerFieldsIDs.Add(pPacket.InitialFlowerFields[iCounter]);
			}
		}
		public void PostRestore(ProductionStructure pStructure)
		{
			foreach(int iStructureID in m_lst_iRestoredFlowerFieldsIDs)
			{
				// The loop stops at the first matching ID, so one call adds the structure at most
				// once.
				if(iStructureID == pStructure.UniqueInstanceID)
				{
					m_lst_pInitialFlowerFields.Add(pStructure);

					MakeFlowerFieldPerpetuallyAlmostHarvestable(pStructure);

					break;
				}
			}
		}

		public void Notify_ProductionStructureAddedForNewGame(ProductionStructure pProductionStructure)
		{
			if(pProductionStructure.BuildingObject.Spec.UniqueWorldObjectID == "P_FlowerFieldAnnex" ||
				pProductionStructure.BuildingObject.Spec.UniqueWorldObjectID == "P_FlowerFieldFoundation")
			{
				// Slot 0 gets a completion moment of int.MaxValue and updates are disabled, so the
				// good never finishes on its own.
				pProductionStructure.QueueGood(0, 0);
				pProductionStructure.ActionQueue.SetQueueSlotToCompleteAtMoment(0, int.MaxValue);
				pProductionStructure.DisableUpdate();

				m_lst_pInitialFlowerFields.Add(pProductionStructure);

				m_bMakeInitialFlowersPerpetuallyCloseToHarvestable = true;
				RequestSave();
			}
		}
		public void MakeInitialFlowersHarvestable()
		{
			foreach(ProductionStructure pFlowerField in m_lst_pInitialFlowerFields)
			{
				pFlowerField.EnableUpdate();
				// Hurrying slot 0 completes the held good now that updates are back on.
				pFlowerField.ActionQueue.HurryQueueSlot(0);
			}

			m_bMakeInitialFlowersPerpetuallyCloseToHarvestable = false;
			// Emptying the list makes IsProductionStructureDisabled return false for these fields
			// and leaves nothing to save.
			m_lst_pInitialFlowerFields.Clear();
			RequestSave();
		}

		public bool IsProductionStructureDisabled(ProductionStructure pProductionStructure)
		{
			return m_lst_pInitialFlowerFields.Contains(pProductionStructure);
		}

		public override void Update(float fDeltaTime)
		{
			base.Update(fDeltaTime);

			if(m_bMakeInitialFlowersPerpetuallyCloseToHarvestable == true)
			{
				bool bStaySubscribed = false;
				foreach(ProductionStructure productionStructure in m_lst_pInitialFlowerFields)
				{
					// Fields whose visuals are still in their initial delay keep the flag set so
					// they are retried next frame; fields that have finished are reapplied on
					// every frame until then.
					if((productionStructure.BuildingObject as BuildingObject_Game).HasFinishedUpdatingVisualsAfterInitialDelay() == true)
					{
						MakeFlowerFieldPerpetuallyAlmostHarvestable(productionStructure);
					}
					else
					{
						bStaySubscribed = true;
					}
				}
				
				if(bStaySubscribed == false)
				{
					m_bMakeInitialFlowersPerpetuallyCloseToHarvestable = false;
				}
			}
		}

		private void RequestSave()
		{
			GameSaver.Get.RequestSave((int)SaveGameContext.Game);
		}
		private void MakeFlowerFieldPerpetuallyAlmostHarvestable(ProductionStructure pFlowerField)
		{
			// Setting completion ten seconds ahead and running one zero-length update lets the
			// field show its nearly finished state. The moment is then pushed back to int.MaxValue
			// with updates off, so the good never completes.
			pFlowerField.ActionQueue.SetQueueSlotToCompleteAtMoment(0, TimeManager.Get.GetFutureMomentFromNow(10));
			pFlowerField.EnableUpdate();
			pFlowerField.Update(0.0f);
			pFlowerField.DisableUpdate();
			pFlowerField.ActionQueue.SetQueueSlotToCompleteAtMoment(0, int.MaxValue);
		}
	}
}
