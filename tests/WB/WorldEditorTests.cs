using RALREVAN;
using RALREVAN.WB;
using Xunit;
using Xunit.Abstractions;
using Menu_WorldEditor = Game.Menu_WorldEditor;
using ResourceManager = RALREVAN.ResourceManager;
using StructureGrabber = RALREVAN.WB2D.StructureGrabber;
using Tool_PlaceObject = RALREVAN.WB2D.Tool_PlaceObject;
using ToolManager = RALREVAN.WB2D.ToolManager;
using WorldObjectManager = RALREVAN.WB.WorldObjectManager;

namespace Tests.WB
{
    /// <summary>
    /// The world editor as the player uses it, in the whole game of the start program's scene
    /// (offline): opened from the main menu, its road mode and its surface mode (the grass bought
    /// for 10 sc), a tap on an empty cell and the tool menu's confirm, then its back button; its
    /// move mode, where a house is carried by its grabber among the town's landmarks, or picked up
    /// by a held touch.
    /// </summary>
    public class WorldEditorTests : GameTest
    {
        // The HUD's main menu button and the main menu's world editor button.
        private static readonly string[] Editor = { "press Button Asset_Button_MainMenu_Normal", "frames 30", "press SlicedButton Asset_Button_WorldEditor_Normal", "frames 60" };
        private const string Confirm = "press Button Asset_Button_WorldEditor_Confirm";

        public WorldEditorTests(ITestOutputHelper pOutput) : base(pOutput)
        {
        }

        [Fact]
        public void ARoadTappedOnAnEmptyCellIsLaidAndTheEditorCloses()
        {
            StartGame();
            Vector2i vCell = new Vector2i(16, 4);
            Assert.Null(RoadManager.Get.GetRoadAtLocation(vCell));
            StartPastTheTutorial();
            Type(Editor);
            Assert.True(Menu_WorldEditor.Get.Showing);

            // The road mode's button (by the road it shows) selects the first road of the tuning;
            // a tap on the cell (16, 4) and the confirm lay it.
            Type("press Sprite Asset_Button_WorldEditor_Road", "frames 5", "tap 1024 312", "frames 5", Confirm, "frames 10");

            RoadObject pRoad = RoadManager.Get.GetRoadAtLocation(vCell);
            Assert.Equal("Road", pRoad.Spec.UniqueWorldObjectID_Prefix);

            Type("press Button Asset_Button_WorldEditor_Back", "frames 60");
            Assert.False(Menu_WorldEditor.Get.Showing);
            Assert.Same(pRoad, RoadManager.Get.GetRoadAtLocation(vCell));
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }

        // The editor tints every road view it shows: a crosswalk that a road's view took off is
        // tinted no more. The shipped tuning places no crosswalk; this one lies on the road's
        // origin.
        [Fact]
        public void ARemovedCrosswalkIsNotTintedWithItsRoad()
        {
            StartGame();
            StartPastTheTutorial();
            RALREVAN.WB2D.JSONData.Get.Tuning_WB2D.Crosswalks.NorthPixelOffset_4x = new float[] { 0, 0 };
            RALREVAN.WB2D.RoadView_2D pView = (RALREVAN.WB2D.RoadView_2D)WorldObjectOrganizer.Get.Roads[0].BaseView;
            System.Collections.Generic.List<tk2dSprite> lst_pSprites = new System.Collections.Generic.List<tk2dSprite>(pView.GetParentObject().GetComponentsInChildren<tk2dSprite>(true));
            pView.CreateCrosswalk(SpecConnections.North, false);
            tk2dSprite pCrosswalk = System.Array.Find(pView.GetParentObject().GetComponentsInChildren<tk2dSprite>(true), pSprite => !lst_pSprites.Contains(pSprite));

            pView.RemoveCrosswalk(SpecConnections.North);
            pView.Color = UnityEngine.Color.red;

            Assert.Equal(UnityEngine.Color.white, pCrosswalk.color);
        }

        [Fact]
        public void AGrassBoughtInTheSurfaceModeIsLaidOnACell()
        {
            StartGame();
            Vector2i vCell = new Vector2i(14, 14);
            StartPastTheTutorial();
            Type(Editor);
            long lSC = ResourceManager.Get.GetResourceCount("sc");

            // The surface mode's button (by the grass it shows), the grass of its sub menu bought,
            // then a tap on the cell (14, 14) and the confirm.
            Type("press Sprite Asset_Button_WorldEditor_Grass", "frames 5", "press Button Asset_Button_WorldEditor_Grass", "frames 30",
                 "tap 640 440", "frames 5", Confirm, "frames 10");

            Assert.Equal(lSC - 10, ResourceManager.Get.GetResourceCount("sc"));
            Assert.Equal("Grass", WorldSurfaceManager.Get.GetSurfaceAtGridLocation(vCell).Spec.ID);
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }

        [Fact]
        public void AHouseIsCarriedByItsGrabberInTheMoveModeAndTheEditorCloses()
        {
            StartGame();
            // A house from the vault on (12, 4), then the editor, which opens in its move mode with
            // every building's grabber shown, the landmarks' too.
            StartPastTheTutorial();
            Type(CityJobsTests.Vault, "frames 30", CityJobsTests.FirstCard, CityJobsTests.Cell_14_6, "frames 5", CityJobsTests.Confirm, "frames 10", CityJobsTests.OpenGround, "frames 5");
            Type(Editor);
            Assert.True(StructureGrabber.Get.IsCategoryOn(0));
            Assert.NotEmpty(WorldObjectOrganizer.Get.Buildings_Landmarks);

            // The house's grabber, at its corner (16, 4), held and carried four cells on: the house
            // is set down on (16, 4) as the touch lifts.
            Type("hold 1024 296 128 80", "frames 5");
            Assert.Null(WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(new Vector2i(12, 4)));
            Assert.Equal("House_01", (WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(new Vector2i(16, 4)) as BuildingObject).Spec.UniqueWorldObjectID);

            Type("press Button Asset_Button_WorldEditor_Back", "frames 60");
            Assert.False(Menu_WorldEditor.Get.Showing);
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }

        [Fact]
        public void AHouseHeldInTheMoveModeIsPickedUpThoughTheFingerCreepsAShortWay()
        {
            StartGame();
            StartPastTheTutorial();
            Type(CityJobsTests.Vault, "frames 30", CityJobsTests.FirstCard, CityJobsTests.Cell_14_6, "frames 5", CityJobsTests.Confirm, "frames 10", CityJobsTests.OpenGround, "frames 5");
            Type(Editor);

            // Held on the house's body at (12, 4), away from its grabber, while the finger creeps
            // 16 px in ten moves: each move counts its own step, which stays under the 20 px that
            // cancel the hold, so the house goes into the place tool.
            Type("hold 896 296 0 16", "frames 5");
            Assert.True(ToolManager.Get.IsToolActive<Tool_PlaceObject>());
            Assert.True(ToolManager.Get.GetTool<Tool_PlaceObject>().IsMovingPreExistingObject());
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }
    }
}
