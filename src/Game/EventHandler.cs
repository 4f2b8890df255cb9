/*
 * Handles game-level reactions to the events the engine's event handler raises, by overriding its
 * notifications and passing each one on to the game's singleton managers, HUD and menus. Most
 * overrides run the base notification first and then update game state such as railroad trains,
 * house and hotel progression, monorail links, world audio, the card inventory and reward menus.
 * The constructor publishes the newest handler through the static Get, and methods call back
 * through Get to report named actions, so those reports reach the Notify_ActionOccurred override.
 * Longer reactions such as level-up, world-editor exit and progression displays run as coroutines,
 * wrapped in TrackCoroutine and started on the engine. In Notify_WorldObjectChangedState and
 * Notify_LevelUp, the point at which the base runs matters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using RALREVAN.WB2D;
using DebugCommandHandler = RALREVAN.WB.DebugCommandHandler;
using ResourceDooberManager = RALREVAN.WB.ResourceDooberManager;
using WorldObjectSpecManager = RALREVAN.WB2D.WorldObjectSpecManager;

namespace Game
{
    public class EventHandler : RALREVAN.WB2D.EventHandler
    {
        /// <summary>
        /// The handler most recently constructed. Get returns it, and it is null until a handler is
        /// constructed.
        /// </summary>
        private static EventHandler s_instance;

        /// <summary>
        /// The finalizer clears the shared instance only if it still refers to this handler, so a
        /// newer handler stays available from Get after an older instance is collected.
        /// </summary>
        ~EventHandler()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }
        /// <summary>
        /// Each new handler replaces the shared instance, so the last one constructed is the one
        /// every Get caller reaches.
        /// </summary>
        public EventHandler()
        {
            s_instance = this;
        }
        public static EventHandler Get
        {
            get
            {
                return s_instance;
            }
        }

        /// <summary>
        /// After the base runs, the game-side refresh is skipped completely while the simulation
        /// asks for resource updates to be ignored. The skipped part includes the HUD counts, ship
        /// manager, train sync and the director's XP hook.
        /// </summary>
        public override void Notify_ResourcesChanged(string strResourceCode)
        {
            base.Notify_ResourcesChanged(strResourceCode);
            if (!SimulationManager.Get.ShouldIgnoreResourceUpdates())
            {
                HUD.Get.UpdateResourceCounts();
                HUD_Visiting.Get.UpdateResourceCounts();
                ShipManager.Get.Notify_ResourcesChanged();

                // Each order on every board is pushed to its train. A train is looked up and
                // created by order index alone, and the board context is passed only along with
                // the notification.
                List<RALREVAN.WB.ResourceOrderBoard> pAllOrderBoards = RALREVAN.WB.ResourceOrderBoardManager.Get.GetAllOrderBoards();
                for (int iIndex = 0; iIndex < pAllOrderBoards.Count; iIndex++)
                {
                    RALREVAN.WB.ResourceOrderBoard pResourceOrderBoard = pAllOrderBoards[iIndex];
                    for (int iOrder = 0; iOrder < pResourceOrderBoard.GetNumOrders(); iOrder++)
                    {
                        // A train is created on first need, so the Notify_ResourcesChanged call
                        // below always finds a train for the index.
                        if (RailroadTrainManager.Get.TrainExists(iOrder) == false)
                        {
                            RailroadTrainManager.Get.CreateRailroadTrain(iOrder);
                        }
                        RailroadTrainManager.Get.Notify_ResourcesChanged(iOrder, pResourceOrderBoard.GetOrder(iOrder), pResourceOrderBoard.OrderBoardContext);
                    }
                }

                // The director script hears about XP only when the changed code is exactly "xp",
                // and only after the HUD and trains are updated.
                if (strResourceCode == "xp")
                {
                    Game.DirectorScriptRunner.Get.Notify_XPEarned();
                }
            }
        }

        /// <summary>
        /// Sends a collected doober to the parts of the game that care about it. The HUD gets the
        /// codes "xp", "sc" and "hc", the card inventory gets any card code, and at most one open
        /// reward menu receives it. The effect limiter and the water and electricity sounds also
        /// react.
        /// </summary>
        public override void Notify_DooberDestroyed(RALREVAN.TK2D.ResourceDoober pDoober)
        {
            base.Notify_DooberDestroyed(pDoober);

            // The codes are compared exactly, so a code is sent to at most one of the three HUD
            // handlers.
            if (pDoober.ResourceCode == "xp")
            {
                HUD.Get.Notify_XPDooberDestroyed();
            }
            else if (pDoober.ResourceCode == "sc")
            {
                HUD.Get.Notify_SCDooberDestroyed(pDoober);
            }
            else if (pDoober.ResourceCode == "hc")
            {
                HUD.Get.Notify_HCDooberDestroyed(pDoober);
            }

            // A resource code that matches a card spec counts as a card earned. The card inventory
            // is told with the level-up menu's current level and false, and the earn-card sound
            // plays.
            CardSpec pCardSpec = CardSpecManager.Get.GetCardSpec(pDoober.ResourceCode);
            if (pCardSpec != null)
            {
                CardInventory.Get.Notify_LevelUp(RALREVAN.WB.Menu_LevelUp.Get.CurrentLevel, false);
                AudioManager.Get.PlayAudio(AudioClipContext.EarnCard);
            }

            // Only the first showing menu in this chain receives the doober. If two of these menus
            // were showing at once, the later one would not be notified.
            if (Game.Menu_FreeParkingCarReward.Get.Showing)
            {
                Game.Menu_FreeParkingCarReward.Get.Notify_DooberDestroyed(pDoober);
            }
            else if (Game.Menu_FreeParkingCarReward_Locked.Get.Showing)
            {
                Game.Menu_FreeParkingCarReward_Locked.Get.Notify_DooberDestroyed(pDoober);
            }
            else if (Game.Menu_GoToJailReward.Get.Showing)
            {
                Game.Menu_GoToJailReward.Get.Notify_DooberDestroyed(pDoober);
            }
            else if (Dalvatia.Menu_BoardTileReward.Get.Showing)
            {
                Dalvatia.Menu_BoardTileReward.Get.Notify_DooberDestroyed(pDoober);
            }
            else if (Dalvatia.Menu_FreeParkingPurse.Get.Showing)
            {
                Dalvatia.Menu_FreeParkingPurse.Get.Notify_DooberDestroyed(pDoober);
            }
            else if (Dalvatia.Menu_TakeAChance.Get.Showing)
            {
                Dalvatia.Menu_TakeAChance.Get.Notify_DooberDestroyed(pDoober);
            }
            else if (Dalvatia.Menu_PickAChest.Get.Showing)
            {
                Dalvatia.Menu_PickAChest.Get.Notify_DooberDestroyed(pDoober);
            }
            else if (Dalvatia.Menu_PropertyTile.Get.Showing)
            {
                Dalvatia.Menu_PropertyTile.Get.Notify_DooberDestroyed(pDoober);
            }
            else if (Dalvatia.Menu_GOTile.Get.Showing)
            {
                Dalvatia.Menu_GOTile.Get.Notify_DooberDestroyed(pDoober);
            }
            else if (Dalvatia.Menu_RailroadTile.Get.Showing)
            {
                Dalvatia.Menu_RailroadTile.Get.Notify_DooberDestroyed(pDoober);
            }
            else if (Dalvatia.Menu_SimpleBoardTile.Get.Showing)
            {
                Dalvatia.Menu_SimpleBoardTile.Get.Notify_DooberDestroyed(pDoober);
            }
            else if (Dalvatia.Menu_SimpleTaxRewardTile.Get.Showing)
            {
                Dalvatia.Menu_SimpleTaxRewardTile.Get.Notify_DooberDestroyed(pDoober);
            }

            // The effect limiter is told about every destroyed doober, whatever its code and
            // whichever menu is open.
            EffectLimiter.Get.Notify_DooberDestroyed(pDoober);


            // These two checks stand apart from the chains above, so a "Water" or "Electricity"
            // doober still reaches the menus and the effect limiter before its sound plays.
            if (pDoober.ResourceCode == "Water")
            {
                AudioManager.Get.PlayAudio(AudioClipContext.CollectWater);
            }
            if (pDoober.ResourceCode == "Electricity")
            {
                AudioManager.Get.PlayAudio(AudioClipContext.CollectElectricity);
            }
        }

        /// <summary>
        /// Runs the game's level-up reactions and then the base level-up. The level-up is queued
        /// only while the player is in the home world, but quests, spec conditions and the NPC
        /// world hear of it everywhere.
        /// </summary>
        public override System.Collections.IEnumerator Notify_LevelUp(string strResourceCode, int iNewLevel)
        {
            DebugCommandHandler.Get.Notify_LevelUp();

            QuestManager.Get.Notify_UserLevelUp();
            WorldObjectSpecManager.Get.Notify_ConditionChanged();

            if (GameLogic.Get.IsInHomeWorld())
            {
                LevelUpManager.Get.QueueLevelUp(iNewLevel, strResourceCode);
            }
            NPCWorldManager.Get.Notify_LevelUp(iNewLevel);


            // Yielding on the started coroutine holds this coroutine until the base level-up has
            // finished. Only after that are the railroad buildings notified.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine( base.Notify_LevelUp(strResourceCode, iNewLevel), string.Empty));

            foreach (ResourceOrderBoard pResourceOrderBoard in ResourceOrderBoardManager.Get.GetAllOrderBoards())
            {
                // GetRailroadBuilding expects at least one building with the board's context. A
                // null result here means the first such building is not a railroad building, and
                // that board is skipped.
                BuildingObject_Railroad pRailroadBuilding = GetRailroadBuilding(pResourceOrderBoard.OrderBoardContext);
                if (pRailroadBuilding != null)
                {
                    pRailroadBuilding.Notify_LevelUp();
                }
            }

            yield break;
        }

        /// <summary>
        /// Reacts only to game buildings. Placing a building uses up the activated card, and a
        /// house or hotel joins the world audio at its grid location. Every game building is also
        /// handed to the monorail.
        /// </summary>
        public override void Notify_WorldObjectAdded(RALREVAN.WB.WorldObject pObject)
        {
            base.Notify_WorldObjectAdded(pObject);

            BuildingObject_Game pBuilding = pObject as BuildingObject_Game;

            if (pBuilding != null)
            {
                string strWorldObjectID = pBuilding.Spec.UniqueWorldObjectID;
                HouseHotelProgressionManager pProgressionManager = HouseHotelProgressionManager.Get;

                if (CardInventory.Get.ActivatedCard != null)
                {
                    // The purchase transaction's "sc" count is negated, so a recorded count of
                    // -500 is reported as 500 spent.
                    long iSCSpent = -(pBuilding.PurchaseTransaction.GetResourceCount("sc"));
                    if (CardInventory.Get.ActivatedCard.InventoryType == CardInventoryType.Decorations)
                    {
                        EventHandler.Get.Notify_ActionOccurred("PlaceDecorations", iSCSpent);
                    }
                    // The card is used after its inventory type has been read, because the
                    // decoration check above needs ActivatedCard while it is still set.
                    CardInventory.Get.UseCard(CardInventory.Get.ActivatedCard);
                }

                if (pProgressionManager.IsWorldObjectIDAHouseOrHotel(strWorldObjectID))
                {
                    // Audio ids 75 and 73 are the same pair that removal and relocation-start take
                    // away again, so each house or hotel stays registered once.
                    AudioManager.Get.AddGridLocationToWorldAudio(75, pBuilding.GridLocation);
                    AudioManager.Get.AddGridLocationToWorldAudio(73, pBuilding.GridLocation);
                }

                MonorailManager.Get.Notify_WorldObjectAdded(pBuilding);
            }
        }

        /// <summary>
        /// House and hotel progression is told about every removed object, not only game buildings.
        /// Audio is dropped only for houses and hotels, and the monorail is told only for game
        /// buildings.
        /// </summary>
        public override void Notify_WorldObjectRemoved(RALREVAN.WB.WorldObject pObject)
        {
            base.Notify_WorldObjectRemoved(pObject);

            HouseHotelProgressionManager.Get.Notify_WorldObjectRemoved(pObject);
            if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHouseOrHotel(pObject.BaseSpec.UniqueWorldObjectID))
            {
                AudioManager.Get.RemoveGridLocationFromWorldAudio(75, pObject.GridLocation, false);
                AudioManager.Get.RemoveGridLocationFromWorldAudio(73, pObject.GridLocation, false);
            }

            BuildingObject_Game pBuilding = pObject as BuildingObject_Game;
            if (pBuilding != null)
            {
                MonorailManager.Get.Notify_WorldObjectRemoved(pBuilding);
            }
        }

        /// <summary>
        /// Deactivates the card, so a cancelled placement leaves it in the inventory instead of
        /// using it up the way a completed placement does.
        /// </summary>
        public override void Notify_WorldObjectPlacementCanceled(RALREVAN.WB.WorldObjectSpec pObjectSpec)
        {
            base.Notify_WorldObjectPlacementCanceled(pObjectSpec);

            CardInventory.Get.DeactivateCard();
        }

        /// <summary>
        /// The object's grid location leaves the world audio when a move starts. Either the cancel
        /// or the relocated handler adds it back, at the old or the new location, so each house or
        /// hotel stays registered exactly once.
        /// </summary>
        public override void Notify_WorldObjectRelocationBegan(RALREVAN.WB.WorldObject pObject)
        {
            base.Notify_WorldObjectRelocationBegan(pObject);

            HouseHotelProgressionManager pProgressionManager = HouseHotelProgressionManager.Get;
            if (pProgressionManager.IsWorldObjectIDAHouseOrHotel(pObject.BaseSpec.UniqueWorldObjectID))
            {
                AudioManager.Get.RemoveGridLocationFromWorldAudio(75, pObject.GridLocation, false);
                AudioManager.Get.RemoveGridLocationFromWorldAudio(73, pObject.GridLocation, false);
            }

            BuildingObject_Game pBuilding = pObject as BuildingObject_Game;
            if (pBuilding != null)
            {
                MonorailManager.Get.Notify_WorldObjectRelocationBegan(pBuilding);
            }
           
        }

        /// <summary>
        /// Re-adds the audio locations that relocation-start removed, using the location the object
        /// still holds after the cancel.
        /// </summary>
        public override void Notify_WorldObjectRelocationCanceled(RALREVAN.WB.WorldObject pObject)
        {
            base.Notify_WorldObjectRelocationCanceled(pObject);

            HouseHotelProgressionManager pProgressionManager = HouseHotelProgressionManager.Get;
            if (pProgressionManager.IsWorldObjectIDAHouseOrHotel(pObject.BaseSpec.UniqueWorldObjectID))
            {
                AudioManager.Get.AddGridLocationToWorldAudio(75, pObject.GridLocation);
                AudioManager.Get.AddGridLocationToWorldAudio(73, pObject.GridLocation);
            }

            BuildingObject_Game pBuilding = pObject as BuildingObject_Game;
            if (pBuilding != null)
            {
                MonorailManager.Get.Notify_WorldObjectRelocationCanceled(pBuilding);
            }
        }

        /// <summary>
        /// Registers the audio at the object's new grid location, in place of the one removed when
        /// the move began.
        /// </summary>
        public override void Notify_WorldObjectRelocated(RALREVAN.WB.WorldObject pObject)
        {
            base.Notify_WorldObjectRelocated(pObject);

            HouseHotelProgressionManager pProgressionManager = HouseHotelProgressionManager.Get;
            if (pProgressionManager.IsWorldObjectIDAHouseOrHotel(pObject.BaseSpec.UniqueWorldObjectID))
            {
                AudioManager.Get.AddGridLocationToWorldAudio(75, pObject.GridLocation);
                AudioManager.Get.AddGridLocationToWorldAudio(73, pObject.GridLocation);
            }

            BuildingObject_Game pBuilding = pObject as BuildingObject_Game;
            if (pBuilding != null)
            {
                MonorailManager.Get.Notify_WorldObjectRelocated(pBuilding);
            }
        }

        /// <summary>
        /// The editor-exit work is started as a tracked coroutine and is not awaited, so this
        /// method returns before the HUD transition has finished.
        /// </summary>
        public override void Notify_DeactivatedWorldEditorTool()
        {
            base.Notify_DeactivatedWorldEditorTool();

            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_DeactivatedWorldEditorTool(), string.Empty));
        }

        public override void Notify_WorldViewChanged()
        {
            base.Notify_WorldViewChanged();

            Game.HUD.Get.Notidy_WorldViewChanged();
        }
        public override void Notify_TouchDownInWorld()
        {
            base.Notify_TouchDownInWorld();
        }
        /// <summary>
        /// Any click in the world starts closing open menus. The closing runs as a coroutine, so it
        /// can finish after this call returns.
        /// </summary>
        public override void Notify_ClickInWorld()
        {
            base.Notify_ClickInWorld();
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(GameLogic.Get.Handle_CloseMenusDueToWorldInteraction(), string.Empty));
        }
        /// <summary>
        /// No base call is made here. Only a game building that is constructed and counts as a
        /// house feeds order generation, and hotels and other buildings are ignored.
        /// </summary>
        public override void Notify_WorldObjectRestored(RALREVAN.WB.WorldObject pWorldObject)
        {
            BuildingObject_Game pBuilding = pWorldObject as BuildingObject_Game;
            if (pBuilding != null && pBuilding.IsConstructed())
            {
                if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHouse(pBuilding.BaseSpec.UniqueWorldObjectID) == true)
                {
                    ResourceOrderGenerationManager.Get.Notify_ConstructedHouseRestored(pBuilding);
                }
            }
        }

        /// <summary>
        /// Reacts to a world object changing phase. A constructed rent house leaving phase CS or BF
        /// first feeds order generation, and the base then runs. After that come utility,
        /// parcel-service, house and hotel progression display and monorail updates, each gated on
        /// its own checks.
        /// </summary>
        public override void Notify_WorldObjectChangedState(RALREVAN.WB.WorldObject pObject, RALREVAN.WB.WorldObject.Phase eOldPhase, bool bNotify_Tools = true)
        {
            string strWorldObjectID = pObject.BaseSpec.UniqueWorldObjectID;
            BuildingObject_Game pBuilding = pObject as BuildingObject_Game;

            if (pBuilding != null && pBuilding.IsConstructed() && pBuilding.IsRentStructure() == true)
            {
                if (eOldPhase == RALREVAN.WB.WorldObject.Phase.CS || eOldPhase == RALREVAN.WB.WorldObject.Phase.BF)
                {
                    if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHouse(strWorldObjectID) == true)
                    {
                        ResourceOrderGenerationManager.Get.Notify_HouseConstructed(pBuilding);
                    }
                }
            }

            // The base runs after the house-constructed hook above and before everything below.
            // Keep this order when changing either side.
            base.Notify_WorldObjectChangedState(pObject, eOldPhase, bNotify_Tools);

            if (pBuilding != null)
            {
                // This check is repeated on every state change while the building reports finished
                // constructing.
                if (pBuilding.IsFinishedConstructing() == true && UtilitiesManager.Get.IsUtilityStructure(strWorldObjectID) == true)
                {
                    UtilitiesManager.Get.Notify_WorldObjectFinishedBuilding(pObject);
                }

                // The parcel service opens, with its free services, once its building is built.
                if (pBuilding.IsConstructed() && pBuilding.Spec.SpecialStructureCodes.Contains("PennysParcels") && (eOldPhase == RALREVAN.WB.WorldObject.Phase.CS || eOldPhase == RALREVAN.WB.WorldObject.Phase.BF))
                {
                    PennysParcelsManager.Get.Notify_PennysParcelsBuilt();
                }

                // The phase-dependent work for rent houses and hotels below runs only on the
                // change out of CS or BF.
                if (pBuilding.IsConstructed() == true)
                {
                    if (pBuilding.IsRentStructure() == true)
                    {
                        if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHouse(strWorldObjectID) == true || HouseHotelProgressionManager.Get.IsWorldObjectIDAHotel(strWorldObjectID) == true)
                        {
                            if (eOldPhase == RALREVAN.WB.WorldObject.Phase.CS || eOldPhase == RALREVAN.WB.WorldObject.Phase.BF)
                            {
                                // Progression records the build even when the simulation is
                                // ignoring phase changes. Only the visual display below is skipped
                                // then.
                                HouseHotelProgressionManager.Get.Notify_WorldObjectBuilt(pObject);

                                if (!SimulationManager.Get.ShouldIgnoreBuildingPhaseChange())
                                {
                                    if (HouseHotelProgressionManager.Get.ShouldShowProgressionDisplay(strWorldObjectID))
                                    {
                                        HouseHotelProgressionDisplay pProgressionDisplay = HouseHotelProgressionDisplay.Get;
                                        // The house-or-hotel test picks the display context, the
                                        // progression ID lookup and the doober code, so a hotel
                                        // uses the hotel ID mapping and "HotelBuilt".
                                        HouseHotelProgressionDisplay.Context eContext = (HouseHotelProgressionManager.Get.IsWorldObjectIDAHouse(strWorldObjectID) == true ? HouseHotelProgressionDisplay.Context.HouseFullyBuilt : HouseHotelProgressionDisplay.Context.HotelFullyBuilt);
                                        string strID = (HouseHotelProgressionManager.Get.IsWorldObjectIDAHouse(strWorldObjectID) == true ?
                                            HouseHotelProgressionManager.Get.GetProgressionIDForHouseID(strWorldObjectID) :
                                            HouseHotelProgressionManager.Get.GetProgressionIDForHotelID(strWorldObjectID));
                                        pProgressionDisplay.InitForDisplay(eContext, strID);

                                        // Pre-state info is gathered and drawn before the doober
                                        // is created, so the display shows the state from before
                                        // this build.
                                        pProgressionDisplay.GatherPreInfo();
                                        pProgressionDisplay.CreateDisplayForPreState();

                                        string strResourceAnchorName = "Structure Built Doober";
                                        string strShadowResourceAnchorName = "Structure Built Doober Shadow";
                                        Vector2 gridLocationOffset;
                                        float heightOffset;
                                        // Gives the grid offset and height for the doober's spawn
                                        // point, from the two named marker anchors on the object.
                                        RALREVAN.WB.GameUtility.GetGridLocationAndHeightForMarker(pObject, strResourceAnchorName, strShadowResourceAnchorName, out gridLocationOffset, out heightOffset);

                                        string strResourceCode = (HouseHotelProgressionManager.Get.IsWorldObjectIDAHouse(strWorldObjectID) == true ? "HouseBuilt" : "HotelBuilt");
                                        // For a house, the count string is "HHPD" followed by the
                                        // pre-state's placed house icon count, so 2 icons give
                                        // "HHPD2". A hotel always gets "HHPD4".
                                        string strResourceCountString = (HouseHotelProgressionManager.Get.IsWorldObjectIDAHouse(strWorldObjectID) == true ? "HHPD<NUM>".Replace("<NUM>", pProgressionDisplay.GetNumPlacedHouseIconsInPreState().ToString()) : "HHPD<NUM>".Replace("<NUM>", "4"));
                                        // Spawns one doober at the object's grid location plus the
                                        // marker offset. The display then takes post info from
                                        // that doober.
                                        RALREVAN.TK2D.ResourceDoober pDoober = RALREVAN.WB.ResourceDooberManager.Get.CreateResourceDooberAtGridLocation(pObject.GridLocation.ToV2() + gridLocationOffset, strResourceCode, 1L, strResourceCountString, heightOffset);
                                        pProgressionDisplay.GatherPostInfo(pDoober);
                                        // Started and not awaited. The display switches to its
                                        // post state once the doober is gone, while this handler
                                        // returns straight away.
                                        RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SwitchToHHPDPostStateWhenDooberLands(pDoober), string.Empty));
                                    }
                                }
                            }
                            else if (pBuilding.IsUpgrading() == false)
                            {
                            }
                        }
                    }
                    else if (RALREVAN.Extensions_Containers.Contains(pBuilding.Spec.SpecialStructureCodes, "PennysParcels") == true)
                    {
                        // For a non-rent building, this branch runs on any state change while the
                        // building is constructed, with no check on the old phase.
                        PennysParcelsManager.Get.Notify_PennysParcelsBuilt();
                    }
                }

                {
                    // Every game building's state change reaches the monorail, unless the
                    // simulation is ignoring building phase changes.
                    if (!SimulationManager.Get.ShouldIgnoreBuildingPhaseChange())
                    {
                        MonorailManager.Get.Notify_WorldObjectChangedState(pBuilding);
                    }
                }
            }
        }

        /// <summary>
        /// Checks once per frame until the doober manager no longer holds the doober, then moves
        /// the progression display to its post state. A doober that is already gone switches the
        /// display on the first run.
        /// </summary>
        private IEnumerator SwitchToHHPDPostStateWhenDooberLands(RALREVAN.TK2D.ResourceDoober pDoober)
        {
            while (ResourceDooberManager.Get.IsDooberStillAlive(pDoober))
            {
                yield return CoroutineCaches.NextFrame;
            }
            HouseHotelProgressionDisplay.Get.SwitchToPostState(pDoober);
            yield break;
        }

        public override void Notify_ProductionGoodQueued(RALREVAN.WB.ProductionStructure pProductionStructure, string strResourceQueued)
        {
            base.Notify_ProductionGoodQueued(pProductionStructure, strResourceQueued);
        }

        public override void Notify_ProductionGoodFinished(RALREVAN.WB.ProductionStructure pProductionStructure, string strResourceProduced)
        {
            base.Notify_ProductionGoodFinished(pProductionStructure, strResourceProduced);
        }

        /// <summary>
        /// Turns a collected good into reported actions. The production structure's ID picks at
        /// most one named action, and every collection from a production structure also counts once
        /// toward "CollectGoodsInTime". Goods that are presources are counted separately by
        /// quantity.
        /// </summary>
        public override void Notify_GoodCollected(RALREVAN.WB.ProductionGoodSpec pGoodSpec, RALREVAN.WB.BuildingObject pBuilding, long iGoodCount)
        {
            base.Notify_GoodCollected(pGoodSpec, pBuilding, iGoodCount);

            if (pBuilding.HasProductionStructure())
            {
                // The structure is looked up by the building's unique production structure
                // instance ID, and its spec's ID is matched exactly against the literal names
                // below.
                ProductionStructure pProductionStructure = ProductionStructureManager.Get.GetProductionStructure(pBuilding.UniqueProductionStructureInstanceID) as ProductionStructure;
                string strProductionStructureID = pProductionStructure.Spec.ProductionStructureID;

                if (strProductionStructureID == "Shipyard")
                {
                    EventHandler.Get.Notify_ActionOccurred("BuildShips");
                }
                else if (strProductionStructureID == "LivingroomFurniture" || strProductionStructureID == "PatioFurniture" || strProductionStructureID == "HomeAppliances")
                {
                    EventHandler.Get.Notify_ActionOccurred("ImportFurniture");
                }
                else if (strProductionStructureID == "Marina")
                {
                    EventHandler.Get.Notify_ActionOccurred("CatchSeafood");
                }
                else if (strProductionStructureID == "RecyclingCenter" || strProductionStructureID == "RecyclingCenter2" || strProductionStructureID == "RecyclingCenter3")
                {
                    EventHandler.Get.Notify_ActionOccurred("ProduceDrywall");
                }
                else if (strProductionStructureID == "GardeningSupplier")
                {
                    EventHandler.Get.Notify_ActionOccurred("ProduceGreenhouse");
                }

                // Counts 1 per collection, whatever iGoodCount is, with the timed flag set.
                // Collecting 3 goods from a "Marina" reports "CatchSeafood" once and this action
                // once.
                EventHandler.Get.Notify_ActionOccurred("CollectGoodsInTime", 1L, false, true);
            }
            // This check depends only on the good's ID, so collecting 3 "Wood" also reports
            // "ProduceSeeds" with a count of 3, even from a building with no production structure.
            if (GoodIsPresource(pGoodSpec.ID))
            {
                EventHandler.Get.Notify_ActionOccurred("ProduceSeeds", iGoodCount, false, false);
            }
        }

        /// <summary>
        /// Pays out a completed railroad order. The reward doobers spawn at the board's railroad
        /// building and a bonus reward is rolled. Metrics then get the cost and the total reward,
        /// and the board's order is marked collected last.
        /// </summary>
        public override void Notify_ResourceOrderCompleted(int iResourceOrderIndex, string strOrderBoardContext)
        {
            base.Notify_ResourceOrderCompleted(iResourceOrderIndex, strOrderBoardContext);

            // The reward comes from the train's order, found by order index, while the board
            // context is used only to find the building and the board.
            RailroadTrain pTrain = RailroadTrainManager.Get.GetRailroadTrain(iResourceOrderIndex);
            ResourceOrder pResourceOrder = pTrain.Order;
            BuildingObject_Railroad pBuilding = GetRailroadBuilding(strOrderBoardContext);

            ResourceDooberManager.Get.CreateResourceDoobersAtWorldObject(pBuilding, pResourceOrder.ResourceReward, "ResourceOrderReward");

            // A separate collection gathers the total for metrics, so the bonus added below is
            // reported with the base reward.
            ResourceCollection pTrueResourceReward = new ResourceCollection(pResourceOrder.ResourceReward);
            // The bonus chance comes from the train's spec. A bonus is paid, as its own doobers,
            // only if the economy defines "BonusItem_TrainReward".
            if (RALREVAN.Util.Math.Chance(pTrain.TrainSpec.BonusRewardChance))
            {
                ResourceCollection pBonusResourceReward = EconomyManager.Get.GetResourceCollection("BonusItem_TrainReward");
                if (pBonusResourceReward != null)
                {
                    pTrueResourceReward.AddResourceCollection(pBonusResourceReward);
                    ResourceDooberManager.Get.CreateResourceDoobersAtWorldObject(pBuilding, pBonusResourceReward, "ResourceOrderReward_Bonus");
                }
            }
            GameMetricsManager.Get.Metrics.Notify_FulfilledRailroadOrder(iResourceOrderIndex, pResourceOrder.ResourceCost, pTrueResourceReward);
            ResourceOrderBoardManager.Get.GetOrderBoard(strOrderBoardContext).GetOrder(iResourceOrderIndex).Notify_OrderCollected();
        }

        public override void Notify_ResourceOrderFinishedDeparting(int iResourceOrderIndex, string strOrderBoardContext)
        {
            base.Notify_ResourceOrderFinishedDeparting(iResourceOrderIndex, strOrderBoardContext);
        }

        public override void Notify_ResourceOrderArriving(int iResourceOrderIndex, string strOrderBoardContext)
        {
            base.Notify_ResourceOrderArriving(iResourceOrderIndex, strOrderBoardContext);

            // An arrival is queued only for an existing, unlocked train that is not already
            // queued, so a repeated arriving notice does not queue the train twice.
            if (RailroadTrainManager.Get.TrainExists(iResourceOrderIndex))
            {
                if (!RailroadTrainManager.Get.GetRailroadTrain(iResourceOrderIndex).IsLocked())
                {
                    if (!RailroadTrainManager.Get.Train_QueuedForArrival(iResourceOrderIndex))
                    {
                        RailroadTrainManager.Get.Notify_TrainReadyForArrival(iResourceOrderIndex, strOrderBoardContext);
                    }
                }
            }
        }

        public override void Notify_ResourceOrderFinishedArriving(int iResourceOrderIndex, string strOrderBoardContext)
        {
            base.Notify_ResourceOrderFinishedArriving(iResourceOrderIndex, strOrderBoardContext);
        }

        /// <summary>
        /// The tutorial's master script has ended, through its last step or the tour's skip: the
        /// tutorial stops, releasing what it held back.
        /// </summary>
        public void Notify_TutorialFinished()
        {
            TutorialManager.Get.StopTutorial();
        }

        /// <summary>
        /// Does for placed people what Notify_WorldObjectAdded does for buildings. An activated
        /// card is used up, and decoration cards report the "sc" from the person spec's placing
        /// cost, negated so that -200 becomes 200.
        /// </summary>
        public void Notify_PersonAdded(RALREVAN.WB.Person pPerson)
        {
            PersonSpec_Game pPersonSpec = pPerson.Spec as PersonSpec_Game;

            if (CardInventory.Get.ActivatedCard != null)
            {
                if (CardInventory.Get.ActivatedCard.InventoryType == CardInventoryType.Decorations)
                {
                    long iSCSpent = -(pPersonSpec.PlacingCost.GetResourceCount("sc"));
                    EventHandler.Get.Notify_ActionOccurred("PlaceDecorations", iSCSpent);
                }
                CardInventory.Get.UseCard(CardInventory.Get.ActivatedCard);
            }
        }

        /// <summary>
        /// Deactivates the card without using it, matching Notify_WorldObjectPlacementCanceled for
        /// buildings.
        /// </summary>
        public void Notify_PersonPlacementCanceled()
        {
            CardInventory.Get.DeactivateCard();
        }

        /// <summary>
        /// Progression hears about every upgrade, and house upgrades also feed order generation.
        /// Every upgrade of a rent structure counts as "CompleteRentOrders". The upgrade tracker
        /// and "UpgradeRentStructure" fire only when sub-level progress reads exactly 0.0 after the
        /// upgrade.
        /// </summary>
        public override void Notify_BuildingUpgraded(RALREVAN.WB.BuildingObject pBuildingObject)
        {
            base.Notify_BuildingUpgraded(pBuildingObject);

            HouseHotelProgressionManager.Get.Notify_WorldObjectLeveledUp(pBuildingObject);
            if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHouse(pBuildingObject.Spec.UniqueWorldObjectID) == true)
            {
                ResourceOrderGenerationManager.Get.Notify_HouseLeveledUp(pBuildingObject);
            }


            // The result of the cast is used without a null check, so this path expects every
            // upgraded building to be a BuildingObject_Game.
            BuildingObject_Game pGameBuildingObject = pBuildingObject as BuildingObject_Game;
            if (pGameBuildingObject.IsRentStructure() == true)
            {
                Game.EventHandler.Get.Notify_ActionOccurred("CompleteRentOrders");
                if (pGameBuildingObject.GetSubLevelProgress() == 0.0f)
                {
                    BuildingUpgradeTracker.Get.RegisterUpgrade();
                    Game.EventHandler.Get.Notify_ActionOccurred("UpgradeRentStructure");
                }
            }
        }

        /// <summary>
        /// Ensures a train exists for the order index, then hands it the board's order for
        /// departure. The order is read from the board here, unlike completion, which reads it from
        /// the train.
        /// </summary>
        public override void Notify_ResourceOrderDeparting(int iResourceOrderIndex, string strOrderBoardContext)
        {
            base.Notify_ResourceOrderDeparting(iResourceOrderIndex, strOrderBoardContext);

            ResourceOrder pResourceOrder = ResourceOrderBoardManager.Get.GetOrderBoard(strOrderBoardContext).GetOrder(iResourceOrderIndex);

            if (RailroadTrainManager.Get.TrainExists(iResourceOrderIndex) == false)
            {
                RailroadTrainManager.Get.CreateRailroadTrain(iResourceOrderIndex);
            }
            RailroadTrainManager.Get.Notify_TrainReadyForDeparture(iResourceOrderIndex, pResourceOrder);
        }

        public override void Notify_ResourceOrderRushed(int iResourceOrderIndex, string strOrderBoardContext)
        {
            base.Notify_ResourceOrderRushed(iResourceOrderIndex, strOrderBoardContext);

            RailroadTrainManager.Get.Notify_TrainRushed(iResourceOrderIndex);
        }

        /// <summary>
        /// No base call is made here. Stored buildings are recorded in progression only outside the
        /// NPC world.
        /// </summary>
        public override void Notify_BuildingObjectStored(RALREVAN.WB.BuildingStorageData pStorageData)
        {
            if (!GameLogic.Get.IsInNPCWorld())
            {
                HouseHotelProgressionManager.Get.Notify_BuildingObjectStored(pStorageData);
            }
        }

        /// <summary>
        /// A building taken out of storage that is already constructed and counts as a utility is
        /// reported as finished building again, the same way Notify_WorldObjectChangedState reports
        /// it.
        /// </summary>
        public override void Notify_BuildingObjectRemovedFromStorage(RALREVAN.WB.BuildingObject pBuildingObject)
        {
            HouseHotelProgressionManager.Get.Notify_BuildingObjectRemovedFromStorage(pBuildingObject);

            if (pBuildingObject.IsConstructed() && UtilitiesManager.Get.IsUtilityStructure(pBuildingObject.Spec.UniqueWorldObjectID))
            {
                UtilitiesManager.Get.Notify_WorldObjectFinishedBuilding(pBuildingObject);
            }
        }

        /// <summary>
        /// The action is tracked before the tutorial hears of the award.
        /// </summary>
        public void Notify_Collected_StarterRewards()
        {
            ActionTracker.Get.TrackAction("Collect_StarterRewards");
            TutorialManager.Get.Notify_StarterAward_Collected();
        }

        /// <summary>
        /// Every action reported through Get arrives here. After the base updates achievements, a
        /// pending completed achievement flags the "Bank" landmark, and nothing happens if there is
        /// no such landmark.
        /// </summary>
        public override void Notify_ActionOccurred(string strActionName, long iNumTimesOccured = 1L, bool bAlwaysHomeWorld = false, bool bTimed = false)
        {
            base.Notify_ActionOccurred(strActionName, iNumTimesOccured, bAlwaysHomeWorld, bTimed);

            if (RALREVAN.WB.AchievementManager.Get.HasPendingCompletedAchievements())
            {
                BuildingObject_Game pBankBuilding = WorldObjectOrganizer.Get.GetLandmarkBuilding("Bank") as BuildingObject_Game;
                if (pBankBuilding != null)
                {
                    pBankBuilding.Notify_AchievementRewardReady();
                }
            }
        }

        public override void Notify_SocialUserEventChanged(int iEventType)
        {
            base.Notify_SocialUserEventChanged(iEventType);
            // The event type value is used as the unique instance ID of the world object to
            // notify, and the direct cast requires that object to be a BuildingObject_Game.
            BuildingObject_Game pAirportBuilding = (BuildingObject_Game)WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID(iEventType);
            pAirportBuilding.Notify_SocialUserEventChanged();
        }

        /// <summary>
        /// No base call is made here. The effect limiter alone is told.
        /// </summary>
        public override void Notify_VFXDestroyed(RALREVAN.VFXManager.RALREVANParticleSystem pParticleSystem)
        {
            EffectLimiter.Get.Notify_VFXDestroyed(pParticleSystem);
        }

        /// <summary>
        /// Resumes world systems after editing: cars update, people, free-parking cars, jailbirds
        /// and the tutorial are told, and the time-of-day override is dropped. The grid fade-out
        /// starts without being awaited, the "WorldEditor" HUD hide context is lifted, and this
        /// coroutine ends when the HUD transition finishes.
        /// </summary>
        private IEnumerator Handle_DeactivatedWorldEditorTool()
        {
            base.Notify_DeactivatedWorldEditorTool();

            CarManager.Get.ShouldUpdate(true);
            PersonManager.Get.Notify_WorldEditCompleted();
            FreeParkingCarManager.Get.Notify_WorldEditCompleted();
            JailbirdJakeManager.Get.Notify_WorldEditCompleted();
            TutorialManager.Get.Notify_WorldEditCompleted();
            GameTimeManager.Get.DisableGameTimeOfDayOverride(JSONData.Get.Menus_Game.WorldEditor.TerrainGridMaxAlpha, true);

            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(TransitionTerrainGridOff(), string.Empty));

            HUDEventManager.Get.DisableHideContext("WorldEditor");

            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(HUD.Get.TransitionOn(JSONData.Get.Menus_Game.WorldEditor.HUDTransitionTime), string.Empty));
            yield break;
        }

        /// <summary>
        /// Fades the terrain grid from its configured maximum alpha toward its minimum over the
        /// configured time, by elapsed frame time, and then hides it. The do-while sets the alpha
        /// at least once and waits at least one frame, even when the transition time is zero.
        /// </summary>
        private IEnumerator TransitionTerrainGridOff()
        {
            RALREVAN.Progressor_0to1 pProg = new RALREVAN.Progressor_0to1(JSONData.Get.Menus_Game.WorldEditor.TerrainGridTransitionTime);
            do
            {
                pProg.Update(RALREVANEngine.Get.DeltaTime);
                float fAlpha = RALREVAN.Util.Math.GetInterpolatedValue(JSONData.Get.Menus_Game.WorldEditor.TerrainGridMaxAlpha, JSONData.Get.Menus_Game.WorldEditor.TerrainGridMinAlpha, pProg.Progress);

                WorldTerrainView.Get.SetAlpha(WorldTerrainView.TerrainType.Grid, fAlpha);

                yield return RALREVAN.CoroutineCaches.NextFrame;
            }
            while (!pProg.Finished);

            WorldTerrainView.Get.Hide(WorldTerrainView.TerrainType.Grid);

            yield break;
        }

        /// <summary>
        /// Takes the first building registered with the board context. The list must not be empty,
        /// and the result is null when that building is not a railroad building.
        /// </summary>
        private BuildingObject_Railroad GetRailroadBuilding(string strOrderBoardContext)
        {
            List<BuildingObject> pBuildingObjects = WorldObjectOrganizer.Get.GetBuildingsWithOrderBoardContext(strOrderBoardContext);
            return pBuildingObjects[0] as BuildingObject_Railroad;
        }

        /// <summary>
        /// Only these six exact IDs count as presources. The match is case-sensitive, so "wood" or
        /// any other ID returns false.
        /// </summary>
        private bool GoodIsPresource(string strGoodId)
        {
            switch (strGoodId)
            {
                case "Seeds": return true;
                case "Soil": return true;
                case "Wood": return true;
                case "Stone": return true;
                case "Clay": return true;
                case "Recyclables": return true;
            }
            return false;
        }
    }
}
