extern alias GameServer;
using Game;
using RALREVAN;
using RALREVAN.WB;
using Tests.WB;
using Xunit;
using Xunit.Abstractions;
using static Tests.WB.CityJobsTests;
using static Tests.WB.ProductionJobsTests;
using WorldObjectManager = RALREVAN.WB.WorldObjectManager;

namespace Tests.Transport
{
    /// <summary>
    /// A hotel's party in the whole game brought up by the start program's scene online, against
    /// the server stand-in listening in this process: the hotel card of level 2 (reached with the
    /// house's orders) built on (16, 12); a party lasts ten seconds, one at a time, ten minutes
    /// apart.
    /// </summary>
    public class PartyTests : GameTest
    {
        private const string Hotel = "tap 768 488";

        public PartyTests(ITestOutputHelper pOutput) : base(pOutput)
        {
        }

        [Fact]
        public void AHotelHostsAPartyOnTheServerAndEndsIt()
        {
            StartGame(GameServer::GameServer.Program.Start(0));
            Type(NewPlayer);
            Type(PlaceHouseAndFarm);
            Wait(61);
            Type(FinishHouseAndFarm);
            Type(OneWheat);
            Type(House, "frames 30", FillOrder, "frames 60", OpenGround, "frames 5");
            Type(OneWheat);
            Type(House, "frames 30", FillOrder, "frames 60", PickDecal, "frames 120", AcceptLevelUp, "frames 120");
            Type(Vault, "frames 30", "press SlicedButton Asset_Button_Tab_Rent_Normal", "frames 5", FirstCard, Hotel, "frames 5", Confirm, "frames 10", OpenGround, "frames 5");
            Wait(301);
            Type(Hotel, "frames 30", OpenGround, "frames 5");
            BuildingObject_Game pHotel = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(new Vector2i(16, 12)) as BuildingObject_Game;
            Assert.Equal(HotelMenu_PartyState.CanHost, PartyManager.Get.GetMenuState(pHotel));

            // The hotel's menu throws the party, which the server takes as a user event; the
            // server's answers come in real time.
            m_bRealTime = true;
            int iParty = m_pLog.GetStringBuilder().Length;
            Type(Hotel, "frames 30", "press SlicedButton Asset_Button_Party_Normal");
            WaitFor(() => PartyManager.Get.IsHostingActiveParty(pHotel) && LogSince(iParty).Contains("createUserEvent -> 0"));
            Type(OpenGround, "frames 5");

            // Once over, a tap on the hotel ends it: the server gives its guests and deletes it,
            // and the next party waits.
            Wait(11);
            int iEnd = m_pLog.GetStringBuilder().Length;
            Type(Hotel);
            WaitFor(() => SocialUserEventManager.Get.GetEventInfoForBuilding(pHotel) == null && LogSince(iEnd).Contains("deleteUserEvent -> 0"));
            string strEnd = LogSince(iEnd);
            Assert.Contains("getUserEventParticipants -> 0", strEnd);
            Assert.Contains("deleteUserEvent -> 0", strEnd);
            Assert.Null(SocialUserEventManager.Get.GetEventInfoForBuilding(pHotel));
            Assert.Equal(HotelMenu_PartyState.CannotHost, PartyManager.Get.GetMenuState(pHotel));
            Assert.DoesNotContain("Exception", m_pLog.ToString());
        }
    }
}
