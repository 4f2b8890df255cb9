/*
 * Keeps one social help request per building for a building order's resource, and keeps that
 * record in step with the social help service and the save game. Create, complete and cancel run
 * as coroutines that call SocialHelpManager. Create and complete change the map only when the
 * response check passes, while cancel removes the record whatever the result. The TryHandle
 * hook-ins apply the same changes when a help task ID string arrives from elsewhere, parsing it
 * back into a BuildingInfo. Every change calls RequestSave, and outside lean mode the map is
 * written into and rebuilt from a protobuf blob in MiscContextData. Query methods let order UI
 * subtract helped resources, show the requested resource and decide whether the viewer may help.
 */
using Google.Protobuf;
using static RALREVAN.ServerCommunication;
using RALREVAN.TK2D;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.WB
{
   public class BuildingOrderHelpManager : GameComponent, ISocialHelpSystem
   {
      // Implementation:

      private class BuildingInfo
      {
         /// <summary>
         /// Always equal to the dictionary key this record is stored under, since every insert uses
         /// this field as the key.
         /// </summary>
         public int UniqueInstanceID;
         public int OrderID;
         /// <summary>
         /// Becomes the fourth colon-separated piece of the help task ID, so a resource code
         /// holding ':' would shift the pieces on parsing.
         /// </summary>
         public string ResourceRequested;
         public long ResourceCountRequested;
         /// <summary>
         /// Set by a local successful completion or by an incoming completion; once true,
         /// IsBuildingHelpable returns false and the resource queries treat the order as helped.
         /// </summary>
         public bool Completed;
         /// <summary>
         /// Set only by TryHandleCanceledHelpTask; like Completed it locks the building out of
         /// IsBuildingHelpable.
         /// </summary>
         public bool Canceled;
         /// <summary>
         /// Stays null until TryHandleCompletedHelpTask records a helper;
         /// CompleteHelpTaskForBuilding does not set it, and SendThankYouNote skips sending when it
         /// is null.
         /// </summary>
         public UserId? HelperID;
         public string HelperWorldName;
         /// <summary>
         /// While false on a completed record, a help-received bubble is shown; SendThankYouNote
         /// sets it.
         /// </summary>
         public bool ThankYouSent;

         public BuildingInfo(int iUniqueInstanceID, int iOrderID, string strResourceRequested, long iResourceCountRequested)
         {
            UniqueInstanceID = iUniqueInstanceID;
            OrderID = iOrderID;
            ResourceRequested = strResourceRequested;
            ResourceCountRequested = iResourceCountRequested;
         }

         /// <summary>
         /// Joins five pieces with ':' in a fixed order that TryParseHelpTaskID and
         /// TryConvertHelpTaskIDToDetails read back by index, e.g. instance 7, order 3, resource
         /// "Wood", count 20 gives "BuildingOrder:7:3:Wood:20".
         /// </summary>
         public string GenerateHelpTaskID()
         {
            return HelpContextID.BuildingOrder.ToString() + ":" + UniqueInstanceID.ToString() + ":" + OrderID.ToString() + ":" + ResourceRequested + ":" + ResourceCountRequested.ToString();
         }

         /// <summary>
         /// Returns null when the first piece is not the BuildingOrder context name, so IDs from
         /// other help contexts are declined. The result carries only the parsed identity with
         /// every flag at default, so most callers use it just to find the stored record by
         /// instance ID.
         /// </summary>
         public static BuildingInfo TryParseHelpTaskID(string strHelpTaskID)
         {
            string[] pieces = strHelpTaskID.Split(':');
            if (pieces.Length > 0 && pieces[0] == HelpContextID.BuildingOrder.ToString())
            {
               return new BuildingInfo(int.Parse(pieces[1]), int.Parse(pieces[2]), pieces[3], int.Parse(pieces[4]));
            }

            return null;
         }
      }

      /// <summary>
      /// Reports the outcome of CompleteHelpTaskForBuilding through a caller-owned Response object,
      /// since a coroutine cannot return a value.
      /// </summary>
      public enum ResponseCode
      {
         Success = 0,
         Failure = 1
      }

      public class Response
      {
         public ResponseCode ResponseCode;

         public Response()
         {
         }
      }

      // Data:

      private static BuildingOrderHelpManager s_instance;

      /// <summary>
      /// Holds at most one record per building; creating a new request for the same building
      /// replaces the old one.
      /// </summary>
      private Dictionary<int, BuildingInfo> m_dct_iUniqueInstanceID_to_pBuildingInfo = new Dictionary<int, BuildingInfo>(); // unique instance ID to info

      // Public:

      public BuildingOrderHelpManager()
      {
         // The latest constructed instance becomes the one returned by Get; the finalizer clears
         // it only when that instance is finalized.
         s_instance = this;
      }

      public static BuildingOrderHelpManager Get
      {
         get { return s_instance; }
      }

      ~BuildingOrderHelpManager()
      {
         if (ReferenceEquals(s_instance, this)) s_instance = null;
      }

      /// <summary>
      /// Keys and records are written as two parallel repeated lists in the same iteration order,
      /// which ReadFromRestoreCode pairs back by index. pMessage is expected to be a
      /// MiscContextData.
      /// </summary>
      public void WriteToRestoreCode(IMessage pMessage, int iMode)
      {
         if (iMode == (int)RestoreCodeMode.Lean)
         {
            // there isn't anything to write on a restore code since it only matters for the logged in user
            return;
         }
         MiscContextData pMiscContextData = pMessage as MiscContextData;

         BuildingOrderHelpManager_WorldBuilderData pSaveData = new BuildingOrderHelpManager_WorldBuilderData();

         foreach (KeyValuePair<int, BuildingInfo> kvp in m_dct_iUniqueInstanceID_to_pBuildingInfo)
         {
            int iKey = kvp.Key;
            BuildingInfo pInfo = kvp.Value;

            BuildingOrderHelpManager_BuildingData bd = new BuildingOrderHelpManager_BuildingData();
            bd.UniqueInstanceID = pInfo.UniqueInstanceID;
            bd.OrderID = pInfo.OrderID;
            bd.ResourceRequested = pInfo.ResourceRequested;
            bd.ResourceCountRequested = pInfo.ResourceCountRequested;
            bd.Completed = pInfo.Completed;
            bd.Canceled = pInfo.Canceled;
            // A record without a helper leaves HelperID at its protobuf default, which
            // ReadFromRestoreCode filters out with UserId.IsValid.
            if(pInfo.HelperID.HasValue)
            {
               bd.HelperID = pInfo.HelperID.Value.ToProto().UserId;
            }
            // Google.Protobuf string fields reject null, so a missing world name is stored as an
            // empty string and turned back into null on read.
            bd.HelperWorldName = pInfo.HelperWorldName ?? string.Empty;
            bd.ThankYouSent = pInfo.ThankYouSent;

            pSaveData.KeyBuildingInstanceID.Add(iKey);
            pSaveData.ValueBuildingData.Add(bd);
         }

         pMiscContextData.BuildingOrderHelpManagerData = pSaveData.ToByteString();
      }

      /// <summary>
      /// Rebuilds the whole map from the saved blob, undoing each conversion WriteToRestoreCode
      /// made.
      /// </summary>
      public void ReadFromRestoreCode(IMessage pMessage, int iMode)
      {
         if (iMode == (int)RestoreCodeMode.Lean)
         {
            // there isn't anything to read on a restore code since it only matters for the logged in user
            return;
         }

         // Cleared first so a restore replaces the current records instead of merging with them.
         m_dct_iUniqueInstanceID_to_pBuildingInfo.Clear();

         MiscContextData pMiscContextData = pMessage as MiscContextData;

         BuildingOrderHelpManager_WorldBuilderData newData = new BuildingOrderHelpManager_WorldBuilderData();
         newData.MergeFrom(pMiscContextData.BuildingOrderHelpManagerData);

         // Assumes both lists have the same length, as WriteToRestoreCode writes them in pairs.
         for (int i = 0; i < newData.KeyBuildingInstanceID.Count; i++)
         {
            BuildingOrderHelpManager_BuildingData bd = newData.ValueBuildingData[i];

            BuildingInfo pInfo = new BuildingInfo(bd.UniqueInstanceID, bd.OrderID, bd.ResourceRequested, bd.ResourceCountRequested);
            pInfo.Completed = bd.Completed;
            pInfo.Canceled = bd.Canceled;
            if (UserId.IsValid(bd.HelperID))
            {
               pInfo.HelperID = new UserId(bd.HelperID);
            }
            pInfo.HelperWorldName = (bd.HelperWorldName != string.Empty) ? bd.HelperWorldName : null;
            pInfo.ThankYouSent = bd.ThankYouSent;

            // Dictionary.Add throws if the same key appears twice in the saved data.
            m_dct_iUniqueInstanceID_to_pBuildingInfo.Add(newData.KeyBuildingInstanceID[i], pInfo);
         }
      }

      public void Shutdown()
      {

      }

      /// <summary>
      /// Run once when the world view is built. A bubble appears only when the building still
      /// exists, is still on the recorded order, the help is completed and no thank-you has been
      /// sent. A building that has moved on to another order gets none.
      /// </summary>
      public void CreateBubblesForExistingCompletedHelpTasks()
      {
         // because we don't store on a per-building basis, we just need to do this at WorldView creation time

         foreach (KeyValuePair<int, BuildingInfo> kvp in m_dct_iUniqueInstanceID_to_pBuildingInfo)
         {
            BuildingObject pBuilding = WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID(kvp.Key) as BuildingObject;
            if (pBuilding != null && pBuilding.GetOrderID() == kvp.Value.OrderID && kvp.Value.Completed && !kvp.Value.ThankYouSent)
            {
               pBuilding.CreateHelpReceivedBubble_Order();
            }
         }
      }

      // Response tracking:

      public IEnumerator CreateHelpTaskForBuilding(BuildingObject pBuilding, int iOrderID, string strResourceCode, long iResourceCount, Action pCallbackIfHelpTaskCreationSuccessful)
      {
         // The record is built before the server call, but it is stored only if the response check
         // passes; otherwise the building keeps whatever record it had.
         BuildingInfo pInfo = new BuildingInfo(pBuilding.UniqueInstanceID, iOrderID, strResourceCode, iResourceCount);
         string strHelpTaskID = pInfo.GenerateHelpTaskID();

         GenericResponse result = new GenericResponse();
         // Yielding on the started coroutine pauses this one until the server call has filled
         // result.
         yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SocialHelpManager.Get.CreateHelpTask(result, strHelpTaskID, (int)HelpContextID.BuildingOrder), string.Empty));

         // here we don't TryHandleCreatedHelpTask because that is for both it needs to be done on accepted and it doesn't relies on confirmation
         // so we are going to account for the possibility we still get a websocket that comes in even though we confirmation fails
         if (SocialHelpManager.Get.CheckHelpTaskResponse(result))
         {
            // Indexer assignment replaces any earlier record for this building rather than
            // throwing as Add would.
            m_dct_iUniqueInstanceID_to_pBuildingInfo[pInfo.UniqueInstanceID] = pInfo;
            RequestSave();

            if (pCallbackIfHelpTaskCreationSuccessful != null)
            {
               // The callback runs only after the record is stored and a save requested, so it can
               // rely on the query methods seeing the new request.
               pCallbackIfHelpTaskCreationSuccessful();
            }
         }
      }

      public IEnumerator CompleteHelpTaskForBuilding(BuildingObject pBuilding, Response pResponse)
      {
         // Set to Failure up front so every path that does not reach the success branch, including
         // a building with no record, reports failure.
         pResponse.ResponseCode = ResponseCode.Failure;

         BuildingInfo pInfo = m_dct_iUniqueInstanceID_to_pBuildingInfo.TryGetValueOrReturnDefault(pBuilding.UniqueInstanceID);
         if (pInfo != null)
         {
            GenericResponse result = new GenericResponse();
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SocialHelpManager.Get.CompleteHelpTask(result, pInfo.GenerateHelpTaskID(), (int)HelpContextID.BuildingOrder), string.Empty));

            // here we don't TryHandleHelpTaskCompleted because that is for both and it requires confirmation
            // so we are going to account for it ourselves
            if (SocialHelpManager.Get.CheckHelpTaskResponse(result))
            {
               // HelperID is not set here, so a later SendThankYouNote will mark the thank-you as
               // sent without messaging anyone.
               pInfo.Completed = true;

               RequestSave();
               pResponse.ResponseCode = ResponseCode.Success;
            }
         }
      }

      public IEnumerator CancelAndDeleteHelpTaskForBuilding(BuildingObject pBuilding)
      {
         // A building with no record makes this coroutine end at once with no server call and no
         // save.
         BuildingInfo pInfo = m_dct_iUniqueInstanceID_to_pBuildingInfo.TryGetValueOrReturnDefault(pBuilding.UniqueInstanceID);
         if (pInfo != null)
         {
            GenericResponse result = new GenericResponse();
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SocialHelpManager.Get.CancelHelpTask(result, pInfo.GenerateHelpTaskID()), string.Empty));

            if (SocialHelpManager.Get.CheckHelpTaskResponse(result, true)) // we don't care if it fails because the help request is probably already deleted so just remove it not matter what
            {
               // nothing to do
            }

            // Removal and save happen whatever the server result, so the local record is gone even
            // if the cancel request failed.
            m_dct_iUniqueInstanceID_to_pBuildingInfo.Remove(pBuilding.UniqueInstanceID);
            RequestSave();
         }
      }
      
      // SocialHelpManager hook-ins:

      public bool TryHandleCreatedHelpTask(string strHelpTaskID)
      {
         // Returns true for any ID in this context, claiming it for this manager. The stored
         // record is replaced by the parsed one with all flags reset, e.g. a Completed record for
         // the same building becomes uncompleted.
         BuildingInfo pInfo = BuildingInfo.TryParseHelpTaskID(strHelpTaskID);
         if (pInfo != null)
         {
            m_dct_iUniqueInstanceID_to_pBuildingInfo[pInfo.UniqueInstanceID] = pInfo;
            RequestSave();
            return true;
         }

         return false;
      }

      /// <summary>
      /// Returns true whenever the ID parses as a building order, even when no record or building
      /// object matches, so the ID counts as handled here either way.
      /// </summary>
      public bool TryHandleCompletedHelpTask(string strHelpTaskID, UserId pHelperID, string strWorldName)
      {
         BuildingInfo pInfo = BuildingInfo.TryParseHelpTaskID(strHelpTaskID);
         if (pInfo != null)
         {
            pInfo = m_dct_iUniqueInstanceID_to_pBuildingInfo.TryGetValueOrReturnDefault(pInfo.UniqueInstanceID);
            if (pInfo != null)
            {
               BuildingObject pBuilding = WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID(pInfo.UniqueInstanceID) as BuildingObject;
               if (pBuilding != null)
               {
                  // In the home world the completion applies only while the building is still on
                  // the recorded order; when visiting, any building with a record accepts it.
                  if (!GameLogic.Get.IsInHomeWorld() || pBuilding.GetOrderID() == pInfo.OrderID)
                  {
                     // Guards against a repeated completion, so the first helper's ID and world
                     // name are kept and the save and bubble are not repeated.
                     if (!pInfo.Completed)
                     {
                        pInfo.Completed = true;
                        pInfo.HelperID = pHelperID;
                        pInfo.HelperWorldName = strWorldName;
                        RequestSave();

                        CloseContextMenuIfNeeded(pBuilding);

                        if (GameLogic.Get.IsInHomeWorld())
                        {
                           if (!pInfo.ThankYouSent)
                           {
                              pBuilding.CreateHelpReceivedBubble_Order();
                           }
                        }
                     }

                     // A visitor sees the floating text even when the record was already
                     // completed, telling them someone else finished the order.
                     if (!GameLogic.Get.IsInHomeWorld())
                     {
                        string strText = Extensions_String.LocalizeKey("SocialHelp_BuildingOrder_SomeoneElseCompleted");
                        if (pInfo.HelperWorldName != null)
                        {
                           // The placeholder stays in the text when no world name is known.
                           strText = strText.Replace("<WORLDNAME>", pInfo.HelperWorldName);
                        }

                        FloatingTextPresentationManager.Get.PresentText("OrderHelpCompletedOrCanceled", strText, "OrderHelpCompletedOrCanceled", WorldView.Get.FloatingWorldTextRoot,
                           GetPositionForFloatingText(pBuilding), SpriteDepths.Get.InGame_FloatingTextMinDepth);
                     }
                  }
               }
            }

            return true;
         }

         return false;
      }

      /// <summary>
      /// Returns true for every ID in this context, but marks the record canceled only when both
      /// the record and the building object exist.
      /// </summary>
      public bool TryHandleCanceledHelpTask(string strHelpTaskID)
      {
         BuildingInfo pInfo = BuildingInfo.TryParseHelpTaskID(strHelpTaskID);
         if (pInfo != null)
         {
            pInfo = m_dct_iUniqueInstanceID_to_pBuildingInfo.TryGetValueOrReturnDefault(pInfo.UniqueInstanceID);
            if (pInfo != null)
            {
               BuildingObject pBuilding = WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID(pInfo.UniqueInstanceID) as BuildingObject;
               if (pBuilding != null)
               {
                  pInfo.Canceled = true;
                  RequestSave();

                  CloseContextMenuIfNeeded(pBuilding);

                  // Only visitors get the floating notice; in the home world the cancel just locks
                  // out help and closes any open menu for the building.
                  if (!GameLogic.Get.IsInHomeWorld())
                  {
                     string strText = Extensions_String.LocalizeKey("SocialHelp_BuildingOrder_HelpeeCanceled");

                     FloatingTextPresentationManager.Get.PresentText("OrderHelpCompletedOrCanceled", strText, "OrderHelpCompletedOrCanceled", WorldView.Get.FloatingWorldTextRoot,
                        GetPositionForFloatingText(pBuilding), SpriteDepths.Get.InGame_FloatingTextMinDepth);
                  }
               }
            }

            return true;
         }

         return false;
      }

      /// <summary>
      /// The level gate applies only when visiting another world, and the home world skips it.
      /// Requires UserIDOfCurrentWorld to have a value once a record exists, because .Value is read
      /// there.
      /// </summary>
      public bool IsBuildingHelpable(BuildingObject pBuilding)
      {
         if(!GameLogic.Get.IsInHomeWorld())
         {
            int iHelpingLevelRequired = SocialHelpManager.Get.GetUnlockLevel_ToHelp((int)HelpContextID.BuildingOrder);
            int iCurrentLevel = LevelManager.Get.GetLevel("xp", true);
            if (iCurrentLevel < iHelpingLevelRequired)
            {
               return false;
            }
         }

         BuildingInfo pInfo = m_dct_iUniqueInstanceID_to_pBuildingInfo.TryGetValueOrReturnDefault(pBuilding.UniqueInstanceID);
         // A building with no open request, or one already completed or canceled, cannot be
         // helped.
         if (pInfo == null || pInfo.Completed || pInfo.Canceled) // already locked out
         {
            return false;
         }
         else if (!SocialHelpManager.Get.CanHelpWorld(GameLogic.Get.UserIDOfCurrentWorld.Value, (int)HelpContextID.BuildingOrder))
         {
            return false;
         }

         return true;
      }

      /// <summary>
      /// Copies the order before subtracting, so the caller's collection is never changed; without
      /// a completed record the same instance is returned. E.g. an order of 800 gold with 500
      /// helped yields 300.
      /// </summary>
      public ResourceCollection GetOrderMinusHelpedResources(ResourceCollection pOrder, BuildingObject pBuilding)
      {
         BuildingInfo pInfo = m_dct_iUniqueInstanceID_to_pBuildingInfo.TryGetValueOrReturnDefault(pBuilding.UniqueInstanceID);
         if (pInfo != null && pInfo.Completed)
         {
            pOrder = new ResourceCollection(pOrder);
            pOrder.SubtractResourceCount(pInfo.ResourceRequested, pInfo.ResourceCountRequested);
         }
         return pOrder;
      }

      /// <summary>
      /// Copies the current resources and sets the requested resource to the absolute requested
      /// count, replacing whatever the player holds of it. E.g. 120 held and 500 requested gives
      /// 500, and a stored -500 also gives 500.
      /// </summary>
      public ResourceCollection GetCurrentResourcesWithHelpedResources(ResourceCollection pCurrentResources, BuildingObject pBuilding)
      {
         BuildingInfo pInfo = m_dct_iUniqueInstanceID_to_pBuildingInfo.TryGetValueOrReturnDefault(pBuilding.UniqueInstanceID);
         if (pInfo != null && pInfo.Completed)
         {
            pCurrentResources = new ResourceCollection(pCurrentResources);
            pCurrentResources.SetResourceCount(pInfo.ResourceRequested, Math.Abs(pInfo.ResourceCountRequested));
         }
         return pCurrentResources;
      }

      /// <summary>
      /// Returns null rather than an empty collection when the building has no record.
      /// </summary>
      public ResourceCollection GetRequestedResources(BuildingObject pBuilding)
      {
         BuildingInfo pInfo = m_dct_iUniqueInstanceID_to_pBuildingInfo.TryGetValueOrReturnDefault(pBuilding.UniqueInstanceID);
         if (pInfo != null)
         {
            return new ResourceCollection(pInfo.ResourceRequested, pInfo.ResourceCountRequested);
         }

         return null;
      }

      /// <summary>
      /// bHelped is always assigned, false when there is no record, so callers can read it without
      /// checking the return value first.
      /// </summary>
      public string GetRequestedResource(BuildingObject pBuilding, out bool bHelped)
      {
         BuildingInfo pInfo = m_dct_iUniqueInstanceID_to_pBuildingInfo.TryGetValueOrReturnDefault(pBuilding.UniqueInstanceID);
         if (pInfo != null)
         {
            bHelped = pInfo.Completed;
            return pInfo.ResourceRequested;
         }

         bHelped = false;
         return null;
      }

      /// <summary>
      /// Null either when there is no record or when the record has no helper yet.
      /// </summary>
      public UserId? GetHelperID(BuildingObject pBuilding)
      {
         BuildingInfo pInfo = m_dct_iUniqueInstanceID_to_pBuildingInfo.TryGetValueOrReturnDefault(pBuilding.UniqueInstanceID);
         if (pInfo != null)
         {
            return pInfo.HelperID;
         }

         return null;
      }

      /// <summary>
      /// Rebuilds the ID from the stored record, matching the ID sent when the task was created.
      /// </summary>
      public string GetHelpTaskID(BuildingObject pBuilding)
      {
         BuildingInfo pInfo = m_dct_iUniqueInstanceID_to_pBuildingInfo.TryGetValueOrReturnDefault(pBuilding.UniqueInstanceID);
         if (pInfo != null)
         {
            return pInfo.GenerateHelpTaskID();
         }

         return null;
      }

      /// <summary>
      /// The flag is set before the message coroutine yields, so a second call during sending finds
      /// ThankYouSent true and does nothing. Without a known helper the flag is still set and
      /// saved, but no message or text appears.
      /// </summary>
      public IEnumerator SendThankYouNote(BuildingObject pBuilding)
      {
         BuildingInfo pInfo = m_dct_iUniqueInstanceID_to_pBuildingInfo.TryGetValueOrReturnDefault(pBuilding.UniqueInstanceID);
         if (pInfo != null && !pInfo.ThankYouSent)
         {
            pInfo.ThankYouSent = true;

            if (pInfo.HelperID.HasValue)
            {
               string strText = Extensions_String.LocalizeKey("SocialHelp_BuildingOrder_ThankYouNoteSent");
               if (pInfo.HelperWorldName != null)
               {
                  strText = strText.Replace("<WORLDNAME>", pInfo.HelperWorldName);
               }
               
               FloatingTextPresentationManager.Get.PresentText("ThankYouNoteSent", strText, "ThankYouNoteSent", WorldView.Get.FloatingWorldTextRoot, GetPositionForFloatingText(pBuilding), SpriteDepths.Get.InGame_FloatingTextMinDepth, "MailIcon");
               // Picks a random note ID between 1 and MaxThankYouNoteID and substitutes it for
               // <ID> in the tuned context string.
               SocialMessage.MessageData pMessageData = SocialMessageManager.Get.CreateSocialMessageData(JSONData.Get.Tuning_WB.SocialHelp.ThankYouNoteContext.Replace("<ID>", RALREVAN.Util.Math.GetRandomValueInRange(1, JSONData.Get.Tuning_WB.SocialHelp.MaxThankYouNoteID).ToString()));
               yield return RALREVANEngine.Get.StartCoroutine(SocialMessageManager.Get.TrackCoroutine(SocialMessageManager.Get.SendMessage(pMessageData, pInfo.HelperID.Value), string.Empty));
            }
            
            RequestSave();
         }
      }
      // Private:

      protected virtual Vector2 GetPositionForFloatingText(BuildingObject pBuilding)
      {
         // Virtual so a derived class can place floating text at the building; this base version
         // puts it at the origin of the floating text root.
         return Vector2.zero;
      }
      private void RequestSave()
      {
         // Saves the Misc context, the one whose MiscContextData carries this manager's blob
         // through WriteToRestoreCode.
         GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc);
      }

      // returns a help task ID announcement string that this manager requested and therefor should be empowered to facilitate things
      // ex) BuildingOrder:<UNIQUE INSTANCE ID>:<ORDER ID>:<RESOURCE CODE>:<RESOURCE COUNT> -> "BuildingOrder:14:23:ResourceGold:500"
      private string ConvertDetailsToHelpTaskID(int iUniqueInstanceID, int iOrderID, string strResourceCode, long iResourceCount)
      {
         return HelpContextID.BuildingOrder.ToString() + ":" + iUniqueInstanceID.ToString() + ":" + iOrderID.ToString() + ":" + strResourceCode + ":" + iResourceCount.ToString();
      }

      // returns true if converstion was successful, false if we should not respond to it
      private bool TryConvertHelpTaskIDToDetails(string strHelpTaskID, out int iUniqueInstanceID, out int iOrderID, out string strResourceCode, out long iResourceCount)
      {
         // Reads the same layout as TryParseHelpTaskID but returns the pieces through out
         // parameters.
         string[] pieces = strHelpTaskID.Split(':');

         if (pieces.Length > 0 && pieces[0] == HelpContextID.BuildingOrder.ToString())
         {
            iUniqueInstanceID = int.Parse(pieces[1]);
            iOrderID = int.Parse(pieces[2]);
            strResourceCode = pieces[3];
            iResourceCount = int.Parse(pieces[4]);
            return true;
         }

         // On failure every out value is zero or null, so callers must check the return value
         // before using them.
         iUniqueInstanceID = 0;
         iOrderID = 0;
         strResourceCode = null;
         iResourceCount = 0;
         return false;
      }

      /// <summary>
      /// Closes the interact tool only when it is open on this very building, so a help state
      /// change dismisses its menu without disturbing menus for other objects.
      /// </summary>
      private void CloseContextMenuIfNeeded(BuildingObject pBuilding)
      {
         if (ToolManager.Get.IsToolActive<Tool_InteractWithObject>())
         {
            BuildingObject pToolBuilding = ToolManager.Get.GetTool<Tool_InteractWithObject>().WorldObject as BuildingObject;
            if (pToolBuilding != null && pToolBuilding == pBuilding)
            {
               ToolManager.Get.DeactivateActiveTools();
            }
         }
      }
   }
}
