using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using RALREVAN.TK2D;
using static RALREVAN.ServerCommunication;
using Google.Protobuf;
using UnityEngine;

namespace RALREVAN.WB
{
	public class BuildingConstructionHelpManager : GameComponent, ISocialHelpSystem
	{
		public enum ResponseCode { Success, Failure }

		public class Response
		{
			public ResponseCode ResponseCode;
		}

		/// <summary>
		/// This is the last constructed instance. It is cleared only by the finalizer, which may
		/// run late or never in a managed runtime.
		/// </summary>
		private static BuildingConstructionHelpManager s_instance = null;
		public static BuildingConstructionHelpManager Get
		{
			get { return s_instance; }
		}


		//-----------------------------------------------------------------------------------------
		#region BuildingInfo

		private class BuildingInfo
		{
			public int UniqueInstanceID = -1;
			public bool Completed = false;
			public bool Canceled = false;
			public UserId? HelperID = null;
			public string HelperWorldName = null;
			public bool ThankYouSent = false;

			public BuildingInfo(int iUniqueInstanceID)
			{
				UniqueInstanceID = iUniqueInstanceID;
			}

			// Intentionally converting to a string because the product does
			// not want the help code to know too much about this system
			public string GenerateHelpTaskID()
			{
				// The format is "<context>:<instance id>". TryParseHelpTaskID splits on ':', so
				// both sides must agree on this layout.
				return HelpContextID.BuildingConstructionAssist.ToString() + ":" + UniqueInstanceID.ToString();
			}

			public static BuildingInfo TryParseHelpTaskID(string strHelpTaskID)
			{
				string[] strHelpTaskInfoParts = strHelpTaskID.Split(':');
				// Only the context prefix is checked. An ID with the right prefix but no ':' makes
				// index 1 out of range, and a non-numeric suffix makes int.Parse throw, so a
				// malformed ID fails instead of returning null.
				if (strHelpTaskInfoParts.Length > 0 && strHelpTaskInfoParts[0] == HelpContextID.BuildingConstructionAssist.ToString())
				{
					int iUniqueInstanceID = int.Parse(strHelpTaskInfoParts[1]);
					return new BuildingInfo(iUniqueInstanceID);
				}
				return null;
			}

		}

		#endregion

		//-----------------------------------------------------------------------------------------
		#region BuildingConstructionHelpManager

		private Dictionary<int, BuildingInfo> m_dct_iUniqueInstanceID_to_pBuildingInfo = new Dictionary<int, BuildingInfo>();

		// It's possible to tap the "Cancel Social Help" button rapidly enough to send multiple
		// network requests. Also, the network request doesn't really have a response when
		// someelse tries to cancel a help task the helpee created, so in that case we don't
		// really get a response to disable the Cancel button after the server finishes
		// processing that call. So, we manually keep track of whether we're currently busy
		// canceling a help task for a particular building (a rare case) if we need to block this
		// event handler. Ugly, but necessary.
		private HashSet<BuildingObject> m_set_pBuildingsBeingCanceledRightNow = new HashSet<BuildingObject>();

		public BuildingConstructionHelpManager()
		{
			s_instance = this;
		}

		~BuildingConstructionHelpManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public void WriteToRestoreCode(IMessage pMessage, int iMode)
		{
			// There's no need to save/restore anything while in the Editor; it should always start clean
			if (iMode == (int)RestoreCodeMode.Lean)
			{
				return;
			}

			MiscContextData pMiscContextData = pMessage as MiscContextData;

			BuildingConstructionHelpManager_WorldBuilderData pData = new BuildingConstructionHelpManager_WorldBuilderData();
			foreach (KeyValuePair<int, BuildingInfo> keyvalue in m_dct_iUniqueInstanceID_to_pBuildingInfo)
			{
				int iUniqueInstanceID = keyvalue.Key;
				BuildingInfo pInfo = keyvalue.Value;

				BuildingConstructionHelpManager_BuildingData pBuildingData = new BuildingConstructionHelpManager_BuildingData();
				pBuildingData.UniqueInstanceID = pInfo.UniqueInstanceID;
				pBuildingData.Completed = pInfo.Completed;
				pBuildingData.Canceled = pInfo.Canceled;
				if (pInfo.HelperID != null)
				{
					// Only a present helper is written. ReadFromRestoreCode relies on
					// UserId.IsValid to tell an unset field apart from a real one.
					pBuildingData.HelperID = pInfo.HelperID.Value.ToProto().UserId;
				}
				// Protobuf string fields cannot hold null, so a missing name is written as empty
				// and read back as null.
				pBuildingData.HelperWorldName = pInfo.HelperWorldName ?? string.Empty;
				pBuildingData.ThankYouSent = pInfo.ThankYouSent;

				pData.KeyBuildingInstanceID.Add(iUniqueInstanceID);
				pData.ValueBuildingData.Add(pBuildingData);
			}

			pMiscContextData.BuildingConstructionHelpManagerData = pData.ToByteString();
		}

		public void ReadFromRestoreCode(IMessage pMessage, int iMode)
		{
			// There's no need to save/restore anything while in the Editor; it should always start clean
			if (iMode == (int)RestoreCodeMode.Lean)
			{
				return;
			}

			// Restoring replaces all tracked state. Without this Clear, the Add calls below would
			// throw on any key that is already present.
			m_dct_iUniqueInstanceID_to_pBuildingInfo.Clear();

			MiscContextData pMiscContextData = pMessage as MiscContextData;

			BuildingConstructionHelpManager_WorldBuilderData pData = new BuildingConstructionHelpManager_WorldBuilderData();
			pData.MergeFrom(pMiscContextData.BuildingConstructionHelpManagerData);

			// Keys and values are stored as two parallel lists written in the same order. The
			// values list is indexed by the key count, so the two lists must stay the same length.
			for (int iIndex = 0; iIndex < pData.KeyBuildingInstanceID.Count; iIndex++)
			{
				BuildingConstructionHelpManager_BuildingData pBuildingData = pData.ValueBuildingData[iIndex];

				BuildingInfo pInfo = new BuildingInfo(pBuildingData.UniqueInstanceID);
				pInfo.Completed = pBuildingData.Completed;
				pInfo.Canceled = pBuildingData.Canceled;
				if (UserId.IsValid(pBuildingData.HelperID) == true)
				{
					pInfo.HelperID = new UserId(pBuildingData.HelperID);
				}
				// The saved field holds an empty string for "no world name", and here it maps back
				// to null. A world name that really is empty therefore comes back as null.
				pInfo.HelperWorldName = (pBuildingData.HelperWorldName == string.Empty) ? null : pBuildingData.HelperWorldName;
				pInfo.ThankYouSent = pBuildingData.ThankYouSent;

				m_dct_iUniqueInstanceID_to_pBuildingInfo.Add(pData.KeyBuildingInstanceID[iIndex], pInfo);
			}
		}

		public void Shutdown()
		{
			m_set_pBuildingsBeingCanceledRightNow.Clear();
		}

		public void CreateBubblesForExistingCompletedHelpTasks()
		{
			foreach (var keyvalue in m_dct_iUniqueInstanceID_to_pBuildingInfo)
			{
				BuildingObject pBuilding = WorldObjectOrganizer.Get.GetWorldObjectFromUniqueInstanceID(keyvalue.Key) as BuildingObject;
				if (pBuilding != null)
				{
					BuildingInfo pInfo = keyvalue.Value;
					// The bubble is recreated only for tasks completed but not yet thanked, for
					// example after a reload.
					if (pInfo.Completed == true && pInfo.ThankYouSent == false)
					{
						pBuilding.CreateHelpReceivedBubble_Construction();
					}
				}
			}
		}

		// NOTE: Anything you see coming from SocialHelpManager is server side
		// where it's handling our tracking of whether or not we can create a new help task and,
		// later, canceling the help task.
		public IEnumerator CreateHelpTaskForBuilding(BuildingObject pBuilding)
		{
			BuildingInfo pInfo = new BuildingInfo(pBuilding.UniqueInstanceID);
			string strHelpTaskID = pInfo.GenerateHelpTaskID();

			GenericResponse result = new GenericResponse();
			// Example: BuildTime 1000 with a threshold of 0.25 gives a duration of 750. The cast
			// truncates toward zero, so fractional seconds are dropped.
			int iDuration = (int)(pBuilding.Spec.BuildTime * (1 - pBuilding.Spec.PercentBuildTimeThresholdForAssist));
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SocialHelpManager.Get.CreateHelpTask(result, strHelpTaskID.ToString(), (int)HelpContextID.BuildingConstructionAssist, iDuration)));

			if (SocialHelpManager.Get.CheckHelpTaskResponse(result) == true)
			{
				// The entry is stored only after the server accepts the task. A failed create
				// leaves no local record, so the building stays unhelpable.
				m_dct_iUniqueInstanceID_to_pBuildingInfo[pInfo.UniqueInstanceID] = pInfo;
				RequestSave();
			}
		}

		public IEnumerator CompleteHelpTaskForBuilding(BuildingObject pBuilding, Response pResponse)
		{
			// The result defaults to failure. Every early exit, such as an untracked building or a
			// server error, is then reported as failure.
			pResponse.ResponseCode = ResponseCode.Failure;

			BuildingInfo pInfo = m_dct_iUniqueInstanceID_to_pBuildingInfo.TryGetValueOrReturnDefault(pBuilding.UniqueInstanceID);
			if (pInfo != null)
			{
				GenericResponse result = new GenericResponse();
				yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SocialHelpManager.Get.CompleteHelpTask(result, pInfo.GenerateHelpTaskID(), (int)HelpContextID.BuildingConstructionAssist)));

				if (SocialHelpManager.Get.CheckHelpTaskResponse(result) == true)
				{
					pInfo.Completed = true;
					RequestSave();

					pResponse.ResponseCode = ResponseCode.Success;

					PushNotification_HelpedConstruction();

					string strText = "SocialHelp_Construction_UserCompleted".LocalizeKey();
					strText = strText.Replace("<WORLDNAME>", GameLogic.Get.CurrentWorldName);
					strText = strText.Replace("<BUILDINGNAME>", pBuilding.Spec.GetDisplayName());
					FloatingTextPresentationManager.Get.PresentText("ConstructionHelpCompletedOrCanceled", strText, "ConstructionHelpCompletedOrCanceled", WorldView.Get.FloatingWorldTextRoot, GetPositionForFloatingText(pBuilding), SpriteDepths.Get.InGame_FloatingTextMinDepth);
				}
			}
		}

		public IEnumerator CancelHelpTaskForBuilding(BuildingObject pBuilding, Response pResponse)
		{
			pResponse.ResponseCode = ResponseCode.Failure;

			BuildingInfo pInfo = m_dct_iUniqueInstanceID_to_pBuildingInfo.TryGetValueOrReturnDefault(pBuilding.UniqueInstanceID);
			if (pInfo != null)
			{
				if (m_set_pBuildingsBeingCanceledRightNow.Contains(pBuilding) == false)
				{
					bool bCancelSuccessful;
					if (GameLogic.Get.IsInHomeWorld() == true)
					{
						// The building is marked for the whole round trip, so a second tap while
						// this is pending is ignored and still reports failure. It is removed
						// after the response, whatever the outcome.
						m_set_pBuildingsBeingCanceledRightNow.Add(pBuilding);

						GenericResponse result = new GenericResponse();
						yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SocialHelpManager.Get.CancelHelpTask(result, pInfo.GenerateHelpTaskID())));
						// The extra true argument is passed only for cancellation. Its handling
						// lives inside SocialHelpManager.
						bCancelSuccessful = SocialHelpManager.Get.CheckHelpTaskResponse(result, true);

						m_set_pBuildingsBeingCanceledRightNow.Remove(pBuilding);
					}
					else
					{
						// If we're in a helper's world, we treat a canceled help task as a success because
						// it happened on someone else's world and there's nothing we can do about it.
						bCancelSuccessful = true;
					}

					if (bCancelSuccessful == true)
					{
						// We only handle the floating text for this on the accepting side because it's not really part
						// of everyday gameplay, so having it onscreen at all times during the helping world's session
						// isn't ideal. So, only the helpee side should see this.
						if (GameLogic.Get.IsInHomeWorld() == false && pInfo.Canceled == false)
						{
							CloseContextMenuIfNeeded(pBuilding);
							string strText = "SocialHelp_Construction_HelpeeCanceled".LocalizeKey();
							FloatingTextPresentationManager.Get.PresentText("ConstructionHelpCompletedOrCanceled", strText, "ConstructionHelpCompletedOrCanceled", WorldView.Get.FloatingWorldTextRoot, GetPositionForFloatingText(pBuilding), SpriteDepths.Get.InGame_FloatingTextMinDepth);
						}

						// The entry is removed on both sides once the cancel succeeds, so
						// HasHelpTask becomes false and a new task can be created.
						m_dct_iUniqueInstanceID_to_pBuildingInfo.Remove(pBuilding.UniqueInstanceID);
						RequestSave();

						pResponse.ResponseCode = ResponseCode.Success;
					}
				}
			}
		}

		public bool TryHandleCreatedHelpTask(string strHelpTaskID)
		{
			BuildingInfo pInfo = BuildingInfo.TryParseHelpTaskID(strHelpTaskID);
			if (pInfo != null)
			{
				// This overwrites any existing entry for the building. A recreated task starts
				// with fresh state: not completed, not canceled, with no helper.
				m_dct_iUniqueInstanceID_to_pBuildingInfo[pInfo.UniqueInstanceID] = pInfo;
				RequestSave();

				return true;
			}

			return false;
		}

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
						// This guard makes a repeated completion notice harmless. The helper, the
						// speed-up and the bubble are applied only once, while the floating text
						// below still shows on each call in a helper's world.
						if (pInfo.Completed == false)
						{
							pInfo.Completed = true;
							pInfo.HelperID = pHelperID;
							pInfo.HelperWorldName = strWorldName;
							RequestSave();

							// The time removed is a fraction of the full build time, not of the
							// time remaining. For example, BuildTime 1000 with 0.3 hurries the
							// building by 300.
							pBuilding.HurryPhaseByTime((int)(pBuilding.Spec.BuildTime * pBuilding.Spec.PercentBuildTimeRemovedOnAssist));

							CloseContextMenuIfNeeded(pBuilding);

							if (GameLogic.Get.IsInHomeWorld() == true && pInfo.ThankYouSent == false)
							{
								pBuilding.CreateHelpReceivedBubble_Construction();
							}
						}

						// We only handle the floating text for this on the helpee side because it's
						// not really part of everyday gameplay and the code above is more geared towards
						// the helper side.
						if (GameLogic.Get.IsInHomeWorld() == false)
						{
							string strText = "SocialHelp_Construction_SomeoneElseCompleted".LocalizeKey();
							if (pInfo.HelperWorldName != null)
							{
								strText = strText.Replace("<WORLDNAME>", pInfo.HelperWorldName);
							}
							FloatingTextPresentationManager.Get.PresentText("ConstructionHelpCompletedOrCanceled", strText, "ConstructionHelpCompletedOrCanceled", WorldView.Get.FloatingWorldTextRoot, GetPositionForFloatingText(pBuilding), SpriteDepths.Get.InGame_FloatingTextMinDepth);
						}
					}
				}

				// True means the ID belongs to this system, even when no tracked entry or building
				// was found. This stops the caller from offering the ID to another handler.
				return true;
			}

			return false;
		}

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
						// The entry is kept but flagged rather than removed. IsBuildingHelpable
						// then rejects it, and a later CancelHelpTaskForBuilding skips its
						// duplicate floating text.
						pInfo.Canceled = true;
						RequestSave();

						CloseContextMenuIfNeeded(pBuilding);

						// We only handle the floating text for this on the helpee side because it's
						// not really part of everyday gameplay and the code above is more geared towards
						// the helper side.
						if (GameLogic.Get.IsInHomeWorld() == false)
						{
							string strText = "SocialHelp_Construction_HelpeeCanceled".LocalizeKey();
							FloatingTextPresentationManager.Get.PresentText("ConstructionHelpCompletedOrCanceled", strText, "ConstructionHelpCompletedOrCanceled", WorldView.Get.FloatingWorldTextRoot, GetPositionForFloatingText(pBuilding), SpriteDepths.Get.InGame_FloatingTextMinDepth);
						}
					}
				}

				// Same as for completion: the ID was claimed by this system even if nothing was
				// tracked for it.
				return true;
			}

			return false;
		}

		public bool IsBuildingHelpable(BuildingObject pBuilding)
		{
			// The level check applies only when visiting another world, because the home player is
			// the one being helped, not the helper.
			if (GameLogic.Get.IsInHomeWorld() == false)
			{
				// Since it's already impossible to create a help task at this level due to
				// SocialHelpManager blocking it, this is more of a visual thing
				int iUnlockLevel = SocialHelpManager.Get.GetUnlockLevel_ToHelp((int)HelpContextID.BuildingConstructionAssist);
				int iPlayerLevel = LevelManager.Get.GetLevel("xp", true);

				if (iPlayerLevel < iUnlockLevel)
				{
					return false;
				}
			}

			BuildingInfo pInfo = m_dct_iUniqueInstanceID_to_pBuildingInfo.TryGetValueOrReturnDefault(pBuilding.UniqueInstanceID);
			if (pInfo != null && pInfo.Completed == false && pInfo.Canceled == false)
			{
				// .Value assumes the current world has a user ID whenever a task is tracked. A
				// null here would throw.
				UserId pUserID = GameLogic.Get.UserIDOfCurrentWorld.Value;
				return SocialHelpManager.Get.CanHelpWorld(pUserID, (int)HelpContextID.BuildingConstructionAssist);
			}

			return false;
		}

		public UserId? GetHelperID(BuildingObject pBuilding)
		{
			BuildingInfo pInfo = m_dct_iUniqueInstanceID_to_pBuildingInfo.TryGetValueOrReturnDefault(pBuilding.UniqueInstanceID);
			if (pInfo != null)
			{
				return pInfo.HelperID;
			}

			return null;
		}

		public string GetHelpTaskID(BuildingObject pBuilding)
		{
			BuildingInfo pInfo = m_dct_iUniqueInstanceID_to_pBuildingInfo.TryGetValueOrReturnDefault(pBuilding.UniqueInstanceID);
			if (pInfo != null)
			{
				return pInfo.GenerateHelpTaskID();
			}

			return null;
		}

		public bool HasHelpTask(BuildingObject pBuilding)
		{
			BuildingInfo pInfo = m_dct_iUniqueInstanceID_to_pBuildingInfo.TryGetValueOrReturnDefault(pBuilding.UniqueInstanceID);
			return pInfo != null;
		}

		public IEnumerator SendThankYouNoteAndDeleteHelpTask(BuildingObject pBuilding)
		{
			BuildingInfo pInfo = m_dct_iUniqueInstanceID_to_pBuildingInfo.TryGetValueOrReturnDefault(pBuilding.UniqueInstanceID);
			if (pInfo != null)
			{
				// Without a recorded helper there is nobody to thank. The entry is still removed
				// below, so the task is cleared either way.
				if (pInfo.HelperID != null)
				{
					string strText = "SocialHelp_Construction_ThankYouNoteSent".LocalizeKey();
					if (pInfo.HelperWorldName != null)
					{
						strText = strText.Replace("<WORLDNAME>", pInfo.HelperWorldName);
					}
					FloatingTextPresentationManager.Get.PresentText("ThankYouNoteSent", strText, "ThankYouNoteSent", WorldView.Get.FloatingWorldTextRoot, GetPositionForFloatingText(pBuilding), SpriteDepths.Get.InGame_FloatingTextMinDepth, "MailIcon");

					// The note context is picked at random between 1 and MaxThankYouNoteID and
					// substituted for <ID>. Whether the upper bound is inclusive depends on
					// GetRandomValueInRange.
					SocialMessage.MessageData pMessageData = SocialMessageManager.Get.CreateSocialMessageData(JSONData.Get.Tuning_WB.SocialHelp.ThankYouNoteContext.Replace("<ID>", RALREVAN.Util.Math.GetRandomValueInRange(1, JSONData.Get.Tuning_WB.SocialHelp.MaxThankYouNoteID).ToString()), null);
					yield return RALREVANEngine.Get.StartCoroutine(SocialMessageManager.Get.TrackCoroutine(SocialMessageManager.Get.SendMessage(pMessageData, pInfo.HelperID.Value)));
				}

				// The entry is removed after the send coroutine finishes, whatever its outcome.
				// This also ends the help-received bubble that
				// CreateBubblesForExistingCompletedHelpTasks would otherwise recreate.
				m_dct_iUniqueInstanceID_to_pBuildingInfo.Remove(pInfo.UniqueInstanceID);
				RequestSave();
			}
		}

		#endregion

		//---------------------------------------------------------------------------------------
		#region protected

		protected virtual void PushNotification_HelpedConstruction()
		{
		}

		/// <summary>
		/// This base version returns the origin. Subclasses are expected to supply a world position
		/// near the building.
		/// </summary>
		protected virtual Vector2 GetPositionForFloatingText(BuildingObject pBuilding)
		{
			return Vector2.zero;
		}

		#endregion

		//---------------------------------------------------------------------------------------
		#region Private

		private void RequestSave()
		{
			GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc);
		}

		private void CloseContextMenuIfNeeded(BuildingObject pBuilding)
		{
			if (ToolManager.Get.IsToolActive<Tool_InteractWithObject>() == true)
			{
				BuildingObject pBuildingActive = ToolManager.Get.GetTool<Tool_InteractWithObject>().WorldObject as BuildingObject;
				if (pBuildingActive != null && pBuildingActive == pBuilding)
				{
					// It's an assumption that whatever Tool_InteractWithObject controls is the context
					// menu, so we just disable all tools. Perhaps having a specific way to tell a context
					// menu to close or having the context menu subscribe to an event would be best, but
					// right now the context menu's don't have that kind of direct control from their tools
					// and there's not enough time to add more thorough ones.
					ToolManager.Get.DeactivateActiveTools();
				}
			}
		}

		#endregion
	}
}
