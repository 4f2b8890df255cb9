extern alias GameServer;
using System.Linq;
using RALREVAN;
using RALREVAN.WB;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using static Tests.WB.CityJobsTests;
using ResourceManager = RALREVAN.ResourceManager;
using WorldObjectManager = RALREVAN.WB.WorldObjectManager;
using LevelManager = RALREVAN.WB.LevelManager;

namespace Tests.WB
{
    /// <summary>
    /// The farm's goods, the house's orders and upgrade, the level-up and the hotel, in the whole
    /// game of the start program's scene (offline) from the shipped data: a house from the vault
    /// on (12, 4) and a farm on (16, 4), the farm's Wheat (a minute) and Flour made of two Wheat
    /// (four minutes, so that the harbour asks for Wheat alone) in a queue of two, house orders of
    /// one Wheat, two of them a level, and the order that levels the house paying 10 xp, the way
    /// to the player's level 2, from which the hotel card that a second house brings is placed.
    /// </summary>
    public class ProductionJobsTests : GameTest
    {
        // The Flour held in the farm's menu and dropped on the farm; the first decal of the
        // selection menu; the level-up menu's accept button.
        private const string FlourToFarm = "drag Button Flour_Icon -50 -968";
        internal const string PickDecal = "press Menu Decal Selection/Scale Parent/Position Offset Parent/Position Parent/SlicedButton Asset_Normal";
        internal const string AcceptLevelUp = "press Menu Level Up/Scale Parent/Position Offset Parent/Position Parent/SlicedButton Asset_Normal";
        // The second house from the vault's rent tab, once the first is built and its card back, on
        // (12, 12), and the tap that finishes it once its minute has passed (at level 1 one built
        // house at a time has an order, so the first house's orders are filled meanwhile).
        internal static readonly string[] PlaceSecondHouse = { Vault, "frames 30", "press SlicedButton Asset_Button_Tab_Rent_Normal", "frames 5", FirstCard, "tap 640 424", "frames 5", Confirm, "frames 10", OpenGround, "frames 5" };
        internal static readonly string[] FinishSecondHouse = { "tap 640 424", "frames 30", OpenGround, "frames 5" };

        public ProductionJobsTests(ITestOutputHelper pOutput) : base(pOutput)
        {
        }

        [Fact]
        public void TheFarmMakesWheatAndFlourFromItsWheatAndTheGoodsAreCollected()
        {
            BuildHouseAndFarm();

            Type(Farm, "frames 30", WheatToFarm, "frames 5", WheatToFarm, "frames 5", OpenGround, "frames 5");
            Wait(121);
            Type(OpenGround, "frames 5", "press Button Wheat_Icon", "frames 30", "press Button Wheat_Icon", "frames 30");
            Assert.Equal(2, ResourceManager.Get.GetResourceCount("Wheat"));

            // The Flour takes its two Wheat when it is queued.
            Type(Farm, "frames 30", FlourToFarm, "frames 10", OpenGround, "frames 5");
            Assert.Equal(0, ResourceManager.Get.GetResourceCount("Wheat"));
            Wait(241);
            Type(OpenGround, "frames 5", "press Button Flour_Icon", "frames 30");

            Assert.Equal(1, ResourceManager.Get.GetResourceCount("Flour"));
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }

        [Fact]
        public void TheFarmRefusesFlourWithoutItsWheatAndAThirdGoodForAFullQueue()
        {
            BuildHouseAndFarm();
            long lHC = ResourceManager.Get.GetResourceCount("hc");

            // Without Wheat the Flour opens the menu of the missing goods, which the player closes.
            Type(Farm, "frames 30", FlourToFarm, "frames 10");
            Assert.True(Menu_NotEnoughResources.Get.Showing);
            Type("press Button Asset_Button_Close_Normal", "frames 30");
            Assert.False(Menu_NotEnoughResources.Get.Showing);
            Assert.Equal(0, QueuedGoods());

            // Two Wheat fill the queue of two; the third is refused with the queue's full text.
            Type(WheatToFarm, "frames 5", WheatToFarm, "frames 5", WheatToFarm, "frames 5");
            Assert.Equal(2, QueuedGoods());
            Assert.True(RALREVAN.TK2D.FloatingTextManager.Get.DoesTextExist("QueueFull"));
            Assert.Equal(lHC, ResourceManager.Get.GetResourceCount("hc"));
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }

        [Fact]
        public void AProductionIsHurriedForHardCurrency()
        {
            BuildHouseAndFarm();
            long lHC = ResourceManager.Get.GetResourceCount("hc");

            // No time passes: the hurried Wheat is ready at once.
            Type(Farm, "frames 30", WheatToFarm, "frames 5", Hurry, "frames 30", OpenGround, "frames 5", "press Button Wheat_Icon", "frames 30");

            Assert.True(ResourceManager.Get.GetResourceCount("hc") < lHC);
            Assert.Equal(1, ResourceManager.Get.GetResourceCount("Wheat"));
            Assert.Equal(0, QueuedGoods());
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }

        [Fact]
        public void TwoFilledOrdersUpgradeTheHouseWhichOffersItsDecalsAndPaysItsReward()
        {
            BuildHouseAndFarm();
            BuildingObject pHouse = House_12_4();
            FillFirstOrder();
            long lSC = ResourceManager.Get.GetResourceCount("sc");
            long lReward = pHouse.GetBuildingUpgradeReward().GetResourceCount("sc");

            // The second order levels the house: the decal menu offers its two decals, the player
            // picks the first, the reward is paid and the house upgrades in a minute.
            Type(House, "frames 30", FillOrder, "frames 60");
            Assert.True(Game.Menu_DecalSelection.Get.Showing);
            Assert.Equal(2, pHouse.NextSelectableDecals.Count);
            string strFirstDecal = pHouse.NextSelectableDecals[0].BaseDecalSpec.VisualID;
            Type(PickDecal, "frames 120");

            Assert.True(pHouse.ContainsSelectedDecal(strFirstDecal));
            Assert.Equal(lSC + lReward, ResourceManager.Get.GetResourceCount("sc"));
            Assert.True(pHouse.IsUpgrading());
            Wait(61);
            Assert.Equal(2, pHouse.Level);
            Assert.DoesNotContain("Exception", m_pLog.ToString());
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }

        // A doober transaction of two resources, whose second doober the player collects at
        // once: the transaction ends only when the first doober, still on its way, is gone too.
        [Fact]
        public void ADooberTransactionEndsOnlyWhenEachOfItsDoobersIsGone()
        {
            StartGame();
            bool bCompleted = false;
            ResourceCollection pReward = new ResourceCollection("sc", 5);
            pReward.AddResourceCount("xp", 5);
            DooberTransactionManager.Get.CreateDooberTransaction(new DooberTransactionManager.DooberTransactionCreationSpec(pReward, new Vector2(640, 360), 0.1f, null, null, "Default", RALREVAN.TK2D.DooberTransaction.DooberPositionType.Screen),
                                                                 null, null, ary_pParams => bCompleted = true);
            Type("frames 5");
            System.Collections.Generic.List<RALREVAN.TK2D.ResourceDoober> lst_pDoobers = ResourceDooberManager.Get.GetCollectibleResourceDoobersNearScreenPosition(Vector2.zero, float.MaxValue);
            Assert.Equal(2, lst_pDoobers.Count);

            ResourceDooberManager.Get.CollectDoober(lst_pDoobers[1]);
            Type("frames 2");

            Assert.True(ResourceDooberManager.Get.IsDooberStillAlive(lst_pDoobers[0]));
            Assert.False(bCompleted);
            WaitFor(() => !ResourceDooberManager.Get.IsDooberStillAlive(lst_pDoobers[0]));
            Type("frames 2");
            Assert.True(bCompleted);
        }

        // A chunked panel 56 wide of 16-pixel tiles: its top edge's two tiles (32) overshoot the
        // 24 between its corners, and are stretched so that the top row spans the panel alone.
        [Fact]
        public void AChunkedSpritesTopRowSpansItsWidth()
        {
            StartGame();
            System.Collections.Generic.List<string> lst_strTextures = new System.Collections.Generic.List<string> { "Asset" };
            RALREVAN.TK2D.ChunkedSprite pPanel = new RALREVAN.TK2D.ChunkedSprite(new GameObject("Panel"), null, lst_strTextures, lst_strTextures, lst_strTextures, lst_strTextures, lst_strTextures, lst_strTextures,
                                                                                 lst_strTextures, lst_strTextures, "Asset", new System.Collections.Generic.List<int> { 255, 255, 255, 255 }, tk2dBaseSprite.Anchor.UpperLeft, 0);
            pPanel.SetDimensions(new Vector2(56, 56));

            tk2dSprite[] ary_pTopRow = System.Array.FindAll(GameObject.Find("Panel").GetComponentsInChildren<tk2dSprite>(), pSprite => pSprite.transform.localPosition.y == 0);
            Assert.Equal(4, ary_pTopRow.Length);
            Assert.Equal(56f, ary_pTopRow.Sum(pSprite => RALREVAN.TK2D.Extensions_MTLTK2D.GetWidth(pSprite)), 3);
        }

        [Fact]
        public void TheOrdersXPReachLevel2WhoseMenuPaysItsCoins()
        {
            BuildHouseAndFarm();
            FillFirstOrder();
            Type(House, "frames 30", FillOrder, "frames 60", PickDecal, "frames 120");
            Assert.Equal(2, LevelManager.Get.GetLevel("xp", false));
            Assert.True(Menu_LevelUp.Get.Showing);
            long lSC = ResourceManager.Get.GetResourceCount("sc");

            Type(AcceptLevelUp, "frames 120");

            Assert.False(Menu_LevelUp.Get.Showing);
            Assert.Equal(lSC + 10, ResourceManager.Get.GetResourceCount("sc"));
            Assert.DoesNotContain("Exception", m_pLog.ToString());
        }

        // Rule: the hotel card that two houses built bring at level 1 is the town's, not a change
        // of the items: the next start opens no tuning-change menu and pays nothing.
        [Fact]
        public void TwoHousesBringTheHotelCardThatTheNextStartKeeps()
        {
            // Online, so that the next start loads the town.
            int iPort = GameServer::GameServer.Program.Start(0);
            m_bRealTime = true;
            BuildHouseAndFarm(iPort);
            Type(PlaceSecondHouse);
            Wait(61);
            int iBuilt = m_pLog.GetStringBuilder().Length;
            Type(FinishSecondHouse);
            Game.CardSpec pHotelCard = Game.CardSpecManager.Get.GetCardSpec("C_Hotel_01");
            Assert.Equal(1, Game.CardInventory.Get.GetNumCardsInInventory(pHotelCard));
            Assert.Equal(1, LevelManager.Get.GetLevel("xp", false));
            WaitFor(() => LogSince(iBuilt).Contains("setGameState -> 0"));
            long lHC = ResourceManager.Get.GetResourceCount("hc");

            StartGame(iPort);
            string strStart = Type("frames 60", Splash, "frames 150", "items");

            Assert.DoesNotContain("Menu XP Transition", strStart);
            Assert.Equal(lHC, ResourceManager.Get.GetResourceCount("hc"));
            Assert.Equal(1, Game.CardInventory.Get.GetNumCardsInInventory(pHotelCard));
        }

        [Fact]
        public void TheHotelFromTheVaultOpensItsMenuAndIsSold()
        {
            // The second house, built once the orders have reached level 2, brings the hotel card.
            BuildHouseAndFarm();
            Type(PlaceSecondHouse);
            FillFirstOrder();
            Type(House, "frames 30", FillOrder, "frames 60", PickDecal, "frames 120", AcceptLevelUp, "frames 120");
            Wait(61);
            Type(FinishSecondHouse);

            // The hotel card leads the vault; the hotel on (16, 12) builds in five minutes, a tap
            // finishes it and the next opens its menu, which shows its guests (0 or more).
            Type(Vault, "frames 30", "press SlicedButton Asset_Button_Tab_Rent_Normal", "frames 5", FirstCard, "tap 768 488", "frames 5", Confirm, "frames 10", OpenGround, "frames 5");
            Wait(301);
            // Jail's visitor comes ten seconds at most after the last one left. He walks the
            // sidewalks from one corner of a road to another, whichever he came at, and stands a
            // while at each; his five minutes a visit run on the game's clock, which frames that
            // pass at once barely move. Frames pass until he stands beside the hotel, within two
            // cells of a tap on it (some ten thousand frames, as his walk goes), and the taps there
            // go to the hotel all the same.
            for (int i = 0; i < 10 && Visitor() == null; ++i)
                Wait(1);
            WaitFor(IsVisitorStandingBesideTheHotel, 600000);
            string strTap = TapAt(HotelPointBeside(TestPoint(Visitor())));
            Type(strTap, "frames 30", OpenGround, "frames 5", strTap, "frames 30");

            BuildingObject pHotel = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(new Vector2i(16, 12)) as BuildingObject;
            Assert.Equal("Hotel_01", pHotel.Spec.UniqueWorldObjectID);
            Assert.True(pHotel.IsConstructed());
            Assert.NotNull(UnityEngine.GameObject.Find("Menu Context Building Hotel/Scale Parent/Position Offset Parent/Position Parent/Button Asset_GuestIcon"));
            Game.Menu_Context_Building_Hotel pMenu = ToolManager.Get.GetTool<RALREVAN.WB2D.Tool_InteractWithObject>().ContextMenu.BaseMenu as Game.Menu_Context_Building_Hotel;
            Assert.InRange(int.Parse(pMenu.GetText("Text_Guests").GetText()), 0, int.MaxValue);

            // Its menu closed, the hotel picked up is sold for half its cost (250 sc).
            long lSC = ResourceManager.Get.GetResourceCount("sc");
            Type(OpenGround, "frames 5", "hold 768 488 0 0", "frames 5", "press Sprite Asset_Button_Decal_Sell", "frames 10", "press SlicedButton Asset_Button_SellConfirm_Normal", "frames 90");
            Assert.Null(WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(new Vector2i(16, 12)));
            Assert.Equal(lSC + 250, ResourceManager.Get.GetResourceCount("sc"));
            Assert.DoesNotContain("Exception", m_pLog.ToString());
        }

        // A new player past the splash (the world's start finished) and the tutorial, offline or against the server
        // stand-in on that port, the house from the vault on (12, 4) and the farm from its
        // production tab on (16, 4), both built.
        private void BuildHouseAndFarm(int iServerPort = 0)
        {
            StartGame(iServerPort);
            StartPastTheTutorial();
            Type(PlaceHouseAndFarm);
            Wait(61);
            Type(FinishHouseAndFarm);
            Assert.True(House_12_4().IsConstructed());
        }

        // The farm's first Wheat taken by the house's first order, and its second Wheat.
        private void FillFirstOrder()
        {
            Type(OneWheat);
            Type(House, "frames 30", FillOrder, "frames 60", OpenGround, "frames 5");
            Assert.Equal(0.5f, House_12_4().GetSubLevelProgress());
            Type(OneWheat);
        }

        private static BuildingObject House_12_4()
        {
            return WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(new Vector2i(12, 4)) as BuildingObject;
        }

        private static Person Visitor()
        {
            return PersonManager.Get.AllPersons.Find(pPerson => pPerson.Spec.UniquePersonID == "JailbirdJake");
        }

        // The point of the hotel on (16, 12) (four cells square) across from this point, half a
        // cell in from its sides, on the row of the tap that placed it (y 14).
        private static Vector2 HotelPointBeside(Vector2 vPoint)
        {
            return new Vector2(Mathf.Clamp(vPoint.x, 16.5f, 19.5f), 14.0f);
        }

        // Jail's visitor's test point stays where it was at the last look (he stands), alone
        // within two cells each way of the hotel's point beside it, but off it.
        private Vector2 m_vVisitorSeen;

        private bool IsVisitorStandingBesideTheHotel()
        {
            Vector2 vLastSeen = m_vVisitorSeen;
            m_vVisitorSeen = Visitor() == null ? Vector2.zero : TestPoint(Visitor());
            Vector2 vTap = HotelPointBeside(m_vVisitorSeen);
            Vector2 vOffset = m_vVisitorSeen - vTap;
            return Visitor() != null && m_vVisitorSeen == vLastSeen && Mathf.Abs(vOffset.x) < 2.0f && Mathf.Abs(vOffset.y) < 2.0f && vOffset.magnitude > 1.0f &&
                   IsAlone(vTap, true);
        }

        private static int QueuedGoods()
        {
            BuildingObject pFarm = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(new Vector2i(16, 4)) as BuildingObject;
            ActionQueue pQueue = ProductionStructureManager.Get.GetProductionStructure(pFarm.UniqueProductionStructureInstanceID).ActionQueue;
            return Enumerable.Range(0, pQueue.GetNumQueueSlots()).Count(i => pQueue.GetQueueSlot(i).QueueableAction != null);
        }
    }
}
