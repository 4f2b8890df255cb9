using RALREVAN;
using Tests.WB;
using Xunit;
using Xunit.Abstractions;
using static Tests.WB.CityJobsTests;
using ResourceManager = RALREVAN.ResourceManager;
using ShipManager = Game.ShipManager;

namespace Tests.Ships
{
    /// <summary>
    /// The marina's ships in the whole game brought up by the start program's scene (offline, in a
    /// save folder of its own) from the shipped data: the marina landmark on (2, 9), restored for
    /// a coin, gives a fishing boat, which sails in from the shipyard to its dock on the water at
    /// (1, 9.5); a voyage for Fish takes four minutes, the boat sails out and comes back within
    /// its last half minute, and the Fish goes to the farm's storage (the farm is built first).
    /// </summary>
    public class MarinaTests : GameTest
    {
        // Taps on the marina and on the boat at its dock; the Fish held in the marina's menu and
        // dropped on the marina.
        private const string Marina = "tap 416 184";
        private const string Boat = "tap 368 160";
        private const string FishToMarina = "drag Button Fish_Icon 50 -968";

        public MarinaTests(ITestOutputHelper pOutput) : base(pOutput)
        {
        }

        [Fact]
        public void ABoatSailsFromTheMarinaAndItsFishIsCollected()
        {
            StartGame();
            StartPastTheTutorial();
            Type(PlaceHouseAndFarm);
            Wait(61);
            Type(FinishHouseAndFarm);
            Assert.Equal(0, ShipManager.Get.GetFirstOpenSlot());

            // The restored marina's boat sails to its dock; a tap on it opens its menu.
            Type(Marina, "frames 10", "press Button Asset_ButtonUnlock", "frames 10");
            Wait(2);
            Type(Marina, "frames 60", Boat, "frames 10");
            Assert.Equal(1, ResourceManager.Get.GetResourceCount("FishingBoat"));
            Game.Ship pBoat = ShipManager.Get.GetActiveShip(0);
            Assert.NotNull(UnityEngine.GameObject.Find("Menu Context Ship"));
            Type(OpenGround, "frames 5");

            // The Fish dropped on the marina sends the boat out to sea.
            Type(Marina, "frames 30", FishToMarina, "frames 30", OpenGround, "frames 5");
            Assert.True(pBoat.View.Position.y < 9);
            Assert.Equal(0, ResourceManager.Get.GetResourceCount("Fish"));

            // Four minutes later the boat is back at its dock and the marina's bubble gives the
            // Fish; the boat has a voyage less left.
            Wait(241);
            Type("frames 90");
            Assert.InRange(pBoat.View.Position.y, 9, 10);
            Type("press Button Fish_Icon", "frames 60");
            Assert.Equal(1, ResourceManager.Get.GetResourceCount("Fish"));
            Assert.Equal(2, pBoat.UsesLeft);
            Assert.DoesNotContain("Exception", m_pLog.ToString());
        }
    }
}
