using Game;
using RALREVAN;
using Tests.WB;
using Xunit;
using Xunit.Abstractions;
using static Tests.WB.CityJobsTests;
using ResourceManager = RALREVAN.ResourceManager;

namespace Tests.Trains
{
    /// <summary>
    /// The railroad's order board and its train in the whole game brought up by the start
    /// program's scene (offline, in a save folder of its own) from the shipped data: the railroad
    /// landmark on (20, 14), restored for a coin, gives 6 Wheat; its board's two first orders take
    /// 3 Wheat for 50 sc each; a filled order leaves on the train, which comes back when the next
    /// order's ten minutes have passed (or at once when the board's rush button hurries it for 5
    /// of the player's 10 hc) and waits at the station (20, 14) until the player taps it or its
    /// bubble over the railroad; a trashed order's place waits a minute for a new order (or 5 hc).
    /// </summary>
    public class RailroadTrainTests : GameTest
    {
        // A tap on the railroad away from the train (a tap on the train itself at 832 536 goes
        // first to any passer-by under the finger), the order's confirm button in the board's
        // details and the train's bubble.
        internal const string Railroad = "tap 832 576";
        private const string FillOrder = "press Button Asset_Button_OrderConfirm_Normal";
        private const string TrainBubble = "press Button Asset_Bubble_TrainCollectible";
        private const string Details = "Menu Order Board/Scale Parent/Position Offset Parent/Position Parent/Resource Order Details";
        private const string RushOrder = "press " + Details + "/ButtonWithCost/Button_Parent/Button Asset_Button_OrderRush_Normal";
        private const string TrashOrder = "press " + Details + "/Button Asset_Button_OrderTrash_Normal";
        private const string RushTrashedOrder = "press " + Details + "/ButtonWithCost/Button_Parent/Button Asset_Button_OrderTrashRush_Normal";

        public RailroadTrainTests(ITestOutputHelper pOutput) : base(pOutput)
        {
        }

        [Fact]
        public void TwoFilledOrdersRideTheTrainForTheirRewardsAndAThirdIsTrashedAndItsRushedNewOrderRefusedWithoutItsGoods()
        {
            // Past the tutorial, the HUD's event icons are on: the train's back raises its event.
            StartGame();
            StartPastTheTutorial();
            Type(Railroad, "frames 10", "press Button Asset_ButtonUnlock", "frames 10");
            TimeManager.Get.AdvanceDebugTimeOffset(2);
            Type("frames 10", Railroad, "frames 10");
            Assert.Equal(6, ResourceManager.Get.GetResourceCount("Wheat"));
            long lSC = ResourceManager.Get.GetResourceCount("sc");

            // The first order, filled from the board that a tap on the railroad opens; the train
            // is back with its reward, collected from the train's bubble.
            Type(Railroad, "frames 30", FillOrder, "frames 450");
            Assert.Equal(3, ResourceManager.Get.GetResourceCount("Wheat"));
            Assert.False(RailroadTrainManager.Get.IsTrainCollectible());
            TrainComesBack();
            Assert.Equal(lSC, ResourceManager.Get.GetResourceCount("sc"));
            Type(TrainBubble, "frames 150");
            Assert.False(RailroadTrainManager.Get.IsTrainCollectible());
            Assert.Equal(lSC + 50, ResourceManager.Get.GetResourceCount("sc"));

            // The second, whose waiting order on the board (the train away) shows its sprites and
            // says that it waits; its rush button takes the order's hard currency and brings the
            // train back at once.
            Type(Railroad, "frames 30", FillOrder, "frames 450", Railroad, "frames 30");
            Assert.Equal(0, ResourceManager.Get.GetResourceCount("Wheat"));
            Assert.Contains("Train away", DetailsTexts());
            Assert.Contains("This order waits for the train to come back.", DetailsTexts());
            long lHC = ResourceManager.Get.GetResourceCount("hc");
            Type(RushOrder, "frames 10");
            Assert.Equal(lHC - 5, ResourceManager.Get.GetResourceCount("hc"));
            WaitFor(() => RailroadTrainManager.Get.IsTrainCollectible());
            Type(TrainBubble, "frames 150");
            Assert.True(RALREVAN.WB.ResourceOrderBoardManager.Get.GetOrderBoard("Railroad").GetOrder(0).IsReadyToFill);
            Assert.Equal(lSC + 100, ResourceManager.Get.GetResourceCount("sc"));

            // The third, trashed on the board, leaves its place waiting for a new order (the
            // tuning's minute), which the trash-rush button brings at once for 5 hc; the new order
            // wants Wheat the player no longer has: the menu of the missing goods opens and the
            // order stays on the board.
            Type(Railroad, "frames 30", TrashOrder, "frames 10");
            Assert.Contains("A new order comes soon.", DetailsTexts());
            Type(RushTrashedOrder, "frames 10");
            Assert.Equal(lHC - 10, ResourceManager.Get.GetResourceCount("hc"));
            WaitFor(() => TimeManager.Get.HasMomentBeenReached(RALREVAN.WB.ResourceOrderBoardManager.Get.GetOrderBoard("Railroad").GetOrder(0).MomentAvailable));
            Type(FillOrder, "frames 30");
            Assert.True(RALREVAN.WB.Menu_NotEnoughResources.Get.Showing);
            Assert.False(RALREVAN.WB.ResourceOrderBoardManager.Get.GetOrderBoard("Railroad").GetOrder(0).IsDeparting);
            Assert.Equal(lSC + 100, ResourceManager.Get.GetResourceCount("sc"));
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }

        // The texts of the board's details of the selected order.
        private static string[] DetailsTexts()
        {
            return System.Array.ConvertAll(UnityEngine.GameObject.Find(Details).GetComponentsInChildren<TMPro.TextMeshPro>(), pText => pText.text);
        }

        // The next order's ten minutes pass on the game's clock: the train comes back and waits.
        private void TrainComesBack()
        {
            TimeManager.Get.AdvanceDebugTimeOffset(570);
            Type("frames 450");
            TimeManager.Get.AdvanceDebugTimeOffset(30);
            Type("frames 10");
            Assert.True(RailroadTrainManager.Get.IsTrainCollectible());
        }
    }
}
