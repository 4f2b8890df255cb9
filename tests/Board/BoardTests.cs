using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;
using Dalvatia;
using RALREVAN;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using BoardGamePresentation = Dalvatia.BoardGamePresentation;
using BoardManager = Dalvatia.BoardManager;
using DiceRollManager = Dalvatia.DiceRollManager;
using CumulativeFreeParkingManager = Dalvatia.CumulativeFreeParkingManager;

namespace Tests.Board
{
    /// <summary>
    /// The board game as a new player plays it from the shipped data, in the start program's scene
    /// (offline): each turn starts from the player's press of the HUD's roll button or tap on the
    /// board building, typed as the program takes it, and each menu the turn opens is pressed as
    /// the player presses it. The dice are forced, and the clock moved on, with lines typed into the
    /// developer command line (the program's --command-line and `command` lines). The shipped board:
    /// Go, a property, chance, a property, just visiting, a railroad, the community chest, the
    /// electric company, go to jail, free parking and income tax; 1000 sc and 10 hc to start with,
    /// a bought roll for 5 hc.
    /// </summary>
    public class BoardTests : Tests.WB.GameTest
    {
        private const string c_strRoll = "press Button Asset_Button_Roll_Normal";
        private const string c_strBuyRoll = "press Menu Purchase Roll/Scale Parent/Position Offset Parent/Position Parent/ButtonWithCost/Button_Parent/Button Asset_Button_Normal";

        public BoardTests(ITestOutputHelper pOutput) : base(pOutput)
        {
            m_bCommandLine = true;
        }

        // Job: a tap on the board building in the town starts the day's roll, which moves the
        // token as many tiles as the dice show, to just visiting and its reward.
        [Fact]
        public void TheDaysRollStartedFromTheBoardBuildingMovesTheTokenByTheDice()
        {
            StartTown();
            RALREVAN.WB.BuildingObject pBoard = RALREVAN.WB.WorldObjectOrganizer.Get.Buildings.Find(pBuilding => pBuilding.Spec.UniqueWorldObjectID == "DiceRoll_01");
            Assert.True(DiceRollManager.Get.IsRollReady());

            Turn("1 3", TapAt(RALREVAN.WB.GameUtility.GetWorldObjectCenterGridPosition(pBoard)));
            Type("press JustVisiting/SlicedButton Button_Normal", "frames 100");

            Assert.Equal(4, DiceManager.Get.GetValueOfCurrentRoll());
            Assert.Equal(4, BoardManager.Get.GetCurrentBoardTileIndex());
            Assert.True(BoardManager.Get.IsOnJustVisiting());
            Assert.Equal(1010, Coins());
            // The day's roll is spent.
            Assert.False(DiceRollManager.Get.IsRollReady());
        }

        // Job: landing on a property tile shows its deed and pays the property's reward, which grows
        // with the houses and hotel of its progression that the town holds, as the player taps
        // beside the deed, at the HUD's level bar, which the deed's menu lies over.
        [Fact]
        public void APropertyLandedOnPaysItsReward()
        {
            StartTown();

            string strOutput = Turn("1 2", c_strRoll);
            Assert.Contains("PropertyTile/SlicedButton Button_Normal", strOutput);
            Type("tap 60 712", "frames 100");

            Assert.False(Menu_PropertyTile.Get.Showing);
            Assert.False(RALREVAN.WB.Menu_UserInfo_Visitor.Get != null && RALREVAN.WB.Menu_UserInfo_Visitor.Get.Showing);
            Assert.Equal("Prop_BmRt_2", TileID());
            // The data's reward: 50, and 25 a house and 100 a hotel of the property's progression
            // built in the town.
            BoardManager.PropertyTileInfo pInfo = BoardManager.Get.GetPropertyTileInfo(3);
            Assert.Equal(1000 + 50 + 25 * pInfo.NumHouses + 100 * pInfo.NumHotels, Coins());
        }

        // Job: a roll from Go that goes round the whole board stops at Go for its reward (200 sc and
        // 10 xp), then goes on to the tile past it.
        [Fact]
        public void ARollFromGoRoundTheBoardStopsAtGoForItsReward()
        {
            StartTown();

            string strOutput = Turn("6 6", c_strRoll);
            Assert.Equal(BoardGamePresentation.State.ShowingGORewardsWhilePassing, BoardGamePresentation.Get.GetState());
            Assert.Contains("GOTile/SlicedButton Button_Normal", strOutput);
            Type("press GOTile/SlicedButton Button_Normal", "frames 150", "press PropertyTile/SlicedButton Button_Normal", "frames 100");

            // 12 on a board of 11 tiles; the stop at Go is a move of its own.
            Assert.Equal("Prop_BmRt_1", TileID());
            Assert.Equal(2, BoardManager.Get.TotalMovesEver);
            Assert.Equal(10, ResourceManager.Get.GetResourceCount("xp"));
            BoardManager.PropertyTileInfo pInfo = BoardManager.Get.GetPropertyTileInfo(1);
            Assert.Equal(1000 + 200 + 50 + 25 * pInfo.NumHouses + 100 * pInfo.NumHotels, Coins());
        }

        // Job: the railroad pays its reward (100 sc) from its menu.
        [Fact]
        public void TheRailroadPaysItsReward()
        {
            StartTown();

            string strOutput = Turn("2 3", c_strRoll);
            Assert.True(BoardManager.Get.IsOnRailroadTile());
            Assert.Contains("RailroadTile/SlicedButton Button_Normal", strOutput);
            Type("press RailroadTile/SlicedButton Button_Normal", "frames 100");

            Assert.Equal(1100, Coins());
            Assert.False(BoardGamePresentation.Get.IsShowing);
        }

        // Job: the electric company pays its reward (30 sc) from its menu; its dice are forced
        // by a command typed over the text that a failed one left in the command line.
        [Fact]
        public void TheElectricCompanyPaysItsReward()
        {
            StartTown();

            // A failed command's text, left in the command line, doesn't spoil the next.
            Type("command board force x y");
            string strOutput = Turn("3 4", c_strRoll);
            Assert.True(BoardManager.Get.IsOnElectricCompany());
            Assert.Contains("Electric/SlicedButton Button_Normal", strOutput);
            Type("press Electric/SlicedButton Button_Normal", "frames 100");

            Assert.Equal(1030, Coins());
        }

        // Job: income tax puts its amount (40 sc) into the free parking purse, not into the
        // player's coins.
        [Fact]
        public void IncomeTaxGoesIntoTheFreeParkingPurse()
        {
            StartTown();

            string strOutput = Turn("4 6", c_strRoll);
            Assert.True(BoardManager.Get.IsOnIncomeTax());
            Assert.Contains("IncomeTax/SlicedButton Button_Normal", strOutput);
            Type("press IncomeTax/SlicedButton Button_Normal", "frames 100");

            Assert.Equal(40, Purse());
            Assert.Equal(1000, Coins());
        }

        // Job: once the day's roll is spent a roll is bought for the hurry cost; free parking pays
        // the purse the tax filled and empties it. The bought roll from income tax passes Go,
        // which pays on the way.
        [Fact]
        public void FreeParkingPaysThePurseOnABoughtRollPastGo()
        {
            StartTown();
            Turn("4 6", c_strRoll);
            Type("press IncomeTax/SlicedButton Button_Normal", "frames 100");

            string strOutput = Turn("5 5", c_strRoll, "frames 30", c_strBuyRoll);
            Type("press GOTile/SlicedButton Button_Normal", "frames 150");
            Assert.True(BoardManager.Get.IsOnFreeParking());
            strOutput += Type("items");
            Assert.Contains("FreeParking/SlicedButton Button_Normal", strOutput);
            Type("press FreeParking/SlicedButton Button_Normal", "frames 100");

            Assert.Equal(5, ResourceManager.Get.GetResourceCount("hc"));
            Assert.Equal(0, Purse());
            Assert.Equal(1000 + 200 + 40, Coins());
        }

        // Rule: without the hurry cost no roll is bought: the store opens and the token stays.
        [Fact]
        public void WithoutTheHurryCostNoRollIsBought()
        {
            StartTown();
            Turn("1 3", c_strRoll);
            Type("press JustVisiting/SlicedButton Button_Normal", "frames 100");
            ResourceManager.Get.SetResourceCount("hc", 0);

            Type(c_strRoll, "frames 30", c_strBuyRoll, "frames 30");

            Assert.Equal(4, BoardManager.Get.GetCurrentBoardTileIndex());
            Assert.Equal(1, BoardManager.Get.TotalMovesEver);
            Assert.True(Game.Menu_ResourceStore.Get.Showing);
        }

        // Job: the chance tile deals its card: three hidden rewards (the data's bad, fair and good
        // ones, shuffled). The player scratches a card open by dragging over it, taps its reward,
        // which is paid, and closes the card.
        [Fact]
        public void AChanceTileDealsItsCardAndTheScratchedRewardIsPaid()
        {
            StartTown();
            const string c_strMenu = "Menu Take A Chance/Scale Parent/Position Offset Parent/Position Parent/";

            Turn("1 1", c_strRoll);
            List<long> lst_iRewards = new List<long>();
            foreach (ResourceCollection pReward in BoardGamePresentation.Get.GetTakeAChanceState().Rewards)
                lst_iRewards.Add(pReward.GetResourceCount("sc"));
            Type("drag " + c_strMenu + "View Scratchable Entry/Button WhiteSquare_MiddleCenter 20 0", "frames 60");
            int iScratched = BoardGamePresentation.Get.GetTakeAChanceState().ScratcherIndices[0];
            Type("press " + c_strMenu + "Button WhiteSquare_MiddleCenter", "frames 60", "press " + c_strMenu + "Button Asset_CloseButton_Normal", "frames 100");

            Assert.False(Menu_TakeAChance.Get.Showing);
            Assert.Equal(1000 + lst_iRewards[iScratched], Coins());
            lst_iRewards.Sort();
            Assert.Equal(new long[] { 10, 50, 100 }, lst_iRewards);
        }

        // Job: the community chest tile opens the Pick A Chest menu with three rewards (the data's
        // bad, fair and good ones, shuffled) dealt to its chests. The chest the player taps opens,
        // the player taps its reward, which is paid, and closes the menu.
        [Fact]
        public void TheCommunityChestTileDealsItsChests()
        {
            StartTown();
            const string c_strMenu = "Menu Pick A Chest/Scale Parent/Position Offset Parent/Position Parent/";

            Turn("3 3", c_strRoll);
            Assert.Equal("Chest_1", TileID());
            List<long> lst_iRewards = new List<long>();
            foreach (ResourceCollection pReward in BoardGamePresentation.Get.GetPickAChestState().Rewards)
                lst_iRewards.Add(pReward.GetResourceCount("sc"));
            Type("press " + c_strMenu + "View Dice Roll Chest/Button WhiteSquare_MiddleCenter", "frames 90");
            int iOpened = BoardGamePresentation.Get.GetPickAChestState().ChestIndices[0];
            Type("press " + c_strMenu + "Button WhiteSquare_MiddleCenter", "frames 150", "press " + c_strMenu + "SlicedButton Asset_Normal", "frames 100");

            Assert.False(Menu_PickAChest.Get.Showing);
            Assert.False(BoardGamePresentation.Get.IsInPickAChest());
            Assert.Equal(1000 + lst_iRewards[iOpened], Coins());
            lst_iRewards.Sort();
            Assert.Equal(new long[] { 20, 60, 120 }, lst_iRewards);
        }

        // Job: the Go To Jail tile shows its card, which the player's tap closes (here at the HUD's
        // level bar, which the card lies over), and sends the token back to jail, which pays the
        // going-to-jail reward; the next roll leaves jail like any other tile.
        [Fact]
        public void GoToJailSendsTheTokenToJailAndTheNextRollLeavesIt()
        {
            StartTown();

            Turn("4 4", c_strRoll);
            Type("tap 60 712", "frames 150");
            Assert.False(RALREVAN.WB.Menu_UserInfo_Visitor.Get != null && RALREVAN.WB.Menu_UserInfo_Visitor.Get.Showing);
            Assert.False(Menu_GoToJailTile.Get.Showing);
            Type("press JustVisiting/SlicedButton Button_Normal", "frames 100");
            Assert.True(BoardManager.Get.IsOnJustVisiting());
            Assert.Equal(1020, Coins());

            Turn("1 2", c_strRoll, "frames 30", c_strBuyRoll);
            Assert.Equal(7, BoardManager.Get.GetCurrentBoardTileIndex());
        }

        // Job: jail's visitor walks the town a while after the start (here, past his time on the
        // splash, before the tap to continue), one at a time; the player's tap on him opens his
        // reward (25 sc), collected with a tap (two quick taps open it once and pay once), and he
        // leaves.
        [Fact]
        public void JailsVisitorIsTappedForHisReward()
        {
            StartTown(11);
            Assert.Single(RALREVAN.WB.PersonManager.Get.AllPersons, pPerson => pPerson.Spec.UniquePersonID == "JailbirdJake");
            RALREVAN.WB.Person pVisitor = RALREVAN.WB.PersonManager.Get.AllPersons.Find(pPerson => pPerson.Spec.UniquePersonID == "JailbirdJake");
            // A touch's down goes to the free parking car under it and its click to the visitor
            // (two clickers of the game), so the player taps the visitor once the car, which
            // drives the town's roads, is out of the tap's reach. The menu that his first tap
            // opens lies over the town and takes the second, which collects the reward.
            WaitUntilAlone(pVisitor);
            string strTap = TapAt(TestPoint(pVisitor));
            string strOutput = Type(strTap, "frames 3", strTap, "items");
            Assert.Single(Regex.Matches(strOutput, "Menu GoToJail Reward/SlicedButton Button_Normal\n"));
            Type("frames 150");

            Assert.Equal(1025, Coins());
            Assert.DoesNotContain(RALREVAN.WB.PersonManager.Get.AllPersons, pPerson => pPerson.Spec.UniquePersonID == "JailbirdJake");
        }

        // Job: the next day the free parking purse shows the day's donation (50 sc a day of the
        // streak), which the player's tap sends into the purse.
        [Fact]
        public void TheDailyPurseAddsTheDaysDonationToFreeParking()
        {
            StartTown();

            string strOutput = NextDays(1);
            Assert.Contains("Menu Free Parking Purse/SlicedButton Button_Normal", strOutput);
            Type("press Menu Free Parking Purse/SlicedButton Button_Normal", "frames 150");

            Assert.False(Menu_FreeParkingPurse.Get.Showing);
            Assert.Equal(50, Purse());
        }

        // Job: after a missed day the purse offers to save the streak for the missed days' cost
        // (1 hc a day); the player buys it and the streak goes on to its next day's donation.
        [Fact]
        public void AMissedDayOffersToSaveTheStreak()
        {
            StartTown();
            NextDays(1);
            Type("press Menu Free Parking Purse/SlicedButton Button_Normal", "frames 150");
            const string c_strMenu = "Menu Save Your Streak/Scale Parent/Position Offset Parent/Position Parent/";

            string strOutput = NextDays(2);
            Assert.Contains(c_strMenu + "ButtonWithCost/Button_Parent/Button Asset_Button_Normal", strOutput);
            Type("press " + c_strMenu + "ButtonWithCost/Button_Parent/Button Asset_Button_Normal", "frames 60", "press Menu Free Parking Purse/SlicedButton Button_Normal", "frames 150");

            Assert.Equal(8, ResourceManager.Get.GetResourceCount("hc"));
            // The first day's 50 and the second day of the streak's 100.
            Assert.Equal(150, Purse());
            Assert.False(Menu_SaveYourStreak.Get.Showing);
        }

        // Job: the new player's script sends the free parking car into town; the player's tap on it
        // opens its reward (30 sc), accepted with a tap on the board building beside its menu,
        // which starts no roll, and the car drives away.
        [Fact]
        public void TheFreeParkingCarIsTappedForItsReward()
        {
            StartTown();
            // The car comes once a second has passed since the script sent it.
            Later(2);
            RALREVAN.WB.Car pCar = RALREVAN.WB.CarManager.Get.AllCars.Find(pTownCar => pTownCar.Spec.UniqueCarID == "FreeParkingCar");
            Assert.NotNull(pCar);

            TapForReward(pCar, "Menu Free Parking Reward");

            Assert.Equal(1030, Coins());
            Assert.True(DiceRollManager.Get.IsRollReady());
            Assert.False(BoardGamePresentation.Get.IsShowing);
            Assert.DoesNotContain(RALREVAN.WB.CarManager.Get.AllCars, pTownCar => pTownCar.Spec.UniqueCarID == "FreeParkingCar");
        }

        // Job: ten seconds after the player has taken the free parking car's reward, a locked car
        // comes (the next unlocked one is a minute away); its tap opens the locked reward, which
        // the player unlocks for 2 hc, and its reward (30 sc) is paid.
        [Fact]
        public void ALockedFreeParkingCarIsUnlockedForHardCurrency()
        {
            const string c_strUnlock = "press FreeParkingCar_Locked/Scale Parent/Position Offset Parent/Position Parent/SlicedButton Asset_BackgroundDescription/ButtonWithCost/Button_Parent/Button Asset_Button_Normal";
            StartTown();
            Later(2);
            TapForReward(RALREVAN.WB.CarManager.Get.AllCars.Find(pTownCar => pTownCar.Spec.UniqueCarID == "FreeParkingCar"), "Menu Free Parking Reward");

            Later(11);
            RALREVAN.WB.Car pCar = RALREVAN.WB.CarManager.Get.AllCars.Find(pTownCar => pTownCar.Spec.UniqueCarID == "FreeParkingCar");
            Assert.NotNull(pCar);
            WaitUntilAlone(pCar);
            string strOutput = Type(TapAt(pCar.CurrentLocation), "frames 30", "items");
            Assert.Contains(c_strUnlock.Substring("press ".Length), strOutput);
            Assert.Equal("A Locked Car", Game.Menu_FreeParkingCarReward_Locked.Get.GetText("Title").GetText());
            Type(c_strUnlock, "frames 60", "press FreeParkingCar_Locked/SlicedButton Button_Normal", "frames 150");

            Assert.Equal(8, ResourceManager.Get.GetResourceCount("hc"));
            Assert.Equal(1060, Coins());
            Assert.False(Game.Menu_FreeParkingCarReward_Locked.Get.Showing);
        }

        // Job: the xp that Go pays takes a new player to level 2, whose menu pays its coins (10 sc)
        // as the player accepts the level-up.
        [Fact]
        public void TheLevelGosRewardReachesPaysItsCoins()
        {
            StartTown();
            const string c_strAccept = "Menu Level Up/Scale Parent/Position Offset Parent/Position Parent/SlicedButton Asset_Normal";

            Turn("5 6", c_strRoll);
            Assert.True(BoardManager.Get.IsOnGo());
            string strOutput = Type("press GOTile/SlicedButton Button_Normal", "frames 150", "items");
            Assert.Contains(c_strAccept, strOutput);
            Type("press " + c_strAccept, "frames 200");

            Assert.Equal(2, RALREVAN.WB.LevelManager.Get.GetLevel("xp"));
            Assert.Equal(1000 + 200 + 10, Coins());
        }

        // Rule: a card with amounts at its levels puts each level's amount in that level's
        // rewards: 2 copies at level 3 and 4 at level 5.
        [Fact]
        public void ACardsLevelRewardsHoldItsAmountsAtLevels()
        {
            StartGame();
            Dictionary<string, string> dct_strCard = new Dictionary<string, string>
            {
                { "ID", "C_Test" }, { "Rarity", "Common" }, { "Card Inventory Type", "Rent" }, { "Card Filter Types", "ALL" },
                { "Object Ids", "House_01" }, { "Num Levels To Show Before Unlock", "0" }, { "Use Zero Copies On Level Up", "no" },
                { "Levels Awarded", "3,5" }, { "Amounts At Levels", "2,4" }, { "Object Icon Large", "House_01" },
            };

            new Game.CardSpecManager().Initialize(new Dictionary<string, List<Dictionary<string, string>>> { { "Default", new List<Dictionary<string, string>> { dct_strCard } } });

            Assert.Equal(2, LevelRewardsManager.Get.GetRewardsForLevelUp(3, "xp").GetResourceCount("C_Test"));
            Assert.Equal(4, LevelRewardsManager.Get.GetRewardsForLevelUp(5, "xp").GetResourceCount("C_Test"));
        }

        // Job: after the level-up to level 2 the ratings prompt asks for a rating; the player taps
        // its rate button and the store's review page of the app opens.
        [Fact]
        public void TheRatingsPromptAfterLevel2OpensTheStoresReviewPage()
        {
            StartTown();
            Turn("5 6", c_strRoll);
            string strOutput = Type("press GOTile/SlicedButton Button_Normal", "frames 150",
                "press Menu Level Up/Scale Parent/Position Offset Parent/Position Parent/SlicedButton Asset_Normal", "frames 200");
            Assert.Contains("[Etcetera] alert \"Rate the Game\": Enjoying your town? Tell others what you think with a rating in the store. [Rate Now / Not Now]", strOutput);
            Assert.True(Game.RatingsPromptManager.Get.WaitingForRatingReturn);

            strOutput = Type("press Rate Now", "frames 30");

            Assert.Contains("[Etcetera] open the store's review page of com.example.citybuilder", strOutput);
        }

        // Job: at level 2 (the Airport's level) the HUD's special currency button opens the
        // airline tickets' menu with each ticket's count; a ticket is bought for its hc and the
        // menu closes with its close button.
        [Fact]
        public void TheSpecialCurrencyMenuSellsATicketForHc()
        {
            const string c_strMenu = "press Menu Special Currency/Scale Parent/Position Offset Parent/Position Parent/";
            StartTown();
            Turn("5 6", c_strRoll);
            Type("press GOTile/SlicedButton Button_Normal", "frames 150",
                "press Menu Level Up/Scale Parent/Position Offset Parent/Position Parent/SlicedButton Asset_Normal", "frames 200",
                "press Not Now", "frames 30", "press Button Asset_Button_SpecialCurrency_Normal", "frames 60");
            RALREVAN.WB.Menu_SpecialCurrency pMenu = RALREVAN.WB.Menu_SpecialCurrency.Get;
            Assert.True(pMenu.Showing);
            Assert.Equal("Airline Tickets", pMenu.GetText("Title").GetText());
            Assert.Equal("0", pMenu.GetText("Text_Count_AirlineTicket4").GetText());

            Type(c_strMenu + "AirlineTicket1/Button Asset_Button_AddResource_Normal", "frames 10");
            Assert.Equal(1, ResourceManager.Get.GetResourceCount("AirlineTicket1"));
            Assert.Equal("1", pMenu.GetText("Text_Count_AirlineTicket1").GetText());
            Assert.Equal(9, ResourceManager.Get.GetResourceCount("hc"));

            Type(c_strMenu + "SlicedButton Button_Normal", "frames 60");
            Assert.False(pMenu.Showing);
        }

        #region Game
        // A new player's town: the splash's tap to continue (after that many seconds more on the
        // splash), the frames until the start has finished (the first save made, the free parking
        // car and jail's visitor allowed), two seconds more, and the tutorial skipped.
        private void StartTown(int iSecondsOnSplash = 0)
        {
            StartGame();
            Type("frames 300");
            Later(iSecondsOnSplash);
            Type("press TouchBlocker");
            for (int i = 0; i < 600 && Game.GameLogic.Get.IsInitializing; ++i)
                Type("frames 1");
            Assert.False(Game.GameLogic.Get.IsInitializing, "The start did not finish:\n" + m_pLog);
            Type("frames 60");
            Type(Tests.WB.CityJobsTests.SkipTutorial);
        }

        // The turn's typed lines with the dice forced to these values, then frames until the dice,
        // which play back in real time, have settled and the token has moved; returns what was
        // printed.
        private string Turn(string strDice, params string[] ary_strLines)
        {
            string strOutput = Type("command board force " + strDice);
            strOutput += Type(ary_strLines);
            Stopwatch pClock = Stopwatch.StartNew();
            while (BoardGamePresentation.Get.IsShowing && pClock.Elapsed.TotalSeconds < 60 &&
                   (BoardGamePresentation.Get.GetState() == BoardGamePresentation.State.Idle || BoardGamePresentation.Get.GetState() == BoardGamePresentation.State.Rolling))
            {
                Thread.Sleep(5);
                strOutput += Type("frames 1");
            }
            return strOutput + Type("frames 100", "items");
        }

        // Days pass on the game's clock as the command line's time set moves it from its mark; the
        // purse waits a few seconds before it shows.
        private string NextDays(int iDays)
        {
            return Type("command time mark", "command time set " + iDays * 24 + ":00:00", "frames 150", "items");
        }

        // The player's tap on what walks (on its own point) or drives in the town, where nothing
        // else that takes a tap is near, opens its reward menu, which a tap on the board building
        // beside it, in the town under the menu, collects.
        private void TapForReward(object pMover, string strMenu)
        {
            WaitUntilAlone(pMover);
            Vector2 vGridLocation = pMover is RALREVAN.WB.Car ? ((RALREVAN.WB.Car)pMover).CurrentLocation : TestPoint((RALREVAN.WB.Person)pMover);
            string strOutput = Type(TapAt(vGridLocation), "frames 30", "items");
            Assert.Contains(strMenu + "/SlicedButton Button_Normal", strOutput);
            RALREVAN.WB.BuildingObject pBoard = RALREVAN.WB.WorldObjectOrganizer.Get.Buildings.Find(pBuilding => pBuilding.Spec.UniqueWorldObjectID == "DiceRoll_01");
            Type(TapAt(RALREVAN.WB.GameUtility.GetWorldObjectCenterGridPosition(pBoard)), "frames 150");
        }

        // A board position given for landscape only holds for portrait too.
        [Fact]
        public void AScreenPositionWithOnlyALandscapeBlockServesBothOrientations()
        {
            string[] ary_strScreenKeys = RALREVAN.Util.Screen.ScreenKeys;
            RALREVAN.Util.Screen.ScreenKeys = new[] { "Phone" };
            try
            {
                ScreenVector3 pPosition = new ScreenVector3();
                pPosition.Deserialize(SimpleJSON.JSON.Parse("{\"Landscape\": {\"ScreenMap\": {\"Phone\": [1, 2, 3]}}}"));
                Assert.Equal(new Vector3(1, 2, 3), pPosition.V3);
            }
            finally
            {
                RALREVAN.Util.Screen.ScreenKeys = ary_strScreenKeys;
            }
        }

        private static long Coins()
        {
            return ResourceManager.Get.GetResourceCount("sc");
        }

        private static long Purse()
        {
            return CumulativeFreeParkingManager.Get.GetCumulativeAmount().GetResourceCount("sc");
        }

        private static string TileID()
        {
            return BoardManager.Get.GetBoardTileID(BoardManager.Get.GetCurrentBoardTileIndex());
        }
        #endregion
    }
}
