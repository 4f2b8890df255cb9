/*
 * Registers the WB2D game component types with the engine in one static call, covering audio,
 * bubbles, buildings, people, tools, VFX, input and the world map, object, terrain and view
 * systems. The class holds no state, and each line is one RegisterGameComponentType call. A type
 * absent from this list is not registered by this method.
 */
using System;

namespace RALREVAN.WB2D
{
    public class GameComponentRegistrar
    {
        /// <summary>
        /// Each call is generic over the type alone and passes no instance, so this method does not
        /// choose which object backs a type. The calls run in the listed order, one per type, with
        /// no type repeated.
        /// </summary>
        public static void RegisterGameComponentTypes()
        {
            RALREVANEngine.Get.RegisterGameComponentType<AudioManager>();
            RALREVANEngine.Get.RegisterGameComponentType<BubbleFactory>();
            RALREVANEngine.Get.RegisterGameComponentType<BubbleViewManager>();
            RALREVANEngine.Get.RegisterGameComponentType<BuildingConstructionHelpManager>();
            RALREVANEngine.Get.RegisterGameComponentType<BuildingOrderHelpManager>();
            RALREVANEngine.Get.RegisterGameComponentType<BuildingUpgradePresentation>();
            RALREVANEngine.Get.RegisterGameComponentType<CarFactory>();
            RALREVANEngine.Get.RegisterGameComponentType<DirectorScriptRunner>();
            RALREVANEngine.Get.RegisterGameComponentType<EventHandler>();
            RALREVANEngine.Get.RegisterGameComponentType<FlyingObjectFactory>();
            RALREVANEngine.Get.RegisterGameComponentType<FlyingObjectManager>();
            RALREVANEngine.Get.RegisterGameComponentType<GameLogic>();
            RALREVANEngine.Get.RegisterGameComponentType<HUDEventManager>();
            RALREVANEngine.Get.RegisterGameComponentType<JSONData>();
            RALREVANEngine.Get.RegisterGameComponentType<MenuClickHandler>();
            RALREVANEngine.Get.RegisterGameComponentType<ObjectIntensityManager>();
            RALREVANEngine.Get.RegisterGameComponentType<PathfinderDebugManager>();
            RALREVANEngine.Get.RegisterGameComponentType<PersonFactory>();
            RALREVANEngine.Get.RegisterGameComponentType<PersonSeekManager>();
            RALREVANEngine.Get.RegisterGameComponentType<PersonSpecManager>();
            RALREVANEngine.Get.RegisterGameComponentType<ProductionStructureManager>();
            RALREVANEngine.Get.RegisterGameComponentType<RequirementsChecker>();
            RALREVANEngine.Get.RegisterGameComponentType<ResourceDooberFactory>();
            RALREVANEngine.Get.RegisterGameComponentType<Sorting>();
            RALREVANEngine.Get.RegisterGameComponentType<SpriteDepths>();
            RALREVANEngine.Get.RegisterGameComponentType<StructureGrabber>();
            RALREVANEngine.Get.RegisterGameComponentType<TimerBarManager>();
            RALREVANEngine.Get.RegisterGameComponentType<ToolFactory>();
            RALREVANEngine.Get.RegisterGameComponentType<ToolManager>();
            RALREVANEngine.Get.RegisterGameComponentType<VFXManager>();
            RALREVANEngine.Get.RegisterGameComponentType<WorldInput>();
            RALREVANEngine.Get.RegisterGameComponentType<WorldMapExpansionManager>();

            // The world culler, object, surface, terrain, text and view types come after a blank
            // line, but they are registered by the same call as the rest.
            RALREVANEngine.Get.RegisterGameComponentType<WorldCuller>();
            RALREVANEngine.Get.RegisterGameComponentType<WorldObjectFactory>();
            RALREVANEngine.Get.RegisterGameComponentType<WorldObjectManager>();
            RALREVANEngine.Get.RegisterGameComponentType<WorldObjectSpecManager>();
            RALREVANEngine.Get.RegisterGameComponentType<WorldSurfaceManager>();
            RALREVANEngine.Get.RegisterGameComponentType<WorldTerrainView>();
            RALREVANEngine.Get.RegisterGameComponentType<WorldTextView>();
            RALREVANEngine.Get.RegisterGameComponentType<WorldView>();
        }
    }
}
