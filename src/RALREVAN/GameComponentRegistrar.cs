/*
 * Hands the engine its list of game component types, one generic registration call per type, run
 * top to bottom in a single static method.
 */
using System;

namespace RALREVAN {
public class GameComponentRegistrar {
	/// <summary>
	/// Registers every game component type with the engine singleton, so RALREVANEngine.Get must
	/// already exist when this runs. A component is available through the engine only if it is
	/// listed here.
	/// </summary>
	public static void RegisterGameComponentTypes() {
		RALREVANEngine.Get.RegisterGameComponentType<RALREVANDebug>();
		RALREVANEngine.Get.RegisterGameComponentType<ActionTracker>();
		RALREVANEngine.Get.RegisterGameComponentType<AdsManager>();
		RALREVANEngine.Get.RegisterGameComponentType<AnalyticsManager>();
		RALREVANEngine.Get.RegisterGameComponentType<AnalyticDataManager>();
		RALREVANEngine.Get.RegisterGameComponentType<AudioClipContexts>();
		RALREVANEngine.Get.RegisterGameComponentType<AudioGroupContexts>();
		RALREVANEngine.Get.RegisterGameComponentType<AudioManager>();
		RALREVANEngine.Get.RegisterGameComponentType<ColorMapManager>();
		RALREVANEngine.Get.RegisterGameComponentType<CommandLine>();
		RALREVANEngine.Get.RegisterGameComponentType<ConnectionManager>();
		RALREVANEngine.Get.RegisterGameComponentType<BlurManager>();
		RALREVANEngine.Get.RegisterGameComponentType<BuildVersionUpdateManager>();
		RALREVANEngine.Get.RegisterGameComponentType<DebugCommandHandler>();
		RALREVANEngine.Get.RegisterGameComponentType<DeviceOrientationHandler>();
		RALREVANEngine.Get.RegisterGameComponentType<DooberBehaviorSpecManager>();
		RALREVANEngine.Get.RegisterGameComponentType<EconomyManager>();
		RALREVANEngine.Get.RegisterGameComponentType<EventHandler>();
		RALREVANEngine.Get.RegisterGameComponentType<FeaturesManager>();
		RALREVANEngine.Get.RegisterGameComponentType<FPSTracker>();
		RALREVANEngine.Get.RegisterGameComponentType<GameLogic>();
		RALREVANEngine.Get.RegisterGameComponentType<GameRestorer>();
		RALREVANEngine.Get.RegisterGameComponentType<GameSaver>();
		RALREVANEngine.Get.RegisterGameComponentType<GlobalVariableManager>();
		RALREVANEngine.Get.RegisterGameComponentType<IdentityManager>();
		RALREVANEngine.Get.RegisterGameComponentType<InputFileManager>();
		RALREVANEngine.Get.RegisterGameComponentType<JSONData>();
		RALREVANEngine.Get.RegisterGameComponentType<LevelManager>();
		RALREVANEngine.Get.RegisterGameComponentType<LevelRequirementsManager>();
		RALREVANEngine.Get.RegisterGameComponentType<LevelRewardsManager>();
		RALREVANEngine.Get.RegisterGameComponentType<LocalizedTextManager>();
		RALREVANEngine.Get.RegisterGameComponentType<RALREVANAppNotificationManager>();
		RALREVANEngine.Get.RegisterGameComponentType<RALREVANProfiler>();
		RALREVANEngine.Get.RegisterGameComponentType<MTXManager>();
		RALREVANEngine.Get.RegisterGameComponentType<PeriodicEvents>();
		RALREVANEngine.Get.RegisterGameComponentType<PersistentDataManager>();
		RALREVANEngine.Get.RegisterGameComponentType<ProfanityFilter>();
		RALREVANEngine.Get.RegisterGameComponentType<RequirementsChecker>();
		RALREVANEngine.Get.RegisterGameComponentType<ResourceManager>();
		RALREVANEngine.Get.RegisterGameComponentType<ResourceSpecFactory>();
		RALREVANEngine.Get.RegisterGameComponentType<ResourceSpecManager>();
		RALREVANEngine.Get.RegisterGameComponentType<ResourceStoreManager>();
		RALREVANEngine.Get.RegisterGameComponentType<SaveGameContexts>();
		RALREVANEngine.Get.RegisterGameComponentType<ServerCommunication>();
		RALREVANEngine.Get.RegisterGameComponentType<SocialServiceManager>();
		RALREVANEngine.Get.RegisterGameComponentType<SplashIntro>();
		RALREVANEngine.Get.RegisterGameComponentType<SplitSettings>();
		RALREVANEngine.Get.RegisterGameComponentType<TimeManager>();
		RALREVANEngine.Get.RegisterGameComponentType<TouchableViewTouchLocationConverter>();
		RALREVANEngine.Get.RegisterGameComponentType<TreatmentSpecManager>();
		RALREVANEngine.Get.RegisterGameComponentType<TutorialManager>();
		RALREVANEngine.Get.RegisterGameComponentType<URLManager>();
		RALREVANEngine.Get.RegisterGameComponentType<UserInfoCache>();
		RALREVANEngine.Get.RegisterGameComponentType<VersionableFileManager>();
		RALREVANEngine.Get.RegisterGameComponentType<VFXManager>();
	}
}
}
