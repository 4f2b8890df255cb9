using System.Collections;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Game;
using RALREVAN;
using RALREVAN.WB;
using Tests.Start;
using Tests.Visit;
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
    /// the server stand-in listening in this process: the hotel card that a second house brings,
    /// built on (16, 12) at level 2 (reached with the first house's orders); a party lasts five
    /// minutes, one at a time, ten minutes apart. A second player, through the start program,
    /// finds the town's sale at its newsstand, visits it and joins the party.
    /// </summary>
    public class PartyTests : GameTest
    {
        // The hotel's cell (16, 12), where its card is placed; a tap on the built hotel is on its
        // far half, away from the sidewalk where the people (jail's visitor too) walk and take
        // a tap.
        private const string Cell_16_12 = "tap 768 488";
        private const string Hotel = "tap 720 512";
        private const string Party = "press SlicedButton Asset_Button_Party_Normal";

        public PartyTests(ITestOutputHelper pOutput) : base(pOutput)
        {
        }

        [Fact]
        public void AHotelHostsAPartyThatAVisitorJoinsAndEndsIt()
        {
            object pWorld = TownsTest.LoadServer(nameof(PartyTests), out int iPort);
            m_bCommandLine = true;
            StartGame(iPort);
            // The tutorial's touch interceptor lies over the town until it is skipped.
            StartPastTheTutorial();
            Type(PlaceHouseAndFarm);
            Wait(61);
            Type(FinishHouseAndFarm);
            Type(PlaceSecondHouse);
            Type(OneWheat);
            Type(House, "frames 30", FillOrder, "frames 60", OpenGround, "frames 5");
            Type(OneWheat);
            Type(House, "frames 30", FillOrder, "frames 60", PickDecal, "frames 120", AcceptLevelUp, "frames 120");
            Wait(61);
            Type(FinishSecondHouse);
            Type(Vault, "frames 30", "press SlicedButton Asset_Button_Tab_Rent_Normal", "frames 5", FirstCard, Cell_16_12, "frames 5", Confirm, "frames 10", OpenGround, "frames 5");
            Wait(301);
            Type(Hotel, "frames 30", OpenGround, "frames 5");
            BuildingObject_Game pHotel = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(new Vector2i(16, 12)) as BuildingObject_Game;

            // A sale for the visitor to find; then the hotel's menu throws the party, which the
            // server takes as a user event. The server's answers come in real time.
            m_bRealTime = true;
            Type([.. TownsTest.PutUpASale, "press SlicedButton Asset_Button_Close_Normal", "frames 10"]);
            int iParty = m_pLog.GetStringBuilder().Length;
            Type(Hotel, "frames 30", Party);
            WaitFor(() => PartyManager.Get.IsHostingActiveParty(pHotel) && LogSince(iParty).Contains("createUserEvent -> 0"));
            // The menu, rebuilt for the party it hosts, takes no second one.
            Assert.Contains("Asset_Button_Party_Normal (took no press)", Type(Party, "frames 30", OpenGround, "frames 5"));
            Assert.Single(Regex.Matches(LogSince(iParty), "createUserEvent"));

            // The visitor, from its newsstand, visits the town, taps the hotel and joins: its
            // menu offers the join no more.
            string strVisitor = Path.Combine(m_strFolder, "Visitor");
            StartTests.CopyResources(strVisitor, iPort);
            string strVisit = StartTests.RunProgram(strVisitor, Path.Combine(strVisitor, "PersistentData"),
                [.. TownsTest.NewTown, .. TownsTest.VisitTheSeller, Hotel, "frames 30", Party, "frames 60", "items"]);
            string strJoin = "> press TK2D/Parent Object/Menu Context Building Hotel/Scale Parent/Position Offset Parent/Position Parent/SlicedButton Asset_Button_Party_Normal\n";
            Assert.True(strVisit.Contains(strJoin), strVisit);
            Assert.DoesNotContain("Asset_Button_Party_Normal", strVisit.Substring(strVisit.IndexOf(strJoin) + strJoin.Length));
            // The server took the visitor's town as the party's guest and told the host.
            Assert.Contains("joinUserEvent -> 0", LogSince(iParty));
            object pHost = ((IDictionary)TownsTest.Field(pWorld, "m_dct_pId_to_pUser")).Values.Cast<object>().Single(p => ((IDictionary)TownsTest.Field(p, "dct_iType_to_pEvent")).Count == 1);
            object pEvent = ((IDictionary)TownsTest.Field(pHost, "dct_iType_to_pEvent")).Values.Cast<object>().Single();
            Assert.NotSame(pHost, Assert.Single((IList)TownsTest.Field(pEvent, "lst_pParticipants")));
            WaitFor(() => SocialUserEventManager.Get.GetEventInfoForBuilding(pHotel).NumParticipants == 1);

            // Once over, the hotel's rent is ready too and a tap on the hotel would collect it: its
            // bubble collects it first, then a tap on the hotel ends the party: the server lists
            // its guest (the visitor's town, from the event it then deletes) and deletes it.
            int iEnd = m_pLog.GetStringBuilder().Length;
            Type("command time mark", "command time set 00:05:00", "frames 30", "press Hotel_01/Bubble Root/Button Icon_sc", "frames 30", Hotel);
            WaitFor(() => SocialUserEventManager.Get.GetEventInfoForBuilding(pHotel) == null && LogSince(iEnd).Contains("deleteUserEvent -> 0"));
            Assert.Contains("getUserEventParticipants -> 0", LogSince(iEnd));
            Assert.DoesNotContain("Exception", m_pLog.ToString());
        }
    }
}
