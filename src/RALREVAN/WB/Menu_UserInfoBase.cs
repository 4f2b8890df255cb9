/*
 * A two-tab user-info menu whose body is a scrollable list that is rebuilt whenever the tab
 * changes, plus two subclasses that gather town stats and then build it. The base Create stores
 * the stats and config. If configured, it starts loading an extra background texture on a tracked
 * coroutine. It then builds the title section and tab buttons and fills the scrollable for the
 * starting tab. The selected tab is held in m_eSelectedTab and shown by moving tab buttons between
 * two sprite depths; disabled tabs ignore clicks. The NPC and Visitee menus each run a tracked
 * coroutine that fills a CreateData from the server, then call the base Create with the Visiting
 * config and disable the unlock tab.
 */
using UnityEngine;

#region ListOfUsings
using System.Collections;
using System.Collections.Generic;
using Ralrevan.Gameserver.Worldbuilder.Proto;
using RALREVAN;
using static RALREVAN.ServerCommunication;
using RALREVAN.Util;
using RALREVAN.TK2D;
using static RALREVAN.WB.JSON_Menus_WB;
#endregion


namespace RALREVAN.WB
{
	//***************************************************************************
	// Menu_UserInfoBase
	//***************************************************************************
	public abstract class Menu_UserInfoBase : RALREVAN.TK2D.Menu_Base
	{
		//******************************
		// Data
		//******************************
		public enum LocalSpriteDepth
		{
			/// <summary>
			/// Starting at -1 makes ButtonDecal 0. The values then run Button 1, Text 2,
			/// Text_Outline 3, Rectangle_Front 4 through Rectangle_Back 6, Icon_Tab 7 and
			/// Scroller_Min 8.
			/// </summary>
			UNSPECIFIED=-1,

			//==== Decal stuff
			ButtonDecal,

			//==== Buttons
			Button,
			Text,
			Text_Outline,

			//==== Decal fade up
			Rectangle_Front,
			Rectangle_Mid,
			Rectangle_Back,

			//==== Tab icons
			Icon_Tab,

			//==== Entries
			Scroller_Min,
			/// <summary>
			/// Values 8 to 36 are reserved for scroller entries. Later members continue from here:
			/// ScrollerBackground 37, TitleNetWorthIcon 38, SelectedTabBackground 39, Background
			/// 40, UnselectedTabBackground 41, ExtraBackground 42 and Title_Background 43.
			/// </summary>
			Scroller_Max=36,
			ScrollerBackground,

			//==== We want the kid icon in front where we have a scroller bar
			TitleNetWorthIcon,

			//==== Background
			SelectedTabBackground,
			/// <summary>
			/// Selected tabs (39) and unselected tabs (41) sit on opposite sides of Background
			/// (40), so changing a tab's depth moves it across the background layer.
			/// </summary>
			Background,
			UnselectedTabBackground,

			//==== Extra background
			ExtraBackground,

			//==== Title name background
			Title_Background,

			//==== General fluff
			COUNT,
			/// <summary>
			/// COUNT is 44, so LAST equals Title_Background at 43.
			/// </summary>
			LAST = COUNT-1
		}


		private RALREVAN.TK2D.Button m_pCloseButton;

		/// <summary>
		/// The three tab maps are filled together by CreateTabs with Add and emptied by Destroy;
		/// they must be empty before tabs are created again.
		/// </summary>
		private Dictionary<Tabs, RALREVAN.TK2D.Button> m_dct_eTab_to_pButton = new Dictionary<Tabs, RALREVAN.TK2D.Button>();
		private Dictionary<Tabs, tk2dSprite> m_dct_eTab_to_pSprite_Icon = new Dictionary<Tabs, tk2dSprite>();
		private Dictionary<Tabs, bool> m_dct_eTab_to_bDisabled = new Dictionary<Tabs, bool>();

		//==== Pretty stuff
		private tk2dSprite m_pSprite_TownNameBackground;
		private tk2dSprite m_pSprite_TitleNetWorthIcon;
		private tk2dSpriteFromTexture m_pSprite_ExtraBackground;
		/// <summary>
		/// -1 means no texture load is outstanding; Destroy checks it before unloading.
		/// </summary>
		private long m_lExtraBackgroundAssetHandle = -1;
		private Tabs m_eSelectedTab;

		/// <summary>
		/// A copy of the stats is kept so CreateGeneralInfo can rebuild its entries on every later
		/// tab switch.
		/// </summary>
		protected CreateData m_pCreateData;

		/// <summary>
		/// A single border sprite is shared across tabs; CreateScrollableForTab replaces it for
		/// each new tab.
		/// </summary>
		private tk2dSlicedSprite m_pSprite_ScrollerBackground;
		private JSON_Menus_WB.JSON_HUD_UserInfo m_pBaseMenuConfig;



		//##################################################################################
		// Public
		//##################################################################################
		//******************************
		// Constructor
		//******************************
		protected Menu_UserInfoBase() {}

		//******************************
		// Create
		//******************************
		#region ListOfCreateFunctions
		public struct CreateData
		{
			/// <summary>
			/// CreateData is a struct, so assigning it to m_pCreateData copies the values; later
			/// edits to a subclass's m_pServerDataResults do not change an already built menu.
			/// </summary>
			private int m_nNumberHouseUpgrades;
			private int m_nNumberVisits;
			private int m_nNumberFollowers;
			private int m_nNumberLikes;
			private long m_nExperience;


			//==== VAR:NumberOfHouseUpgrades
			public int NumberOfHouseUpgrades
			{
				get {return m_nNumberHouseUpgrades;}
				set {m_nNumberHouseUpgrades = value;}
			}

			//==== VAR:NumberOfVisits
			public int NumberOfVisits
			{
				get {return m_nNumberVisits;}
				set {m_nNumberVisits = value;}
			}

			//==== VAR:NumberOfFollowers
			public int NumberOfFollowers
			{
				get {return m_nNumberFollowers;}
				set {m_nNumberFollowers = value;}
			}

			//==== VAR:NumberOfLikes
			public int NumberOfLikes
			{
				get {return m_nNumberLikes;}
				set {m_nNumberLikes = value;}
			}

			//==== VAR:Experience
			public long Experience
			{
				get {return m_nExperience;}
				set {m_nExperience = value;}
			}
		}


		/// <summary>
		/// The tabs must be created before RecreateScrollable runs and before any DisableTab call,
		/// since both index the tab maps.
		/// </summary>
		public void Create(string strViewName, CreateData pServerData, JSON_Menus_WB.JSON_HUD_UserInfo pBaseMenuConfig, Tabs eStartingTab)
		{
			//*********************** Create Button Base
			RALREVAN.TK2D.MTLTK2D.Get.PushRenderLayer(9);

			m_pCreateData = pServerData;
			m_eSelectedTab = eStartingTab;
			
			m_pBaseMenuConfig = pBaseMenuConfig;
			
			// The base menu is built on layer 9, the same layer every later piece of Create uses.
			Create(strViewName, SpriteDepths.Get.View_UserInfoBase_Background, SpriteDepths.Get.View_UserInfoBase_TouchInterceptor, pBaseMenuConfig.MenuConfig_TownInfo);

			
			//*********************** Display Background if enabled
			if (m_pBaseMenuConfig.ExtraBackgroundShouldAppear.Bool)
			{
				// The handle is written through out, so Destroy can unload it even if the loading
				// coroutine never finishes.
				ResourceLoadingManager.Get.BeginLoadingTextureFromRuntimeBundle(m_pBaseMenuConfig.Asset_ExtraBackground, out m_lExtraBackgroundAssetHandle);
				// Started through TrackCoroutine so a subclass's StopAllTrackedCoroutines can halt
				// it during teardown.
				RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_ShowExtraBackground()));
			}


			//*********************** Create Title Section
			CreateTitleSection(pServerData.Experience);


			//*********************** Create Tabs
			CreateTabs();


			// The layer is popped before RecreateScrollable because that method pushes and pops
			// layer 9 itself, which also lets OnClick_Tab call it directly.
			RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer();

			RecreateScrollable(m_eSelectedTab);
		}
		#endregion


		//******************************
		// Destroy
		//******************************
		public override void Destroy()
		{
			//==== Unload background texture if we have it
			if (m_lExtraBackgroundAssetHandle != -1)
			{
				// The handle is reset to -1 afterwards so a repeated Destroy does not unload the
				// asset twice.
				ResourceLoadingManager.Get.UnloadAsset(m_lExtraBackgroundAssetHandle);
				m_lExtraBackgroundAssetHandle = -1;
			}

			
			//==== Destroy
			RALREVAN.TK2D.MTLTK2D.SafeDestroy (ref m_pCloseButton);
			RALREVAN.TK2D.MTLTK2D.SafeDestroy (ref m_pSprite_TownNameBackground);
			RALREVAN.TK2D.MTLTK2D.SafeDestroy (ref m_pSprite_ExtraBackground);
			// Clearing the tab maps matters because CreateTabs uses Dictionary.Add, which throws
			// on a key that is already present.
			RALREVAN.TK2D.MTLTK2D.SafeDestroyAndClear (m_dct_eTab_to_pButton);
			RALREVAN.TK2D.MTLTK2D.SafeDestroyAndClear (m_dct_eTab_to_pSprite_Icon);
			RALREVAN.TK2D.MTLTK2D.SafeDestroy (ref m_pSprite_ScrollerBackground);
			// The disabled flags are emptied too, so a rebuilt menu starts with every tab enabled.
			m_dct_eTab_to_bDisabled.Clear();

			base.Destroy ();
		}

		//******************************
		// ShouldCloseWhenWorldClicked
		//******************************
		public override bool ShouldCloseWhenWorldClicked() {return true;}

		//******************************
		// ResolveLocalSpriteDepth
		//******************************
		public override int ResolveLocalSpriteDepth(RALREVAN.TK2D.Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
		{
			// Translates the shared base-menu depth names into this menu's local values, for
			// example Scroller_Max becomes 36.
			switch (eLocalSpriteDepth)
			{
				case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Scroller_Min:					return (int)LocalSpriteDepth.Scroller_Min;
				case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Scroller_Max:					return (int)LocalSpriteDepth.Scroller_Max;
				case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.ButtonDecal:					return (int)LocalSpriteDepth.ButtonDecal;
				case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Button:						return (int)LocalSpriteDepth.Button;
				case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Text:							return (int)LocalSpriteDepth.Text;
				case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Text_Outline:					return (int)LocalSpriteDepth.Text_Outline;
				case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Front:				return (int)LocalSpriteDepth.Rectangle_Front;
				case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Mid:					return (int)LocalSpriteDepth.Rectangle_Mid;
				case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Back:				return (int)LocalSpriteDepth.Rectangle_Back;
				case RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Background:					return (int)LocalSpriteDepth.Background;
			}


			// Any name not listed above falls back to ButtonDecal, which is 0.
			return (int)LocalSpriteDepth.ButtonDecal;
		}


		#region ListOfEnums
		//******************************
		// Tabs
		//******************************
		public enum Tabs
		{
			/// <summary>
			/// END (2) is the loop bound in CreateTabs. The config's Tabs map must contain an entry
			/// for every value below it.
			/// </summary>
			TownUnlockInfo=0,
			TownGeneralInfo,

			END
		}


		//******************************
		// UserInfoMenuType
		//******************************
		public enum UserInfoMenuType
		{
			/// <summary>
			/// These values key the config and tuning maps. The subclasses build with Visiting,
			/// while unlock-entry sizes and the recent-visitor window always read Homeworld.
			/// </summary>
			Homeworld=0,
			Visiting,
		}
		#endregion


		//******************************
		// DisableTab
		//******************************
		public void DisableTab(Tabs eTab)
		{
			// This needs the tab to exist in all three maps, so it can only be called after Create
			// has built the tabs.
			m_dct_eTab_to_pButton[eTab].GetNormalSprite().SwitchToAlternateMaterial();
			m_dct_eTab_to_pButton[eTab].GetPressedSprite().SwitchToAlternateMaterial();
			m_dct_eTab_to_pSprite_Icon[eTab].SwitchToAlternateMaterial();

			// OnClick_Tab checks this flag; a disabled tab that is already selected stays
			// selected.
			m_dct_eTab_to_bDisabled[eTab] = true;
		}


		//******************************
		// UpdateLikes
		//******************************
		public void UpdateLikes(uint nLikeCount)
		{
			// Only the visibility check is performed.
			if (Showing == false)
				return;
		}


		//##################################################################################
		// Protected
		//##################################################################################
		//******************************
		// OnClick_Close
		//******************************
		public override void OnClick_Close(tk2dUIItem pItem)
		{
			Close ();
		}


		//##################################################################################
		// Private
		//##################################################################################
		#region ListOfTitleSectionCreation
		//******************************
		// CreateTitleSection
		//******************************
		private void CreateTitleSection(long iExperience)
		{
			//*********** Background
			m_pSprite_TownNameBackground = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null, m_pBaseMenuConfig.Asset_TownNameBackground, (int)LocalSpriteDepth.Title_Background, PositionParent.transform);
			// The title background is parented to PositionParent at depth 43, the highest local
			// depth in this menu.
			m_pSprite_TownNameBackground.SetPositionXY(m_pBaseMenuConfig.Pos_TownNameBackground.V2);


			//*********** Title
			//==== Title
			SetText("Text_Title", m_pBaseMenuConfig.TextConfig_Title, m_pBaseMenuConfig.TextKey_Title.LocalizeKey());

			//==== Net worth
			string str_NetWorth = iExperience.ConvertToStringWithDecimalSeparators();
			// The experience value is formatted with digit-group separators; a null result is
			// shown as empty text.
			SetText("TotalNetWorth", m_pBaseMenuConfig.TextConfig_TotalNetWorth, str_NetWorth ?? string.Empty);

			//==== Net worth Icon
			Transform pParent = GetText("TotalNetWorth").transform;
			// The icon is parented to the net-worth text, so its depth and offset are relative to
			// that text. The depth works out to Text minus TitleNetWorthIcon, that is 2 - 38 =
			// -36.
			m_pSprite_TitleNetWorthIcon = TK2DFactory.Get.CreateSprite(null, m_pBaseMenuConfig.Asset_TotalNetWorth, (int)LocalSpriteDepth.Text - (int)LocalSpriteDepth.TitleNetWorthIcon, pParent);
			// Offset_TotalNetWorth is measured from the text's own position, not from the menu
			// origin.
			m_pSprite_TitleNetWorthIcon.SetPositionXY(m_pBaseMenuConfig.Offset_TotalNetWorth.V2);
		}
		#endregion


		#region ListOfTabCreation
		//******************************
		// CreateTabs
		//******************************
		private void CreateTabs()
		{
			// Tab art, positions and scroller config all come from this map, keyed by tab.
			Dictionary<Tabs, JSON_HUD_UserInfo.JSON_TabData> dct = m_pBaseMenuConfig.Tabs;
			// Runs for TownUnlockInfo (0) and TownGeneralInfo (1).
			for (int i=0; i< (int)Tabs.END; ++i)
			{
				Tabs eTab = (Tabs)i;
				JSON_HUD_UserInfo.JSON_TabData pTabData = dct[eTab];
				// Only the starting tab gets the selected depth (39); every other tab starts at
				// 41.
				LocalSpriteDepth eTabDepth = (m_eSelectedTab == eTab) ? LocalSpriteDepth.SelectedTabBackground : LocalSpriteDepth.UnselectedTabBackground;


				//=========== Create Button
				RALREVAN.TK2D.Button pButton = RALREVAN.TK2D.TK2DFactory.Get.CreateButton(null, pTabData.Asset_Tab, pTabData.Asset_Tab, null, null,
					(int)eTabDepth, null, null, null, null, OnClick_Tab, PositionParent.transform);
				// The tab index is stored on the button so OnClick_Tab can tell which tab was
				// pressed from the clicked item.
				pButton.ButtonInfo = (int)eTab;
				pButton.SetPositionXY(pTabData.Pos_Tab.V2);


				//=========== Create Icon
				tk2dSprite pIcon = TK2DFactory.Get.CreateSprite(null, pTabData.Icon_Tab, (int)LocalSpriteDepth.Icon_Tab, PositionParent.transform);
				pIcon.SetPositionXY(pTabData.Pos_Icon.V2);

				// The icon is scaled to a configured size rather than by a fixed factor. For
				// example, a 64x32 sprite with a 32x32 target gets scale (0.5, 1.0).
				Vector2 vec_Size = pIcon.GetSize();
				Vector2 vec_Scale = new Vector2(pTabData.ScaledSize_Icon.V2.x / vec_Size.x, pTabData.ScaledSize_Icon.V2.y / vec_Size.y);
				pIcon.SetScaleXY(vec_Scale);


				//=========== Store references
				m_dct_eTab_to_pButton.Add(eTab, pButton);
				m_dct_eTab_to_pSprite_Icon.Add(eTab, pIcon);
				m_dct_eTab_to_bDisabled.Add(eTab, false);
			}
		}


		//******************************
		// OnClick_Tab
		//******************************
		private void OnClick_Tab(tk2dUIItem pItem)
		{
			//*********************** Pull stuff out
			int iTab = (int)pItem.GetComponent<RALREVAN.TK2D.Button>().ButtonInfo;
			// Clicking the tab that is already selected does nothing, and neither does clicking a
			// disabled tab.
			Tabs eTab = (Tabs)iTab;

			//*********************** Do button deselection
			if (m_eSelectedTab == eTab)
				return;
			

			if (m_dct_eTab_to_bDisabled[eTab] == true)
				return;


			//*********************** Restore previous tab
			m_dct_eTab_to_pButton[m_eSelectedTab].SetLocalDepth((int)LocalSpriteDepth.UnselectedTabBackground);


			//*********************** Set selected tab
			m_eSelectedTab = (Tabs)iTab;
			// The old tab was pushed back to the unselected depth before m_eSelectedTab was
			// overwritten; done in the other order, the old button could not be found.
			m_dct_eTab_to_pButton[m_eSelectedTab].SetLocalDepth((int)LocalSpriteDepth.SelectedTabBackground);
			

			//*********************** Recreate scrollable
			DestroyScrollableMenu("Info_Scrollable");
			// The old list is removed by its "Info_Scrollable" id, the id CreateScrollableForTab
			// gives every list, before the new tab's content is built.
			RecreateScrollable(m_eSelectedTab);
		}
		#endregion


		#region ListOfScrollableMenuStuff
		//******************************
		// RecreateScrollable
		//******************************
		private void RecreateScrollable(Tabs eSelectedTab)
		{
			//*********************** Get back to the shared menu layer
			RALREVAN.TK2D.MTLTK2D.Get.PushRenderLayer(9);


			//*********************** Create the contents of the selected tab
			switch (eSelectedTab)
			{
			// Any other value, such as END, builds nothing, leaving the menu without a list.
			case Tabs.TownUnlockInfo:
				CreateUnlockInfo();
				break;
			case Tabs.TownGeneralInfo:
				CreateGeneralInfo();
				break;
			}


			//*********************** Return to player UI
			RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer();
		}


		//******************************
		// CreateUnlockInfo
		//******************************
		private void CreateUnlockInfo()
		{
			// Both content builders read their tab's config from the map that CreateTabs used.
			JSON_HUD_UserInfo.JSON_TabData pTabData = m_pBaseMenuConfig.Tabs[Tabs.TownUnlockInfo];
			// The as-cast succeeds because CreateScrollableForTab requests
			// typeof(ScrollableMenu_UserInfoBase).
			ScrollableMenu_UserInfoBase pScrollable = CreateScrollableForTab(pTabData.ScrollableConfig) as ScrollableMenu_UserInfoBase;
			// Setting the tab tells GetSize_Entry to use the per-entry sizes of the unlock tab.
			pScrollable.SelectedTab = Tabs.TownUnlockInfo;

			//*********************** Create relevant entries first
			for (int i=0; i< (int)MenuEntry_UserInfoUnlock.EntryType.END; ++i)
			{
				// Entry types are visited in enum order, and only those that CanCreateEntryType
				// allows get an entry. The list order therefore follows the enum, skipping types
				// that are not allowed.
				MenuEntry_UserInfoUnlock.EntryType eEntryType = (MenuEntry_UserInfoUnlock.EntryType)i;
				if (MenuEntry_UserInfoUnlock.CanCreateEntryType(eEntryType))
				{
					MenuEntry_UserInfoUnlock pEntry = new MenuEntry_UserInfoUnlock(pScrollable, pTabData);
					pEntry.FillEntry(eEntryType);
				}
			}
		}


		//******************************
		// CreateGeneralInfo
		//******************************
		private void CreateGeneralInfo()
		{
			JSON_HUD_UserInfo.JSON_TabData pTabData = m_pBaseMenuConfig.Tabs[Tabs.TownGeneralInfo];
			ScrollableMenu_UserInfoBase pScrollable = CreateScrollableForTab(pTabData.ScrollableConfig) as ScrollableMenu_UserInfoBase;
			pScrollable.SelectedTab = Tabs.TownGeneralInfo;


			//*********************** Create relevant entries first
			MenuEntry_UserGeneralInfo pEntry;
			// Outside an NPC world the list holds house upgrades, visits, followers and likes (4
			// entries); inside one it holds likes only (1 entry).
			if (GameLogic.Get.IsInNPCWorld() == false)
			{
				pEntry = new MenuEntry_UserGeneralInfo(pScrollable, pTabData);
				pEntry.FillEntry(MenuEntry_UserGeneralInfo.EntryType.HouseUpgrades, m_pCreateData.NumberOfHouseUpgrades);


				pEntry = new MenuEntry_UserGeneralInfo(pScrollable, pTabData);
				pEntry.FillEntry(MenuEntry_UserGeneralInfo.EntryType.PlayerVisits, m_pCreateData.NumberOfVisits);


				pEntry = new MenuEntry_UserGeneralInfo(pScrollable, pTabData);
				pEntry.FillEntry(MenuEntry_UserGeneralInfo.EntryType.FollowerCount, m_pCreateData.NumberOfFollowers);
			}


			// The like entry is added in both cases.
			pEntry = new MenuEntry_UserGeneralInfo(pScrollable, pTabData);
			pEntry.FillEntry(MenuEntry_UserGeneralInfo.EntryType.LikeCount, m_pCreateData.NumberOfLikes);
		}


		//******************************
		// ScrollableMenu_UserInfoBase
		//******************************
		public class ScrollableMenu_UserInfoBase : RALREVAN.TK2D.ScrollableMenu
		{
			/// <summary>
			/// Written only through the set-only SelectedTab property by the content builders.
			/// </summary>
			private Tabs m_eSelectedTab;
			public ScrollableMenu_UserInfoBase() {}


			//******************************
			// SelectedTab
			//******************************
			public Tabs SelectedTab
			{
				set {m_eSelectedTab = value;}
			}


			//******************************
			// HasUniformEntriesAndSpacing
			//******************************
			public override bool HasUniformEntriesAndSpacing() {return false;}


			//******************************
			// GetSize_Entry
			//******************************
			public override Vector2 GetSize_Entry(int iEntryIndex)
			{
				//==== If general info show normal, otherwise town unlock info show special
				if (m_eSelectedTab == Tabs.TownGeneralInfo)
					return ScrollableMenuConfig.Size_Entry.V2;


				// Unlock-tab sizes are always read from the Homeworld config, whichever config
				// built the menu. iEntryIndex must be a valid index into Size_Entries, one size
				// per entry.
				return JSONData.Get.Menus_WB.View_UserInfo_ConfigData[UserInfoMenuType.Homeworld].Tabs[Tabs.TownUnlockInfo].Size_Entries[iEntryIndex].V2;
			}


			//******************************
			// GetSize_EntryBackground
			//******************************
			public override Vector2 GetSize_EntryBackground(int iEntryIndex) {return GetSize_Entry(iEntryIndex);}


			//******************************
			// LocalSpriteDepth
			//******************************
			public enum LocalSpriteDepth
			{
				/// <summary>
				/// Entry depths span 2 to 26; Scroller_Background is 27, Scroller_Mask_End 28,
				/// COUNT 29 and LAST 28.
				/// </summary>
				Scroller_Border=0,
				Scroller_Mask_Start,
				Entry_MinDepth,
				Entry_MaxDepth=26,

				Scroller_Background,
				Scroller_Mask_End,


				COUNT,
				LAST = COUNT-1
			}


			/// <summary>
			/// Maps the scrollable base depth names to the local values above; any unlisted name
			/// falls back to Scroller_Border (0).
			/// </summary>
			public override int ResolveLocalSpriteDepth(ScrollableMenu.LocalSpriteDepth eLocalSpriteDepth)
			{
				switch(eLocalSpriteDepth)
				{
					case ScrollableMenu.LocalSpriteDepth.Scroller_Border:					return (int)LocalSpriteDepth.Scroller_Border;
					case ScrollableMenu.LocalSpriteDepth.Scroller_Mask_Start:				return (int)LocalSpriteDepth.Scroller_Mask_Start;
					case ScrollableMenu.LocalSpriteDepth.Entry_MinDepth:					return (int)LocalSpriteDepth.Entry_MinDepth;
					case ScrollableMenu.LocalSpriteDepth.Entry_MaxDepth:					return (int)LocalSpriteDepth.Entry_MaxDepth;
 					case ScrollableMenu.LocalSpriteDepth.Scroller_Background:				return (int)LocalSpriteDepth.Scroller_Background;
					case ScrollableMenu.LocalSpriteDepth.Scroller_Mask_End:					return (int)LocalSpriteDepth.Scroller_Mask_End;
				}


				return (int)LocalSpriteDepth.Scroller_Border;
			}
		}


		//******************************
		// CreateScrollableForTab
		//******************************
		private RALREVAN.TK2D.ScrollableMenu CreateScrollableForTab(RALREVAN.TK2D.JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig pConfig)
		{			
			//***************************************** The scrollable itself
			RALREVAN.TK2D.ScrollableMenu pRet = CreateScrollableMenu(strID:"Info_Scrollable", pScrollableMenuConfig:pConfig, action_onClick_Entry:OnClick_ScrollableEntry, action_onMove:null, action_onUp:null,
				tScrollableMenu:typeof(ScrollableMenu_UserInfoBase));
			// Scrolling is locked, so the list stays fixed in place.
			pRet.LockScrollMovement();


			//***************************************** The background
			RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pSprite_ScrollerBackground);
			// Any previous border was destroyed just above, so switching tabs replaces it instead
			// of stacking a copy. Its depth, ScrollerBackground (37), comes from the outer menu
			// enum.
			m_pSprite_ScrollerBackground = TK2DFactory.Get.CreateSlicedSprite(null, pConfig.Asset_ScrollerBorder, pConfig.Border_ScrollBorder, (int)LocalSpriteDepth.ScrollerBackground, PositionParent.transform);
			// With an upper-left anchor, Pos_ScrollerBorder places the top-left corner and
			// Size_ScrollerBorder extends right and down from it.
			m_pSprite_ScrollerBackground.anchor = tk2dBaseSprite.Anchor.UpperLeft;
			m_pSprite_ScrollerBackground.SetDimensions(pConfig.Size_ScrollerBorder.V2);			
			m_pSprite_ScrollerBackground.SetPositionXY(pConfig.Pos_ScrollerBorder.V2);



			return pRet;
		}


		//******************************
		// OnClick_ScrollableEntry
		//******************************
		private void OnClick_ScrollableEntry(int iIndex) {}
		#endregion


		#region ListOfExtraBackgroundStuff
		//******************************
		// Handle_ShowExtraBackground
		//******************************
		private IEnumerator Handle_ShowExtraBackground()
		{
			// The coroutine waits on a second tracked coroutine until the texture behind the
			// handle has finished loading.
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(ResourceLoadingManager.Get.WaitForAssetToLoad(m_lExtraBackgroundAssetHandle)));


			// This runs after Create has already popped its layer, so layer 9 has to be pushed
			// again here.
			RALREVAN.TK2D.MTLTK2D.Get.PushRenderLayer(9);
			
			// If the loaded asset is not a Texture2D, the as-cast yields null.
			Texture2D pTexture = ResourceLoadingManager.Get.GetAssetIfLoaded(m_lExtraBackgroundAssetHandle) as Texture2D;
			m_pSprite_ExtraBackground = RALREVAN.TK2D.TK2DFactory.Get.CreateSpriteFromTexture(pTexture, (int)LocalSpriteDepth.ExtraBackground, PositionParent.transform);
			m_pSprite_ExtraBackground.SetPositionXY(m_pBaseMenuConfig.Pos_ExtraBackground.V2);
			
			RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer();
		}
		#endregion
	}


	//***************************************************************************
	// Menu_UserInfo_NPC
	//***************************************************************************
	public class Menu_UserInfo_NPC : Menu_UserInfoBase
	{
		//******************************
		// Data
		//******************************
		private static Menu_UserInfo_NPC s_instance;

		/// <summary>
		/// The handle is kept so Destroy can stop a fetch that is still running.
		/// </summary>
		private IEnumerator m_corFetchCreationData;
		/// <summary>
		/// Stats accumulate here across the fetch steps before being copied into the base Create.
		/// </summary>
		private CreateData m_pServerDataResults = new CreateData();


		//##################################################################################
		// Public
		//##################################################################################
		//******************************
		// Constructor
		//******************************
		public Menu_UserInfo_NPC() 
		{
			s_instance = this;
		}

		//******************************
		// Get
		//******************************
		public static Menu_UserInfo_NPC Get 
		{
			get {return s_instance;}
		}

		~Menu_UserInfo_NPC() 
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		//******************************
		// Create
		//******************************
		public void Create()
		{
			Destroy ();
			// Create calls this class's own Destroy first, which also halts an earlier fetch
			// before a new one starts.
			RALREVANEngine.Get.StartCoroutine(m_corFetchCreationData = TrackCoroutine(FetchData()));
		}
		//==== Grabs data from server then creates
		private IEnumerator FetchData()
		{
			m_pServerDataResults.NumberOfHouseUpgrades = (int)BuildingUpgradeTracker.Get.NumberOfUpgrades;
			// Experience is read from the visited world's XP, not from the player's own.
			m_pServerDataResults.Experience = (long)GameLogic.Get.CurrentWorldXP_Visitee;
			m_pServerDataResults.NumberOfFollowers = 0;
			m_pServerDataResults.NumberOfHouseUpgrades = 0;
			m_pServerDataResults.NumberOfVisits = 0;


			// Likes are awaited before the base Create runs, so the like entry already shows the
			// server count.
			yield return TrackCoroutine(GetNumberOfLikes());


			//==== Create
			Create("View NPC", m_pServerDataResults, JSONData.Get.Menus_WB.View_UserInfo_ConfigData[UserInfoMenuType.Visiting], Tabs.TownGeneralInfo);
			
			
			//==== Disable Unlock Info, not so relevant for NPC World
			DisableTab(Tabs.TownUnlockInfo);
		}
		//==== Likes
		private IEnumerator GetNumberOfLikes()
		{
			Response<NumNPCLikes> pNumLikesResult = new Response<NumNPCLikes>();
			yield return ServerCommunication.Get.GetLikes_NPC(pNumLikesResult);

			// On a non-zero response code the error is handed to GameLogic. NumberOfLikes then
			// keeps its previous value, which is 0 on first use.
			if (pNumLikesResult.responseCode != 0)
			{
				GameLogic.Get.HandleError(pNumLikesResult.message);
			}
			else
			{
				m_pServerDataResults.NumberOfLikes = (int)pNumLikesResult.data.NumLikes;
			}
		}


		//******************************
		// Destroy
		//******************************
		public override void Destroy()
		{
			// Tracked coroutines are stopped before base teardown so an unfinished fetch cannot go
			// on to call Create on a destroyed menu.
			StopAllTrackedCoroutines();
			base.Destroy();

			// The stored fetch handle is also stopped through the engine and cleared by reference.
			RALREVANEngine.Get.SafeStopCoroutine(ref m_corFetchCreationData);
		}
	}


	//***************************************************************************
	// Menu_UserInfo_Visitee
	//***************************************************************************
	public class Menu_UserInfo_Visitee : Menu_UserInfoBase
	{
		//******************************
		// Data
		//******************************
		private static Menu_UserInfo_Visitee s_instance;

		/// <summary>
		/// The handle is kept so Destroy can stop a fetch that is still running.
		/// </summary>
		private IEnumerator m_corFetchCreationData;
		private CreateData m_pServerDataResults = new CreateData();

		//##################################################################################
		// Public
		//##################################################################################
		//******************************
		// Constructor
		//******************************
		public Menu_UserInfo_Visitee() 
		{
			s_instance = this;
		}

		//******************************
		// Get
		//******************************
		public static Menu_UserInfo_Visitee Get 
		{
			get {return s_instance;}
		}

		~Menu_UserInfo_Visitee() 
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		//******************************
		// Create
		//******************************
		public void Create()
		{
			Destroy ();
			RALREVANEngine.Get.StartCoroutine(m_corFetchCreationData = TrackCoroutine(FetchData()));
		}
		//==== Grabs data from server then creates
		private IEnumerator FetchData()
		{
			// The three server requests run one after another, each waiting for the previous. Each
			// writes one field of m_pServerDataResults.
			yield return TrackCoroutine(GetNumberOfFollowers());
			yield return TrackCoroutine(GetNumberofRecentVisitors());
			yield return TrackCoroutine(GetNumberOfLikes());

			m_pServerDataResults.NumberOfHouseUpgrades = (int)BuildingUpgradeTracker.Get.NumberOfUpgrades;
			// Experience is read from the visited world's XP.
			m_pServerDataResults.Experience = (long)GameLogic.Get.CurrentWorldXP_Visitee;



			//==== Create
			Create("View Visitee", m_pServerDataResults, JSONData.Get.Menus_WB.View_UserInfo_ConfigData[UserInfoMenuType.Visiting], Tabs.TownGeneralInfo);
			
			
			//==== Disable Unlock Info, not so relevant when visiting
			DisableTab(Tabs.TownUnlockInfo);
		}
		//==== Followers
		private IEnumerator GetNumberOfFollowers()
		{
			Response<GetNumFollowersResponseData> pNumFollowersResult = new Response<GetNumFollowersResponseData>();
			// Followers are counted for the user who owns the current world.
			yield return ServerCommunication.Get.GetNumFollowers(GameLogic.Get.UserIDOfCurrentWorld, pNumFollowersResult);

			// On failure the error goes to GameLogic and the follower count keeps its prior value.
			// The next fetch still runs.
			if (pNumFollowersResult.responseCode != 0)
			{
				GameLogic.Get.HandleError(pNumFollowersResult.message);
			}
			else
			{
				m_pServerDataResults.NumberOfFollowers = (int)pNumFollowersResult.data.Num;
			}
		}
		//==== Recent Visitors
		private IEnumerator GetNumberofRecentVisitors()
		{
			Response<NumRecentVisitors> pNumRecentVisitorsResult = new Response<NumRecentVisitors>();
			// The time window for counting recent visitors comes from the Homeworld tuning entry,
			// even in this visiting menu.
			yield return ServerCommunication.Get.GetNumRecentVisitors(pNumRecentVisitorsResult, GameLogic.Get.UserIDOfCurrentWorld, 
				JSONData.Get.Tuning_WB.Menu_UserInfoData[UserInfoMenuType.Homeworld].MinTime_RecentVisitors_Seconds);

			if (pNumRecentVisitorsResult.responseCode != 0)
			{
				GameLogic.Get.HandleError(pNumRecentVisitorsResult.message);
			}
			else
			{
				// Like the other counts, this value is narrowed to int for CreateData.
				m_pServerDataResults.NumberOfVisits = (int)pNumRecentVisitorsResult.data.NumVisitors;
			}
		}
		//==== Likes
		private IEnumerator GetNumberOfLikes()
		{
			Response<GetNumLikesResponseData> pNumLikesResult = new Response<GetNumLikesResponseData>();
			yield return ServerCommunication.Get.GetNumLikes(pNumLikesResult, GameLogic.Get.UserIDOfCurrentWorld);

			// On failure the like count stays unchanged and the menu is still built.
			if (pNumLikesResult.responseCode != 0)
			{
				GameLogic.Get.HandleError(pNumLikesResult.message);
			}
			else
			{
				m_pServerDataResults.NumberOfLikes = (int)pNumLikesResult.data.Num;
			}
		}


		//******************************
		// Destroy
		//******************************
		public override void Destroy()
		{
			// Tracked coroutines are stopped first, so the fetch chain and the background loader
			// cannot act on a torn-down menu.
			StopAllTrackedCoroutines();
			base.Destroy();

			RALREVANEngine.Get.SafeStopCoroutine(ref m_corFetchCreationData);
		}
	}
}
