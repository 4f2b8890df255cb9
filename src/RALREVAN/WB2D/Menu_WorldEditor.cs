/*
 * Builds the world editor menu and drives one world editor tool from it. The menu has a toggle
 * button for each road type and each surface type named in the tuning data, plus erase-road and
 * erase-surface buttons. All of these buttons form one radio group. Each click handler records
 * whether the tool was active, deactivates every tool, reactivates the world editor tool, and then
 * either selects a mode and type or, on a repeat click of the active choice, falls back to scroll
 * mode. Notifications from the tool hide or restore the buttons around a drag draw and end each
 * action in scroll mode.
 */
using System.Collections.Generic;
using RALREVAN.TK2D;

namespace RALREVAN.WB2D
{
	public class Menu_WorldEditor : Menu_WorldEditor_Base
	{
		/// <summary>
		/// Set by the instance constructor, so it refers to the most recently constructed menu and
		/// is returned by Get.
		/// </summary>
		private static Menu_WorldEditor s_instance = null;

		private TK2D.Button			m_pButton_Close					= null;
		private TK2D.Button			m_pButton_EraseRoad				= null;
		private TK2D.Button			m_pButton_EraseSurface			= null;

		private List<TK2D.Button>	m_lst_pButtons_RoadTypes		= new List<TK2D.Button>();
		private List<TK2D.Button>	m_lst_pButtons_SurfaceTypes		= new List<TK2D.Button>();

		/// <summary>
		/// Holds every road button, the erase-road button and, when surface configs exist, every
		/// surface button and the erase-surface button. It is the radio group built at the end of
		/// CreateInterface, and the notifications enable, fade or untoggle through it.
		/// </summary>
		private List<TK2D.Button>	m_lst_pButtons_AllRadio			= new List<TK2D.Button>();

		public							Menu_WorldEditor				()
		{
			s_instance = this;
		}

		static							Menu_WorldEditor				()
		{
		}

		public static Menu_WorldEditor	Get
		{
			get { return s_instance; }
		}

		~Menu_WorldEditor				()
		{
			// Clears the static only if it still points at this object, so finalizing an older
			// menu cannot null out the reference to a newer one.
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
		/// <summary>
		/// Untoggling the whole radio group and deactivating all tools leaves no draw or erase mode
		/// selected.
		/// </summary>
		public override void			SwitchToScrollMode							()
		{
			foreach (TK2D.Button pButton in m_lst_pButtons_AllRadio)
				pButton.CurrentToggleState = false;

			ToolManager.Get.DeactivateActiveTools();
		}
		/// <summary>
		/// Cancel, confirm and both erase-finished notifications undo Notify_DragDrawStarted by
		/// restoring each button's collider and full alpha before returning to scroll mode.
		/// </summary>
		public override void			Notify_CancelPlacement						()
		{
			foreach (TK2D.Button pButton in m_lst_pButtons_AllRadio)
			{
				pButton.EnableCollider();
				pButton.SetAlphaForButtonAndText(1f);
			}

			SwitchToScrollMode();
		}
		public override void			Notify_ConfirmPlacement						()
		{
			foreach (TK2D.Button pButton in m_lst_pButtons_AllRadio)
			{
				pButton.EnableCollider();
				pButton.SetAlphaForButtonAndText(1f);
			}

			SwitchToScrollMode();
		}
		public override void			Notify_EraseRoadFinished						()
		{
			foreach (TK2D.Button pButton in m_lst_pButtons_AllRadio)
			{
				pButton.EnableCollider();
				pButton.SetAlphaForButtonAndText(1f);
			}

			SwitchToScrollMode();
		}
		public override void			Notify_EraseSurfaceFinished					()
		{
			foreach (TK2D.Button pButton in m_lst_pButtons_AllRadio)
			{
				pButton.EnableCollider();
				pButton.SetAlphaForButtonAndText(1f);
			}

			SwitchToScrollMode();
		}
		/// <summary>
		/// During a drag draw every radio button becomes invisible and unclickable, and it stays
		/// that way until one of the four restoring notifications runs.
		/// </summary>
		public override void			Notify_DragDrawStarted						()
		{
			foreach (TK2D.Button pButton in m_lst_pButtons_AllRadio)
			{
				pButton.DisableCollider();
				pButton.SetAlphaForButtonAndText(0f);
			}
		}
		/// <summary>
		/// The click-erase notifications only switch to scroll mode and do not touch colliders or
		/// alpha.
		/// </summary>
		public override void			Notify_RoadErasedWithClick					()
		{
			SwitchToScrollMode();
		}
		public override void			Notify_SurfaceErasedWithClick				()
		{
			SwitchToScrollMode();
		}
		/// <summary>
		/// Releases the buttons this menu created before the base class tears down the rest of the
		/// menu.
		/// </summary>
		public override void			Destroy										()
		{
			TK2D.MTLTK2D.SafeDestroy(ref m_pButton_Close);

			TK2D.MTLTK2D.SafeDestroyAndClear(m_lst_pButtons_RoadTypes);
			TK2D.MTLTK2D.SafeDestroyAndClear(m_lst_pButtons_SurfaceTypes);

			TK2D.MTLTK2D.SafeDestroy(ref m_pButton_EraseRoad);
			TK2D.MTLTK2D.SafeDestroy(ref m_pButton_EraseSurface);

			TK2D.MTLTK2D.SafeDestroyAndClear(m_lst_pButtons_AllRadio);

			base.Destroy();
		}
		/// <summary>
		/// Close also shows the building bubbles again in the base class; the tool is then switched
		/// off and the event is raised.
		/// </summary>
		public override void			OnClick_Close								(tk2dUIItem pItem)
		{
			Close();

			ToolManager.Get.DeactivateActiveTools();
			EventHandler.Get.Notify_DeactivatedWorldEditorTool();
		}

		protected override void			CreateInterface								()
		{
			// Create_Close
			m_pButton_Close = TK2D.StandardWidgets.Get.CreateSlicedButton("Close",
																			   16,
																			   null,
																			   OnClick_Close,
																			   PositionParent.transform,
																			   tk2dBaseSprite.Anchor.UpperLeft,
																			   JSONData.Get.Menus_WB.WorldEditor.Pos_Button_Close.V2,
																			   JSONData.Get.Menus_WB.WorldEditor.Size_Button_Close.V2);

			// The position of a road name in this list becomes its button's ButtonInfo.
			// OnClick_RoadType uses that value as the tool's road type and as the index into
			// m_lst_pButtons_RoadTypes, so the third name, for example, maps to type 2 and list
			// entry 2.
			List<string> lst_asRoads = JSONData.Get.Tuning_WB.WorldEditor.Roads;

			// Create_Road_Buttons
			for (int iIndex_Road = 0; iIndex_Road < lst_asRoads.Count; ++iIndex_Road)
			{
				string									sRoad				= lst_asRoads[iIndex_Road];
				// Looked up by name, so every road in the tuning list needs a matching entry in
				// the menu's button configs.
				TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig	pConfig_Button		= JSONData.Get.Menus_WB.WorldEditor.ButtonConfigs_RoadTypes[sRoad];

				TK2D.Button								pButton				= CreateButton("Button_Road_" + sRoad, pConfig_Button, OnClick_RoadType);

				pButton.ButtonInfo = iIndex_Road;

				pButton.SetText(sRoad);

				m_lst_pButtons_RoadTypes.Add(pButton);
				m_lst_pButtons_AllRadio.Add(pButton);
			}

			// Create_Support_Buttons( ... )
			m_pButton_EraseRoad = TK2D.StandardWidgets.Get.CreateSlicedButton("Erase Road",
																					16,
																					null,
																					OnClick_EraseRoad,
																					PositionParent.transform,
																					tk2dBaseSprite.Anchor.UpperLeft,
																					JSONData.Get.Menus_WB.WorldEditor.Pos_Button_EraseRoad.V2,
																					JSONData.Get.Menus_WB.WorldEditor.Size_Button_EraseRoad.V2);

			m_lst_pButtons_AllRadio.Add(m_pButton_EraseRoad);

			// Create_Surface_Buttons
			if (JSONData.Get.Menus_WB.WorldEditor.ButtonConfigs_SurfaceTypes != null)
			{
				List<string> lst_asSurfaces = JSONData.Get.Tuning_WB.WorldEditor.Surfaces;

				for (int iIndex_Surface = 0; iIndex_Surface < lst_asSurfaces.Count; ++iIndex_Surface)
				{
					string									sSurface			= lst_asSurfaces[iIndex_Surface];
					TK2D.JSON_AssetMap_TK2D.JSON_ButtonConfig	pConfig_Button		= JSONData.Get.Menus_WB.WorldEditor.ButtonConfigs_SurfaceTypes[sSurface];

					TK2D.Button								pButton				= CreateButton("Button_Surface_" + sSurface, pConfig_Button, OnClick_SurfaceType);

					pButton.ButtonInfo = iIndex_Surface;

					pButton.SetText(sSurface);

					m_lst_pButtons_SurfaceTypes.Add(pButton);
					m_lst_pButtons_AllRadio.Add(pButton);
				}

				// Create_Support_Buttons( ... )
				m_pButton_EraseSurface = TK2D.StandardWidgets.Get.CreateSlicedButton("Erase Surface",
																							16,
																							null,
																							OnClick_EraseSurface,
																						  PositionParent.transform,
																						  tk2dBaseSprite.Anchor.UpperLeft,
																						  JSONData.Get.Menus_WB.WorldEditor.Pos_Button_EraseSurface.V2,
																						  JSONData.Get.Menus_WB.WorldEditor.Size_Button_EraseSurface.V2);

				m_lst_pButtons_AllRadio.Add(m_pButton_EraseSurface);
			}

			// Runs after every button has been added, so the radio group covers both the road and
			// the surface buttons.
			TK2D.Button.MakeRadioButtons(m_lst_pButtons_AllRadio);
		}

		private void					OnClick_RoadType							(tk2dUIItem pItem)
		{
			TK2D.Button							pButton						= pItem.GetComponent<TK2D.Button>();

			// ButtonInfo holds the road index that CreateInterface stored on this button.
			int									iRoadType					= (int)pButton.ButtonInfo;

			// Captured before DeactivateActiveTools. Once that call runs, the tool cannot tell a
			// repeat click from a tool that was inactive but kept its last mode.
			bool								bWasActive					= false;
			if (ToolManager.Get.IsToolActive<Tool_WorldEditor>())
				bWasActive = true;

			ToolManager.Get.DeactivateActiveTools();
			ToolManager.Get.ActivateTool<Tool_WorldEditor>();

			Tool_WorldEditor						pTool						= ToolManager.Get.GetTool<Tool_WorldEditor>();

			// Example: if the tool is active drawing road 1, clicking road 1 switches off, and
			// clicking road 2 calls SetMode(DrawRoad, 2). If the tool was inactive but still in
			// DrawRoad with type 1, clicking road 1 selects it again because bWasActive is false.
			if (pTool.GetMode() == Tool_WorldEditor.Mode.DrawRoad)
			{
				if (bWasActive && pTool.GetRoadType() == iRoadType)
				{
					// We were already in DrawRoad mode, and clicked the same button, so turn off the tool and unhighlight the button.
					SwitchToScrollMode();
					m_lst_pButtons_RoadTypes[iRoadType].CurrentToggleState = false;
				}
				else
				{
					// We were already in DrawRoad mode, but it was a different button, so set it to the new one.
					pTool.SetMode(Tool_WorldEditor.Mode.DrawRoad, iRoadType);
				}
			}
			else
			{
				// We were in a different mode, so set it to DrawRoad.
				pTool.SetMode(Tool_WorldEditor.Mode.DrawRoad, iRoadType);
			}
		}
		/// <summary>
		/// Mirrors OnClick_RoadType for surfaces, with the same index rule between ButtonInfo, the
		/// tool's surface type and m_lst_pButtons_SurfaceTypes.
		/// </summary>
		private void					OnClick_SurfaceType							(tk2dUIItem pItem)
		{
			TK2D.Button							pButton						= pItem.GetComponent<TK2D.Button>();

			int									iSurfaceType				= (int)pButton.ButtonInfo;

			bool								bWasActive					= false;
			if (ToolManager.Get.IsToolActive<Tool_WorldEditor>())
				bWasActive = true;

			ToolManager.Get.DeactivateActiveTools();
			ToolManager.Get.ActivateTool<Tool_WorldEditor>();

			Tool_WorldEditor						pTool						= ToolManager.Get.GetTool<Tool_WorldEditor>();

			if (pTool.GetMode() == Tool_WorldEditor.Mode.DrawSurface)
			{
				// Like the road case, a repeat click on the active surface turns the tool off and
				// untoggles that surface button.
				if (bWasActive && pTool.GetSurfaceType() == iSurfaceType)
				{
					// We were already in DrawSurface mode, and clicked the same button, so turn off the tool and unhighlight the button.
					SwitchToScrollMode();
					m_lst_pButtons_SurfaceTypes[iSurfaceType].CurrentToggleState = false;
				}
				else
				{
					// We were already in DrawSurface mode, but it was a different button, so set it to the new one.
					pTool.SetMode(Tool_WorldEditor.Mode.DrawSurface, iSurfaceType);
				}
			}
			else
			{
				// We were in a different mode, so set it to DrawSurface.
				pTool.SetMode(Tool_WorldEditor.Mode.DrawSurface, iSurfaceType);
			}
		}
		/// <summary>
		/// Erasing has no type, so 0 is passed. A second click while the tool is already erasing
		/// roads turns it off instead.
		/// </summary>
		private void					OnClick_EraseRoad							(tk2dUIItem pItem)
		{
			bool				bWasActive				= false;
			if (ToolManager.Get.IsToolActive<Tool_WorldEditor>())
				bWasActive = true;

			ToolManager.Get.DeactivateActiveTools();
			ToolManager.Get.ActivateTool<Tool_WorldEditor>();

			Tool_WorldEditor	pTool					= ToolManager.Get.GetTool<Tool_WorldEditor>();

			if (bWasActive && pTool.GetMode() == Tool_WorldEditor.Mode.EraseRoad)
			{
				// We were already in EraseRoad mode, so unhighlight the button.
				SwitchToScrollMode();
				m_pButton_EraseRoad.CurrentToggleState = false;
			}
			else
			{
				// We were already in a different mode, so set to EraseRoad.
				pTool.SetMode(Tool_WorldEditor.Mode.EraseRoad, 0);
			}
		}
		/// <summary>
		/// Same toggle behaviour as OnClick_EraseRoad, applied to surface erasing.
		/// </summary>
		private void					OnClick_EraseSurface						(tk2dUIItem pItem)
		{
			bool				bWasActive				= false;

			if (ToolManager.Get.IsToolActive<Tool_WorldEditor>())
				bWasActive = true;

			ToolManager.Get.DeactivateActiveTools();
			ToolManager.Get.ActivateTool<Tool_WorldEditor>();

			Tool_WorldEditor	pTool					= ToolManager.Get.GetTool<Tool_WorldEditor>();

			if (bWasActive && pTool.GetMode() == Tool_WorldEditor.Mode.EraseSurface)
			{
				// We were already in EraseSurface mode, so unhighlight the button.
				SwitchToScrollMode();
				m_pButton_EraseSurface.CurrentToggleState = false;
			}
			else
			{
				// We were already in a different mode, so set to EraseSurface.
				pTool.SetMode(Tool_WorldEditor.Mode.EraseSurface, 0);
			}
		}
	}
}
