/*
 * A game-side inbox menu that, after the base teardown, deactivates the active tools if the
 * interact tool is targeting the Mailbox landmark building. It keeps its own static instance for
 * Get, hiding the base class's field.
 */
using RALREVAN.TK2D;

namespace Game
{
    public class Menu_Inbox : RALREVAN.WB.Menu_Inbox
    {
        public Menu_Inbox()
        {
            s_instance = this;
        }

        ~Menu_Inbox()
        {
            if (ReferenceEquals(s_instance, this))
            {
                s_instance = null;
            }
        }

        #region PublicInterface.

        public new static Menu_Inbox Get
        {
            get
            {
                return s_instance;
            }
        }

        public override void Destroy()
        {
            base.Destroy();

            // Interactions with any other object are left running, and only an interaction with
            // the Mailbox landmark is ended.
            if (ToolManager.Get.IsToolActive<Tool_InteractWithObject>() == true)
            {
                if (ToolManager.Get.GetTool<Tool_InteractWithObject>().WorldObject == WorldObjectOrganizer.Get.GetLandmarkBuilding("Mailbox"))
                {
                    ToolManager.Get.DeactivateActiveTools();
                }
            }
        }

        #endregion

        #region Members

        static new Menu_Inbox s_instance;

        #endregion
    }
}
