/*
 * Engine behaviour that boots the game and drives per-frame updates. Start registers game
 * component types from each library, instantiates the components, caches the device orientation
 * and launches scene startup. SceneStartup runs GameLogic's startup as a separate coroutine and
 * advances the splash intro one step at a time until GameLogic reports completion, then runs the
 * splash's final step. Update and LateUpdate forward to the engine's component passes while
 * m_bAllowUpdate is true. The static Get is valid between Awake and OnDestroy.
 */
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using RALREVAN.WB2D;

using System.Collections;
using UnityEngine;
using DeviceOrientationHandler = RALREVAN.TK2D.DeviceOrientationHandler;

namespace Game
{
    public class AppFlow : RALREVAN.WB2D.Engine
    {
        private static AppFlow s_instance;

        // Debug options
        public GameObject DebugOptions_Monopoly;
        public GameObject DebugOptions_Game;
        public GameObject DebugOptions_TK2D;
        public GameObject DebugOptions_Base;

        /// <summary>
        /// When false, both Update and LateUpdate skip the engine component passes.
        /// </summary>
        private bool m_bAllowUpdate = true;

        private JSON_Startup_Game m_Startup_Game;

        public static AppFlow Get { get { return s_instance; } }

        protected override void Awake()
        {
            base.Awake();
            // This runs after base.Awake, so base setup is done before Get exposes the instance.
            s_instance = this;
        }

        protected override void OnDestroy()
        {
            s_instance = null;
            
            base.OnDestroy();
        }

        /// <summary>
        /// Every registrar runs before InstantiateGameComponents, so components from all libraries
        /// are registered when instantiation happens.
        /// </summary>
        private void Start()
        {
            // Register game component types
            RALREVAN.GameComponentRegistrar.RegisterGameComponentTypes();
            RALREVAN.TK2D.GameComponentRegistrar.RegisterGameComponentTypes();
            RALREVAN.Prime31.GameComponentRegistrar.RegisterGameComponentTypes();
            RALREVAN.WB.GameComponentRegistrar.RegisterGameComponentTypes();
            RALREVAN.WB2D.GameComponentRegistrar.RegisterGameComponentTypes();
            Dalvatia.GameComponentRegistrar.RegisterGameComponentTypes();
            Game.GameComponentRegistrar.RegisterGameComponentTypes();

            RALREVANEngine.Get.InstantiateGameComponents();
            DeviceOrientationHandler.Get.CacheDeviceOrientation();

            // The startup coroutine is wrapped in GameLogic's TrackCoroutine.
            StartCoroutine(GameLogic.Get.TrackCoroutine(SceneStartup()));
        }

        private void Update()
        {
            if (!m_bAllowUpdate)
                return;

            RALREVANEngine.Get.UpdateGameComponents();
        }

        private void LateUpdate()
        {
            if (!m_bAllowUpdate)
                return;

            RALREVANEngine.Get.LateUpdateGameComponents();
        }

        private IEnumerator SceneStartup()
        {
            // Four loading milestones are declared to the splash intro before any step executes.
            SplashIntro.Get.SetNumberOfLoadingMilestones(4);

            // GameLogic's startup is started here but not awaited. The loop below polls it for
            // completion instead.
            StartCoroutine(GameLogic.Get.TrackCoroutine(GameLogic.Get.SceneStartup()));

            // Each pass waits for one splash step to finish before checking again. If startup is
            // already complete, no ordinary step runs.
            while (!GameLogic.Get.IsSceneStartupComplete())
                yield return RALREVANEngine.Get.StartCoroutine(SplashIntro.Get.TrackCoroutine(SplashIntro.Get.ExecuteNextStep()));

            // The final splash step runs once, only after GameLogic reports startup complete.
            yield return RALREVANEngine.Get.StartCoroutine(SplashIntro.Get.TrackCoroutine(SplashIntro.Get.ExecuteFinalStep()));
        }
    }
}
