extern alias GameServer;
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.WB;
using Xunit;
using Xunit.Abstractions;
using static Tests.WB.CityJobsTests;
using ResourceManager = RALREVAN.ResourceManager;
using WorldObjectManager = RALREVAN.WB.WorldObjectManager;
using LevelManager = RALREVAN.WB.LevelManager;

namespace Tests.WB
{
    /// <summary>
    /// A building of the town as the player handles it once it stands, in the whole game of the
    /// start program's scene (offline): a house from the vault on (12, 4), picked up by a held
    /// touch, moved, sold for half its cost, or stored and taken back with its decals from the
    /// world editor's storage; the bush on (2, 20) cleared with one of the new player's three axes
    /// for 20 sc; and the locked zone expanded for the new player's 1000 sc, its 10 xp the way to
    /// level 2, which the level bar shows, on the next start too.
    /// </summary>
    public class BuildingJobsTests : GameTest
    {
        // A tap on the house at (12, 4), on empty ground, and a held touch on the house that picks
        // it up into the place tool.
        private const string House = "tap 896 296";
        private const string Ground = OpenGround;
        private const string PickUp = "hold 896 296 0 0";

        public BuildingJobsTests(ITestOutputHelper pOutput) : base(pOutput)
        {
        }

        [Fact]
        public void AHousePickedUpIsMovedToAnotherCell()
        {
            StartGame();
            StartPastTheTutorial();
            Type(Vault, "frames 30", FirstCard, Cell_14_6, "frames 5", Confirm, "frames 10");
            long lSC = ResourceManager.Get.GetResourceCount("sc");

            // Dropped on (18, 6), snapped to (16, 4).
            Type(Ground, "frames 5", PickUp, "frames 5", "tap 1024 360", "frames 5", Confirm, "frames 10");

            Assert.Null(WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(new Vector2i(12, 4)));
            BuildingObject pHouse = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(new Vector2i(16, 4)) as BuildingObject;
            Assert.Equal("House_01", pHouse.Spec.UniqueWorldObjectID);
            Assert.Equal(lSC, ResourceManager.Get.GetResourceCount("sc"));
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }

        [Fact]
        public void ABuiltHouseIsSoldForHalfItsCost()
        {
            StartGame();
            BuildHouse();
            long lSC = ResourceManager.Get.GetResourceCount("sc");

            Type(PickUp, "frames 5", "press Sprite Asset_Button_Decal_Sell", "frames 10", "press SlicedButton Asset_Button_SellConfirm_Normal", "frames 90");

            Assert.Null(WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(new Vector2i(12, 4)));
            Assert.Equal(lSC + 50, ResourceManager.Get.GetResourceCount("sc"));
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }

        [Fact]
        public void ABuiltHouseIsStoredAndTakenBackFromTheWorldEditor()
        {
            // The house, built beside the farm, has its mailbox; two orders of the farm's Wheat
            // upgrade it with the first decal offered: two decals on their spots.
            StartGame();
            StartPastTheTutorial();
            Type(PlaceHouseAndFarm);
            Wait(61);
            Type(FinishHouseAndFarm);
            Type([.. OneWheat, House, "frames 30", FillOrder, "frames 60", Ground, "frames 5", .. OneWheat,
                  House, "frames 30", FillOrder, "frames 60", ProductionJobsTests.PickDecal, "frames 120", ProductionJobsTests.AcceptLevelUp, "frames 120"]);
            Wait(61);
            Dictionary<string, string> dct_strDecals = new Dictionary<string, string>((WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(new Vector2i(12, 4)) as BuildingObject).SelectedDecal_LocationIDs);
            Assert.Equal(2, dct_strDecals.Count);
            int iStore = m_pLog.GetStringBuilder().Length;

            Type(PickUp, "frames 5", "press Sprite Asset_Button_Decal_Stash", "frames 10");
            Assert.Null(WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(new Vector2i(12, 4)));
            Assert.Single(BuildingStorageManager.Get.ManuallyStoredBuildingData);

            // The storage's card dragged out as the vault's, where it lands on (13, 27) off the
            // map, then held and moved onto (16, 8) (its footprint back on (12, 4)), and confirmed.
            Type("press Button Asset_Button_MainMenu_Normal", "frames 30", "press SlicedButton Asset_Button_WorldEditor_Normal", "frames 60",
                 "press SlicedButton Asset_Button_WorldEditor_Storage", "frames 30",
                 "drag Menu_Storage/Scale Parent/Position Offset Parent/Position Parent/ScrollableMenu/ScrollableArea ScrollableArea/Background 0 -480",
                 "hold 190 700 706 -340", "frames 5", Confirm, "frames 10");

            BuildingObject pHouse = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(new Vector2i(12, 4)) as BuildingObject;
            Assert.Equal("House_01", pHouse.Spec.UniqueWorldObjectID);
            Assert.True(pHouse.IsConstructed());
            Assert.Equal(dct_strDecals, pHouse.SelectedDecal_LocationIDs);
            Assert.All(dct_strDecals.Values, strVisualID => Assert.True(pHouse.ContainsSelectedDecal(strVisualID)));
            Assert.Empty(BuildingStorageManager.Get.ManuallyStoredBuildingData);
            Assert.DoesNotContain("Exception", m_pLog.ToString());
            Assert.DoesNotContain("Error:", LogSince(iStore));
        }

        [Fact]
        public void ALockedZoneIsExpandedForItsCostAndItsXPTakesThePlayerToLevel2()
        {
            // Online, so that the next start loads the town.
            int iPort = GameServer::GameServer.Program.Start(0);
            m_bRealTime = true;
            StartGame(iPort);
            Assert.False(WorldMapExpansionManager.Get.IsZoneUnlocked(1));
            Assert.Equal(1, LevelManager.Get.GetLevel("xp", false));

            // A tap past the map's edge finds no zone; the tap on the zone opens its menu.
            StartPastTheTutorial();
            Type("tap 100 100", "frames 5", ExpandZone, "frames 30");
            int iExpanded = m_pLog.GetStringBuilder().Length;
            Type("press SlicedButton Asset_Button_Expand_Normal", "frames 60");

            Assert.True(WorldMapExpansionManager.Get.IsZoneUnlocked(1));
            Assert.Equal(0, ResourceManager.Get.GetResourceCount("sc"));
            Assert.Equal(10, ResourceManager.Get.GetResourceCount("xp"));
            Assert.Equal(2, LevelManager.Get.GetLevel("xp", false));
            // The level bar reads the 10 xp and the 20 to level 3, and so on the next start.
            Assert.Matches("LevelBar_Root/Font_Default: 10\n[\\s\\S]*LevelBar_Root/Font_Default: 20\n", Type("texts LevelBar_Root"));
            WaitFor(() => LogSince(iExpanded).Contains("setGameState -> 0"));
            StartGame(iPort);
            Assert.Matches("LevelBar_Root/Font_Default: 10\n[\\s\\S]*LevelBar_Root/Font_Default: 20\n", Type("frames 60", Splash, "frames 60", "texts LevelBar_Root"));
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }

        [Fact]
        public void ABushIsClearedWithAnAxeDraggedOntoIt()
        {
            StartGame();
            long lSC = ResourceManager.Get.GetResourceCount("sc");
            long lAxes = ResourceManager.Get.GetResourceCount("Axe");

            // A tap on the bush at (2, 20) opens its menu; its axe is carried over the bush (its
            // menu sees the drag at the step before the touch lifts).
            StartPastTheTutorial();
            Type("tap 64 344", "frames 30", "drag Button Axe_Icon 0 -818", "frames 60");

            Assert.Null(WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(new Vector2i(2, 20)));
            Assert.Equal(lAxes - 1, ResourceManager.Get.GetResourceCount("Axe"));
            Assert.Equal(lSC + 20, ResourceManager.Get.GetResourceCount("sc"));
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }

        // A resource whose levels have one requirement row has its next levels extrapolated: 10
        // to level 1, 30 to level 2 and 60 to level 3.
        [Fact]
        public void LevelsPastASingleRequirementRowAreExtrapolated()
        {
            LevelRequirementsManager pLevels = new LevelRequirementsManager();
            pLevels.Initialize(new Dictionary<string, List<Dictionary<string, string>>>
            {
                { "Default", new List<Dictionary<string, string>>
                    {
                        new Dictionary<string, string> { { "Resource Code", "xp" }, { "Resource Required", "10" } },
                        new Dictionary<string, string> { { "Resource Code", "sc" }, { "Resource Required", "10" } },
                    } },
            });
            Assert.Equal(60, pLevels.GetExperienceRequiredForLevel(3, "xp"));
            Assert.Equal(2, pLevels.GetLevelForExperience(35, "sc"));
        }

        // A structure's times of day are kept with its art, to be read by its schedule.
        [Fact]
        public void AStructuresTimesOfDayAreKeptWithItsArt()
        {
            new Game.WorldObjectFactory();
            Proto.Structure.StructureData pData = new Proto.Structure.StructureData { TextureSize4X = new Proto.Structure.Vec2(), GridSize = new Proto.Structure.Vec2(), SnapSize = new Proto.Structure.Vec2() };
            pData.TimesOfDay.Add(new Proto.Structure.TimeOfDay { TimeID = "Dusk", EarliestTime = "18:00:00", LatestTime = "18:00:00" });
            WorldObjectArtSpec pArtSpec = new WorldObjectArtSpec(pData, "House_01");
            Assert.Equal(18 * 60 * 60, pArtSpec.TimeIntervalCollection.GetRandomTime("Dusk", new Dictionary<string, int>()));
        }

        // A house from the vault on (12, 4), its build time passed on the game's clock and the
        // player's tap on it that finishes it, then a tap on empty ground.
        private void BuildHouse()
        {
            StartPastTheTutorial();
            Type(Vault, "frames 30", FirstCard, Cell_14_6, "frames 5", Confirm, "frames 10", Ground, "frames 5");
            TimeManager.Get.AdvanceDebugTimeOffset(61);
            Type("frames 10", House, "frames 30", Ground, "frames 5");
            Assert.True((WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(new Vector2i(12, 4)) as BuildingObject).IsConstructed());
        }
    }
}
