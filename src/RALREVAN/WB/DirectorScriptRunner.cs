/*
 * Extends the TK2D director script runner with this game's script commands: opening and closing
 * menus, sending and clearing actions, focusing the view, waiting for level-ups, unlocking
 * building orders early and posting local inbox messages. BuildCommandList registers the base
 * commands first, then binds each command name to a coroutine handler together with the parameter
 * names it reads. Each handler pulls its values by name through GetParameter and parses them. Most
 * handlers act and end at once. The focus commands resolve a grid position and run
 * Handle_FocusViewLocation as a tracked coroutine on the engine, waiting until it finishes, while
 * the level-up waits poll once per frame.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using RALREVAN.Util;

namespace RALREVAN.WB
{
    /// <summary>
    /// Behaves as a singleton: each constructed instance replaces the static reference that Get
    /// returns.
    /// </summary>
    public class DirectorScriptRunner : RALREVAN.TK2D.DirectorScriptRunner
    {
        //===============================================================================
        // CLASS INITIALIZATION
        //===============================================================================
        #region Class initialization
        static DirectorScriptRunner s_instance = null;
        /// <summary>
        /// Null until an instance has been constructed, and afterwards it is the most recently
        /// constructed one.
        /// </summary>
        public static DirectorScriptRunner Get { get { return DirectorScriptRunner.s_instance; } }
        #endregion

        //===============================================================================
        // CONSTRUCTION, DESTRUCTION
        //===============================================================================
        #region Construction, Destruction
        public DirectorScriptRunner() { DirectorScriptRunner.s_instance = this; }
        /// <summary>
        /// Clears the static reference only if it still points at this instance, so collecting an
        /// older instance cannot wipe out a newer one's registration.
        /// </summary>
        ~DirectorScriptRunner() { if (ReferenceEquals(DirectorScriptRunner.s_instance, this)) DirectorScriptRunner.s_instance = null; }
        #endregion

        //===============================================================================
        // NOTIFICATIONS
        //===============================================================================
        #region Notifications

        #endregion

        //===============================================================================
        // OPERATION
        //===============================================================================
        #region Operation
        protected override void BuildCommandList()
        {
            // Base commands are registered before this game's commands.
            base.BuildCommandList();

            // After the handler and the boolean flag come the parameter names that the handler
            // later reads by name. The flag is true only for the three focus commands and the two
            // level-up waits, whose handlers span frames or wait on a nested coroutine.
            RegisterCommand("OpenMenu", RunDirectorCommand_OpenMenu, false,
                "Menu");
            RegisterCommand("CloseMenu", RunDirectorCommand_CloseMenu, false,
                "Menu");
            RegisterCommand("SendAction", RunDirectorCommand_SendAction, false,
                "Action");

            RegisterCommand("FocusViewOnSpecificGridLocation", RunDirectorCommand_FocusViewOnSpecificGridLocation, true,
                "GridLocation", "SeekContext", "WaitForSettle", "QuitOnSkipFlag");
            RegisterCommand("FocusViewOnSpecialLocation", RunDirectorCommand_FocusViewOnSpecialLocation, true,
                "SpecialLocation", "SeekContext", "WaitForSettle", "ZoomLevel", "QuitOnSkipFlag");
            RegisterCommand("FocusViewOnWorldObject", RunDirectorCommand_FocusViewOnWorldObject, true,
                "WorldObjectID", "InstanceID", "SeekContext", "OffsetGridKey", "WaitForSettle", "ZoomLevel", "QuitOnSkipFlag",
                "AvoidUI", // center the view on a World Object, but in a space that isn't blocked by anything else on screen (such as the Upgrade Panel)
                "UseHitDetectionCenter"); // center over the world object's hit detection points

            RegisterCommand("ClearActions", RunDirectorCommand_ClearActions, false,
                "Actions");

            RegisterCommand("WaitForLevelUp", RunDirectorCommand_WaitForLevelUp, true, "Level");
            // Takes no parameters, because it waits only for pending level-up presentation and not
            // for a particular level.
            RegisterCommand("WaitForAnyLevelUp", RunDirectorCommand_WaitForAnyLevelUp, true);

            RegisterCommand("UnlockBuildingOrderTypeEarly", RunDirectorCommand_UnlockBuildingOrderTypeEarly, false, "TypeID", "WorldObjectID", "InstanceID");
            RegisterCommand("SendLocalInboxMessage", RunDirectorCommand_SendLocalInboxMessage, false, "SpecialSenderID", "MessageContext", "ResourceString");
        }

        /// <summary>
        /// Returns true when the menu name is recognised. "QuestDetails" counts as recognised but
        /// creates nothing, and "Inbox" is not handled here, so it returns false.
        /// </summary>
        protected virtual bool OpenMenu(string strMenu)
        {
            switch (strMenu)
            {
                case "Quests": Menu_Quests.Get.Create(); return true;
                case "QuestDetails": return true;
                case "ChangeName": Menu_ChangeName.Get.Create(true); return true;
                default: return false;
            }
        }

        /// <summary>
        /// Accepts "Inbox", which OpenMenu does not, plus "QuestDetails", which it destroys. Any
        /// other name returns false and nothing is closed.
        /// </summary>
        protected virtual bool CloseMenu(string strMenu)
        {
            switch (strMenu)
            {
                case "Quests": Menu_Quests.Get.Destroy(); return true;
                case "QuestDetails": Menu_QuestDetails.Get.Destroy(); return true;
                case "Inbox": Menu_Inbox.Get.Destroy(); return true;
                default: return false;
            }
        }

        protected Vector2 GetGridPosition(string strGridKey)
        {
            // A null key or "NONE" gives a zero offset without touching tuning data; any other key
            // is looked up in the director-script GridPositions tuning table.
            return (strGridKey == null || strGridKey == "NONE") ? Vector2.zero : JSONData.Get.Tuning_WB.DirectorScript.GridPositions.TryGetValueOrReturnDefault(strGridKey).V2;
        }

        /// <summary>
        /// The default body ends immediately and moves nothing. vScreenRatio stays null unless a
        /// caller asks for a specific on-screen placement, which only FocusViewOnWorldObject does.
        /// </summary>
        protected virtual IEnumerator Handle_FocusViewLocation(Vector2 vGridLocation, string strSeekContext, bool bWaitForSettle, float fZoomLevel, bool bQuitOnSkipFlag, System.Nullable<Vector2> vScreenRatio = null)
        { yield break; }

        /// <summary>
        /// Meets the base hook by raising the same notification that a click in the world raises.
        /// </summary>
        protected override void CloseMenusForCharacterShow()
        { EventHandler.Get.Notify_ClickInWorld(); }

        protected override string CustomizeText(string strText)
        {
            strText = base.CustomizeText(strText);
            // Base substitutions run first, then every <WORLDNAME> token becomes the current world
            // name.
            return strText.Replace("<WORLDNAME>", IdentityManager.Get.WorldName);
        }

        protected virtual WorldObject GetWorldObject(string strWorldObjectID, int iInstanceID)
        { return WorldObjectOrganizer.Get.GetWorldObjectWithIDAndInstance(strWorldObjectID, iInstanceID); }
        #endregion

        //===============================================================================
        // COMMAND PROCESSING
        //===============================================================================
        #region Director Commands
        IEnumerator RunDirectorCommand_SendAction(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strAction = GetParameter(parameters, "Action", strFileAndScript);

            // Raises the action with a fixed count of 1 and the flag false.
            EventHandler.Get.Notify_ActionOccurred(strAction, 1, false);
            yield break;
        }

        IEnumerator RunDirectorCommand_OpenMenu(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strMenu = GetParameter(parameters, "Menu", strFileAndScript);

            bool bSuccess = OpenMenu(strMenu);
            yield break;
        }

        IEnumerator RunDirectorCommand_CloseMenu(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strMenu = GetParameter(parameters, "Menu", strFileAndScript);

            bool bSuccess = CloseMenu(strMenu);
            yield break;
        }

        IEnumerator RunDirectorCommand_FocusViewOnSpecialLocation(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strSpecialLocation = GetParameter(parameters, "SpecialLocation", strFileAndScript);
            string strSeekContext = GetParameter(parameters, "SeekContext", strFileAndScript);
            // WaitForSettle is required: bool.Parse throws if it is missing or is not
            // "true"/"false". QuitOnSkipFlag is optional, and a missing or empty value means
            // false.
            bool bWaitForSettle = bool.Parse(GetParameter(parameters, "WaitForSettle", strFileAndScript));

            string strQuitOnSkipFlag = GetParameter(parameters, "QuitOnSkipFlag", strFileAndScript);
            bool bQuitOnSkipFlag = string.IsNullOrEmpty(strQuitOnSkipFlag) ? false : bool.Parse(strQuitOnSkipFlag);

            string strZoomLevel = GetParameter(parameters, "ZoomLevel", strFileAndScript);
            // Only a missing ZoomLevel defaults to 0; an empty string still reaches float.Parse
            // and throws.
            float fZoomLevel = strZoomLevel == null ? 0 : float.Parse(strZoomLevel);

            // Resolves the named special location to an integer grid cell, which is then widened
            // to a Vector2 for the shared focus routine.
            Vector2i vGridLocation = WorldMap.Get.GetSpecialGridLocation(strSpecialLocation);
            // Runs the focus routine through TrackCoroutine on the engine's coroutine host;
            // yielding on it keeps this command running until the focus routine ends.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_FocusViewLocation(vGridLocation.ToV2(), strSeekContext, bWaitForSettle, fZoomLevel, bQuitOnSkipFlag), ""));
        }

        IEnumerator RunDirectorCommand_FocusViewOnSpecificGridLocation(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strGridLocation = GetParameter(parameters, "GridLocation", strFileAndScript);
            string strSeekContext = GetParameter(parameters, "SeekContext", strFileAndScript);
            bool bWaitForSettle = bool.Parse(GetParameter(parameters, "WaitForSettle", strFileAndScript));

            string strQuitOnSkipFlag = GetParameter(parameters, "QuitOnSkipFlag", strFileAndScript);
            bool bQuitOnSkipFlag = string.IsNullOrEmpty(strQuitOnSkipFlag) ? false : bool.Parse(strQuitOnSkipFlag);

            string strZoomLevel = GetParameter(parameters, "ZoomLevel", strFileAndScript);
            float fZoomLevel = strZoomLevel == null ? 0 : float.Parse(strZoomLevel);

            // The first two entries of the split GridLocation text become x and y, so entries that
            // split into "12" and "7" give (12, 7). Fewer than two entries throws.
            string[] aryGridLocation = Text.GetStringArray(strGridLocation);
            Vector2 vGridLocation = new Vector2(float.Parse(aryGridLocation[0]), float.Parse(aryGridLocation[1]));
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_FocusViewLocation(vGridLocation, strSeekContext, bWaitForSettle, fZoomLevel, bQuitOnSkipFlag), ""));
        }

        /// <summary>
        /// By default this is half the full-screen height, so AvoidUI centres the view vertically
        /// unless an override supplies another height.
        /// </summary>
        protected virtual float GetPositionY_CenterOfScreenNotObscuredByUI()
        { return 0.5f * JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen.V2.y; }

        IEnumerator RunDirectorCommand_FocusViewOnWorldObject(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strWorldObjectID = GetParameter(parameters, "WorldObjectID", strFileAndScript);
            // InstanceID is required and must parse as an integer.
            int iInstanceID = int.Parse(GetParameter(parameters, "InstanceID", strFileAndScript));
            string strSeekContext = GetParameter(parameters, "SeekContext", strFileAndScript);
            string strOffsetGridKey = GetParameter(parameters, "OffsetGridKey", strFileAndScript);
            bool bWaitForSettle = bool.Parse(GetParameter(parameters, "WaitForSettle", strFileAndScript));

            string strQuitOnSkipFlag = GetParameter(parameters, "QuitOnSkipFlag", strFileAndScript);
            bool bQuitOnSkipFlag = string.IsNullOrEmpty(strQuitOnSkipFlag) ? false : bool.Parse(strQuitOnSkipFlag);

            string strZoomLevel = GetParameter(parameters, "ZoomLevel", strFileAndScript);
            float fZoomLevel = strZoomLevel == null ? 0 : float.Parse(strZoomLevel);

            string strAvoidUI = GetParameter(parameters, "AvoidUI", strFileAndScript);
            // AvoidUI and UseHitDetectionCenter default to false only when absent; an empty string
            // would still reach bool.Parse and throw.
            bool bAvoidUI = (strAvoidUI != null) ? bool.Parse(strAvoidUI) : false;

            string strUseHitDetectionCenter = GetParameter(parameters, "UseHitDetectionCenter", strFileAndScript);
            bool bUseHitDetectionCenter = (strUseHitDetectionCenter != null) ? bool.Parse(strUseHitDetectionCenter) : false;

            System.Nullable<Vector2> vScreenRatio = null;
            // The ratio gives the target screen point as a fraction of screen size. For example, a
            // full height of 1136 and a clear-centre height of 700 give (0.5, about 0.616). With
            // the default height it is (0.5, 0.5).
            if (bAvoidUI)
            {
                float fPositionY_InWorldFocus = GetPositionY_CenterOfScreenNotObscuredByUI();
                vScreenRatio = new Vector2(0.5f, fPositionY_InWorldFocus / JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen.V2.y);
            }

            // If no object matches the ID and instance, the later use of pWorldObject throws.
            WorldObject pWorldObject = GetWorldObject(strWorldObjectID, iInstanceID);

            Vector2 vGridCenterOfHitDetection = Vector2.zero;
            if (bUseHitDetectionCenter)
            {
                // The three maxima start from the footprint's far corners: (x, y) gives the
                // largest x+y, (x, 0) the largest x−y, and (0, y) the largest y−x. Touch points
                // can only push them further out.
                Vector2i vSize = pWorldObject.GetCurrentSize();
                int iSum_Max = vSize.x + vSize.y;
                int iXMinusY_Max = vSize.x;
                int iYMinusX_Max = vSize.y;

                // The touch points depend on the object's base spec, art spec and current art
                // phase, so the centre can shift as the object's art changes.
                Vector2i[] ary_vTouchDetectionPoints = WorldObjectManager.Get.GetTouchDetectionListForObject(pWorldObject.BaseSpec, pWorldObject.GetArtSpec(), pWorldObject.GetCurrentArtPhase());
                foreach(Vector2i vPoint in ary_vTouchDetectionPoints)
                {
                    int iSum = vPoint.x + vPoint.y;
                    int iXMinusY = vPoint.x - vPoint.y;
                    int iYMinusX = vPoint.y - vPoint.x;

                    iSum_Max = Mathf.Max(iSum_Max, iSum);
                    iXMinusY_Max = Mathf.Max(iXMinusY_Max, iXMinusY);
                    iYMinusX_Max = Mathf.Max(iYMinusX_Max, iYMinusX);
                }

                // Worked example: a 3x1 footprint with no touch points beyond it gives iSum_Max 4
                // and fSum_Average 0.5 × 5.5 = 2.75, so the diagonal centre is (1.375, 1.375).
                // Then fDiff = 3 − 1 = 2 shifts it by (0.5, −0.5) to (1.875, 0.875).
                float fSum_Average = 0.5f * (iSum_Max + 1.5f); // 1.5f accounts for the fact that the stuff sticks out relative to its origin along the forward and right directions
                vGridCenterOfHitDetection = new Vector2(0.5f * fSum_Average, 0.5f * fSum_Average); // same calculation as diagonal; a building filtering up N increments in x has the same bounds as filtering down N in y

                // now, adjust for the x-y difference; is it more left-aligned or right-aligned?
                float fDiff = (iXMinusY_Max - iYMinusX_Max);
                vGridCenterOfHitDetection += new Vector2(0.25f * fDiff, -0.25f * fDiff);
            }

            // The focus point is the object's grid origin, plus the tuning offset (zero for a
            // missing key or "NONE"), plus the hit-detection centre (zero unless requested).
            Vector2 vGridLocation = pWorldObject.GridLocation.ToV2() + GetGridPosition(strOffsetGridKey) + vGridCenterOfHitDetection;

            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_FocusViewLocation(vGridLocation, strSeekContext, bWaitForSettle, fZoomLevel, bQuitOnSkipFlag, vScreenRatio), ""));
        }

        IEnumerator RunDirectorCommand_ClearActions(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strActions = GetParameter(parameters, "Actions", strFileAndScript);
            // Actions is a comma-separated list whose tokens are trimmed before clearing. A
            // missing value throws on Split, and a trailing comma passes an empty name.
            string[] ary_strActionTokens = strActions.Split(',');
            foreach (string strCurAction in ary_strActionTokens)
            {
                ActionTracker_WB.Get.ClearAction(strCurAction.Trim());
            }

            yield break;
        }

        IEnumerator RunDirectorCommand_WaitForLevelUp(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            int iLevel = int.Parse(GetParameter(parameters, "Level", strFileAndScript));
            // Keeps polling each frame until the xp level reaches the target and no level-up is
            // queued or on screen, so the script resumes only after the presentation has finished.
            while(LevelManager.Get.GetLevel("xp", false) < iLevel || LevelUpManager.Get.HasQueuedLevelUp() || LevelUpManager.Get.IsPresenting())
            {
                yield return CoroutineCaches.NextFrame;
            }
        }

        IEnumerator RunDirectorCommand_WaitForAnyLevelUp(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            // If nothing is queued or presenting, the loop never runs and the command ends on its
            // first step.
            while(LevelUpManager.Get.HasQueuedLevelUp() || LevelUpManager.Get.IsPresenting())
            {
                yield return CoroutineCaches.NextFrame;
            }
        }

        IEnumerator RunDirectorCommand_UnlockBuildingOrderTypeEarly(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strTypeID = GetParameter(parameters, "TypeID", strFileAndScript);
            string strWorldObjectID = GetParameter(parameters, "WorldObjectID", strFileAndScript);
            int iInstanceID = int.Parse(GetParameter(parameters, "InstanceID", strFileAndScript));
            // The building order type is unlocked in the context of the given world object and
            // instance.
            BuildingOrderManager.Get.UnlockOrderTypeEarly(strTypeID, strWorldObjectID, iInstanceID);

            yield break;
        }

        IEnumerator RunDirectorCommand_SendLocalInboxMessage(Dictionary<byte, string> parameters, string strFileAndScript)
        {
            string strSpecialSenderID = GetParameter(parameters, "SpecialSenderID", strFileAndScript);
            string strMessageContext = GetParameter(parameters, "MessageContext", strFileAndScript);
            string strResourceString = GetParameter(parameters, "ResourceString", strFileAndScript);

            // The message data carries only the context and the resource string. Sending priority
            // comes from the context's settings, and the sender ID is resolved from the special
            // sender name.
            SocialMessage.MessageData pMessageData = new SocialMessage.MessageData();
            pMessageData.MessageContext = strMessageContext;
            pMessageData.ResourceString = strResourceString;
            SocialMessage pMessage = new SocialMessage(pMessageData,SocialMessageManager.Get.GetMessageContext(pMessageData).PriorityWhenSending, SocialMessageManager.Get.GetSenderIdForSpecialSender(strSpecialSenderID));

            // The message is added to the local inbox only.
            SocialMessageManager.Get.AddMessageLocally(pMessage);

            yield break;
        }
        #endregion
    }
}
