/*
 * Registers the TK2D layer's game component types with the engine singleton through one static
 * method. The class holds no state. Only types named here by generic argument are registered by
 * this code, so a new component type for this layer needs its own line in the method.
 */
using UnityEngine;

namespace RALREVAN.TK2D
{
	public class GameComponentRegistrar
    {
        /// <summary>
        /// Callers use the static method directly, so creating an instance does nothing useful.
        /// </summary>
        public GameComponentRegistrar()
        { }

        /// <summary>
        /// Makes 26 registration calls on RALREVANEngine.Get, one per type, in the order listed.
        /// Run it once the engine singleton is reachable.
        /// </summary>
        public static void RegisterGameComponentTypes()
        {
            RALREVANEngine.Get.RegisterGameComponentType<AssetBundleHelper>();
            RALREVANEngine.Get.RegisterGameComponentType<CommandLine>();
            RALREVANEngine.Get.RegisterGameComponentType<ConsoleWindowManager>();
            RALREVANEngine.Get.RegisterGameComponentType<CustomDooberPresentationManager>();
            RALREVANEngine.Get.RegisterGameComponentType<DebugStats>();
            RALREVANEngine.Get.RegisterGameComponentType<DeviceOrientationHandler>();
            RALREVANEngine.Get.RegisterGameComponentType<DirectorScriptCharacterSpecManager>();
            RALREVANEngine.Get.RegisterGameComponentType<DirectorScriptManager>();
            RALREVANEngine.Get.RegisterGameComponentType<DirectorScriptRunner>();
            RALREVANEngine.Get.RegisterGameComponentType<DooberTransactionManager>();
            RALREVANEngine.Get.RegisterGameComponentType<EventHandler>();
            RALREVANEngine.Get.RegisterGameComponentType<FloatingTextManager>();
            RALREVANEngine.Get.RegisterGameComponentType<FloatingTextPresentationManager>();
            RALREVANEngine.Get.RegisterGameComponentType<JSONData>();
            RALREVANEngine.Get.RegisterGameComponentType<LetterBoxManager>();
            RALREVANEngine.Get.RegisterGameComponentType<MenuManager>();
            RALREVANEngine.Get.RegisterGameComponentType<RequirementsChecker>();
            RALREVANEngine.Get.RegisterGameComponentType<ResourceDooberFactory>();
            RALREVANEngine.Get.RegisterGameComponentType<ResourceDooberManager>();
            RALREVANEngine.Get.RegisterGameComponentType<ResourceLoadingManager>();
            RALREVANEngine.Get.RegisterGameComponentType<SplashIntro>();
            RALREVANEngine.Get.RegisterGameComponentType<SpriteDepths>();
            RALREVANEngine.Get.RegisterGameComponentType<StandardWidgets>();
            RALREVANEngine.Get.RegisterGameComponentType<TK2DFactory>();
            RALREVANEngine.Get.RegisterGameComponentType<TouchableViewTouchLocationConverter>();
            // ResourceSpecManager comes after an otherwise alphabetical list.
            RALREVANEngine.Get.RegisterGameComponentType<ResourceSpecManager>();
        }
    }
}
