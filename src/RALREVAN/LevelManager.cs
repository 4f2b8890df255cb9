/*
 * Keeps a shared LevelManager, set by its constructor and cleared by its finalizer if it is still
 * that instance, and offers Notify_XPChanged as an empty virtual hook that subclasses can fill in.
 */
using UnityEngine;

namespace RALREVAN
{
    public class LevelManager : GameComponent
    {
        //============================================================================
        static private LevelManager s_instance;
        public LevelManager()
        {
            s_instance = this;
        }

        //============================================================================
        ~LevelManager()
        {
            if (object.ReferenceEquals(s_instance, this))
                s_instance = null;
        }

        //============================================================================
        public static LevelManager Get
        {
            get
            {
                return s_instance;
            }
        }

        public virtual void Notify_XPChanged(string strResourceCode, bool bAlwaysHomeWorld = false)
        {
        }
    }
}
