/*
 * Specializes the game production structure for a marina whose queue slots are paired with ships
 * by index. Queueing a good sends the ship at that index on a voyage. Removing a finished action
 * uses the ship at that slot index. Each update in the home world queues a return for any ship
 * whose slot is close to completion. Queue-slot changes refresh the production queue menu when it
 * is open on this marina, and the expand cost is always null and not free.
 */
using Google.Protobuf;
using RALREVAN;
using System.Collections.Generic;
using WB = RALREVAN.WB;

namespace Game
{
    public class ProductionStructure_Marina : ProductionStructure
    {
        public ProductionStructure_Marina(WB.BuildingObject pBuildingObject, int iUniqueInstanceID, WB.ProductionStructureSpec pProductionStructureSpec)
            : base(pBuildingObject, iUniqueInstanceID, pProductionStructureSpec)
        {

        }

        public ProductionStructure_Marina(int iMode, ByteString pBytes)
            : base(iMode, pBytes)
        {

        }

        /// <summary>
        /// Outside the home world nothing updates, including the base production logic.
        /// </summary>
        public override void Update(float fDeltaTime)
        {
            if (GameLogic.Get.IsInHomeWorld())
            {
                base.Update(fDeltaTime);

                //if Ship should return, queue up Queue Return of Ship
                int iQueueSlots = ActionQueue.GetNumQueueSlots();
                for (int i = 0; i < iQueueSlots; i++)
                {
                    var pSlot = ActionQueue.GetQueueSlot(i);
                    if (pSlot.QueueableAction != null)
                    {
                        var pInfo = pSlot.QueueableAction.GetQueueableActionInfo();
                        var iTimeUntilCompletion = TimeManager.Get.GetTimeUntilMoment(pInfo.MomentOfCompletion);
                        // The check runs on every update while the remaining time is below the
                        // threshold, so QueueReturn is called on each of those frames. The active
                        // ship is looked up by the same index as the queue slot.
                        if (iTimeUntilCompletion < GameUtility.GetTimeThresholdToReturnToDock())
                        {
                            ShipManager.Get.QueueReturn(ShipManager.Get.GetActiveShip(i).Slot);
                        }
                    }
                }            
            }
        }

        public override void UnlockNextQueueSlot()
        {
            base.UnlockNextQueueSlot();

            RefreshMarinaMenuIfOpen();
        }

        public override int GetNumQueueSlotsToDisplay()
        {
            // Displays every queue slot.
            return ActionQueue.GetNumQueueSlots();
        }

        public override RALREVAN.ResourceCollection GetExpandCost(out bool bIsFree)
        {
            // Returns no expand cost and marks expansion as not free.
            bIsFree = false;
            return null;
        }

        public override void QueueGood(int iGoodIndex, int iQueueIndex, bool bCreateLocalNotification = true)
        {
            base.QueueGood(iGoodIndex, iQueueIndex, bCreateLocalNotification);

            //Queue Voyage of Ship for Tack
            ShipManager.Get.QueueVoyage(ShipManager.Get.GetActiveShip(iQueueIndex).Slot);

            // The called method is empty, so this has no effect at present.
            LocalNotification_ShipReturned(iQueueIndex);
        }

        public override void GoodFinished(int iQueueIndex)
        {
            base.GoodFinished(iQueueIndex);
        }

        public override void RemoveQueueSlot(int iQueueIndex)
        {
            base.RemoveQueueSlot(iQueueIndex);

            RefreshMarinaMenuIfOpen();
        }

        protected override void RemoveFinishedAction(int iQueueSlotIndex)
        {
            base.RemoveFinishedAction(iQueueSlotIndex);

            // Runs after the base removes the finished action, passing the same slot index to the
            // ship manager.
            ShipManager.Get.UseShip(iQueueSlotIndex);
        }

        private void RefreshMarinaMenuIfOpen()
        {
            // The menu is refreshed only while the interact tool is active and its base menu is a
            // production queue menu for this exact marina.
            if (ToolManager.Get.IsToolActive<Tool_InteractWithObject>())
            {
                Menu_Context_Building_ProductionQueue pMenu = ToolManager.Get.GetTool<Tool_InteractWithObject>().ContextMenu.BaseMenu as Menu_Context_Building_ProductionQueue;
                if (pMenu != null && pMenu.Structure == this)
                {
                    //make sure to refresh menu to pick up menu level specific ship descriptions
                    pMenu.RefreshQueueSlotList();
                }
            }
        }

        #region Local Notifications
        /// <summary>
        /// Empty body: no ship-return notification is scheduled.
        /// </summary>
        private void LocalNotification_ShipReturned(int iQueueIndex)
        {
        }
        #endregion
    }
}
