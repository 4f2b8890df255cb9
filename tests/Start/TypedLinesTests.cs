using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Start
{
    /// <summary>
    /// The start program's typed lines that reach past a plain press: a held world touch, a
    /// button whose collider the game switched off, and same-named buttons told apart by the
    /// numbers `items` gives them; in the game brought up in this process from the shipped data.
    /// </summary>
    public class TypedLinesTests : Tests.WB.GameTest
    {
        public TypedLinesTests(ITestOutputHelper pOutput) : base(pOutput)
        {
        }

        // Job: a finger held on the ground and moved pans the view with it.
        [Fact]
        public void AHeldTouchOnTheGroundPansTheView()
        {
            StartGame();
            StartPastTheTutorial();
            Vector2 vBefore = RALREVAN.WB2D.WorldView.Get.GetScreenPositionFromGridLocation(Vector2.zero);

            Type("hold 200 650 128 0", "frames 5");

            Vector2 vMoved = RALREVAN.WB2D.WorldView.Get.GetScreenPositionFromGridLocation(Vector2.zero) - vBefore;
            Assert.Equal(128.0f, vMoved.x, 2);
            Assert.Equal(0.0f, vMoved.y, 2);
        }

        // Job: while the world editor is open the HUD fades out with its colliders off, and its
        // main button opens no main menu over the editor.
        [Fact]
        public void TheHUDsFadedMainButtonTakesNoPressWhileTheWorldEditorIsOpen()
        {
            StartGame();
            Type("press TouchBlocker", "frames 60", "press Button Asset_Button_MainMenu_Normal", "frames 30",
                "press SlicedButton Asset_Button_WorldEditor_Normal", "frames 60");
            Assert.True(Game.Menu_WorldEditor.Get.Showing);

            string strOutput = Type("items", "press Button Asset_Button_MainMenu_Normal", "frames 30");

            Assert.DoesNotContain("Button Asset_Button_MainMenu_Normal\n", strOutput.Substring(0, strOutput.IndexOf("> press", System.StringComparison.Ordinal)));
            Assert.Contains("Button Asset_Button_MainMenu_Normal (took no press)\n", strOutput);
            Assert.False(Game.Menu_Main.Get.Showing);
            Assert.True(Game.Menu_WorldEditor.Get.Showing);
        }

        // Job: a tap on the town while the main menu is open goes to the menu's touch interceptor,
        // which closes the menu: the house being built under it opens no menu, the next tap does.
        [Fact]
        public void ATapOnTheTownUnderTheMainMenuOnlyClosesTheMenu()
        {
            StartGame();
            StartPastTheTutorial();
            Type(Tests.WB.CityJobsTests.Vault, "frames 30", Tests.WB.CityJobsTests.FirstCard, Tests.WB.CityJobsTests.House, "frames 5",
                Tests.WB.CityJobsTests.Confirm, "frames 10", Tests.WB.CityJobsTests.OpenGround, "frames 5", "press Button Asset_Button_MainMenu_Normal", "frames 30");
            Assert.True(Game.Menu_Main.Get.Showing);

            Assert.DoesNotContain("Menu Context Building Hurry", Type(Tests.WB.CityJobsTests.House, "frames 30", "items"));
            Assert.False(Game.Menu_Main.Get.Showing);
            Assert.Contains("Menu Context Building Hurry", Type(Tests.WB.CityJobsTests.House, "frames 30", "items"));
        }

        // Job: in the world editor, the road mode (the third of its same-named buttons, picked by
        // its number) and a held touch dragged from cell (16, 4) to (16, 7) lay a road along the
        // drag once the tool menu's confirm (its first button) is pressed.
        [Fact]
        public void ARoadDraggedInTheWorldEditorIsLaidAlongTheDrag()
        {
            StartGame();
            StartPastTheTutorial();
            string strEditor = Type("press Button Asset_Button_MainMenu_Normal", "frames 30",
                "press SlicedButton Asset_Button_WorldEditor_Normal", "frames 60", "items");
            string strTool = Type("press " + Numbers(strEditor, "Menu World Editor")[2], "frames 5", "hold 1024 296 -96 48", "frames 5", "items");
            Type("press " + Numbers(strTool, "World Editor Tool Menu")[0], "frames 10");

            for (int y = 4; y <= 7; ++y)
                Assert.NotNull(RALREVAN.WB.RoadManager.Get.GetRoadAtLocation(new RALREVAN.Vector2i(16, y)));
            Assert.Null(RALREVAN.WB.RoadManager.Get.GetRoadAtLocation(new RALREVAN.Vector2i(15, 4)));
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }

        // The numbers that `items` gave the items of a menu, in its order.
        private static string[] Numbers(string strListing, string strMenu)
        {
            MatchCollection lst_pMatches = Regex.Matches(strListing, "> ([0-9]+) TK2D/Parent Object/" + strMenu + "/Scale Parent/Position Offset Parent/Position Parent/[^/\n]+\n");
            string[] ary_strNumbers = new string[lst_pMatches.Count];
            for (int i = 0; i < lst_pMatches.Count; ++i)
                ary_strNumbers[i] = lst_pMatches[i].Groups[1].Value;
            return ary_strNumbers;
        }
    }
}
