/*
 * Keeps the ordered list of resource orders for one board context and moves each order through
 * departing, arriving and fillable states as game time passes. Update compares each order's
 * fillable moment with the board spec's per-slot delay and thresholds, and raises events keyed by
 * slot index and context. CompleteOrder, TrashOrder and the hurry methods replace or adjust one
 * slot and then request a save. Slot positions matter throughout, since the spec's fillable delay
 * and every event are looked up by index, and WriteData and ReadData keep the list in the same
 * order.
 */
using System.Collections.Generic;

namespace RALREVAN.WB
{
   public class ResourceOrderBoard
   {
      public ResourceOrderBoard(string strOrderBoardContext)
      {
         m_strOrderBoardContext = strOrderBoardContext;
      }

      /// <summary>
      /// Loads the context and orders from saved data; ReadData appends to the list, so it relies
      /// on the list starting empty here.
      /// </summary>
      public ResourceOrderBoard(int iMode, ResourceOrderBoard_WorldBuilderData pData)
      {
         ReadData(iMode, pData);
      }

      // Accessors /////////////////


      public string OrderBoardContext
      {
         get { return m_strOrderBoardContext; }
      }
      // Instance methods /////////////////

      public void Update(float fDeltaTime)
      {
         // While this check is true, no flags change and no events are sent; orders keep their
         // state until an Update runs with it false.
         if (SimulationManager.Get.ShouldIgnoreResourceOrderPresentation())
         {
            return;
         }
         for (int i = 0; i < m_lst_pOrders.Count; i++)
         {
            ResourceOrder pOrder = m_lst_pOrders[i];
            if (!pOrder.IsReadyToFill && !TimeManager.Get.HasMomentBeenReached(pOrder.MomentFillable)) // order not yet fillable
            {
               // The spec is looked up by this board's context for each pending order.
               ResourceOrderBoardSpec spec = ResourceOrderBoardSpecManager.Get.GetOrderBoardSpec(m_strOrderBoardContext);
               int iTimeUntilFillable = TimeManager.Get.GetTimeUntilMoment(pOrder.MomentFillable, false);
               // Elapsed part of slot i's countdown: with a delay of 600 and 550 left this gives
               // 50, which is above a departing threshold of 30 and ends departing.
               int iTimeDoneCountingDown = spec.GetFillableTimeDelay(i) - iTimeUntilFillable;

               if (pOrder.IsDeparting && iTimeDoneCountingDown > spec.DepartingTimeThreshold) // if order is currently departing, but it has finished enough of its countdown
               {
                  pOrder.Notify_FinishedDeparting();
                  EventHandler.Get.Notify_ResourceOrderFinishedDeparting(i, m_strOrderBoardContext);
               }
               // Arriving begins once the remaining time drops below the threshold, e.g. when 59
               // remains against a threshold of 60; the IsArriving check stops a resend while the
               // flag is already set.
               if (!pOrder.IsArriving && iTimeUntilFillable < spec.ArrivingTimeThreshold) // if order is not yet arriving, but it has counted down enough
               {
                  pOrder.Notify_Arriving();
                  EventHandler.Get.Notify_ResourceOrderArriving(i, m_strOrderBoardContext);
               }
            }
            else if (!pOrder.IsReadyToFill && TimeManager.Get.HasMomentBeenReached(pOrder.MomentFillable)) // last-minute check to see if order has arrived
            {
               // Checked with the true flag; a negative result means the fillable moment lies in
               // the past, so an order that skipped the first branch is sent Arriving before
               // FinishedArriving.
               bool bWasJustSpawnedInPast = TimeManager.Get.GetTimeUntilMoment(pOrder.MomentFillable, true) < 0;
               if (bWasJustSpawnedInPast && !pOrder.IsArriving)
               {
                  pOrder.Notify_Arriving(); // receive a last-minute Arriving notification if necessary
                  EventHandler.Get.Notify_ResourceOrderArriving(i, m_strOrderBoardContext);
               }
               pOrder.Notify_FinishedArriving(); // if it's time for the order to fill, then it's no longer arriving regardless of if it has been called arriving
               EventHandler.Get.Notify_ResourceOrderFinishedArriving(i, m_strOrderBoardContext);
            }
         }
      }
      // Save method /////////////////

      public ResourceOrderBoard_WorldBuilderData WriteData(int iMode)
      {
         ResourceOrderBoard_WorldBuilderData pData = new ResourceOrderBoard_WorldBuilderData();

         pData.OrderBoardContext = m_strOrderBoardContext;
         // Orders are written in slot order so ReadData restores each one at the same index.
         for (int i = 0; i < m_lst_pOrders.Count; i++)
         {
            pData.Orders.Add(m_lst_pOrders[i].WriteData(iMode));
         }
         return pData;
      }
      // Init/Load methods /////////////////

      public void ReadData(int iMode, ResourceOrderBoard_WorldBuilderData pData)
      {
         m_strOrderBoardContext = pData.OrderBoardContext;
         for (int i = 0; i < pData.Orders.Count; i++)
         {
            m_lst_pOrders.Add(new ResourceOrder(iMode, pData.Orders[i]));
         }
      }
      // Utilities /////////////////

      public int GetNumOrders()
      {
         return m_lst_pOrders.Count;
      }

      public ResourceOrder GetOrder(int iResourceOrderIndex)
      {
         return m_lst_pOrders[iResourceOrderIndex];
      }

      /// <summary>
      /// Creates orders with both moments 0 and both flags false, then requests one save for the
      /// whole batch; a count of zero or less adds nothing but still requests a save.
      /// </summary>
      public void AppendNewOrders(int iNumNewOrders)
      {
         for (int i = 0; i < iNumNewOrders; i++)
         {
            m_lst_pOrders.Add(ResourceOrderSpawnManager.Get.CreateResourceOrder(m_strOrderBoardContext, 0, 0, false, false));
         }
         GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.ResourceOrders);
      }

      public void TrashOrder(int iResourceOrderIndex, int iUserLevel)
      {
         // Trash time is in seconds and comes from the spec for the user level, clamped there to
         // the highest configured level; the slot then holds a new order whose first moment is
         // that many seconds from now.
         int iTrashTime = ResourceOrderBoardSpecManager.Get.GetOrderBoardSpec(m_strOrderBoardContext).GetTrashTime(iUserLevel);
         m_lst_pOrders[iResourceOrderIndex] = ResourceOrderSpawnManager.Get.CreateResourceOrder(m_strOrderBoardContext,
            TimeManager.Get.GetFutureMomentFromNow(iTrashTime), 0, false, false);
         GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.ResourceOrders); // save after an order is trashed
      }

      public void CompleteOrder(int iResourceOrderIndex)
      {
         // Delay is chosen by slot index, not by user level.
         int iFillableTimeDelay = ResourceOrderBoardSpecManager.Get.GetOrderBoardSpec(m_strOrderBoardContext).GetFillableTimeDelay(iResourceOrderIndex);
         // The outgoing order is told it is departing before it is replaced; the replacement
         // carries the departing flag and a fillable moment one delay from now, which Update then
         // counts down.
         m_lst_pOrders[iResourceOrderIndex].Notify_Departing();
         ResourceOrder order = ResourceOrderSpawnManager.Get.CreateResourceOrder(m_strOrderBoardContext, 0,
            TimeManager.Get.GetFutureMomentFromNow(iFillableTimeDelay), true, false); // will create a departing order
         m_lst_pOrders[iResourceOrderIndex] = order;
         EventHandler.Get.Notify_ActionOccurred("CompleteExport", 1L, false, false);
         GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.ResourceOrders); // save after an order is completed
      }

      public void HurryTrashOrder(int iResourceOrderIndex)
      {
         // Only the available moment changes; the slot keeps the same order object.
         m_lst_pOrders[iResourceOrderIndex].SetMomentAvailable(TimeManager.Get.GetTimeUntilMoment(0, false));
         GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.ResourceOrders); // save after an order cooldown is hurried
      }

      public void HurryRushOrder(int iResourceOrderIndex)
      {
         // Departing is finished and arriving begun directly, without the events Update raises for
         // those steps; Update still sends FinishedArriving once the fillable moment is reached.
         m_lst_pOrders[iResourceOrderIndex].SetMomentFillable(TimeManager.Get.GetTimeUntilMoment(0, false));
         m_lst_pOrders[iResourceOrderIndex].Notify_FinishedDeparting();
         m_lst_pOrders[iResourceOrderIndex].Notify_Arriving();
         GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.ResourceOrders); // save after an order is rushed
      }

      // Fields /////////////////

      private List<ResourceOrder> m_lst_pOrders = new List<ResourceOrder>(); // the orders on this board
      /// <summary>
      /// Keys the spec lookup and every event this board raises.
      /// </summary>
      private string m_strOrderBoardContext;
   }
}
