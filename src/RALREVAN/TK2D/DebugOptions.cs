/*
 * Holds boolean debug switches set on a scene component and exposes the last awoken instance
 * through a static getter, which OnDestroy sets back to null.
 */
namespace RALREVAN.TK2D
{
    using UnityEngine;

    public sealed class DebugOptions : BaseBehaviour
    {
        private static DebugOptions s_instance;

        public bool ShowConsoleWindowAtStartup;
        public bool QuickDirectorScript;
        public bool SkipTapToContinue;
        public bool ShowTextBounds;
        public bool InstantDoobers;
        public bool DisableMapDoubleClick;
        public bool NoResourceStoreProducts;

        /// <summary>
        /// Returns null before any instance has run Awake, so callers must null-check.
        /// </summary>
        public static DebugOptions Get
        {
            get { return s_instance; }
        }

        void Awake()
        {
            s_instance = this;
        }

        void OnDestroy()
        {
            s_instance = null;
        }
    }
}
