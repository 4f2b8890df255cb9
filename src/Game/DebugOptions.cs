/*
 * Adds game-specific inspector toggles to the engine debug options. The static Get is set after
 * base Awake and cleared before base OnDestroy.
 */
using UnityEngine;

namespace Game
{
    public class DebugOptions : RALREVAN.WB2D.DebugOptions
    {
        private static DebugOptions s_instance;

        [Header("Game")]
        public bool SkipCinematic = false;

        public bool SkipTownIntro = false;

        public bool SkipTutorial = false;

        public bool QuickChestPresentation = false;

        public bool AlwaysGiveTuningChangeRewards = false;

        public bool DesignMode = false;

        public static DebugOptions Get { get { return s_instance; } }

        protected override void Awake()
        {
            base.Awake();
            s_instance = this;
        }

        protected override void OnDestroy()
        {
            s_instance = null;
            base.OnDestroy();
        }
    }
}
