/*
 * Shows a popup whose title, texts and reward grid come from the CommunityChestDisabled menu
 * configuration. After a tap it spawns doobers for the reward and closes. Create must run before
 * Handle_WaitForTapToCollect, because it loads the config and the reward collection the coroutine
 * reads. Both methods push render layer 10 when the menu is always on top and 9 otherwise, so the
 * touch blocker sits on the same layer as the menu.
 */
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LevelManager = RALREVAN.WB.LevelManager;
using ResourceDooberManager = RALREVAN.WB.ResourceDooberManager;
using static Game.JSON_Menus_Game;

namespace Game
{
	public class Menu_CommunityChestDisabled : Menu_Base
	{
		static Menu_CommunityChestDisabled s_instance;
		
		/// <summary>
		/// Built from the configured rewards in Create and read again after the tap; null before
		/// Create.
		/// </summary>
		ResourceCollection m_pReward;
		bool m_bAlwaysOnTop;
		
		UIResourceCostList m_pResourcesGrid_Reward;
		
		JSON_CommunityChestDisabled m_pConfig;
		
		public Menu_CommunityChestDisabled()
		{
			// Only the latest instance is reachable through Get; the finalizer clears it while it
			// is still that instance.
			s_instance = this;
		}
		
		~Menu_CommunityChestDisabled()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
		
		public static Menu_CommunityChestDisabled Get
		{
			get { return s_instance; }
		}
		
		public void Create(bool bAlwaysOnTop = false)
		{
			m_pConfig = JSONData.Get.Menus_Game.CommunityChestDisabled;
		
			m_pReward = new ResourceCollection(m_pConfig.Resources_Reward, false);
			m_bAlwaysOnTop = bAlwaysOnTop;
		
			// Everything created before the matching pop at the end of the method is placed on
			// this layer.
			MTLTK2D.Get.PushRenderLayer(m_bAlwaysOnTop ? 10 : 9);
			
			Create("Menu Community Chest Disabled", 2363, 2384, m_pConfig.MenuConfig);
			// An empty title is shown when the museum is absent, unlocked and restored.
			SetText("Text_Title", m_pConfig.TextConfig_Title, this.GetTitleText() ?? string.Empty);
			SetText("Text_Description", m_pConfig.TextConfig_Description, m_pConfig.TextKey_Description.LocalizeKey());
			SetText("Text_Collect", m_pConfig.TextConfig_Collect, m_pConfig.TextKey_Collect.LocalizeKey());
			
			m_pResourcesGrid_Reward = new UIResourceCostList(m_pReward, m_pConfig.ResourceGrid_Reward, 13, "Community Chest Disabled Reward", PositionParent.transform);
			
			MTLTK2D.Get.PopRenderLayer();
		}
		
		public override void Destroy()
		{
			// Stops the tracked tap wait first, so it cannot resume and use the grid or reward
			// after teardown.
			StopAllTrackedCoroutines();
		
			RALREVANEngine.SafeDestroy(ref m_pResourcesGrid_Reward);
		
			base.Destroy();
		}
		
		public IEnumerator Handle_WaitForTapToCollect()
		{
			MTLTK2D.Get.PushRenderLayer(m_bAlwaysOnTop ? 10 : 9);
		
			TouchBlocker pTouchBlocker = new TouchBlocker();
			pTouchBlocker.BlockTouch(false, 0);
			
			MTLTK2D.Get.PopRenderLayer();
			
			yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pTouchBlocker.WaitForTouch(), string.Empty));
			
			// Only the "sc" code with a positive amount spawns a doober; every other code in the
			// reward is shown in the grid but not spawned here.
			foreach(string strResourceCode in m_pReward.GetResourceCodes())
			{
				long iAmount = m_pReward.GetResourceCount(strResourceCode);
				
				if(iAmount > 0 && strResourceCode == "sc")
				{
					ResourceDooberManager.Get.CreateResourceDooberAtScreenLocation(m_pConfig.Pos_DooberSpawn.V2, strResourceCode, iAmount, "CommunityChestDisabledConsolationReward", -1f);
				}
				
			}
			
			// Touch is released before closing so input is not left blocked.
			pTouchBlocker.UnblockTouch();
			Close();
		}
		
		/// <summary>
		/// If the player's xp level is below the museum's unlock level, the locked text is used;
		/// for example, unlock level 5 at level 3 fills &lt;LEVEL&gt; with "5". Otherwise an
		/// unrestored museum gets the unrestored text.
		/// </summary>
		string GetTitleText()
		{
			BuildingObject_Game pMuseumBuilding = WorldObjectOrganizer.Get.GetLandmarkBuilding("Museum") as BuildingObject_Game;
			if (pMuseumBuilding != null)
			{
				int iMuseumMenuUnlockLevel = LandmarkSpecManager.Get.GetLandmarkSpec(pMuseumBuilding.Spec.LandmarkStructure).LevelUnlocked;
				if (LevelManager.Get.GetLevel("xp") < iMuseumMenuUnlockLevel)
				{
					StringBuilder sbLocalizedText = new StringBuilder(m_pConfig.TextKey_Title_Locked.LocalizeKey());
					sbLocalizedText = sbLocalizedText.Replace("<BUILDING>", pMuseumBuilding.BaseSpec.GetDisplayName());
					sbLocalizedText = sbLocalizedText.Replace("<LEVEL>", iMuseumMenuUnlockLevel.ToString());
					return sbLocalizedText.ToString();
				}
				else if (!pMuseumBuilding.IsRestored())
				{
					return m_pConfig.TextKey_Title_Unrestored.LocalizeKey().Replace("<BUILDING>", pMuseumBuilding.BaseSpec.GetDisplayName());
				}
			}
			
			return string.Empty;
		}
	}
}
