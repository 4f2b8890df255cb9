/*
 * Shows a countdown made of a horizontal progress bar that fills as time passes, a title,
 * remaining-time text on a sliced background, and optional front and back icons, all under one
 * root created beneath a given object. Layout and assets come from a ScreenPositions_TimerBarView
 * config, and icon assets passed to the constructor override the config's. Callers drive it by
 * calling UpdateTime with the seconds left, which derives the fill fraction from the total time
 * given at construction and rewrites the timer text. Destroy releases the children and then the
 * root.
 */
using System;
using Math = System.Math;
using System.Collections.Generic;

using RALREVAN.Util;
using RALREVAN.WB;
using RALREVAN.TK2D;

using UnityEngine;

namespace RALREVAN.WB
{
public class TimerBarView : IDestroyable
{	
	#region Data Structures
	/// <summary>
	/// Local depth slots, worked out from the enum: Text 0, Text_Outline 1, Text_Background 2,
	/// Icon_Front 3, Icon_Back 4, ProgressBar_Min 5, ProgressBar_Max 10, COUNT 11, LAST 10.
	/// </summary>
	public enum LocalSpriteDepth
	{
		Text,
		Text_Outline,
		Text_Background,
		
		Icon_Front,
		Icon_Back,
		
		ProgressBar_Min,
		ProgressBar_Max = ProgressBar_Min + 5, // We need 5 slots for progress bars
		
		/// <summary>
		/// Must remain at end
		/// </summary>
		COUNT,
		LAST = COUNT - 1,
	}
	#endregion // Data Structures

	#region Member Data
	GameObject m_pRoot;
	
	RALREVANText m_pText_Title;
	RALREVANText m_pText_Timer;
	tk2dSlicedSprite m_pSprite_TimerTextBackground;
	tk2dSprite m_pIcon_Front;
	tk2dSprite m_pIcon_Back;
	
	ProgressBar m_pProgressBar;
	
	JSON_ScreenPositions_WB.ScreenPositions_TimerBarView m_pConfig;
	JSON_ScreenPositions_WB.JSON_TimerBarView_ProgressBar m_pProgressBarConfig;
	
	/// <summary>
	/// Full duration of the countdown. UpdateTime divides elapsed time by it to get the bar's fill
	/// fraction.
	/// </summary>
	float m_fTotalTime;
	#endregion // Member Data
	
	public TimerBarView(GameObject pRoot, JSON_ScreenPositions_WB.ScreenPositions_TimerBarView pConfig, string strTitle, int iMin_Depth, float fTotalTime, string strAssetIconBack = null, string strAssetIconFront = null)
	{
		m_pConfig = pConfig;
		m_fTotalTime = fTotalTime;
		
		//
		// Create parent and set config data
		//
		
		m_pRoot = MTLTK2D.Get.CreateEmptyGameObject("Timer Bar", pRoot);
		// iMin_Depth places the whole bar among its siblings, and child LocalSpriteDepth values
		// order sprites inside the root.
		m_pRoot.transform.SetLocalDepth(iMin_Depth);
		m_pRoot.transform.SetPositionXY(Vector2.zero);
		
		//
		// Create the progress bar
		//
		
		m_pProgressBarConfig = m_pConfig.ProgressBar;
		ProgressBar.ConfigData pProgressBarConfig = m_pProgressBarConfig.ProgressBarConfig;
		m_pProgressBar = new ProgressBar(m_pRoot,
										 pProgressBarConfig,
										 (int)LocalSpriteDepth.ProgressBar_Min,
										 ProgressBar.Orientation.Right,
										 0.0f);
										 
		// The mapping is installed before the first SetProgress, so the empty bar already uses the
		// configured display ratio for zero progress.
		m_pProgressBar.SetProgressToDisplayProgressMapping(BuildDisplayRatioMapping());
		m_pProgressBar.SetProgress(0.0f);


        // Both texts use local depth 0, the Text slot. The timer text starts empty and is filled
        // by the first UpdateTime.
        m_pText_Title = new RALREVANText(m_pConfig.TextConfig_Title,
                                    0,
                                    m_pRoot.transform,
                                    MTLTK2D.Get.CurrentRenderLayer,
                                    strTitle);											
		
		m_pText_Timer = new RALREVANText(m_pConfig.TextConfig_TimerText,
                                    0,
                                    m_pRoot.transform,
                                    MTLTK2D.Get.CurrentRenderLayer,
                                    string.Empty);

		m_pSprite_TimerTextBackground = TK2DFactory.Get.CreateSlicedSprite(null,
																		   m_pConfig.Asset_TimerTextBackground,
																		   null,
																		   (int)LocalSpriteDepth.Text_Background,
																		   m_pRoot.transform);
		
		m_pSprite_TimerTextBackground.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
		m_pSprite_TimerTextBackground.SetDimensions(m_pConfig.Size_TimerTextBackground.V2);
		m_pSprite_TimerTextBackground.SetPositionXY(m_pConfig.Pos_TimerTextBackground.V2);
		
		// An icon is created if either the config or the argument names an asset, and a non-empty
		// argument wins. For example, config "A" with a null argument gives "A", while argument
		// "B" gives "B". If both are empty, no icon is made and the field stays null.
		if ( !string.IsNullOrEmpty(pConfig.Asset_Icon_Front)
		  || !string.IsNullOrEmpty(strAssetIconFront))
		{
			string strIconToUse = string.IsNullOrEmpty(strAssetIconFront) ? pConfig.Asset_Icon_Front : strAssetIconFront;
			
			m_pIcon_Front = TK2DFactory.Get.CreateSprite(null,
														 strIconToUse,
														 (int)LocalSpriteDepth.Icon_Front,
														 m_pRoot.transform);
														 
			m_pIcon_Front.SetPositionXY(m_pConfig.Pos_Icon_Front.V2);
		}
		
		if ( !string.IsNullOrEmpty(pConfig.Asset_Icon_Back)
		  || !string.IsNullOrEmpty(strAssetIconBack))
		{
			string strIconToUse = string.IsNullOrEmpty(strAssetIconBack) ? pConfig.Asset_Icon_Back : strAssetIconBack;
			
			m_pIcon_Back = TK2DFactory.Get.CreateSprite(null,
														strIconToUse,
														(int)LocalSpriteDepth.Icon_Back,
														m_pRoot.transform);
														
			m_pIcon_Back.SetPositionXY(m_pConfig.Pos_Icon_Back.V2);
		}
	} // ctor
	
	
	#region IDestroyable
	
	public void Destroy()
	{
		// All children are released first, then the root they are parented to.
		MTLTK2D.SafeDestroy(ref m_pIcon_Front);
		MTLTK2D.SafeDestroy(ref m_pIcon_Back);
		
		RALREVANEngine.SafeDestroy(ref m_pText_Timer);
		RALREVANEngine.SafeDestroy(ref m_pText_Title);
		MTLTK2D.SafeDestroy(ref m_pSprite_TimerTextBackground);
		
		RALREVANEngine.SafeDestroy(ref m_pProgressBar);
		
		MTLTK2D.SafeDestroy(ref m_pRoot);
	}
	#endregion // IDestroyable
	
	public GameObject Root
	{
		get { return m_pRoot; }
	}
	
	public void UpdateTime(float fTimeRemaining)
	{
		// Fraction of time elapsed. For example, a total of 60 with 15 remaining gives (60 - 15) /
		// 60 = 0.75.
		float fPercentageProgress = (m_fTotalTime - fTimeRemaining) / m_fTotalTime;
		
		// Rebuilding the mapping each update picks up the current RatioForProgressBar_0 from the
		// config.
		m_pProgressBar.SetProgressToDisplayProgressMapping(BuildDisplayRatioMapping());
		m_pProgressBar.SetProgress(fPercentageProgress);
		
		//
		// Use Max() to cap at '1' instead of '0'
		//
		
		int iSecondsRemaining = Math.Max(1, Mathf.FloorToInt(fTimeRemaining));
        string strTimer = Text.GetTimeText(iSecondsRemaining, Text.TimeFormat.HH_MM_SS);
        m_pText_Timer.SetText(strTimer);
    }
	
	/// <summary>
	/// Set the sprites on z so that they aren't in the world
	/// As this is parented to a scrollboard, they don't scroll off the screen :)
	/// </summary>
	public void RefreshDepth()
	{
		// Sets a global depth that overrides the local depth given in the constructor.
		m_pRoot.transform.SetGlobalDepth(SpriteDepths.Get.InGame_WorldObjectTimerBar_Min);
	}
	
	public void SetProgressColor(Color pColor)
	{
		m_pProgressBar.SetBarColor(pColor);
	}
	
	/// <summary>
	/// Can't use math, gotta follow the artist's costume rules.
	/// </summary>
	SortedDictionary<float, float> BuildDisplayRatioMapping()
	{
		// Two points: zero progress maps to the configured ratio and full progress maps to 1, so
		// an empty timer is displayed at that ratio rather than at 0.
		SortedDictionary<float, float> pMap = new SortedDictionary<float, float>();
		pMap[0.0f] = m_pProgressBarConfig.RatioForProgressBar_0;
		pMap[1.0f] = 1.0f;
		return pMap;
	}
}
}
