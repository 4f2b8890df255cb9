/*
 * Abstract component base that exposes its most recently constructed instance through Get; the
 * finalizer clears that reference only while it still points at itself.
 */
using UnityEngine;
namespace  RALREVAN.WB
{
    public abstract class ToolFactory : GameComponent
    {
        private static ToolFactory s_instance;

        public ToolFactory()
        {
            s_instance = this;
        }
        public static ToolFactory Get
        {
            get { return s_instance; }
        }

        ~ToolFactory()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
    }
}
