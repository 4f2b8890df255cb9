using RALREVAN;
using RALREVAN.WB;
using Xunit;
using Xunit.Abstractions;
using static Tests.WB.CityJobsTests;
using ResourceManager = RALREVAN.ResourceManager;
using WorldObjectManager = RALREVAN.WB.WorldObjectManager;

namespace Tests.WB
{
    /// <summary>
    /// The flower field, a production structure of one slot, and the electric company, a utility
    /// whose taps make Electricity, in the whole game of the start program's scene (offline) from
    /// the shipped data: the field from the vault's production tab (its second card) on (12, 4)
    /// and the silo that stores its goods (the third) on (16, 4), Flowers in four minutes (longer than the harbour's parcels ask) and
    /// Sunflowers made of one Electricity, and the electric company on (16, 12).
    /// </summary>
    public class FlowerFieldTests : GameTest
    {
        // The field's goods held in its menu and dropped on the field (its first and second), the
        // finished good's collection tool dropped on it, the hurry button of its timer; the vault's
        // second, third and fourth production cards; taps on the field, the electric company's
        // cell (19, 15) and its place.
        private const string FlowersToField = "drag Button Flowers_Icon 55 -1075";
        private const string SunflowersToField = "drag Button Sunflowers_Icon -55 -1075";
        private const string CollectFromField = "drag Button CollectionTool_FlowerField 0 -1075";
        private const string Hurry = "press Timer Bar/ButtonWithCost/Button_Parent/Button Asset_Button_Normal";
        private const string Card = "drag Menu CardInventory/Scale Parent/Position Offset Parent/Position Parent/ScrollableMenu/ScrollableArea ScrollableArea/Background ";
        private const string Field = House;
        private const string ElectricCompany = "tap 768 520";

        public FlowerFieldTests(ITestOutputHelper pOutput) : base(pOutput)
        {
        }

        [Fact]
        public void TheFlowerFieldGrowsFlowersInItsOneSlotAndTheyAreCollected()
        {
            BuildFieldAndSilo();

            // The Flowers fill the field's one slot: its menu shows their timer, not the goods.
            Type(Field, "frames 30", FlowersToField, "frames 10", OpenGround, "frames 5");
            Assert.Equal(1, FlowerField().ActionQueue.GetNumQueueSlots());
            Assert.True(FlowerField().ActionQueue.HasActionThatIsStarted());
            Assert.Contains("took no touch", Type(Field, "frames 30", SunflowersToField, "frames 10", OpenGround, "frames 5"));

            Wait(241);
            Type(Field, "frames 30", CollectFromField, "frames 30", OpenGround, "frames 5");

            Assert.Equal(1, ResourceManager.Get.GetResourceCount("Flowers"));
            Assert.False(FlowerField().ActionQueue.HasActionThatIsStarted());
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }

        [Fact]
        public void TheFlowersAreHurriedForHardCurrency()
        {
            BuildFieldAndSilo();
            long lHC = ResourceManager.Get.GetResourceCount("hc");

            // No time passes: the hurried Flowers are ready at once.
            Type(Field, "frames 30", FlowersToField, "frames 10", OpenGround, "frames 5", Field, "frames 30", Hurry, "frames 30", CollectFromField, "frames 30", OpenGround, "frames 5");

            Assert.True(ResourceManager.Get.GetResourceCount("hc") < lHC);
            Assert.Equal(1, ResourceManager.Get.GetResourceCount("Flowers"));
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }

        [Fact]
        public void SunflowersWithoutElectricityLeadToTheElectricCompanyWhoseTapsMakeIt()
        {
            BuildFieldAndSilo();

            // Sunflowers without Electricity open the utility's menu, whose accept button opens
            // the vault at the electric company's card.
            Type(Field, "frames 30", SunflowersToField, "frames 30");
            Assert.True(Game.Menu_NoPresources.Get.Showing);
            Assert.False(FlowerField().ActionQueue.HasActionThatIsStarted());
            Type("press Button Asset_Button_Accept_Normal", "frames 60");
            Assert.True(Game.Menu_Inventory.Get.Showing);

            // The company built, two taps run it and in ten seconds it gives an Electricity.
            Type(Card + "6000 -4800", "tap 768 488", "frames 5", Confirm, "frames 10", OpenGround, "frames 5");
            Wait(61);
            Type(ElectricCompany, "frames 30", OpenGround, "frames 5", ElectricCompany, "frames 30", ElectricCompany, "frames 400");
            Assert.Equal(1, ResourceManager.Get.GetResourceCount("Electricity"));

            Type(Field, "frames 30", SunflowersToField, "frames 30", OpenGround, "frames 5");
            Assert.True(FlowerField().ActionQueue.HasActionThatIsStarted());
            Assert.Equal(0, ResourceManager.Get.GetResourceCount("Electricity"));
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }

        // A utility's tuned emitter with no end phase runs for its time to play once its delay
        // is out, and then ends (here on the mailbox, as the electric company's would).
        [Fact]
        public void AUtilitysEmitterWithoutAnEndPhaseRunsForItsTimeToPlay()
        {
            StartGame();
            Game.JSON_Tuning_Game.JSON_Utilities.JSON_SimpleEmitterData pConfig = new Game.JSON_Tuning_Game.JSON_Utilities.JSON_SimpleEmitterData { Delay = 1, TimeToPlay = 5, EmitterID = "Sparks", OffsetFromBuilding = new System.Collections.Generic.List<int> { 0, 0 } };
            object pEmitter = System.Activator.CreateInstance(typeof(Game.UtilityStructure).GetNestedType("EmitterData", System.Reflection.BindingFlags.NonPublic), pConfig, WorldObjectOrganizer.Get.GetLandmarkBuilding("Mailbox"));
            System.Func<float, bool> pUpdate = fSeconds => (bool)pEmitter.GetType().GetMethod("Update").Invoke(pEmitter, new object[] { fSeconds });

            Assert.True(pUpdate(1.0f));
            Assert.True(pUpdate(4.5f));
            Assert.False(pUpdate(1.0f));
        }

        // A new player past the splash and the tutorial, the field and the silo from the vault's
        // production tab, both built.
        private void BuildFieldAndSilo()
        {
            StartGame();
            StartPastTheTutorial();
            Type(Vault, "frames 30", "press SlicedButton Asset_Button_Tab_Production_Normal", "frames 5", Card + "3000 -2450", Field, "frames 5", Confirm, "frames 10", OpenGround, "frames 5",
                 Vault, "frames 30", "press SlicedButton Asset_Button_Tab_Production_Normal", "frames 5", Card + "100 -480", Farm, "frames 5", Confirm, "frames 10", OpenGround, "frames 5");
            Wait(61);
            Type(Field, "frames 30", OpenGround, "frames 5", Farm, "frames 30", OpenGround, "frames 5");
            Assert.True(FlowerField().BuildingObject.IsConstructed());
        }

        private static Game.ProductionStructure FlowerField()
        {
            BuildingObject pField = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(new Vector2i(12, 4)) as BuildingObject;
            Assert.Equal("P_FlowerFieldFoundation", pField.Spec.UniqueWorldObjectID);
            return ProductionStructureManager.Get.GetProductionStructure(pField.UniqueProductionStructureInstanceID) as Game.ProductionStructure;
        }
    }
}
