/*
 * Adds the game's own tutorial script commands to the shared director script runner.
 * BuildCommandList binds each command name, and the names of its parameters, to a coroutine
 * handler. Each handler receives a byte-keyed parameter dictionary and a file-and-script label,
 * which it passes to GetParameter. Most handlers read their parameters, call a game singleton such
 * as TutorialManager, HUD or a menu, and then either finish at once or poll once per frame until
 * some UI or world state is reached. Every nested routine is started through TrackCoroutine, so
 * Destroy can stop them all before it releases the card presentation and the cached houses.
 * Overrides also block commands during level-ups, put tuning values into dialog text, find the
 * vertical center of the screen for dialogs, and resolve two special world object IDs by scanning
 * houses and caching the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using RALREVAN.WB2D;

namespace Game
{
    /// <summary>
    /// Game-level runner that layers tutorial commands, dialog placement and special world-object
    /// lookups on top of the shared runner. A single instance is reachable through Get, which is
    /// set whenever an instance is constructed.
    /// </summary>
    public class DirectorScriptRunner : RALREVAN.WB2D.DirectorScriptRunner
    {       
        #region static methods and fields

        /// <summary>
        /// Holds the most recently constructed runner. The constructor overwrites it without
        /// checking, so the last instance built wins. The finalizer only nulls it when it still
        /// points at the instance being collected.
        /// </summary>
        private static DirectorScriptRunner s_instance;

        /// <summary>
        /// Static accessor used by other game code to reach the runner, for example to call
        /// Notify_XPEarned. It returns null before any instance exists or after the finalizer has
        /// cleared the reference.
        /// </summary>
        public static DirectorScriptRunner Get { get { return s_instance; } }

        #endregion static methods and fields

        #region fields

        /// <summary>
        /// The card-and-hand presentation shown inside the vault during PlaceStructureFromVault
        /// when the simple presentation is off. It is created there, stopped when the vault closes
        /// or the finish condition is met, and destroyed at the end of that command or in Destroy.
        /// </summary>
        private CardAndHandPresentation m_pCardAndHandPresentation;
        /// <summary>
        /// Cached result of the HouseNeedingOrderHelp lookup in GetWorldObject. Once it is non-null
        /// the same house is returned on every later lookup until Destroy nulls it.
        /// HasHouseNeedingOrderHelp reports whether it is set.
        /// </summary>
        private WorldObject m_pWorldObject_HouseNeedingOrderHelp;
        /// <summary>
        /// Cached result of the HouseNeedingOrderTrash lookup in GetWorldObject. It stays fixed
        /// once found and is only reset to null by Destroy. HasHouseNeedingOrderTrash reports
        /// whether it is set.
        /// </summary>
        private WorldObject m_pWorldObject_HouseNeedingOrderTrash;
        /// <summary>
        /// Buildings whose indicator is waiting out its delay in Handle_CreateIndicatorOnBuilding.
        /// Removing a building here, as DestroyIndicatorOnBuilding does, cancels a pending
        /// indicator before it appears. Because it is a set, overlapping requests for the same
        /// building share one entry.
        /// </summary>
        private HashSet<BuildingObject_Game> m_set_pBuildingsWithQueuedIndicators = new HashSet<BuildingObject_Game>();
        /// <summary>
        /// Set by Notify_XPEarned, cleared by the ClearXPEarnedFlag command and polled by
        /// WaitForXPEarnedFlag. A script clears it before the action it expects to grant XP, then
        /// waits on it.
        /// </summary>
        private bool m_bXPEarned;

        #endregion fields

        #region constructors

        /// <summary>
        /// Constructing an instance publishes it as the static Get target. No guard checks for an
        /// existing instance.
        /// </summary>
        public DirectorScriptRunner()
        {
            s_instance = this;            
        }

        #endregion constructors

        #region deconstructors

        /// <summary>
        /// The finalizer clears the static reference during garbage collection, only when it still
        /// refers to the instance being collected.
        /// </summary>
        ~DirectorScriptRunner()
        {
            // CompareExchange writes null only if s_instance still equals this. A newer instance
            // that has already replaced the reference therefore keeps it when an older instance is
            // finalized.
            Interlocked.CompareExchange(ref s_instance, null, this);
        }

        #endregion deconstructors

        #region methods

        /// <summary>
        /// Tears down the runner's own state before handing off to the base Destroy. The order
        /// matters: tracked coroutines are stopped first, then the owned presentation is destroyed
        /// and the cached houses are dropped, then base cleanup runs.
        /// </summary>
        public override void Destroy()
        {
            // Each StartCoroutine call in this class wraps its routine in TrackCoroutine. Stopping
            // them here, before the presentation is destroyed, keeps a running
            // PlaceStructureFromVault loop from touching m_pCardAndHandPresentation after it is
            // gone.
            StopAllTrackedCoroutines();

            // SafeDestroy takes the field by ref, so the same call that destroys the presentation
            // also leaves the field in the state that the later null checks in
            // PlaceStructureFromVault expect.
            RALREVANEngine.SafeDestroy<CardAndHandPresentation>(ref m_pCardAndHandPresentation);
            // Dropping both cached houses makes the next HouseNeedingOrderHelp or
            // HouseNeedingOrderTrash lookup scan the houses again instead of returning a stale
            // choice.
            m_pWorldObject_HouseNeedingOrderHelp = null;
            m_pWorldObject_HouseNeedingOrderTrash = null;

            base.Destroy();
        }

        /// <summary>
        /// Commands run only when the base runner allows it, the level-up menu is not showing and
        /// no level-up presentation has started. A script therefore pauses for the whole length of
        /// a level-up sequence.
        /// </summary>
        public override bool CanRunScriptCommand()
        {
            return base.CanRunScriptCommand() && !Menu_LevelUp.Get.Showing && !LevelUpManager.Get.PresentationStarted;
        }

        /// <summary>
        /// True once GetWorldObject has picked and cached a HouseNeedingOrderHelp house. It stays
        /// false when that scan found no candidate.
        /// </summary>
        public bool HasHouseNeedingOrderHelp()
        {
            return m_pWorldObject_HouseNeedingOrderHelp != null;
        }

        /// <summary>
        /// True once GetWorldObject has picked and cached a HouseNeedingOrderTrash house. It stays
        /// false when no ready house had resource requirements.
        /// </summary>
        public bool HasHouseNeedingOrderTrash()
        {
            return m_pWorldObject_HouseNeedingOrderTrash != null;
        }

        /// <summary>
        /// Called by other game code when XP is granted. It only raises the flag, and
        /// WaitForXPEarnedFlag sees it on its next poll.
        /// </summary>
        public void Notify_XPEarned()
        {
            m_bXPEarned = true;
        }

        #endregion methods

        #region overridden methods
                
        /// <summary>
        /// Finds the vertical screen position that dialogs treat as the visible center. It uses the
        /// bottom of the active character dialogs and the top of the level icon in the HUD. For
        /// example, a dialog edge at y 2 and an icon top at y 6 give 0.5 × (2 + 6) = 4.
        /// </summary>
        protected override float GetPositionY_CenterOfScreenNotObscuredByUI()
        {
            // Nullable floats mark whether each bound was found. Without them, a real position of
            // zero could not be told apart from no position at all.
            float? fBottomScreenPosY = null;
            // Every active dialog overwrites fBottomScreenPosY, so when several are open the last
            // one enumerated supplies the value.
            foreach (KeyValuePair<string, RALREVAN.TK2D.CharacterDialog> kvp in GetActiveCharacterDialogs())
            {
                // The position is taken with the upper-center anchor after the dialog finishes
                // animating, so the value is the dialog's final top edge rather than where it is
                // at this moment.
                Vector2 vPos = kvp.Value.GetPositionOfBackgroundAfterDialogFinishes(tk2dBaseSprite.Anchor.UpperCenter);
                fBottomScreenPosY = vPos.y;
            }

            float? fTopScreenPosY = null;
            // Both the level bar and its user level icon can be absent, for instance while HUD
            // pieces are still hidden. In that case no top bound is used.
            if (HUD.Get.LevelBar != null && HUD.Get.LevelBar.UserLevelIcon != null)
            {
                // The icon's global y plus half its height. For an icon centered at y 5 with
                // height 2 this gives 5 + 1 = 6.
                fTopScreenPosY = MTLTK2D.Get.GetGlobalPosition(HUD.Get.LevelBar.UserLevelIcon.transform).y + 0.5f * Extensions_MTLTK2D.GetHeight(HUD.Get.LevelBar.UserLevelIcon);
            }

            // A top bound on its own is never used. Without any dialog the method falls through to
            // the base result, even when the icon is present.
            if (fBottomScreenPosY != null)
            {
                if (fTopScreenPosY != null)
                {
                    return 0.5f * (fBottomScreenPosY.Value + fTopScreenPosY.Value);
                }
                else
                {
                    // With no top bound, the midpoint is taken against zero. A dialog edge at y 3
                    // gives 0.5 × 3 = 1.5.
                    return 0.5f * fBottomScreenPosY.Value;
                }
            }

            return base.GetPositionY_CenterOfScreenNotObscuredByUI();
        }

        /// <summary>
        /// Runs the base text substitution first, then replaces two game-specific tokens. Tokens
        /// that the base step itself produces are therefore replaced too.
        /// </summary>
        protected override string CustomizeText(string strText)
        {
            strText = base.CustomizeText(strText);

            // Both replacement values are looked up on every call, even when the text contains
            // neither token, because C# evaluates method arguments before calling Replace. The
            // first value is the maximum number of help requests allowed in the tuning window for
            // the BuildingOrder help context. The second is the localized name of the storage
            // structure that TutorialManager picks for the inventory-full message, looked up with
            // its ID as text.
            return strText.Replace("<NUM_HELP_REQUESTS_PER_PERIOD>",
                                   JSONData.Get.Tuning_WB.SocialHelp.HelpContexts["BuildingOrder"].HelpLimit.Max_HelpRequestCountInTime.ToString()).Replace("<STORAGE_STRUCTURE_FOR_INVENTORY_FULL_MESSAGE>",
                                                                                                                                                          JSONData.Get.Tuning_WB.InventoryStructureNames[TutorialManager.Get.GetInventoryIDForInventoryFullMessage().ToString()].LocalizeKey());
        }

        /// <summary>
        /// Registers every game command after the base commands. A name registered here replaces or
        /// adds to the base table, depending on how RegisterCommand stores names. Each call passes
        /// the script name, the handler, a boolean flag and optionally the parameter names the
        /// command accepts.
        /// </summary>
        protected override void BuildCommandList()
        {
            base.BuildCommandList();

            // The tour skip button pair is driven through SkipButtonManager. Show passes the
            // TutorialTour context, while Hide takes no context.
            RegisterCommand("ShowTourSkipButton", RunDirectorCommand_ShowTourSkipButton, false);
            RegisterCommand("HideTourSkipButton", RunDirectorCommand_HideTourSkipButton, false);

            RegisterCommand("SpawnStarterAward", RunDirectorCommand_SpawnStarterAward, false);

            // NotifyStepCompleted takes a single StepKey, which is recorded as an action in
            // ActionTracker.
            RegisterCommand("NotifyStepCompleted", RunDirectorCommand_NotifyStepCompleted, false, new string[] 
                                                                                                    { "StepKey" });
            
            // LogTutorialStep takes a comma-separated list of module names plus two ways to mark
            // them skipped. An explicit Skipped value wins over SkippedCondition.
            RegisterCommand("LogTutorialStep", RunDirectorCommand_LogTutorialStep, false, new string[]
                                                                                               { "ModuleNames",
                                                                                                 "Skipped",
                                                                                                 "SkippedCondition" });

            RegisterCommand("IncrementTutorialStepCount", RunDirectorCommand_IncrementTutorialStepCount, false);

            RegisterCommand("LogTutorialComplete", RunDirectorCommand_LogTutorialComplete, false);

            // The Set/Clear analytic-event pairs that follow each forward their parameters to the
            // matching TutorialManager method. A Clear command must use the same key parameter,
            // such as WorldObjectID or Context, that the Set command used.
            RegisterCommand("SetAnalyticEventForObjectSelection", RunDirectorCommand_SetAnalyticEventForObjectSelection, false, new string[]
                                                                                                                                { "WorldObjectID",
                                                                                                                                  "AnalyticEvent"
                                                                                                                                });

            RegisterCommand("ClearAnalyticEventForObjectSelection", RunDirectorCommand_ClearAnalyticEventForObjectSelection, false, new string[]
                                                                                                                                    { "WorldObjectID"
                                                                                                                                    });

            RegisterCommand("SetAnalyticEventForObjectDraggedOutOfVault", RunDirectorCommand_SetAnalyticEventForObjectDraggedOutOfVault, false, new string[]
                                                                                                                                                    { "WorldObjectID",
                                                                                                                                                      "AnalyticEvent"
                                                                                                                                                    }); ;
            
            RegisterCommand("ClearAnalyticEventForObjectDraggedOutOfVault", RunDirectorCommand_ClearAnalyticEventForObjectDraggedOutOfVault, false, new string[]
                                                                                                                                                       { "WorldObjectID"
                                                                                                                                                       }); ;
            
            RegisterCommand("SetAnalyticEventForClosingVaultWithoutDrag", RunDirectorCommand_SetAnalyticEventForClosingVaultWithoutDrag, false, new string[]
                                                                                                                                                   { "AnalyticEvent"
                                                                                                                                                   });

            // The commands without a key parameter, such as closing the vault without a drag, keep
            // a single event each. Their Clear commands therefore take no parameters.
            RegisterCommand("ClearAnalyticEventForClosingVaultWithoutDrag", RunDirectorCommand_ClearAnalyticEventForClosingVaultWithoutDrag, false);

            RegisterCommand("SetAnalyticEventForOpeningNotEnoughResourcesMenu", RunDirectorCommand_SetAnalyticEventForOpeningNotEnoughResourcesMenu, false, new string[]
                                                                                                                                                                { "Context",
                                                                                                                                                                  "AnalyticEvent" 
                                                                                                                                                                });

            RegisterCommand("ClearAnalyticEventForOpeningNotEnoughResourcesMenu", RunDirectorCommand_ClearAnalyticEventForOpeningNotEnoughResourcesMenu, false, new string[]
                                                                                                                                                                    { "Context" 
                                                                                                                                                                    });

            RegisterCommand("SetAnalyticEventForClosingNotEnoughResourcesMenuWithoutPurchase", RunDirectorCommand_SetAnalyticEventForClosingNotEnoughResourcesMenuWithoutPurchase, false, new string[]
                                                                                                                                                                                        { "Context",
                                                                                                                                                                                          "AnalyticEvent" 
                                                                                                                                                                                        });

            RegisterCommand("ClearAnalyticEventForClosingNotEnoughResourcesMenuWithoutPurchase", RunDirectorCommand_ClearAnalyticEventForClosingNotEnoughResourcesMenuWithoutPurchase, false, new string[]
                                                                                                                                                                                            { "Context" 
                                                                                                                                                                                            });

            RegisterCommand("SetAnalyticEventForPurchasingInNotEnoughResourcesMenu", RunDirectorCommand_SetAnalyticEventForPurchasingInNotEnoughResourcesMenu, false, new string[]
                                                                                                                                                                        { "Context",
                                                                                                                                                                          "AnalyticEvent" 
                                                                                                                                                                        });

            RegisterCommand("ClearAnalyticEventForPurchasingInNotEnoughResourcesMenu", RunDirectorCommand_ClearAnalyticEventForPurchasingInNotEnoughResourcesMenu, false, new string[]
                                                                                                                                                                            { "Context" 
                                                                                                                                                                            });
            
            RegisterCommand("SetAnalyticEventForAttemptToClearClearable", RunDirectorCommand_SetAnalyticEventForAttemptToClearClearable, false, new string[]
                                                                                                                                              { "AnalyticEvent"
                                                                                                                                              });

            RegisterCommand("ClearAnalyticEventForAttemptToClearClearable", RunDirectorCommand_ClearAnalyticEventForAttemptToClearClearable, false);

            RegisterCommand("SetAnalyticEventForConfirmingRoadPlacement", RunDirectorCommand_SetAnalyticEventForConfirmingRoadPlacement, false, new string[]
                                                                                                                                            { "AnalyticEvent"
                                                                                                                                            });

            RegisterCommand("ClearAnalyticEventForConfirmingRoadPlacement", RunDirectorCommand_ClearAnalyticEventForConfirmingRoadPlacement, false);

            RegisterCommand("SetAnalyticEventForCancelingRoadPlacement", RunDirectorCommand_SetAnalyticEventForCancelingRoadPlacement, false, new string[]
                                                                                                                                                   { "AnalyticEvent"
                                                                                                                                                   });

            RegisterCommand("ClearAnalyticEventForCancelingRoadPlacement", RunDirectorCommand_ClearAnalyticEventForCancelingRoadPlacement, false);
            
            RegisterCommand("SetAnalyticEventForButtonPressed", RunDirectorCommand_SetAnalyticEventForButtonPressed, false, new string[]
                                                                                                                              { "ButtonContext",
                                                                                                                                "AnalyticEvent"
                                                                                                                              });

            RegisterCommand("ClearAnalyticEventForButtonPressed", RunDirectorCommand_ClearAnalyticEventForButtonPressed, false, new string[]
                                                                                                                                { "ButtonContext"
                                                                                                                                });

            // Button actions follow the same keying as button analytic events. ButtonContext
            // identifies the entry, and Clear removes only that entry.
            RegisterCommand("SetActionForButtonPressed", RunDirectorCommand_SetActionForButtonPressed, false, new string[]
                                                                                                            { "ButtonContext",
                                                                                                              "Action"
                                                                                                            });

            RegisterCommand("ClearActionForButtonPressed", RunDirectorCommand_ClearActionForButtonPressed, false, new string[]
                                                                                                          { "ButtonContext"
                                                                                                          });

            // This registration and the next one share
            // RunDirectorCommand_CreateIndicatorOnBuilding and the same parameters. They differ
            // only in the boolean flag passed to RegisterCommand.
            RegisterCommand("CreateIndicatorOnBuilding_WaitForRemoval", RunDirectorCommand_CreateIndicatorOnBuilding, true, new string[]
                                                                                                                               { "WorldObjectID",
                                                                                                                                 "InstanceID",
                                                                                                                                 "RemovalCondition",
                                                                                                                                 "Delay" });

            RegisterCommand("CreateIndicatorOnBuilding", RunDirectorCommand_CreateIndicatorOnBuilding, false, new string[]
                                                                                                                  { "WorldObjectID",
                                                                                                                    "InstanceID",
                                                                                                                    "RemovalCondition",
                                                                                                                    "Delay"
                                                                                                                  });

            // The two production-structure variants mark only the first structure that matches
            // their test, using the same RemovalCondition and Delay rules as building indicators.
            RegisterCommand("CreateIndicatorOnFirstOpenProductionStructure", RunDirectorCommand_CreateIndicatorOnFirstOpenProductionStructure, false, new string[]
                                                                                                                                                           { "ProductionStructureID",
                                                                                                                                                             "RemovalCondition",
                                                                                                                                                             "Delay" 
                                                                                                                                                           });

            RegisterCommand("CreateIndicatorOnFirstHarvestableProductionStructure", RunDirectorCommand_CreateIndicatorOnFirstHarvestableProductionStructure, false, new string[]
                                                                                                                                                                    { "ProductionStructureID",
                                                                                                                                                                      "RemovalCondition",
                                                                                                                                                                      "Delay" 
                                                                                                                                                                    });

            RegisterCommand("DestroyIndicatorOnBuilding", RunDirectorCommand_DestroyIndicatorOnBuilding, false, new string[]
                                                                                                                    { "WorldObjectID",
                                                                                                                      "InstanceID"
                                                                                                                    });

            // Both creation commands replace any existing starter person. UseExactLocation chooses
            // between the given grid spot and the closest unoccluded one.
            RegisterCommand("CreateStarterPersonAtSpecialLocation", RunDirectorCommand_CreateStarterPersonAtSpecialLocation, true, new string[]
                                                                                                                                       { "SpecialLocation",
                                                                                                                                         "UseExactLocation" }); ;

            RegisterCommand("CreateStarterPersonAtWorldObject", RunDirectorCommand_CreateStarterPersonAtWorldObject, true, new string[]
                                                                                                                          { "WorldObjectID",
                                                                                                                            "InstanceID",
                                                                                                                            "OffsetGridKey",
                                                                                                                            "UseExactLocation"
                                                                                                                          });

            RegisterCommand("BloopOutStarterPerson", RunDirectorCommand_BloopOutStarterPerson, true);

            // Only TextKey, Context and FocusView must parse. An empty InstanceID becomes 0, and
            // an empty or "none" WorldObjectID makes the bubble talk about the person alone.
            RegisterCommand("CreateStarterPersonSpeechBubble", RunDirectorCommand_CreateStarterPersonSpeechBubble, true, new string[]
                                                                                                                        { "TextKey",
                                                                                                                          "Context",
                                                                                                                          "FocusView",
                                                                                                                          "WorldObjectID",
                                                                                                                          "InstanceID",
                                                                                                                          "BuildingFocusGridKey",
                                                                                                                          "PersonFocusGridKey"});

            RegisterCommand("DestroyStarterPersonSpeechBubble", RunDirectorCommand_DestroyStarterPersonSpeechBubble, false);

            RegisterCommand("InitialLevelUp", RunDirectorCommand_InitialLevelUp, false);

            // PlaceStructureFromVault stays in its loop until FinishCondition is true. Meanwhile
            // it steers the player to open the vault and place the named card's structure.
            RegisterCommand("PlaceStructureFromVault", RunDirectorCommand_PlaceStructureFromVault, true, new string[] 
                                                                                                        { "TextKey_Prompt", 
                                                                                                           "CardSpecID", 
                                                                                                           "CardFilterType",
                                                                                                           "FinishCondition", 
                                                                                                           "SimplePresentation",
                                                                                                           "ArrowDelay" 
                                                                                                        });

            // SeekContext, OffsetGridKey and ZoomLevel go to the base focus-and-zoom routine, with
            // TutorialManager's last upgraded building as the target.
            RegisterCommand("FocusAndZoomOnLastUpgradedBuilding_WaitForFinish", RunDirectorCommand_FocusAndZoomOnLastUpgradedBuilding, true, new string[]
                                                                                                                                              { "SeekContext",
                                                                                                                                                "OffsetGridKey",
                                                                                                                                                "ZoomLevel"
                                                                                                                                              });

            // The NPC person commands all work on the one NPC stored in TutorialManager.
            // SpawnNPCPerson replaces any earlier one, and DismissNPCPerson clears the stored
            // reference.
            RegisterCommand("SpawnNPCPerson", RunDirectorCommand_SpawnNPCPerson, true);

            RegisterCommand("DismissNPCPerson", RunDirectorCommand_DismissNPCPerson, true);

            RegisterCommand("WaitForNPCPersonToBeTapped", RunDirectorCommand_WaitForNPCPersonToBeTapped, true);

            RegisterCommand("CreateIndicatorOnNPCPerson", RunDirectorCommand_CreateIndicatorOnNPCPerson, true);

            RegisterCommand("DestroyIndicatorOnNPCPerson", RunDirectorCommand_DestroyIndicatorOnNPCPerson, true);

            RegisterCommand("WaitForSelectedClearable", RunDirectorCommand_WaitForSelectedClearable, true);

            RegisterCommand("WaitForStartRoadEditor", RunDirectorCommand_WaitForStartRoadEditor, true);

            RegisterCommand("WaitForFinishRoadEditor", RunDirectorCommand_WaitForFinishRoadEditor, true);

            RegisterCommand("SpawnFreeParkingCar", RunDirectorCommand_SpawnFreeParkingCar, true);

            // These two commands take no parameters and exist only so a script can force the house
            // selection in GetWorldObject, which caches its result, before later commands refer to
            // the house.
            RegisterCommand("AcquireHouseNeedingOrderHelp", RunDirectorCommand_AcquireHouseNeedingOrderHelp, false);

            RegisterCommand("AcquireHouseNeedingOrderTrash", RunDirectorCommand_AcquireHouseNeedingOrderTrash, false);

            // Each HUD transition command requires TransitionOn and TransitionTime, and both are
            // parsed strictly. The backplate transitions also need EndAlpha and carry a
            // BackplateMode string.
            RegisterCommand("Transition_ResourceStoreDisplay", RunDirectorCommand_Transition_ResourceStoreDisplay, false, new string[]
                                                                                                                         { "TransitionOn",
                                                                                                                           "TransitionTime"
                                                                                                                         });

            RegisterCommand("Transition_LevelBar", RunDirectorCommand_Transition_LevelBar, false, new string[]
                                                                                                       { "TransitionOn",
                                                                                                         "TransitionTime"
                                                                                                       });

            RegisterCommand("Transition_VaultButton", RunDirectorCommand_Transition_VaultButton, false, new string[]
                                                                                                             { "TransitionOn",
                                                                                                               "TransitionTime"
                                                                                                             });

            RegisterCommand("Transition_MainButton", RunDirectorCommand_Transition_MainButton, false, new string[]
                                                                                                           { "TransitionOn",
                                                                                                             "TransitionTime"
                                                                                                           });

            // The backplate is registered twice with one handler, differing only in the boolean
            // flag, like the building indicator pair.
            RegisterCommand("Transition_HUDBackplate_WaitForFinish", RunDirectorCommand_Transition_HUDBackplate, true, new string[]
                                                                                                                          { "TransitionOn",
                                                                                                                            "TransitionTime",
                                                                                                                            "EndAlpha",
                                                                                                                            "BackplateMode"
                                                                                                                          });

            RegisterCommand("Transition_HUDBackplate", RunDirectorCommand_Transition_HUDBackplate, false, new string[]
                                                                                                              { "TransitionOn",
                                                                                                                "TransitionTime",
                                                                                                                "EndAlpha",
                                                                                                                "BackplateMode"
                                                                                                              });

            RegisterCommand("Transition_RollDisplay", RunDirectorCommand_Transition_RollDisplay, false, new string[]
                                                                                                            { "TransitionOn",
                                                                                                              "TransitionTime"
                                                                                                            });

            RegisterCommand("PulseLevelBarDisplay", RunDirectorCommand_PulseLevelBarDisplay, false, new string[]
                                                                                                    { "On" });

            RegisterCommand("RunHUDScriptedPresentation", RunDirectorCommand_RunHUDScriptedPresentation, false, new string[]
                                                                                                                    { "PresentationContext" });

            RegisterCommand("StopHUDScriptedPresentation", RunDirectorCommand_StopHUDScriptedPresentation, false);
            
            // The Wait commands from here on poll a menu's Showing property once per frame. An
            // Open wait ends as soon as the menu is showing, and a Close wait ends as soon as it
            // is not, including at once if it was already in that state.
            RegisterCommand("WaitForDecalSelectionMenuOpen", RunDirectorCommand_WaitForDecalSelectionMenuOpen, true);

            RegisterCommand("WaitForDecalSelectionMenuClose", RunDirectorCommand_WaitForDecalSelectionMenuClose, true);

            RegisterCommand("WaitForStorefrontMenuOpen", RunDirectorCommand_WaitForStorefrontMenuOpen, true);

            RegisterCommand("WaitForStorefrontMenuClose", RunDirectorCommand_WaitForStorefrontMenuClose, true);

            RegisterCommand("WaitForRoadTutorialMenuOpen", RunDirectorCommand_WaitForRoadTutorialMenuOpen, true);

            RegisterCommand("WaitForRoadTutorialMenuClose", RunDirectorCommand_WaitForRoadTutorialMenuClose, true);

            RegisterCommand("WaitForPlayerMarketStorefrontMenuOpen", RunDirectorCommand_WaitForPlayerMarketStorefrontMenuOpen, true);

            RegisterCommand("WaitForPlayerMarketStorefrontMenuClose", RunDirectorCommand_WaitForPlayerMarketStorefrontMenuClose, true);

            RegisterCommand("WaitForPlayerMarketCreateSaleMenuOpen", RunDirectorCommand_WaitForPlayerMarketCreateSaleMenuOpen, true);

            RegisterCommand("WaitForPlayerMarketCreateSaleMenuClose", RunDirectorCommand_WaitForPlayerMarketCreateSaleMenuClose, true);

            RegisterCommand("WaitForPlayerMarketListingsMenuOpen", RunDirectorCommand_WaitForPlayerMarketListingsMenuOpen, true);

            RegisterCommand("WaitForPlayerMarketListingsMenuClose", RunDirectorCommand_WaitForPlayerMarketListingsMenuClose, true);

            RegisterCommand("WaitForSocialMenuOpen", RunDirectorCommand_WaitForSocialMenuOpen, true);
            
            RegisterCommand("WaitForSocialMenuClose", RunDirectorCommand_WaitForSocialMenuClose, true);

            RegisterCommand("WaitForSocialMenuCloseOrFacebookConnectTapped", RunDirectorCommand_WaitForSocialMenuCloseOrFacebookConnectTapped, true);

            // Clearing the tracked tap action before WaitForSocialMenuCloseOrFacebookConnectTapped
            // keeps a tap made earlier in the session from ending that wait immediately.
            RegisterCommand("ClearFacebookConnectTapCount", RunDirectorCommand_ClearFacebookConnectTapCount, false);

            RegisterCommand("WaitForInboxMenuClose", RunDirectorCommand_WaitForInboxMenuClose, true);

            RegisterCommand("WaitForInboxMessageMenuClose", RunDirectorCommand_WaitForInboxMessageMenuClose, true);

            RegisterCommand("WaitForHouseUpgradeMenuOpen_ShowingTrashPresentation", RunDirectorCommand_WaitForHouseUpgradeMenuOpen_ShowingTrashPresentation, true);

            RegisterCommand("WaitForHouseUpgradeMenuClose", RunDirectorCommand_WaitForHouseUpgradeMenuClose, true);

            RegisterCommand("WaitForStorageMenuClose", RunDirectorCommand_WaitForStorageMenuClose, true);

            RegisterCommand("EnableNotifications", RunDirectorCommand_EnableNotifications, false);

            RegisterCommand("ShowRatingsPrompt", RunDirectorCommand_ShowRatingsPrompt, true);

            RegisterCommand("ForceCloseHHPD", RunDirectorCommand_ForceCloseHHPD, true);

            // The parameter names listed here are registered, but the handler calls the manager
            // without reading any of them.
            RegisterCommand("MakeInitialFlowersHarvestable", RunDirectorCommand_MakeInitialFlowersHarvestable, false, new string[]
                                                                                                                          { "WorldObjectID",
                                                                                                                            "InstanceID",
                                                                                                                            "Increase"
                                                                                                                          });

            RegisterCommand("ShowOKButton_Harvest", RunDirectorCommand_ShowOKButton_Harvest, false);

            RegisterCommand("ShowOKButton_Water", RunDirectorCommand_ShowOKButton_Water, false);

            RegisterCommand("ShowOKButton_Roads", RunDirectorCommand_ShowOKButton_Roads, false);

            // ClearXPEarnedFlag and WaitForXPEarnedFlag are meant to bracket an XP-granting step.
            // The order is clear, act, then wait.
            RegisterCommand("ClearXPEarnedFlag", RunDirectorCommand_ClearXPEarnedFlag, false);

            RegisterCommand("WaitForXPEarnedFlag", RunDirectorCommand_WaitForXPEarnedFlag, true);

            RegisterCommand("EnableLandmarkFlyIns", RunDirectorCommand_EnableLandmarkFlyIns, false);

            RegisterCommand("EnableHUDEventIcons", RunDirectorCommand_EnableHUDEventIcons, false);

            // Ends on either a touch picked up by the runner's Waiting input or the decal
            // selection menu closing, whichever comes first.
            RegisterCommand("WaitForUserTouchOrDecalSelectionMenuClose", RunDirectorCommand_WaitForUserTouchOrDecalSelectionMenuClose, true);
        }

        protected override RALREVAN.TK2D.CharacterDialog CreateDialog()
        {
            // Dialogs are always created on the menu render layer.
            return new CharacterDialog((int)MTLTK2D.RenderLayer.Menu);
        }

        /// <summary>
        /// Two tutorial menu names are handled here by creating their singleton menus. Any other
        /// name goes to the base, so a new tutorial menu only needs another case.
        /// </summary>
        protected override bool OpenMenu(string strMenu)
        {
            switch (strMenu)
            {
                case "Tutorial_Harvest":
                    {
                        Menu_Tutorial_Harvest.Get.Create();
                        return true;
                    }

                case "Tutorial_Water":
                    {
                        Menu_Tutorial_Water.Get.Create();
                        return true;
                    }
            }

            return base.OpenMenu(strMenu);
        }

        /// <summary>
        /// Delays the base touch-blocking command until TutorialMessageManager says a dialog may be
        /// shown, then runs the base version unchanged with the same parameters.
        /// </summary>
        protected override IEnumerator RunDirectorCommand_BlockUserTouch(Dictionary<byte, string> parameters,
                                                                         string strFileAndScript)
        {
            // Polled once per frame with no timeout. If ShouldShowDialog never becomes true, the
            // script stays on this command.
            while (!TutorialMessageManager.Get.ShouldShowDialog())
            {
                yield return CoroutineCaches.NextFrame;
            }

            // Starting the base routine through TrackCoroutine, instead of nesting it, lets
            // Destroy stop it along with everything else this runner started.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(base.RunDirectorCommand_BlockUserTouch(parameters, strFileAndScript)));
        }

        private IEnumerator RunDirectorCommand_ShowTourSkipButton(Dictionary<byte, string> parameters,
                                                                  string strFileAndScript)
        {
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SkipButtonManager.Get.ShowSkipButton(SkipButtonManager.Context.TutorialTour)));
        }

        private IEnumerator RunDirectorCommand_HideTourSkipButton(Dictionary<byte, string> parameters,
                                                                  string strFileAndScript)
        {
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SkipButtonManager.Get.HideSkipButton()));
        }

        /// <summary>
        /// Fires once and ends. The award itself is spawned by TutorialManager.
        /// </summary>
        private IEnumerator RunDirectorCommand_SpawnStarterAward(Dictionary<byte, string> parameters,
                                                              string strFileAndScript)
        {            
            TutorialManager.Get.SpawnStarterAward();

            yield break;
        }

        /// <summary>
        /// Records StepKey as an occurred action in ActionTracker, where other systems can count
        /// it.
        /// </summary>
        private IEnumerator RunDirectorCommand_NotifyStepCompleted(Dictionary<byte, string> parameters,
                                                                   string strFileAndScript)
        {
            string strStepKey = GetParameter(parameters, "StepKey", strFileAndScript);
            ActionTracker.Get.TrackAction(strStepKey);

            yield break;
        }

        /// <summary>
        /// Logs one or more tutorial steps, all with the same skipped flag. For example, "A, B"
        /// with Skipped "true" logs step A and then step B, each marked skipped.
        /// </summary>
        private IEnumerator RunDirectorCommand_LogTutorialStep(Dictionary<byte, string> parameters,
                                                       string strFileAndScript)
        {
            string strModuleNames = GetParameter(parameters, "ModuleNames", strFileAndScript);
            // The extension splits on commas and strips spaces, so "A, B" and "A,B" both give the
            // module names A and B.
            string[] strModuleNameArray = strModuleNames.Split_CommaSeparated_RemoveSpaces();
            string strSkipped = GetParameter(parameters, "Skipped", strFileAndScript);
            string strSkippedCondition = GetParameter(parameters, "SkippedCondition", strFileAndScript);

            // Defaults to not skipped when neither Skipped nor SkippedCondition is given.
            bool bSkipped = false;
            if (strSkipped != null)
            {
                // bool.Parse accepts "true" or "false" in any letter case and throws on anything
                // else, including an empty string.
                bSkipped = bool.Parse(strSkipped);
            }
            else if (strSkippedCondition != null)
            {
                // The skip condition is evaluated once, at the moment the command runs, not
                // watched over time.
                ConditionTree pConditionTree = new ConditionTree(strSkippedCondition);

                // Each leaf requirement is checked and its truth is pushed up to its ancestors.
                // After the loop, the root truth reflects every leaf.
                foreach (ConditionNode pNode in pConditionTree.LeafNodes)
                {
                    pConditionTree.SetTruthValueAndPropagateToAncestors(pNode, RALREVAN.RequirementsChecker.Get.IsRequirementMet(pNode.Condition));
                }

                bSkipped = pConditionTree.TruthValue;

            }

            foreach (string strModuleName in strModuleNameArray)
            {
                // Each name must match a TutorialStep member. A name that does not match is
                // handled by ToEnum, which is not shown here.
                TutorialStep eTutorialStep = Extensions_String.ToEnum<TutorialStep>(strModuleName);
                TutorialManager.Get.LogTutorialStep(eTutorialStep, bSkipped);
            }

            yield break;
        }

        private IEnumerator RunDirectorCommand_IncrementTutorialStepCount(Dictionary<byte, string> parameters,
                                                                          string strFileAndScript)
        {
            TutorialManager.Get.IncrementTutorialStepCount();

            yield break;
        }
        private IEnumerator RunDirectorCommand_LogTutorialComplete(Dictionary<byte, string> parameters,
                                                       string strFileAndScript)
        {
            TutorialManager.Get.LogTutorialCompleteEvent();

            yield break;
        }

        /// <summary>
        /// Attaches an analytic event to selecting the world object with this unique ID.
        /// ClearAnalyticEventForObjectSelection removes it by the same ID.
        /// </summary>
        private IEnumerator RunDirectorCommand_SetAnalyticEventForObjectSelection(Dictionary<byte, string> parameters,
                                                                                  string strFileAndScript)
        {
            string strUniqueWorldObjectID = GetParameter(parameters, "WorldObjectID", strFileAndScript);
            string strAnalyticEvent = GetParameter(parameters, "AnalyticEvent", strFileAndScript);

            TutorialManager.Get.SetAnalyticEventForObjectSelection(strUniqueWorldObjectID, strAnalyticEvent);

            yield break;
        }

        /// <summary>
        /// Removes only the event for this world object ID, leaving events for other objects in
        /// place.
        /// </summary>
        private IEnumerator RunDirectorCommand_ClearAnalyticEventForObjectSelection(Dictionary<byte, string> parameters,
                                                                                    string strFileAndScript)
        {
            string strUniqueWorldObjectID = GetParameter(parameters, "WorldObjectID", strFileAndScript);

            TutorialManager.Get.ClearAnalyticEventForObjectSelection(strUniqueWorldObjectID);

            yield break;
        }

        /// <summary>
        /// Attaches an analytic event to dragging the object with this ID out of the vault. The
        /// clear command below undoes it by the same ID.
        /// </summary>
        private IEnumerator RunDirectorCommand_SetAnalyticEventForObjectDraggedOutOfVault(Dictionary<byte, string> parameters,
                                                                                          string strFileAndScript)
        {
            string strUniqueWorldObjectID = GetParameter(parameters, "WorldObjectID", strFileAndScript);
            string strAnalyticEvent = GetParameter(parameters, "AnalyticEvent", strFileAndScript);

            TutorialManager.Get.SetAnalyticEventForObjectDraggedOutOfVault(strUniqueWorldObjectID, strAnalyticEvent);

            yield break;
        }

        private IEnumerator RunDirectorCommand_ClearAnalyticEventForObjectDraggedOutOfVault(Dictionary<byte, string> parameters,
                                                                                            string strFileAndScript)
        {
            string strUniqueWorldObjectID = GetParameter(parameters, "WorldObjectID", strFileAndScript);

            TutorialManager.Get.ClearAnalyticEventForObjectDraggedOutOfVault(strUniqueWorldObjectID);

            yield break;
        }

        /// <summary>
        /// The vault-close event has a single slot with no key, so setting it again replaces the
        /// earlier event.
        /// </summary>
        private IEnumerator RunDirectorCommand_SetAnalyticEventForClosingVaultWithoutDrag(Dictionary<byte, string> parameters,
                                                                                          string strFileAndScript)
        {
            string strAnalyticEvent = GetParameter(parameters, "AnalyticEvent", strFileAndScript);

            TutorialManager.Get.SetAnalyticEventForClosingVaultWithoutDrag(strAnalyticEvent);

            yield break;
        }

        private IEnumerator RunDirectorCommand_ClearAnalyticEventForClosingVaultWithoutDrag(Dictionary<byte, string> parameters,
                                                                                     string strFileAndScript)
        {
            TutorialManager.Get.ClearAnalyticEventForClosingVaultWithoutDrag();

            yield break;
        }

        /// <summary>
        /// The three not-enough-resources events are each keyed by Context, so different resource
        /// contexts can carry different events at the same time.
        /// </summary>
        private IEnumerator RunDirectorCommand_SetAnalyticEventForOpeningNotEnoughResourcesMenu(Dictionary<byte, string> parameters,
                                                                                                string strFileAndScript)
        {
            string strContext = GetParameter(parameters, "Context", strFileAndScript);
            string strAnalyticEvent = GetParameter(parameters, "AnalyticEvent", strFileAndScript);

            TutorialManager.Get.SetAnalyticEventForOpeningNotEnoughResourcesMenu(strContext, strAnalyticEvent);

            yield break;
        }

        private IEnumerator RunDirectorCommand_ClearAnalyticEventForOpeningNotEnoughResourcesMenu(Dictionary<byte, string> parameters,
                                                                                                  string strFileAndScript)
        {
             string strContext = GetParameter(parameters, "Context", strFileAndScript);

             TutorialManager.Get.ClearAnalyticEventForOpeningNotEnoughResourcesMenu(strContext);

            yield break;
        }

        private IEnumerator RunDirectorCommand_SetAnalyticEventForClosingNotEnoughResourcesMenuWithoutPurchase(Dictionary<byte, string> parameters,
                                                                                                                string strFileAndScript)
        {
            string strContext = GetParameter(parameters, "Context", strFileAndScript);
            string strAnalyticEvent = GetParameter(parameters, "AnalyticEvent", strFileAndScript);

            TutorialManager.Get.SetAnalyticEventForClosingNotEnoughResourcesMenuWithoutPurchase(strContext, strAnalyticEvent);

            yield break;
        }

        private IEnumerator RunDirectorCommand_ClearAnalyticEventForClosingNotEnoughResourcesMenuWithoutPurchase(Dictionary<byte, string> parameters,
                                                                                                                  string strFileAndScript)
        {
            string strContext = GetParameter(parameters, "Context", strFileAndScript);

            TutorialManager.Get.ClearAnalyticEventForClosingNotEnoughResourcesMenuWithoutPurchase(strContext);

            yield break;
        }

        private IEnumerator RunDirectorCommand_SetAnalyticEventForPurchasingInNotEnoughResourcesMenu(Dictionary<byte, string> parameters,
                                                                                                     string strFileAndScript)
        {
            string strContext = GetParameter(parameters, "Context", strFileAndScript);
            string strAnalyticEvent = GetParameter(parameters, "AnalyticEvent", strFileAndScript);

            TutorialManager.Get.SetAnalyticEventForPurchasingInNotEnoughResourcesMenu(strContext, strAnalyticEvent);

            yield break;
        }

        private IEnumerator RunDirectorCommand_ClearAnalyticEventForPurchasingInNotEnoughResourcesMenu(Dictionary<byte, string> parameters,
                                                                                                       string strFileAndScript)
        {
            string strContext = GetParameter(parameters, "Context", strFileAndScript);

            TutorialManager.Get.ClearAnalyticEventForPurchasingInNotEnoughResourcesMenu(strContext);

            yield break;
        }

        /// <summary>
        /// Single-slot event for trying to clear a clearable, removed by the parameterless clear
        /// command.
        /// </summary>
        private IEnumerator RunDirectorCommand_SetAnalyticEventForAttemptToClearClearable(Dictionary<byte, string> parameters,
                                                                                          string strFileAndScript)
        {
            string strAnalyticEvent = GetParameter(parameters, "AnalyticEvent", strFileAndScript);

            TutorialManager.Get.SetAnalyticEventForAttemptToClearClearable(strAnalyticEvent);

            yield break;
        }

        private IEnumerator RunDirectorCommand_ClearAnalyticEventForAttemptToClearClearable(Dictionary<byte, string> parameters,
                                                                                            string strFileAndScript)
        {
            TutorialManager.Get.ClearAnalyticEventForAttemptToClearClearable();

            yield break;
        }

        /// <summary>
        /// The road placement confirm and cancel events each have their own single slot, so a
        /// script can track both outcomes of one road edit.
        /// </summary>
        private IEnumerator RunDirectorCommand_SetAnalyticEventForConfirmingRoadPlacement(Dictionary<byte, string> parameters,
                                                                                          string strFileAndScript)
        {
            string strAnalyticEvent = GetParameter(parameters, "AnalyticEvent", strFileAndScript);

            TutorialManager.Get.SetAnalyticEventForConfirmingRoadPlacement(strAnalyticEvent);

            yield break;
        }

        private IEnumerator RunDirectorCommand_ClearAnalyticEventForConfirmingRoadPlacement(Dictionary<byte, string> parameters,
                                                                                            string strFileAndScript)
        {
            TutorialManager.Get.ClearAnalyticEventForConfirmingRoadPlacement();

            yield break;
        }

        private IEnumerator RunDirectorCommand_SetAnalyticEventForCancelingRoadPlacement(Dictionary<byte, string> parameters,
                                                                                         string strFileAndScript)
        {
            string strAnalyticEvent = GetParameter(parameters, "AnalyticEvent", strFileAndScript);

            TutorialManager.Get.SetAnalyticEventForCancelingRoadPlacement(strAnalyticEvent);

            yield break;
        }

        private IEnumerator RunDirectorCommand_ClearAnalyticEventForCancelingRoadPlacement(Dictionary<byte, string> parameters,
                                                                                           string strFileAndScript)
        {
            TutorialManager.Get.ClearAnalyticEventForCancelingRoadPlacement();

            yield break;
        }
        
        /// <summary>
        /// Button events are keyed by ButtonContext. Setting a context that already has an event is
        /// resolved by TutorialManager.
        /// </summary>
        private IEnumerator RunDirectorCommand_SetAnalyticEventForButtonPressed(Dictionary<byte, string> parameters,
                                                                                string strFileAndScript)
        {
            string strButtonContext = GetParameter(parameters, "ButtonContext", strFileAndScript);
            string strAnalyticEvent = GetParameter(parameters, "AnalyticEvent", strFileAndScript);

            TutorialManager.Get.SetAnalyticEventForButtonPressed(strButtonContext, strAnalyticEvent);

            yield break;
        }

        private IEnumerator RunDirectorCommand_ClearAnalyticEventForButtonPressed(Dictionary<byte, string> parameters,
                                                                                  string strFileAndScript)
        {
            string strButtonContext = GetParameter(parameters, "ButtonContext", strFileAndScript);

            TutorialManager.Get.ClearAnalyticEventForButtonPressed(strButtonContext);

            yield break;
        }

        /// <summary>
        /// Binds a named action to a button context. This runs alongside any analytic event set for
        /// the same context.
        /// </summary>
        private IEnumerator RunDirectorCommand_SetActionForButtonPressed(Dictionary<byte, string> parameters,
                                                                         string strFileAndScript)
        {
            string strButtonContext = GetParameter(parameters, "ButtonContext", strFileAndScript);
            string strAction = GetParameter(parameters, "Action", strFileAndScript);

            TutorialManager.Get.SetActionForButtonPressed(strButtonContext, strAction);

            yield break;
        }

        private IEnumerator RunDirectorCommand_ClearActionForButtonPressed(Dictionary<byte, string> parameters,
                                                                           string strFileAndScript)
        {
            string strButtonContext = GetParameter(parameters, "ButtonContext", strFileAndScript);

            TutorialManager.Get.ClearActionForButtonPressed(strButtonContext);

            yield break;
        }

        /// <summary>
        /// Puts a tutorial indicator on one building named by ID and instance, after an optional
        /// delay. Removal is driven by Handle_CreateIndicatorOnBuilding.
        /// </summary>
        private IEnumerator RunDirectorCommand_CreateIndicatorOnBuilding(Dictionary<byte, string> parameters,
                                                                         string strFileAndScript)
        {
            string strWorldObjectID = GetParameter(parameters, "WorldObjectID", strFileAndScript);
            // InstanceID is required here. int.Parse throws if it is missing or not a whole
            // number.
            int iInstanceID = int.Parse(GetParameter(parameters, "InstanceID", strFileAndScript));
            string strRemovalCondition = GetParameter(parameters, "RemovalCondition", strFileAndScript);
            string strDelay = GetParameter(parameters, "Delay", strFileAndScript);
            // A missing Delay means 0, so the indicator appears without waiting. float.Parse
            // follows the current culture's number format.
            float fDelay = (strDelay == null) ? 0 : float.Parse(strDelay);

            // The as cast gives null when the object is not a BuildingObject_Game. That null is
            // passed straight on to Handle_CreateIndicatorOnBuilding.
            BuildingObject_Game pBuildingObject = GetWorldObject(strWorldObjectID, iInstanceID) as BuildingObject_Game;
            
            // The command lasts as long as the handler, so it covers the delay and, unless
            // RemovalCondition is "none", the whole wait for removal.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_CreateIndicatorOnBuilding(pBuildingObject, strRemovalCondition, fDelay)));
        }

        /// <summary>
        /// Removes a building's indicator at once and cancels any indicator still waiting out its
        /// delay for that building.
        /// </summary>
        private IEnumerator RunDirectorCommand_DestroyIndicatorOnBuilding(Dictionary<byte, string> parameters,
                                                                          string strFileAndScript)
        {
            string strWorldObjectID = GetParameter(parameters, "WorldObjectID", strFileAndScript);
            int iInstanceID = int.Parse(GetParameter(parameters, "InstanceID", strFileAndScript));

            BuildingObject_Game pBuildingObject = GetWorldObject(strWorldObjectID, iInstanceID) as BuildingObject_Game;

            // RemoveIndicator is only called when the building reports that it is showing an
            // indicator.
            if (pBuildingObject.ShouldShowIndicator)
            {
                pBuildingObject.RemoveIndicator();
            }

            // Dropping the building from the queued set makes a pending
            // Handle_CreateIndicatorOnBuilding see it missing after its delay and exit without
            // adding an indicator.
            m_set_pBuildingsWithQueuedIndicators.Remove(pBuildingObject);

            // Tutorial focus is cleared even if no indicator was showing.
            TutorialManager.Get.ClearTutorialFocus();

            yield break;
        }

        /// <summary>
        /// Creates the starter person at a named special grid location on the world map.
        /// </summary>
        private IEnumerator RunDirectorCommand_CreateStarterPersonAtSpecialLocation(Dictionary<byte, string> parameters, 
                                                                                    string strFileAndScript)
        {
            string strSpecialLocation = GetParameter(parameters, "SpecialLocation", strFileAndScript);
            bool bUseExactLocation = bool.Parse(GetParameter(parameters, "UseExactLocation", strFileAndScript));

            // The integer special grid location is converted to a Vector2 before it is passed on.
            // The command ends when the bounce-in animation finishes.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_CreateStarterPersonAtLocation(WorldMap.Get.GetSpecialGridLocation(strSpecialLocation).ToV2(), bUseExactLocation)));
        }

        /// <summary>
        /// Creates the starter person next to a world object. Its grid location plus the offset
        /// stored under OffsetGridKey gives the spawn spot.
        /// </summary>
        private IEnumerator RunDirectorCommand_CreateStarterPersonAtWorldObject(Dictionary<byte, string> parameters,
                                                                                string strFileAndScript)
        {
            string strWorldObjectID = GetParameter(parameters, "WorldObjectID", strFileAndScript);
            int iInstanceID = int.Parse(GetParameter(parameters, "InstanceID", strFileAndScript));
            string strOffsetGridKey = GetParameter(parameters, "OffsetGridKey", strFileAndScript);
            bool bUseExactLocation = bool.Parse(GetParameter(parameters, "UseExactLocation", strFileAndScript));

            WorldObject pWorldObject = GetWorldObject(strWorldObjectID, iInstanceID);
            // For example, an object at grid (10, 4) with an offset of (0, 2) gives a spawn
            // location of (10, 6) before any unoccluded adjustment.
            Vector2 vGridLocation = pWorldObject.GridLocation.ToV2() + GetGridPosition(strOffsetGridKey);
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_CreateStarterPersonAtLocation(vGridLocation, bUseExactLocation)));
        }

        /// <summary>
        /// Plays the starter person's bounce-out, then destroys the person. Nothing happens if
        /// there is no starter person.
        /// </summary>
        private IEnumerator RunDirectorCommand_BloopOutStarterPerson(Dictionary<byte, string> parameters,
                                                                     string strFileAndScript)
        {
            Person_Game pStarterPerson = TutorialManager.Get.GetStarterPerson();

            if (pStarterPerson != null)
            {
                // The bounce-out is awaited first, so the person is still alive for the whole
                // animation.
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine((pStarterPerson.View as PersonView_2D).Handle_PersonBounceOut_WaitForFinish()));
                // SafeDestroy only updates the local reference it receives, so the manager's
                // stored reference is cleared on the next line.
                RALREVANEngine.SafeDestroy<Person_Game>(ref  pStarterPerson);                
                TutorialManager.Get.SetStarterPerson(null);
            }

            yield break;
        }

        /// <summary>
        /// Shows a speech bubble on the starter person and, if FocusView is true, waits for the
        /// camera to settle on it.
        /// </summary>
        private IEnumerator RunDirectorCommand_CreateStarterPersonSpeechBubble(Dictionary<byte, string> parameters,
                                                                               string strFileAndScript)
        {
            string strTextKey = GetParameter(parameters, "TextKey", strFileAndScript);
            string strContext = GetParameter(parameters, "Context", strFileAndScript);
            bool bFocusView = bool.Parse(GetParameter(parameters, "FocusView", strFileAndScript));
            string strWorldObjectID = GetParameter(parameters, "WorldObjectID", strFileAndScript);
            string strInstanceID = GetParameter(parameters, "InstanceID", strFileAndScript);
            // A missing or empty InstanceID becomes 0, so a bubble about an object does not
            // require an instance number.
            int iInstanceID = (!string.IsNullOrEmpty(strInstanceID)) ? int.Parse(strInstanceID) : 0;            
            string strBuildingFocusGridKey = GetParameter(parameters, "BuildingFocusGridKey", strFileAndScript);
            string strPersonFocusGridKey = GetParameter(parameters, "PersonFocusGridKey", strFileAndScript);
            Person_Game pStarterPerson = TutorialManager.Get.GetStarterPerson();

            // The starter person is passed as fetched. Handle_CreateSpeechBubbleOnPerson reads its
            // grid location and adds the bubble to it.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_CreateSpeechBubbleOnPerson(pStarterPerson, strTextKey, strContext, bFocusView,
                                                                                        strWorldObjectID, iInstanceID,
                                                                                        strBuildingFocusGridKey, strPersonFocusGridKey)));
        }

        /// <summary>
        /// Removes every speech bubble from the starter person. RemoveSpeechBubbleFromPerson does
        /// nothing when there is no starter person.
        /// </summary>
        private IEnumerator RunDirectorCommand_DestroyStarterPersonSpeechBubble(Dictionary<byte, string> parameters,
                                                                                string strFileAndScript)
        {
            Person_Game pStarterPerson = TutorialManager.Get.GetStarterPerson();
            RemoveSpeechBubbleFromPerson(pStarterPerson);

            yield break;
        }

        /// <summary>
        /// Calls CardInventory's level-up notification with the fixed arguments 1 and true, and
        /// ends at once.
        /// </summary>
        private IEnumerator RunDirectorCommand_InitialLevelUp(Dictionary<byte, string> parameters,
                                                              string strFileAndScript)
        {
            CardInventory.Get.Notify_LevelUp(1, true);
            yield break;
        }

        /// <summary>
        /// Guides the player through placing a structure from the vault until FinishCondition
        /// holds. Each frame it checks three states: placing the card's structure, vault closed,
        /// and vault open. For each state it shows a different cue: a confirm finger, a pulsing
        /// vault button, or an in-vault card presentation. All cues are torn down after the loop.
        /// </summary>
        private IEnumerator RunDirectorCommand_PlaceStructureFromVault(Dictionary<byte, string> parameters,
                                                                       string strFileAndScript)
        {
            string strTextKey_Prompt = GetParameter(parameters, "TextKey_Prompt", strFileAndScript);
            string strCardSpecID = GetParameter(parameters, "CardSpecID", strFileAndScript);
            string strCardFilterType = GetParameter(parameters, "CardFilterType", strFileAndScript);
            string strFinishCondition = GetParameter(parameters, "FinishCondition", strFileAndScript);
            bool bSimplePresentation = bool.Parse(GetParameter(parameters, "SimplePresentation", strFileAndScript));
            string strArrowDelay = GetParameter(parameters, "ArrowDelay", strFileAndScript);
            // A missing ArrowDelay means the vault button pulses on the first closed-vault frame.
            float fArrowDelay = (strArrowDelay == null) ? 0f : float.Parse(strArrowDelay);

            // "none" in any letter case turns the prompt off. strTextKey_Prompt must not be null,
            // because ToLower is called on it.
            if (strTextKey_Prompt.ToLower() == "none")
            {
                strTextKey_Prompt = null;
            }

            CardSpec pCardSpec = CardSpecManager.Get.GetCardSpec(strCardSpecID);
            int iFilterType;

            // The filter string is parsed against the enum that matches the card's inventory type,
            // then stored as an int. A card of any other inventory type uses
            // CardFilterType_Rent.ALL.
            if (pCardSpec.InventoryType == CardInventoryType.Rent)
            {
                iFilterType = (int)Extensions_String.ToEnum<CardFilterType_Rent>(strCardFilterType);
            }
            else if (pCardSpec.InventoryType == CardInventoryType.Production)
            {
                iFilterType = (int)Extensions_String.ToEnum<CardFilterType_Production>(strCardFilterType);
            }
            else if (pCardSpec.InventoryType == CardInventoryType.Decorations)
            {
                iFilterType = (int)Extensions_String.ToEnum<CardFilterType_Decorations>(strCardFilterType);
            }
            else
            {
                iFilterType = (int)CardFilterType_Rent.ALL;
            }

            // Tells TutorialManager which vault tab and filter to use while this command runs. The
            // values are reset to NONE and -1 at the end.
            TutorialManager.Get.SetVaultInventoryAndFilterTypes(pCardSpec.InventoryType, iFilterType);
            // Notify_ClickInWorld is sent before the wait for level-ups and before any cue is
            // shown.
            EventHandler.Get.Notify_ClickInWorld();

            // Waits out both an active level-up presentation and any queued level-up, so the vault
            // cues do not appear underneath them.
            while (LevelUpManager.Get.IsPresenting() || LevelUpManager.Get.HasQueuedLevelUp())
            {
                yield return CoroutineCaches.NextFrame;
            }

            // Indicator and forced-new card ID are set together and cleared together after the
            // loop.
            TutorialMessageManager.Get.AddTutorialIndicator("PlaceNewCard");
            TutorialManager.Get.SetCardSpecIDForForcedNewIndicator(strCardSpecID);

            // bPresentationStarted tracks the in-vault cue. bInventoryOpened marks the first
            // open-vault frame. bHandShouldAppear marks that the placement finger has started.
            // bVaultButtonShouldStartPulsing and bShowingPresentation, once set, make the next
            // closed-vault frame pulse at once instead of waiting for ArrowDelay.
            bool bPresentationStarted = false;
            bool bInventoryOpened = false;
            bool bVaultButtonShouldStartPulsing = false;
            bool bHandShouldAppear = false;
            bool bShowingPresentation = false;

            // Tracks whether the HUD vault pulse is running, so that each branch starts or stops
            // it only on a change.
            bool bShowingVaultButtonPulse = false;
            // Seconds spent with the vault closed and no pulse showing. Any frame in the placing
            // or open-vault state resets it to zero.
            float fSincePresentationStopped = 0f;

            // The card's object IDs are copied into a list, which is used below to tell whether
            // the active placement tool holds this card's structure.
            List<string> lst_strStructureIDsForCard = new List<string>(pCardSpec.ObjectIDs);

            // The finish condition is parsed once and then re-evaluated on every frame of the loop
            // below.
            ConditionTree pConditionTree = new ConditionTree(strFinishCondition);

            while (true)
            {
                // Leaves are checked at the top of each frame, so the loop ends on the first frame
                // on which the condition evaluates true.
                foreach (ConditionNode pNode in pConditionTree.LeafNodes)
                {
                    pConditionTree.SetTruthValueAndPropagateToAncestors(pNode, RALREVAN.RequirementsChecker.Get.IsRequirementMet(pNode.Condition));
                }

                if (pConditionTree.TruthValue)
                {
                    break;
                }

                // Whenever the vault is closing or not showing, the in-vault cue is stopped and
                // the prompt text removed. This runs before the three-way branch, so it also
                // covers frames where the placement tool is active.
                if (Menu_Inventory.Get.IsClosing || !Menu_Inventory.Get.Showing)
                {
                     // The stop coroutine is started without waiting, so the loop keeps polling
                     // while the presentation winds down. In the simple presentation mode the
                     // field may be null and only the flag is reset.
                     if (bPresentationStarted)
                     {
                         if (m_pCardAndHandPresentation != null)
                         {
                             RALREVANEngine.Get.StartCoroutine(TrackCoroutine(m_pCardAndHandPresentation.StopPresentation()));
                         }
                     }

                     FloatingTextManager.Get.DestroyText("PlaceABuilding");

                     bPresentationStarted = false;
                }
                                                
                // The placing state applies only when the placement tool is active and its object
                // spec belongs to this card. Placing some other structure falls through to the
                // closed-vault or open-vault branch.
                if (ToolManager.Get.IsToolActive<Tool_PlaceObject>() && lst_strStructureIDsForCard.Contains(ToolManager.Get.GetTool<Tool_PlaceObject>().CurrentObjectSpec.UniqueWorldObjectID))
                {
                    // The finger coroutine starts once, when the flag first changes from false to
                    // true. It then runs on its own until the placement tool is no longer active.
                    if (!bHandShouldAppear)
                    {
                        RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_PlaceObjectConfirmTutorialFinger()));
                    }

                    if (bShowingVaultButtonPulse)
                    {
                        HUD.Get.StopCurrentScriptedPresentation();
                        HUD.Get.StopPulseVaultButton();
                        bShowingVaultButtonPulse = false;
                    }

                    // After placement has begun, bVaultButtonShouldStartPulsing makes the vault
                    // button pulse without delay if the player backs out of the placement tool.
                    bHandShouldAppear = true;
                    bVaultButtonShouldStartPulsing = true;
                    bInventoryOpened = false;
                    fSincePresentationStopped = 0f;
                }
                else if (!Menu_Inventory.Get.Showing)
                {
                    // Time accumulates only while no pulse is showing. With ArrowDelay 2 at about
                    // 60 frames per second, the pulse starts after roughly 120 closed-vault
                    // frames, unless an earlier placement or vault visit has set one of the flags.
                    if (!bShowingVaultButtonPulse)
                    {
                        fSincePresentationStopped += Time.deltaTime;

                        if (bVaultButtonShouldStartPulsing || bShowingPresentation || fSincePresentationStopped >= fArrowDelay)
                        {
                            // The scripted presentation and the pulse always start and stop as a
                            // pair, and so do StopCurrentScriptedPresentation and
                            // StopPulseVaultButton wherever they are called below.
                            HUD.Get.StartScriptedPresentation("Vault");
                            HUD.Get.PulseVaultButton(JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["HUD_Vault_Pulse"].AnimationConfig);
                            bShowingVaultButtonPulse = true;
                        }
                    }

                    // Dropping bHandShouldAppear means the finger coroutine can start again if the
                    // player later re-enters the placement tool with this card.
                    bHandShouldAppear = false;
                    bInventoryOpened = false;
                }
                else
                {
                    // The entry click is disabled only on the first frame the vault is seen open,
                    // not on every frame.
                    if (!bInventoryOpened)
                    {
                        Menu_Inventory.Get.DisableOnClickEntry();
                    }

                    if (bShowingVaultButtonPulse)
                    {
                        HUD.Get.StopCurrentScriptedPresentation();
                        HUD.Get.StopPulseVaultButton();
                        bShowingVaultButtonPulse = false;
                    }

                    // The cue waits until the vault has finished opening and is not closing, and
                    // starts only once for each time the vault is open.
                    if (!Menu_Inventory.Get.IsOpening && !Menu_Inventory.Get.IsClosing && !bPresentationStarted)
                    {
                        if (bSimplePresentation)
                        {
                            // In the simple mode only an animated arrow is attached to the card
                            // entry, with local depth 5, so no CardAndHandPresentation is created.
                            MenuEntry_Card pCardEntry = Menu_Inventory.Get.GetCard(strCardSpecID) as MenuEntry_Card;
                            JSON_Tuning_Game.Tuning_Tutorial.Tuning_TutorialHelp_SpriteAnimation pTutorialArrowSpriteAnimation = JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["Vault_Entry_Arrow"];
                            pCardEntry.CreateAnimatedSprite(pTutorialArrowSpriteAnimation.SpriteConfig, pTutorialArrowSpriteAnimation.AnimationConfig, 5f);
                        }
                        else
                        {
                            // A new presentation object is made each time the vault is opened in
                            // this mode. Any earlier one is only stopped, never destroyed, before
                            // the field is overwritten.
                            m_pCardAndHandPresentation = new CardAndHandPresentation();
                            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(m_pCardAndHandPresentation.StartPresentation(strCardSpecID)));
                        }

                        // The floating prompt shares the key "PlaceABuilding", which the code in
                        // this method uses to destroy it on close and at the end.
                        if (!string.IsNullOrEmpty(strTextKey_Prompt))
                        {
                            FloatingText pText_Prompt = FloatingTextManager.Get.GetText("PlaceABuilding",
                                                                                 "PlaceABuilding",
                                                                                 null,
                                                                                 0,
                                                                                 null);

                            pText_Prompt.SetText(strTextKey_Prompt.LocalizeKey());
                        }

                        bPresentationStarted = true;
                    }

                    // bShowingPresentation stays true from here on, so any later closed-vault
                    // frame pulses the button immediately.
                    bInventoryOpened = true;
                    bShowingPresentation = true;
                    bHandShouldAppear = false;
                    fSincePresentationStopped = 0f;
                }

                // One poll per frame. Time.deltaTime on the next pass measures the frame that just
                // ended.
                yield return CoroutineCaches.NextFrame;
            }

            // After the finish condition is met, the presentation's stop is awaited here, unlike
            // the fire-and-forget stop inside the loop.
            if (bPresentationStarted)
            {
                if (m_pCardAndHandPresentation != null)
                {
                    yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(m_pCardAndHandPresentation.StopPresentation()));
                }

                bPresentationStarted = false;
            }

            // The presentation is destroyed whether or not it was shown, and the field is left in
            // the state that Destroy and the next run expect.
            RALREVANEngine.SafeDestroy<CardAndHandPresentation>(ref m_pCardAndHandPresentation);

            if (bShowingVaultButtonPulse)
            {
                HUD.Get.StopCurrentScriptedPresentation();
                HUD.Get.StopPulseVaultButton();
            }

            // Everything set up before the loop is undone in reverse: the indicator, the
            // forced-new card ID, the prompt text and the vault inventory and filter override.
            TutorialMessageManager.Get.RemoveTutorialIndicator("PlaceNewCard");
            TutorialManager.Get.SetCardSpecIDForForcedNewIndicator(null);
            FloatingTextManager.Get.DestroyText("PlaceABuilding");
            // NONE with filter -1 returns the vault's inventory and filter choice from this
            // command's override to the player's own.
            TutorialManager.Get.SetVaultInventoryAndFilterTypes(CardInventoryType.NONE, -1);
        }

        /// <summary>
        /// Ends on the first frame the decal selection menu is showing, or at once if it already
        /// is.
        /// </summary>
        private IEnumerator RunDirectorCommand_WaitForDecalSelectionMenuOpen(Dictionary<byte, string> parameters,
                                                                             string strFileAndScript)
        {
            while (!Menu_DecalSelection.Get.Showing)
            {
                yield return CoroutineCaches.NextFrame;
            }
        }

        /// <summary>
        /// Ends once the decal selection menu is no longer showing, or at once if it never opened.
        /// </summary>
        private IEnumerator RunDirectorCommand_WaitForDecalSelectionMenuClose(Dictionary<byte, string> parameters,
                                                                              string strFileAndScript)
        {
            while (Menu_DecalSelection.Get.Showing)
            {
                yield return CoroutineCaches.NextFrame;
            }
        }

        /// <summary>
        /// Focuses and zooms the camera on the building TutorialManager last recorded as upgraded.
        /// The zoom level parameter is required and parsed as a float.
        /// </summary>
        private IEnumerator RunDirectorCommand_FocusAndZoomOnLastUpgradedBuilding(Dictionary<byte, string> parameters,
                                                                                  string strFileAndScript)
        {
            string strSeekContext = GetParameter(parameters, "SeekContext", strFileAndScript);
            string strOffsetGridKey = GetParameter(parameters, "OffsetGridKey", strFileAndScript);
            float fZoomLevel = float.Parse(GetParameter(parameters, "ZoomLevel", strFileAndScript));

            // The command finishes when the base focus routine finishes.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_FocusAndZoomOnWorldObject(TutorialManager.Get.GetLastUpgradedBuilding(),
                                                                                          strSeekContext,
                                                                                          strOffsetGridKey,
                                                                                          fZoomLevel)));
        }

        /// <summary>
        /// Spawns the NPC person in a single step and ends at once. The bounce-in plays without
        /// being awaited.
        /// </summary>
        private IEnumerator RunDirectorCommand_SpawnNPCPerson(Dictionary<byte, string> parameters,
                                                              string strFileAndScript)
        {
            Handle_CreateNPCPerson();

            yield break;
        }

        /// <summary>
        /// Asks the NPC's AI to handle being dismissed and forgets the NPC in TutorialManager. No
        /// destroy call is made here.
        /// </summary>
        private IEnumerator RunDirectorCommand_DismissNPCPerson(Dictionary<byte, string> parameters,
                                                                string strFileAndScript)
        {
            // Nothing happens when no NPC is stored.
            Person_Game pNPCPerson = TutorialManager.Get.GetNPCPerson();

            if (pNPCPerson != null)
            {
                (pNPCPerson.AI as PersonAI_NPCPerson).HandleDismissed();
                // The AI is told first, while TutorialManager still holds the person. The
                // reference is cleared afterwards.
                TutorialManager.Get.SetNPCPerson(null);
            }

           yield break;
        }

        /// <summary>
        /// Waits until the NPC no longer reports WaitingForClick. If WaitingForClick is already
        /// false, the wait ends at once.
        /// </summary>
        private IEnumerator RunDirectorCommand_WaitForNPCPersonToBeTapped(Dictionary<byte, string> parameters,
                                                                          string strFileAndScript)
        {
            Person_NPCPerson pNPCPerson = TutorialManager.Get.GetNPCPerson() as Person_NPCPerson;

            // The NPC is fetched once, before polling, so spawning a new NPC later does not change
            // which person this wait watches.
            while (pNPCPerson.WaitingForClick)
            {
                yield return CoroutineCaches.NextFrame;
            }
        }

        /// <summary>
        /// Adds an indicator to the NPC and makes it the current tutorial focus.
        /// </summary>
        private IEnumerator RunDirectorCommand_CreateIndicatorOnNPCPerson(Dictionary<byte, string> parameters,
                                                                          string strFileAndScript)
        {
            Person_NPCPerson pNPCPerson = TutorialManager.Get.GetNPCPerson() as Person_NPCPerson; 
            CreateIndicatorOnPerson(pNPCPerson);
            yield break;
        }

        /// <summary>
        /// Removes the NPC's indicator and clears focus. This is skipped when there is no NPC or
        /// the stored person is not a Person_NPCPerson.
        /// </summary>
        private IEnumerator RunDirectorCommand_DestroyIndicatorOnNPCPerson(Dictionary<byte, string> parameters,
                                                                           string strFileAndScript)
        {
            Person_NPCPerson pNPCPerson = TutorialManager.Get.GetNPCPerson() as Person_NPCPerson;
            DestroyIndicatorOnPerson(pNPCPerson);
            
            yield break;
        }

        /// <summary>
        /// Ends when the storefront menu is showing. This command and the PlayerMarket storefront
        /// pair below watch the same menu.
        /// </summary>
        private IEnumerator RunDirectorCommand_WaitForStorefrontMenuOpen(Dictionary<byte, string> parameters,
                                                                         string strFileAndScript)
        {
            while (!Menu_PlayerMarket_Storefront.Get.Showing)
            {
                yield return CoroutineCaches.NextFrame;
            }
        }

        private IEnumerator RunDirectorCommand_WaitForStorefrontMenuClose(Dictionary<byte, string> parameters,
                                                                          string strFileAndScript)
        {
            while (Menu_PlayerMarket_Storefront.Get.Showing)
            {
                yield return CoroutineCaches.NextFrame;
            }
        }

        /// <summary>
        /// Ends as soon as TutorialManager reports a selected clearable, whichever clearable it is.
        /// </summary>
        private IEnumerator RunDirectorCommand_WaitForSelectedClearable(Dictionary<byte, string> parameters,
                                                                       string strFileAndScript)
        {
            while (TutorialManager.Get.GetSelectedClearable() == null)
            {
                yield return CoroutineCaches.NextFrame;
            }
        }

        private IEnumerator RunDirectorCommand_WaitForRoadTutorialMenuOpen(Dictionary<byte, string> parameters,
                                                                           string strFileAndScript)
        {
            while (!Menu_RoadTutorial.Get.Showing)
            {
                yield return CoroutineCaches.NextFrame;
            }
        }

        private IEnumerator RunDirectorCommand_WaitForRoadTutorialMenuClose(Dictionary<byte, string> parameters,
                                                                            string strFileAndScript)
        {
            while (Menu_RoadTutorial.Get.Showing)
            {
                yield return CoroutineCaches.NextFrame;
            }
        }

        /// <summary>
        /// Ends once the world editor tool is active in either road drawing or road erasing mode.
        /// Other editor modes keep the wait going.
        /// </summary>
        private IEnumerator RunDirectorCommand_WaitForStartRoadEditor(Dictionary<byte, string> parameters,
                                                                      string strFileAndScript)
        {
            while (true)
            {
                if (ToolManager.Get.IsToolActive<Tool_WorldEditor>())
                {
                    Tool_WorldEditor pTool = ToolManager.Get.GetTool<Tool_WorldEditor>();

                    // Either mode counts, so a player who starts by erasing still moves the script
                    // on.
                    if (pTool.GetMode() == Tool_WorldEditor.Mode.DrawRoad ||
                        pTool.GetMode() == Tool_WorldEditor.Mode.EraseRoad)
                    {
                        break;
                    }
                }

                yield return CoroutineCaches.NextFrame;
            }
        }

        /// <summary>
        /// Waits until TutorialManager reports that a road placement was confirmed or canceled.
        /// </summary>
        private IEnumerator RunDirectorCommand_WaitForFinishRoadEditor(Dictionary<byte, string> parameters,
                                                                       string strFileAndScript)
        {
            // The flag is reset before polling, so a confirm or cancel from an earlier edit does
            // not end this wait immediately.
            TutorialManager.Get.RoadPlacementConfirmedOrCanceled = false;

            while (true)
            {
                if (TutorialManager.Get.RoadPlacementConfirmedOrCanceled)
                {
                    break;
                }

                yield return CoroutineCaches.NextFrame;
            }
        }

        /// <summary>
        /// Same wait as WaitForStorefrontMenuOpen, with an explicit yield break.
        /// </summary>
        private IEnumerator RunDirectorCommand_WaitForPlayerMarketStorefrontMenuOpen(Dictionary<byte, string> parameters,
                                                                                     string strFileAndScript)
        {
            while (!Menu_PlayerMarket_Storefront.Get.Showing)
            {
                yield return CoroutineCaches.NextFrame;
            }

            yield break;
        }

        private IEnumerator RunDirectorCommand_WaitForPlayerMarketStorefrontMenuClose(Dictionary<byte, string> parameters,
                                                                                      string strFileAndScript)
        {
            while (Menu_PlayerMarket_Storefront.Get.Showing)
            {
                yield return CoroutineCaches.NextFrame;
            }

            yield break;
        }

        /// <summary>
        /// The create-sale and listings menus have their own open and close waits, which poll those
        /// menus' Showing property.
        /// </summary>
        private IEnumerator RunDirectorCommand_WaitForPlayerMarketCreateSaleMenuOpen(Dictionary<byte, string> parameters,
                                                                                     string strFileAndScript)
        {
            while (!Menu_PlayerMarket_CreateSale.Get.Showing)
            {
                yield return CoroutineCaches.NextFrame;
            }

            yield break;
        }

        private IEnumerator RunDirectorCommand_WaitForPlayerMarketCreateSaleMenuClose(Dictionary<byte, string> parameters,
                                                                                      string strFileAndScript)
        {
            while (Menu_PlayerMarket_CreateSale.Get.Showing)
            {
                yield return CoroutineCaches.NextFrame;
            }

            yield break;
        }

        private IEnumerator RunDirectorCommand_WaitForPlayerMarketListingsMenuOpen(Dictionary<byte, string> parameters,
                                                                                   string strFileAndScript)
        {
            while (!Menu_PlayerMarket_Listings.Get.Showing)
            {
                yield return CoroutineCaches.NextFrame;
            }

            yield break;
        }

        private IEnumerator RunDirectorCommand_WaitForPlayerMarketListingsMenuClose(Dictionary<byte, string> parameters,
                                                                                    string strFileAndScript)
        {
            while (Menu_PlayerMarket_Listings.Get.Showing)
            {
                yield return CoroutineCaches.NextFrame;
            }

            yield break;
        }

        /// <summary>
        /// Waits for the social menu to show. There is no timeout, so the command stays here until
        /// the menu opens.
        /// </summary>
        private IEnumerator RunDirectorCommand_WaitForSocialMenuOpen(Dictionary<byte, string> parameters,
                                                                     string strFileAndScript)
        {
            while(!Menu_Social.Get.Showing)
            {
                yield return CoroutineCaches.NextFrame;
            }

            yield break;
        }

        private IEnumerator RunDirectorCommand_WaitForSocialMenuClose(Dictionary<byte, string> parameters,
                                                                      string strFileAndScript)
        {
            while (Menu_Social.Get.Showing)
            {
                yield return CoroutineCaches.NextFrame;
            }

            yield break;
        }

        /// <summary>
        /// Ends when the social menu closes or when the connect-tap action has been recorded at
        /// least once.
        /// </summary>
        private IEnumerator RunDirectorCommand_WaitForSocialMenuCloseOrFacebookConnectTapped(Dictionary<byte, string> parameters,
                                                                                             string strFileAndScript)
        {
            // The action count is cumulative, so a tap recorded before this command runs also ends
            // the wait unless ClearFacebookConnectTapCount ran first.
            while (Menu_Social.Get.Showing && ActionTracker.Get.GetNumberOfTimesActionHasOccurred("FacebookConnectTapped") == 0)
            {
                yield return CoroutineCaches.NextFrame;
            }

            yield break;
        }

        /// <summary>
        /// The inbox and inbox message close waits end at once if their menu is not showing when
        /// the command starts.
        /// </summary>
        private IEnumerator RunDirectorCommand_WaitForInboxMenuClose(Dictionary<byte, string> parameters,
                                                                     string strFileAndScript)
        {
            while (Menu_Inbox.Get.Showing)
            {
                yield return CoroutineCaches.NextFrame;
            }

            yield break;
        }

        private IEnumerator RunDirectorCommand_WaitForInboxMessageMenuClose(Dictionary<byte, string> parameters,
                                                                            string strFileAndScript)
        {
            while (Menu_InboxMessage.Get.Showing)
            {
                yield return CoroutineCaches.NextFrame;
            }

            yield break;
        }

        /// <summary>
        /// Waits until the object interaction tool is active, its context menu is the building
        /// upgrade menu, that menu is showing and it is showing the trash presentation.
        /// </summary>
        private IEnumerator RunDirectorCommand_WaitForHouseUpgradeMenuOpen_ShowingTrashPresentation(Dictionary<byte, string> parameters,
                                                                                                     string strFileAndScript)
        {
            while (true)
            {
                if (ToolManager.Get.IsToolActive<Tool_InteractWithObject>())
                {
                    Tool_InteractWithObject pTool = ToolManager.Get.GetTool<Tool_InteractWithObject>();
                    // With no context menu open yet, no upgrade menu is found and the wait goes on.
                    Menu_Context_Building_Upgrade pUpgradeMenu = (pTool.ContextMenu != null) ? pTool.ContextMenu.BaseMenu as Menu_Context_Building_Upgrade : null;

                    // All three checks on the menu must hold in the same frame. An upgrade menu
                    // without the trash presentation keeps the wait going.
                    if (pUpgradeMenu != null && pUpgradeMenu.Showing && pUpgradeMenu.IsShowingTrashPresentation())
                    {
                        break;
                    }
                }

                yield return CoroutineCaches.NextFrame;
            }

            yield break;
        }

        /// <summary>
        /// Waits for the building upgrade menu to go away, or for the object interaction tool to be
        /// left.
        /// </summary>
        private IEnumerator RunDirectorCommand_WaitForHouseUpgradeMenuClose(Dictionary<byte, string> parameters,
                                                                            string strFileAndScript)
        {
            while (true)
            {
                if (ToolManager.Get.IsToolActive<Tool_InteractWithObject>())
                {
                    Tool_InteractWithObject pTool = ToolManager.Get.GetTool<Tool_InteractWithObject>();

                    // While the tool is active but has no context menu yet, the loop keeps waiting
                    // and does not treat the menu as closed.
                    if(pTool.ContextMenu != null)
                    {
                        Menu_Context_Building_Upgrade pUpgradeMenu = pTool.ContextMenu.BaseMenu as Menu_Context_Building_Upgrade;

                        // A context menu of any other type also ends the wait, so switching to a
                        // different building menu counts as closing the upgrade menu.
                        if (pUpgradeMenu == null || !pUpgradeMenu.Showing)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // Leaving the interaction tool ends the wait, since no building menu can be
                    // open without it.
                    break;
                }

                yield return CoroutineCaches.NextFrame;
            }

            yield break;
        }

        /// <summary>
        /// Same structure as the upgrade menu wait, checking for the building storage context menu
        /// instead.
        /// </summary>
        private IEnumerator RunDirectorCommand_WaitForStorageMenuClose(Dictionary<byte, string> parameters,
                                                                       string strFileAndScript)
        {
            while (true)
            {
                if (ToolManager.Get.IsToolActive<Tool_InteractWithObject>())
                {
                    Tool_InteractWithObject pTool = ToolManager.Get.GetTool<Tool_InteractWithObject>();

                    if (pTool.ContextMenu != null)
                    {
                        Menu_Context_Building_Storage pStorageMenu = pTool.ContextMenu.BaseMenu as Menu_Context_Building_Storage;

                        if (pStorageMenu == null || !pStorageMenu.Showing)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    break;
                }

                yield return CoroutineCaches.NextFrame;
            }

            yield break;
        }

        /// <summary>
        /// Removes the recorded connect-tap action so that the later combined social-menu wait
        /// counts only new taps.
        /// </summary>
        private IEnumerator RunDirectorCommand_ClearFacebookConnectTapCount(Dictionary<byte, string> parameters,
                                                                            string strFileAndScript)
        {
            ActionTracker.Get.ClearAction("FacebookConnectTapped");

            yield break;
        }

        /// <summary>
        /// Marks the first constructed structure of the given production structure ID that is
        /// available to queue. Only one building gets an indicator.
        /// </summary>
        private IEnumerator RunDirectorCommand_CreateIndicatorOnFirstOpenProductionStructure(Dictionary<byte, string> parameters,
                                                                                             string strFileAndScript)
        {
            string strProductionStructureID = GetParameter(parameters, "ProductionStructureID", strFileAndScript);
            string strRemovalCondition = GetParameter(parameters, "RemovalCondition", strFileAndScript);
            string strDelay = GetParameter(parameters, "Delay", strFileAndScript);
            float fDelay = (strDelay == null) ? 0 : float.Parse(strDelay);

            // Structures are tested in the order the manager returns them, so with two open
            // structures the earlier one in the list is chosen.
            List<RALREVAN.WB.ProductionStructure> lst_pStructures = ProductionStructureManager.Get.GetProductionStructures(strProductionStructureID);

            for (int iter = 0; iter < lst_pStructures.Count; ++iter)
            {
                RALREVAN.WB.ProductionStructure pStructure = lst_pStructures[iter];
                BuildingObject_Game pBuilding = pStructure.BuildingObject as BuildingObject_Game;
                
                // IsConstructed is called on the result of an as cast, so each structure's
                // building is expected to be a BuildingObject_Game.
                if (pBuilding.IsConstructed() && pStructure.AvailableToQueue())
                {
                    yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_CreateIndicatorOnBuilding(pBuilding, strRemovalCondition, fDelay)));
                    // The break runs only after the indicator handler finishes, including any
                    // RemovalCondition wait, so later structures are never considered. If none
                    // match, the command ends with no indicator.
                    break;
                }
            }
        }

        /// <summary>
        /// Marks the first constructed structure of the given ID whose action queue has an action
        /// ready to complete, with the same first-match and wait rules as the open-structure
        /// variant.
        /// </summary>
        private IEnumerator RunDirectorCommand_CreateIndicatorOnFirstHarvestableProductionStructure(Dictionary<byte, string> parameters,
                                                                                                    string strFileAndScript)
        {
            string strProductionStructureID = GetParameter(parameters, "ProductionStructureID", strFileAndScript);
            string strRemovalCondition = GetParameter(parameters, "RemovalCondition", strFileAndScript);
            string strDelay = GetParameter(parameters, "Delay", strFileAndScript);
            float fDelay = (strDelay == null) ? 0 : float.Parse(strDelay);

            List<RALREVAN.WB.ProductionStructure> lst_pStructures = ProductionStructureManager.Get.GetProductionStructures(strProductionStructureID);

            for (int iter = 0; iter < lst_pStructures.Count; ++iter)
            {
                RALREVAN.WB.ProductionStructure pStructure = lst_pStructures[iter];
                BuildingObject_Game pBuilding = pStructure.BuildingObject as BuildingObject_Game;

                if (pBuilding.IsConstructed() && pStructure.ActionQueue.HasActionReadyToComplete())
                {
                    yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_CreateIndicatorOnBuilding(pBuilding, strRemovalCondition, fDelay)));
                    break;
                }
            }
        }

        private IEnumerator RunDirectorCommand_SpawnFreeParkingCar(Dictionary<byte, string> parameters,
                                                                   string strFileAndScript)
        {
            FreeParkingCarManager.Get.SetInitialFreeParkingCar();
            yield break;
        }

        /// <summary>
        /// The returned house is discarded. The call is made for its side effect of choosing and
        /// caching HouseNeedingOrderHelp, which may also rush that house's upgrade request.
        /// </summary>
        private IEnumerator RunDirectorCommand_AcquireHouseNeedingOrderHelp(Dictionary<byte, string> parameters,
                                                                            string strFileAndScript)
        {
            GetWorldObject("HouseNeedingOrderHelp", 0);

            yield break;
        }

        /// <summary>
        /// Also called only for its side effect of choosing and caching HouseNeedingOrderTrash.
        /// </summary>
        private IEnumerator RunDirectorCommand_AcquireHouseNeedingOrderTrash(Dictionary<byte, string> parameters,
                                                                             string strFileAndScript)
        {
            GetWorldObject("HouseNeedingOrderTrash", 0);

            yield break;
        }

        /// <summary>
        /// Slides the resource store display on or off over TransitionTime seconds. The command
        /// lasts as long as the HUD transition.
        /// </summary>
        private IEnumerator RunDirectorCommand_Transition_ResourceStoreDisplay(Dictionary<byte, string> parameters,
                                                                               string strFileAndScript)
        {
            bool bTransitionOn = bool.Parse(GetParameter(parameters, "TransitionOn", strFileAndScript));
            float fTransitionTime = float.Parse(GetParameter(parameters, "TransitionTime", strFileAndScript));

            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(HUD.Get.Handle_Transition_ResourceStoreDisplay(bTransitionOn,
                                                                                                                     fTransitionTime)));
        }

        private IEnumerator RunDirectorCommand_Transition_LevelBar(Dictionary<byte, string> parameters,
                                                                   string strFileAndScript)
        {
            bool bTransitionOn = bool.Parse(GetParameter(parameters, "TransitionOn", strFileAndScript));
            float fTransitionTime = float.Parse(GetParameter(parameters, "TransitionTime", strFileAndScript));

            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(HUD.Get.Handle_Transition_LevelBar(bTransitionOn,
                                                                                                        fTransitionTime)));
        }

        private IEnumerator RunDirectorCommand_Transition_VaultButton(Dictionary<byte, string> parameters,
                                                                      string strFileAndScript)
        {
            bool bTransitionOn = bool.Parse(GetParameter(parameters, "TransitionOn", strFileAndScript));
            float fTransitionTime = float.Parse(GetParameter(parameters, "TransitionTime", strFileAndScript));

            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(HUD.Get.Handle_Transition_VaultDisplay(bTransitionOn,
                                                                                                                     fTransitionTime)));
        }

        private IEnumerator RunDirectorCommand_Transition_MainButton(Dictionary<byte, string> parameters,
                                                                      string strFileAndScript)
        {
            bool bTransitionOn = bool.Parse(GetParameter(parameters, "TransitionOn", strFileAndScript));
            float fTransitionTime = float.Parse(GetParameter(parameters, "TransitionTime", strFileAndScript));

            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(HUD.Get.Handle_Transition_MainButton(bTransitionOn,
                                                                                                                     fTransitionTime)));
        }

        /// <summary>
        /// Fades the HUD backplate to EndAlpha over TransitionTime. BackplateMode is passed to the
        /// HUD as the raw string.
        /// </summary>
        private IEnumerator RunDirectorCommand_Transition_HUDBackplate(Dictionary<byte, string> parameters,
                                                                       string strFileAndScript)
        {
            bool bTransitionOn = bool.Parse(GetParameter(parameters, "TransitionOn", strFileAndScript));
            float fTransitionTime = float.Parse(GetParameter(parameters, "TransitionTime", strFileAndScript));
            float fEndAlpha = float.Parse(GetParameter(parameters, "EndAlpha", strFileAndScript));
            string strBackplateMode = GetParameter(parameters, "BackplateMode", strFileAndScript);

            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(HUD.Get.Handle_Transition_Backplate(bTransitionOn, fTransitionTime, fEndAlpha, strBackplateMode)));
        }

        private IEnumerator RunDirectorCommand_Transition_RollDisplay(Dictionary<byte, string> parameters,
                                                                      string strFileAndScript)
        {
            bool bTransitionOn = bool.Parse(GetParameter(parameters, "TransitionOn", strFileAndScript));
            float fTransitionTime = float.Parse(GetParameter(parameters, "TransitionTime", strFileAndScript));

            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(HUD.Get.Handle_Transition_RollHUD(bTransitionOn, fTransitionTime)));
        }

        /// <summary>
        /// Turns the level bar pulse on or off according to a strictly parsed boolean.
        /// </summary>
        private IEnumerator RunDirectorCommand_PulseLevelBarDisplay(Dictionary<byte, string> parameters,
                                                                    string strFileAndScript)
        {
            bool bOn = bool.Parse(GetParameter(parameters, "On", strFileAndScript));

            HUD.Get.PulseLevelBarDisplay(bOn);

            yield break;
        }

        /// <summary>
        /// Starts the HUD scripted presentation named by PresentationContext.
        /// StopHUDScriptedPresentation ends whichever one is current.
        /// </summary>
        private IEnumerator RunDirectorCommand_RunHUDScriptedPresentation(Dictionary<byte, string> parameters,
                                                                         string strFileAndScript)
        {
            string strPresentationContext = GetParameter(parameters, "PresentationContext", strFileAndScript);

            HUD.Get.StartScriptedPresentation(strPresentationContext);

            yield break;
        }

        private IEnumerator RunDirectorCommand_StopHUDScriptedPresentation(Dictionary<byte, string> parameters,
                                                                           string strFileAndScript)
        {
            HUD.Get.StopCurrentScriptedPresentation();

            yield break;
        }

        /// <summary>
        /// Turns on app notifications through the notification manager and ends at once.
        /// </summary>
        private IEnumerator RunDirectorCommand_EnableNotifications(Dictionary<byte, string> parameters,
                                                                   string strFileAndScript)
        {
            RALREVANAppNotificationManager.Get.EnableNotifications();

            yield break;
        }

        /// <summary>
        /// Shows the ratings prompt, then waits until the manager is no longer waiting for the
        /// rating to come back.
        /// </summary>
        private IEnumerator RunDirectorCommand_ShowRatingsPrompt(Dictionary<byte, string> parameters,
                                                                 string strFileAndScript)
        {
            // The prompt is shown with the argument false.
            RatingsPromptManager.Get.ShowRatingsPrompt(false);

            // If the manager does not set WaitingForRatingReturn, the loop ends on its first
            // check.
            while(RatingsPromptManager.Get.WaitingForRatingReturn)
            {
                yield return CoroutineCaches.NextFrame;
            }

            yield break;
        }

        /// <summary>
        /// Force-closes HouseHotelProgressionDisplay, but only when it reports that it is showing,
        /// so the command is harmless when it is already hidden.
        /// </summary>
        private IEnumerator RunDirectorCommand_ForceCloseHHPD(Dictionary<byte, string> parameters,
                                                              string strFileAndScript)
        {
            if (HouseHotelProgressionDisplay.Get.IsShowing())
            {
                HouseHotelProgressionDisplay.Get.ForceClose();
            }

            yield break;
        }

        /// <summary>
        /// Makes the initial flower structures harvestable through
        /// InitialProductionStructureManager.
        /// </summary>
        private IEnumerator RunDirectorCommand_MakeInitialFlowersHarvestable(Dictionary<byte, string> parameters,
                                                                             string strFileAndScript)
        {
            InitialProductionStructureManager.Get.MakeInitialFlowersHarvestable();

            yield break;
        }

        /// <summary>
        /// The three OK-button commands each reveal the OK button on one tutorial menu. The harvest
        /// and water menus are the ones OpenMenu creates.
        /// </summary>
        private IEnumerator RunDirectorCommand_ShowOKButton_Harvest(Dictionary<byte, string> parameters,
                                                                    string strFileAndScript)
        {
            Menu_Tutorial_Harvest.Get.ShowOKButton();

            yield break;
        }

        private IEnumerator RunDirectorCommand_ShowOKButton_Water(Dictionary<byte, string> parameters,
                                                                  string strFileAndScript)
        {
            Menu_Tutorial_Water.Get.ShowOKButton();

            yield break;
        }

        private IEnumerator RunDirectorCommand_ShowOKButton_Roads(Dictionary<byte, string> parameters,
                                                                  string strFileAndScript)
        {
            Menu_RoadTutorial.Get.ShowOKButton();
            
            yield break;
        }

        /// <summary>
        /// Lowers the XP flag so that only XP earned after this point satisfies
        /// WaitForXPEarnedFlag.
        /// </summary>
        private IEnumerator RunDirectorCommand_ClearXPEarnedFlag(Dictionary<byte, string> parameters,
                                                                 string strFileAndScript)
        {
            m_bXPEarned = false;

            yield break;
        }

        /// <summary>
        /// Polls m_bXPEarned until Notify_XPEarned sets it. If XP was earned after the last clear,
        /// the wait ends on its first check.
        /// </summary>
        private IEnumerator RunDirectorCommand_WaitForXPEarnedFlag(Dictionary<byte, string> parameters,
                                                                   string strFileAndScript)
        {
            while(!m_bXPEarned)
            {
                // This wait yields CoroutineCaches.EndOfFrame, where the other waits in this class
                // yield NextFrame.
                yield return CoroutineCaches.EndOfFrame;
            }
        }

        private IEnumerator RunDirectorCommand_EnableLandmarkFlyIns(Dictionary<byte, string> parameters,
                                                                    string strFileAndScript)
        {
            FlyInManager.Get.EnableLandmarkList();
            yield break;
        }

        private IEnumerator RunDirectorCommand_EnableHUDEventIcons(Dictionary<byte, string> parameters,
                                                                   string strFileAndScript)
        {
            HUDEventManager.Get.EnableFeature();
            yield break;
        }

        /// <summary>
        /// Waits until either the runner's Waiting user input reports a touch or the decal
        /// selection menu stops showing. The input it creates is removed again when the wait ends.
        /// </summary>
        private IEnumerator RunDirectorCommand_WaitForUserTouchOrDecalSelectionMenuClose(Dictionary<byte, string> parameters,
                                                                                         string strFileAndScript)
        {
            // The received flag is reset first, so a touch seen by an earlier wait does not count.
            m_dct_eType_to_bInputReceived[DirectorUserInput.InputType.Waiting] = false;

            // An existing Waiting input is reused. Only a missing one is created.
            if (!m_dct_eType_to_pInput.ContainsKey(DirectorUserInput.InputType.Waiting))
            {
                m_dct_eType_to_pInput[DirectorUserInput.InputType.Waiting] = CreateDirectorUserInput(DirectorUserInput.InputType.Waiting);
            }

            // The ContainsKey check lets the loop end if the flag entry is removed elsewhere. If
            // the menu is already closed, the loop never runs.
            while (m_dct_eType_to_bInputReceived.ContainsKey(DirectorUserInput.InputType.Waiting) && !m_dct_eType_to_bInputReceived[DirectorUserInput.InputType.Waiting] && Menu_DecalSelection.Get.Showing)
            {
                yield return CoroutineCaches.NextFrame;
            }

            // The input is destroyed and removed whether the wait ended by touch or by the menu
            // closing.
            DirectorUserInput pInput;
            if (m_dct_eType_to_pInput.TryGetValue(DirectorUserInput.InputType.Waiting, out pInput))
            {
                pInput.Destroy();
                m_dct_eType_to_pInput.Remove(DirectorUserInput.InputType.Waiting);
            }
        }

        /// <summary>
        /// Replaces the starter person with a new one at the given grid location, scales it from
        /// tuning and plays the bounce-in.
        /// </summary>
        private IEnumerator Handle_CreateStarterPersonAtLocation(Vector2 vLocation, bool bUseExactLocation)
        {
            Person_Game pStarterPerson = TutorialManager.Get.GetStarterPerson();
            // Any previous starter person is destroyed first, so at most one exists at a time.
            RALREVANEngine.SafeDestroy<Person_Game>(ref pStarterPerson);
            TutorialManager.Get.SetStarterPerson(null);

            // Unless an exact location is required, the spot is moved to the closest unoccluded
            // grid location, which keeps the person from being hidden behind objects.
            if (!bUseExactLocation)
            {
                vLocation = GameUtility.GetClosestUnoccludedGridLocation(vLocation);
            }

            // The person is built from the StarterPerson spec, with no source or destination and
            // an identity created from the spec's person type.
            PersonSpec_Game pPersonSpec = PersonSpecManager.Get.GetPersonSpec("StarterPerson") as PersonSpec_Game;
            pStarterPerson = new Person_Game(pPersonSpec, null, null, new PersonIdentity_Game(pPersonSpec.PersonType, null));
            pStarterPerson.SetGridLocation(vLocation);

            // The same tuning scale is used for both axes, so the sprite keeps its proportions. A
            // scale of 1.5 makes it one and a half times as large in both directions.
            float fScale = JSONData.Get.Tuning_Game.Tutorial.StarterPerson.Scale;
            (pStarterPerson.View as PersonView_2D).SetScaleXY(new Vector2(fScale, fScale));

            // The person is registered with TutorialManager before the bounce-in is awaited, so
            // commands run in parallel can already find it.
            TutorialManager.Get.SetStarterPerson(pStarterPerson);
           
            // The handler finishes when the bounce-in finishes.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine((pStarterPerson.View as PersonView_2D).Handle_PersonBounceIn_WaitForFinish()));
        }

        /// <summary>
        /// Replaces the NPC person with a new one that walks from a tuning-defined spawn grid to a
        /// tuning-defined destination node, then registers it.
        /// </summary>
        private void Handle_CreateNPCPerson()
        {
            Person_Game pNPCPerson = TutorialManager.Get.GetNPCPerson();
            // The earlier NPC is destroyed through a local ref. TutorialManager's reference to it
            // is replaced below by SetNPCPerson.
            RALREVANEngine.SafeDestroy<Person_Game>(ref pNPCPerson);

            JSON_Tuning_Game.Tuning_Tutorial.Tuning_Tutorial_NPCPerson pTuning = JSONData.Get.Tuning_Game.Tutorial.NPCPerson;

            PersonSpec_Game pPersonSpec = PersonSpecManager.Get.GetPersonSpec("NPCPerson") as PersonSpec_Game;

            // InitialSpawnGrid and InitialDestination are read as x at index 0 and y at index 1.
            Vector2i vSpawnGridLocation = new Vector2i(pTuning.InitialSpawnGrid[0], pTuning.InitialSpawnGrid[1]);
            WorldObject_Walkable pSource = RALREVAN.WB2D.WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(vSpawnGridLocation) as WorldObject_Walkable;
            // The walkable object under the spawn grid supplies the flow point closest to that
            // grid, which becomes the NPC's starting point.
            WorldObjectPedFlowPointSpec pSpawnPoint = pSource.GetClosestPoint(vSpawnGridLocation.ToV2());

            Vector2i vDestinationGridLocation = new Vector2i(pTuning.InitialDestination[0], pTuning.InitialDestination[1]);
            WorldObject_Walkable pDestination = RALREVAN.WB2D.WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(vDestinationGridLocation) as WorldObject_Walkable;
            // Enum.Parse throws if InitialDestinationNode is not a RoadPedPoint member name. The
            // parsed value's integer picks the destination object's active point.
            RoadPedPoint eRoadPedPoint = (RoadPedPoint)Enum.Parse(typeof(RoadPedPoint), pTuning.InitialDestinationNode);
            WorldObjectPedFlowPointSpec pDestinationPoint = pDestination.GetActivePoint((int)eRoadPedPoint);

            // The NPC gets source, spawn point, destination and destination point together with an
            // identity built from the spec's person type.
            pNPCPerson = new Person_NPCPerson(pPersonSpec, pSource, pSpawnPoint, pDestination, pDestinationPoint, new PersonIdentity_Game(pPersonSpec.PersonType, null));
            pNPCPerson.SetGridLocation(vSpawnGridLocation.ToV2());
            pNPCPerson.View.Handle_PersonBounceIn();
            
            // TutorialManager stores the NPC for the other NPC commands, and PersonManager
            // registers it under the NPCPerson type.
            TutorialManager.Get.SetNPCPerson(pNPCPerson);

            PersonManager.Get.RegisterPerson(pNPCPerson, (int)PersonType.NPCPerson);
        }

        /// <summary>
        /// Adds one speech bubble to a person and works out where the camera should center. With a
        /// subject object, the focus sits between the person and the object. Without one, it is at
        /// the person.
        /// </summary>
        private IEnumerator Handle_CreateSpeechBubbleOnPerson(Person_Game pPerson, string strTextKey, string strContext, bool bFocusView,
                                                              string strWorldObjectID, int iInstanceID,
                                                              string strBuildingFocusGridKey, string strPersonFocusGridKey)
        {
            WorldObject pObject_Subject = null;
            // An empty WorldObjectID or "none" in any letter case means the bubble has no subject
            // object.
            if (!string.IsNullOrEmpty(strWorldObjectID) && strWorldObjectID.ToLower() != "none")
            {
                pObject_Subject = GetWorldObject(strWorldObjectID, iInstanceID);
            }

            // The text is localized before the bubble is built. An invalid key is handled by
            // LocalizeKey.
            string strText = strTextKey.LocalizeKey();

            // Existing speech bubbles are removed first, so the person shows at most the bubble
            // added here.
            RemoveSpeechBubbleFromPerson(pPerson);

            Vector2 vDesiredGridLocation;
            Rect rBoundingBox;
            Vector2 vGridLocationToCenterOn;

            if (pObject_Subject == null)
            {
                // The focus starts at the person's grid location and moves by the optional person
                // focus offset.
                vDesiredGridLocation = pPerson.GridLocation;

                if (!string.IsNullOrEmpty(strPersonFocusGridKey))
                {
                    vDesiredGridLocation += GetGridPosition(strPersonFocusGridKey);
                }
                
                pPerson.AddBubble(BubbleFactory.Get.CreateBubble_SpeechBubble(pPerson, strContext, strText, out rBoundingBox));
                // The centering location accounts for the bubble's bounding box, so the whole
                // bubble lands in view and not just the point it is anchored to.
                vGridLocationToCenterOn = GameUtility.GetSpeechBubbleCenteringLocation(vDesiredGridLocation, rBoundingBox);
            }
            else
            {
                // With a subject, the focus starts at the object's grid location, moved by the
                // optional building focus offset.
                vDesiredGridLocation = pObject_Subject.GridLocation.ToV2();

                if (!string.IsNullOrEmpty(strBuildingFocusGridKey))
                {
                    vDesiredGridLocation += GetGridPosition(strBuildingFocusGridKey);
                }

                // Adding the person's location and halving gives the midpoint. Object (10, 4) with
                // offset (0, 2) and person (2, 4) gives ((10, 6) + (2, 4)) × 0.5 = (6, 5).
                vDesiredGridLocation += pPerson.GridLocation;
                vDesiredGridLocation *= 0.5f;

                // The bubble is flipped when the person appears to the right of the subject on
                // screen. Screen positions are compared, not grid positions, because the
                // grid-to-screen mapping decides left and right.
                bool bFlipped = false;
                Vector2 vScreenLoc_Subject = WorldView.Get.GetScreenPositionFromGridLocation(pObject_Subject.GridLocation.ToV2());
                Vector2 vScreenLoc_Person = WorldView.Get.GetScreenPositionFromGridLocation(pPerson.GridLocation);
                if (vScreenLoc_Person.x > vScreenLoc_Subject.x)
                {
                    bFlipped = true;
                }

                pPerson.AddBubble(BubbleFactory.Get.CreateBubble_SpeechBubble(pPerson, strContext, strText, out rBoundingBox, bFlipped));
                vGridLocationToCenterOn = GameUtility.GetSpeechBubbleCenteringLocation(vDesiredGridLocation, rBoundingBox);
            }
            
            // Without FocusView the bubble is added and the routine ends without moving the
            // camera.
            if (bFocusView)
            {
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(WorldView.Get.SeekToGridLocationAndWaitForSettle(vGridLocationToCenterOn, 
                                                                                                           true,
                                                                                                           "Tutorial_SpeechBubbleFocus")));
            }
        }

        /// <summary>
        /// Removes every speech-bubble-type bubble from the person. A null person is ignored.
        /// </summary>
        private void RemoveSpeechBubbleFromPerson(Person_Game pPerson)
        {
            if (pPerson != null)
            {
                pPerson.RemoveAllBubblesOfType((int)RALREVAN.WB.BubbleType.SpeechBubble);
            }
        }

        /// <summary>
        /// Adds an indicator to the person and makes the person the tutorial focus. The person must
        /// not be null.
        /// </summary>
        private void CreateIndicatorOnPerson(Person_Game pPerson)
        {
            pPerson.AddIndicator();
            TutorialManager.Get.SetCurrentTutorialFocus(pPerson);
        }

        /// <summary>
        /// Removes the person's indicator and clears tutorial focus only when a person is given.
        /// </summary>
        private void DestroyIndicatorOnPerson(Person_Game pPerson)
        {
            if (pPerson != null)
            {
                pPerson.RemoveIndicator();
                TutorialManager.Get.ClearTutorialFocus();
            }
        }

        /// <summary>
        /// Shows a building indicator after an optional delay. If RemovalCondition is not "none",
        /// it keeps the indicator and focus until the condition holds or the building is gone. The
        /// queued set is how DestroyIndicatorOnBuilding cancels a pending request.
        /// </summary>
        private IEnumerator Handle_CreateIndicatorOnBuilding(BuildingObject_Game pBuildingObject, string strRemovalCondition, float fDelay)
        {
            // With a set, two overlapping requests share one entry. For delays of 1 and 3 seconds,
            // the first removes the entry at 1 second, so the second finds it missing at 3 seconds
            // and exits without adding a second indicator.
            m_set_pBuildingsWithQueuedIndicators.Add(pBuildingObject);

            // A delay of 0 or below skips the wait entirely, and the indicator appears in the same
            // frame.
            if (fDelay > 0)
            {
                yield return new WaitForSeconds(fDelay);
            }

            // A building removed from the set during the delay was cancelled, so no indicator is
            // added.
            if (!m_set_pBuildingsWithQueuedIndicators.Contains(pBuildingObject))
            {
                yield break;
            }

            // The entry is removed before the indicator is shown. A later
            // DestroyIndicatorOnBuilding then acts through ShouldShowIndicator rather than through
            // the set.
            m_set_pBuildingsWithQueuedIndicators.Remove(pBuildingObject);

            // The building's instance string is passed along with the indicator.
            pBuildingObject.AddIndicator(false, pBuildingObject.GetObjectInstanceString());

            // With "none" in any letter case, the indicator is left in place without changing
            // focus, and something else must remove it.
            if (strRemovalCondition.ToLower() != "none")
            {
                TutorialManager.Get.SetCurrentTutorialFocus(pBuildingObject);

                bool bDestroyed = false;
                ConditionTree pConditionTree = new ConditionTree(strRemovalCondition);

                // Each frame checks the truth value, then whether the building still exists, then
                // re-evaluates the leaves and waits. A condition that becomes true in one frame
                // ends the loop at the top of the next.
                while (true)
                {
                    if (pConditionTree.TruthValue)
                    {
                        break;
                    }

                    // check to see if the building was destroyed
                    if (!WorldObjectManager.Get.AllWorldObjects.Contains(pBuildingObject))
                    {
                        // A destroyed building skips RemoveIndicator below, but tutorial focus is
                        // still cleared.
                        bDestroyed = true;
                        break;
                    }

                    foreach (ConditionNode pNode in pConditionTree.LeafNodes)
                    {
                        // This uses the WB requirements checker, while the other condition trees
                        // in this class use RALREVAN.RequirementsChecker.
                        pConditionTree.SetTruthValueAndPropagateToAncestors(pNode, RALREVAN.WB.RequirementsChecker.Get.IsRequirementMet(pNode.Condition));
                    }

                    yield return CoroutineCaches.NextFrame;
                }

                // The indicator is removed only from a building that still exists.
                if (!bDestroyed)
                {
                    pBuildingObject.RemoveIndicator();
                }

                TutorialManager.Get.ClearTutorialFocus();
            }

            yield break;
        }
        
        /// <summary>
        /// Attaches the tutorial arrow animation named by strContext to a menu at the given local
        /// depth. The context must be a key in the tuning sprite animations.
        /// </summary>
        private void CreateUIHelperArrow(Menu_Base pMenu, int iDepth_Local, string strContext)
        {
            JSON_Tuning_Game.Tuning_Tutorial.Tuning_TutorialHelp_SpriteAnimation pTutorialArrowSpriteAnimation = JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations[strContext];
            pMenu.CreateAnimatedSprite(pTutorialArrowSpriteAnimation.SpriteConfig, pTutorialArrowSpriteAnimation.AnimationConfig, iDepth_Local);
        }

        /// <summary>
        /// Removes the arrow from a menu using the sprite config found under the same context key
        /// that CreateUIHelperArrow used.
        /// </summary>
        private void DestroyUIHelperArrow(Menu_Base pMenu, string strContext)
        {
            JSON_Tuning_Game.Tuning_Tutorial.Tuning_TutorialHelp_SpriteAnimation pTutorialArrowSpriteAnimation = JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations[strContext];
            pMenu.DestroySprite(pTutorialArrowSpriteAnimation.SpriteConfig);
        }

        /// <summary>
        /// While the placement tool stays active, repeatedly shows the confirm finger after a
        /// delay, keeps it for a duration, then hides it and starts the cycle again.
        /// </summary>
        private IEnumerator Handle_PlaceObjectConfirmTutorialFinger()
        {
            float fTimer = 0;
            // Both timings come from tutorial tuning. With a delay of 1 and a duration of 2, the
            // finger shows from about 1 s to 3 s, then the timer resets and the cycle repeats.
            float fDelay = JSONData.Get.Tuning_Game.Tutorial.Delay_TutorialFinger_PlaceObject;
            float fDuration = JSONData.Get.Tuning_Game.Tutorial.Time_TutorialFinger_PlaceObject;
            bool bShowingFinger = false;
            // The context menu is captured once at the start, so a menu replaced while the tool
            // stays active is not followed.
            ToolContextMenu_PlaceObject pMenu = ToolManager.Get.GetTool<Tool_PlaceObject>().ToolView.ContextMenu as ToolContextMenu_PlaceObject;

            // The loop ends when placement ends. The finger is not explicitly stopped here after
            // the tool is gone.
            while (ToolManager.Get.IsToolActive<Tool_PlaceObject>())
            {
                fTimer += RALREVANEngine.Get.DeltaTime;

                // The reset check comes first, so once the timer passes delay plus duration the
                // finger is stopped and the count starts over from 0.
                if (fTimer > fDelay + fDuration)
                {
                    fTimer = 0;
                    pMenu.StopCurrentScriptedPresentation();
                    bShowingFinger = false;
                }
                else if (fTimer > fDelay && !bShowingFinger)
                {
                    // The finger starts only once per cycle, guarded by bShowingFinger.
                    pMenu.StartConfirmTutorialScriptedPresentation();
                    bShowingFinger = true;
                }

                yield return CoroutineCaches.NextFrame;
            }
        }

        /// <summary>
        /// Resolves the two special IDs, HouseNeedingOrderHelp and HouseNeedingOrderTrash, by
        /// scanning houses once and caching the result. Every other ID goes to the base lookup. A
        /// scan that finds nothing leaves the cache null, so the next call scans again.
        /// </summary>
        protected override WorldObject GetWorldObject(string strWorldObjectID, int iInstanceID)
        {          
            if (strWorldObjectID == "HouseNeedingOrderHelp")
            {
                // The scan runs only while nothing is cached. Later calls return the same house
                // even if the resources in the world have changed.
                if (m_pWorldObject_HouseNeedingOrderHelp == null)
                {
                    // we want to organize houses by how long resources take to be produced
                    // the house that wants the most long production time resources should be chosen

                    // we also want to prioritize houses that are ready to upgrade,
                    // and houses we can rush
                    // and houses that want resources

                    BuildingObject pHouseLongestProductionTimePreferred = null;
                    // Four candidates are tracked, each as a house with its longest total
                    // production time. Unmet means more is needed than is on hand. The four are
                    // unmet, any, ready-and-unmet and ready-any. The times start at 0 and must be
                    // beaten with a strict greater-than, so a resource with a total of 0 never
                    // selects a house and ties keep the earlier house.
                    int iLongestProductionTimeForUnmetResourceRequirementsPreferred = 0;
                    BuildingObject pHouseLongestProductionTime = null;
                    int iLongestProductionTimeForAnyResourceRequirements = 0;
                    BuildingObject pHouseLongestProductionTimeReadyToUpgradePreferred = null;
                    int iLongestProductionTimeForReadyToUpgradePreferredResourceRequirments = 0;
                    BuildingObject pHouseLongestProductionTimeReadyToUpgrade = null;
                    int iLongestProductionTimeForReadyToUpgradeResourceRequirments = 0;

                    // Houses and hotels are both enumerated, and the next check keeps only houses.
                    foreach (BuildingObject pHouse in WorldObjectOrganizer.Get.GetHousesAndHotels())
                    {
                        if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHouse(pHouse.Spec.UniqueWorldObjectID))
                        {
                            // Houses with no upgrade requirement are skipped, so they can never be
                            // chosen.
                            ResourceCollection pResources = pHouse.GetResourceRequirementForUpgrade();

                            if (pResources != null)
                            {
                                foreach (string strResourceCode in pResources.GetResourceCodes())
                                {
                                    // Math.Abs means the requirement counts the same whether it is
                                    // stored as a positive or a negative amount.
                                    int iResourceAmount = (int)Math.Abs(pResources.GetResourceCount(strResourceCode));

                                    int iOnHandCount = (int)ResourceManager.Get.GetResourceCount(strResourceCode);

                                    // Total time is the per-item estimate multiplied by the
                                    // amount. 60 seconds per item for 5 items gives 300 seconds.
                                    int iProductionTime_PerItemInSeconds = ProductionPipelineManager.Get.GetProductionGoodSpec(strResourceCode).EstimatedTotalProductionTimeInSeconds;
                                    int iProductionTime_ForAllItemsInSeconds = iProductionTime_PerItemInSeconds * iResourceAmount;

                                    // Only requirements larger than the amount on hand feed the
                                    // two unmet candidates. Every requirement feeds the two any
                                    // candidates below.
                                    if (iResourceAmount > iOnHandCount)
                                    {
                                        if (iProductionTime_ForAllItemsInSeconds > iLongestProductionTimeForUnmetResourceRequirementsPreferred)
                                        {
                                            iLongestProductionTimeForUnmetResourceRequirementsPreferred = iProductionTime_ForAllItemsInSeconds;
                                            pHouseLongestProductionTimePreferred = pHouse;
                                        }

                                        if (pHouse.UpgradeReady())
                                        {
                                            if (iProductionTime_ForAllItemsInSeconds > iLongestProductionTimeForReadyToUpgradePreferredResourceRequirments)
                                            {
                                                iLongestProductionTimeForReadyToUpgradePreferredResourceRequirments = iProductionTime_ForAllItemsInSeconds;
                                                pHouseLongestProductionTimeReadyToUpgradePreferred = pHouse;
                                            }
                                        }
                                    }

                                   if (iProductionTime_ForAllItemsInSeconds > iLongestProductionTimeForAnyResourceRequirements)
                                    {
                                        iLongestProductionTimeForAnyResourceRequirements = iProductionTime_ForAllItemsInSeconds;
                                        pHouseLongestProductionTime = pHouse;
                                    }

                                   if (pHouse.UpgradeReady())
                                   {
                                       if (iProductionTime_ForAllItemsInSeconds > iLongestProductionTimeForReadyToUpgradeResourceRequirments)
                                        {
                                            iLongestProductionTimeForReadyToUpgradeResourceRequirments = iProductionTime_ForAllItemsInSeconds;
                                            pHouseLongestProductionTimeReadyToUpgrade = pHouse;
                                        }
                                   }
                                }
                            }
                        }
                    }

                    // Priority is ready-and-unmet, then ready-any, then unmet, then any. For
                    // example, house A is ready but already holds its 300-second requirement, and
                    // house B is not ready but is short 800 seconds of goods. No house is ready
                    // and unmet, so A is chosen as ready-any.
                    m_pWorldObject_HouseNeedingOrderHelp = pHouseLongestProductionTimeReadyToUpgradePreferred
                                                        ?? pHouseLongestProductionTimeReadyToUpgrade
                                                        ?? pHouseLongestProductionTimePreferred
                                                        ?? pHouseLongestProductionTime;

                    // If the chosen house is not ready to upgrade, its upgrade request is rushed,
                    // so the chosen house is one the player can act on.
                    BuildingObject pBuilding = m_pWorldObject_HouseNeedingOrderHelp as BuildingObject;
                    if (pBuilding != null && !pBuilding.UpgradeReady())
                    {
                        pBuilding.RushUpgradeRequest();
                    }
                }

                return m_pWorldObject_HouseNeedingOrderHelp;
            }

            // Chooses a house that is ready to upgrade for the trash step, using the priorities in
            // the comments below. The outer loop stops early on the first house lacking a
            // production structure.
            if (strWorldObjectID == "HouseNeedingOrderTrash")
            {
                if (m_pWorldObject_HouseNeedingOrderTrash == null)
                {
                    // only houses that are ready to upgrade are considered.
                    // we want any house that doesn't have the needed production structures, 
                    // then any house that still needs more of the resources, 
                    // then any house with an upgrade requirement.
                    BuildingObject pHouseNoProductionStructureFound = null;
                    // The last two candidates are overwritten as the scan goes on, so the last
                    // matching house in enumeration order wins each of them.
                    BuildingObject pHouseAlmostHasEnoughResources = null;
                    BuildingObject pHouseCompleteButLowOnResources = null;

                    // Houses and hotels are enumerated, and only houses that are ready to upgrade
                    // are considered.
                    foreach (BuildingObject pHouse in WorldObjectOrganizer.Get.GetHousesAndHotels())
                    {
                        if (HouseHotelProgressionManager.Get.IsWorldObjectIDAHouse(pHouse.Spec.UniqueWorldObjectID) && pHouse.UpgradeReady())
                        {
                            ResourceCollection pResources = pHouse.GetResourceRequirementForUpgrade();

                            if (pResources != null)
                            {
                                foreach (string strResourceCode in pResources.GetResourceCodes())
                                {
                                    // A resource whose production structure ID has no structures
                                    // in the world marks the house and ends its resource scan.
                                    if (ProductionStructureManager.Get.GetProductionStructures(ProductionPipelineManager.Get.GetProductionGoodSpec(strResourceCode).ProductionStructureID).Count == 0)
                                    {
                                        pHouseNoProductionStructureFound = pHouse;
                                        break;
                                    }

                                    int iResourceAmount = (int)Math.Abs(pResources.GetResourceCount(strResourceCode));

                                    int iOnHandCount = (int)ResourceManager.Get.GetResourceCount(strResourceCode);

                                    // Any requirement larger than the amount on hand marks the
                                    // house for the second candidate.
                                    if (iResourceAmount > iOnHandCount)
                                    {
                                        pHouseAlmostHasEnoughResources = pHouse;
                                    }
                                }

                                // Every ready house with a non-null requirement reaches this line,
                                // including the one that just broke out of its resource scan, so
                                // this candidate is the last such house seen.
                                pHouseCompleteButLowOnResources = pHouse;
                            }
                        }

                        // Once a house without a production structure is found, the scan of the
                        // remaining houses stops. That house takes top priority anyway.
                        if (pHouseNoProductionStructureFound != null)
                        {
                            break;
                        }
                    }

                    // If no ready house has a requirement, all three candidates stay null. The
                    // cache then remains null and HasHouseNeedingOrderTrash stays false.
                    m_pWorldObject_HouseNeedingOrderTrash = pHouseNoProductionStructureFound
                                                         ?? pHouseAlmostHasEnoughResources
                                                         ?? pHouseCompleteButLowOnResources;
                }

                return m_pWorldObject_HouseNeedingOrderTrash;
            }

            // Any ID other than the two special ones goes to the base lookup with its instance
            // number unchanged.
            return base.GetWorldObject(strWorldObjectID, iInstanceID);
        }

        #endregion overridden methods
    }
}
