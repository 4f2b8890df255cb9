/*
 * Extends the production queue menu for the marina with ship overlays drawn over the queue slots.
 * Each displayed slot gets a uses-left label and background for the active ship at that index,
 * each inactive ship gets a go-to-ship button at its slot, and the first open slot gets an
 * add-ship button. Create and RefreshQueueSlotList rebuild these overlays after the base class
 * builds the queue slot list, whose positions and config they use. Button clicks start tracked
 * coroutines, which Destroy stops before tearing down the overlays.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;
using static RALREVAN.WB.JSON_Menus_WB;
using RALREVAN.TK2D;

namespace Game {
	public class Menu_Context_Building_MarinaProduction : Menu_Context_Building_ProductionQueue {
		/// <summary>
		/// Attached to each go-to-ship button as its ButtonInfo. Index is the button's position in
		/// the inactive ship list when the buttons were built, not the ship's slot.
		/// </summary>
		public class ButtonInfo_Index {
			public int Index;

			public ButtonInfo_Index(int iIndex) {
				Index = iIndex;
			}
		}

		RALREVAN.TK2D.Button m_pButton_AddShip;
		JSON_Menus_Game.JSON_Context_Building_MarinaProduction m_pConfig;
		/// <summary>
		/// IDs of the uses-left texts, "SlotUses_" plus the slot index, kept so a refresh can clear
		/// them.
		/// </summary>
		List<string> m_lst_strUsesTextIDs = new List<string>();
		List<tk2dSlicedSprite> m_lst_pSprites_UsesBackground = new List<tk2dSlicedSprite>();
		List<RALREVAN.TK2D.Button> m_lst_pButton_GoToShip = new List<global::RALREVAN.TK2D.Button>();

		public Menu_Context_Building_MarinaProduction() {}

		public override void Create(RALREVAN.WB2D.ProductionStructure pProductionStructure, WorldObject pWorldObject, RALREVAN.WB.JSON_Menus_WB.JSON_View_Paged_DraggableEntries pViewConfig = null) {
			base.Create(pProductionStructure, pWorldObject, null);



			m_pConfig = JSONData.Get.Menus_Game.Context_Building_MarinaProduction;
			m_lst_strUsesTextIDs.Clear();

			CreateUsesDisplay();
			CreateGoToShipDisplay();
			CreateAddShipDisplay();
		}

		public override void RefreshQueueSlotList() {
			base.RefreshQueueSlotList();

			// Old backgrounds and texts are removed and the ID list emptied before rebuilding.
			// CreateUsesDisplay adds IDs and then reads them back by slot index, which only lines
			// up when the list starts empty.
			MTLTK2D.SafeDestroyAndClear(m_lst_pSprites_UsesBackground);
			for (int i = 0; i < m_lst_strUsesTextIDs.Count; i++) {
				ClearText(m_lst_strUsesTextIDs[i]);
			}
			m_lst_strUsesTextIDs.Clear();

			CreateUsesDisplay();
			CreateGoToShipDisplay();
			CreateAddShipDisplay();
		}

		public override void Destroy() {
			// Tracked click coroutines are stopped before the buttons and sprites they came from
			// are destroyed.
			StopAllTrackedCoroutines();
			MTLTK2D.SafeDestroy(ref m_pButton_AddShip);
			MTLTK2D.SafeDestroyAndClear(m_lst_pButton_GoToShip);
			MTLTK2D.SafeDestroyAndClear(m_lst_pSprites_UsesBackground);

			base.Destroy();
		}

		protected override UIQueueSlotList_Building_Production CreateUIQueueSlotList() {
			return new UIQueueSlotList_Building_MarinaProduction(Structure as ProductionStructure, QueueParent.transform, 51);
		}

		void CreateUsesDisplay() {
			// Slot i is paired with the active ship at index i. The label and background are
			// placed at the queue parent's local position plus that slot's position, with the
			// background further offset by the configured amount.
			for (int i = 0; i < QueueSlotList.GetNumQueueSlotsToDisplay(); i++) {
				UIQueueSlot pSlot = QueueSlotList.GetQueueSlot(i);
				Ship pShip = ShipManager.Get.GetActiveShip(i);

				m_lst_strUsesTextIDs.Add("SlotUses_" + i);
				SetText(m_lst_strUsesTextIDs[i], m_pConfig.TextConfig_UsesLeft, "Uses Left: " + pShip.UsesLeft);
				GetText(m_lst_strUsesTextIDs[i]).TranslateXY(QueueParent.transform.GetLocalPositionXY() + pSlot.GetPosition());

				tk2dSlicedSprite pSprite_Background =
					TK2DFactory.Get.CreateSlicedSprite(
					                                   null,
					                                   RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.Shared.Background,
					                                   RALREVAN.TK2D.JSONData.Get.AssetMap_TK2D.Shared.Borders_Buttons,
					                                   103f,
					                                   PositionParent.transform
					                                  );
				pSprite_Background.SetDimensions(m_pConfig.Size_Background_UsesLeft.V2);
				pSprite_Background.SetPositionXY(QueueParent.transform.GetLocalPositionXY() + pSlot.GetPosition() + m_pConfig.Pos_Background_UsesLeft.V2);
				m_lst_pSprites_UsesBackground.Add(pSprite_Background);
			}
		}

		void CreateGoToShipDisplay() {
			MTLTK2D.SafeDestroyAndClear(m_lst_pButton_GoToShip);

			List<Ship> pShips = ShipManager.Get.GetInactiveShips();
			if (pShips != null) {
				// A slot's position is start plus its arrangement entry scaled per axis by the
				// step. For example, an entry of (2, 1) with a step of (100, -80) lands at start +
				// (200, -80).
				Vector2 vecStart = QueueSlotList.QueueConfig.Pos_QueueStart.V2 + QueueParent.transform.GetLocalPositionXY();
				Vector2 vecStep = QueueSlotList.QueueConfig.GetStep_QueueSlot_FromActive(true);

				for (int i = 0; i < pShips.Count; i++) {
					// The button sits at the ship's own slot, while its ButtonInfo keeps i, the
					// ship's place in the list.
					int iSlot = pShips[i].Slot;
					Vector2 vecLocalPosition = vecStart + new Vector2(QueueSlotList.QueueConfig.Arrangement[iSlot][0] * vecStep.x, QueueSlotList.QueueConfig.Arrangement[iSlot][1] * vecStep.y);

					RALREVAN.TK2D.Button pButton = TK2DFactory.Get.CreateButton(
					                                                   null,
					                                                   JSONData.Get.Menus_Game.Context_Ship.Asset_Button_GoToShip_Normal,
					                                                   JSONData.Get.Menus_Game.Context_Ship.Asset_Button_GoToShip_Pressed,
					                                                   null,
					                                                   null,
					                                                   102f,
					                                                   null,
					                                                   null,
					                                                   null,
					                                                   null,
					                                                   OnClick_GoToShip,
					                                                   PositionParent.transform
					                                                  );
					pButton.SetPositionXY(vecLocalPosition);
					pButton.ButtonInfo = new ButtonInfo_Index(i);
					m_lst_pButton_GoToShip.Add(pButton);
				}
			}
		}

		void CreateAddShipDisplay() {
			MTLTK2D.SafeDestroy(ref m_pButton_AddShip);

			int iOpenSlot = ShipManager.Get.GetFirstOpenSlot();
			// When the first open slot equals the arrangement count there is no free slot left, so
			// no add-ship button is made. With a four-entry arrangement, 4 means full and 2 places
			// the button at entry 2.
			if (iOpenSlot != QueueSlotList.QueueConfig.Arrangement.Count) {
				Vector2 vecStart = QueueSlotList.QueueConfig.Pos_QueueStart.V2 + QueueParent.transform.GetLocalPositionXY();
				Vector2 vecStep = QueueSlotList.QueueConfig.GetStep_QueueSlot_FromActive(true);
				Vector2 vecLocalPosition = vecStart + new Vector2(QueueSlotList.QueueConfig.Arrangement[iOpenSlot][0] * vecStep.x, QueueSlotList.QueueConfig.Arrangement[iOpenSlot][1] * vecStep.y);

				m_pButton_AddShip = TK2DFactory.Get.CreateButton(
				                                                 null,
				                                                 JSONData.Get.Menus_Game.Context_Ship.Asset_Button_AddShip_Normal,
				                                                 JSONData.Get.Menus_Game.Context_Ship.Asset_Button_AddShip_Pressed,
				                                                 null,
				                                                 null,
				                                                 102f,
				                                                 null,
				                                                 null,
				                                                 null,
				                                                 null,
				                                                 OnClick_AddShip,
				                                                 PositionParent.transform
				                                                );
				m_pButton_AddShip.SetPositionXY(vecLocalPosition);
			}
		}

		void OnClick_GoToShip(tk2dUIItem pItem) {
			// The stored index is looked up in a fresh inactive ship list, so that list must still
			// hold the same ships in the same order as when the buttons were built.
			int iButtonIndex = (pItem.GetComponent<RALREVAN.TK2D.Button>().ButtonInfo as ButtonInfo_Index).Index;
			RALREVANEngine.Get.StartCoroutine(TrackCoroutine(MenuClickHandler.Get.Handle_Click_GoToShip(ShipManager.Get.GetInactiveShips()[iButtonIndex], pItem.Touch.fingerId)));
		}

		void OnClick_AddShip(tk2dUIItem pItem) {
			// Adding a ship is routed through the landmark building named Shipyard, together with
			// the touch's finger ID.
			WorldObject pBuilding = WorldObjectOrganizer.Get.GetLandmarkBuilding("Shipyard");
			RALREVANEngine.Get.StartCoroutine(TrackCoroutine(MenuClickHandler.Get.Handle_Click_AddShip(pBuilding, pItem.Touch.fingerId)));
		}
	}
}
