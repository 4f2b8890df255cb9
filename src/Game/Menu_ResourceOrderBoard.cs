/*
 * Game-specific resource order board backed by railroad trains, one per slot. Create raises the
 * HUD resource display to render layer 10 and Destroy resets it. Slot queries create a missing
 * train on demand before asking about its state, and rushing an order logs a hard-currency spend
 * using the contexts stored just before.
 */
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using ResourceSpecManager = RALREVAN.TK2D.ResourceSpecManager;

namespace Game
{
    public class Menu_ResourceOrderBoard : RALREVAN.WB.Menu_ResourceOrderBoard
    {
        private static Menu_ResourceOrderBoard s_instance;
        public Menu_ResourceOrderBoard() { s_instance = this; }

		public static Menu_ResourceOrderBoard Get
		{
			get
			{
				return s_instance;
			}
		}

		~Menu_ResourceOrderBoard() { if (ReferenceEquals(s_instance, this)) s_instance = null; }

        public override void Create(string strOrderBoardContext)
        {
            base.Create(strOrderBoardContext);

            // for the resource-display: show confirm-bar above overlay (RoadStore rollover-menu uses the same technique)
            HUD.Get.SetResourceDisplayRenderLayer(10);
        }

        public override void Destroy()
        {
            HUD.Get.ResetResourceDisplayRenderLayer();
            base.Destroy();
        }

        public override bool OrderLocked(int nSlot)
        {
            // Creates the slot's train on first query so the state checks below always have a
            // train to read.
            if (!RailroadTrainManager.Get.TrainExists(nSlot))
            {
                RailroadTrainManager.Get.CreateRailroadTrain(nSlot);
            }

            // An order that has been rushed counts as locked too.
            return RailroadTrainManager.Get.OrderLocked(nSlot) || RailroadTrainManager.Get.OrderRushed(nSlot);
        }

        public override bool OrderQueuedForReturn(int iSlot)
        {
            if (!RailroadTrainManager.Get.TrainExists(iSlot))
            {
                RailroadTrainManager.Get.CreateRailroadTrain(iSlot);
            }

            // Returns whether the slot's train is queued to arrive.
            return RailroadTrainManager.Get.Train_QueuedForArrival(iSlot);
        }

        public override void LogEvent_OrderRushed(ResourceCollection pCost, string strOrderBoardContext)
        {
            // The contexts must be assigned before they are copied into the event below, e.g.
            // "OrderContext:<context>".
            AnalyticDataManager.Get.AssignLastActionData(
                "RushedOrder",
                "OrderContext:<NAME>".Replace("<NAME>", strOrderBoardContext));

            AnalyticsManager.HardCurrencySpend pHardCurrencySpend = new AnalyticsManager.HardCurrencySpend();

            pHardCurrencySpend.Amount_Left = ResourceManager.Get.GetResourceCount("hc", false);
            // Logged as a negative amount: a 10 hc rush gives -10.
            pHardCurrencySpend.Currency_Amount = -pCost.GetResourceCount("hc");
            pHardCurrencySpend.Currency_Name = ResourceSpecManager.Get.GetResourceSpec("hc").UniqueResourceCode;
            pHardCurrencySpend.PrimaryContext = AnalyticDataManager.Get.LastActionPrimaryContext;
            pHardCurrencySpend.SecondaryContext = AnalyticDataManager.Get.LastActionSecondaryContext;
            AnalyticsManager.Get.LogEvent_HardCurrencySpend(pHardCurrencySpend);
        }
    }
}
