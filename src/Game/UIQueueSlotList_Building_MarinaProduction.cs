/*
 * Queue slot list for marina production in which each queue slot index also indexes an active ship
 * in ShipManager. The next free slot is the empty one whose ship has the lowest Slot value. Each
 * queue index is displayed at its ship's Slot position rather than at its own index.
 */
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using RALREVAN.WB2D;
using UnityEngine;

namespace Game
{
//=============================================================================
//=============================================================================
//=============================================================================
public class UIQueueSlotList_Building_MarinaProduction : UIQueueSlotList_Building_Production
{
	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	public UIQueueSlotList_Building_MarinaProduction(ProductionStructure pProductionStructure, Transform pParentTransform, int iDepth_Min) : base(pProductionStructure, pParentTransform, iDepth_Min)
	{
	}

	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	public override int GetNextAvailableQueueSlot()
	{
		// -1 is returned when every queue slot holds an action. For example, free indices 0 and 2
		// with ship slots 4 and 1 give index 2.
		int iNextIndex = -1;
		for(int i = 0; i < GetActionQueue().GetNumQueueSlots(); ++i)
		{
			if(GetActionQueue().GetQueueSlot(i).QueueableAction == null)
			{
				// Requires an active ship at every empty queue index. Ties keep the lower index
				// because the comparison is strict.
				if(iNextIndex == -1 || ShipManager.Get.GetActiveShip(i).Slot < ShipManager.Get.GetActiveShip(iNextIndex).Slot)
				{
					iNextIndex = i;
				}
			}
		}
		
		return iNextIndex;
	}
	
	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	protected override int GetPositionIndex(int iQueueIndex)
	{
		return ShipManager.Get.GetActiveShip(iQueueIndex).Slot;
	}
}
}
