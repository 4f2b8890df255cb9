/*
 * Extends the TK2D command line with world-builder debug commands, matched on a lower-cased first
 * token while later tokens stay case-sensitive. Handled commands call into game managers directly.
 * All but "msg" still fall through to the base ExecuteCommand, while "msg" returns true by itself.
 * "msg" either adds a message locally or starts the SendMessage coroutine, which resolves a friend
 * index to a user ID before sending.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Ralrevan.Gameserver.Worldbuilder.Proto;
using RALREVAN.Util;

namespace RALREVAN.WB
{
	public class CommandLine : TK2D.CommandLine
	{
        static CommandLine s_instance;
		
		/// <summary>
		/// Moment recorded by "time mark"; "time set" measures elapsed time from it.
		/// </summary>
		int m_iTime_Mark;
		
		
		
		public CommandLine()
		{
			s_instance = this;
		}
		
		public new static CommandLine Get
		{
			get
			{
				return s_instance;
			}
		}
		
		~CommandLine()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
		
		protected override bool ExecuteCommand(string[] ary_strTokens)
		{
			if (ary_strTokens.Length > 0)
			{
				string strCommandToken = ary_strTokens[0].ToLower();
				if (strCommandToken == "action")
				{
					if (ary_strTokens.Length >= 3)
					{
						string strActionTypeID = ary_strTokens[1];
						// int.Parse throws on a non-numeric count.
						int iIncrement = int.Parse(ary_strTokens[2]);
						EventHandler.Get.Notify_ActionOccurred(strActionTypeID, iIncrement);
					}
				}
				else if (strCommandToken == "resource")
				{
					if (ary_strTokens.Length >= 3)
					{
						string strResourceCode = ary_strTokens[1];
						int iCount = int.Parse(ary_strTokens[2]);
						ResourceManager.Get.ApplyTransaction(new RALREVAN.ResourceCollection(strResourceCode, iCount));
					}
				}
				else if (strCommandToken == "building")
				{
					if (ary_strTokens.Length >= 2)
					{
						int dummy = int.Parse(ary_strTokens[1]);
					}
				}
				else if (strCommandToken == "time")
				{
					if (ary_strTokens[1] == "mark")
					{
						m_iTime_Mark = TimeManager.Get.GetCurrentMoment();
					}
					else if (ary_strTokens[1] != "get")
					{
						if (ary_strTokens[1] == "set")
						{
							string strTime = ary_strTokens[2];
							int iTime = Text.GetSecondsFromTimeText(strTime, Text.TimeFormat.HH_MM_SS);
							int iTimeSinceMark = TimeManager.Get.GetTimeSinceMoment(m_iTime_Mark);
							// Time only moves forward. After marking, if 90 seconds pass and "time
							// set 00:05:00" is entered, 300 > 90, so the offset advances by 210
							// seconds; a target already passed does nothing.
							if (iTime > iTimeSinceMark)
							{
								TimeManager.Get.AdvanceDebugTimeOffset(iTime - iTimeSinceMark);
							}
						}
					}
				}
				else if (strCommandToken == "msg")
				{
					// Expected tokens are msg, a target ("self" or a friend index) and a context,
					// then an optional resource string, category and, for self, a special sender
					// type. Too few tokens are swallowed without error.
					if (ary_strTokens.Length < 3)
						return true;

					var pMessageData = new SocialMessage.MessageData();
					pMessageData.MessageContext = ary_strTokens[2];
					pMessageData.ResourceString = (ary_strTokens.Length < 4) ? null : ary_strTokens[3];
					// The category defaults to 0 and is passed on as the message priority.
					UInt32 uiMessageCategory = (ary_strTokens.Length < 5) ? 0 : UInt32.Parse(ary_strTokens[4]);
					if (ary_strTokens[1] == "self")
					{
						string strSpecialSenderType = (ary_strTokens.Length < 6) ? "Default" : ary_strTokens[5];
						var pSocialMessage = new SocialMessage(
							pMessageData: pMessageData,
							iPriority: uiMessageCategory,
							senderId: SocialMessageManager.Get.GetSenderIdForSpecialSender(strSpecialSenderType));
						SocialMessageManager.Get.AddMessageLocally(pSocialMessage);
					}
					else
					{
						pMessageData.WorldName = GameLogic.Get.CurrentWorldName;
						RALREVANEngine.Get.StartCoroutine(SendMessage(
							pMessageData: pMessageData,
							iVisitorIndex: int.Parse(ary_strTokens[1])));
					}

					return true;
                }
			}
			
			return base.ExecuteCommand(ary_strTokens);
		}

		IEnumerator SendMessage(SocialMessage.MessageData pMessageData, int iVisitorIndex)
		{
			// Waits for the friend list to be fetched before indexing into it.
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(UserInfoCache.Get.FetchFriends(), string.Empty));

			// Get user id for friend at visitor index.
			List<UserInfo> lst_pUserInfo = UserInfoCache.Get.Friends;
			int iNumFriends = lst_pUserInfo.Count;
			// An index beyond the friend list ends the coroutine without sending.
			if (iVisitorIndex >= iNumFriends)
				yield break;


			RALREVAN.ServerCommunication.UserId userId = (RALREVAN.ServerCommunication.UserId)lst_pUserInfo[iVisitorIndex].Id;
			// The send is started as its own coroutine and is not waited on.
			RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SocialMessageManager.Get.SendMessage(
                pMessageData, userId), string.Empty));
		}
	}
}
