/*
 * Adds a menu row with a connect icon and a localized label. While the tutorial asks for it, the
 * row pulses the icon and registers a tutorial indicator under a fixed context. Update starts the
 * pulse once both tutorial checks pass and stops the animation when the tutorial no longer wants
 * it. Destroy removes the indicator if this row added it.
 */
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB2D;
using RALREVAN.WB;

namespace Game
{
	public class MenuEntry_Social_FacebookConnect : MenuEntry_Base
	{
		private bool m_bShowingTutorialPresentation = false;
		private const string c_strIndicatorMessageContext = "FacebookConnect";
		
		// Constructor
		public MenuEntry_Social_FacebookConnect(ScrollableMenu pScrollableMenu)	
		{
			// Construct
			base.Create(pScrollableMenu, pScrollableMenu.ScrollableMenuConfig, pScrollableMenu.ContentObject, pScrollableMenu.Entries.Count, iDepth_Min: 2);
			
			// Custom Appearance
			SetBackgroundAsset(null, null, MenuEntry_Base.State.ALL);			
			JSON_Menus_Game.JSON_Social_FacebookEntry pConfig = JSONData.Get.Menus_Game.FacebookConnectEntry;
			m_pSprite_FacebookIcon = TK2DFactory.Get.CreateSprite(null, pConfig.Icon_FacebookConnect, 3, ParentTransform);
			m_pSprite_FacebookIcon.SetPositionXY(pConfig.Pos_FacebookConnect.V2);			
			m_pSprite_FacebookIcon.SetScaleForSize(pConfig.ScaledSize_FacebookConnect.V2);
			SetText("Connect", pConfig.TextConfig_Connect, pConfig.TextKey_Connect.LocalizeKey());
			
			// Add to list
			pScrollableMenu.AddEntry(this);	
		}
		
		/// <summary>
		/// Update the specified fDeltaTime.
		/// </summary>
		/// <param name="fDeltaTime">F delta time.</param>
		public override void Update (float fDeltaTime)
		{
			base.Update(fDeltaTime);
			
			// The flag stays true after the animation is stopped, so the start branch cannot fire
			// again for this row and Destroy still removes the indicator.
			if (m_bShowingTutorialPresentation){
				if (!TutorialManager.Get.ShouldPulseFacebookConnect()){
					StopAnimateView(m_pSprite_FacebookIcon.transform);
				}
			}else{
				// Both the tutorial step and the indicator manager must agree before the indicator
				// is registered and the pulse starts.
				if (TutorialManager.Get.ShouldPulseFacebookConnect() && TutorialMessageManager.Get.ShouldShowTutorialIndicator(c_strIndicatorMessageContext)){
					TutorialMessageManager.Get.AddTutorialIndicator(c_strIndicatorMessageContext);
					StartAnimateView(m_pSprite_FacebookIcon.transform, GetPulseProfileConfig());
					m_bShowingTutorialPresentation = true;
				}
			}
		}
		
		/// <summary>
		/// Destroy this instance.
		/// </summary>
		public override void Destroy ()
		{
			// The indicator is removed only when Update added it for this row.
			if (m_bShowingTutorialPresentation){
				TutorialMessageManager.Get.RemoveTutorialIndicator(c_strIndicatorMessageContext);
				m_bShowingTutorialPresentation = false;
			}	
			MTLTK2D.SafeDestroy(ref m_pSprite_FacebookIcon);
			base.Destroy();
		}
		
		private JSON_AssetMap_TK2D.JSON_ViewAnimationConfig GetPulseProfileConfig()
		{
			// Reads a fixed animation entry by key, so the tuning data must contain the
			// "Default_Pulse" entry.
			return JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["Default_Pulse"].AnimationConfig;
		}
		
		private tk2dSprite m_pSprite_FacebookIcon;
	}
}
