using System.IO;
using RALREVAN;
using Tests.Start;
using Tests.WB;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Social
{
    /// <summary>
    /// The computer-run town's visit after another town's, against the server stand-in listening
    /// in this process: a first player puts up a sale through the start program; a second, in the
    /// game brought up in this process, visits the seller from its newsstand, goes home and visits
    /// the computer-run town from the social menu's friends (its first entry).
    /// </summary>
    public class NPCTownTests : GameTest
    {
        private const string TheList = "press TK2D/Parent Object/Menu Social/Scale Parent/Position Offset Parent/Position Parent/ScrollableMenu/ScrollableArea ScrollableArea/Background";

        public NPCTownTests(ITestOutputHelper pOutput) : base(pOutput)
        {
        }

        // Job: the computer-run town's visiting HUD shows its own coins (its data holds none),
        // not those of the town visited before it.
        [Fact]
        public void TheComputerRunTownShowsItsOwnCoinsAfterAnotherTownsVisit()
        {
            Tests.Visit.TownsTest.LoadServer(nameof(NPCTownTests), out int iPort);
            string strSeller = Path.Combine(m_strFolder, "Seller");
            StartTests.CopyResources(strSeller, iPort);
            StartTests.RunProgram(strSeller, Path.Combine(strSeller, "PersistentData"), [.. Tests.Visit.TownsTest.NewTown, .. Tests.Visit.TownsTest.PutUpASale, "quit"]);

            // The server's answers come in real time.
            StartGame(iPort);
            m_bRealTime = true;
            Type("frames 300", "press TouchBlocker");
            WaitFor(() => UnityEngine.GameObject.Find("Director User Input Waiting") != null, 2000);
            Type([.. Tests.WB.CityJobsTests.SkipTutorial, "tap 512 456", "frames 10", "press Button Asset_ButtonUnlock", "frames 90", "tap 512 456", "frames 10", "tap 512 456", "frames 30",
                "press SlicedButton Asset_Listing_Entry"]);
            WaitFor(() => !RALREVAN.WB.GameLogic.Get.IsInHomeWorld() && !RALREVAN.WB.GameLogic.Get.IsInNPCWorld() && Game.HUD_Visiting.Get.Showing && !Game.Menu_Loading.Get.Showing, 2000);
            Assert.True(ResourceManager.Get.GetResourceCount("sc") > 0);

            Type("press SlicedButton Asset_Button_Close_Normal", "frames 10", "press Button Asset_Home_Normal");
            WaitFor(() => RALREVAN.WB.GameLogic.Get.IsInHomeWorld() && Game.HUD.Get.Showing && !Game.Menu_Loading.Get.Showing, 2000);
            Type("press Button Asset_Button_MainMenu_Normal", "frames 30", "press SlicedButton Asset_Button_Social_Normal", "frames 60", TheList);
            WaitFor(() => RALREVAN.WB.GameLogic.Get.IsInNPCWorld() && Game.HUD_Visiting.Get.Showing && !Game.Menu_Loading.Get.Showing, 2000);

            Assert.Equal(0, ResourceManager.Get.GetResourceCount("sc"));
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }
    }
}
