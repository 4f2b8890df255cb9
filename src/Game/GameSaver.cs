using Google.Protobuf;
using RALREVAN;
using RALREVAN.WB;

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
			// The finalizer clears the static reference even if a newer instance has already taken
			// its place.
			s_instance = null;
		}
		
		static GameSaver()
		{
		}
		
		protected override int NumContexts
		{
			get
			{
				// Context indices run from 0 up to but not including SaveGameContext.Num, so Num
				// has to stay the last enum member.
				return (int)SaveGameContext.Num;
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
			RegisterSaveFunction((int)SaveGameContext.GameRestorer, RALREVAN.GameRestorer.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.SessionState, ResourceManager.Get.WriteToRestoreCode);
			// Several managers share one context, so each writer registered for SessionState fills
			// part of the same message. The same holds for TimeManager, WorldState,
			// QueueableActions, ResourceOrders, Misc, Misc_ForeignWorldState, GameContext and
			// GameForeignWorldContext.
			RegisterSaveFunction((int)SaveGameContext.SessionState, LevelManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.TimeManager, TimeManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.TimeManager, PeriodicEvents.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.AnalyticDataManager, AnalyticDataManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.MTXManager, MTXManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.SessionState, StorageCapacityManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.WorldState, WorldSurfaceManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.WorldState, BuildingStorageManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.WorldState, RALREVAN.WB.PersonStorageManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Misc, IdentityManager.Get.WriteToRestoreCode);
			// The default-object writer is called through the RALREVAN.WB2D WorldObjectManager,
			// while the roads, static, clearables and sorted writers below use the unqualified
			// WorldObjectManager.
			RegisterSaveFunction((int)SaveGameContext.WorldObjectDefaultProperties, RALREVAN.WB2D.WorldObjectManager.Get.WriteToRestoreCode_DefaultObjects);
			RegisterSaveFunction((int)SaveGameContext.WorldState, RALREVAN.WB2D.WorldMapExpansionManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.PersonManager, Game.PersonManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.CarManager, Game.CarManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.QueueableActions, QuestManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.QueueableActions, ProductionStructureManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.QueueableActions, InteractiveDecorationStructureManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.ActionHistory, ActionTracker.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.ResourceOrders, ResourceOrderBoardManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.ResourceOrders, ResourceOrderSpawnManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.ResourceOrders, TimedCargoShipmentPortManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.ResourceOrders, TimedCargoShipmentSpawner.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.LevelUpManager, LevelUpManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.PlayerMarketManager, PlayerMarketManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.SocialMessageManager, SocialMessageManager.Get.WriteToRestoreCode);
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
			// These three writers go into Misc_ForeignWorldState, one of the contexts that can
			// still be saved outside the home world.
			RegisterSaveFunction((int)SaveGameContext.Misc_ForeignWorldState, NPCWorldManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Misc_ForeignWorldState, SocialHelpManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.Misc_ForeignWorldState, VisitManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.GameContext, BoardManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.GameContext, CardInventory.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.GameContext, CollectibleManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.GameContext, TutorialManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.GameContext, DiceManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.GameContext, ShipManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.GameContext, IncentivizedAdsManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.GameContext, DiceRollManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.GameContext, CumulativeFreeParkingManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.GameContext, AdTracker.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.GameContext, RatingsPromptManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.GameContext, PerPlayerDataManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.GameContext, TuningChangeManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.GameContext, BoardGamePresentation.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.GameContext, PennysParcelsManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.GameContext, ResourceOrderGenerationManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.GameContext, InitialProductionStructureManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.GameContext, FlyInManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.GameContext, RALREVANAppNotificationManager.Get.WriteToRestoreCode);
			// GameForeignWorldContext can also be saved outside the home world, unlike the
			// GameContext writers above.
			RegisterSaveFunction((int)SaveGameContext.GameForeignWorldContext, FreeParkingCarManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.GameForeignWorldContext, JailbirdJakeManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.GameForeignWorldContext, PartyManager.Get.WriteToRestoreCode);
			RegisterSaveFunction((int)SaveGameContext.WorldObjectRoads, WorldObjectManager.Get.WriteToRestoreCode_Roads);
			RegisterSaveFunction((int)SaveGameContext.WorldObjectStatic, WorldObjectManager.Get.WriteToRestoreCode_Static);
			RegisterSaveFunction((int)SaveGameContext.WorldObjectClearables, WorldObjectManager.Get.WriteToRestoreCode_Clearables);
			// The enum member is spelled WorlfObjectsSorted, and the same spelling must be used in
			// CreateNewMessageForSaveGameContext.
			RegisterSaveFunction((int)SaveGameContext.WorlfObjectsSorted, WorldObjectManager.Get.WriteToRestoreCode_Sorted);
			RegisterSaveFunction((int)SaveGameContext.MetricsManager, GameMetricsManager.Get.WriteToRestoreCode);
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
				if(iContext != (int)SaveGameContext.ActionHistory
					&& iContext != (int)SaveGameContext.SessionState
					&& iContext != (int)SaveGameContext.Misc_ForeignWorldState
					&& iContext != (int)SaveGameContext.GameForeignWorldContext
					&& iContext != (int)SaveGameContext.SocialMessageManager
				)
				{
					// Away from the home world, only ActionHistory, SessionState,
					// Misc_ForeignWorldState, GameForeignWorldContext and SocialMessageManager may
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
					
				case (int)SaveGameContext.PersonManager:
					return new PersonManagerData();
					
				case (int)SaveGameContext.CarManager:
					return new CarManagerData();
					
				case (int)SaveGameContext.QueueableActions:
					return new QueueableActionsContextData();

				case (int)SaveGameContext.ResourceOrders:
					return new ResourceOrdersContextData();
					
				case (int)SaveGameContext.LevelUpManager:
					return new LevelUpManager_WorldBuilderData();

				case (int)SaveGameContext.PlayerMarketManager:
					return new PlayerMarketManager_WorldBuilderData();
					
				case (int)SaveGameContext.SocialMessageManager:
					return new SocialMessageManager_WorldBuilderData();
					
				case (int)SaveGameContext.Misc:
					return new MiscContextData();

				case (int)SaveGameContext.Misc_ForeignWorldState:
					return new MiscForeignWorldContextData();

				case (int)SaveGameContext.GameContext:
					return new GameContextData();

				case (int)SaveGameContext.GameForeignWorldContext:
					return new GameForeignWorldContextData();

				case (int)SaveGameContext.WorldObjectDefaultProperties:
				case (int)SaveGameContext.WorldObjectClearables:
				case (int)SaveGameContext.WorldObjectStatic:
				case (int)SaveGameContext.WorldObjectRoads:
					// The default-properties, clearables, static and roads contexts share one
					// message type, and WorldObjectManager writes each through its own
					// WriteToRestoreCode_* method. Adding a new world-object context means adding
					// a case here as well as a registration.
					return new WorldObjectManagerData_WorldObjects();

				case (int)SaveGameContext.WorlfObjectsSorted:
					return new WorldObjectManagerData_SortedObjects();

				case (int)SaveGameContext.MetricsManager:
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
