/*
 * Extends the base social menu with two contexts: Visiting, where tapping a user travels to their
 * world, and Gifting, where tapping a user sends the stored gift as a message and closes the menu.
 * Create and Destroy notify whichever HUD matches the home or visited world. Update keeps at most
 * one scripted tutorial presentation running, either the Facebook-connect arrow or the NPC profile
 * pulse. A Facebook-connect entry is added to the friend list while logged out, and its reference
 * is shared by Update, the login handler and the rebuild and close paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using RALREVAN;
using static RALREVAN.ServerCommunication;
using RALREVAN.Social;
using RALREVAN.TK2D;
using RALREVAN.WB;
using Ralrevan.Gameserver.Worldbuilder.Proto;
using UnityEngine;
using IdentityManager = RALREVAN.WB.IdentityManager;

namespace Game
{
	public class Menu_Social : RALREVAN.WB.Menu_Social
	{
		public static Menu_Social Get
		{
			get
			{
				return s_instance;
			}
		}

		public Menu_Social()
		{
			s_instance = this;
		}

		~Menu_Social()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public void Create(Menu_Social.Context eContext, ResourceCollection pGift = null, bool bAlwaysOnTop = false)
		{
			// The close-by-button flag is reset on every open, so only a Close reached through
			// OnClick_Close during this showing reopens the main menu.
			m_bClosedByButton = false;
			m_eContext = eContext;
			m_pGift = pGift;
			base.Create(false, bAlwaysOnTop);
			// Outside the home world only HUD_Visiting is notified; Destroy makes the same choice
			// for the closing notification.
			if (!GameLogic.Get.IsInHomeWorld())
			{
				HUD_Visiting.Get.Notify_SocialMenuDisplayed();
				return;
			}
			HUD.Get.Notify_SocialMenuDisplayed();
		}

		public override void Destroy()
		{
			if (GameLogic.Get.IsInHomeWorld())
			{
				HUD.Get.Notify_SocialMenuClosed();
			}
			else
			{
				HUD_Visiting.Get.Notify_SocialMenuClosed();
			}
			base.Destroy();
		}

		public override void OnClick_Close(tk2dUIItem pItem)
		{
			// The flag is set before base.OnClick_Close so the Close it leads to can tell a button
			// close from any other close.
			m_bClosedByButton = true;
			base.OnClick_Close(pItem);
		}

		public override void Update(float fDeltaTime)
		{
			base.Update(fDeltaTime);
			if (Showing)
			{
				// Only one presentation runs at a time: a new one starts only when
				// ScriptedPresentationConfig is null, and one is stopped only when the current
				// config is that exact one, so the Facebook arrow and the Polly pulse never stop
				// each other.
				if (TutorialManager.Get.ShouldShowArrowOnFacebookConnect() && m_pFacebookConnectEntry != null)
				{
					if (ScriptedPresentationConfig == null)
					{
						base.CreateScriptedPresentation(JSONData.Get.Menus_Game.Social.ScriptedPresentationConfig_FacebookConnect);
					}
				}
				else if (ScriptedPresentationConfig == JSONData.Get.Menus_Game.Social.ScriptedPresentationConfig_FacebookConnect)
				{
					StopScriptedPresentation();
				}
				// The Polly pulse is wanted only while at least one user entry in the "Social"
				// list reports that it is showing its tutorial presentation; the loop stops at the
				// first such entry.
				if (TutorialManager.Get.ShouldPulseNPCSocialProfile())
				{
					bool bUserEntryShowingTutorial = false;
					ScrollableMenu scrollableMenu = GetScrollableMenu("Social");
					foreach (MenuEntry_Base menuEntry_Base in scrollableMenu.Entries)
					{
						MenuEntry_Social_User menuEntry_Social_User = menuEntry_Base as MenuEntry_Social_User;
						if (menuEntry_Social_User != null && menuEntry_Social_User.IsShowingTutorialPresentation())
						{
							bUserEntryShowingTutorial = true;
							break;
						}
					}
					if (bUserEntryShowingTutorial)
					{
						if (ScriptedPresentationConfig == null)
						{
							base.CreateScriptedPresentation(JSONData.Get.Menus_Game.Social.ScriptedPresentationConfig_Polly);
						}
					}
					else if (ScriptedPresentationConfig == JSONData.Get.Menus_Game.Social.ScriptedPresentationConfig_Polly)
					{
						StopScriptedPresentation();
					}
				}
				else if (ScriptedPresentationConfig == JSONData.Get.Menus_Game.Social.ScriptedPresentationConfig_Polly)
				{
					StopScriptedPresentation();
				}
			}
		}

		public override void Close()
		{
			// The presentation is stopped before base.Close; the connect-entry reference is
			// cleared afterwards because the list it belonged to goes with the menu.
			StopScriptedPresentation();
			base.Close();
			// The main menu reopens only in the home world, and only after a close that came from
			// the close button.
			if (GameLogic.Get.IsInHomeWorld() && m_bClosedByButton)
			{
				m_bClosedByButton = false;
				Menu_Main.Get.Create();
			}
			m_pFacebookConnectEntry = null;
		}

		protected override void ModifyMenuEntry(RALREVAN.WB.MenuEntry_Social_User pMenuEntry)
		{
			// The user's XP is turned into a level, and the "Menu_XP_Background" color for that
			// level tints the entry's level icon.
			int levelForExperience = LevelRequirementsManager.Get.GetLevelForExperience(pMenuEntry.UserInfo.Xp.Value, "xp");
			pMenuEntry.SetIconLevelColor(GameUtility.GetColorForLevel("Menu_XP_Background", levelForExperience));
		}

		protected override IEnumerator HandleClickUserEntry(RALREVAN.WB.MenuEntry_Social_User pEntry)
		{
			if (m_eContext == Context.Visiting)
			{
				VisitManager.Get.SetVisitOccurredThroughPlayerMarketListings(false);
				VisitManager.Get.SetShouldOpenStorefrontOnArrival(false);
				// The social menu is set to reopen on arrival only if it is showing when the entry
				// is tapped.
				VisitManager.Get.SetShouldOpenSocialMenuOnArrival(Showing);
				// An empty user Id is handled as the NPC entry: the tutorial is told
				// "Social_Entry_Polly" was pressed and the visit target is null.
				if (!pEntry.UserInfo.Id.IsEmpty)
				{
					MenuClickHandler.Get.OnClick_Visit(new UserId?(new UserId(pEntry.UserInfo.Id)));
				}
				else
				{
					TutorialManager.Get.Notify_ButtonPressed("Social_Entry_Polly");
					if (TutorialManager.Get.ShouldPulseNPCSocialProfile())
					{
						// While the NPC profile tutorial is still pulsing, reopening the social
						// menu on arrival is turned off.
						VisitManager.Get.SetShouldOpenSocialMenuOnArrival(false);
					}
					MenuClickHandler.Get.OnClick_Visit(null);
				}
			}
			else if (this.m_eContext == Menu_Social.Context.Gifting)
			{
				// The floating text's <WORLDNAME> placeholder is replaced with the recipient's
				// name before the message is sent.
				FloatingTextPresentationManager.Get.PresentText("FloatingText_GiftedItem", JSONData.Get.Menus_Game.Social.TextKey_FloatingText_GiftedItem.LocalizeKey().Replace("<WORLDNAME>", pEntry.UserInfo.Name.ToString()), "GiftedItem", null, 0, null, null, null, null, null, null);
				SocialMessage.MessageData pGiftMessage = SocialMessageManager.Get.CreateSocialMessageData("MuseumGift", this.m_pGift.ToString());
				// The gift is sent as a "MuseumGift" message holding the gift's string form;
				// tracking, notifying and closing wait until the send coroutine finishes.
				yield return RALREVANEngine.Get.StartCoroutine(base.TrackCoroutine(SocialMessageManager.Get.SendMessage(pGiftMessage, (UserId)pEntry.UserInfo.Id, 0u), string.Empty));
				ActionTracker.Get.TrackIntervaledAction("Gifting", 1, false);
				EventHandler.Get.Notify_ActionOccurred("SendCollectibles", 1L, false, false);
				this.Close();
			}
			yield break;
		}

		protected override bool ShouldShowNPCWorld()
		{
			// The NPC world shows only in the Visiting context, and then only if the base also
			// allows it.
			return m_eContext == Context.Visiting && base.ShouldShowNPCWorld();
		}

		protected override RALREVAN.WB.MenuEntry_Social_User CreateSocialEntry(ScrollableMenu pScrollable, UserInfo pInfo, bool bShowAssistance, bool bProfileBackgroundDisplayed)
		{
			return new MenuEntry_Social_User(pScrollable, pInfo, bShowAssistance, bProfileBackgroundDisplayed);
		}

		protected override bool ShouldCreateTab(SocialManager.SocialType eTabType)
		{
			// The RecentHelpers and Help tabs each depend on their own feature flag; all other tab
			// types fall back to the base rule.
			if (eTabType == SocialManager.SocialType.RecentHelpers)
			{
				return FeaturesManager.Get.IsFeatureEnabled("SocialMenu_RecentHelpers");
			}
			if (eTabType == SocialManager.SocialType.Help)
			{
				return FeaturesManager.Get.IsFeatureEnabled("SocialMenu_Help");
			}
			return base.ShouldCreateTab(eTabType);
		}

		protected override void CreateUniqueFriendEntries(ScrollableMenu pScrollableMenu)
		{
			if (!SocialServiceManager.Get.IsServiceLoggedIn(SocialServiceType.Facebook))
			{
				// The entry is kept so Update can point the tutorial arrow at it and
				// OnFacebookLoggedIn can remove it.
				m_pFacebookConnectEntry = new MenuEntry_Social_FacebookConnect(pScrollableMenu);
			}
		}

		protected override void HandleUniqueEntry(MenuEntry_Base pEntry)
		{
			// Any unique-entry tap starts the connect flow, but only while Facebook is logged out;
			// once logged in, the tap does nothing.
			if (!SocialServiceManager.Get.IsServiceLoggedIn(SocialServiceType.Facebook))
			{
				RALREVANEngine.Get.StartCoroutine(base.TrackCoroutine(this.Handle_Click_FacebookConnect(), string.Empty));
			}
		}

		protected override void OnFacebookLoggedIn()
		{
			ScrollableMenu scrollableMenu = GetScrollableMenu("Social");
			if (scrollableMenu != null)
			{
				// A result of -1 means the connect entry is not in the list, for example after a
				// rebuild, and then nothing is removed.
				int iConnectEntryIndex = scrollableMenu.Entries.IndexOf(m_pFacebookConnectEntry);
				if (iConnectEntryIndex != -1)
				{
					scrollableMenu.RemoveEntry(iConnectEntryIndex);
				}
			}
		}

		protected override void LogEvent_AddFriends(SocialServiceType eService)
		{
			AnalyticsManager.SocialInviteSent pEvent = default(AnalyticsManager.SocialInviteSent);
			pEvent.ServiceType = SocialServiceManager.GetSocialServiceAnalyticsKey(eService);
			// The invite event records how many friends the service currently reports, with the
			// fixed context "SocialMenu".
			pEvent.Number_Friends = SocialServiceManager.Get.GetFriends(eService).Count;
			pEvent.Context = "SocialMenu";
			AnalyticsManager.Get.LogEvent_SocialInviteSent(pEvent);
		}

		protected override void RecreateScrollable(SocialManager.SocialType eTabType)
		{
			// The reference is cleared before the base rebuild because the old entry is discarded,
			// and CreateUniqueFriendEntries can set a new one during the rebuild.
			this.m_pFacebookConnectEntry = null;
			base.RecreateScrollable(eTabType);
		}

		private IEnumerator Handle_Click_FacebookConnect()
		{
			ActionTracker.Get.TrackAction("FacebookConnectTapped", 1L, true, true);
			SocialResult pResult = new SocialResult();
			yield return RALREVANEngine.Get.StartCoroutine(base.TrackCoroutine(IdentityManager.Get.LoginToAuthenticator(SocialServiceType.Facebook, pResult), string.Empty));
			// A successful login removes the connect entry from the list; a failure shows the
			// sign-in-cancelled menu and leaves the entry in place.
			if (pResult.Succeeded)
			{
				this.OnFacebookLoggedIn();
			}
			else
			{
				RALREVAN.WB.Menu_FacebookSignInCancelled.Get.Create();
			}
			yield break;
		}

		private static Menu_Social s_instance;

		private Menu_Social.Context m_eContext;

		private ResourceCollection m_pGift;

		private MenuEntry_Social_FacebookConnect m_pFacebookConnectEntry;

		private bool m_bClosedByButton;

		public enum Context
		{
			Visiting,
			Gifting
		}
	}
}
