/*
 * A confirmation menu for one port context that lets the player send a timed cargo shipment away
 * early or keep loading it. Create first tears down any earlier build. It then maps the port
 * context to a positioning context and builds the base menu, close button, texts and two buttons
 * between a render-layer push and pop. The send-away button finds the same port through the stored
 * context, calls TrashShipment and closes the menu. The other button only closes it. The last
 * instance constructed is reachable through the static Get.
 */
using UnityEngine;

#region ListOfUsings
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
	// Menu_TimedCargoShipmentPort_SendAwayEarly
	//***************************************************************************
	public class Menu_TimedCargoShipmentPort_SendAwayEarly : RALREVAN.TK2D.Menu_Base
	{
		//******************************
		// Data
		//******************************
		private static Menu_TimedCargoShipmentPort_SendAwayEarly s_instance;

		/// <summary>
		/// Kept after Create so OnClick_SendAwayEarly asks the manager for the same port the menu
		/// was opened for; Destroy nulls it.
		/// </summary>
		private string m_strPortContext;
		/// <summary>
		/// Layout is chosen by this positioning context, not by the port context, so several port
		/// contexts can share one layout entry.
		/// </summary>
		private string m_strPortPositioningContext;
		private JSON_TimedCargoShipmentPort_SendAwayEarly.JSON_Config m_pConfig;

		private RALREVAN.TK2D.Button m_pButton_SendAwayEarly;
		private RALREVAN.TK2D.Button m_pButton_NoKeepLoading;

		//##################################################################################
		// Public
		//##################################################################################
		//***************************************************************************
		// Constructor
		//***************************************************************************
		public Menu_TimedCargoShipmentPort_SendAwayEarly() 
		{
			// Each new instance replaces the static reference, so Get returns the most recently
			// constructed menu.
			s_instance = this;
		}

		//***************************************************************************
		// Get
		//***************************************************************************
		public static Menu_TimedCargoShipmentPort_SendAwayEarly Get 
		{
			get {return s_instance;}
		}

		~Menu_TimedCargoShipmentPort_SendAwayEarly() 
		{
			// The static is cleared only if it still points at this object, so collecting an older
			// instance does not wipe a newer one.
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		//***************************************************************************
		// Create
		//***************************************************************************
		public void Create(string strPortContext)
		{
			// Tearing down first lets Create be called again on a live menu without leaving the
			// previous buttons behind.
			Destroy ();


			// Everything built until the matching PopRenderLayer at the end of Create goes onto
			// layer 9; the push and pop must stay paired.
			RALREVAN.TK2D.MTLTK2D.Get.PushRenderLayer(9);


			//==== Load Data
			m_strPortContext = strPortContext;
			// The port context must be a key in this map, and the resulting positioning context
			// must be a key in Contexts on the next line.
			m_strPortPositioningContext = JSONData.Get.Menus_WB.TimedCargoShipmentPort_SendAwayEarly.PortContextToPositioningContext[m_strPortContext];
			m_pConfig = JSONData.Get.Menus_WB.TimedCargoShipmentPort_SendAwayEarly.Contexts[m_strPortPositioningContext];



			//==== Base
			Create("Menu Timed Cargo Shipment Port", SpriteDepths.Get.Menu_TimedCargoShipmentPort_SendAwayEarly_MinDepth, SpriteDepths.Get.Menu_TimedCargoShipmentPort_SendAwayEarly_TouchInterceptor, m_pConfig.MenuConfig);
			CreateCloseButton();


			//==== Text
			SetText("Title", m_pConfig.TextConfig_Title, JSONData.Get.Menus_WB.TimedCargoShipmentPort_SendAwayEarly.TextKeysByContext[m_strPortContext].Title.LocalizeKey());
			// Text keys are looked up by the raw port context, while text placement comes from
			// m_pConfig, which is keyed by positioning context.
			SetText("Description", m_pConfig.TextConfig_Description, JSONData.Get.Menus_WB.TimedCargoShipmentPort_SendAwayEarly.TextKeysByContext[m_strPortContext].Description.LocalizeKey());


			//==== Buttons
			m_pButton_SendAwayEarly = TK2DFactory.Get.CreateButton(null, m_pConfig.Asset_Button_SendAwayNow_Normal, m_pConfig.Asset_Button_SendAwayNow_Pressed,
				null, null, 16, null, null, null, null, OnClick_SendAwayEarly, PositionParent.transform);
			// Positions are set after creation and are relative to PositionParent, which both
			// buttons are parented to.
			m_pButton_SendAwayEarly.SetPositionXY(m_pConfig.Pos_Button_SendAwayNow.V2);

			m_pButton_NoKeepLoading = TK2DFactory.Get.CreateButton(null, m_pConfig.Asset_Button_NoKeepLoading_Normal, 
				m_pConfig.Asset_Button_NoKeepLoading_Pressed, null, null, 16, null, null, null, null, OnClick_NoKeepLoading, PositionParent.transform);
			m_pButton_NoKeepLoading.SetPositionXY(m_pConfig.Pos_Button_NoKeepLoading.V2);

			
			// Restores the render layer pushed at the top of Create.
			RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer();
		}


		//******************************
		// ShouldCloseWhenWorldClicked
		//******************************
		public override bool ShouldCloseWhenWorldClicked() {return true;}

		//******************************
		// Destroy
		//******************************
		public override void Destroy()
		{
			// Cleared so a click arriving after teardown cannot reach a stale port through the old
			// context.
			m_strPortContext = null;
			m_strPortPositioningContext = null;

			// Destroyed by reference so the fields are left cleared and a second Destroy finds
			// nothing to free.
			RALREVAN.TK2D.MTLTK2D.SafeDestroy (ref m_pButton_SendAwayEarly);
			RALREVAN.TK2D.MTLTK2D.SafeDestroy (ref m_pButton_NoKeepLoading);
			
			base.Destroy ();
		}


		//******************************
		// OnClick_SendAwayEarly
		//******************************
		public void OnClick_SendAwayEarly(tk2dUIItem pItem)
		{
			//==== Send the shipment away, then close our menu
			TimedCargoShipmentPortManager.Get.GetShipmentPort(m_strPortContext).TrashShipment();

			// The shipment is trashed before Close, so the port is looked up while
			// m_strPortContext is still set.
			Close ();
		}

		//******************************
		// OnClick_NoKeepLoading
		//******************************
		public void OnClick_NoKeepLoading(tk2dUIItem pItem)
		{
			//==== Destroy our menu
			Close ();
		}
	}
}
