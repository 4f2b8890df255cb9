/*
 * Extends the shared social user row so that, while the tutorial calls for the social-profile
 * pulse and the row's user ID is empty, the profile sprite pulses and a tutorial indicator is
 * registered under this class's own context. A flag limits the pulse to one start per row. Destroy
 * uses the same flag to remove the indicator, and IsShowingTutorialPresentation exposes it to
 * other code.
 */
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB2D;
using RALREVAN.WB;

namespace Game
{
public class MenuEntry_Social_User : RALREVAN.WB.MenuEntry_Social_User
{
	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	public MenuEntry_Social_User(ScrollableMenu pScrollableMenu, Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo pUserInfo, bool bShowAssistance, bool bProfileBackgroundDisplayed)
		: base(pScrollableMenu, pUserInfo, bShowAssistance, bProfileBackgroundDisplayed)
	{
	}

	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	public override void Update(float fDeltaTime)
	{
		base.Update(fDeltaTime);

		// Once the flag is set this condition is never true again, so the indicator is added and
		// the animation started at most once. Nothing in this class stops the animation
		// afterwards.
		if(m_bShowingTutorialPresentation == false && ShouldPulseProfile() == true 
			&& TutorialMessageManager.Get.ShouldShowTutorialIndicator(c_strIndicatorMessageContext) == true)
		{
			TutorialMessageManager.Get.AddTutorialIndicator(c_strIndicatorMessageContext);
			StartAnimateView(Sprite_Profile.transform, GetPulseProfileConfig());
			m_bShowingTutorialPresentation = true;
		}
	}

	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	public override void Destroy()
	{
		if (m_bShowingTutorialPresentation){
			// Removal happens only when Update added the indicator for this row.
			TutorialMessageManager.Get.RemoveTutorialIndicator(c_strIndicatorMessageContext);
			m_bShowingTutorialPresentation = false;
		}

		base.Destroy();
	}

	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	public bool IsShowingTutorialPresentation()
	{
		return m_bShowingTutorialPresentation;
	}

	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	private bool ShouldPulseProfile()
	{
		// Both must hold: the tutorial step asks for the pulse, and this row's user has an empty
		// ID.
		return TutorialManager.Get.ShouldPulseNPCSocialProfile() && UserInfo.Id.IsEmpty;
	}
	
	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	private JSON_AssetMap_TK2D.JSON_ViewAnimationConfig GetPulseProfileConfig()
	{
		return JSONData.Get.Tuning_Game.Tutorial.TutorialHelp_SpriteAnimations["Default_Pulse"].AnimationConfig;
	}

	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	private bool m_bShowingTutorialPresentation = false;
	/// <summary>
	/// This differs from the connect entry's context string, so the two entries register their
	/// indicators under different keys.
	/// </summary>
	private const string c_strIndicatorMessageContext = "NPCUser";
}
}
