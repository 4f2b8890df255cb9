/*
 * Extends the base event handler for 2D. Most notifications run the base handling first, then
 * forward to the audio manager, the speech bubbles or the interact tool. Forwarding to the tool
 * happens only while that tool is active. The latest constructed handler is exposed through Get.
 */
namespace RALREVAN.WB2D
{
    using RALREVAN.WB;

    public class EventHandler : RALREVAN.WB.EventHandler
    {
        // Statics
        private static EventHandler s_instance = null;

        static EventHandler()
        {

        }

        public static EventHandler Get
        {
            get { return s_instance; }
        }

        public EventHandler()
        {
            s_instance = this;
        }

        ~EventHandler()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }


        // Methods
        public override void Notify_WorldViewChanged()
        {
            base.Notify_WorldViewChanged();

            AudioManager.Get.Notify_WorldViewChanged();
            BubbleView_SpeechBubble.Notify_WorldViewChanged();
        }

        public override void Notify_ClickInWorld()
        {
            // After base handling, a click in the world closes the interact tool.
            base.Notify_ClickInWorld();

            ToolManager.Get.DeactivateActiveTool<Tool_InteractWithObject>();
        }

        public override void Notify_ProductionGoodFinished(RALREVAN.WB.ProductionStructure pProductionStructure, string strResourceProduced)
        {
            base.Notify_ProductionGoodFinished(pProductionStructure, strResourceProduced);

            if (ToolManager.Get.IsToolActive<Tool_InteractWithObject>())
            {
                Tool_InteractWithObject pTool = ToolManager.Get.GetTool<Tool_InteractWithObject>();
                pTool.Notify_ProductionGoodFinished(pProductionStructure);
            }
        }

        public override void Notify_ProductionGoodQueued(RALREVAN.WB.ProductionStructure pProductionStructure, string strResourceQueued)
        {
            base.Notify_ProductionGoodQueued(pProductionStructure, strResourceQueued);

            if (ToolManager.Get.IsToolActive<Tool_InteractWithObject>())
            {
                Tool_InteractWithObject pTool = ToolManager.Get.GetTool<Tool_InteractWithObject>();
                pTool.Notify_ProductionGoodQueued(pProductionStructure);
            }
        }

        public override void Notify_ResourcesChanged(string strResourceCode)
        {
            base.Notify_ResourcesChanged(strResourceCode);

            if (ToolManager.Get.IsToolActive<Tool_InteractWithObject>())
            {
                Tool_InteractWithObject pTool = ToolManager.Get.GetTool<Tool_InteractWithObject>();
                pTool.Notify_ResourcesChanged();
            }
        }

        /// <summary>
        /// New virtual hook with an empty body; BuildingUpgradePresentation calls it after starting
        /// an upgrade.
        /// </summary>
        public virtual void Notify_BuildingUpgraded(BuildingObject pBuildingObject)
        {

        }

        /// <summary>
        /// Unlike the other overrides, this one does not call the base implementation. The event
        /// reaches the interact tool only when that tool is active.
        /// </summary>
        public override void Notify_SocialUserEventChanged(int iEventType)
        {
            if (ToolManager.Get.IsToolActive<Tool_InteractWithObject>())
            {
                Tool_InteractWithObject pTool = ToolManager.Get.GetTool<Tool_InteractWithObject>();
                pTool.Notify_SocialUserEventChanged(iEventType);
            }
        }
    }
}
