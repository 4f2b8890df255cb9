/*
 * Builds the advanced settings menu: a title, close and back buttons, a title background, a
 * scroller background and a scroller whose rows come in two kinds. Title rows and checkmark rows
 * are recorded in a parallel list of flags, in creation order. The nested scroller type asks for
 * those flags through a delegate, so it can give each row its own size and spacing. Clicking a
 * checkmark passes its ButtonType to OnClick_Checkmark, which toggles the matching setting.
 */
using System.Collections.Generic;
using RALREVAN.TK2D;
using RALREVAN.WB;

namespace RALREVAN.WB
{
	public class Menu_AdvancedSettings : Menu_Base
	{
		/// <summary>
		/// Set by each constructor, and cleared by the finalizer only if it still refers to that
		/// instance.
		/// </summary>
		private static Menu_AdvancedSettings s_instance;

		/// <summary>
		/// Depths 0-15 are reserved for the scroller and 16-23 for slider bars. The named layers
		/// then run from 24 to 33, making COUNT 34 and LAST 33.
		/// </summary>
		public enum LocalSpriteDepth
		{
			UNSPECIFIED = ~0,

			//	Reserved
			Scroller_Min = 0,
			Scroller_Max = 15,	//	0-15

			//	Reserved
			SliderBar_Min,
			SliderBar_Max = 23,	//	16-23

			ScrollerBackground,	//	24
			Text,				//	25
			Text_Outline,		//	26
			ButtonDecal,		//	27
			Button,				//	28
			Rectangle_Front,	//	29
			Rectangle_Mid,		//	30
			Rectangle_Back,		//	31
			Background_Title,	//	32
			Background,			//	33

			COUNT,
			LAST = COUNT - 1
		}

		/// <summary>
		/// Entries use depths 2-13, the mask end 14 and the scroller background 15.
		/// </summary>
		public class ScrollableMenu_AdvancedSettings : ScrollableMenu
		{
			public enum LocalSpriteDepth
			{
				Scroller_Border,		//	This sprite is also the background for the entry
				Scroller_Mask_Start,

				Entry_MinDepth,
				Entry_MaxDepth = 13,

				Scroller_Mask_End,
				Scroller_Background,

				COUNT,
				LAST = Scroller_Background
			}

			public ScrollableMenu_AdvancedSettings() { }

			public delegate bool	IsCheckmarkEntry(int iEntryIndex);
			/// <summary>
			/// Called without a null check by the size and spacing overrides, so it must be set
			/// before the scroller measures any entry.
			/// </summary>
			IsCheckmarkEntry	m_func_CheckmarkEntry;


			public override int ResolveLocalSpriteDepth(ScrollableMenu.LocalSpriteDepth eLocalSpriteDepth)
			{
				switch(eLocalSpriteDepth)
				{
					case ScrollableMenu.LocalSpriteDepth.Scroller_Border:			{ return 0; }
					case ScrollableMenu.LocalSpriteDepth.Scroller_Mask_Start:		{ return 1; }

					case ScrollableMenu.LocalSpriteDepth.Entry_MinDepth:			{ return 2; }
					case ScrollableMenu.LocalSpriteDepth.Entry_MaxDepth:			{ return 13; }

					case ScrollableMenu.LocalSpriteDepth.Scroller_Background:		{ return 15; }
					case ScrollableMenu.LocalSpriteDepth.Scroller_Mask_End:		{ return 14; }

					default:
					{
						return 0;
					}
				}
			}

			public void	SetCheckmarkDelegate(IsCheckmarkEntry func_Checkmark)
			{
				m_func_CheckmarkEntry	= func_Checkmark;
			}

			/// <summary>
			/// Returning false makes the scroller ask for the size and spacing of each entry
			/// instead of assuming one value for all.
			/// </summary>
			public override bool HasUniformEntriesAndSpacing()
			{
				return false;
			}

			public override UnityEngine.Vector2 GetSize_Entry(int iEntryIndex)
			{
				// Checkmark rows keep the base size from the scroller config, while title rows use
				// Size_TitleEntry from JSON.
				if(m_func_CheckmarkEntry(iEntryIndex) == true)
				{
					return base.GetSize_Entry(iEntryIndex);
				}

				return JSONData.Get.Menus_WB.AdvancedSettings.Size_TitleEntry.V2;
			}

			public override UnityEngine.Vector2 GetSize_EntryBackground(int iEntryIndex)
			{
				return GetSize_Entry(iEntryIndex);
			}

			public override UnityEngine.Vector2 GetSpacing_BetweenEntries(int iEntryIndex_BeforeSpacing)
			{
				// The spacing after an entry depends on that entry's kind, not on the kind of the
				// one after it.
				if(m_func_CheckmarkEntry(iEntryIndex_BeforeSpacing) == true)
				{
					return base.GetSpacing_BetweenEntries(iEntryIndex_BeforeSpacing);
				}

				return JSONData.Get.Menus_WB.AdvancedSettings.Spacing_TitleEntries.V2;
			}
		}

		public enum ButtonType
		{
			HCConfirmation,

			COUNT
		}

		private tk2dSlicedSprite	m_pSprite_TitleBackground;
		private tk2dSlicedSprite	m_pSprite_ScrollerBackground;

		private ScrollableMenu		m_pScrollableMenu;

		/// <summary>
		/// Index i is true when scroller entry i is a checkmark row. Both CreateEntry overloads
		/// append here before constructing their entry, which keeps the two in step.
		/// </summary>
		private	List<bool>	m_lst_bEntriesCheckmarked	= new List<bool>();

		public Menu_AdvancedSettings()
		{
			s_instance	= this;
		}

		~Menu_AdvancedSettings()
		{
			if (ReferenceEquals(s_instance, this)) s_instance	= null;
		}

		/// <summary>
		/// Slots not listed return 0. This agrees with Scroller_Min, which is 0, but also applies
		/// to Background_Title and SliderBar.
		/// </summary>
		public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
		{
			switch(eLocalSpriteDepth)
			{
				case Menu_Base.LocalSpriteDepth.Scroller_Max:					{ return 15; }

				case Menu_Base.LocalSpriteDepth.ButtonDecal:					{ return 27; }
				case Menu_Base.LocalSpriteDepth.Button:						{ return 28; }
				case Menu_Base.LocalSpriteDepth.Text:							{ return 25; }
				case Menu_Base.LocalSpriteDepth.Text_Outline:					{ return 26; }

				case Menu_Base.LocalSpriteDepth.Rectangle_Front:				{ return 29; }
				case Menu_Base.LocalSpriteDepth.Rectangle_Mid:				{ return 30; }
				case Menu_Base.LocalSpriteDepth.Rectangle_Back:				{ return 31; }

				case Menu_Base.LocalSpriteDepth.Background:					{ return 33; }
			}

			return 0;
		}

		public static Menu_AdvancedSettings	Get { get { return s_instance; } }

		protected	ScrollableMenu	ScrollableMenu					{ get { return m_pScrollableMenu; } }

		public virtual void Create()
		{
			// Destroy also clears the checkmark flags, so entry indexes start again from 0.
			Destroy();

			MTLTK2D.Get.PushRenderLayer((int)RenderLayer.AboveBlur);

			JSON_Menus_WB.JSON_AdvancedSettings	pJson	= JSONData.Get.Menus_WB.AdvancedSettings;

			Create("Menu Advanced Settings",
				SpriteDepths.Get.Menu_AdvancedSettings_MinDepth,
				SpriteDepths.Get.Menu_AdvancedSettings_TouchInterceptor,
				pJson.MenuConfig
			);

			SetText("Title", pJson.TextConfig_Title, pJson.TextKey_Title.LocalizeKey());

			//	Close button.
			CreateButton("Button_Close", pJson.ButtonConfig_Close, OnClick_Close);
			//	Back button
			CreateButton("Button_Back", pJson.ButtonConfig_Back, OnClick_Back);

			//	The dark-ish gray background for the title.
			m_pSprite_TitleBackground	= TK2DFactory.Get.CreateSlicedSprite(null, pJson.Asset_TitleBackground, null, 32.0f, PositionParent.transform);
			m_pSprite_TitleBackground.SetPositionXY(pJson.Pos_TitleBackground.V2);
			m_pSprite_TitleBackground.SetDimensions(pJson.Size_TitleBackground.V2);
			m_pSprite_TitleBackground.anchor	= pJson.Anchor_TitleBackground;

			m_pSprite_ScrollerBackground	= TK2DFactory.Get.CreateSlicedSprite(null, pJson.ScrollableMenuConfig.Asset_ScrollerBorder, pJson.ScrollableMenuConfig.Border_ScrollBorder, 32.0f, PositionParent.transform);
			m_pSprite_ScrollerBackground.SetPositionXY(pJson.ScrollableMenuConfig.Pos_ScrollerBorder.V2);
			m_pSprite_ScrollerBackground.SetDimensions(pJson.ScrollableMenuConfig.Size_ScrollerBorder.V2);

			// The typeof argument makes the scroller a ScrollableMenu_AdvancedSettings, which the
			// cast below relies on.
			m_pScrollableMenu	= CreateScrollableMenu("Entries", pJson.ScrollableMenuConfig, OnClick_Entry, null, null, null, null, null, typeof(ScrollableMenu_AdvancedSettings));

			//	Set up the entry checkmarks.
			(m_pScrollableMenu as ScrollableMenu_AdvancedSettings).SetCheckmarkDelegate(IsCheckmarkEntry);

			//	Create the entries
			CreateEntry(pJson.TextConfig_EntryTitle, pJson.TextKey_HCTitle.LocalizeKey());
			CreateEntry(pJson.TextKey_HCDetail.LocalizeKey(), (int)ButtonType.HCConfirmation, SettingsManager.Get.HardCurrencyConfirmation);

			MTLTK2D.Get.PopRenderLayer();
		}

		public virtual bool IsCheckmarkEntry(int iEntryIndex)
		{
			// The index must be less than the number of entries created so far; otherwise the list
			// indexer throws.
			return m_lst_bEntriesCheckmarked[iEntryIndex];
		}

		public override void Destroy()
		{
			MTLTK2D.SafeDestroy(ref m_pSprite_TitleBackground);

			m_lst_bEntriesCheckmarked.Clear();

			base.Destroy();
		}

		public override bool ShouldCloseWhenWorldClicked()
		{
			return true;
		}

		public virtual void OnClick_Checkmark(int iButtonType)
		{
			// Unknown values match no case and change nothing.
			switch((ButtonType)iButtonType)
			{
				case ButtonType.HCConfirmation:
				{
					SettingsManager.Get.ToggleHardCurrencyConfirmation();
					break;
				}
			}
		}

		public void	CreateEntry(RALREVANText.JSON_TextConfig pTitleTextConfig, string strTitleKey)
		{
			m_lst_bEntriesCheckmarked.Add(false);
			new MenuEntry_AdvancedSettings(m_pScrollableMenu, pTitleTextConfig, strTitleKey);
		}

		/// <summary>
		/// The int passed as iDepth is the ButtonType that later reaches OnClick_Checkmark.
		/// </summary>
		public void	CreateEntry(string strDetailText, int iDepth, bool bCheckmarkDisplayed)
		{
			m_lst_bEntriesCheckmarked.Add(true);
			new	MenuEntry_AdvancedSettings(m_pScrollableMenu, strDetailText, iDepth, bCheckmarkDisplayed);
		}

		private void OnClick_Close(tk2dUIItem pItem)
		{
			//	Close the settings menu as well.
			Menu_Settings.Get.Destroy();

			Close();
		}

		private void OnClick_Back(tk2dUIItem pItem)
		{
			// Unlike the close button, this closes only this menu and leaves the settings menu
			// open.
			Close();
		}

		private void OnClick_Entry(int iIndex)
		{ }
	}
}
