/*
 * Builds a tree of debug menu entries from text, one entry per line, and opens or closes debug
 * menus for its nodes. Menus route button presses back to DebugCommandHandler. Its ProcessCommand
 * asks CreateDebugMenu whether a name is a submenu before treating it as a command, so Initialize
 * must run before any menu is opened.
 */
using RALREVAN;

namespace RALREVAN.WB
{
    public class DebugMenuHandler : GameComponent
    {
        #region Singleton
        static DebugMenuHandler s_instance;
        public DebugMenuHandler()
        {
            s_instance = this;
        }
        public new static DebugMenuHandler Get
        {
            get
            {
                return s_instance;
            }
        }
        ~DebugMenuHandler()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        #endregion

        StringTreeNode m_pRootNode;

        public void Initialize(string strAllDebugButtons)
        {
            var lstAllDebugButtons = RALREVAN.Util.Text.GetLines(strAllDebugButtons);
            m_pRootNode = new StringTreeNode(lstAllDebugButtons, 0, 2);
        }

        public bool CreateDebugMenu(string strMenu)
        {
            var pNode = m_pRootNode.FindNode(strMenu);
            if (pNode != null)
            {
                // Only nodes with children become menus; a leaf or unknown name returns false, so
                // the caller runs it as a command.
                if (pNode.Children != null)
                {
                    RALREVAN.TK2D.Menu_Debug.Get.Create(
                        pNode.Name,
                        pNode.GetFullName(),
                        pNode.ParentNode == null,
                        pNode.GetChildNames(),
                        SpriteDepths.Get.Menu_Debug_MinDepth,
                        SpriteDepths.Get.Menu_Debug_TouchInterceptor,
                        DebugCommandHandler.Get.ProcessCommand,
                        DebugCommandHandler.Get.ShouldHighlightButton
                        );
                    return true;
                }
            }
            return false;
        }

        public void CloseDebugMenu(string strMenu)
        {
            var pNode = m_pRootNode.FindNode(strMenu);
            RALREVAN.TK2D.Menu_Debug.Get.Destroy();
            // Closing reopens the parent menu, so Close steps back one level; at the root it just
            // closes.
            if (pNode.ParentNode != null)
                CreateDebugMenu(pNode.ParentNode.GetFullName());
        }
    }
}
