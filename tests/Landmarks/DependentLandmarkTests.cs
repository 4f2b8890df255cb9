using RALREVAN;
using RALREVAN.WB;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using static Tests.WB.CityJobsTests;

namespace Tests.Landmarks
{
    /// <summary>
    /// A landmark that waits on another, in the whole game of the start program's scene
    /// (offline): the lighthouse on (12, 20) can't be restored until the harbour on (4, 13) is.
    /// </summary>
    public class DependentLandmarkTests : Tests.WB.GameTest
    {
        public DependentLandmarkTests(ITestOutputHelper pOutput) : base(pOutput)
        {
        }

        [Fact]
        public void TheLighthousesGoButtonTakesThePlayerToTheHarbourItWaitsOn()
        {
            StartGame();
            BuildingObject pLighthouse = WorldObjectOrganizer.Get.GetLandmarkBuilding("Lighthouse");
            BuildingObject pHarbour = WorldObjectOrganizer.Get.GetLandmarkBuilding("Harbor");

            // A tap on the lighthouse opens the menu that names the landmark it waits on.
            StartPastTheTutorial();
            Type("tap 384 488", "frames 30");
            Assert.True(Menu_LandmarkRestore_Dependant.Get.Showing);
            Assert.Contains("restore the harbour first", Menu_LandmarkRestore_Dependant.Get.GetText("Text_Description").GetText());

            // Its Go button centres the view on the harbour and opens the harbour's restore offer,
            // whose unlock restores it (the view's centre is now the harbour).
            Type("press SlicedButton Asset_Button_GoToLandmark_Normal", "frames 60");
            Assert.False(Menu_LandmarkRestore_Dependant.Get.Showing);
            Assert.Equal(GameUtility.GetWorldObjectCenterGridPosition(pHarbour), WorldView.Get.GetPreciseGridLocationFromScreenPosition(new Vector2(Screen.width / 2, Screen.height / 2)));
            Assert.True(Game.Menu_FeatureTease.Get.Showing);

            // A tap beside the offer, on open ground at (10, 21), takes no coins and restores
            // nothing (the offer's buttons have no size), and closes the offer, as a tap on the
            // town does; a tap on the harbour opens it again.
            long lSC = RALREVAN.ResourceManager.Get.GetResourceCount("sc");
            int iLevel = pHarbour.Level;
            Type("tap 576 536", "frames 30");
            Assert.Equal(lSC, RALREVAN.ResourceManager.Get.GetResourceCount("sc"));
            Assert.Equal(iLevel, pHarbour.Level);
            Assert.False(pHarbour.IsRestoring());
            Assert.False(Game.Menu_FeatureTease.Get.Showing);
            Type("tap 640 360", "frames 30");
            Assert.True(Game.Menu_FeatureTease.Get.Showing);
            Type("press Button Asset_ButtonUnlock", "frames 10");
            Wait(2);
            Type("tap 640 360", "frames 30");

            // The harbour restored, the lighthouse waits no more.
            Assert.True(pHarbour.IsRestored());
            Assert.Equal(WorldObject.State.LANDMARK_DEPENDENCY_INACTIVE_AVAILABLE, pLighthouse.Level);
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }
    }
}
