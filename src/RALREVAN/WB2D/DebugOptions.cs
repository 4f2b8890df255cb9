using UnityEngine;

namespace RALREVAN.WB2D
{
    /// <summary>
    /// Scene singleton: Get returns null before Awake runs and after OnDestroy.
    /// </summary>
    public class DebugOptions : RALREVAN.WB.DebugOptions
    {
        private static DebugOptions s_instance = null;

        [Header("World Builder 2D")]
        public bool RegenerateMap = false;
        public bool BuildingUpgradesAreInstantaneous = false;

        static public DebugOptions Get { get { return s_instance; } }

        // Mono Overrides
        protected override void Awake()
        {
            base.Awake();
            s_instance = this;
        }

        protected override void OnDestroy()
        {
            // Cleared before the base teardown so Get never hands out a component that is being
            // destroyed.
            s_instance = null;
            base.OnDestroy();
        }
    }
}
