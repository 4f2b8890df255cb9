/*
 * Registers a fixed list of game component types with the engine singleton, one generic call per
 * type, from a single static method. No component instances are created here, and the class keeps
 * no state. Each call passes only a type argument, so what registration does with the type is
 * decided by `RALREVANEngine`. To make a new game component type known through this path, add a
 * line for it here.
 */
using RALREVAN;
using System;

namespace Game
{
    /// <summary>
    /// Holds only a static method, so callers reach it through the class name and never need an
    /// instance.
    /// </summary>
    public class GameComponentRegistrar
    {
        /// <summary>
        /// Reads `RALREVANEngine.Get` on every line, so the engine singleton must already exist
        /// when this runs; if it is null, the first call throws and no type after that point is
        /// registered. The calls run strictly in the order written.
        /// </summary>
        public static void RegisterGameComponentTypes ( )
        {
            // Entries run roughly alphabetically by type name, but not strictly:
            // `CustomDooberPresentationManager`, `SkipButtonManager` and `TuningChangeManager` sit
            // out of order. Where a new line is placed decides when its registration call happens.
            RALREVANEngine.Get.RegisterGameComponentType<AdTracker> ( );
            RALREVANEngine.Get.RegisterGameComponentType<AnalyticsManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<AnalyticDataManager> ( );
            // The base, Monopoly and WB audio clip context types are all registered; none is
            // chosen in place of the others.
            RALREVANEngine.Get.RegisterGameComponentType<AudioClipContexts_Base> ( );
            RALREVANEngine.Get.RegisterGameComponentType<AudioClipContexts_Monopoly> ( );
            RALREVANEngine.Get.RegisterGameComponentType<AudioClipContexts_WB> ( );
            RALREVANEngine.Get.RegisterGameComponentType<AudioGroupContexts_Base> ( );
            RALREVANEngine.Get.RegisterGameComponentType<AudioManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<BoardGamePresentation> ( );
            RALREVANEngine.Get.RegisterGameComponentType<BoardManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<BubbleFactory> ( );
            RALREVANEngine.Get.RegisterGameComponentType<BuildingArtManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<BuildingConstructionHelpManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<BuildingOrderManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<BuildingUpgradePresentation> ( );
            RALREVANEngine.Get.RegisterGameComponentType<BuildingUpgradeManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<CardInventory> ( );
            RALREVANEngine.Get.RegisterGameComponentType<CardSpecManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<CarFactory> ( );
            RALREVANEngine.Get.RegisterGameComponentType<CarManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<CinematicSystem> ( );
            RALREVANEngine.Get.RegisterGameComponentType<CollectibleManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<CollectibleSpecManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<CommandLine> ( );
            RALREVANEngine.Get.RegisterGameComponentType<CommunityChestPresentation> ( );
            RALREVANEngine.Get.RegisterGameComponentType<ConnectionManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<CumulativeFreeParkingManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<DebugCommandHandler> ( );
            RALREVANEngine.Get.RegisterGameComponentType<DiceManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<DiceRollManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<DirectorScriptRunner> ( );
            RALREVANEngine.Get.RegisterGameComponentType<EconomyManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<EffectLimiter> ( );
            // C# looks up a simple name in the enclosing namespace `Game` before the `using`
            // directives, so a `Game` type with this name is used ahead of `System.EventHandler`.
            RALREVANEngine.Get.RegisterGameComponentType<EventHandler> ( );
            RALREVANEngine.Get.RegisterGameComponentType<FarmersMarketTruckManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<FlyingObjectManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<FlyInManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<FreeParkingCarManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<GameLogic> ( );
            RALREVANEngine.Get.RegisterGameComponentType<GameMetricsManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<GameRestorer> ( );
            RALREVANEngine.Get.RegisterGameComponentType<GameSaver> ( );
            RALREVANEngine.Get.RegisterGameComponentType<HouseHotelProgressionDisplay> ( );
            RALREVANEngine.Get.RegisterGameComponentType<HouseHotelProgressionManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<HUDEventManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<IncentivizedAdsManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<InitialProductionStructureManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<InputFileManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<InteractiveDecorationStructureManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<InventoryPopupIndicator> ( );
            RALREVANEngine.Get.RegisterGameComponentType<JailbirdJakeManager> ( );
            // The same lookup rule applies: a `Game` type with this name is found before one
            // brought in by `using RALREVAN`.
            RALREVANEngine.Get.RegisterGameComponentType<JSONData> ( );
            RALREVANEngine.Get.RegisterGameComponentType<LandmarkSpecManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<LevelUpManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<MenuClickHandler> ( );
            RALREVANEngine.Get.RegisterGameComponentType<MenuManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<MenuPreferencesManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<MonorailManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<RALREVANAppNotificationManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<MTXManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<NPCWorldManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<PartyManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<PennysParcelsManager> ( );
			RALREVANEngine.Get.RegisterGameComponentType<PerPlayerDataManager>();
			RALREVANEngine.Get.RegisterGameComponentType<PersonFactory> ( );
            RALREVANEngine.Get.RegisterGameComponentType<PersonManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<PersonSpecManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<PlayerMarketManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<ProductionPipelineManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<ProductionStructureManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<QuestFactory> ( );
            RALREVANEngine.Get.RegisterGameComponentType<RailroadTrainManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<RailroadTrainSpecManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<RandomEventManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<RatingsPromptManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<RequirementsChecker> ( );
            RALREVANEngine.Get.RegisterGameComponentType<ResourceOrderGenerationManager> ( );
            // Placed beside `ResourceDooberFactory` instead of in its alphabetical position among
            // the C entries.
            RALREVANEngine.Get.RegisterGameComponentType<CustomDooberPresentationManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<ResourceDooberFactory> ( );
            RALREVANEngine.Get.RegisterGameComponentType<ResourceManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<ResourceTransactionManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<RoadDecalManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<RoadFlowManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<RoadManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<SaveErrorHandler> ( );
            RALREVANEngine.Get.RegisterGameComponentType<SaveGameContexts> ( );
            RALREVANEngine.Get.RegisterGameComponentType<SettingsManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<ShipManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<ShipSpecManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<SkipButtonManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<SimulationManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<SocialHelpManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<SocialMessageManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<SocialServiceManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<SplashIntro> ( );
            // Both the base and Monopoly sprite depth types are registered.
            RALREVANEngine.Get.RegisterGameComponentType<SpriteDepths> ( );
            RALREVANEngine.Get.RegisterGameComponentType<SpriteDepths_Monopoly> ( );
            RALREVANEngine.Get.RegisterGameComponentType<TimedCargoShipmentPortManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<ToolFactory> ( );
            RALREVANEngine.Get.RegisterGameComponentType<ToolManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<TutorialMessageManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<TutorialManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<UtilitiesManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<WalkableAreaManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<WorldMapInitializer> ( );
            RALREVANEngine.Get.RegisterGameComponentType<WorldObjectFactory> ( );
            RALREVANEngine.Get.RegisterGameComponentType<WorldObjectManager> ( );
            RALREVANEngine.Get.RegisterGameComponentType<WorldObjectOrganizer> ( );
            RALREVANEngine.Get.RegisterGameComponentType<WorldView> ( );
            // Appended after the alphabetical run, so this is the last registration call.
            RALREVANEngine.Get.RegisterGameComponentType<TuningChangeManager> ( );
        }
    }
}
