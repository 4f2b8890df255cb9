using System.Linq;
using RALREVAN;
using RALREVAN.WB;
using Tests.WB;
using Xunit;
using Xunit.Abstractions;
using static Tests.WB.CityJobsTests;
using ResourceManager = RALREVAN.ResourceManager;
using TimedCargoShipmentPortManager = RALREVAN.WB.TimedCargoShipmentPortManager;

namespace Tests.Ships
{
    /// <summary>
    /// The harbour's timed cargo shipments in the whole game brought up by the start program's
    /// scene (offline, in a save folder of its own) from the shipped data: the harbour landmark on
    /// (4, 13), restored for a coin, gives 6 Wheat; its shipment of two parcels of Wheat (3 each,
    /// for the harbour's 3 minutes of production, 30 sc and 3 xp a parcel), 50 sc for the whole
    /// shipment, the next shipment ten minutes after one leaves unless the player hurries it.
    /// </summary>
    public class TimedCargoShipmentTests : GameTest
    {
        private const string c_strPort = "Harbor";
        // A tap on the harbour; the port menu's parcel buttons share one name, and the numbers
        // `items` gives them tell them apart.
        private const string Harbor = "tap 352 280";
        private const string PortButton = "Menu Timed Cargo Shipment Port/Scale Parent/Position Offset Parent/Position Parent/SlicedButton Button_Normal";
        private const string FillParcel = "press Button Asset_Button_FillParcel_Normal";
        private const string Ship = "press Button Asset_Button_ShipShipment_Normal";

        public TimedCargoShipmentTests(ITestOutputHelper pOutput) : base(pOutput)
        {
        }

        [Fact]
        public void AShipmentFilledParcelByParcelIsShippedAndAHurriedOneIsSentAwayEarly()
        {
            StartGame();
            Assert.Null(TimedCargoShipmentPortManager.Get.GetShipmentPort(c_strPort));
            StartPastTheTutorial();
            Type(Harbor, "frames 10", "press Button Asset_ButtonUnlock", "frames 10");
            TimeManager.Get.AdvanceDebugTimeOffset(2);
            Type("frames 10", Harbor, "frames 10");
            TimedCargoShipment pShipment = TimedCargoShipmentPortManager.Get.GetShipmentPort(c_strPort).CurrentShipment;
            Assert.True(pShipment.IsAvailable());
            Assert.Equal(new[] { "Wheat", "Wheat" }, pShipment.Parcels.Select(pParcel => pParcel.ResourceCode).ToArray());
            Assert.Equal(6, ResourceManager.Get.GetResourceCount("Wheat"));
            long lSC = ResourceManager.Get.GetResourceCount("sc");
            long lXP = ResourceManager.Get.GetResourceCount("xp");

            // Each parcel opened from the port's menu and filled with its Wheat (30 sc and 3 xp
            // each), then the full shipment shipped for its 50 sc.
            Type(Harbor, "frames 30");
            Type(FirstOpenParcel(), "frames 5", FillParcel, "frames 60");
            Assert.True(pShipment.Parcels[0].Filled);
            Assert.False(pShipment.Parcels[1].Filled);
            Type(FirstOpenParcel(), "frames 5", FillParcel, "frames 60");
            Assert.True(pShipment.Parcels[1].Filled);
            Assert.Equal(0, ResourceManager.Get.GetResourceCount("Wheat"));
            Assert.Equal(lSC + 60, ResourceManager.Get.GetResourceCount("sc"));
            Assert.Equal(lXP + 6, ResourceManager.Get.GetResourceCount("xp"));
            Type(Ship, "frames 150");
            Assert.Equal(lSC + 110, ResourceManager.Get.GetResourceCount("sc"));
            TimedCargoShipment pNext = TimedCargoShipmentPortManager.Get.GetShipmentPort(c_strPort).CurrentShipment;
            Assert.NotSame(pShipment, pNext);
            Assert.False(pNext.IsAvailable());

            // The next shipment hurried from the port's menu, then shipped with no parcel filled:
            // the player confirms sending it away early, for no reward.
            Type(Harbor, "frames 30", "press Button Asset_Button_HurryShipment_Normal", "frames 30");
            Assert.True(pNext.IsAvailable());
            Type(Ship, "frames 30", "press Button Asset_Button_SendAwayNow_Normal", "frames 30");
            TimedCargoShipment pAfter = TimedCargoShipmentPortManager.Get.GetShipmentPort(c_strPort).CurrentShipment;
            Assert.NotSame(pNext, pAfter);
            Assert.False(pAfter.IsAvailable());
            Assert.Equal(lSC + 110, ResourceManager.Get.GetResourceCount("sc"));
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }

        // The player lists the items and presses the first open parcel: the menu's unnamed
        // buttons come in order, its close button and then the parcels that still take a press.
        private string FirstOpenParcel()
        {
            string[] ary_strNumbers = Type("items").Split('\n').Where(strLine => strLine.TrimEnd().EndsWith(PortButton)).Select(strLine => strLine.Trim().Split(' ')[1]).ToArray();
            return "press " + ary_strNumbers[1];
        }
    }
}
