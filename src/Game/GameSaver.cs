using Google.Protobuf;
using RALREVAN;
using RALREVAN.WB;
using IdentityManager = RALREVAN.WB.IdentityManager;
using LevelManager = RALREVAN.WB.LevelManager;

namespace Game
{
	public class GameSaver : RALREVAN.GameSaver
	{
		private static GameSaver s_instance;

		public GameSaver()
		{
			// Each new instance replaces the static reference, so Get returns the most recently
			// built saver.
			s_instance = this;
		}

		public static GameSaver	Get
		{
			get
			{
				return s_instance;
			}
		}

		~GameSaver()
		{
			// The finalizer clears the static reference only if no newer instance has taken its
			// place.
			if (ReferenceEquals(s_instance, this))
			{
				s_instance = null;
			}
		}
		
		static GameSaver()
		{
		}
		
		protected override int NumContexts
		{
			get
			{
				// Context indices run from 0 up to but not including SaveGameContext.COUNT, so COUNT
				// has to stay the last enum member.
				return (int)SaveGameContext.COUNT;
			}
		}

		public override string GetGameStateContextString(int iGameSaveContext)
		{
			// An int outside the enum range still casts, and ToString then returns its number
			// instead of a name.
			return ((SaveGameContext)iGameSaveContext).ToString();
		}

		public override int GetGameStateContextForString(string strGameStateContext)
		{
			// This is the inverse of GetGameStateContextString, so a context name read back gives
			// the same index.
			return (int)strGameStateContext.ToEnum<SaveGameContext>();
		}
		
		protected override void RegisterAllSaveFunctions()
		{
			// Every manager's Get must already return an instance when this runs, because the
			// write method is read from it at registration.
			RegisterSaveFunction((int)SaveGameContext.SaveUpgradeVersion, RALREVAN.GameRestorer.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Resources, ResourceManager.Get.WriteToRestoreCode);
			// Several managers share one context, so each writer registered for Resources fills
			// part of the same message. The same holds for Time, WorldState,
			// QueueableActions, ResourceOrders, Misc, Misc_ForeignWorld, Game and
			// Game_ForeignWorld.
			RegisterSaveFunction((int)SaveGameContext.Resources, LevelManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Time, TimeManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Time, PeriodicEvents.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.AnalyticData, AnalyticDataManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Transactions, MTXManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Resources, StorageCapacityManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.WorldState, WorldSurfaceManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.WorldState, BuildingStorageManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.WorldState, RALREVAN.WB.PersonStorageManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Misc, IdentityManager.Get.WriteToRestoreCode);
			// The default-object writer is called through the RALREVAN.WB2D WorldObjectManager,
			// while the roads, static, clearables and sorted writers below use the unqualified
			// WorldObjectManager.
			RegisterSaveFunction((int)SaveGameContext.WorldObjects_Default, RALREVAN.WB2D.WorldObjectManager.Get.WriteToRestoreCode_DefaultObjects);
			RegisterSaveFunction((int)SaveGameContext.WorldState, RALREVAN.WB2D.WorldMapExpansionManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Persons, Game.PersonManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Cars, Game.CarManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.QueueableActions, QuestManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.QueueableActions, ProductionStructureManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.QueueableActions, InteractiveDecorationStructureManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Base_TrackedActions, ActionTracker.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.ResourceOrders, ResourceOrderBoardManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.ResourceOrders, ResourceOrderSpawnManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.ResourceOrders, TimedCargoShipmentPortManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.ResourceOrders, TimedCargoShipmentSpawner.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.LevelUp, LevelUpManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.PlayerMarket, PlayerMarketManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Social, SocialMessageManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Misc, MenuPreferencesManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Misc, AchievementManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Misc, BuildingArtManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Misc, BuildingUpgradeTracker.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Misc, WorldEditorManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Misc, SettingsManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Misc, BuildingOrderManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Misc, RALREVAN.WB2D.BuildingOrderHelpManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Misc, BuildingConstructionHelpManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Misc, ProductionPipelineManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Misc, HUDEventManager.Get.WriteToRestoreCode);
			// These three writers go into Misc_ForeignWorld, one of the contexts that can
			// still be saved outside the home world.
			RegisterSaveFunction((int)SaveGameContext.Misc_ForeignWorld, NPCWorldManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Misc_ForeignWorld, SocialHelpManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Misc_ForeignWorld, VisitManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Game, BoardManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Game, CardInventory.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Game, CollectibleManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Game, TutorialManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Game, DiceManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Game, ShipManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Game, IncentivizedAdsManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Game, DiceRollManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Game, CumulativeFreeParkingManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Game, AdTracker.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Game, RatingsPromptManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Game, PerPlayerDataManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Game, TuningChangeManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Game, BoardGamePresentation.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Game, PennysParcelsManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Game, ResourceOrderGenerationManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Game, InitialProductionStructureManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Game, FlyInManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Game, RALREVANAppNotificationManager.Get.WriteToRestoreCode);
			// Game_ForeignWorld can also be saved outside the home world, unlike the
			// Game writers above.
			RegisterSaveFunction((int)SaveGameContext.Game_ForeignWorld, FreeParkingCarManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Game_ForeignWorld, JailbirdJakeManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Game_ForeignWorld, PartyManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.WorldObjects_Roads, WorldObjectManager.Get.WriteToRestoreCode_Roads);
			RegisterSaveFunction((int)SaveGameContext.WorldObjects_Static, WorldObjectManager.Get.WriteToRestoreCode_Static);
			RegisterSaveFunction((int)SaveGameContext.WorldObjects_Clearables, WorldObjectManager.Get.WriteToRestoreCode_Clearables);
			RegisterSaveFunction((int)SaveGameContext.WorldObjects_Sorted, WorldObjectManager.Get.WriteToRestoreCode_Sorted);
			RegisterSaveFunction((int)SaveGameContext.Metrics, GameMetricsManager.Get.WriteToRestoreCode);
		}
		
		protected override bool IsSaveAllowed()
		{
			// No context is saved while design mode is on.
			return DebugOptions.Get.DesignMode == false;
		}
		
		protected override bool IsSaveAllowedForContext(int iContext)
		{
			//don't save out changes while we are playing a cutscene in another world. This is to avoid saving our home world while we are in a foreign world dialog.
			//it is the responsibility of the code that put's us temporarily in a foreign world to move us back when it is complete.
			if(GameLogic.Get.IsInHomeWorld() == false)
			{
				//but we need to be able to save if we are leaving the world...
				if(iContext != (int)SaveGameContext.Base_TrackedActions
					&& iContext != (int)SaveGameContext.Resources
					&& iContext != (int)SaveGameContext.Misc_ForeignWorld
					&& iContext != (int)SaveGameContext.Game_ForeignWorld
					&& iContext != (int)SaveGameContext.Social
				)
				{
					// Away from the home world, only Base_TrackedActions, Resources,
					// Misc_ForeignWorld, Game_ForeignWorld and Social may
					// still be written. Every other context is refused, so home-world sections
					// keep their last saved state until the player is back home.
					return false;
				}
			}
			
			// In the home world every context is allowed here; the design-mode check in
			// IsSaveAllowed still applies on top of this.
			return true;
		}
		
		protected override IMessage CreateNewMessageForSaveGameContext(int iContext)
		{
			switch( iContext )
			{
				case (int)SaveGameContext.WorldState:
					return new WorldStateContextData();
					
				case (int)SaveGameContext.Persons:
					return new PersonManagerData();
					
				case (int)SaveGameContext.Cars:
					return new CarManagerData();
					
				case (int)SaveGameContext.QueueableActions:
					return new QueueableActionsContextData();

				case (int)SaveGameContext.ResourceOrders:
					return new ResourceOrdersContextData();
					
				case (int)SaveGameContext.LevelUp:
					return new LevelUpManager_WorldBuilderData();

				case (int)SaveGameContext.PlayerMarket:
					return new PlayerMarketManager_WorldBuilderData();
					
				case (int)SaveGameContext.Social:
					return new SocialMessageManager_WorldBuilderData();
					
				case (int)SaveGameContext.Misc:
					return new MiscContextData();

				case (int)SaveGameContext.Misc_ForeignWorld:
					return new MiscForeignWorldContextData();

				case (int)SaveGameContext.Game:
					return new GameContextData();

				case (int)SaveGameContext.Game_ForeignWorld:
					return new GameForeignWorldContextData();

				case (int)SaveGameContext.WorldObjects_Default:
				case (int)SaveGameContext.WorldObjects_Clearables:
				case (int)SaveGameContext.WorldObjects_Static:
				case (int)SaveGameContext.WorldObjects_Roads:
					// The default-properties, clearables, static and roads contexts share one
					// message type, and WorldObjectManager writes each through its own
					// WriteToRestoreCode_* method. Adding a new world-object context means adding
					// a case here as well as a registration.
					return new WorldObjectManagerData_WorldObjects();

				case (int)SaveGameContext.WorldObjects_Sorted:
					return new WorldObjectManagerData_SortedObjects();

				case (int)SaveGameContext.Metrics:
					return new MetricsContextData();

				default:
					// Contexts not listed here, such as GameRestorer, TimeManager,
					// AnalyticDataManager and MTXManager, take their message type from the base
					// class.
					return base.CreateNewMessageForSaveGameContext(iContext);
			}
		}
	}
}
