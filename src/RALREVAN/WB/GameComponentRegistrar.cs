/*
 * Registers 117 game component types with the engine, one call per type, in a fixed sequence. The
 * single static method takes no input and holds no state. The relative order of its calls is the
 * only thing it encodes, so a new type is added by inserting one call at the position it needs.
 */
using UnityEngine;
using System;

namespace RALREVAN.WB
{
    /// <summary>
    /// Holds only the static registration method and has no instance members.
    /// </summary>
    public class GameComponentRegistrar
    {
        /// <summary>
        /// Registers all of the manager types in the proper order.
        /// </summary>
        public static void RegisterGameComponentTypes()
        {
            // Each call goes through RALREVANEngine.Get and names its type only as a generic
            // argument, with no instance or settings passed.
            RALREVANEngine.Get.RegisterGameComponentType<AssetBundleHelper>();
            RALREVANEngine.Get.RegisterGameComponentType<AchievementManager>();
            RALREVANEngine.Get.RegisterGameComponentType<AchievementSpecManager>();
            RALREVANEngine.Get.RegisterGameComponentType<ActionFactory>();
            RALREVANEngine.Get.RegisterGameComponentType<ActionTracker_WB>();
            // The sequence is mostly alphabetical but not strictly. AnalyticsManager comes before
            // AnalyticDataManager, PlayerMarketManager before PlayerMarketCache, and WorldCuller
            // after the WorldMap types. Sorting the list would therefore change the order the
            // engine receives.
            RALREVANEngine.Get.RegisterGameComponentType<AnalyticsManager>();
            RALREVANEngine.Get.RegisterGameComponentType<AnalyticDataManager>();
            RALREVANEngine.Get.RegisterGameComponentType<AudioClipContexts>();
            RALREVANEngine.Get.RegisterGameComponentType<AudioManager>();
            RALREVANEngine.Get.RegisterGameComponentType<BubbleFactory>();
            RALREVANEngine.Get.RegisterGameComponentType<BuildingArtManager>();
            RALREVANEngine.Get.RegisterGameComponentType<BuildingConstructionHelpManager>();
            RALREVANEngine.Get.RegisterGameComponentType<BuildingOrderHelpManager>();
            RALREVANEngine.Get.RegisterGameComponentType<BuildingOrderManager>();
            RALREVANEngine.Get.RegisterGameComponentType<BuildingProgressionManager>();
            RALREVANEngine.Get.RegisterGameComponentType<BuildingStorageManager>();
            RALREVANEngine.Get.RegisterGameComponentType<BuildingUpgradeManager>();
            RALREVANEngine.Get.RegisterGameComponentType<BuildingUpgradeTracker>();
            RALREVANEngine.Get.RegisterGameComponentType<CarFactory>();
            RALREVANEngine.Get.RegisterGameComponentType<CarManager>();
            RALREVANEngine.Get.RegisterGameComponentType<CarSpecManager>();
            RALREVANEngine.Get.RegisterGameComponentType<ClearableSpecManager>();
            RALREVANEngine.Get.RegisterGameComponentType<CommandLine>();
            RALREVANEngine.Get.RegisterGameComponentType<DebugCommandHandler>();
            RALREVANEngine.Get.RegisterGameComponentType<DebugMenuHandler>();
            RALREVANEngine.Get.RegisterGameComponentType<DecalSpecManager>();
            RALREVANEngine.Get.RegisterGameComponentType<DirectorScriptRunner>();
            RALREVANEngine.Get.RegisterGameComponentType<DooberTransactionManager>();
            RALREVANEngine.Get.RegisterGameComponentType<EconomyManager>();
            RALREVANEngine.Get.RegisterGameComponentType<EventHandler>();
            RALREVANEngine.Get.RegisterGameComponentType<FlyInManager>();
            // GameLogic is queried by the parcel details view to decide whether the help button is
            // created.
            RALREVANEngine.Get.RegisterGameComponentType<GameLogic>();
            RALREVANEngine.Get.RegisterGameComponentType<GameRestorer>();
            RALREVANEngine.Get.RegisterGameComponentType<GameTimeManager>();
            RALREVANEngine.Get.RegisterGameComponentType<HUDEventManager>();
            RALREVANEngine.Get.RegisterGameComponentType<IdentityManager>();
            RALREVANEngine.Get.RegisterGameComponentType<InteractiveDecorationSpecManager>();
            RALREVANEngine.Get.RegisterGameComponentType<InteractiveDecorationStructureManager>();
            RALREVANEngine.Get.RegisterGameComponentType<IntersectionManager>();
            RALREVANEngine.Get.RegisterGameComponentType<InventoryPopupIndicator>();
            // JSONData is read through JSONData.Get by both timed cargo parcel views for their
            // positions, sizes, assets and text styles.
            RALREVANEngine.Get.RegisterGameComponentType<JSONData>();
            RALREVANEngine.Get.RegisterGameComponentType<LandmarkSpecManager>();
            RALREVANEngine.Get.RegisterGameComponentType<LevelManager>();
            RALREVANEngine.Get.RegisterGameComponentType<LevelUpManager>();
            RALREVANEngine.Get.RegisterGameComponentType<MenuClickHandler>();
            RALREVANEngine.Get.RegisterGameComponentType<MenuManager>();
            RALREVANEngine.Get.RegisterGameComponentType<MenuPreferencesManager>();
            RALREVANEngine.Get.RegisterGameComponentType<MetricsManager>();
            RALREVANEngine.Get.RegisterGameComponentType<NPCWorldManager>();
            RALREVANEngine.Get.RegisterGameComponentType<PathfinderDebugManager>();
            RALREVANEngine.Get.RegisterGameComponentType<PersistentDataManager>();
            RALREVANEngine.Get.RegisterGameComponentType<PersonFactory>();
            RALREVANEngine.Get.RegisterGameComponentType<PersonFlowCrossingManager>();
            RALREVANEngine.Get.RegisterGameComponentType<PersonManager>();
            RALREVANEngine.Get.RegisterGameComponentType<PersonSpecManager>();
            RALREVANEngine.Get.RegisterGameComponentType<PersonStorageManager>();
            RALREVANEngine.Get.RegisterGameComponentType<PlayerMarketManager>();
            RALREVANEngine.Get.RegisterGameComponentType<PlayerMarketCache>();
            RALREVANEngine.Get.RegisterGameComponentType<PlayerMarketCycleManager>();
            RALREVANEngine.Get.RegisterGameComponentType<ProductionPipelineManager>();
            RALREVANEngine.Get.RegisterGameComponentType<ProductionStructureManager>();
            RALREVANEngine.Get.RegisterGameComponentType<QuestFactory>();
            RALREVANEngine.Get.RegisterGameComponentType<QuestManager>();
            RALREVANEngine.Get.RegisterGameComponentType<QuestSpecManager>();
            RALREVANEngine.Get.RegisterGameComponentType<RandomEventManager>();
            RALREVANEngine.Get.RegisterGameComponentType<RandomResourceSpawnManager>();
            RALREVANEngine.Get.RegisterGameComponentType<RequirementsChecker>();
            RALREVANEngine.Get.RegisterGameComponentType<ResourceDooberManager>();
            RALREVANEngine.Get.RegisterGameComponentType<ResourceLoadingManager>();
            RALREVANEngine.Get.RegisterGameComponentType<ResourceManager>();
            RALREVANEngine.Get.RegisterGameComponentType<ResourceOrderBoardManager>();
            RALREVANEngine.Get.RegisterGameComponentType<ResourceOrderBoardSpecManager>();
            RALREVANEngine.Get.RegisterGameComponentType<ResourceOrderGenerationManager>();
            RALREVANEngine.Get.RegisterGameComponentType<ResourceOrderSpawnManager>();
            RALREVANEngine.Get.RegisterGameComponentType<ResourceTransactionManager>();
            RALREVANEngine.Get.RegisterGameComponentType<RoadDataManager>();
            // RoadFlowManager supplies the RoadPoint and RoadPointConnection types that
            // CarPathfinding searches over.
            RALREVANEngine.Get.RegisterGameComponentType<RoadFlowManager>();
            RALREVANEngine.Get.RegisterGameComponentType<RoadManager>();
            RALREVANEngine.Get.RegisterGameComponentType<RoadTransitionManager>();
            RALREVANEngine.Get.RegisterGameComponentType<SaveErrorHandler>();
            RALREVANEngine.Get.RegisterGameComponentType<SaveGameContexts_WB>();
            RALREVANEngine.Get.RegisterGameComponentType<ServerCommunication>();
            RALREVANEngine.Get.RegisterGameComponentType<SettingsManager>();
            RALREVANEngine.Get.RegisterGameComponentType<SimulationManager>();
            RALREVANEngine.Get.RegisterGameComponentType<SocialHelpManager>();
            RALREVANEngine.Get.RegisterGameComponentType<SocialInboxManager>();
            RALREVANEngine.Get.RegisterGameComponentType<SocialManager>();
            RALREVANEngine.Get.RegisterGameComponentType<SocialMessageManager>();
            RALREVANEngine.Get.RegisterGameComponentType<SocialUserEventManager>();
            RALREVANEngine.Get.RegisterGameComponentType<SpriteDepths>();
            RALREVANEngine.Get.RegisterGameComponentType<StatusListenerManager>();
            RALREVANEngine.Get.RegisterGameComponentType<StorageCapacityManager>();
            RALREVANEngine.Get.RegisterGameComponentType<TimedCargoShipmentPortManager>();
            RALREVANEngine.Get.RegisterGameComponentType<TimedCargoShipmentPortSpecManager>();
            RALREVANEngine.Get.RegisterGameComponentType<TimedCargoShipmentSpawner>();
            RALREVANEngine.Get.RegisterGameComponentType<ToolFactory>();
            RALREVANEngine.Get.RegisterGameComponentType<ToolManager>();
            RALREVANEngine.Get.RegisterGameComponentType<TutorialArrowManager>();
            RALREVANEngine.Get.RegisterGameComponentType<TutorialManager>();
            RALREVANEngine.Get.RegisterGameComponentType<URLManager>();
            RALREVANEngine.Get.RegisterGameComponentType<UserInfoCache>();
            RALREVANEngine.Get.RegisterGameComponentType<VisitManager>();
            RALREVANEngine.Get.RegisterGameComponentType<WalkableAreaManager>();
            RALREVANEngine.Get.RegisterGameComponentType<WorldEditorManager>();
            RALREVANEngine.Get.RegisterGameComponentType<WorldListenerManager>();
            RALREVANEngine.Get.RegisterGameComponentType<WorldMap>();
            RALREVANEngine.Get.RegisterGameComponentType<WorldMapExpansionManager>();
            RALREVANEngine.Get.RegisterGameComponentType<WorldMapInitializer>();
            RALREVANEngine.Get.RegisterGameComponentType<WorldMapUpgrade>();
            RALREVANEngine.Get.RegisterGameComponentType<WorldCuller>();
            RALREVANEngine.Get.RegisterGameComponentType<WorldObjectFactory>();
            // WorldObjectManager is queried by CarPathfinding for the road object at each step's
            // grid cell.
            RALREVANEngine.Get.RegisterGameComponentType<WorldObjectManager>();
            RALREVANEngine.Get.RegisterGameComponentType<WorldObjectOrganizer>();
            RALREVANEngine.Get.RegisterGameComponentType<WorldObjectSpecManager>();
            RALREVANEngine.Get.RegisterGameComponentType<WorldSurfaceManager>();
            RALREVANEngine.Get.RegisterGameComponentType<WorldSurfaceSpecManager>();
            RALREVANEngine.Get.RegisterGameComponentType<WorldView>();
        }
    }
}
