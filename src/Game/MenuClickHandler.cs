/*
 * Runs the in-game HUD and menu button clicks as coroutines. Most handlers open or close a menu
 * depending on whether it is already showing, and those that must finish before moving on run
 * through RALREVANEngine.Get.StartCoroutine wrapped in TrackCoroutine and yield on it. Clicks
 * aimed at the world first pan the view to a grid location, then simulate a touch there once the
 * seek has run its full time. Entering the world editor starts the zoom and the grid fade in
 * parallel and waits only for the HUD to leave. A static singleton is set by the constructor.
 */
using System.Collections;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using RALREVAN.WB2D;
using UnityEngine;

using Vector2 = UnityEngine.Vector2;
using Util = RALREVAN.Util;

namespace Game
{
    public class MenuClickHandler : RALREVAN.WB2D.MenuClickHandler
    {
        #region MENU - EVENTS        
        /// <summary>
        /// Ends at once through yield break, so a caller that yields on it resumes in the same
        /// frame.
        /// </summary>
        public IEnumerator Handle_Click_InGame_Debug()
        {
            if (!Menu_Debug.Get.Showing)
            {
                DebugMenuHandler.Get.CreateDebugMenu("Debug");
            }
            else
            {
                DebugMenuHandler.Get.CloseDebugMenu("Debug");
            }

            yield break;
        }

        public IEnumerator Handle_Click_InGame_Roll()
        {
            // Clears active tools and the main menu before the board game takes over, then waits
            // for Handle_StandardGame to finish.
            Click_InGame_Shared();
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(BoardGamePresentation.Get.Handle_StandardGame(), string.Empty));
        }

        public IEnumerator Handle_Click_InGame_Main()
        {
            if (Menu_Main.Get.Showing)
            {
                Menu_Main.Get.Close();
            }
            else
            {
                Menu_Main.Get.Create();
            }
            yield break;
        }

        public IEnumerator Handle_Click_Reconnect_OK()
        {
            Menu_Reconnect.Get.Destroy();
            yield break;
        }

        public IEnumerator Handle_Click_InGame_ResourceButton_SoftCurrency()
        {
            // Both resource buttons open the same store and differ only in the first argument.
            Menu_ResourceStore.Get.Create("sc", "HUD");

            yield break;
        }
        
        public IEnumerator Handle_Click_InGame_ResourceButton_HardCurrency()
        {
            Menu_ResourceStore.Get.Create("hc", "HUD");

            yield break;
        }

        public IEnumerator Handle_Click_InGame_SpecialCurrency()
        {
            // Maps each of the four ticket keys to its cost collection. The keys are distinct, so
            // no Add call collides.
            System.Collections.Generic.Dictionary<string, ResourceCollection> dct_strResource_to_pCost = new System.Collections.Generic.Dictionary<string, ResourceCollection>();
            dct_strResource_to_pCost.Add("AirlineTicket1", EconomyManager.Get.GetResourceCollection("AirlineTicketCost_Ticket1", null, true));
            dct_strResource_to_pCost.Add("AirlineTicket2", EconomyManager.Get.GetResourceCollection("AirlineTicketCost_Ticket2", null, true));
            dct_strResource_to_pCost.Add("AirlineTicket3", EconomyManager.Get.GetResourceCollection("AirlineTicketCost_Ticket3", null, true));
            dct_strResource_to_pCost.Add("AirlineTicket4", EconomyManager.Get.GetResourceCollection("AirlineTicketCost_Ticket4", null, true));
            Menu_SpecialCurrency.Get.Create(dct_strResource_to_pCost);
            Click_InGame_Shared();

            yield break;
        }

        public IEnumerator Handle_Click_InGame_CardInventory()
        {
            if (Menu_Inventory.Get.Showing)
            {
                // Closing the vault from here tells the tutorial that no card was dragged out.
                Menu_Inventory.Get.AnimatedClose(true);
                TutorialManager.Get.Notify_ClosedVaultWithoutDraggingOutCard();
            }
            else
            {
                CardInventoryType eCardInventoryType;
                int iCardFilterType;
                // The tutorial manager picks the inventory type and filter, so a tutorial step can
                // decide which view opens.
                TutorialManager.Get.GetVaultInventoryAndFilterTypes(out eCardInventoryType, out iCardFilterType);
                Menu_Inventory.Get.Create(eCardInventoryType, iCardFilterType, true);
                Menu_WorldEditor.Get.Notify_VaultOpened();
            }
            // Runs in both branches, after the open or close.
            Click_InGame_Shared();

            yield break;
        }

        public IEnumerator Handle_Click_InGame_CardStorage()
        {
            if (Menu_BuildingStorage.Get.Showing)
            {
                Menu_BuildingStorage.Get.BeginAnimationClose(true);
            }
            else
            {
                Menu_BuildingStorage.Get.Create();
            }

            yield break;
        }

        public IEnumerator Handle_Click_Settings()
        {
            Menu_Settings.Get.Create();

            yield break;
        }

        public IEnumerator Handle_Click_GoToShip(Ship pShip, int iFingerID)
        {
            // The context string is also the key for the seek time that decides whether the click
            // fires.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SeekToLocationAndClickInWorld(pShip.View.Position, iFingerID, "Click_GoToShip"), string.Empty));
        }

        public IEnumerator Handle_Click_AddShip(WorldObject pShipyardObject, int iFingerID)
        {
            // Targets the centre of the shipyard's footprint, derived from its grid location and
            // art size, not its corner.
            Vector2 vCenterGridLocation = WorldGridMath.GetCenterGridLocation(pShipyardObject.GridLocation, pShipyardObject.GetArtSpec().Size);
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SeekToLocationAndClickInWorld(vCenterGridLocation, iFingerID, "Click_AddShip"), string.Empty));
        }

        public void Handle_FlagShipForHelp(Ship pShip)
        {
            // Starts without waiting, since the method returns void and the caller gets no
            // coroutine to yield on.
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_AskForHelpAttempt(pShip), string.Empty));
        }
        #endregion

        #region MENU TRANSITIONS
        public IEnumerator Handle_Click_Main_WorldEditor()
        {
            HUDEventManager.Get.EnableHideContext("WorldEditor");
            Menu_Main.Get.Close();
            // The first configured toggle time, parsed as HH:MM:SS into seconds, sets the time of
            // day held while editing.
            int iTime = Util.Text.GetSecondsFromTimeText(JSONData.Get.Menus_Game.WorldEditor.TimeOfDayToggleTimes[0], Util.Text.TimeFormat.HH_MM_SS);
            GameTimeManager.Get.EnableGameTimeOfDayOverride(iTime, JSONData.Get.Menus_Game.WorldEditor.TerrainGridMaxAlpha, true);
            
            // The zoom is stored before zooming out so the editor menu keeps the level it started
            // from.
            Menu_WorldEditor.Get.SavedZoomLevel = WorldView.Get.GetWorldScale();
            JSON_Tuning_WB.JSON_WorldEditor.JSON_Zoom pZoomTuning = JSONData.Get.Tuning_WB.WorldEditor.Zoom;
            float fScale = JSONData.Get.Tuning_WB.WorldView.MinWorldScale.Float;
            // Zoom and grid fade are started but not awaited, so they run alongside the HUD
            // transition.
            RALREVANEngine.Get.StartCoroutine(WorldView.Get.TrackCoroutine(WorldView.Get.SetZoomScale(fScale, pZoomTuning.Time_Move, pZoomTuning.AnimationCurve), string.Empty));

            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_TransitionTerrainGridOn(), string.Empty));

            // Only the HUD transition is awaited. The world-edit notifications and the menu
            // creation below come after it.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(HUD.Get.TransitionOff(JSONData.Get.Menus_Game.WorldEditor.HUDTransitionTime), string.Empty));

            CarManager.Get.Notify_WorldEditBegan();
            PersonManager.Get.Notify_WorldEditBegan();
            FreeParkingCarManager.Get.Notify_WorldEditBegan();
            JailbirdJakeManager.Get.Notify_WorldEditBegan();
            ProductionStructureManager.Get.Notify_WorldEditBegan();
            TutorialManager.Get.Notify_WorldEditBegan();
            ToolManager.Get.DeactivateActiveTools();

            ActionTracker.Get.TrackAction("EnterWorldEditor", 1, false);
            Menu_WorldEditor.Get.Create();
        }
        public override IEnumerator Handle_ResolvedWorld(IEnumerator corFunctionToPerform)
        {
            Menu_Loading.Get.Create();
            // The loading menu is created before the base world resolution runs.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(base.Handle_ResolvedWorld(corFunctionToPerform), string.Empty));
        }

        protected override IEnumerator Handle_Click_Visit(RALREVAN.ServerCommunication.UserId? userID)
        {
            Menu_Loading.Get.Create();
            // Tracked on GameLogic rather than on this handler, unlike the other nested coroutines
            // here.
            yield return RALREVANEngine.Get.StartCoroutine(GameLogic.Get.TrackCoroutine(base.Handle_Click_Visit(userID), string.Empty));
        }
        protected override IEnumerator Handle_Click_HUD_Visiting_Home()
        {
            Menu_Loading.Get.Create();
            yield return RALREVANEngine.Get.StartCoroutine(GameLogic.Get.TrackCoroutine(base.Handle_Click_HUD_Visiting_Home(), string.Empty));
        }
        #endregion

        #region WORKER METHODS
        private void Click_InGame_Shared()
        {
            ToolManager.Get.DeactivateActiveTools();
            Menu_Main.Get.Destroy();
        }

        private IEnumerator SeekToLocationAndClickInWorld(Vector2 vGridLocation, int iFingerID, string strSeekContext)
        {
            EventHandler.Get.Notify_ClickInWorld();
            WorldView.Get.SeekToGridLocation(vGridLocation, true, strSeekContext);

            // Delay the clicking until the seek has completed
            float fSeekTimer = 0;
            // Adds one frame's delta for each frame the view still reports seeking.
            while (true)
            {
                if (!WorldView.Get.IsSeeking())
                {
                    break;
                }
                yield return CoroutineCaches.NextFrame;
                fSeekTimer += RALREVANEngine.Get.DeltaTime;
            }
            // Also counts the frame on which the seek ended. If the view was never seeking, the
            // timer holds only this one delta.
            fSeekTimer += RALREVANEngine.Get.DeltaTime;

            float fSeekTime = JSONData.Get.Tuning_WB.WorldView.SeekContexts[strSeekContext].SeekTime;
            // Clicks only if the measured time reached the context's SeekTime. For example, with
            // SeekTime 0.5 and 0.1 per frame, a seek seen on four frames gives 0.4 plus 0.1, which
            // is 0.5, and clicks. A seek that stops earlier gives no click.
            if (Mathf.Approximately(fSeekTimer, fSeekTime)
                || fSeekTimer > fSeekTime)
            {
                // The screen position is read after the seek, so it matches where the view now
                // rests.
                Vector2 vScreenPosition = WorldView.Get.GetScreenPositionFromGridLocation(vGridLocation);
                WorldInput.Get.SimulateTouchDown(vScreenPosition, iFingerID);
                WorldInput.Get.SimulateTouchUp(vScreenPosition, iFingerID);
            }
        }

        private IEnumerator Handle_AskForHelpAttempt(Ship pShip)
        {
            string strHelpTaskID = ShipManager.Get.CreateNewHelpTaskIDForShipRepair(pShip);
            // Filled in by CreateHelpTask and then checked. The ship is marked helpable only when
            // that check passes.
            RALREVAN.ServerCommunication.GenericResponse result = new RALREVAN.ServerCommunication.GenericResponse();
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SocialHelpManager.Get.CreateHelpTask(result, strHelpTaskID.ToString(), 1000000), string.Empty));
            if (SocialHelpManager.Get.CheckHelpTaskResponse(result, false))
            {
                pShip.MarkAsHelpable(strHelpTaskID);
            }
        }

        private IEnumerator Handle_TransitionTerrainGridOn()
        {
            WorldTerrainView.Get.Show(WorldTerrainView.TerrainType.Grid);
            Progressor_0to1 pProg = new Progressor_0to1(JSONData.Get.Menus_Game.WorldEditor.TerrainGridTransitionTime);
            // The loop runs at least once, so the grid alpha is set even if the whole transition
            // time passes in the first update.
            do
            {
                pProg.Update(RALREVANEngine.Get.DeltaTime);
                // Alpha moves from TerrainGridMinAlpha to TerrainGridMaxAlpha as Progress goes
                // from 0 to 1.
                float fAlpha = Util.Math.GetInterpolatedValue(JSONData.Get.Menus_Game.WorldEditor.TerrainGridMinAlpha, JSONData.Get.Menus_Game.WorldEditor.TerrainGridMaxAlpha, pProg.Progress, true);
                WorldTerrainView.Get.SetAlpha(WorldTerrainView.TerrainType.Grid, fAlpha);
                yield return CoroutineCaches.NextFrame;
            }
            while (!pProg.Finished);
        }
        #endregion

        #region SINGLETON
        private static MenuClickHandler s_instance;
        public MenuClickHandler()
        {
            // Each new instance replaces the previous one as the one Get returns.
            s_instance = this;
        }

        public static MenuClickHandler Get
        {
            get
            {
                return s_instance;
            }
        }

        ~MenuClickHandler()
        {
            // Clears the static only if it still points at this instance, so a newer instance
            // stays reachable.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        #endregion
    }
}
