extern alias GameServer;
using System;
using System.Text.RegularExpressions;
using Tests.WB;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Account
{
    /// <summary>
    /// The world recovery's choice of towns in the start program's scene, in this process against
    /// the server stand-in, where the menu's shown text can be read.
    /// </summary>
    public class RecoveryMenuTests : GameTest
    {
        public RecoveryMenuTests(ITestOutputHelper pOutput) : base(pOutput)
        {
        }

        // Job: the player enters the town's recovery code (the server prints it at sign-in); the
        // menu that offers the current town and the recovered one shows the current town's last
        // play as now.
        [Fact]
        public void TheChoiceOfTownsShowsTodayForTheCurrentTown()
        {
            m_bRealTime = true;
            StartGame(GameServer::GameServer.Program.Start(0));
            Type("frames 60", "press TouchBlocker", "frames 60");
            string strCode = Regex.Match(m_pLog.ToString(), "town recovery code ([^)]+)\\)").Groups[1].Value;
            Type("press Button Asset_Button_MainMenu_Normal", "frames 30", "press SlicedButton Asset_Button_Settings_Normal", "frames 30",
                 "press SlicedButton Asset_Button_WorldRecovery_Normal", "frames 30", "press SlicedButton Asset_Button_WorldRecovery_Code_Normal", "frames 10",
                 "type " + strCode);
            WaitFor(() => RALREVAN.WB.Menu_ResolveMultipleWorlds.Get.Showing);

            string strShown = RALREVAN.WB.Menu_ResolveMultipleWorlds.Get.GetText("Text_LastPlayedTime_1").GetText();
            Assert.StartsWith(DateTime.Now.ToString("yyyy-MM-dd "), strShown);
        }
    }
}
