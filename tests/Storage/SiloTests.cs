using RALREVAN;
using RALREVAN.WB;
using Xunit;
using Xunit.Abstractions;
using static Tests.WB.CityJobsTests;
using ResourceManager = RALREVAN.ResourceManager;

namespace Tests.Storage
{
    /// <summary>
    /// The silo, the storage of the goods of inventory 1 (flowers, sunflowers, electricity), in
    /// the whole game of the start program's scene (offline): built from the vault's production
    /// tab for 50 sc in a minute, it stores 50 goods, and 25 more for each upgrade, the first for
    /// a flower.
    /// </summary>
    public class SiloTests : Tests.WB.GameTest
    {
        private const string Silo = Cell_14_6;
        private const string SiloCard = "drag Menu CardInventory/Scale Parent/Position Offset Parent/Position Parent/ScrollableMenu/ScrollableArea ScrollableArea/Background 100 -480";

        public SiloTests(ITestOutputHelper pOutput) : base(pOutput)
        {
        }

        [Fact]
        public void ASiloShowsItsGoodsAndIsUpgradedForAFlowerBoughtFromItsMenu()
        {
            StartGame();
            StartPastTheTutorial();
            Type(Vault, "frames 30", "press SlicedButton Asset_Button_Tab_Production_Normal", "frames 5", SiloCard, Silo, "frames 5", Confirm, "frames 10", OpenGround, "frames 5");
            Wait(61);
            Type(Silo, "frames 30", OpenGround, "frames 5");
            long lHC = ResourceManager.Get.GetResourceCount("hc");

            // Its menu counts the goods it stores over its capacity; the upgrade wants a flower
            // that the player hasn't, so its button takes no press until the flower is bought.
            Type(Silo, "frames 30");
            Game.Menu_Context_Building_Storage pMenu = ToolManager.Get.GetTool<RALREVAN.WB2D.Tool_InteractWithObject>().ContextMenu.BaseMenu as Game.Menu_Context_Building_Storage;
            Assert.Equal("0/50", pMenu.GetText("Text_Count").GetText());
            Type("press SlicedButton Asset_Button_StorageUpgrade_Normal", "frames 10", "press SlicedButton Asset_Button_IncreaseStorage_Normal", "frames 10");
            Assert.Equal(50, StorageCapacityManager.Get.GetMaxCapacity(1));
            Type("press Button Asset_Button_AddResource_Normal", "frames 10");
            Assert.Equal(lHC - 1, ResourceManager.Get.GetResourceCount("hc"));
            Assert.Equal("1/50", pMenu.GetText("Text_Count").GetText());

            Type("press SlicedButton Asset_Button_IncreaseStorage_Normal", "frames 30");
            Assert.Equal(75, StorageCapacityManager.Get.GetMaxCapacity(1));
            Assert.Equal(0, ResourceManager.Get.GetResourceCount("Flowers"));
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }
    }
}
