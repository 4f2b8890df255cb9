using System;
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

        [Fact]
        public void AHouseAndAFarmPlacedFromTheVaultPayTheirBuildCosts()
        {
            StartGame();
            long lSC = ResourceManager.Get.GetResourceCount("sc");

            // The house card of the vault's first tab, then the farm card of its production tab,
            // dropped on (18, 6), snapped to (16, 4).
            Type(Splash, "frames 60", Vault, "frames 30", FirstCard, Cell_14_6, "frames 5", Confirm, "frames 10",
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
            Type(Splash, "frames 60", ExpandZone, "frames 30", "press SlicedButton Asset_Button_Expand_Normal", "frames 30");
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
            BuildingObject pHouse = BuildHouse(new Vector2i(14, 3));
            long lSC = ResourceManager.Get.GetResourceCount("sc");

            // Half the minute: the rent is not ready and nothing shows to collect.
            TimeManager.Get.AdvanceDebugTimeOffset(30);
            Frames(10);
            Assert.Null(RentBubble(pHouse));
            Assert.False(pHouse.GetResourceGeneration().AreResourcesCollectible());

            // The whole minute: the rent bubble shows, and a tap on it pays the minute's rent.
            TimeManager.Get.AdvanceDebugTimeOffset(31);
            Frames(10);
            BubbleInfo pBubble = RentBubble(pHouse);
            Assert.NotNull(pBubble);
            Assert.True(tk2dUIManager.Press(((RALREVAN.WB2D.BubbleView_2D)pBubble.BubbleView).Button.GetComponent<tk2dUIItem>()));
            Frames(60);

            Assert.Equal(lSC + 10, ResourceManager.Get.GetResourceCount("sc"));
            Assert.Null(RentBubble(pHouse));
            // The next rent starts from the collection.
            Assert.False(pHouse.GetResourceGeneration().AreResourcesCollectible());
        }

        [Fact]
        public void AHouseOrderIsGeneratedAndFilledForItsReward()
        {
            StartGame();
            BuildingObject pHouse = BuildHouse(new Vector2i(14, 3));

            // The built house orders the goods of its order categories (a Wheat), paying their base
            // reward (5 sc a Wheat, within the tuned variance of a tenth).
            ResourceCollection pOrder = pHouse.GetResourceRequirementForUpgrade();
            Assert.Equal(new[] { "Wheat" }, pOrder.GetResourceCodes().ToArray());
            Assert.Equal(-1, pOrder.GetResourceCount("Wheat"));
            long lReward = pHouse.GetBuildingUpgradeReward().GetResourceCount("sc");
            Assert.InRange(lReward, 4, 6);

            // The player has the Wheat, opens the house and fills the order.
            ResourceManager.Get.AddResourceCount("Wheat", 1);
            long lSC = ResourceManager.Get.GetResourceCount("sc");
            float fProgress = pHouse.GetSubLevelProgress();
            Assert.True(tk2dUIManager.Press(UpgradeButton(pHouse)));
            Frames(300);

            Assert.Equal(0, ResourceManager.Get.GetResourceCount("Wheat"));
            Assert.Equal(lSC + lReward, ResourceManager.Get.GetResourceCount("sc"));
            Assert.True(pHouse.GetSubLevelProgress() > fProgress);
        }

        [Fact]
        public void AHouseOrderIsNotFilledWithoutItsGoods()
        {
            StartGame();
            BuildingObject pHouse = BuildHouse(new Vector2i(14, 3));
            ResourceCollection pOrder = pHouse.GetResourceRequirementForUpgrade();
            long lSC = ResourceManager.Get.GetResourceCount("sc");
            float fProgress = pHouse.GetSubLevelProgress();

            // The menu for the missing goods offers them for hard currency; the player closes it.
            Assert.True(tk2dUIManager.Press(UpgradeButton(pHouse)));
            Frames(30);
            RALREVAN.WB.Menu_NotEnoughResources pMenu = RALREVAN.WB.Menu_NotEnoughResources.Get;
            Assert.True(pMenu.Showing);
            RALREVAN.TK2D.Button pClose = (RALREVAN.TK2D.Button)typeof(RALREVAN.WB.Menu_NotEnoughResources).GetField("m_pButton_Close", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pMenu);
            Assert.True(tk2dUIManager.Press(pClose.GetComponent<tk2dUIItem>()));
            Frames(60);

            Assert.False(pMenu.Showing);
            Assert.Same(pOrder, pHouse.GetResourceRequirementForUpgrade());
            Assert.Equal(lSC, ResourceManager.Get.GetResourceCount("sc"));
            Assert.Equal(fProgress, pHouse.GetSubLevelProgress());
        }

        #region Game
        // A house placed and paid for, its build time passed and the player's tap on it that
        // finishes the construction.
        private static BuildingObject BuildHouse(Vector2i vGridLocation)
        {
            Assert.True(tk2dUIManager.Press(ConfirmButton(StartPlacing("House_01", vGridLocation))));
            Frames(10);
            BuildingObject pHouse = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(vGridLocation) as BuildingObject;
            TimeManager.Get.AdvanceDebugTimeOffset(60);
            Frames(10);
            ToolManager.Get.DeactivateActiveTools();
            bool bSelected;
            pHouse.HandleInput_TouchDown(out bSelected);
            Frames(30);
            Assert.True(pHouse.IsConstructed());
            return pHouse;
        }

        // What a card taken from the vault does: the place tool holds the building at a spot.
        private static GameToolPlaceObject StartPlacing(string strBuildingID, Vector2i vGridLocation)
        {
            GameToolPlaceObject pTool = ToolManager.Get.GetTool<GameToolPlaceObject>();
            pTool.Configure(WorldObjectSpecManager.Get.GetBuildingSpec(strBuildingID), vGridLocation, true);
            ToolManager.Get.ActivateTool<GameToolPlaceObject>();
            Frames(5);
            Assert.True(pTool.CanObjectBePlacedAtCurrentLocation());
            return pTool;
        }

        // The confirm button of the place tool's menu.
        private static tk2dUIItem ConfirmButton(GameToolPlaceObject pTool)
        {
            RALREVAN.TK2D.Button pButton = (RALREVAN.TK2D.Button)typeof(RALREVAN.WB2D.ToolContextMenu_PlaceObject)
                .GetField("m_pButton_Confirm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pTool.ToolView.ContextMenu);
            return pButton.GetComponent<tk2dUIItem>();
        }

        // The player's tap on the house opens its upgrade menu: its upgrade button.
        private static tk2dUIItem UpgradeButton(BuildingObject pHouse)
        {
            RALREVAN.WB2D.Tool_InteractWithObject pTool = ToolManager.Get.GetTool<RALREVAN.WB2D.Tool_InteractWithObject>();
            pTool.Configure(pHouse);
            ToolManager.Get.ActivateTool<RALREVAN.WB2D.Tool_InteractWithObject>();
            Frames(10);
            object pMenu = typeof(RALREVAN.WB2D.ToolContextMenu_InteractWithObject).GetField("m_pMenu_Context_Building", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pTool.ContextMenu);
            RALREVAN.TK2D.Button pUpgrade = (RALREVAN.TK2D.Button)typeof(RALREVAN.WB2D.Menu_Context_Building_Upgrade).GetField("m_pButton_Upgrade", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pMenu);
            return pUpgrade.GetComponent<tk2dUIItem>();
        }

        private static BubbleInfo RentBubble(BuildingObject pBuilding)
        {
            return pBuilding.GetBubbleInfoForFirstBubbleOfType((int)BubbleType.PeriodicResourceCollection);
        }

        #endregion
    }
}
