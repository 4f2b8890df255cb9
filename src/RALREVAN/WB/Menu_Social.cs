/*
 * Builds and runs a tabbed social menu. Create clears any earlier state, then builds the tab
 * buttons and the close button under a pushed render layer. It then calls FetchUsers, which, for
 * the selected tab, rebuilds the single scrollable named "Social" and starts one tracked coroutine
 * to fill it from UserInfoCache once the server fetch ends. The Friends and Help fills also start
 * status listening for the listed users, and this class, as the StatusListener, gets
 * OnHelpFlagChanged and shows, hides, adds or removes entries by the mode the last fill chose.
 * Each build or fill step pairs ApplyRenderLayer with PopRenderLayer, and virtual hooks let
 * subclasses change entries, tabs and click handling.
 */
namespace RALREVAN.WB
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using RALREVAN.TK2D;

    public class Menu_Social : RALREVAN.TK2D.Menu_ScriptedPresentation, RALREVAN.ServerCommunication.StatusListener
    {
        /// <summary>
        /// Handle of the running fill coroutine. FetchUsers and Destroy stop it before anything
        /// else, so a tab switch doesn't leave the old fill adding entries to the new scrollable.
        /// </summary>
        protected IEnumerator m_corElementCreations;
        /// <summary>
        /// Set by the constructor, so Get returns the menu constructed most recently; the finalizer
        /// clears it only if no newer menu has taken its place.
        /// </summary>
        private static Menu_Social s_instance;
        /// <summary>
        /// One of the conditions for adding the Facebook connect entry. The config flag
        /// ShowFacebookEntry, the Friends tab being selected and Facebook not being logged in must
        /// also hold.
        /// </summary>
        private bool m_bAllowFacebookOption;
        /// <summary>
        /// Read by ApplyRenderLayer to choose which of its two render layers to push, so it must be
        /// set before the first push in Create.
        /// </summary>
        private bool m_bAlwaysOnTop;
        private IEnumerator m_corWatchingUsers;
        private IEnumerator m_corStoppedWatchingUsers;
        private IEnumerator m_corAddingEntry;
        /// <summary>
        /// Chooses what OnHelpFlagChanged does when a user's flag clears. FillFriendsScrollable
        /// sets Default (hide the flag) and FillHelpScrollable sets RemoveNonHelpEntry (drop the
        /// entry); the other fills leave the last value in place.
        /// </summary>
        private HelpFlagChangeType m_eHelpFlagChange;
        private RALREVAN.TK2D.Button m_pButton_AddFriends;
        private RALREVAN.TK2D.Button m_pButton_Close;
        /// <summary>
        /// Create resets it to Friends, and only RecreateScrollable changes it afterwards.
        /// FetchUsers switches on it, and several fills check it before adding the Facebook entry.
        /// </summary>
        private SocialManager.SocialType m_eTabType_SelectedTab;
        /// <summary>
        /// IDs passed to the last StartStatusMessageListening call. StopWatchingUsers hands them to
        /// StopStatusMessageListening and then sets this to null, so the same set is never released
        /// twice.
        /// </summary>
        private RALREVAN.ServerCommunication.UserId[] m_ary_pUsers;
        /// <summary>
        /// Parent transform of the close decal. It is given to the close button's
        /// RegisterAnimation, so the button's "Default" animation moves this transform and the
        /// decal under it.
        /// </summary>
        private GameObject m_pGameObject_ScaleHelper;
        /// <summary>
        /// Holds only the tabs that ShouldCreateTab accepted. The selected tab must be one of them,
        /// or the indexers in CreateTabButtons and RecreateScrollable throw.
        /// </summary>
        private Dictionary<SocialManager.SocialType, RALREVAN.TK2D.Button> m_dct_eTabType_to_pButton = new Dictionary<SocialManager.SocialType, RALREVAN.TK2D.Button>();
        /// <summary>
        /// Holds an icon only for created tabs whose Icon_Tabs asset name is not null or empty.
        /// </summary>
        private Dictionary<SocialManager.SocialType, tk2dSprite> m_dct_eTabType_to_pSprite_TabIcon = new Dictionary<SocialManager.SocialType, tk2dSprite>();
        private tk2dSprite m_pSprite_Social;

        /// <summary>
        /// Overwrites the shared instance, so a second menu takes over Get.
        /// </summary>
        public Menu_Social()
        {
            s_instance = this;
        }

        /// <summary>
        /// The finalizer clears the shared instance, unless a newer menu has replaced it.
        /// </summary>
        ~Menu_Social()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        /// <summary>
        /// Steps run in a fixed order. Active tools are turned off, and Destroy clears the objects,
        /// dictionaries and coroutines of any earlier Create so a repeated call doesn't add
        /// duplicate tabs. The flags are stored before ApplyRenderLayer, which reads
        /// m_bAlwaysOnTop.
        /// </summary>
        public void Create(bool bAllowFacebookOption = true, bool bAlwaysOnTop = false)
        {
            ToolManager.Get.DeactivateActiveTools();
            this.Destroy();
            this.m_bAllowFacebookOption = bAllowFacebookOption;
            this.m_bAlwaysOnTop = bAlwaysOnTop;
            this.ApplyRenderLayer();
            JSON_Menus_WB.JSON_Social social = JSONData.Get.Menus_WB.Social;
            this.Create("Menu Social", SpriteDepths.Get.Menu_Social_MinDepth, SpriteDepths.Get.Menu_Social_TouchInterceptor, social.MenuConfig);
            // Must be set before CreateTabButtons, which uses it to choose each tab's depth and
            // which radio button starts pressed.
            this.m_eTabType_SelectedTab = SocialManager.SocialType.Friends;
            this.CreateTabButtons();
            this.m_pButton_Close = RALREVAN.TK2D.TK2DFactory.Get.CreateButton(null, social.Asset_SocialCloseNormal, social.Asset_SocialClosePressed, null, null, 28f, null, null, null, null, new Action<tk2dUIItem>(this.OnClick_Close), base.PositionParent.transform, false);
            this.m_pButton_Close.SetPositionXY(social.Pos_SocialClose.V2);
            // The helper is placed at the close button's own position, and the decal is offset
            // from it by Offset_SocialCloseDecal.
            this.m_pGameObject_ScaleHelper = RALREVAN.TK2D.MTLTK2D.Get.CreateEmptyGameObject("Scale_Helper", base.PositionParent);
            this.m_pGameObject_ScaleHelper.transform.SetPositionXY(social.Pos_SocialClose.V2);
            this.m_pSprite_Social = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite((string) null, social.Asset_SocialCloseDecal, 27f, this.m_pGameObject_ScaleHelper.transform);
            this.m_pSprite_Social.SetPositionXY(social.Offset_SocialCloseDecal.V2);
            this.m_pButton_Close.RegisterAnimation("Default", this.m_pGameObject_ScaleHelper.transform, false, false);
            // Pops the layer pushed at the top of Create. FetchUsers and the fills push and pop
            // their own layers.
            RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer();
            // Builds and starts filling the Friends scrollable before the presentation opens.
            this.FetchUsers();
            base.OpenPresentation();
        }

        /// <summary>
        /// This maps the base menu's depth kinds onto this class's own LocalSpriteDepth values.
        /// </summary>
        public override int ResolveLocalSpriteDepth(RALREVAN.TK2D.Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
        {
            switch (eLocalSpriteDepth)
            {
                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Scroller_Min:
                    return (int) LocalSpriteDepth.Scroller_Min;

                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Scroller_Max:
                    return (int) LocalSpriteDepth.Scroller_Max;

                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.ButtonDecal:
                    return (int) LocalSpriteDepth.ButtonDecal;

                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Button:
                    return (int) LocalSpriteDepth.Button;

                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Text:
                    return (int) LocalSpriteDepth.Text;

                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Text_Outline:
                    return (int) LocalSpriteDepth.Text_Outline;

                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Front:
                    return (int) LocalSpriteDepth.Rectangle_Front;

                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Mid:
                    return (int) LocalSpriteDepth.Rectangle_Mid;

                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Back:
                    return (int) LocalSpriteDepth.Rectangle_Back;

                case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Background:
                    return (int) LocalSpriteDepth.Background;
            }
            // Kinds not listed fall through to 0, which in this class's enum is Tab_Min.
            return 0;
        }

        /// <summary>
        /// Answers true for every world click, with no check of the menu's state.
        /// </summary>
        public override bool ShouldCloseWhenWorldClicked()
        {
            return true;
        }

        /// <summary>
        /// Pushes a layer on the render layer stack, so every caller must call PopRenderLayer
        /// afterwards or later sprites stay on this layer.
        /// </summary>
        private void ApplyRenderLayer()
        {
            if (this.m_bAlwaysOnTop)
            {
                RALREVAN.TK2D.MTLTK2D.Get.PushRenderLayer(10);
            }
            else
            {
                RALREVAN.TK2D.MTLTK2D.Get.PushRenderLayer(8);
            }
        }

        /// <summary>
        /// Only one add runs at a time. If two help flags arrive for unlisted users before the
        /// first query returns, the first coroutine is stopped and only the second user is added.
        /// </summary>
        private void AddNewEntry(RALREVAN.TK2D.ScrollableMenu pCurrentScrollable, RALREVAN.ServerCommunication.UserId pUserId)
        {
            RALREVANEngine.Get.SafeStopCoroutine(ref this.m_corAddingEntry);
            this.m_corAddingEntry = base.TrackCoroutine(this.AddNewEntryImpl(pCurrentScrollable, pUserId), string.Empty);
            RALREVANEngine.Get.StartCoroutine(this.m_corAddingEntry);
        }

        /// <summary>
        /// Asks the server for one user's info. A responseCode of 0 adds an entry with assistance
        /// shown, and any other code is passed with its message to GameLogic's HandleError, so no
        /// entry is added.
        /// </summary>
        private IEnumerator AddNewEntryImpl(RALREVAN.TK2D.ScrollableMenu pCurrentScrollable, RALREVAN.ServerCommunication.UserId pUserId)
        {
            RALREVAN.ServerCommunication.Response<Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo> pResponse = new RALREVAN.ServerCommunication.Response<Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo>();
            yield return RALREVAN.ServerCommunication.Get.QueryUser(pResponse, new RALREVAN.ServerCommunication.UserId?(pUserId));
            if (pResponse.responseCode == 0)
            {
                MenuEntry_Social_User pMenuEntry = this.CreateSocialEntry(pCurrentScrollable, pResponse.data, true, true);
                this.ModifyMenuEntry(pMenuEntry);
            }
            else
            {
                GameLogic.Get.HandleError(pResponse.message);
            }
        }

        private IEnumerator BeginWatchingUsersImpl(RALREVAN.ServerCommunication.UserId[] ary_pUsersToWatch)
        {
            RALREVAN.ServerCommunication.GenericResponse response = new RALREVAN.ServerCommunication.GenericResponse();
            yield return RALREVAN.ServerCommunication.Get.WatchUsersStatus(ary_pUsersToWatch, this, response);
            if (response.responseCode != 0)
            {
                GameLogic.Get.HandleError(response.message);
            }
        }

        /// <summary>
        /// Stops listening to the previous set first, then keeps the new array so the next stop can
        /// release it. An empty array is still stored and passed on.
        /// </summary>
        private void BeginWatchingUsers(RALREVAN.ServerCommunication.UserId[] ary_pUsersToWatch)
        {
            this.StopWatchingUsers();
            this.m_ary_pUsers = ary_pUsersToWatch;
            RALREVANEngine.Get.SafeStopCoroutine(ref this.m_corWatchingUsers);
            this.m_corWatchingUsers = base.TrackCoroutine(StatusListenerManager.Get.StartStatusMessageListening(ary_pUsersToWatch), string.Empty);
            RALREVANEngine.Get.StartCoroutine(this.m_corWatchingUsers);
        }

        /// <summary>
        /// Only closes the presentation. Objects and coroutines live until Destroy.
        /// </summary>
        public override void Close()
        {
            base.ClosePresentation();
        }

        /// <summary>
        /// Used by the RecentHelpers tab: replaces the "Social" scrollable with the default layout
        /// and sets the tab title.
        /// </summary>
        private void CreateDefaultScrollable(RALREVAN.TK2D.RALREVANText.JSON_TextConfig pTitleConfig, string strTitleText)
        {
            this.ApplyRenderLayer();
            this.DestroyScrollableMenu("Social");
            JSON_Menus_WB.JSON_Social social = JSONData.Get.Menus_WB.Social;
            this.CreateScrollable(social.ScrollableMenuConfig_Default);
            this.CreateTitleForTab(pTitleConfig, strTitleText);
            RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer();
        }

        /// <summary>
        /// With bDisplayAsDefault false, FetchUsers' case, this builds the Friends layout plus the
        /// Add Friends button, whose label text is registered as the button's animation target.
        /// With true, it uses the default layout and no button.
        /// </summary>
        private void CreateFriendsScrollable(bool bDisplayAsDefault)
        {
            this.ApplyRenderLayer();
            JSON_Menus_WB.JSON_Social social = JSONData.Get.Menus_WB.Social;
            this.DestroyScrollableMenu("Social");
            if (!bDisplayAsDefault)
            {
                this.CreateScrollable(social.ScrollableMenuConfig_Friends);
                this.m_pButton_AddFriends = RALREVAN.TK2D.TK2DFactory.Get.CreateSlicedButton(null, social.Asset_AddFriends_Normal, social.Asset_AddFriends_Pressed, social.Borders_AddFriends, social.AddFriends_Anchor, null, null, this.ResolveLocalSpriteDepth(RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Button), null, null, null, null, new Action<tk2dUIItem>(this.OnClick_AddFriends), base.PositionParent.transform, false);
                this.m_pButton_AddFriends.SetPositionXY(social.Pos_AddFriends.V2);
                this.m_pButton_AddFriends.SetDimensions(social.Size_AddFriends.V2);
                base.SetText("Add_Friends", social.TextConfig_AddFriends, social.TextKey_AddFriends.LocalizeKey(), null);
                this.m_pButton_AddFriends.RegisterAnimation("Default", base.GetText("Add_Friends").transform, false, false);
            }
            else
            {
                this.CreateScrollable(social.ScrollableMenuConfig_Default);
            }
            this.CreateTitleForTab(social.TextConfig_TitleFriends, social.TextKey_TitleFriends.LocalizeKey());
            RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer();
        }

        /// <summary>
        /// Every tab uses the same name "Social", which is why each builder destroys the old
        /// scrollable by that name first. Entry taps reach OnClick_Entry with the tapped index, and
        /// the ScrollableMenu_Social type supplies the scroller's own depth mapping.
        /// </summary>
        private RALREVAN.TK2D.ScrollableMenu CreateScrollable(RALREVAN.TK2D.JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig pConfig)
        {
            RALREVAN.TK2D.ScrollableMenu menu = this.CreateScrollableMenu("Social", pConfig, new Action<int>(this.OnClick_Entry), null, null, null, null, null, typeof(ScrollableMenu_Social), true, -1, null, false, null, false);
            menu.SetBackgroundAsset(pConfig.Asset_ScrollerBorder, pConfig.Border_ScrollBorder, tk2dBaseSprite.Anchor.UpperLeft);
            return menu;
        }

        /// <summary>
        /// Factory for user rows, which subclasses may override. Guestbook and follower rows pass
        /// false for bShowAssistance, and every other fill passes true.
        /// </summary>
        protected virtual MenuEntry_Social_User CreateSocialEntry(RALREVAN.TK2D.ScrollableMenu pScrollable, Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo pInfo, bool bShowAssistance, bool bProfileBackgroundDisplayed)
        {
            return new MenuEntry_Social_User(pScrollable, pInfo, bShowAssistance, bProfileBackgroundDisplayed);
        }

        /// <summary>
        /// Runs right after each CreateSocialEntry call; the default only sets the level icon color
        /// to white.
        /// </summary>
        protected virtual void ModifyMenuEntry(MenuEntry_Social_User pMenuEntry)
        {
            pMenuEntry.SetIconLevelColor(Color.white);
        }

        /// <summary>
        /// Sets VisitManager's flags before the visit starts. The social menu is set to reopen on
        /// arrival only if it is showing at tap time. The coroutine ends at once, so all of this
        /// runs on its first step.
        /// </summary>
        protected virtual IEnumerator HandleClickUserEntry(MenuEntry_Social_User pEntry)
        {
            VisitManager.Get.SetVisitOccurredThroughPlayerMarketListings(false);
            VisitManager.Get.SetShouldOpenStorefrontOnArrival(false);
            VisitManager.Get.SetShouldOpenSocialMenuOnArrival(this.Showing);
            MenuClickHandler.Get.OnClick_Visit(new RALREVAN.ServerCommunication.UserId?((RALREVAN.ServerCommunication.UserId) pEntry.UserInfo.Id));
            yield break;
        }

        /// <summary>
        /// When true, FillFriendsScrollable puts the NPC world entry at the top of the friends
        /// list.
        /// </summary>
        protected virtual bool ShouldShowNPCWorld()
        {
            return true;
        }

        /// <summary>
        /// Filters tabs in CreateTabButtons; the default creates all of them.
        /// </summary>
        protected virtual bool ShouldCreateTab(SocialManager.SocialType eTabType)
        {
            return true;
        }

        /// <summary>
        /// Called while filling friends, after the NPC entry and before the friends fetch, so
        /// subclass entries sit above the fetched friends.
        /// </summary>
        protected virtual void CreateUniqueFriendEntries(RALREVAN.TK2D.ScrollableMenu pScrollableMenu)
        {
        }

        /// <summary>
        /// Gets taps on entries that are neither user rows nor of type MenuEntry_Social_Special
        /// exactly.
        /// </summary>
        protected virtual void HandleUniqueEntry(RALREVAN.TK2D.MenuEntry_Base pEntry)
        {
        }

        /// <summary>
        /// Called after the invite process and the InviteFinishDelay wait end.
        /// </summary>
        protected virtual void LogEvent_AddFriends(RALREVAN.Social.SocialServiceType eService)
        {
        }

        /// <summary>
        /// The selected tab gets depth SelectedTab (32) and the others UnselectedTab (34). Size and
        /// position come from config tables keyed by tab. ButtonInfo stores the tab's integer
        /// value, which OnClick_Tab reads back to learn which tab was tapped.
        /// </summary>
        private RALREVAN.TK2D.Button CreateTabButton(SocialManager.SocialType eTabType)
        {
            LocalSpriteDepth tabDepth;
            if (this.m_eTabType_SelectedTab == eTabType)
            {
                tabDepth = LocalSpriteDepth.SelectedTab;
            }
            else
            {
                tabDepth = LocalSpriteDepth.UnselectedTab;
            }
            RALREVAN.TK2D.Button button = RALREVAN.TK2D.TK2DFactory.Get.CreateSlicedButton(null, JSONData.Get.Menus_WB.Social.TabButtons.Asset_Normal, JSONData.Get.Menus_WB.Social.TabButtons.Asset_Pressed, null, tk2dBaseSprite.Anchor.MiddleCenter, null, null, (int) tabDepth, null, null, null, null, new Action<tk2dUIItem>(this.OnClick_Tab), base.PositionParent.transform, false);
            button.SetDimensions(JSONData.Get.Menus_WB.Social.TabButtons.Size_Tabs[eTabType].V2);
            button.SetPositionXY(JSONData.Get.Menus_WB.Social.TabButtons.Pos_Tabs[eTabType].V2);
            button.ButtonInfo = (int) eTabType;
            return button;
        }

        /// <summary>
        /// Walks each tab value from 0 up to COUNT minus 1 and skips those ShouldCreateTab rejects.
        /// The buttons are grouped as radio buttons, so pressing one releases the rest, and the
        /// selected tab starts pressed.
        /// </summary>
        private void CreateTabButtons()
        {
            JSON_Menus_WB.JSON_Social.ScreenPositions_Menus_Social_TabButtons tabButtons = JSONData.Get.Menus_WB.Social.TabButtons;
            int iTabType = 0;
            while (iTabType < (int) SocialManager.SocialType.COUNT)
            {
                SocialManager.SocialType key = (SocialManager.SocialType) iTabType;
                if (this.ShouldCreateTab(key))
                {
                    RALREVAN.TK2D.Button button = this.CreateTabButton(key);
                    this.m_dct_eTabType_to_pButton.Add(key, button);
                    // Tabs with an empty icon name get a button but no icon sprite.
                    if (!string.IsNullOrEmpty(tabButtons.Icon_Tabs[key]))
                    {
                        tk2dSprite sprite = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite((string) null, tabButtons.Icon_Tabs[key], 0x1b, base.PositionParent.transform);
                        sprite.SetPositionXY(tabButtons.Pos_Icon_Tabs[key].V2);
                        this.m_dct_eTabType_to_pSprite_TabIcon.Add(key, sprite);
                    }
                }
                iTabType++;
            }
            RALREVAN.TK2D.Button.MakeRadioButtons(new List<RALREVAN.TK2D.Button>(this.m_dct_eTabType_to_pButton.Values));
            this.m_dct_eTabType_to_pButton[this.m_eTabType_SelectedTab].SetRadioToggleStateToPressed();
        }

        /// <summary>
        /// A null title is shown as an empty string.
        /// </summary>
        private void CreateTitleForTab(RALREVAN.TK2D.RALREVANText.JSON_TextConfig pConfig, string strText)
        {
            base.SetText("Title", pConfig, strText ?? string.Empty, null);
        }

        /// <summary>
        /// Shows the connecting text, then runs the login. Success is judged by IsServiceLoggedIn,
        /// not by pResult. When logged in, the scrollable is rebuilt through FetchUsers, and the
        /// connect entry is no longer added because the service is now logged in. Otherwise the
        /// button text comes back, the entry that OnClick_Entry disabled is enabled again, and the
        /// cancelled menu opens.
        /// </summary>
        public IEnumerator ConnectToFacebook(MenuEntry_Social_Special pEntry)
        {
            pEntry.SetText(JSONData.Get.Menus_WB.Social.TextKey_FacebookConnectingText.LocalizeKey());
            RALREVAN.Social.SocialResult pResult = new RALREVAN.Social.SocialResult();
            yield return RALREVANEngine.Get.StartCoroutine(base.TrackCoroutine(RALREVAN.IdentityManager.Get.LoginToAuthenticator(RALREVAN.Social.SocialServiceType.Facebook, pResult), string.Empty));
            if (SocialServiceManager.Get.IsServiceLoggedIn(RALREVAN.Social.SocialServiceType.Facebook))
            {
                this.DestroyScrollableMenu("Social");
                this.FetchUsers();
            }
            else
            {
                pEntry.SetText(JSONData.Get.Menus_WB.Social.TextKey_FacebookConnectButtonText.LocalizeKey());
                pEntry.SetEnabled(true);
                Menu_FacebookSignInCancelled.Get.Create();
            }
        }

        /// <summary>
        /// The guestbook and followers tabs share one layout. The header text goes under the key
        /// "GuestbookOrFollower", and bGuestbook picks the matching title.
        /// </summary>
        private void CreateGuestbookOrFollowerScrollable(string strText, RALREVAN.TK2D.RALREVANText.JSON_TextConfig pConfig, bool bGuestbook)
        {
            this.ApplyRenderLayer();
            this.DestroyScrollableMenu("Social");
            JSON_Menus_WB.JSON_Social social = JSONData.Get.Menus_WB.Social;
            this.CreateScrollable(social.ScrollableMenuConfig_Guestbook);
            base.SetText("GuestbookOrFollower", pConfig, strText ?? string.Empty, null);
            if (bGuestbook)
            {
                this.CreateTitleForTab(social.TextConfig_TitleGuestbook, social.TextKey_TitleGuestbook.LocalizeKey());
            }
            else
            {
                this.CreateTitleForTab(social.TextConfig_TitleFollowers, social.TextKey_TitleFollowers.LocalizeKey());
            }
            RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer();
        }

        /// <summary>
        /// Builds the Help tab's default layout and title; FillHelpScrollable adds the rows later.
        /// </summary>
        private void CreateHelpScrollable()
        {
            this.ApplyRenderLayer();
            this.DestroyScrollableMenu("Social");
            JSON_Menus_WB.JSON_Social social = JSONData.Get.Menus_WB.Social;
            RALREVAN.TK2D.ScrollableMenu scrollable = this.CreateScrollable(social.ScrollableMenuConfig_Default);
            this.CreateTitleForTab(social.TextConfig_TitleHelp, social.TextKey_TitleHelp.LocalizeKey());
            if ((social.ShowFacebookEntry && this.m_bAllowFacebookOption) && ((this.m_eTabType_SelectedTab == SocialManager.SocialType.Friends) && !SocialServiceManager.Get.IsServiceLoggedIn(RALREVAN.Social.SocialServiceType.Facebook)))
            {
                new MenuEntry_Social_Special(scrollable, JSONData.Get.Menus_WB.Social.TextKey_FacebookConnectButtonText.LocalizeKey());
            }
            RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer();
        }

        /// <summary>
        /// Tracked coroutines are stopped first so no fill writes into objects freed below. The
        /// base Destroy runs last.
        /// </summary>
        public override void Destroy()
        {
            this.StopAllTrackedCoroutines();
            RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref this.m_pButton_Close);
            RALREVAN.TK2D.MTLTK2D.SafeDestroy<tk2dSprite>(ref this.m_pSprite_Social);
            RALREVANEngine.SafeDestroy(ref this.m_pGameObject_ScaleHelper);
            // Clearing matters because CreateTabButtons uses Add, which throws if a key is already
            // present.
            RALREVAN.TK2D.MTLTK2D.SafeDestroyAndClear<SocialManager.SocialType, RALREVAN.TK2D.Button>(this.m_dct_eTabType_to_pButton);
            RALREVAN.TK2D.MTLTK2D.SafeDestroyAndClear<SocialManager.SocialType, tk2dSprite>(this.m_dct_eTabType_to_pSprite_TabIcon);
            RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref this.m_pButton_AddFriends);
            RALREVANEngine.Get.SafeStopCoroutine(ref this.m_corElementCreations);
            RALREVANEngine.Get.SafeStopCoroutine(ref this.m_corWatchingUsers);
            RALREVANEngine.Get.SafeStopCoroutine(ref this.m_corStoppedWatchingUsers);
            base.Destroy();
        }

        /// <summary>
        /// The Add Friends button is destroyed every time because only the Friends builder makes it
        /// again. Each case builds its scrollable at once, and the rows are added later by the fill
        /// coroutine started at the end.
        /// </summary>
        protected void FetchUsers()
        {
            RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref this.m_pButton_AddFriends);
            RALREVANEngine.Get.SafeStopCoroutine(ref this.m_corWatchingUsers);
            RALREVANEngine.Get.SafeStopCoroutine(ref this.m_corElementCreations);
            JSON_Menus_WB.JSON_Social social = JSONData.Get.Menus_WB.Social;
            IEnumerator enumerator = null;
            switch (this.m_eTabType_SelectedTab)
            {
                case SocialManager.SocialType.Guestbook:
                {
                    string strGuestbookText = social.TextKey_Guestbook.LocalizeKey();
                    this.CreateGuestbookOrFollowerScrollable(strGuestbookText, JSONData.Get.Menus_WB.Social.TextConfig_GuestbookCount, true);
                    enumerator = this.FillGuestbookOrFollowerScrollable(true);
                    break;
                }
                case SocialManager.SocialType.Followers:
                {
                    string strFollowersText = social.TextKey_Followers.LocalizeKey();
                    this.CreateGuestbookOrFollowerScrollable(strFollowersText, JSONData.Get.Menus_WB.Social.TextConfig_FollowerCount, false);
                    enumerator = this.FillGuestbookOrFollowerScrollable(false);
                    break;
                }
                case SocialManager.SocialType.Friends:
                    this.CreateFriendsScrollable(false);
                    enumerator = this.FillFriendsScrollable();
                    break;

                case SocialManager.SocialType.RecentHelpers:
                    this.CreateDefaultScrollable(social.TextConfig_TitleLastHelpers, social.TextKey_TitleLastHelpers.LocalizeKey());
                    enumerator = this.FillRecentHelperScrollable();
                    break;

                case SocialManager.SocialType.Help:
                    this.CreateHelpScrollable();
                    enumerator = this.FillHelpScrollable();
                    break;
            }
            // Tracked by the base, so StopAllTrackedCoroutines in Destroy also ends it.
            this.m_corElementCreations = base.TrackCoroutine(enumerator, string.Empty);
            RALREVANEngine.Get.StartCoroutine(this.m_corElementCreations);
        }

        /// <summary>
        /// The code before the first yield runs at once when the coroutine starts. The layer is
        /// popped before the wait and pushed again after it, so it isn't left pushed while other
        /// code runs during the fetch.
        /// </summary>
        private IEnumerator FillFriendsScrollable()
        {
            this.ApplyRenderLayer();
            UserInfoCache pUserInfoCache = UserInfoCache.Get;
            RALREVAN.TK2D.ScrollableMenu pScrollableMenu = this.GetScrollableMenu("Social");
            if (this.ShouldShowNPCWorld())
            {
                MenuEntry_Social_User pNPCEntry = this.CreateSocialEntry(pScrollableMenu, pUserInfoCache.GetNPCUserInfo(), true, true);
                this.ModifyMenuEntry(pNPCEntry);
            }
            this.CreateUniqueFriendEntries(pScrollableMenu);
            RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer();
            // In offline mode nothing is fetched, and the rows come from whatever friends the
            // cache already holds.
            if (!RALREVAN.DebugOptions.Get.OfflineMode)
            {
                yield return RALREVANEngine.Get.StartCoroutine(base.TrackCoroutine(pUserInfoCache.FetchFriends(false), string.Empty));
            }
            this.ApplyRenderLayer();
            if (JSONData.Get.Menus_WB.Social.ShowFacebookEntry && this.m_bAllowFacebookOption && (this.m_eTabType_SelectedTab == SocialManager.SocialType.Friends) && !SocialServiceManager.Get.IsServiceLoggedIn(RALREVAN.Social.SocialServiceType.Facebook))
            {
                new MenuEntry_Social_Special(pScrollableMenu, JSONData.Get.Menus_WB.Social.TextKey_FacebookConnectButtonText.LocalizeKey());
            }
            List<RALREVAN.ServerCommunication.UserId> lst_pWatchedUserIDs = new List<RALREVAN.ServerCommunication.UserId>();
            List<Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo> lst_pFriends = pUserInfoCache.Friends;
            // Sorts by Xp from highest to lowest, so friends with 120 and 300 are listed 300
            // first.
            lst_pFriends.Sort((x, y) => y.Xp.Value.CompareTo(x.Xp.Value));
            int iNumFriends = lst_pFriends.Count;
            for (int i = 0; i < iNumFriends; i++)
            {
                Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo pFriendInfo = lst_pFriends[i];
                // Friends with an empty Id still get a row but are not watched, so help flag
                // changes never reach them.
                if (!pFriendInfo.Id.IsEmpty)
                {
                    lst_pWatchedUserIDs.Add(new RALREVAN.ServerCommunication.UserId(pFriendInfo.Id));
                }
                MenuEntry_Social_User pMenuEntry = this.CreateSocialEntry(pScrollableMenu, pFriendInfo, true, true);
                this.ModifyMenuEntry(pMenuEntry);
            }
            // Set before listening starts, so a flag that clears for a listed friend hides the
            // flag instead of removing the row.
            this.m_eHelpFlagChange = HelpFlagChangeType.Default;
            this.BeginWatchingUsers(lst_pWatchedUserIDs.ToArray());
            RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer();
        }

        /// <summary>
        /// Fetches visitors for the guestbook or the following list for followers, then shows the
        /// count and one row per user, with assistance not shown.
        /// </summary>
        private IEnumerator FillGuestbookOrFollowerScrollable(bool bGuestbook)
        {
            UserInfoCache pUserInfoCache = UserInfoCache.Get;
            if (bGuestbook)
            {
                yield return RALREVANEngine.Get.StartCoroutine(base.TrackCoroutine(pUserInfoCache.FetchVisitors(), string.Empty));
            }
            else
            {
                yield return RALREVANEngine.Get.StartCoroutine(base.TrackCoroutine(pUserInfoCache.FetchFollowing(), string.Empty));
            }
            this.ApplyRenderLayer();
            JSON_Menus_WB.JSON_Social social = JSONData.Get.Menus_WB.Social;
            List<Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo> lst_pUserInfo = bGuestbook ? pUserInfoCache.Visitors : pUserInfoCache.Followers;
            RALREVAN.TK2D.RALREVANText.JSON_TextConfig pAmountConfig = bGuestbook ? social.TextConfig_GuestbookCount_Amount : social.TextConfig_FollowerCount_Amount;
            int iNumberOfUsers = lst_pUserInfo.Count;
            // Shows the number of users fetched, for example "12" for twelve visitors, next to the
            // header text.
            base.SetText("GuestbookOrFollower_Amount", pAmountConfig, iNumberOfUsers.ToString(), null);
            RALREVAN.TK2D.ScrollableMenu pScrollableMenu = this.GetScrollableMenu("Social");
            if (social.ShowFacebookEntry && this.m_bAllowFacebookOption && (this.m_eTabType_SelectedTab == SocialManager.SocialType.Friends) && !SocialServiceManager.Get.IsServiceLoggedIn(RALREVAN.Social.SocialServiceType.Facebook))
            {
                new MenuEntry_Social_Special(pScrollableMenu, JSONData.Get.Menus_WB.Social.TextKey_FacebookConnectButtonText.LocalizeKey());
            }
            for (int i = 0; i < iNumberOfUsers; i++)
            {
                MenuEntry_Social_User pMenuEntry = this.CreateSocialEntry(pScrollableMenu, lst_pUserInfo[i], false, true);
                this.ModifyMenuEntry(pMenuEntry);
            }
            RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer();
        }

        /// <summary>
        /// Lists a helper only if at least one of its tasks has an empty HelperId; the break keeps
        /// it to one row per helper. For tasks [helped, unhelped], the row is added at the second
        /// task. A helper with null Tasks counts as zero tasks and gets no row.
        /// </summary>
        private IEnumerator FillHelpScrollable()
        {
            UserInfoCache pUserInfoCache = UserInfoCache.Get;
            yield return RALREVANEngine.Get.StartCoroutine(base.TrackCoroutine(pUserInfoCache.FetchRecentHelpers(), string.Empty));
            this.ApplyRenderLayer();
            RALREVAN.TK2D.ScrollableMenu pScrollableMenu = this.GetScrollableMenu("Social");
            List<RALREVAN.ServerCommunication.UserId> lst_pWatchedUserIDs = new List<RALREVAN.ServerCommunication.UserId>();
            List<Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo> lst_pHelperInfo = pUserInfoCache.Helpers;
            int iNumHelpers = lst_pHelperInfo.Count;
            for (int iHelperIndex = 0; iHelperIndex < iNumHelpers; iHelperIndex++)
            {
                Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo pCurrentData = lst_pHelperInfo[iHelperIndex];
                // Helpers are watched whether or not they got a row, so a flag raised later can
                // add them through AddNewEntry.
                if (!pCurrentData.Id.IsEmpty)
                {
                    lst_pWatchedUserIDs.Add(new RALREVAN.ServerCommunication.UserId(pCurrentData.Id));
                }
                Google.Protobuf.Collections.RepeatedField<Ralrevan.Gameserver.Worldbuilder.Proto.TaskList.Types.HelpTask> pTaskList = (pCurrentData.Tasks != null) ? pCurrentData.Tasks.Tasks : null;
                int iNumTasks = (pTaskList != null) ? pTaskList.Count : 0;
                for (int i = 0; i < iNumTasks; i++)
                {
                    Ralrevan.Gameserver.Worldbuilder.Proto.TaskList.Types.HelpTask pCurrentTask = pTaskList[i];
                    if (pCurrentTask.HelperId.IsEmpty)
                    {
                        MenuEntry_Social_User pMenuEntry = this.CreateSocialEntry(pScrollableMenu, pCurrentData, true, true);
                        this.ModifyMenuEntry(pMenuEntry);
                        break;
                    }
                }
            }
            // On this tab a helper whose flag clears is taken off the list instead of having the
            // flag hidden.
            this.m_eHelpFlagChange = HelpFlagChangeType.RemoveNonHelpEntry;
            this.BeginWatchingUsers(lst_pWatchedUserIDs.ToArray());
            RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer();
        }

        /// <summary>
        /// Lists every recent helper, with no task filter and no status listening.
        /// </summary>
        private IEnumerator FillRecentHelperScrollable()
        {
            UserInfoCache pUserInfoCache = UserInfoCache.Get;
            yield return RALREVANEngine.Get.StartCoroutine(base.TrackCoroutine(pUserInfoCache.FetchRecentHelpers(), string.Empty));
            this.ApplyRenderLayer();
            RALREVAN.TK2D.ScrollableMenu pScrollableMenu = this.GetScrollableMenu("Social");
            List<Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo> lst_pHelpers = pUserInfoCache.Helpers;
            int iNumHelpers = lst_pHelpers.Count;
            for (int i = 0; i < iNumHelpers; i++)
            {
                MenuEntry_Social_User pMenuEntry = this.CreateSocialEntry(pScrollableMenu, lst_pHelpers[i], true, true);
                this.ModifyMenuEntry(pMenuEntry);
            }
            RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer();
        }

        /// <summary>
        /// Turns a depth name into its value, for example "Button" gives 28.
        /// </summary>
        protected override int GetDepth(string strDepth)
        {
            return (int) strDepth.ToEnum<LocalSpriteDepth>();
        }

        /// <summary>
        /// Reads back the tab value that CreateTabButton stored in ButtonInfo; values outside 0 to
        /// COUNT minus 1 are ignored.
        /// </summary>
        private void OnClick_Tab(tk2dUIItem pItem)
        {
            int iTabType = (int) pItem.GetComponent<RALREVAN.TK2D.Button>().ButtonInfo;
            if ((iTabType >= 0) && (iTabType < (int) SocialManager.SocialType.COUNT))
            {
                this.RecreateScrollable((SocialManager.SocialType) iTabType);
            }
        }

        private void OnClick_AddFriends(tk2dUIItem pItem)
        {
            // The coroutine is tracked, so Destroy stops an invite that is still running.
            RALREVANEngine.Get.StartCoroutine(base.TrackCoroutine(this.OnClick_AddFriendsImpl(), string.Empty));
        }

        /// <summary>
        /// The collider stays off for the whole process so repeated taps can't start a second one.
        /// </summary>
        private IEnumerator OnClick_AddFriendsImpl()
        {
            this.m_pButton_AddFriends.DisableCollider();
            RALREVAN.Social.SocialResult pResult = new RALREVAN.Social.SocialResult();
            if (!SocialServiceManager.Get.IsServiceLoggedIn(RALREVAN.Social.SocialServiceType.Facebook))
            {
                yield return RALREVANEngine.Get.StartCoroutine(base.TrackCoroutine(RALREVAN.IdentityManager.Get.LoginToAuthenticator(RALREVAN.Social.SocialServiceType.Facebook, pResult), string.Empty));
                // On success the OnFacebookLoggedIn hook runs and the invite goes ahead. On
                // failure the cancelled menu opens, the button works again and the invite is
                // skipped.
                if (pResult.Succeeded)
                {
                    this.OnFacebookLoggedIn();
                }
                else
                {
                    Menu_FacebookSignInCancelled.Get.Create();
                    this.m_pButton_AddFriends.EnableCollider();
                    yield break;
                }
            }
            // pResult, already used by the login, is reused for the invite call.
            yield return SocialServiceManager.Get.BeginInviteToGameProcess(RALREVAN.Social.SocialServiceType.Facebook, pResult);
            yield return new WaitForSeconds(JSONData.Get.Menus_WB.Social.InviteFinishDelay);
            this.LogEvent_AddFriends(RALREVAN.Social.SocialServiceType.Facebook);
            this.m_pButton_AddFriends.EnableCollider();
        }

        /// <summary>
        /// The index points into the "Social" scrollable's current entries. User rows match by
        /// "is", so subclasses count. The special entry must match its type exactly, so any
        /// subclass of it goes to HandleUniqueEntry.
        /// </summary>
        private void OnClick_Entry(int iIndex)
        {
            RALREVAN.TK2D.MenuEntry_Base pClickedEntry = this.GetScrollableMenu("Social").Entries[iIndex];
            if (pClickedEntry is MenuEntry_Social_User)
            {
                MenuEntry_Social_User pEntry = (MenuEntry_Social_User) pClickedEntry;
                RALREVANEngine.Get.StartCoroutine(base.TrackCoroutine(this.HandleClickUserEntry(pEntry), string.Empty));
            }
            else if (pClickedEntry.GetType() == typeof(MenuEntry_Social_Special))
            {
                MenuEntry_Social_Special special = (MenuEntry_Social_Special) pClickedEntry;
                // A disabled special entry ignores taps, so a second tap during a connect doesn't
                // start another login.
                if (special.Enabled)
                {
                    special.SetEnabled(false);
                    RALREVANEngine.Get.StartCoroutine(base.TrackCoroutine(this.ConnectToFacebook(special), string.Empty));
                }
            }
            else
            {
                this.HandleUniqueEntry(pClickedEntry);
            }
        }

        public override void OnClick_Close(tk2dUIItem pItem)
        {
            this.Close();
        }

        /// <summary>
        /// Event state and group score updates are ignored by this menu; only help flag changes act
        /// on entries.
        /// </summary>
        public void OnEventStateChanged(RALREVAN.ServerCommunication.UserId pUserId, int iEventType)
        {
        }

        public void OnGroupScoreUpdated(RALREVAN.ServerCommunication.UserId userId, Ralrevan.Gameserver.Worldbuilder.Proto.UpdateGroupScore pScoreUpdate)
        {
        }

        /// <summary>
        /// Acts only while showing on the Help or Friends tab. Rows are searched in order for a
        /// matching Id. A raised flag shows it on the found row, or queries and adds a row if none
        /// is found. A cleared flag hides or removes the row, depending on m_eHelpFlagChange, and
        /// is ignored for users with no row.
        /// </summary>
        public void OnHelpFlagChanged(RALREVAN.ServerCommunication.UserId userId, bool flag)
        {
            if (this.Showing && ((this.m_eTabType_SelectedTab == SocialManager.SocialType.Help) || (this.m_eTabType_SelectedTab == SocialManager.SocialType.Friends)))
            {
                RALREVAN.TK2D.ScrollableMenu menu = this.GetScrollableMenu("Social");
                List<RALREVAN.TK2D.MenuEntry_Base> entries = menu.Entries;
                int? userEntryIndex = null;
                for (int i = 0; i < entries.Count; i++)
                {
                    if (entries[i] is MenuEntry_Social_User)
                    {
                        MenuEntry_Social_User user = (MenuEntry_Social_User) entries[i];
                        if (user.UserInfo.Id == userId._id)
                        {
                            userEntryIndex = new int?(i);
                            break;
                        }
                    }
                }
                if (flag)
                {
                    if (userEntryIndex.HasValue)
                    {
                        MenuEntry_Social_User flaggedUser = (MenuEntry_Social_User) entries[userEntryIndex.Value];
                        flaggedUser.ShowHelpFlag();
                    }
                    else
                    {
                        this.AddNewEntry(menu, userId);
                    }
                }
                else if (userEntryIndex.HasValue)
                {
                    switch (this.m_eHelpFlagChange)
                    {
                        case HelpFlagChangeType.Default:
                        {
                            MenuEntry_Social_User clearedUser = (MenuEntry_Social_User) entries[userEntryIndex.Value];
                            clearedUser.HideHelpFlag();
                            break;
                        }
                        case HelpFlagChangeType.RemoveNonHelpEntry:
                            menu.RemoveEntry(userEntryIndex.Value);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Called only after a login started by the Add Friends button succeeds.
        /// </summary>
        protected virtual void OnFacebookLoggedIn()
        {
        }

        /// <summary>
        /// Selecting the tab already shown does nothing. Otherwise the text keys of every tab are
        /// cleared, so no header from the old tab stays on screen. The old and new tab buttons swap
        /// depths, and the scrollable is rebuilt for the new tab.
        /// </summary>
        protected virtual void RecreateScrollable(SocialManager.SocialType eTabType)
        {
            if (this.m_eTabType_SelectedTab != eTabType)
            {
                this.ClearText("Title");
                this.ClearText("Add_Friends");
                this.ClearText("GuestbookOrFollower");
                this.ClearText("GuestbookOrFollower_Amount");
                this.m_dct_eTabType_to_pButton[this.m_eTabType_SelectedTab].SetLocalDepth((int) LocalSpriteDepth.UnselectedTab);
                this.m_eTabType_SelectedTab = eTabType;
                this.m_dct_eTabType_to_pButton[this.m_eTabType_SelectedTab].SetLocalDepth((int) LocalSpriteDepth.SelectedTab);
                this.DestroyScrollableMenu("Social");
                this.FetchUsers();
            }
        }

        /// <summary>
        /// Starts releasing the last watched set, stopping any release still running first, and
        /// forgets the array so a later call doesn't release it again.
        /// </summary>
        private void StopWatchingUsers()
        {
            RALREVANEngine.Get.SafeStopCoroutine(ref this.m_corStoppedWatchingUsers);
            if (this.m_ary_pUsers != null)
            {
                this.m_corStoppedWatchingUsers = base.TrackCoroutine(StatusListenerManager.Get.StopStatusMessageListening(this.m_ary_pUsers), string.Empty);
                RALREVANEngine.Get.StartCoroutine(this.m_corStoppedWatchingUsers);
                this.m_ary_pUsers = null;
            }
        }

        /// <summary>
        /// Destroys the menu, not just closes it, as soon as the interact-with-object tool becomes
        /// active while the menu shows.
        /// </summary>
        public override void Update(float fDeltaTime)
        {
            base.Update(fDeltaTime);
            if (this.Showing && ToolManager.Get.GetTool<Tool_InteractWithObject>().Active)
            {
                this.Destroy();
            }
        }

        public bool AlwaysOnTop
        {
            get
            {
                return this.m_bAlwaysOnTop;
            }
        }

        /// <summary>
        /// Returns the instance set by the most recent constructor, or null after the finalizer has
        /// cleared it.
        /// </summary>
        public static Menu_Social Get
        {
            get
            {
                return s_instance;
            }
        }

        /// <summary>
        /// Set by the fills and read by OnHelpFlagChanged when a flag clears.
        /// </summary>
        private enum HelpFlagChangeType
        {
            Default,
            RemoveNonHelpEntry
        }

        /// <summary>
        /// Scroller type passed to CreateScrollableMenu so the scroller's depth kinds map onto the
        /// values below. Kinds not listed fall back to 0, which is Scroller_Border.
        /// </summary>
        public class ScrollableMenu_Social : RALREVAN.TK2D.ScrollableMenu
        {
            public ScrollableMenu_Social()
            {
            }

            public override int ResolveLocalSpriteDepth(RALREVAN.TK2D.ScrollableMenu.LocalSpriteDepth eLocalSpriteDepth)
            {
                switch (eLocalSpriteDepth)
                {
                    case RALREVAN.TK2D.ScrollableMenu.LocalSpriteDepth.Scroller_Border:
                        return (int) LocalSpriteDepth.Scroller_Border;

                    case RALREVAN.TK2D.ScrollableMenu.LocalSpriteDepth.Scroller_Mask_Start:
                        return (int) LocalSpriteDepth.Scroller_Mask_Start;

                    case RALREVAN.TK2D.ScrollableMenu.LocalSpriteDepth.Entry_MinDepth:
                        return (int) LocalSpriteDepth.Entry_MinDepth;

                    case RALREVAN.TK2D.ScrollableMenu.LocalSpriteDepth.Entry_MaxDepth:
                        return (int) LocalSpriteDepth.Entry_MaxDepth;

                    case RALREVAN.TK2D.ScrollableMenu.LocalSpriteDepth.Scroller_Background:
                        return (int) LocalSpriteDepth.Scroller_Background;

                    case RALREVAN.TK2D.ScrollableMenu.LocalSpriteDepth.Scroller_Mask_End:
                        return (int) LocalSpriteDepth.Scroller_Mask_End;
                }
                return 0;
            }

            /// <summary>
            /// Entries get depths from 2 to 16, between mask start (1) and background (17), with
            /// mask end at 18.
            /// </summary>
            public enum LocalSpriteDepth
            {
                Scroller_Border = 0,
                Scroller_Mask_Start = 1,
                Entry_MinDepth = 2,
                Entry_MaxDepth = 0x10,
                Scroller_Background = 0x11,
                Scroller_Mask_End = 0x12,
                COUNT = 0x13,
                LAST = 0x12
            }
        }

        /// <summary>
        /// Values used by ResolveLocalSpriteDepth, GetDepth and the tab buttons. A tab moves
        /// between SelectedTab (32) and UnselectedTab (34), which puts Background (33) between the
        /// two states.
        /// </summary>
        public enum LocalSpriteDepth
        {
            UNSPECIFIED = -1,
            Tab_Min = 0,
            Tab_Max = 4,
            Scroller_Min = 5,
            Scroller_Max = 0x17,
            ScrollerBackground = 0x18,
            Text = 0x19,
            Text_Outline = 0x1a,
            ButtonDecal = 0x1b,
            Button = 0x1c,
            Rectangle_Front = 0x1d,
            Rectangle_Mid = 30,
            Rectangle_Back = 0x1f,
            SelectedTab = 0x20,
            Background = 0x21,
            UnselectedTab = 0x22,
            COUNT = 0x23,
            LAST = 0x22
        }
    }
}
