using System;
using System.IO;
using Game;
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.TK2D;
using Xunit;
using Xunit.Abstractions;
using ResourceManager = RALREVAN.ResourceManager;
using UnityEngine;
using Cargo = Tests.Ships.TimedCargoShipmentTests;
using Tests.WB;

namespace Tests.Trains
{
    /// <summary>
    /// The railroad's train in the whole game brought up by the start program's scene (offline, in
    /// a save folder of its own) from the shipped data: the railroad landmark on the map,
    /// restorable for a coin, with one order (3 Wheat for 50 sc); a filled order leaves on the
    /// train, which comes back when the order's ten minutes have passed and waits at the station
    /// until the player taps its bubble over the railroad to collect the reward.
    /// </summary>
    public class RailroadTrainTests : GameTest
    {
        private const string c_strRailroad = "Railroad";

        public RailroadTrainTests(ITestOutputHelper pOutput) : base(pOutput)
        {
        }

        [Fact]
        public void AFilledOrderRidesTheTrainAndItsRewardIsCollected()
        {
            StartGame();
            // The railroad on the map is restored (its cost paid, its time passed, a tap to
            // finish): its board gets its order.
            BuildingObject pRailroad = RALREVAN.WB.WorldObjectOrganizer.Get.GetLandmarkBuilding(c_strRailroad);
            Cargo.Tap(pRailroad);
            Assert.True(tk2dUIManager.Press(Cargo.UIItem("Button Asset_ButtonUnlock")));
            Frames(10);
            TimeManager.Get.AdvanceDebugTimeOffset(2);
            Frames(10);
            Cargo.Tap(pRailroad);
            Assert.True(pRailroad.IsRestored());
            ResourceOrderBoard pBoard = ResourceOrderBoardManager.Get.GetOrderBoard(c_strRailroad);
            ResourceOrder pOrder = pBoard.GetOrder(0);
            Assert.Equal(-3, pOrder.ResourceCost.GetResourceCount("Wheat"));
            Assert.Equal(50, pOrder.ResourceReward.GetResourceCount("sc"));

            // The order is filled as the board's details view does once its cost is paid: the
            // board completes it and the train leaves with it.
            ResourceManager.Get.AddResourceCount("Wheat", 3);
            Assert.True(ResourceManager.Get.CanAffordTransaction(pOrder.ResourceCost));
            ResourceManager.Get.ApplyTransaction(pOrder.ResourceCost);
            long lSC = ResourceManager.Get.GetResourceCount("sc");
            pBoard.CompleteOrder(0);
            Game.EventHandler.Get.Notify_ResourceOrderDeparting(0, c_strRailroad);
            RailroadTrain pTrain = RailroadTrainManager.Get.GetRailroadTrain(0);
            Frames(10);
            Assert.True(pTrain.CurrentlyDeparting());
            Frames(450);
            Assert.False(pTrain.CurrentlyDeparting());
            Assert.False(RailroadTrainManager.Get.IsTrainCollectible());

            // The order's last minute comes: the train comes back and waits at the station.
            TimeManager.Get.AdvanceDebugTimeOffset(570);
            Frames(450);
            TimeManager.Get.AdvanceDebugTimeOffset(30);
            Frames(10);
            Assert.True(RailroadTrainManager.Get.IsTrainCollectible());
            Assert.Equal(lSC, ResourceManager.Get.GetResourceCount("sc"));

            // The railroad shows the train's bubble; the player's tap on it collects the reward.
            BubbleInfo pBubble = pRailroad.GetBubbleInfoForFirstBubbleOfType((int)Game.BubbleType.RailroadTrainCollectible);
            Assert.NotNull(pBubble);
            Assert.True(tk2dUIManager.Press(((RALREVAN.WB2D.BubbleView_2D)pBubble.BubbleView).Button.GetComponent<tk2dUIItem>()));
            Frames(150);
            Assert.False(RailroadTrainManager.Get.IsTrainCollectible());
            Assert.Equal(lSC + 50, ResourceManager.Get.GetResourceCount("sc"));
        }
    }
}
