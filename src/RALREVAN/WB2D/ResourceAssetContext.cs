/*
 * String constants that name the asset contexts for bubble and production timer icons.
 */
namespace RALREVAN.WB2D
{
    public class ResourceAssetContext
    {
        public const string Bubble_HarvestReady = "Building Generation Icon";
        public const string Bubble_ProductionGoodReady = "Production Structure Bubble Icon";
        public const string SingleSlotProduction_TimerIcon = "Single Slot Production Timer Icon";
    }
}
