using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Dalvatia;
using RALREVAN;
using RALREVAN.TK2D;
using UnityEngine;
using Xunit;
using BoardGamePresentation = Dalvatia.BoardGamePresentation;
using BoardManager = Dalvatia.BoardManager;
using DiceRollManager = Dalvatia.DiceRollManager;

namespace Tests.Board
{
    /// <summary>
    /// The board game as the player plays it: the program's scene starts a new game (offline, past the
    /// tap to continue), a turn begins where the game begins it (the roll click) and each menu the
    /// turn opens is tapped as the player taps it. The board is the one the data ships.
    /// </summary>
    public class BoardTests : IDisposable
    {
        private readonly string m_strFolder = Path.Combine(Path.GetTempPath(), "BoardTests_" + Guid.NewGuid().ToString("N"));
        private readonly TextWriter m_pConsole = Console.Out;
        private readonly StringWriter m_pLog = new StringWriter();
        private readonly List<string> m_lst_strMenusTapped = new List<string>();
        private int m_iCheckLogFrom = int.MaxValue;

        public BoardTests()
        {
            Console.SetOut(m_pLog);
            Directory.CreateDirectory(m_strFolder);
            Application.persistentDataPath = m_strFolder;
            HostLoop.LoadScene("Main", () =>
            {
                Host.Scene.Build();
                Game.AppFlow pAppFlow = UnityEngine.Object.FindObjectsOfType<Game.AppFlow>()[0];
                pAppFlow.DebugOptions_Base.GetComponent<RALREVAN.DebugOptions>().OfflineMode = true;
                pAppFlow.DebugOptions_TK2D.GetComponent<RALREVAN.TK2D.DebugOptions>().SkipTapToContinue = true;
            });
            Frames(() => RALREVAN.GameLogic.Get != null && !RALREVAN.GameLogic.Get.IsInitializing);
            // From here on the board is played: what goes wrong in a frame is logged, and nothing may.
            m_iCheckLogFrom = m_pLog.ToString().Length;
        }

        public void Dispose()
        {
            Console.SetOut(m_pConsole);
            m_pConsole.Write(m_pLog.ToString());
            HostLoop.ClearScene();
            Directory.Delete(m_strFolder, true);
        }

        // Job: the day's roll moves the token as many tiles as the dice show.
        [Fact]
        public void TheDaysRollMovesTheTokenByTheDice()
        {
            Assert.Equal("Go", BoardManager.Get.GetBoardTileID(BoardManager.Get.GetCurrentBoardTileIndex()));
            Assert.True(DiceRollManager.Get.IsRollReady());

            PlayTurn("1", "3");

            Assert.Equal(4, DiceManager.Get.GetValueOfCurrentRoll());
            Assert.Equal(4, BoardManager.Get.GetCurrentBoardTileIndex());
            Assert.True(BoardManager.Get.IsOnJustVisiting());
            Assert.Equal(1, BoardManager.Get.TotalMovesEver);
            // The day's roll is spent.
            Assert.False(DiceRollManager.Get.IsRollReady());
        }

        private void PlayTurn(params string[] ary_strDice)
        {
            BoardGamePresentation.Get.Debug_ForceRoll(ary_strDice);
            bool bDone = false;
            RALREVANEngine.Get.StartCoroutine(Then(Game.MenuClickHandler.Get.Handle_Click_InGame_Roll(), () => bDone = true));
            Frames(() =>
            {
                TapOpenMenus();
                return bDone;
            });
        }

        // The player taps each board menu that stands open.
        private void TapOpenMenus()
        {
            Tap(Menu_PropertyTile.Get);
            Tap(Menu_GOTile.Get);
            Tap(Menu_GoToJailTile.Get);
            Tap(Menu_SimpleBoardTile.Get);
            Tap(Menu_RailroadTile.Get);
            Tap(Menu_BoardTileReward.Get);
        }

        private void Tap(Menu_Base pMenu)
        {
            if (pMenu == null || !pMenu.Showing)
                return;
            Button pInterceptor = (Button)typeof(Menu_Base).GetField("m_pButton_TouchInterceptor", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pMenu);
            if (pInterceptor != null && tk2dUIManager.Press(pInterceptor.GetComponent<tk2dUIItem>()))
                m_lst_strMenusTapped.Add(pMenu.GetType().Name);
        }

        // Frames of a thirtieth of a second; the dice play back in real time meanwhile.
        private void Frames(Func<bool> fnDone)
        {
            System.Diagnostics.Stopwatch pClock = System.Diagnostics.Stopwatch.StartNew();
            while (!fnDone())
            {
                Assert.True(pClock.Elapsed.TotalSeconds < 30, "Still waiting after 30 seconds");
                HostLoop.Step(1.0f / 30.0f);
                string strLog = m_pLog.ToString();
                int iError = m_iCheckLogFrom < strLog.Length ? strLog.IndexOf("Error: ", m_iCheckLogFrom, StringComparison.Ordinal) : -1;
                Assert.True(iError < 0, iError < 0 ? null : strLog.Substring(iError, Math.Min(3000, strLog.Length - iError)));
            }
        }

        private static IEnumerator Then(IEnumerator pRoutine, Action fnDone)
        {
            yield return RALREVANEngine.Get.StartCoroutine(pRoutine);
            fnDone();
        }
    }
}
