using UnityEngine;

using System.Collections.Generic;

using RALREVAN;
using RALREVAN.TK2D;

namespace RALREVAN.TK2D
{
	/// <summary>
	/// Generalized debug menu with a completely dynamic set of buttons.
	/// </summary>
	public class Menu_Debug : Menu_Base 
	{
		#region Members

		/// <summary>
		/// Only the most recently constructed instance is reachable through Get.
		/// </summary>
		private static Menu_Debug										s_instance;

		private	string													m_strFullName;
		private del_ProcessCommand										m_del_ProcessCommand;
		private del_HighlightQuery										m_del_HighlightQuery;

		private List<Button>											m_lst_pAllButtons =										new List<Button>();

		private Button													m_pButton_Alpha;

		#endregion

		#region Constructor, De-constructor

		/// <summary>
		/// Default constructor.
		/// </summary>
		public Menu_Debug()																																											{ s_instance = this; }

		/// <summary>
		/// Default de-constructor.
		/// </summary>
		~Menu_Debug()																																												{ if (ReferenceEquals(s_instance, this)) s_instance = null; }

		#endregion

		#region Accessors

		/// <summary>
		/// Accessor for this class as a Singleton.
		/// </summary>
		public static Menu_Debug Get																																								{ get { return s_instance; } }

		#endregion

		#region Creation

		/// <summary>
		/// Build a generalized debug menu from the given title string and list of button names.
		/// </summary>
		public void Create(string strTitle, string strFullName, bool bTopLevel, List<string> lst_strButtons, int iMinDepth, int iDepth_TouchInterceptor, del_ProcessCommand del_ProcessCommand, del_HighlightQuery del_HighlightQuery = null)
		{
			// Destroy any pre-extant menu.
			Destroy();

			// Set up the External Dependencies of this menu, and build the menu itself.
			m_strFullName =									strFullName;
			m_del_ProcessCommand =							del_ProcessCommand;
			m_del_HighlightQuery =							del_HighlightQuery;

			// Push render layer as debug.
			MTLTK2D.Get.PushRenderLayer((int) MTLTK2D.RenderLayer.Debug);

			// The debug render layer pushed above stays active for every widget built below, up to
			// the pop at the end of Create.
			Create("Debug Menu", iMinDepth, iDepth_TouchInterceptor, JSONData.Get.Menus_TK2D.Debug.MenuConfig);

			// Create the Close / Back button.
			if(bTopLevel == true)
			{
				CreateCloseButton();
			}
			else
			{
				CreateBackButton();
			}

			// The Alpha button exists before translucency is enabled, so RefreshAlpha can fade it
			// together with the menu.
			CreateAlphaButton();
			TranslucencyEnabled =								true;

			// Create our Title.
			SetText("Title", JSONData.Get.Menus_TK2D.Debug.TextConfig_Title, strTitle.Replace("<br>", "\n"));

			// Create the menu buttons in a two-column grid, skipping the empty entries.
			for(int iIndex = 0; iIndex < lst_strButtons.Count; iIndex++)
			{
				// Entries starting with "<Empty" get no button, but they still use up their grid
				// slot because the index keeps counting.
				if(lst_strButtons[iIndex].StartsWith("<Empty") == false)
				{
					// Two columns: even indices go left, odd go right, and the row is index / 2.
					// Index 5 lands in column 1, row 2.
					Button pButton = CreateGridButton(lst_strButtons[iIndex], lst_strButtons[iIndex].Replace("<br>", "\n"), OnClick_Button, (iIndex % 2), (iIndex / 2));
					m_lst_pAllButtons.Add(pButton);
				}
			}

			// Highlights are queried only once the buttons exist; with no highlight query, all
			// buttons keep their default look.
			RefreshButtonHighlights();

			if(Translucent == true)
			{
				// A menu that is already translucent from earlier use is rebuilt at the same 0.1
				// alpha.
				Alpha =															0.1f;
				RefreshAlpha();
			}

			// Pop render layer.
			MTLTK2D.Get.PopRenderLayer();
		}

		/// <summary>
		/// Destroy override which cleans up our Alpha button.
		/// </summary>
		public override void Destroy()
		{
			// Destroy our Alpha button.
			MTLTK2D.SafeDestroy(ref m_pButton_Alpha);
			m_lst_pAllButtons.Clear();

			// Run the base behaviour.
			base.Destroy();
		}

		#endregion

		#region Event Handling 

		/// <summary>
		/// Close handler. Only relevant when opened from game.
		/// </summary>
		public override void OnClick_Close(tk2dUIItem pItem)
		{
			if(m_del_ProcessCommand != null)
			{
				// With no command handler, Close does nothing, so the menu stays open.
				m_del_ProcessCommand(m_strFullName, "Close");
			}
		}

		/// <summary>
		/// Override of Base Menu RefreshAlpha which handles our Alpha button.
		/// </summary>
		protected override void RefreshAlpha()
		{
			base.RefreshAlpha();

			// Refresh Alpha button alpha.
			if((TranslucencyEnabled == true) && (m_pButton_Alpha != null))
			{
				m_pButton_Alpha.SetAlpha(Alpha);
			}
		}

		/// <summary>
		/// Refreshes all buttons' highlights.
		/// </summary>
		private void RefreshButtonHighlights()
		{
			if(m_del_HighlightQuery != null)
			{
				foreach(Button pButton in m_lst_pAllButtons)
				{
					string strButton = (pButton.ButtonInfo as ButtonInfo).ButtonName;

					if(m_del_HighlightQuery(m_strFullName, strButton) == true)
					{
						HighlightButton(strButton);
					}
					else
					{
						UnhighlightButton(strButton);
					}
				}
			}
		}

		/// <summary>
		/// Handles the button click event for any of the drill-in buttons.
		/// </summary>
		private void OnClick_Button(tk2dUIItem pItem)
		{
			if(m_del_ProcessCommand != null)
			{
				Button pButton =											pItem.GetComponent<Button>();
				string strButton =											(pButton.ButtonInfo as ButtonInfo).ButtonName;
				m_del_ProcessCommand(m_strFullName, strButton);
				// The command may change what should be highlighted, so highlights are queried
				// again after every click.
				RefreshButtonHighlights();
			}
		}

		// Alpha button methods.

		private void CreateAlphaButton()
		{
			// Create our Alpha button.
			MTLTK2D.Get.PushRenderLayer((int) MTLTK2D.RenderLayer.Debug);
			// The button is built inside its own push/pop of the debug layer, so it renders on
			// that layer whoever calls this.
			m_pButton_Alpha = StandardWidgets.Get.CreateSlicedButton("A", ResolveLocalSpriteDepth(LocalSpriteDepth.Button), onDown, OnClick_Alpha, PositionParent.transform, tk2dBaseSprite.Anchor.MiddleCenter, JSONData.Get.Menus_TK2D.Debug.Pos_Button_Alpha.V2, JSONData.Get.Menus_TK2D.Debug.Size_Button_Alpha.V2);
			MTLTK2D.Get.PopRenderLayer();
		}

		private void OnClick_Alpha(tk2dUIItem pItem)
		{
			// Invert Translucency and set the corresponding alpha values.
			Translucent =												!Translucent;
			// The alpha toggles between fully opaque (1.0) and 0.1.
			Alpha =														(Translucent == false) ? 1.0f : 0.1f;

			RefreshAlpha();
		}

		#endregion

		#region Structures

		public delegate bool											del_HighlightQuery(string strMenu, string strButton);
		public delegate void											del_ProcessCommand(string strMenu, string strButton);

		#endregion
	}
}
