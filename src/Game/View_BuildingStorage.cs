/*
 * Card view for a building kept in storage. On Show it draws an inner rectangle, an optional
 * property-set color bar, the object's display name, icon and decals, level text for houses and a
 * sub-level progress bar for houses or hotels. Positions and decal art switch between two layouts
 * depending on whether the card spec has a property set. ResolveLocalSpriteDepth translates the
 * base menu's named depths into this class's own depth enum. Destroy releases this class's sprite
 * fields before the base teardown.
 */
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using RALREVAN.WB2D;
using UnityEngine;
using WorldObjectSpecManager = RALREVAN.WB2D.WorldObjectSpecManager;

namespace Game
{
//=============================================================================
//=============================================================================
//=============================================================================
public class View_BuildingStorage : View_Card
{
	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	public View_BuildingStorage(CardSpec pCardSpec, BuildingStorageData pBuildingStorageData, int iIndex, AppearanceContext eAppearanceContext) : base(pCardSpec, iIndex, eAppearanceContext)
	{
		m_pBuildingStorageData = pBuildingStorageData;
		// Show reads every layout value through this cached config.
		m_pConfig = JSONData.Get.Menus_Game.View_BuildingStorage;
	}

	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	public override int ResolveLocalSpriteDepth(RALREVAN.TK2D.Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
	{
		// Maps each base depth name to the same-named member of the enum below, e.g. Button to 22
		// and Background to 29. Any base name not handled here gives 0, which equals Scroller_Min.
		switch(eLocalSpriteDepth)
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
		
		return 0;
	}
	
	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	public override void Destroy()
	{
		MTLTK2D.SafeDestroy(ref m_pSprite_ObjectDecal_Front);
		MTLTK2D.SafeDestroy(ref m_pSprite_ObjectIcon);
		MTLTK2D.SafeDestroy(ref m_pSprite_ObjectDecal_Back);
		MTLTK2D.SafeDestroy(ref m_pSprite_Background_Cost);
		MTLTK2D.SafeDestroy(ref m_pSprite_CostIcon);
		
		base.Destroy();
	}

	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	public override void Show()
	{
		base.Show();
		
		// Every sprite created in Show goes on render layer 10. The pop at the end must stay
		// paired with this push, including on any new early return.
		MTLTK2D.Get.PushRenderLayer(10);
		
		CardSpec pSpec = CardSpec;
		
		// Inner Rectangle
		CreateRectangle("Rect_Inner", m_pConfig.RectangleConfig_InnerView, (int) LocalSpriteDepth.Rectangle_Back);
		
		// Property Set Rectangle
		if(pSpec.PropertySetID != PropertySetID.NONE) 
		{
			// PropertySetID is cast to an index into the color table, so the table needs an entry
			// for every set value used.
			Color pColor = JSONData.Get.AssetMap_Game.PropertySetColors[(int) pSpec.PropertySetID].ColorizeKey();
			Rectangle pRectangle = CreateRectangle("PropertyColor", m_pConfig.RectangleConfig_PropertyColor, (int) LocalSpriteDepth.Rectangle_Front);
			pRectangle.SetColor_Fill(pColor);
		}
		
		// Object Name
		string strObjectID = m_pBuildingStorageData.UniqueWorldObjectID;
		// Without an object ID nothing below is drawn, leaving only the rectangles.
		if(!string.IsNullOrEmpty(strObjectID))
		{
			RALREVAN.WB.BuildingSpec pBuildingSpec = WorldObjectSpecManager.Get.GetBuildingSpec(strObjectID);
			PersonSpec_Game pPersonSpec = PersonSpecManager.Get.GetPersonSpec(strObjectID) as PersonSpec_Game;
			// The ID is tried as a building first, then as a game person spec. If neither matches,
			// the name text is set to an empty string rather than null.
			string strDisplayName = pBuildingSpec != null ? pBuildingSpec.GetDisplayName() : pPersonSpec != null ? pPersonSpec.GetDisplayName() : null;
			
			SetText("Text_ObjectName", m_pConfig.TextConfig_ObjectName, strDisplayName ?? string.Empty);
			RALREVANText pText = GetText("Text_ObjectName");
			if(JSONData.Get.AssetMap_Game.PropertiesWithAltTextColor.Contains(pSpec.PropertySetID) == true)
			{
				pText.SetColor(m_pConfig.Color_CardText_Alternate.ToColor());
			}
			
			// Cards without a property set have no color bar, so the name moves to its alternate
			// position.
			if(pSpec.PropertySetID == PropertySetID.NONE)
			{
				pText.SetPositionXY(m_pConfig.Pos_ObjectName_Alternate.V2);
			}
			
			// Object Decal behind Object Icon
			Vector2 vObjectDecalBackPos;
			Vector2 vObjectIconPos;
			string strDecalAssetID;
			Color pDecalColor;
			// Picks one of two layouts. With no property set, it uses the alternate positions,
			// decal asset and config color. Otherwise it uses the standard ones, with the back
			// decal tinted the same property-set color as the bar above.
			if(pSpec.PropertySetID == PropertySetID.NONE)
			{
				vObjectDecalBackPos = m_pConfig.Pos_ObjectDecal_Front_Alternate.V2;
				vObjectIconPos = m_pConfig.Pos_ObjectIcon_Alternate.V2;
				strDecalAssetID = m_pConfig.Asset_ObjectDecal_Back_Alternate;
				pDecalColor = m_pConfig.Color_ObjectDecal_Back_Alternate.ToColor();
			}
			else
			{
				vObjectDecalBackPos = m_pConfig.Pos_ObjectDecal_Front.V2;
				vObjectIconPos = m_pConfig.Pos_ObjectIcon.V2;
				strDecalAssetID = m_pConfig.Asset_ObjectDecal_Back;
				pDecalColor = JSONData.Get.AssetMap_Game.PropertySetColors[(int) pSpec.PropertySetID].ColorizeKey();
			}

			// Takes the first icon listed for this ID, so the list must hold at least one entry.
			string strObjectIconAssetID = CardSpecManager.Get.GetObjectIconsFromObjectID(strObjectID)[0];
			
			// The front decal uses the position chosen above from the Pos_ObjectDecal_Front
			// values, while the back decal further down always uses the single
			// Pos_ObjectDecal_Back value.
			m_pSprite_ObjectDecal_Front = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_ObjectDecal_Front, (int) LocalSpriteDepth.ObjectDecal_Front, PositionParent.transform);
			m_pSprite_ObjectDecal_Front.SetPositionXY(vObjectDecalBackPos);
			
			m_pSprite_ObjectIcon = TK2DFactory.Get.CreateSprite(null, strObjectIconAssetID, (int) LocalSpriteDepth.ObjectIcon, PositionParent.transform);
			m_pSprite_ObjectIcon.SetPositionXY(vObjectIconPos);
			
			m_pSprite_ObjectDecal_Back = TK2DFactory.Get.CreateSprite(null, strDecalAssetID, (int) LocalSpriteDepth.ObjectDecal_Back, PositionParent.transform);
			m_pSprite_ObjectDecal_Back.SetPositionXY(m_pConfig.Pos_ObjectDecal_Back.V2);
			m_pSprite_ObjectDecal_Back.SetColor(pDecalColor);

			// For houses, <LEVEL> in the localized string is replaced by the stored level. For
			// example, level 3 turns "Level <LEVEL>" into "Level 3".
			if(HouseHotelProgressionManager.Get.IsWorldObjectIDAHouse(strObjectID))
				SetText("Text_Level", m_pConfig.TextConfig_Level, m_pConfig.TextKey_Level.LocalizeKey().Replace("<LEVEL>", m_pBuildingStorageData.Level.ToString()));
				
			if(HouseHotelProgressionManager.Get.IsWorldObjectIDAHouseOrHotel(strObjectID))
			{
				// Only progress above 0 gets the display mapping from ProgressToDisplayMap,
				// installed before the value is set. A progress of 0 is set without it.
				float fProgress = m_pBuildingStorageData.SubLevelProgress;
				m_pProgress_Level = new ProgressBar(PositionParent, m_pConfig.ProgressLevel, (int) LocalSpriteDepth.ProgressBar_Min, ProgressBar.Orientation.Right, fProgress);
				if(fProgress > 0)
					m_pProgress_Level.SetProgressToDisplayProgressMapping(ProgressToDisplayMap());
				m_pProgress_Level.SetProgress(fProgress);
				m_pProgress_Level.SetBarColor(m_pConfig.ProgressColor.ToColor());
			}
		}
		
		MTLTK2D.Get.PopRenderLayer();
	}
	
	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------	
	protected override JSON_AssetMap_TK2D.JSON_MenuConfig GetMenuConfig()
	{
		return JSONData.Get.Menus_Game.View_Card_Deed.MenuConfig_FromInventory_NonHouseOrHotel;
	}
	
	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------	
	protected override UnityEngine.Vector2 GetDestinationPosition()
	{
		return JSONData.Get.ScreenPositions_Game.Views.Card.Destination_Cards.V2;
	}
	
	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	private SortedDictionary<float, float> ProgressToDisplayMap()
	{
		SortedDictionary<float, float> pDisplayMinAndMax = new SortedDictionary<float, float>();
		// Two anchor points: real progress 0 maps to DisplayMinimumRatio and 1 maps to
		// DisplayMaximumRatio, and SortedDictionary keeps them ordered by key.
		pDisplayMinAndMax.Add(0, m_pConfig.DisplayMinimumRatio);
		pDisplayMinAndMax.Add(1, m_pConfig.DisplayMaximumRatio);

		return pDisplayMinAndMax;
	}

	//=====================================================================================================================================
	// DATA
	//=====================================================================================================================================
	private BuildingStorageData m_pBuildingStorageData = null;
	
	private tk2dSprite m_pSprite_ObjectDecal_Front = null;
	private tk2dSprite m_pSprite_ObjectIcon = null;
	private tk2dSprite m_pSprite_ObjectDecal_Back = null;
	private tk2dSlicedSprite m_pSprite_Background_Cost = null;
	private tk2dSprite m_pSprite_CostIcon = null;
	private ProgressBar m_pProgress_Level = null;
	private JSON_Menus_Game.JSON_View_BuildingStorage m_pConfig = null;
	
	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	public enum LocalSpriteDepth
	{
		/// <summary>
		/// Values 13 to 18 lie between the scroller and text ranges for the progress bar, which is
		/// given ProgressBar_Min. Rectangle_Back and Background hold the largest values.
		/// </summary>
		UNSPECIFIED = -1,
		
		// Scroller
		Scroller_Min = 0,
		Scroller_Max = 12,
		
		ProgressBar_Min = 13,
		ProgressBar_Max = 18,
		
		Text = 19,
		Text_Outline = 20,
		
		ButtonDecal = 21,
		Button = 22,
		ObjectDecal_Front = 23,
		ObjectIcon = 24,
		Rectangle_Front = 25,
		ObjectDecal_Back = 26,
		Rectangle_Mid = 27,
		Rectangle_Back = 28,
		
		Background = 29,
		
		/// <summary>
		/// COUNT is one past LAST (Background, 29), so it equals the number of values from 0
		/// through Background.
		/// </summary>
		COUNT = 30,
		LAST = Background
	}
}
}
