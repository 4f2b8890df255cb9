/*
 * Lets the tutorial hold back production resources ahead of the engine's own unlock rules.
 */
using RALREVAN;

namespace Game
{
    public class ProductionPipelineManager : RALREVAN.WB.ProductionPipelineManager
    {
        private static ProductionPipelineManager s_instance;

        public ProductionPipelineManager()
        {
            s_instance = this;
        }

        ~ProductionPipelineManager()
        {
            if (object.ReferenceEquals(s_instance, this))
                s_instance = null;
        }

        public static ProductionPipelineManager Get
        {
            get { return s_instance; }
        }

        public override bool IsProductionResourceUnlocked(string strProductionGoodID)
        {
            // A resource disabled by the tutorial reads as locked whatever the base check says;
            // otherwise the base decides.
            if (TutorialManager.Get.ShouldDisableProductionResources(strProductionGoodID))
                return false;

            return base.IsProductionResourceUnlocked(strProductionGoodID);
        }
    }
}
