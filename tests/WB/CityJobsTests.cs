using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using RALREVAN;
using RALREVAN.WB;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using GameToolPlaceObject = Game.Tool_PlaceObject;
using ResourceCollection = RALREVAN.ResourceCollection;
using ResourceManager = RALREVAN.ResourceManager;
using WorldObjectManager = RALREVAN.WB.WorldObjectManager;

namespace Tests.WB
{
    /// <summary>
    /// The city's jobs as the player does them, in the whole game brought up by the start
    /// program's scene (offline, in a save folder of its own) from the shipped data: 1000 sc to
    /// start with, the first level's cards in the vault (a house and a farm), a house (House_01)
    /// that costs 100 sc and builds in a minute, a farm (Farm_01) that costs 50 sc, a rent of 10 sc
    /// a minute, and house orders for the Wheat of the food category.
    /// </summary>
    public class CityJobsTests : GameTest
    {
        public CityJobsTests(ITestOutputHelper pOutput) : base(pOutput)
        {
        }

        // The player's lines: past the splash, the HUD's vault, the first card dragged out of the
        // vault (a moving touch is hit-tested against the cards from the screen's foot, so the
        // card is pulled down to where the vault's scroller places it), a tap on the map that
        // moves the building to the cell (14, 6), snapped to (12, 4), and the place tool's confirm
        // button (by its decal).
        internal const string Splash = "press TouchBlocker";
        internal const string Vault = "press Button Asset_Button_CardInventory_Normal";
        internal const string FirstCard = "drag Menu CardInventory/Scale Parent/Position Offset Parent/Position Parent/ScrollableMenu/ScrollableArea ScrollableArea/Background 0 -480";
        internal const string Cell_14_6 = "tap 896 296";
        internal const string Confirm = "press Sprite Asset_Button_Decal_Confirm";
        // A tap on the locked zone (the land from (2, 2) to (9, 5)) at (6, 4), which opens its
        // expansion menu.
        internal const string ExpandZone = "tap 704 136";
        // Taps on the house on (12, 4), the farm on (16, 4) and open ground on (14, 1), away from
        // the roads (and the cars and people on them) and the locked zone; a new
        // player's start run to its end past the splash; the farm's hurried Wheat collected from
        // its bubble (the farm's menu holds the goods, dragged onto the farm); the order menu's
        // upgrade button.
        internal const string House = Cell_14_6;
        internal const string Farm = "tap 1024 360";
        internal const string OpenGround = "tap 1056 216";
        internal static readonly string[] NewPlayer = { "frames 120", Splash, "frames 120" };
        // A new player's tutorial waits for a tap on its touch interceptor, which lies over the
        // town: the tap begins its tour, and the tour's skip button ends it.
        internal static readonly string[] SkipTutorial = { "press Director User Input Waiting", "frames 10", "press TK2D/Parent Object/SlicedButton Asset_Normal", "frames 30" };
        internal const string WheatToFarm = "drag Button Wheat_Icon 50 -968";
        internal const string Hurry = "press Queue Slot 0/Button QueueSlot_Hurryable_Large/ButtonWithCost/Button_Parent/Button Asset_Button_Normal";
        internal static readonly string[] OneWheat = { Farm, "frames 30", WheatToFarm, "frames 5", Hurry, "frames 30", OpenGround, "frames 5", "press Button Wheat_Icon", "frames 30" };
        internal const string FillOrder = "press Button Button_Upgrade_Normal";
        internal static readonly string[] PlaceHouseAndFarm = { Vault, "frames 30", FirstCard, Cell_14_6, "frames 5", Confirm, "frames 10",
            Vault, "frames 30", "press SlicedButton Asset_Button_Tab_Production_Normal", "frames 5", FirstCard, Farm, "frames 5", Confirm, "frames 10", OpenGround, "frames 5" };
        internal static readonly string[] FinishHouseAndFarm = { House, "frames 30", Farm, "frames 30", OpenGround, "frames 5" };

        [Fact]
        public void AHouseAndAFarmPlacedFromTheVaultPayTheirBuildCosts()
        {
            StartGame();
            long lSC = ResourceManager.Get.GetResourceCount("sc");

            // The house card of the vault's first tab, then the farm card of its production tab,
            // dropped on (18, 6), snapped to (16, 4).
            StartPastTheTutorial();
            Type(Vault, "frames 30", FirstCard, Cell_14_6, "frames 5", Confirm, "frames 10",
                 Vault, "frames 30", "press SlicedButton Asset_Button_Tab_Production_Normal", "frames 5", FirstCard, "tap 1024 360", "frames 5", Confirm, "frames 10");

            BuildingObject pHouse = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(new Vector2i(12, 4)) as BuildingObject;
            Assert.Equal("House_01", pHouse.Spec.UniqueWorldObjectID);
            Assert.Equal(WorldObject.Phase.CS, pHouse.GetCurrentGameplayPhase());
            BuildingObject pFarm = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(new Vector2i(16, 4)) as BuildingObject;
            Assert.Equal("Farm_01", pFarm.Spec.UniqueWorldObjectID);
            Assert.Equal(lSC - 100 - 50, ResourceManager.Get.GetResourceCount("sc"));
            Assert.False(ToolManager.Get.IsToolActive<GameToolPlaceObject>());
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }

        [Fact]
        public void AHouseIsNotPlacedWithoutItsBuildCost()
        {
            StartGame();
            int iObjects = WorldObjectManager.Get.AllWorldObjects.Count;

            // The new player's 1000 sc go on the zone at (6, 4); then the house's confirm opens
            // the menu of the missing coins, and the house stays in the tool.
            StartPastTheTutorial();
            Type(ExpandZone, "frames 30", "press SlicedButton Asset_Button_Expand_Normal", "frames 30");
            Assert.Equal(0, ResourceManager.Get.GetResourceCount("sc"));
            Type(Vault, "frames 30", FirstCard, Cell_14_6, "frames 5", Confirm, "frames 30");

            Assert.True(RALREVAN.WB.Menu_NotEnoughResources.Get.Showing);
            Assert.True(ToolManager.Get.IsToolActive<GameToolPlaceObject>());
            Assert.Equal(iObjects, WorldObjectManager.Get.AllWorldObjects.Count);
            Assert.Equal(0, ResourceManager.Get.GetResourceCount("sc"));
        }

        [Fact]
        public void AHouseProducesRentOverTimeAndThePlayerCollectsIt()
        {
            StartGame();
            StartPastTheTutorial();
            Type(Vault, "frames 30", FirstCard, Cell_14_6, "frames 5", Confirm, "frames 10", OpenGround, "frames 5");
            Wait(61);
            Type(House, "frames 30", OpenGround, "frames 5");
            BuildingObject pHouse = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(new Vector2i(12, 4)) as BuildingObject;
            Assert.True(pHouse.IsConstructed());
            long lSC = ResourceManager.Get.GetResourceCount("sc");

            // Half the minute: the rent is not ready and nothing shows to collect.
            Wait(30);
            Assert.Null(RentBubble(pHouse));
            Assert.False(pHouse.GetResourceGeneration().AreResourcesCollectible());

            // The whole minute: the rent bubble shows, and a tap on it pays the minute's rent.
            Wait(31);
            Assert.NotNull(RentBubble(pHouse));
            Type("press Bubble Root/Button Icon_sc", "frames 60");

            Assert.Equal(lSC + 10, ResourceManager.Get.GetResourceCount("sc"));
            Assert.Null(RentBubble(pHouse));
            // The next rent starts from the collection.
            Assert.False(pHouse.GetResourceGeneration().AreResourcesCollectible());
        }

        [Fact]
        public void AHouseOrderIsGeneratedAndFilledForItsReward()
        {
            StartGame();
            StartPastTheTutorial();
            BuildHouseAndFarm();
            BuildingObject pHouse = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(new Vector2i(12, 4)) as BuildingObject;

            // The built house orders the goods of its order categories (a Wheat), paying their base
            // reward (5 sc a Wheat, within the tuned variance of a tenth).
            ResourceCollection pOrder = pHouse.GetResourceRequirementForUpgrade();
            Assert.Equal(new[] { "Wheat" }, pOrder.GetResourceCodes().ToArray());
            Assert.Equal(-1, pOrder.GetResourceCount("Wheat"));
            long lReward = pHouse.GetBuildingUpgradeReward().GetResourceCount("sc");
            Assert.InRange(lReward, 4, 6);

            // The farm's Wheat, then the house's order menu and its upgrade button.
            Type(OneWheat);
            Assert.Equal(1, ResourceManager.Get.GetResourceCount("Wheat"));
            long lSC = ResourceManager.Get.GetResourceCount("sc");
            Type(House, "frames 30", FillOrder, "frames 300");

            Assert.Equal(0, ResourceManager.Get.GetResourceCount("Wheat"));
            Assert.Equal(lSC + lReward, ResourceManager.Get.GetResourceCount("sc"));
            Assert.Equal(0.5f, pHouse.GetSubLevelProgress());
        }

        [Fact]
        public void AHouseOrderIsNotFilledWithoutItsGoods()
        {
            StartGame();
            StartPastTheTutorial();
            BuildHouseAndFarm();
            BuildingObject pHouse = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(new Vector2i(12, 4)) as BuildingObject;
            ResourceCollection pOrder = pHouse.GetResourceRequirementForUpgrade();
            long lSC = ResourceManager.Get.GetResourceCount("sc");

            // The menu of the missing goods offers them for hard currency, the order's good shows
            // its details (and the way to its farm); the player closes the missing goods' menu.
            Type(House, "frames 30", FillOrder, "frames 30");
            Assert.True(RALREVAN.WB.Menu_NotEnoughResources.Get.Showing);
            Type("press Menu Context Building Upgrade/Scale Parent/Position Offset Parent/Position Parent/ResourceCostList/Root Offset/Button Wheat_Icon", "frames 30");
            Assert.True(RALREVAN.WB.Menu_ResourceDetails.Get.Showing);
            Assert.Equal("Wheat", RALREVAN.WB.Menu_ResourceDetails.Get.ResourceCode);
            Type("press Button Asset_Button_Close_Normal", "frames 60");

            Assert.False(RALREVAN.WB.Menu_NotEnoughResources.Get.Showing);
            Assert.Same(pOrder, pHouse.GetResourceRequirementForUpgrade());
            Assert.Equal(lSC, ResourceManager.Get.GetResourceCount("sc"));
            Assert.Equal(0.0f, pHouse.GetSubLevelProgress());
            Assert.DoesNotContain("Exception", m_pLog.ToString());
        }

        // A house a level below the top its kind has reached orders for the tuned share of the
        // user level's time (a half in this tuning; the shipped one gives every level all of it).
        [Fact]
        public void AHouseBelowTheTopLevelOrdersForLessTime()
        {
            Func<string, string, List<Dictionary<string, string>>> pRow = (strNames, strValues) => new List<Dictionary<string, string>> { strNames.Split(',').Zip(strValues.Split(','), (strName, strValue) => new { strName, strValue }).ToDictionary(p => p.strName, p => p.strValue) };
            Game.ResourceOrderGenerationManager pManager = new Game.ResourceOrderGenerationManager();
            pManager.Initialize(new Dictionary<string, List<Dictionary<string, string>>>
            {
                { "Global Variables", pRow("Low Max Ratio Of Storage Structure,High Max Ratio Of Storage Structure,Min ETPT Multiplier For Building Type,Max ETPT Multiplier Difference For Building Type,Min ETPT Multiplier For Building Level,Max ETPT Multiplier Difference For Building Level,ETPT Ratio Cutoff To Stop Adding Goods To Order,Building Type Multiplier Formula", "0.25,0.5,1,0,0.5,0.5,0.9,X") },
                { "User Level to ETPT", pRow("User Level,Min Absolute ETPT of Order,Max Absolute ETPT of Order", "1,1m,10m") },
                { "Building ID to ETPT Multiplier", pRow("Building ID,Base ETPT to Complete Level,Building Type Multiplier Formula Parameter", "House_01,2m,X:10") },
                { "House Order Variance Rules", new List<Dictionary<string, string>>() }, { "Num Unique Items", new List<Dictionary<string, string>>() },
                { "Min and Max Cumulative Portions", new List<Dictionary<string, string>>() }, { "Building Level to ETPT Multiplier", new List<Dictionary<string, string>>() },
            });
            Game.GameContextData pGame = new Game.GameContextData();
            Game.ResourceOrderGenerationManager_GameData pData = new Game.ResourceOrderGenerationManager_GameData();
            pData.KeysHouseIDToMaxLevel.Add("House_01");
            pData.ValuesHouseIDToMaxLevel.Add(2);
            pGame.ResourceOrderGenerationManagerData = Google.Protobuf.MessageExtensions.ToByteString(pData);
            pManager.ReadFromRestoreCode(pGame, (int)RestoreCodeMode.Full);

            Assert.Equal(new[] { 60, 600 }, new[] { pManager.GetETPTRangeOfOrder(1, "House_01", 2).Min, pManager.GetETPTRangeOfOrder(1, "House_01", 2).Max });
            Assert.Equal(new[] { 30, 300 }, new[] { pManager.GetETPTRangeOfOrder(1, "House_01", 1).Min, pManager.GetETPTRangeOfOrder(1, "House_01", 1).Max });
        }

        // The house from the vault on (12, 4) and the farm from its production tab on (16, 4),
        // built once their minute has passed.
        private void BuildHouseAndFarm()
        {
            Type(PlaceHouseAndFarm);
            Wait(61);
            Type(FinishHouseAndFarm);
        }

        private static BubbleInfo RentBubble(BuildingObject pBuilding)
        {
            return pBuilding.GetBubbleInfoForFirstBubbleOfType((int)BubbleType.PeriodicResourceCollection);
        }
    }
}
