/*
 * Farmers market production structure that ties its action queue slots to truck departures and
 * returns. Queuing a good sends a truck out. A per-slot flag keeps the return truck to at most one
 * per good, queued either shortly before completion in Update or at finish when the good was
 * hurried, and GoodFinished clears the flag for the slot's next good.
 */
using System.Collections.Generic;

using RALREVAN;
using RALREVAN.WB;

namespace Game
{
	public class ProductionStructure_FarmersMarket : ProductionStructure
	{
		//Variables
		private Dictionary<int, bool> m_dct_iFinishingSlot_to_bQueued = new Dictionary<int, bool>();

		//Constructors
		public ProductionStructure_FarmersMarket(BuildingObject pBuildingObject, int iUniqueInstanceID, ProductionStructureSpec pProductionStructureSpec)
			: base(pBuildingObject, iUniqueInstanceID, pProductionStructureSpec)
		{ 
		}

		public ProductionStructure_FarmersMarket(int iMode, Google.Protobuf.ByteString pBytes)
			: base(iMode, pBytes)
		{
		}

		//Public Functions
		public override void Update(float fDeltaTime)
		{
			if (GameLogic.Get.IsInHomeWorld())
			{
				base.Update(fDeltaTime);
				int iNumQueueSlots = ActionQueue.GetNumQueueSlots();
				for (int i = 0; i < iNumQueueSlots; i++)
				{
					ActionQueueSlot pSlot = ActionQueue.GetQueueSlot(i);
					if (pSlot.QueueableAction != null)
					{
						int iTimeUntilMoment = TimeManager.Get.GetTimeUntilMoment(pSlot.QueueableAction.GetQueueableActionInfo().MomentOfCompletion, false);
						// Example: with a threshold of 10 and 8 left until completion, the return
						// truck is queued now and the flag is set, so later frames skip this slot.
						if (iTimeUntilMoment < JSONData.Get.Tuning_Game.FarmersMarketTruck.ReturnTimeThreshold &&
							!m_dct_iFinishingSlot_to_bQueued.TryGetValueOrInsertAndReturnNew(i))
						{
							FarmersMarketTruckManager.Get.QueueTruck_ToReturn(i);
							m_dct_iFinishingSlot_to_bQueued[i] = true;
						}
					}
				}
			}
		}

		public override void QueueGood(int iGoodIndex, int iQueueIndex, bool bCreateLocalNotification = true)
		{
			base.QueueGood(iGoodIndex, iQueueIndex, bCreateLocalNotification);
			FarmersMarketTruckManager.Get.QueueTruck_ToLeave(iQueueIndex);
		}

		public override void GoodFinished(int iQueueIndex)
		{
			base.GoodFinished(iQueueIndex);
			if (ActionQueue.GetQueueSlot(iQueueIndex).QueueableAction.GetQueueableActionInfo().WasHurried())
			{
				if (!m_dct_iFinishingSlot_to_bQueued.TryGetValueOrInsertAndReturnNew(iQueueIndex))
				{
					FarmersMarketTruckManager.Get.QueueTruck_ToReturn(iQueueIndex);
				}
			}
			// Cleared after every finish so the slot's next good can queue its own return.
			m_dct_iFinishingSlot_to_bQueued[iQueueIndex] = false;
		}
	}
}
