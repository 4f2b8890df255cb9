using RALREVAN;
using Tests.WB;
using Xunit;
using Xunit.Abstractions;
using static Tests.WB.CityJobsTests;
using ResourceManager = RALREVAN.ResourceManager;

namespace Tests.Transport
{
    /// <summary>
    /// The parcel search service in the whole game brought up by the start program's scene
    /// (offline, in a save folder of its own) from the shipped data: its building (PennysParcels_01,
    /// 10 sc, a minute to build) is the first card of the vault's decorations tab; once built, its
    /// first hour of services is free; a search and a delivery take a minute each.
    /// </summary>
    public class ParcelServiceTests : GameTest
    {
        // A tap on the service's building at (12, 4) and one on empty ground.
        private const string Service = "tap 896 296";
        private const string Ground = OpenGround;

        public ParcelServiceTests(ITestOutputHelper pOutput) : base(pOutput)
        {
        }

        [Fact]
        public void TheParcelServiceFindsAnItemAndDeliversIt()
        {
            StartGame();
            StartPastTheTutorial();
            Type(Vault, "frames 30", "press SlicedButton Asset_Button_Tab_Decorations_Normal", "frames 5",
                 FirstCard, Cell_14_6, "frames 5", Confirm, "frames 10", Ground, "frames 5");
            TimeManager.Get.AdvanceDebugTimeOffset(61);
            Type("frames 10", Service, "frames 30", Ground, "frames 5");
            long lLumber = ResourceManager.Get.GetResourceCount("Lumber");

            // The service's menu offers the goods of the first storage (the Lumber); the search
            // takes its minute, then the found Lumber is bought in its smallest lot (one or two, at
            // its market value of 20 sc each).
            Type(Service, "frames 30", "press SlicedButton Asset_Button_PennySearch_Normal", "frames 10");
            Assert.Equal("Lumber", Game.PennysParcelsManager.Get.GetResourcePurchased());
            TimeManager.Get.AdvanceDebugTimeOffset(61);
            long lSC = ResourceManager.Get.GetResourceCount("sc");
            Type("frames 10", Service, "frames 30", "press SlicedButton Asset_Button_PennyPurchase1_Normal", "frames 10");
            int iQuantity = Game.PennysParcelsManager.Get.GetQuantityPurchased();
            Assert.InRange(iQuantity, 1, 2);
            Assert.Equal(lSC - 20 * iQuantity, ResourceManager.Get.GetResourceCount("sc"));
            Assert.Equal(lLumber, ResourceManager.Get.GetResourceCount("Lumber"));

            // Delivered a minute later: a tap on the building collects it.
            TimeManager.Get.AdvanceDebugTimeOffset(61);
            Type("frames 10", Service, "frames 90");
            Assert.Equal(lLumber + iQuantity, ResourceManager.Get.GetResourceCount("Lumber"));

            // Past its free hour the service is hired for an hour (10 sc); the next find is
            // refused without the coins, and the menu of the missing coins opens.
            TimeManager.Get.AdvanceDebugTimeOffset(3600);
            lSC = ResourceManager.Get.GetResourceCount("sc");
            Type("frames 10", Service, "frames 30", "press Menu Penny Hire Services/Scale Parent/Position Offset Parent/Position Parent/Entry/SlicedButton Asset_Button_PennyHire_Normal", "frames 10", Service, "frames 30", "press SlicedButton Asset_Button_PennySearch_Normal", "frames 10");
            Assert.Equal(lSC - 10, ResourceManager.Get.GetResourceCount("sc"));
            TimeManager.Get.AdvanceDebugTimeOffset(61);
            ResourceManager.Get.SetResourceCount("sc", 0);
            Type("frames 10", Service, "frames 30", "press SlicedButton Asset_Button_PennyPurchase1_Normal", "frames 30");
            Assert.True(RALREVAN.WB.Menu_NotEnoughResources.Get.Showing);
            TimeManager.Get.AdvanceDebugTimeOffset(61);
            Type("press Menu Not Enough Resources/Scale Parent/Position Offset Parent/Position Parent/Button Asset_Button_Close_Normal", "frames 10", Service, "frames 90");
            Assert.Equal(lLumber + iQuantity, ResourceManager.Get.GetResourceCount("Lumber"));
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }
    }
}
