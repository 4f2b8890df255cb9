/*
 * Builds a prev/next cycler for one building under a caller-supplied parent, with all of its
 * pieces on a root object placed at a configured position. Each arrow is a button with a decal
 * tied to its animation. When configured, a name label with a sliced background is also built.
 * Click handling is left to the callbacks the caller passes in. Create must run before
 * GetMinMaxRect, which reads the root and both buttons.
 */
using RALREVAN.WB;
using UnityEngine;
using RALREVAN.TK2D;

namespace RALREVAN.WB2D
{
	public class View_BuildingCycler : IDestroyable
	{
		/// <summary>
		/// COUNT is one past the last slot, and LAST is an alias for NameBackground.
		/// </summary>
		public enum LocalSpriteDepth
		{
			ButtonDecal,
			Button,
			Text,
			Text_Outline,
			NameBackground,

			COUNT,
			LAST = NameBackground
		}

		private GameObject						m_pParentObject						= null;
		private GameObject						m_pRootObject						= null;

		private JSON_Menus_WB.JSON_BuildingCyclerConfig
												m_pConfig							= null;

		// Next ProductionStructure
		private TK2D.Button						m_pButton_NextProductionStructure	= null;
		private tk2dSprite						m_pDecal_NextProductionStructure	= null;

		// Prev ProductionStructure
		private TK2D.Button						m_pButton_PrevProductionStructure	= null;
		private tk2dSprite						m_pDecal_PrevProductionStructure	= null;

		private TK2D.RALREVANText					m_pText_BuildingName				= null;
		private tk2dSlicedSprite				m_pSprite_BuildingName_Background	= null;

		// Logic stuff
		private BuildingObject					m_pBuilding							= null;

		/// <summary>
		/// The callbacks default to null, in which case the buttons are created with no click
		/// handler.
		/// </summary>
		private System.Action<tk2dUIItem>		m_pOnClick_PrevBuilding				= null;
		private System.Action<tk2dUIItem>		m_pOnClick_NextBuilding				= null;

		public									View_BuildingCycler					()
		{
		}

		public TK2D.Button						PreviousProductionStructureButton
		{
			get { return m_pButton_PrevProductionStructure; }
		}

		public void								Create								(BuildingObject							pBuilding,
																						 	int										iDepth_Min,
																							GameObject								pParentObject,
																							JSON_Menus_WB.JSON_BuildingCyclerConfig	pConfig,
																						 	bool									bShowPrevNextButtons,															 
																						 	System.Action<tk2dUIItem>				OnClick_PrevBuilding	= null,
																						 	System.Action<tk2dUIItem>				OnClick_NextBuilding	= null)
		{
			m_pBuilding					= pBuilding;

			// MAP
			m_pParentObject				= pParentObject;
			m_pConfig					= pConfig;

			// LOGIC
			m_pOnClick_PrevBuilding		= OnClick_PrevBuilding;
			m_pOnClick_NextBuilding		= OnClick_NextBuilding;

			// Create_RootObject
			m_pRootObject = TK2D.MTLTK2D.Get.CreateEmptyGameObject("View Building Cycler", m_pParentObject);
			m_pRootObject.transform.SetLocalDepth(iDepth_Min);
			m_pRootObject.transform.SetPositionXY(m_pConfig.Pos_Root.V2);

			// Create_Buttons
			m_pButton_PrevProductionStructure = TK2D.TK2DFactory.Get.CreateButton(null, 
																							m_pConfig.Asset_Button_Prev_Normal, 
																							m_pConfig.Asset_Button_Prev_Pressed, 
																							null, 
																							null,
																							1f,
																							null, 
																							null,
																							null,
																							null, 
																							m_pOnClick_PrevBuilding, 
																							m_pRootObject.transform);

			m_pButton_PrevProductionStructure.SetPositionXY(m_pConfig.Pos_Button_Prev.V2);

			m_pDecal_PrevProductionStructure = TK2D.TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_Decal_Prev, 0f, m_pRootObject.transform);
			m_pDecal_PrevProductionStructure.SetPositionXY(m_pConfig.Pos_Button_Prev.V2);

			// Registers the decal's transform with the button's Default animation, so the decal is
			// animated along with the button it overlays.
			m_pButton_PrevProductionStructure.RegisterAnimation("Default", m_pDecal_PrevProductionStructure.transform);

			// NEXT
			m_pButton_NextProductionStructure = TK2D.TK2DFactory.Get.CreateButton(null, 
																							m_pConfig.Asset_Button_Next_Normal, 
																							m_pConfig.Asset_Button_Next_Pressed, 
																							null, 
																							null,
																							1f,
																							null, 
																							null,
																							null,
																							null, 
																							m_pOnClick_NextBuilding, 
																							m_pRootObject.transform);

			m_pButton_NextProductionStructure.SetPositionXY(m_pConfig.Pos_Button_Next.V2);

			m_pDecal_NextProductionStructure = TK2D.TK2DFactory.Get.CreateSprite(null,
																						 m_pConfig.Asset_Decal_Next,
																						 0f,
																						 m_pRootObject.transform);
			m_pDecal_NextProductionStructure.SetPositionXY(m_pConfig.Pos_Button_Next.V2);

			m_pButton_NextProductionStructure.RegisterAnimation("Default", m_pDecal_NextProductionStructure.transform);

			// Hide/Show Prev/Next Buttons
			if (!bShowPrevNextButtons)
			{
				m_pButton_PrevProductionStructure.Hide();
				m_pButton_PrevProductionStructure.DisableCollider();

				m_pButton_NextProductionStructure.Hide();
				m_pButton_NextProductionStructure.DisableCollider();

				m_pDecal_PrevProductionStructure.Hide();
				m_pDecal_NextProductionStructure.Hide();
			}


			// BUILDING_NAME

			// Create_Button_BuildingName

			if (m_pConfig.TextConfig_BuildingName != null)
			{
				// The label shows the building's display name as it is at creation time.
				m_pText_BuildingName = new TK2D.RALREVANText(m_pConfig.TextConfig_BuildingName,
														   2f,
														   m_pRootObject.transform,
														   TK2D.MTLTK2D.Get.CurrentRenderLayer,
														   m_pBuilding.BaseSpec.GetDisplayName());

				// Create the background
				m_pSprite_BuildingName_Background = TK2D.TK2DFactory.Get.CreateSlicedSprite(null,
																								m_pConfig.Asset_BuildingName_Background,
																								null,
																								4f,
																								m_pRootObject.transform);

				// Centring the background on the text's configured position makes the background
				// share the text's centre point.
				m_pSprite_BuildingName_Background.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
				m_pSprite_BuildingName_Background.SetPositionXY(m_pConfig.TextConfig_BuildingName.Pos.V2);
				m_pSprite_BuildingName_Background.SetDimensions(m_pConfig.Size_BuildingName_Background.V2);
			}
		}
		public void								Destroy								()
		{
			// Children are destroyed before the root object that parents them.
			TK2D.MTLTK2D.SafeDestroy(ref m_pButton_NextProductionStructure);
			TK2D.MTLTK2D.SafeDestroy(ref m_pDecal_NextProductionStructure);

			TK2D.MTLTK2D.SafeDestroy(ref m_pButton_PrevProductionStructure);
			TK2D.MTLTK2D.SafeDestroy(ref m_pDecal_PrevProductionStructure);

			RALREVANEngine.SafeDestroy(ref m_pText_BuildingName);

			TK2D.MTLTK2D.SafeDestroy(ref m_pSprite_BuildingName_Background);

			TK2D.MTLTK2D.SafeDestroy(ref m_pRootObject);
		}

		/// <summary>
		/// Builds a rectangle that runs from the prev button's lower corner to the next button's
		/// upper corner, in the parent's local space, treating button positions as centres.
		/// Example: root (100,50), prev at (-40,0) and next at (40,0), both 20×20, give min
		/// (50,40), max (150,60) and Rect(50, 40, 100, 20).
		/// </summary>
		public Rect								GetMinMaxRect						()
		{
			Vector2 min = m_pRootObject.transform.GetLocalPositionXY() + m_pButton_PrevProductionStructure.GetPositionXY() - (m_pButton_PrevProductionStructure.GetSize() * 0.5f);
			Vector2 max = m_pRootObject.transform.GetLocalPositionXY() + m_pButton_NextProductionStructure.GetPositionXY() + (m_pButton_NextProductionStructure.GetSize() * 0.5f);
			Vector2 size = max - min;
			return new Rect(min.x, min.y, size.x, size.y);
		}
	}
}
