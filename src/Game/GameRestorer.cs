/*
 * Extends the base world-builder restorer with this game's restore wiring. Initialize binds each
 * manager's restore-code reader to a numbered context, and GetMessageForContext tells the base
 * which protobuf message type holds each of those contexts. Hooks run around the base restore:
 * version upgrades before and after it, fix-ups for each building as it is restored, and a final
 * pass over ship, house/hotel, utility and save-error state. Readers that share a context number
 * read from the same message, so a new manager must be registered under a context that
 * GetMessageForContext maps. Get returns the most recently constructed instance.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf;
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;
using UnityEngine;
using BuildingOrderHelpManager = RALREVAN.WB2D.BuildingOrderHelpManager;
using IdentityManager = RALREVAN.WB.IdentityManager;
using LevelManager = RALREVAN.WB.LevelManager;
using WorldMapExpansionManager = RALREVAN.WB2D.WorldMapExpansionManager;
using WorldSurfaceManager = RALREVAN.WB2D.WorldSurfaceManager;

namespace Game
{
    public class GameRestorer : global::RALREVAN.WB.GameRestorer
    {
        /// <summary>
        /// The constructor sets this, and the finalizer clears it only when it still refers to that
        /// same instance, so an earlier instance's finalization never clears a later one.
        /// </summary>
        private static GameRestorer s_instance;

        public GameRestorer()
        {
            GameRestorer.s_instance = this;
        }

        public static GameRestorer Get
        {
            get
            {
                return GameRestorer.s_instance;
            }
        }

        ~GameRestorer()
        {
            if (ReferenceEquals(GameRestorer.s_instance, this)) GameRestorer.s_instance = null;
        }

        /// <summary>
        /// Each delegate binds to the instance that the manager's Get returns at this moment. Every
        /// listed manager, GameMetricsManager included, must therefore already exist when this
        /// runs. All registrations are made before base.Initialize is called.
        /// </summary>
        public override void Initialize()
        {
            // Context 0 goes to the GameRestorer in the RALREVAN namespace, a different class from
            // this one and from its base.
            this.RegisterRestoreFunction(0, new GameRestorer.del_RestoreCode(global::RALREVAN.GameRestorer.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(1, new GameRestorer.del_RestoreCode(ResourceManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(1, new GameRestorer.del_RestoreCode(LevelManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(1, new GameRestorer.del_RestoreCode(StorageCapacityManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(2, new GameRestorer.del_RestoreCode(TimeManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(2, new GameRestorer.del_RestoreCode(PeriodicEvents.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(3, new GameRestorer.del_RestoreCode(AnalyticDataManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(4, new GameRestorer.del_RestoreCode(MTXManager.Get.ReadFromRestoreCode));
            // Context 5 is read from WorldStateContextData, and the expansion, surface and storage
            // managers all read that same message.
            this.RegisterRestoreFunction(5, new GameRestorer.del_RestoreCode(WorldMapExpansionManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(5, new GameRestorer.del_RestoreCode(WorldSurfaceManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(5, new GameRestorer.del_RestoreCode(BuildingStorageManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(5, new GameRestorer.del_RestoreCode(PersonStorageManager.Get.ReadFromRestoreCode));
            // The world object manager's reader is registered under contexts 6, 19, 20 and 21,
            // which GetMessageForContext all maps to WorldObjectManagerData_WorldObjects. Its
            // sorted reader is registered under 22.
            this.RegisterRestoreFunction(6, new GameRestorer.del_RestoreCode(global::RALREVAN.WB2D.WorldObjectManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(9, new GameRestorer.del_RestoreCode(PersonManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(10, new GameRestorer.del_RestoreCode(CarManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(7, new GameRestorer.del_RestoreCode(QuestManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(7, new GameRestorer.del_RestoreCode(ProductionStructureManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(7, new GameRestorer.del_RestoreCode(InteractiveDecorationStructureManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(8, new GameRestorer.del_RestoreCode(ActionTracker.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(11, new GameRestorer.del_RestoreCode(ResourceOrderBoardManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(11, new GameRestorer.del_RestoreCode(ResourceOrderSpawnManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(11, new GameRestorer.del_RestoreCode(TimedCargoShipmentPortManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(11, new GameRestorer.del_RestoreCode(TimedCargoShipmentSpawner.Get.ReadFromRestoreCode));
            // Context 12 is LevelUpManager's own message, whose pending level-ups
            // GameMetricsManager subtracts when it rebuilds its tracker.
            this.RegisterRestoreFunction(12, new GameRestorer.del_RestoreCode(LevelUpManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(13, new GameRestorer.del_RestoreCode(PlayerMarketManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(14, new GameRestorer.del_RestoreCode(SocialMessageManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(15, new GameRestorer.del_RestoreCode(MenuPreferencesManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(15, new GameRestorer.del_RestoreCode(AchievementManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(15, new GameRestorer.del_RestoreCode(BuildingArtManager.Get.ReadFromRestoreCode));
            // VisitManager registers twice: its legacy reader on context 15 (MiscContextData) and
            // its current reader on context 16 (MiscForeignWorldContextData).
            this.RegisterRestoreFunction(15, new GameRestorer.del_RestoreCode(VisitManager.Get.ReadFromRestoreCode_Legacy));
            this.RegisterRestoreFunction(15, new GameRestorer.del_RestoreCode(BuildingUpgradeTracker.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(15, new GameRestorer.del_RestoreCode(WorldEditorManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(15, new GameRestorer.del_RestoreCode(SettingsManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(15, new GameRestorer.del_RestoreCode(IdentityManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(15, new GameRestorer.del_RestoreCode(BuildingOrderManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(15, new GameRestorer.del_RestoreCode(BuildingOrderHelpManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(15, new GameRestorer.del_RestoreCode(BuildingConstructionHelpManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(15, new GameRestorer.del_RestoreCode(ProductionPipelineManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(15, new GameRestorer.del_RestoreCode(HUDEventManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(16, new GameRestorer.del_RestoreCode(NPCWorldManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(16, new GameRestorer.del_RestoreCode(SocialHelpManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(16, new GameRestorer.del_RestoreCode(VisitManager.Get.ReadFromRestoreCode));
            // Context 17 is the largest group, and all of its readers read from GameContextData.
            this.RegisterRestoreFunction(17, new GameRestorer.del_RestoreCode(BoardManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(17, new GameRestorer.del_RestoreCode(CardInventory.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(17, new GameRestorer.del_RestoreCode(CollectibleManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(17, new GameRestorer.del_RestoreCode(TutorialManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(17, new GameRestorer.del_RestoreCode(DiceManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(17, new GameRestorer.del_RestoreCode(ShipManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(17, new GameRestorer.del_RestoreCode(IncentivizedAdsManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(17, new GameRestorer.del_RestoreCode(DiceRollManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(17, new GameRestorer.del_RestoreCode(CumulativeFreeParkingManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(17, new GameRestorer.del_RestoreCode(AdTracker.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(17, new GameRestorer.del_RestoreCode(RatingsPromptManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(17, new GameRestorer.del_RestoreCode(PerPlayerDataManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(17, new GameRestorer.del_RestoreCode(TuningChangeManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(17, new GameRestorer.del_RestoreCode(BoardGamePresentation.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(17, new GameRestorer.del_RestoreCode(PennysParcelsManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(17, new GameRestorer.del_RestoreCode(ResourceOrderGenerationManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(17, new GameRestorer.del_RestoreCode(InitialProductionStructureManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(17, new GameRestorer.del_RestoreCode(FlyInManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(17, new GameRestorer.del_RestoreCode(RALREVANAppNotificationManager.Get.ReadFromRestoreCode));
            // Context 18 reads from GameForeignWorldContextData.
            this.RegisterRestoreFunction(18, new GameRestorer.del_RestoreCode(FreeParkingCarManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(18, new GameRestorer.del_RestoreCode(JailbirdJakeManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(18, new GameRestorer.del_RestoreCode(PartyManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(19, new GameRestorer.del_RestoreCode(global::RALREVAN.WB2D.WorldObjectManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(20, new GameRestorer.del_RestoreCode(global::RALREVAN.WB2D.WorldObjectManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(21, new GameRestorer.del_RestoreCode(global::RALREVAN.WB2D.WorldObjectManager.Get.ReadFromRestoreCode));
            this.RegisterRestoreFunction(22, new GameRestorer.del_RestoreCode(WorldObjectManager.Get.ReadSortedFromRestoreCode));
            // Metrics come from MetricsContextData. GameMetricsManager.ReadFromRestoreCode itself
            // skips Lean mode and queries LevelManager and LevelUpManager, which are registered
            // under contexts 1 and 12.
            this.RegisterRestoreFunction(23, new GameRestorer.del_RestoreCode(GameMetricsManager.Get.ReadFromRestoreCode));

            base.Initialize();
        }

        protected override void UpgradeSaveForVersion_PreRestore(int iVersion)
        {
            // The base upgrade runs first. For version 10 saves, Upgrade_0 is raised here and
            // lowered again in UpgradeSaveForVersion_PostRestore, so it is set only while that
            // save's data is read.
            base.UpgradeSaveForVersion_PreRestore(iVersion);
            if (iVersion == 10)
            {
                FreeParkingCarManager.Get.Upgrade_0 = true;
            }
        }

        protected override void PostRestoreGame()
        {
            // The base post-restore runs before the game-specific managers finish their own
            // restore work.
            base.PostRestoreGame();
            ShipManager.Get.RestoreShipLocations();
            HouseHotelProgressionManager.Get.FinishRestore();
            UtilitiesManager.Get.PostRestore();
            SaveErrorHandler.Get.PostRestore();
        }

        protected override bool PostRestoreBuilding(BuildingObject pBuildingObject)
        {
            // A building the base rejects is rejected here too, before any game-specific work.
            bool result = base.PostRestoreBuilding(pBuildingObject);
            if (!result)
            {
                return false;
            }
            // Every restored building is treated as a BuildingObject_Game; the railroad cast gives
            // null for any other kind, which skips the railroad step.
            BuildingObject_Game buildingObject_Game = pBuildingObject as BuildingObject_Game;
            BuildingObject_Railroad buildingObject_Railroad = buildingObject_Game as BuildingObject_Railroad;
            if (buildingObject_Railroad != null)
            {
                try
                {
                    // Any exception from the railroad's post-read step is discarded, so this
                    // building still goes through the remaining steps.
                    buildingObject_Railroad.PostReadFromRestoreCode();
                }
                catch (Exception)
                {
                }
            }
            // Runs for every building that passes the base check, railroad or not.
            buildingObject_Game.OffsetAnimationIfClearable();
            // Houses and hotels register their grid location with the world audio under two sound
            // IDs.
            if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHouseOrHotel(buildingObject_Game.Spec.UniqueWorldObjectID))
            {
                AudioManager.Get.AddGridLocationToWorldAudio(75, pBuildingObject.GridLocation);
                AudioManager.Get.AddGridLocationToWorldAudio(73, pBuildingObject.GridLocation);
            }
            if (pBuildingObject.HasProductionStructure())
            {
                // A building that reports a production structure whose instance ID the manager
                // does not know fails to restore and returns false.
                if (ProductionStructureManager.Get.IsProductionStructure(pBuildingObject.UniqueProductionStructureInstanceID))
                {
                    ProductionStructure productionStructure = global::RALREVAN.WB.ProductionStructureManager.Get.GetProductionStructure(pBuildingObject.UniqueProductionStructureInstanceID) as ProductionStructure;
                    InitialProductionStructureManager.Get.PostRestore(productionStructure);
                }
                else
                {
                    return false;
                }
            }
            // A Bank landmark is flagged when completed achievements are waiting.
            if (buildingObject_Game.Spec.LandmarkStructure == "Bank" && AchievementManager.Get.HasPendingCompletedAchievements())
            {
                buildingObject_Game.Notify_AchievementRewardReady();
            }
            // This is always true here, because a false base result returned earlier.
            return result;
        }

        protected override void UpgradeSaveForVersion_PostRestore(int iVersion)
        {
            base.UpgradeSaveForVersion_PostRestore(iVersion);
            // Version 7: every upgradeable building has its upgrade cost and reward cleared.
            if (iVersion == 7)
            {
                foreach (BuildingObject building in WorldObjectOrganizer.Get.Buildings)
                {
                    if (building.CanUpgrade())
                    {
                        building.ClearUpgradeCostAndReward();
                    }
                }
            }
            else if (iVersion == 8)
            {
                // Version 8: foundation and annex flower-field objects are gathered into one list,
                // and each gets the Rain visual if it lacks it. Each entry is treated as a
                // BuildingObject.
                List<WorldObject> worldObjectsWithID = WorldObjectOrganizer.Get.GetWorldObjectsWithID("P_FlowerFieldFoundation");
                worldObjectsWithID.AddRange(WorldObjectOrganizer.Get.GetWorldObjectsWithID("P_FlowerFieldAnnex"));
                for (int i = 0; i < worldObjectsWithID.Count; i++)
                {
                    BuildingObject buildingObject = worldObjectsWithID[i] as BuildingObject;
                    if (!buildingObject.ContainsSelectedDecal("Rain"))
                    {
                        buildingObject.AddVisualId("Rain", null);
                    }
                }
            }
            else if (iVersion == 10)
            {
                // Version 10: lowers the flag raised in UpgradeSaveForVersion_PreRestore.
                FreeParkingCarManager.Get.Upgrade_0 = false;
            }
        }

        protected override IMessage GetMessageForContext(RestoreCode pCode, int iContext)
        {
            // Maps each context number registered in Initialize to the message type it is read
            // from. Contexts 0 to 4, and any others not listed, go to the base. For example,
            // context 17 yields GameContextData, while context 1 falls through to the base.
            switch (iContext)
            {
                case 5:
                    return pCode.GetMessage<WorldStateContextData>();
                case 9:
                    return pCode.GetMessage<PersonManagerData>();
                case 10:
                    return pCode.GetMessage<CarManagerData>();
                case 7:
                    return pCode.GetMessage<QueueableActionsContextData>();
                case 11:
                    return pCode.GetMessage<ResourceOrdersContextData>();
                case 12:
                    return pCode.GetMessage<LevelUpManager_WorldBuilderData>();
                case 13:
                    return pCode.GetMessage<PlayerMarketManager_WorldBuilderData>();
                case 14:
                    return pCode.GetMessage<SocialMessageManager_WorldBuilderData>();
                case 15:
                    return pCode.GetMessage<MiscContextData>();
                case 16:
                    return pCode.GetMessage<MiscForeignWorldContextData>();
                case 17:
                    return pCode.GetMessage<GameContextData>();
                case 18:
                    return pCode.GetMessage<GameForeignWorldContextData>();
                // Four contexts share the world-objects message, matching the four registrations
                // of the world object manager's reader.
                case 6:
                case 19:
                case 20:
                case 21:
                    return pCode.GetMessage<WorldObjectManagerData_WorldObjects>();
                case 22:
                    return pCode.GetMessage<WorldObjectManagerData_SortedObjects>();
                case 23:
                    return pCode.GetMessage<MetricsContextData>();
                default:
                    return base.GetMessageForContext(pCode, iContext);
            }
        }

        /// <summary>
        /// Queues each given world object ID with the base for forced removal, in the order given.
        /// With no arguments nothing is queued, and duplicate IDs are passed on as they are.
        /// </summary>
        private void RemoveWorldObjectsWithIDs(params string[] ary_strWorldObjectIDs)
        {
            for (int i = 0; i < ary_strWorldObjectIDs.Length; i++)
            {
                base.AddWorldObjectToForceRemove(ary_strWorldObjectIDs[i]);
            }
        }
    }
}
