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
            StartTests.RunProgram(strSeller, Path.Combine(strSeller, "PersistentData"), ["frames 300", "press TouchBlocker", "frames 150", .. Tests.WB.CityJobsTests.SkipTutorial,
                "tap 384 392", "frames 10", "press Button Asset_ButtonUnlock", "frames 90", "tap 384 392", "frames 10", "tap 384 392", "frames 10",
                "press TK2D/Parent Object/Menu PlayerMarket Storefront/Scale Parent/Position Offset Parent/Position Parent/ScrollableMenu/ScrollableArea ScrollableArea/Background", "frames 10",
                "press TK2D/Parent Object/Menu PlayerMarket CreateSale/Scale Parent/Position Offset Parent/Position Parent/ScrollableMenu/ScrollableArea ScrollableArea/Background", "frames 5",
                "press SlicedButton Asset_Button_CreateSale", "frames 30", "quit"]);

            // The server's answers come in real time.
            StartGame(iPort);
            m_bRealTime = true;
            Type("frames 300", "press TouchBlocker");
            WaitUntil(() => !Game.GameLogic.Get.IsInitializing);
            Type([.. Tests.WB.CityJobsTests.SkipTutorial, "tap 512 456", "frames 10", "press Button Asset_ButtonUnlock", "frames 90", "tap 512 456", "frames 10", "tap 512 456", "frames 30",
                "press SlicedButton Asset_Listing_Entry"]);
            WaitUntil(() => !RALREVAN.WB.GameLogic.Get.IsInHomeWorld() && !RALREVAN.WB.GameLogic.Get.IsInNPCWorld() && Game.HUD_Visiting.Get.Showing && !Game.Menu_Loading.Get.Showing);
            Assert.True(ResourceManager.Get.GetResourceCount("sc") > 0);

            Type("press SlicedButton Asset_Button_Close_Normal", "frames 10", "press Button Asset_Home_Normal");
            WaitUntil(() => RALREVAN.WB.GameLogic.Get.IsInHomeWorld() && Game.HUD.Get.Showing && !Game.Menu_Loading.Get.Showing);
            Type("press Button Asset_Button_MainMenu_Normal", "frames 30", "press SlicedButton Asset_Button_Social_Normal", "frames 60", TheList);
            WaitUntil(() => RALREVAN.WB.GameLogic.Get.IsInNPCWorld() && Game.HUD_Visiting.Get.Showing && !Game.Menu_Loading.Get.Showing);

            Assert.Equal(0, ResourceManager.Get.GetResourceCount("sc"));
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }

        // A few frames at a time until the condition holds (the loading screen gone, where it is
        // waited on), with a generous cap.
        private void WaitUntil(System.Func<bool> pCondition)
        {
            for (int i = 0; i < 200 && !pCondition(); ++i)
                Type("frames 10");
            Assert.True(pCondition(), m_pLog.ToString());
        }
    }
}
