extern alias GameServer;
using Dalvatia;
using RALREVAN;
using Tests.WB;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Server
{
    /// <summary>
    /// The start program's scene online, against the server stand-in listening in this process on
    /// a free port: a new player's first start signs up and saves, and a second start on the same
    /// data folder signs that user in and loads the save.
    /// </summary>
    public class ServerTests : GameTest
    {
        public ServerTests(ITestOutputHelper pOutput) : base(pOutput)
        {
        }

        [Fact]
        public void TheProgramSignsUpSavesAndOnItsSecondStartLoadsTheSave()
        {
            int iPort = GameServer::GameServer.Program.Start(0);
            // The frames last their time, as the program's do: the dice play back in real time.
            m_bRealTime = true;

            // First start: the new user is signed up; the player taps to continue and rolls from
            // the HUD (the dice show 1 and 3), which moves the token to Just Visiting, and taps its
            // card, which pays its coins.
            StartGame(iPort);
            Assert.Contains("createUser -> 0", m_pLog.ToString());
            long iCoins = ResourceManager.Get.GetResourceCount("sc");
            BoardGamePresentation.Get.Debug_ForceRoll(new[] { "1", "3" });
            string strFirst = Type("frames 60", "press TouchBlocker", "frames 60", "press Button Asset_Button_Roll_Normal", "frames 150");
            int iPaid = m_pLog.GetStringBuilder().Length;
            strFirst += Type("press JustVisiting/Scale Parent/Position Offset Parent/Position Parent/SlicedButton Asset_Background");
            // The save that follows is on the server once it answers.
            WaitFor(() => LogSince(iPaid).Contains("setGameState -> 0"));
            Assert.Equal(4, BoardManager.Get.GetCurrentBoardTileIndex());
            Assert.Equal(iCoins + 10, ResourceManager.Get.GetResourceCount("sc"));
            Assert.Contains("setGameState -> 0", strFirst);

            // Second start: the kept id signs the same user in and the save brings the coins and
            // the board tile back.
            int iSecond = m_pLog.ToString().Length;
            StartGame(iPort);
            string strSecond = m_pLog.ToString().Substring(iSecond);
            Assert.Contains("authenticate -> 0", strSecond);
            Assert.Contains("getGameState -> 0", strSecond);
            Assert.DoesNotContain("createUser", strSecond);
            Assert.Equal(4, BoardManager.Get.GetCurrentBoardTileIndex());
            Assert.Equal(iCoins + 10, ResourceManager.Get.GetResourceCount("sc"));
        }
    }
}
