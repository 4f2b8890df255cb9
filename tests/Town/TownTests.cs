using System.Collections.Generic;
using System.Globalization;
using RALREVAN;
using RALREVAN.WB;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using ResourceManager = RALREVAN.ResourceManager;

namespace Tests.Town
{
    /// <summary>
    /// The town's life and a new player's progress from the shipped data, in the start program's
    /// scene (offline), the game's clock moved on with lines typed into the developer command line
    /// (the program's --command-line and `command` lines): a car (Car_01) drives and pedestrians
    /// (Pedestrian_01) walk on the roads; the vault's decorations hold a park (Park_01, 10 sc), an
    /// interactive decoration whose jogger (jogger_01, 10 sc) runs about it, sprints when tapped
    /// and, a minute after it was placed, comes back to be fed a coin at the park for 25 sc and a
    /// thimble; the tutorial waits for the player's tap; the bank and the museum on the map are
    /// restored for 1 sc in a second.
    /// </summary>
    public class TownTests : Tests.WB.GameTest
    {
        // The intro's and the tour's skip button; the tutorial's tap to go on.
        private const string c_strSkip = "TK2D/Parent Object/SlicedButton Asset_Normal";
        private const string c_strBegin = "press Director User Input Waiting";
        private const string c_strQuestButton = "Menu Quest Details/Scale Parent/Position Offset Parent/Position Parent/SlicedButton Button_Normal";
        // The tutorial's tour: begun and gone on with taps, its presentations' OK buttons, the
        // world editor's road tutorial and back.
        private static readonly string[] TourToTheQuests =
        {
            c_strBegin, "frames 10", c_strBegin, "frames 10",
            "press Menu Tutorial Harvest/Scale Parent/Position Offset Parent/Position Parent/SlicedButton Asset_Normal", "frames 30",
            "press Menu Tutorial Water/Scale Parent/Position Offset Parent/Position Parent/SlicedButton Asset_Normal", "frames 30",
            "press Button Asset_Button_MainMenu_Normal", "frames 30", "press SlicedButton Asset_Button_WorldEditor_Normal", "frames 60",
            "press Menu Road Tutorial/Scale Parent/Position Offset Parent/Position Parent/SlicedButton Asset_Normal", "frames 30",
            "press Button Asset_Button_WorldEditor_Back", "frames 60",
        };
        private const string c_strGallery = "Menu Museum Gallery/Scale Parent/Position Offset Parent/Position Parent/";
        private const string c_strDecorations = "press SlicedButton Asset_Button_Tab_Decorations_Normal";
        // The collect button of the achievements menu's first entry.
        private const string c_strAchievement = "Menu Achievements/Scale Parent/Position Offset Parent/Position Parent/ScrollableMenu/ScrollableArea ScrollableArea/Content/Scale Parent/Scale Parent/Position Offset/Root/SlicedButton Asset_Normal";

        public TownTests(ITestOutputHelper pOutput) : base(pOutput)
        {
            m_bCommandLine = true;
        }

        // Job: the town's car drives and its people walk, along the roads.
        [Fact]
        public void ACarDrivesAndPeopleWalkOnTheRoads()
        {
            StartTown();
            Car pCar = CarManager.Get.AllCars.Find(pTownCar => pTownCar.Spec.UniqueCarID == "Car_01");
            List<Person> lst_pWalkers = PersonManager.Get.AllPersons.FindAll(pPerson => pPerson.Spec.UniquePersonID == "Pedestrian_01");
            Vector2 vCar = pCar.CurrentLocation;
            List<Vector2> lst_vWalkers = lst_pWalkers.ConvertAll(pWalker => pWalker.GridLocation);

            Type("frames 60");

            Assert.NotEqual(vCar, pCar.CurrentLocation);
            Assert.IsAssignableFrom<RoadObject>(ObjectAt(pCar.CurrentLocation));
            Assert.NotEmpty(lst_pWalkers);
            for (int i = 0; i < lst_pWalkers.Count; ++i)
            {
                Assert.NotEqual(lst_vWalkers[i], lst_pWalkers[i].GridLocation);
                Assert.IsAssignableFrom<RoadObject>(lst_pWalkers[i].AI.CurrentWalkableObject);
            }
        }

        // Job: the town's people wander; once no walkable object is left in the town, a wanderer
        // finds nowhere to go and stands where it is, and the game goes on.
        [Fact]
        public void AWandererWithNowhereToGoStands()
        {
            StartTown();
            Person pWalker = PersonManager.Get.AllPersons.Find(pPerson => pPerson.Spec.UniquePersonID == "Pedestrian_01");
            foreach (WorldObject_Walkable pWalkable in new List<WorldObject_Walkable>(WorldObjectOrganizer.Get.WalkableWorldObjects))
                WorldObjectManager.Get.DestroyWorldObject(pWalkable);
            Vector2 vWalker = pWalker.GridLocation;

            Assert.True(System.Threading.Tasks.Task.Run(() => pWalker.WeightedWander()).Wait(10000), "The wanderer's search for a destination did not end");
            Type("frames 30");

            Assert.False(pWalker.AI.HasDestination);
            Assert.Equal(vWalker, pWalker.GridLocation);
        }

        // Job: the park and its jogger are placed from the vault for their costs; the player's
        // tap on the jogger makes it sprint.
        [Fact]
        public void ATappedJoggerSprints()
        {
            StartTown();
            Type(Tests.WB.CityJobsTests.SkipTutorial);
            long lSC = ResourceManager.Get.GetResourceCount("sc");

            Person pJogger = PlaceParkAndJogger();
            // A turn ignores a tap and ends a sprint: the tap comes once the jogger walks its path
            // with a cell or more of that walk ahead.
            WaitFor(() => IsAlone(pJogger, false) && WalkAhead(pJogger) >= 1.0f);
            Type(TapAt(TestPoint(pJogger)), "frames 2");

            Assert.Equal(lSC - 10 - 10, ResourceManager.Get.GetResourceCount("sc"));
            Assert.Equal("Bursting", pJogger.AI.GetAIText());
            Assert.Equal(pJogger.Spec.BurstSpeed, pJogger.CurrentSpeed);
        }

        // Job: a tap on the park placed without its jogger shows over it what the park needs, and
        // the menu it opens empty closes with the next tap.
        [Fact]
        public void AParkWithoutItsJoggerShowsWhatItNeeds()
        {
            StartTown();
            Type(c_strBegin, "frames 10", "press " + c_strSkip, "frames 30");
            Type(PlacePark);
            Vector2 vPark = GameUtility.GetWorldObjectCenterGridPosition(Park());
            WaitUntilAlone(vPark);
            Type(TapAt(vPark), "frames 10");

            Assert.Equal("The park needs a jogger.", RALREVAN.TK2D.FloatingTextManager.Get.GetText("InteractiveDecoration_NeedsPerson_Park").GetTextMesh().GetText());
            Type(Tests.WB.CityJobsTests.OpenGround, "frames 10");
            Assert.Null(GameObject.Find("Menu Context Interactive Decoration"));
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }

        // Job: a minute after it was placed the jogger waits at the park for a coin; the player
        // drags the coin of the park's menu onto the park, the fed jogger's reward shows, and a tap
        // on the jogger collects it.
        [Fact]
        public void AJoggerFedAtTheParkGivesItsReward()
        {
            StartTown();
            Type(Tests.WB.CityJobsTests.SkipTutorial);
            Person pJogger = PlaceParkAndJogger();
            WaitForCoin(pJogger);
            long lSC = ResourceManager.Get.GetResourceCount("sc");

            Feed();
            Assert.Equal("Waiting_ToGrantReward", pJogger.AI.GetAIText());
            CollectReward(pJogger);

            Assert.Equal(lSC - 1 + 25, ResourceManager.Get.GetResourceCount("sc"));
            Assert.Equal("Wandering", pJogger.AI.GetAIText());
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }

        // Job: the fed jogger's reward brings a collectible (a thimble) too; the restored
        // museum's gallery shows it found, and its sets menu completes the thimble's set for the
        // set's reward (100 sc).
        [Fact]
        public void ACollectibleFoundCompletesItsSetAtTheMuseum()
        {
            StartTown();
            Type(Tests.WB.CityJobsTests.SkipTutorial);
            Person pJogger = PlaceParkAndJogger();
            WaitForCoin(pJogger);
            Feed();
            CollectReward(pJogger);
            Assert.Equal(1, ResourceManager.Get.GetResourceCount("Collectible_Thimble"));
            BuildingObject pMuseum = WorldObjectOrganizer.Get.GetLandmarkBuilding("Museum");
            Restore(pMuseum);

            long lSC = ResourceManager.Get.GetResourceCount("sc");
            string strOutput = Type(TapAt(GameUtility.GetWorldObjectCenterGridPosition(pMuseum)), "frames 30", "items");
            Assert.True(Game.Menu_Museum_Gallery.Get.Showing);
            Assert.Contains(c_strGallery + "SlicedButton Button_Normal", strOutput);
            strOutput = Type("press " + c_strGallery + "SlicedButton Button_Normal", "frames 30", "items");
            Assert.Contains("Button Asset_Button_Submit_Normal", strOutput);
            Type("press Button Asset_Button_Submit_Normal", "frames 30");

            Assert.True(Game.CollectibleManager.Get.HasCollectibleSetBeenCompleted("Set_Tokens"));
            Assert.Equal(0, ResourceManager.Get.GetResourceCount("Collectible_Thimble"));
            Assert.Equal(1, Game.CollectibleManager.Get.GetNumCollectiblesSpent("Collectible_Thimble"));
            Assert.Equal(lSC + 100, ResourceManager.Get.GetResourceCount("sc"));
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }

        // Job: the bank on the map is restored (its unlock pressed, its restore time passed, a tap
        // to finish it); the player's tap on the free parking car reaches the first step of its
        // achievement, whose reward (2 hc) the bank's achievements menu collects.
        [Fact]
        public void AnAchievementStepReachedIsCollectedAtTheBank()
        {
            StartTown();
            Type(c_strBegin, "frames 10", "press " + c_strSkip, "frames 30");
            BuildingObject pBank = WorldObjectOrganizer.Get.GetLandmarkBuilding("Bank");
            Restore(pBank);
            Later(2);
            Car pCar = CarManager.Get.AllCars.Find(pTownCar => pTownCar.Spec.UniqueCarID == "FreeParkingCar");
            WaitUntilAlone(pCar);
            Type(TapAt(pCar.CurrentLocation), "frames 30", "press Menu Free Parking Reward/SlicedButton Button_Normal", "frames 150");
            Achievement pAchievement = AchievementManager.Get.AllAchievements.Find(pEntry => pEntry.Spec.Action == "ClickFreeParkingCar");
            Assert.True(pAchievement.IsCollectible());
            Assert.True(pBank.IsShowingBubbleOfType((int)BubbleType.AchievementCompleted));
            long lHC = ResourceManager.Get.GetResourceCount("hc");

            string strOutput = Type(TapAt(GameUtility.GetWorldObjectCenterGridPosition(pBank)), "frames 30", "items");
            Assert.Contains(c_strAchievement, strOutput);
            Type("press " + c_strAchievement, "frames 60");

            Assert.Equal(lHC + 2, ResourceManager.Get.GetResourceCount("hc"));
            Assert.Equal(1, pAchievement.NumStepRewardsCollected);
            Assert.False(pAchievement.IsCollectible());
            Assert.False(pBank.IsShowingBubbleOfType((int)BubbleType.AchievementCompleted));
        }

        // Job: a new player is led through the tutorial: a tap and a held touch on the intro's
        // scenes while they play reach neither the tutorial nor the town; once the start has
        // finished, a tap begins its tour and another goes on past the skip button; the harvesting
        // and watering presentations are closed with their OK buttons; the world editor opened from
        // the main menu shows the road tutorial, closed with its OK button; back from the editor,
        // the quests open and the tutorial has ended.
        [Fact]
        public void ANewPlayerIsLedThroughTheTutorialToItsEnd()
        {
            StartGame();
            Type("frames 300", "press TouchBlocker");
            WaitFor(() => Game.SkipButtonManager.Get.DoesSkipButtonExist());
            Vector2 vView = RALREVAN.WB2D.WorldView.Get.GetScreenPositionFromGridLocation(Vector2.zero);
            Type("hold 1000 200 -50 80", "frames 5", "tap 224 344", "frames 5");
            Assert.Equal(vView, RALREVAN.WB2D.WorldView.Get.GetScreenPositionFromGridLocation(Vector2.zero));
            WaitForTheStart();
            Assert.False(Game.SkipButtonManager.Get.DoesSkipButtonExist());
            Assert.False(Game.TutorialManager.Get.IsTutorialFinished());

            Type(TourToTheQuests[..2]);
            Assert.True(Game.SkipButtonManager.Get.DoesSkipButtonExist());
            Type(TourToTheQuests[2..]);

            Assert.True(Game.TutorialManager.Get.IsTutorialFinished());
            Assert.True(Menu_Quests.Get.Showing);
            Assert.False(Game.DirectorScriptRunner.Get.IsRunningAnyScript);
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }

        // Job: a second new player skips the intro's scenes with their skip button, taps to begin
        // the tour and skips it too: the tutorial ends at once, without an error.
        [Fact]
        public void ASecondPlayerSkipsTheTutorial()
        {
            StartGame();
            Type("frames 300", "press TouchBlocker");
            for (int i = 0; i < 300 && !Game.SkipButtonManager.Get.DoesSkipButtonExist(); ++i)
                Type("frames 1");
            Type("press " + c_strSkip, "frames 60");
            Assert.False(Game.SkipButtonManager.Get.DoesSkipButtonExist());
            WaitForTheStart();

            Type(c_strBegin, "frames 10", "press " + c_strSkip, "frames 30");

            Assert.True(Game.TutorialManager.Get.IsTutorialFinished());
            Assert.False(Game.Menu_Tutorial_Harvest.Get.Showing);
            Assert.False(Game.SkipButtonManager.Get.DoesSkipButtonExist());
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }

        // Job: the quest the tutorial's end shows is opened from the quests menu, whose details
        // read in words; its objective (a donation of 50 sc to the park) is paid with its button and the finished quest's
        // reward (5 hc) collected with the next.
        [Fact]
        public void AQuestIsOpenedItsObjectiveDoneAndItsRewardCollected()
        {
            StartTown();
            Type(TourToTheQuests);
            Quest pQuest = QuestManager.Get.GetQuest("Quest_Park");
            long lSC = ResourceManager.Get.GetResourceCount("sc");
            long lHC = ResourceManager.Get.GetResourceCount("hc");

            Type("press Menu Quests/Scale Parent/Position Offset Parent/Position Parent/ScrollableMenu/ScrollableArea ScrollableArea/Background", "frames 30");
            Assert.Equal(QuestStatus.Revealed_Started, pQuest.Status);
            Assert.Equal("Your Town", Menu_QuestDetails.Get.GetText("QuestLineName").GetText());
            Assert.Equal("A Park for the Town", Menu_QuestDetails.Get.GetText("QuestName").GetText());
            Assert.Equal("Feed the Park", Menu_QuestDetails.Get.GetText("ObjectivesPanel_ObjectiveName").GetText());
            PressLast(c_strQuestButton);
            Assert.True(pQuest.Objectives[0].IsComplete());
            Assert.Equal(lSC - 50, ResourceManager.Get.GetResourceCount("sc"));
            PressLast(c_strQuestButton);

            Assert.Equal(QuestStatus.Finished, pQuest.Status);
            Assert.Equal(lHC + 5, ResourceManager.Get.GetResourceCount("hc"));
            Assert.False(Menu_QuestDetails.Get.Showing);
            Assert.True(Menu_Quests.Get.Showing);
        }

        // Job: a quest with a second payable objective (a copy of the park's donation): once the
        // first is paid, the menu selects the second and its button pays it at once.
        [Fact]
        public void AQuestsNextPayableObjectiveIsPaidWithTheButtonItShows()
        {
            StartTown();
            Type(TourToTheQuests);
            Quest pQuest = QuestManager.Get.GetQuest("Quest_Park");
            pQuest.Objectives.Add(QuestObjective.CreateQuestObjective(pQuest.Objectives[0].Spec));
            long lSC = ResourceManager.Get.GetResourceCount("sc");

            Type("press Menu Quests/Scale Parent/Position Offset Parent/Position Parent/ScrollableMenu/ScrollableArea ScrollableArea/Background", "frames 30");
            PressLast(c_strQuestButton);
            Assert.True(pQuest.Objectives[0].IsComplete());
            PressLast(c_strQuestButton);

            Assert.True(pQuest.Objectives[1].IsComplete());
            Assert.Equal(lSC - 100, ResourceManager.Get.GetResourceCount("sc"));
        }

        // Job: once the tutorial has ended, the HUD's event icon of the restorable landmarks
        // shows, and its press moves the view to the landmark it stands for and opens its
        // restore menu.
        [Fact]
        public void AHUDEventIconShowsAndOpensItsMenu()
        {
            StartTown();
            Type(c_strBegin, "frames 10", "press " + c_strSkip, "frames 30");

            string strOutput = Type("frames 30", "items");
            Assert.Contains("Root/Button HUDEvent_LandmarkRestorable", strOutput);
            Vector2 vBefore = RALREVAN.WB2D.WorldView.Get.GetPreciseGridLocationAtCenterOfView();
            Type("press TK2D/Parent Object/Root/Button HUDEvent_LandmarkRestorable", "frames 30");

            Assert.True(Menu_FeatureTease.Get.Showing);
            Vector2 vCenter = RALREVAN.WB2D.WorldView.Get.GetPreciseGridLocationAtCenterOfView();
            Assert.NotEqual(vBefore, vCenter);
            Assert.Contains(WorldObjectOrganizer.Get.Buildings, pBuilding => pBuilding.IsLandmark() && Vector2.Distance(pBuilding.GridLocation.ToV2() + 0.5f * pBuilding.GetCurrentSize().ToV2F(), vCenter) < 0.1f);
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }

        #region Town
        // A new player's town: past the splash, until the start has finished.
        private void StartTown()
        {
            StartGame();
            Type("frames 300", "press TouchBlocker");
            WaitForTheStart();
        }

        // The start has finished (the intro played, the first save made).
        private void WaitForTheStart()
        {
            for (int i = 0; i < 600 && Game.GameLogic.Get.IsInitializing; ++i)
                Type("frames 1");
            Type("frames 60");
        }

        // The item that the player's "items" lists last on this path pressed by its number (the
        // quest details' buttons share one name).
        private void PressLast(string strPath)
        {
            string[] ary_strListed = Type("items").Split('\n');
            string strLine = System.Array.FindLast(ary_strListed, strListed => strListed.EndsWith(" TK2D/Parent Object/" + strPath));
            Type("press " + strLine.Split(' ')[1], "frames 30");
        }

        // The park from the vault's decorations (their bench filter) on the cell (14, 6), snapped to
        // (12, 4).
        private static readonly string[] PlacePark =
        {
            Tests.WB.CityJobsTests.Vault, "frames 30", c_strDecorations, "frames 5", "press Button Asset_Button_Filter_Decorations_2_Normal", "frames 5", Tests.WB.CityJobsTests.FirstCard,
            Tests.WB.CityJobsTests.Cell_14_6, "frames 5", Tests.WB.CityJobsTests.Confirm, "frames 30",
        };

        // The park, then the jogger from the tab's interactive filter, carried onto the ground
        // beside it.
        private Person PlaceParkAndJogger()
        {
            Type(PlacePark);
            Type(Tests.WB.CityJobsTests.Vault, "frames 30", c_strDecorations, "frames 5", "press Button Asset_Button_Filter_Decorations_3_Normal", "frames 5",
                 Tests.WB.CityJobsTests.FirstCard, "hold 1024 296 8 0", "frames 30");
            Person pJogger = PersonManager.Get.AllPersons.Find(pPerson => pPerson.Spec.UniquePersonID == "jogger_01");
            Assert.NotNull(pJogger);
            return pJogger;
        }

        // What is left of the person's walk along its path: none while it turns or stands, or walks
        // straight off the paths, as a just placed person does until it steps onto one and turns.
        private static float WalkAhead(Person pPerson)
        {
            PersonAction_Walk pWalk = pPerson.AI.CurrentWalkableObject == null ? null : pPerson.AI.GetCurrentAction() as PersonAction_Walk;
            PersonAction_WalkData pData = pWalk == null ? null : (PersonAction_WalkData)pWalk.WriteData();
            return pData == null ? 0.0f : pData.TotalDistance * (1.0f - pData.Progress);
        }

        // A landmark of the map restored: its tap opens its restore menu, whose unlock pays the
        // restore cost (1 sc); a tap once its restore time (a second) has passed finishes it.
        private void Restore(BuildingObject pLandmark)
        {
            string strTap = TapAt(GameUtility.GetWorldObjectCenterGridPosition(pLandmark));
            Type(strTap, "frames 10", "press Button Asset_ButtonUnlock", "frames 30");
            Later(2);
            Type(strTap, "frames 10");
            Assert.True(pLandmark.IsRestored());
        }

        // The jogger comes back to the park for a coin a minute after it was placed.
        private void WaitForCoin(Person pJogger)
        {
            for (int i = 0; i < 90 && pJogger.AI.GetAIText() != "Waiting_ToConsumeResource"; ++i)
                Later(10);
            Assert.Equal("Waiting_ToConsumeResource", pJogger.AI.GetAIText());
        }

        // The player's tap on the park, where its jogger waits, opens the park's menu, whose coin is
        // dragged onto the park.
        private void Feed()
        {
            Vector2 vPark = GameUtility.GetWorldObjectCenterGridPosition(Park());
            // Jail's visitor may stand still at the park, where the jogger waits: the tap is on the
            // park's centre once no one that takes a tap stands within its reach.
            WaitUntilAlone(vPark);
            Type(TapAt(vPark), "frames 30");
            Type(DragOnto("Menu Context Interactive Decoration/Scale Parent/Position Offset Parent/Position Parent/View Draggable Entries/Entry Root/Button Icon_sc", vPark), "frames 30");
        }

        // The player's tap on the fed jogger, where it waits at the park, collects its reward.
        // Jail's visitor may stand still on that very spot (a point of the park), where a tap
        // takes whichever of the two the town lists first (him, once he came before the jogger
        // was placed), and stop again on the park's points for minutes: the tap comes once no
        // other person that takes a tap stands within its reach, the clock running on (he leaves
        // the town five minutes after he came) while the jogger waits.
        private void CollectReward(Person pJogger)
        {
            for (int i = 0; i < 60 && !IsAlone(pJogger, true); ++i)
                Later(10);
            WaitUntilAlone(pJogger);
            Type(TapAt(TestPoint(pJogger)), "frames 90");
        }

        private static BuildingObject Park()
        {
            return WorldObjectOrganizer.Get.Buildings.Find(pBuilding => pBuilding.Spec.UniqueWorldObjectID == "Park_01");
        }

        private static WorldObject ObjectAt(Vector2 vGridLocation)
        {
            return WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(new Vector2i((int)vGridLocation.x, (int)vGridLocation.y));
        }

        // The typed drag of a menu's item to where its menu reads the drop as this grid location
        // (the screen position of the town's view, measured from the top).
        private static string DragOnto(string strItem, Vector2 vGridLocation)
        {
            Vector2 vItem = Camera.main.WorldToScreenPoint(GameObject.Find(strItem).transform.position);
            Vector2 vDrop = RALREVAN.WB2D.WorldView.Get.GetScreenPositionFromGridLocation(vGridLocation);
            return string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {2}", strItem, vDrop.x - vItem.x, vDrop.y - vItem.y);
        }
        #endregion
    }
}
