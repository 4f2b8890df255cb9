/*
 * Builds one scrollable-menu row for a collectible set. The row shows the set's localized name, a
 * submit button, a reward list, a grid of icons for each required collectible with a count badge
 * when more than one is owned, and a stamp once the set is completed. The constructor registers
 * the row with the menu and then builds the icon grid, and Refresh rebuilds that grid from the
 * current resource counts. Pressing submit works only when every required collectible has a
 * nonzero count. It then marks the set completed, removes one of each required collectible, grants
 * the reward and asks the sets menu to refresh all its entries.
 */
using UnityEngine;
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.TK2D;

namespace Game
{
//=============================================================================  
//=============================================================================  
//=============================================================================
public class MenuEntry_Museum_Sets_Set : MenuEntry_Base
{
	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	public MenuEntry_Museum_Sets_Set(ScrollableMenu pScrollableMenu, CollectibleSetSpec pSetSpec)
	{
		// The spec is stored first because the name text, reward list and icon grid built below
		// all read from it.
		m_pSetSpec = pSetSpec;
		
		// Construct
		base.Create(pScrollableMenu, pScrollableMenu.ScrollableMenuConfig, pScrollableMenu.ContentObject, pScrollableMenu.Entries.Count, 2);
		
		// Add to list
		pScrollableMenu.AddEntry(this);	
		
		// Custom Background Color
		SetBackgroundColor(JSONData.Get.Menus_Game.Museum.Sets.EntryConfig.Color_Background.ToColor(), MenuEntry_Base.State.ALL);
		
		// Set Text
		SetText("Name", JSONData.Get.Menus_Game.Museum.Sets.EntryConfig.TextConfig_Name, m_pSetSpec.TextKey_DisplayName.LocalizeKey());
		
		// Submit Button
		m_pButton_Submit = TK2DFactory.Get.CreateButton(null, JSONData.Get.Menus_Game.Museum.Sets.EntryConfig.Asset_Button_Submit_Normal, JSONData.Get.Menus_Game.Museum.Sets.EntryConfig.Asset_Button_Submit_Pressed, null, null, 3, null, null, null, null, OnClick_Submit, ParentTransform);
		m_pButton_Submit.SetPositionXY(JSONData.Get.Menus_Game.Museum.Sets.EntryConfig.Pos_Button_Submit.V2);
		
		// Create Reward UI List
		m_pUIReward = new UIResourceCostList(
			pResourceCollection: m_pSetSpec.Reward, 
			pConfig: JSONData.Get.Menus_Game.Museum.Sets.EntryConfig.ResourceListConfig_Reward, 
			iDepth_Local: 3, 
			strIconContext: "Museum Set Reward", 
			pParentTransform: ParentTransform);
			
		// Create Interface
		CreateInterface();
	}
	
	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	public override void Destroy()
	{
		// Releases the reward list, the stamp, the button and the three per-collectible lists
		// built by CreateInterface before the base teardown runs.
		RALREVANEngine.SafeDestroy(ref m_pUIReward);
		MTLTK2D.SafeDestroy(ref m_pSprite_CompleteStamp);
		MTLTK2D.SafeDestroy(ref m_pButton_Submit);
		MTLTK2D.SafeDestroyAndClear(m_lst_pSprite_CollectibleIcons);
		RALREVANEngine.SafeDestroyAndClear(m_lst_pText_Counts);
		MTLTK2D.SafeDestroyAndClear(m_lst_pSprite_CountBackgrounds);
		
		base.Destroy();
	}
	
	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	public override void Refresh()
	{
		// Refresh Interface
		CreateInterface();
	}
	
	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	private void OnClick_Submit(tk2dUIItem pItem)
	{
		// Check If Player Has All Required Items
		bool bPlayerHasAllRequiredItems = true;
		// Stops at the first required collectible with a zero count. An empty requirement list
		// skips the loop and leaves the flag true, so such a set passes this check.
		for(int i = 0; i < m_pSetSpec.RequiredCollectibles.Length; ++i)
		{
			string strCollectible = m_pSetSpec.RequiredCollectibles[i];
			long lCount = ResourceManager.Get.GetResourceCount(strCollectible, false);
			
			if(lCount == 0)
			{
				bPlayerHasAllRequiredItems = false;
				break;
			}
		}
		
		// If so, create transaction
		if(bPlayerHasAllRequiredItems)
		{
			// Notify CollectionManager
			CollectibleManager.Get.Notify_CollectibleSetCompleted(m_pSetSpec.ID);
			
			// Remove Required Collectibles
			for(int i = 0; i < m_pSetSpec.RequiredCollectibles.Length; ++i)
			{
				// One unit is removed for each listing, however many the player holds. Holding 3
				// of an item leaves 2, which the redrawn grid then shows with a count badge.
				ResourceManager.Get.SubtractResourceCount(m_pSetSpec.RequiredCollectibles[i], 1, false);
			}
			
			// Apply Transaction
			ResourceManager.Get.ApplyTransaction(m_pSetSpec.Reward, false);
			
			// Refresh
			Menu_Museum_Sets.Get.RefreshAllEntries();
		}
	}
	
	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	private void CreateInterface()
	{
		// The three lists are cleared first so this method can run again from Refresh without
		// leaving the previous icons and badges behind.
		MTLTK2D.SafeDestroyAndClear(m_lst_pSprite_CollectibleIcons);
		RALREVANEngine.SafeDestroyAndClear(m_lst_pText_Counts);
		MTLTK2D.SafeDestroyAndClear(m_lst_pSprite_CountBackgrounds);
		
		for(int i = 0; i < m_pSetSpec.RequiredCollectibles.Length; ++i)
		{
			// Icons are laid out row by row. With NumCollectiblesPerRow of 4, index 5 gives column
			// 5 % 4 = 1 and row 5 / 4 = 1, so it sits one x step and one y step from the first
			// position.
			Vector2 vPos = JSONData.Get.Menus_Game.Museum.Sets.EntryConfig.Pos_FirstCollectibleIcon.V2;
			vPos.x += JSONData.Get.Menus_Game.Museum.Sets.EntryConfig.Step_CollectibleIcons.V2.x * (i % JSONData.Get.Menus_Game.Museum.Sets.EntryConfig.NumCollectiblesPerRow);
			vPos.y += JSONData.Get.Menus_Game.Museum.Sets.EntryConfig.Step_CollectibleIcons.V2.y * (i / JSONData.Get.Menus_Game.Museum.Sets.EntryConfig.NumCollectiblesPerRow);
			
			string strCollectible = m_pSetSpec.RequiredCollectibles[i];
			CollectibleSpec pSpec = CollectibleSpecManager.Get.GetCollectibleSpec(strCollectible);
			long lCount = ResourceManager.Get.GetResourceCount(strCollectible, false);
			
			// Create Icon
			tk2dSprite pIcon = TK2DFactory.Get.CreateSprite(null, lCount > 0 ? pSpec.Asset_MuseumSetsCollectedIcon : pSpec.Asset_MuseumSetsUncollectedIcon, 7, ParentTransform);
			pIcon.SetPositionXY(vPos);
			m_lst_pSprite_CollectibleIcons.Add(pIcon);
			
			// Create Count Background
			RALREVANText pText = null;
			tk2dSprite pSprite = null;
			// Badges appear only for counts of 2 or more. For 0 or 1, null is added to both lists,
			// which keeps them the same length and order as the icon list.
			if(lCount > 1)
			{
				pText = new RALREVANText(JSONData.Get.Menus_Game.Museum.Sets.EntryConfig.TextConfig_Count, 5, ParentTransform, MTLTK2D.Get.CurrentRenderLayer, lCount.ToString(), false);
				pText.SetPositionXY(vPos + JSONData.Get.Menus_Game.Museum.Sets.EntryConfig.Pos_CountText.V2);
				pSprite = TK2DFactory.Get.CreateSprite(null, JSONData.Get.Menus_Game.Museum.Sets.EntryConfig.Asset_TextBackground, 6, ParentTransform);
				pSprite.SetPositionXY(vPos + JSONData.Get.Menus_Game.Museum.Sets.EntryConfig.Pos_TextBackground.V2);
			}
			m_lst_pText_Counts.Add(pText);
			m_lst_pSprite_CountBackgrounds.Add(pSprite);
		}
		
		// Create Completed Stamp
		if(m_pSprite_CompleteStamp == null && CollectibleManager.Get.HasCollectibleSetBeenCompleted(m_pSetSpec.ID))
		{
			m_pSprite_CompleteStamp = TK2DFactory.Get.CreateSprite(null, JSONData.Get.Menus_Game.Museum.Sets.EntryConfig.Asset_CompleteStamp, 3, ParentTransform);
			m_pSprite_CompleteStamp.SetPositionXY(JSONData.Get.Menus_Game.Museum.Sets.EntryConfig.Pos_CompleteStamp.V2);
		}		
	}
	
	//=============================================================================
	//=======================================================================
	// DATA
	//=======================================================================
	private CollectibleSetSpec m_pSetSpec = null;
	private tk2dSprite m_pSprite_CompleteStamp = null;
	private Button m_pButton_Submit = null;
	/// <summary>
	/// Filled in parallel by CreateInterface: element i of each list belongs to the i-th required
	/// collectible, with nulls in the two count lists where no badge is shown.
	/// </summary>
	private List<tk2dSprite> m_lst_pSprite_CollectibleIcons = new List<tk2dSprite>();
	private List<RALREVANText> m_lst_pText_Counts = new List<RALREVANText>();
	private List<tk2dSprite> m_lst_pSprite_CountBackgrounds = new List<tk2dSprite>();
	private UIResourceCostList m_pUIReward = null;
	
	//=======================================================================
}
}
