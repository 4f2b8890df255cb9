using RALREVAN;
using RALREVAN.WB;
using Xunit;
using Xunit.Abstractions;
using Menu_WorldEditor = Game.Menu_WorldEditor;
using ResourceManager = RALREVAN.ResourceManager;

namespace Tests.WB
{
    /// <summary>
    /// The world editor as the player uses it, in the whole game of the start program's scene
    /// (offline): opened from the main menu, its road mode and its surface mode (the grass bought
    /// for 10 sc), a tap on an empty cell and the tool menu's confirm, then its back button.
    /// </summary>
    public class WorldEditorTests : GameTest
    {
        // Past the splash, the HUD's main menu button and the main menu's world editor button.
        private static readonly string[] Editor = { "press TouchBlocker", "frames 60", "press Button Asset_Button_MainMenu_Normal", "frames 30", "press SlicedButton Asset_Button_WorldEditor_Normal", "frames 60" };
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

        [Fact]
        public void AGrassBoughtInTheSurfaceModeIsLaidOnACell()
        {
            StartGame();
            Vector2i vCell = new Vector2i(14, 14);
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
    }
}
