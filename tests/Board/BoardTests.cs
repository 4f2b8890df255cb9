using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Dalvatia;
using RALREVAN;
using RALREVAN.TK2D;
using UnityEngine;
using Google.Protobuf;
using Xunit;
using BoardGamePresentation = Dalvatia.BoardGamePresentation;
using BoardManager = Dalvatia.BoardManager;
using DiceRollManager = Dalvatia.DiceRollManager;

namespace Tests.Board
{
    /// <summary>
    /// The program's scene with a new game started in it (offline, past the tap to continue), once
    /// for the board's tests: the game's statics stand for one start a process.
    /// </summary>
    public sealed class BoardGame : IDisposable
    {
        private readonly string m_strFolder = Path.Combine(Path.GetTempPath(), "BoardTests_" + Guid.NewGuid().ToString("N"));
        private readonly TextWriter m_pConsole = Console.Out;

        public readonly StringWriter Log = new StringWriter();

        public BoardGame()
        {
            Console.SetOut(Log);
            Directory.CreateDirectory(m_strFolder);
            Application.persistentDataPath = m_strFolder;
            HostLoop.LoadScene("Main", () =>
            {
                Host.Scene.Build();
                Game.AppFlow pAppFlow = UnityEngine.Object.FindObjectsOfType<Game.AppFlow>()[0];
                pAppFlow.DebugOptions_Base.GetComponent<RALREVAN.DebugOptions>().OfflineMode = true;
                pAppFlow.DebugOptions_TK2D.GetComponent<RALREVAN.TK2D.DebugOptions>().SkipTapToContinue = true;
            });
            System.Diagnostics.Stopwatch pClock = System.Diagnostics.Stopwatch.StartNew();
            while (!(Game.GameLogic.Get != null && !Game.GameLogic.Get.IsInitializing) && pClock.Elapsed.TotalSeconds < 20)
                HostLoop.Step(1.0f / 30.0f);
        }

        public void Dispose()
        {
            Console.SetOut(m_pConsole);
            m_pConsole.Write(Log.ToString());
            HostLoop.ClearScene();
            Directory.Delete(m_strFolder, true);
        }
    }

    /// <summary>
    /// The board game as the player plays it: a turn begins where the game begins it (the roll
    /// click) and each menu the turn opens is tapped as the player taps it. The board is the one the
    /// data ships. Each test puts the token on its tile with the day's roll ready through the
    /// game's own restore, so the tests stand in any order.
    /// </summary>
    public class BoardTests : IClassFixture<BoardGame>
    {
        private readonly StringWriter m_pLog;
        private readonly List<string> m_lst_strMenusTapped = new List<string>();
        private readonly int m_iCheckLogFrom;
        // Whether the player buys the roll that the purchase menu offers.
        private bool m_bBuyRoll;
        // The chance card's rewards as the turn's state holds them when the card is dealt.
        private List<ResourceCollection> m_lst_pChanceRewards;

        public BoardTests(BoardGame pGame)
        {
            m_pLog = pGame.Log;
            Assert.True(Game.GameLogic.Get != null && !Game.GameLogic.Get.IsInitializing, "The game did not start:\n" + m_pLog);
            // A turn an earlier test left unfinished ends as the game ends it on shutdown.
            BoardGamePresentation.Get.Destroy();
            RestoreBoard();
            // From here on the board is played: what goes wrong in a frame is logged, and nothing may.
            m_iCheckLogFrom = m_pLog.ToString().Length;
        }

        // The token on Go, no move made yet and the day's roll ready (no day of a last roll), as a
        // restored game has them.
        private static void RestoreBoard()
        {
            Game.GameContextData pContext = new Game.GameContextData();
            pContext.BoardManagerData = new BoardManager_MonopolyData().ToByteString();
            using (MemoryStream pStream = new MemoryStream())
            {
                CodedOutputStream pOutput = new CodedOutputStream(pStream);
                pOutput.WriteTag(1, WireFormat.WireType.Varint);
                pOutput.WriteInt32(-1);
                pOutput.Flush();
                pContext.DiceRollManagerData = ByteString.CopyFrom(pStream.ToArray());
            }
            BoardManager.Get.ReadFromRestoreCode(pContext, 0);
            DiceRollManager.Get.ReadFromRestoreCode(pContext, 0);
        }

        // Job: a tap on the board building in the town starts the day's roll, which moves the
        // token as many tiles as the dice show.
        [Fact]
        public void TheDaysRollStartedFromTheBoardBuildingMovesTheTokenByTheDice()
        {
            Assert.Equal("Go", BoardManager.Get.GetBoardTileID(BoardManager.Get.GetCurrentBoardTileIndex()));
            Assert.True(DiceRollManager.Get.IsRollReady());
            long iCoins = ResourceManager.Get.GetResourceCount("sc");

            BoardGamePresentation.Get.Debug_ForceRoll(new[] { "1", "3" });
            RALREVAN.WB.BuildingObject pBoard = RALREVAN.WB.WorldObjectOrganizer.Get.Buildings.Find(pBuilding => pBuilding.Spec.UniqueWorldObjectID == "DiceRoll_01");
            TapTheWorldAt(RALREVAN.WB2D.WorldView.Get.GetScreenPositionFromGridLocation(RALREVAN.WB.GameUtility.GetWorldObjectCenterGridPosition(pBoard)));
            Frames(() =>
            {
                TapOpenMenus();
                return BoardManager.Get.TotalMovesEver == 1 && ResourceManager.Get.GetResourceCount("sc") == iCoins + 10;
            });

            Assert.Equal(4, DiceManager.Get.GetValueOfCurrentRoll());
            Assert.Equal(4, BoardManager.Get.GetCurrentBoardTileIndex());
            Assert.True(BoardManager.Get.IsOnJustVisiting());
            // The day's roll is spent.
            Assert.False(DiceRollManager.Get.IsRollReady());
        }

        // Job: landing on a property tile shows its deed and pays the property's reward, which grows
        // with the houses and hotel of its progression that the town holds.
        [Fact]
        public void APropertyLandedOnPaysItsReward()
        {
            long iCoins = ResourceManager.Get.GetResourceCount("sc");

            PlayTurn("1", "2");

            Assert.True(BoardManager.Get.IsOnPropertyTile());
            Assert.Equal("Prop_BmRt_2", BoardManager.Get.GetBoardTileID(BoardManager.Get.GetCurrentBoardTileIndex()));
            Assert.Contains("Menu_PropertyTile", m_lst_strMenusTapped);
            // The data's reward: 50, and 25 a house and 100 a hotel of the property's progression
            // built in the town.
            BoardManager.PropertyTileInfo pInfo = BoardManager.Get.GetPropertyTileInfo(3);
            WaitForCoins(iCoins + 50 + 25 * pInfo.NumHouses + 100 * pInfo.NumHotels);
        }

        // Job: once the day's roll is spent, a roll is bought for the hurry cost; the roll that goes
        // past Go stops there for Go's reward, then goes on around the board.
        [Fact]
        public void ABoughtRollPastGoPaysGosRewardAndWrapsAroundTheBoard()
        {
            PlayTurn("3", "4");
            Assert.Equal(7, BoardManager.Get.GetCurrentBoardTileIndex());
            long iCoins = ResourceManager.Get.GetResourceCount("sc");
            long iCash = ResourceManager.Get.GetResourceCount("hc");

            m_bBuyRoll = true;
            PlayTurn("2", "4");

            Assert.Equal(iCash - 5, ResourceManager.Get.GetResourceCount("hc"));
            Assert.Contains("Menu_GOTile", m_lst_strMenusTapped);
            // 7 + 6 on a board of 10 tiles.
            Assert.Equal(3, BoardManager.Get.GetCurrentBoardTileIndex());
            // The stop at Go is a move of its own.
            Assert.Equal(3, BoardManager.Get.TotalMovesEver);
            // Go's 200 and the property's reward.
            BoardManager.PropertyTileInfo pInfo = BoardManager.Get.GetPropertyTileInfo(3);
            WaitForCoins(iCoins + 200 + 50 + 25 * pInfo.NumHouses + 100 * pInfo.NumHotels);
        }

        // Rule: without the hurry cost no roll is bought: the store opens and the token stays.
        [Fact]
        public void WithoutTheHurryCostNoRollIsBought()
        {
            PlayTurn("3", "4");
            long iCash = ResourceManager.Get.GetResourceCount("hc");
            ResourceManager.Get.ApplyTransaction(new ResourceCollection("hc", -iCash));
            try
            {
                m_bBuyRoll = true;
                PlayTurn("1", "1");

                Assert.Equal(0, ResourceManager.Get.GetResourceCount("hc"));
                Assert.Equal(7, BoardManager.Get.GetCurrentBoardTileIndex());
                Assert.Equal(1, BoardManager.Get.TotalMovesEver);
                Assert.True(Game.Menu_ResourceStore.Get.Showing);
            }
            finally
            {
                Game.Menu_ResourceStore.Get.Close();
                ResourceManager.Get.ApplyTransaction(new ResourceCollection("hc", iCash));
            }
        }

        // Job: the chance tile deals its card: three hidden rewards (the data's bad, fair and good
        // ones, shuffled), kept in the turn's state so that a restart deals the same card. The
        // player scratches a card open by dragging over it, taps its reward, which is paid, and
        // closes the card.
        [Fact]
        public void AChanceTileDealsItsCardAndTheScratchedRewardIsPaid()
        {
            long iCoins = ResourceManager.Get.GetResourceCount("sc");

            PlayTurn("1", "1");

            Assert.True(BoardManager.Get.IsOnChanceTile());
            Assert.Contains("Scratched", m_lst_strMenusTapped);
            Assert.False(Menu_TakeAChance.Get.Showing);
            List<long> lst_iRewards = new List<long>();
            foreach (ResourceCollection pReward in m_lst_pChanceRewards)
                lst_iRewards.Add(pReward.GetResourceCount("sc"));
            // The first card is the one scratched.
            WaitForCoins(iCoins + lst_iRewards[0]);
            lst_iRewards.Sort();
            Assert.Equal(new long[] { 10, 50, 100 }, lst_iRewards);
        }

        // Job: the community chest tile opens the Pick A Chest menu on its background from the
        // runtime bundle, with three rewards (the data's bad, fair and good ones, shuffled) dealt
        // to its chests and kept in the turn's state. The chest the player taps opens, the
        // player taps its reward, which is paid, and closes the menu.
        [Fact]
        public void TheCommunityChestTileDealsItsChests()
        {
            long iCoins = ResourceManager.Get.GetResourceCount("sc");
            BoardGamePresentation.Get.Debug_ForceRoll(new[] { "3", "3" });
            bool bTurnDone = false;
            RALREVANEngine.Get.StartCoroutine(Then(Game.MenuClickHandler.Get.Handle_Click_InGame_Roll(), () => bTurnDone = true));
            try
            {
                Frames(() => Menu_PickAChest.Get != null && Menu_PickAChest.Get.Showing && Field<tk2dSpriteFromTexture>(Menu_PickAChest.Get, typeof(Game.Menu_PickAChest), "m_pSprite_Background") != null);

                Assert.Equal("Chest_1", BoardManager.Get.GetBoardTileID(BoardManager.Get.GetCurrentBoardTileIndex()));
                Assert.True(BoardGamePresentation.Get.IsInPickAChest());
                List<long> lst_iRewards = new List<long>();
                foreach (ResourceCollection pReward in BoardGamePresentation.Get.GetPickAChestState().Rewards)
                    lst_iRewards.Add(pReward.GetResourceCount("sc"));
                long iSecondChestsReward = lst_iRewards[1];
                lst_iRewards.Sort();
                Assert.Equal(new long[] { 20, 60, 120 }, lst_iRewards);

                Menu_PickAChest pMenu = Menu_PickAChest.Get;
                View_DiceRollChest pChest = Field<List<View_DiceRollChest>>(pMenu, typeof(Menu_PickAChest), "m_lst_pChests")[1];
                Press(Field<Button>(pChest, typeof(View_DiceRollChest), "m_pButton"), "Chest");
                Assert.Contains("Chest", m_lst_strMenusTapped);
                Frames(() =>
                {
                    Press(Field<Button>(pMenu, typeof(Menu_PickAChest), "m_pButton_MenuFader"), "Reward");
                    return m_lst_strMenusTapped.Contains("Reward");
                });
                Assert.True(pChest.IsFinishedOpening());
                WaitForCoins(iCoins + iSecondChestsReward);
                Frames(() =>
                {
                    Button pClose;
                    Field<Dictionary<string, Button>>(pMenu, typeof(Menu_Base), "m_dct_strName_to_pButton").TryGetValue("Close", out pClose);
                    Press(pClose, "Close");
                    return bTurnDone;
                });
                Assert.False(pMenu.Showing);
                Assert.False(BoardGamePresentation.Get.IsInPickAChest());
            }
            finally
            {
                if (Menu_PickAChest.Get.Showing)
                    Menu_PickAChest.Get.Close();
            }
        }

        // Job: the Go To Jail tile shows its card and sends the token back to jail, which pays the
        // going-to-jail reward; the next roll leaves jail like any other tile.
        [Fact]
        public void GoToJailSendsTheTokenToJailAndTheNextRollLeavesIt()
        {
            long iCoins = ResourceManager.Get.GetResourceCount("sc");

            PlayTurn("4", "4");

            Assert.Contains("Menu_GoToJailTile", m_lst_strMenusTapped);
            Assert.True(BoardManager.Get.IsOnJustVisiting());
            Assert.Equal(4, BoardManager.Get.GetCurrentBoardTileIndex());
            WaitForCoins(iCoins + 20);

            m_bBuyRoll = true;
            PlayTurn("1", "2");
            Assert.Equal(7, BoardManager.Get.GetCurrentBoardTileIndex());
        }

        // The reward flies to the counter before it counts.
        private void WaitForCoins(long iExpected)
        {
            System.Diagnostics.Stopwatch pClock = System.Diagnostics.Stopwatch.StartNew();
            while (ResourceManager.Get.GetResourceCount("sc") != iExpected && pClock.Elapsed.TotalSeconds < 5)
                Frames(() => true, 1);
            Assert.Equal(iExpected, ResourceManager.Get.GetResourceCount("sc"));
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

        // The player taps each board menu that stands open, and buys the roll offered.
        private void TapOpenMenus()
        {
            if (m_bBuyRoll && Menu_PurchaseRoll.Get.Showing)
            {
                Press(Field<UIButtonWithCost>(Menu_PurchaseRoll.Get, typeof(Menu_PurchaseRoll), "m_pButtonWithCost_PurchaseRoll").ButtonObject, "Menu_PurchaseRoll");
            }
            Tap(Menu_PropertyTile.Get);
            Tap(Menu_GOTile.Get);
            Tap(Menu_GoToJailTile.Get);
            Tap(Menu_SimpleBoardTile.Get);
            Tap(Menu_RailroadTile.Get);
            Tap(Menu_BoardTileReward.Get);
            if (Menu_TakeAChance.Get != null && Menu_TakeAChance.Get.Showing)
                PlayChanceCard();
        }

        // The player scratches the card's first card open by dragging across it, then taps the
        // reward and the close button as each comes up.
        private void PlayChanceCard()
        {
            Menu_TakeAChance pMenu = Menu_TakeAChance.Get;
            if (m_lst_pChanceRewards == null)
                m_lst_pChanceRewards = new List<ResourceCollection>(BoardGamePresentation.Get.GetTakeAChanceState().Rewards);
            Button pCard = Field<Button>(Field<List<View_ScratchableEntry>>(pMenu, typeof(Menu_TakeAChance), "m_lst_pScratchables")[0], typeof(View_ScratchableEntry), "m_pButton");
            if (pCard != null && pCard.GetComponent<BoxCollider>().enabled && tk2dUIManager.Down(pCard.GetComponent<tk2dUIItem>()))
            {
                m_lst_strMenusTapped.Add("Scratched");
                foreach (float fStep in new[] { 2.0f, 2.0f, 2.0f, 2.0f, -2.0f, -2.0f, -2.0f, -2.0f, -2.0f, -2.0f, -2.0f, -2.0f })
                {
                    tk2dUIManager.Move(new Vector2(fStep, 0.0f));
                    Frames(() => true, 1);
                }
                tk2dUIManager.Up();
            }
            Press(Field<Button>(pMenu, typeof(Menu_TakeAChance), "m_pButton_MenuFader"), "Menu_TakeAChance reward");
            Press(Field<Button>(pMenu, typeof(Menu_TakeAChance), "m_pButton_Close"), "Menu_TakeAChance close");
        }

        private void Tap(Menu_Base pMenu)
        {
            if (pMenu != null && pMenu.Showing)
                Press(Field<Button>(pMenu, typeof(Menu_Base), "m_pButton_TouchInterceptor"), pMenu.GetType().Name);
        }

        // A touch reaches a button whose collider is on.
        private void Press(Button pButton, string strTapped)
        {
            if (pButton != null && pButton.GetComponent<BoxCollider>().enabled && tk2dUIManager.Press(pButton.GetComponent<tk2dUIItem>()))
                m_lst_strMenusTapped.Add(strTapped);
        }

        // A touch on the device's screen where the world view shows a point of its screen space
        // (the touch converter's inverse): down in one frame, up in the next.
        private void TapTheWorldAt(Vector2 vViewPosition)
        {
            Vector2 vPixels = RALREVAN.TK2D.TouchableViewTouchLocationConverter.Get.UnconvertSimulatedTouchPosition(vViewPosition);
            Vector2 vScreen = new Vector2(vPixels.x, Screen.height - vPixels.y);
            foreach (TouchPhase ePhase in new[] { TouchPhase.Began, TouchPhase.Ended })
            {
                Input.BeginFrame();
                Input.SetMousePosition(vScreen);
                Input.SetMouseButton(0, ePhase == TouchPhase.Began);
                Input.AddTouch(new Touch { fingerId = 0, position = vScreen, rawPosition = vScreen, phase = ePhase, tapCount = 1 });
                Frames(() => true, 1);
            }
            Input.BeginFrame();
        }

        private static T Field<T>(object pObject, Type pType, string strField)
        {
            return (T)pType.GetField(strField, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pObject);
        }

        // Frames of a thirtieth of a second; the dice play back in real time meanwhile.
        private void Frames(Func<bool> fnDone, int iAtLeast = 0)
        {
            System.Diagnostics.Stopwatch pClock = System.Diagnostics.Stopwatch.StartNew();
            for (int iFrame = 0; iFrame < iAtLeast || !fnDone(); ++iFrame)
            {
                Assert.True(pClock.Elapsed.TotalSeconds < 15, "Still waiting after 15 seconds: " + string.Join(", ", m_lst_strMenusTapped) + "\n" + m_pLog.ToString().Substring(Math.Max(0, m_pLog.ToString().Length - 3000)));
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
