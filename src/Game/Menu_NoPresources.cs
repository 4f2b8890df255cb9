/*
 * Shows a popup for a production good whose required resources are missing. Create finds the
 * building of the utility structure that produces the good. It builds close and accept buttons
 * with overlays, a centered row of icons and counts for the missing resources, and a title naming
 * the building and the good. Accept closes the menu. If no such utility is placed, it deactivates
 * tools and opens the production inventory with that utility's card, except during the tutorial
 * for WaterWorks. If one is placed, it moves the camera to the first one. Destroy releases every
 * widget Create made.
 */
using UnityEngine;
using System;

using System.Collections;
using System.Collections.Generic;
using System.Text;

using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using RALREVAN.WB2D;
using ResourceSpecManager = RALREVAN.TK2D.ResourceSpecManager;
using WorldObjectSpecManager = RALREVAN.WB2D.WorldObjectSpecManager;

using static Game.JSON_Menus_Game;

namespace Game
{
	public class Menu_NoPresources : Menu_Base
	{
		/// <summary>
		/// Gives the menu its own depth slots. Scroller takes 0–12, Text is 13, Text_Outline 14,
		/// ButtonWithCost 15–23, then ButtonDecal 24 through Background 29. Values set explicitly
		/// leave room for ranges between them.
		/// </summary>
		public enum LocalSpriteDepth
		{
			UNSPECIFIED = -1,

			Scroller_Min,
			Scroller_Max = 12,
			Text,
			Text_Outline,
			ButtonWithCost_Min,
			ButtonWithCost_Max = 23,
			ButtonDecal,
			Button,
			Rectangle_Front,
			Rectangle_Mid,
			Rectangle_Back,
			Background,

			COUNT,
			LAST = Background
		};
		
		private static Menu_NoPresources				s_instance;

		private Button									m_pButton_Close;

		private tk2dSprite								m_pSprite_Close_Overlay;

		private Button									m_pButton_Accept;

		private tk2dSprite								m_pSprite_Accept_Overlay;
		
		private ProductionGoodSpec						m_pSpec;

		List<tk2dSprite> m_lst_pMissingResourceSprites;
		List<RALREVANText> m_lst_pMissingResourcesTexts;
		
		BuildingSpec m_pBuildingSpec;

		public Menu_NoPresources()
		{
			s_instance = this;
		}
		~Menu_NoPresources()
		{
			if (object.ReferenceEquals(s_instance, this))
				s_instance = null;
		}

		public static Menu_NoPresources Get
		{
			get { return s_instance; }
		}

		/// <summary>
		/// Maps the base menu's generic depth names to this menu's slots. Any base value not
		/// listed, and UNSPECIFIED, resolve to 0, which is the same value as Scroller_Min.
		/// </summary>
		public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
		{
			switch (eLocalSpriteDepth)
			{
				case Menu_Base.LocalSpriteDepth.Scroller_Min:
					return (int)LocalSpriteDepth.Scroller_Min;
				case Menu_Base.LocalSpriteDepth.Scroller_Max:
					return (int)LocalSpriteDepth.Scroller_Max;
				case Menu_Base.LocalSpriteDepth.Text:
					return (int)LocalSpriteDepth.Text;
				case Menu_Base.LocalSpriteDepth.Text_Outline:
					return (int)LocalSpriteDepth.Text_Outline;
				case Menu_Base.LocalSpriteDepth.Rectangle_Front:
					return (int)LocalSpriteDepth.Rectangle_Front;
				case Menu_Base.LocalSpriteDepth.Rectangle_Mid:
					return (int)LocalSpriteDepth.Rectangle_Mid;
				case Menu_Base.LocalSpriteDepth.Rectangle_Back:
					return (int)LocalSpriteDepth.Rectangle_Back;
				case Menu_Base.LocalSpriteDepth.Background:
					return (int)LocalSpriteDepth.Background;
				case Menu_Base.LocalSpriteDepth.ButtonDecal:
					return (int)LocalSpriteDepth.ButtonDecal;
				case Menu_Base.LocalSpriteDepth.Button:
					return (int)LocalSpriteDepth.Button;
			
				default:
				case Menu_Base.LocalSpriteDepth.UNSPECIFIED:
					return 0;
			}
		}

		public void Create(ProductionGoodSpec pSpec, ResourceCollection pMissingResources)
		{
			JSON_NoPresources pConfig = JSONData.Get.Menus_Game.NoPresources;

			m_pSpec = pSpec;
			// Goes from the good to its producing utility structure and then to that utility's
			// building spec. The building spec supplies the <BUILDING> name in the title.
			UtilityStructureSpec utilSpec = UtilitiesManager.Get.GetSpec(m_pSpec.ProductionStructureID);
			this.m_pBuildingSpec = WorldObjectSpecManager.Get.GetBuildingSpec(utilSpec.WorldObjectID);
			
			MTLTK2D.Get.PushRenderLayer((int)MTLTK2D.RenderLayer.Menu);
			
			this.Create("Menu No Presources",
						(int)SpriteDepth.Menu_NoPresources_MinDepth,
						(int)SpriteDepth.Menu_NoPresources_TouchInterceptor,
						pConfig.MenuConfig);
			
			//Close
			m_pButton_Close = TK2DFactory.Get.CreateButton(	null,
															pConfig.Asset_Button_Close_Normal,
															pConfig.Asset_Button_Close_Pressed, null, null,
															(int)LocalSpriteDepth.Button,
															null, null, null, null,
															OnClick_Close, this.PositionParent.transform);

			m_pButton_Close.SetPositionXY(pConfig.Pos_Button_Close.V2);

			m_pSprite_Close_Overlay = TK2DFactory.Get.CreateSprite(null,
																	pConfig.Asset_Close_Overlay,
																	(int)LocalSpriteDepth.ButtonDecal,
																	this.PositionParent.transform);

			// Each overlay is placed at its button's position and then registered with that
			// button's Default animation, so both move together.
			m_pSprite_Close_Overlay.SetPositionXY(pConfig.Pos_Button_Close.V2);

			//Accept
			m_pButton_Accept = TK2DFactory.Get.CreateButton(null,
															pConfig.Asset_Button_Accept_Normal,
															pConfig.Asset_Button_Accept_Pressed, null, null,
															(int)LocalSpriteDepth.Button,
															null, null, null, null,
															OnClick_MoveCamera, this.PositionParent.transform);

			m_pButton_Accept.SetPositionXY(pConfig.Pos_Button_Accept.V2);
			
			m_pSprite_Accept_Overlay = TK2DFactory.Get.CreateSprite(null,
																	pConfig.Asset_Accept_Overlay,
																	(int)LocalSpriteDepth.ButtonDecal,
																	this.PositionParent.transform);

			m_pSprite_Accept_Overlay.SetPositionXY(pConfig.Pos_Button_Accept.V2);

			m_pButton_Close.RegisterAnimation("Default", m_pSprite_Close_Overlay.transform);
			m_pButton_Accept.RegisterAnimation("Default", m_pSprite_Accept_Overlay.transform);

			int iNumResources = pMissingResources.GetResourceCodes().Count;
			// Shifts the start back by half the row's total spacing so the row is centered on the
			// configured position. For example, 3 resources with spacing (100,0) around (0,0)
			// start at (-100,0), then (0,0) and (100,0). A single resource sits exactly at the
			// configured position.
			Vector2 v2Pos = pConfig.Pos_MissingResources.V2 - ((float)(iNumResources-1) * pConfig.Spacing_MissingResources.V2) / 2.0f;

			m_lst_pMissingResourceSprites = new List<tk2dSprite>();
			m_lst_pMissingResourcesTexts = new List<RALREVANText>();
			
			foreach (string strCode in pMissingResources.GetResourceCodes())
			{
				tk2dSprite pWidget = TK2DFactory.Get.CreateSprite(null, ResourceSpecManager.Get.GetAsset(strCode, "Missing Resource Icon"), (int)LocalSpriteDepth.Text, this.PositionParent.transform);
				pWidget.SetPositionXY(v2Pos + pConfig.Offset_MissingResources_Icon.V2);
				pWidget.SetScaleXY(pConfig.Scale_MissingResource_Icon.Float);

				// The count is shown as a plain number, without separators or formatting.
				long lValue = pMissingResources.GetResourceCount(strCode);

				RALREVANText pText = new RALREVANText(pConfig.TextConfig_Count, 
											(int)LocalSpriteDepth.Text,
											this.PositionParent.transform,
											MTLTK2D.Get.CurrentRenderLayer,
											lValue.ToString());
				pText.SetPositionXY(v2Pos + pConfig.Offset_MissingResources_Text.V2);

				m_lst_pMissingResourceSprites.Add(pWidget);
				m_lst_pMissingResourcesTexts.Add(pText);

				// The sprite and text lists grow in step, one pair per resource code, and Destroy
				// releases both.
				v2Pos += pConfig.Spacing_MissingResources.V2;
			}

			// Both placeholders are replaced in the localized title before it is set. A template
			// without one of the tokens simply keeps its text.
			var sb = new System.Text.StringBuilder(pConfig.TextKey_Title.LocalizeKey());
			sb = sb.Replace("<BUILDING>",this.m_pBuildingSpec.GetDisplayName());
			sb = sb.Replace("<RESOURCE>",pSpec.TextKey_Name.LocalizeKey());
			
			this.SetText("Title", pConfig.TextConfig_Title, sb.ToString());
			
			MTLTK2D.Get.PopRenderLayer();
		}
		
		public override void Destroy()
		{
			// Coroutines tracked by the menu are stopped before its widgets are released.
			StopAllTrackedCoroutines();
			
			MTLTK2D.SafeDestroy(ref m_pButton_Accept);
			
			MTLTK2D.SafeDestroy(ref m_pButton_Close);
			
			MTLTK2D.SafeDestroy(ref m_pSprite_Accept_Overlay);
			
			MTLTK2D.SafeDestroy(ref m_pSprite_Close_Overlay);

			MTLTK2D.SafeDestroyAndClear(this.m_lst_pMissingResourceSprites);

			RALREVANEngine.SafeDestroyAndClear(this.m_lst_pMissingResourcesTexts);
			
			base.Destroy();
		}
		
		public override void OnClick_Close(tk2dUIItem pItem)
		{
			Close();
		}
		
		void OnClick_MoveCamera(tk2dUIItem pItem)
		{
	    	UtilityStructureSpec utilSpec = UtilitiesManager.Get.GetSpec(m_pSpec.ProductionStructureID);
	    	// Collects every placed world object with the utility's world object ID. Only whether
	    	// any exist and the first one are used.
	    	List<WorldObject> lst_pPlacedUtilities = WorldObjectOrganizer.Get.GetWorldObjectsWithID(utilSpec.WorldObjectID);

			// The tutorial is told the button was pressed, with the good's ID appended, before
			// either branch runs.
			TutorialManager.Get.Notify_ButtonPressed("NoPresources_" + this.m_pSpec.ID);
			
	    	if(lst_pPlacedUtilities.Count == 0)
	    	{
	    		ToolManager.Get.DeactivateActiveTools();
	    		
	    		Close();
	    		
	    		//dont' do inventory until tut is done
	    		if (!DebugOptions.Get.SkipTutorial && !TutorialManager.Get.IsTutorialFinished()
	    			&& utilSpec.UniqueUtilityID == "WaterWorks")
	    		{
	    			// The menu and active tools are already closed at this point, so returning
	    			// leaves the player with nothing open.
	    			return;
			    }

				// Takes the first card ID mapped from the utility's world object and opens the
				// production inventory for that card.
				CardSpec pCardSpec = CardSpecManager.Get.GetCardSpec(CardSpecManager.Get.GetCardIDsFromObjectID(utilSpec.WorldObjectID)[0]);

				Menu_Inventory.Get.Create(CardInventoryType.Production, -1, true, pCardSpec);
	    	}
			else
			{
				BuildingObject pBuildingObject = lst_pPlacedUtilities[0] as BuildingObject;

				// The camera move runs as a coroutine on the engine object rather than on this
				// menu, and the menu closes right after starting it.
				RALREVANEngine.Get.StartCoroutine(MoveToBuilding(pBuildingObject));
				Close();
			}
		}

		IEnumerator MoveToBuilding(BuildingObject pObject)
		{
			// Keeps the current world scale and moves to the center grid position of the building.
			return WorldView.Get.Handle_ScaleAndMoveToLocation(WorldView.Get.GetWorldScale(), GameUtility.GetWorldObjectCenterGridPosition(pObject),"Menu_NoPresources_Move", false, null);
		}
	}
}
