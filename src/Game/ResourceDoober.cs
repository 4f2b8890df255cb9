/*
 * Resource doober subclass that changes only where the doober flies on screen. Under the "Default"
 * fly-to context it returns the matching HUD icon position for "xp", "sc" or "hc" in the home
 * world, and for "sc" or "hc" when visiting. Every other code or context falls back to the base
 * destination.
 */
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using RALREVAN.WB2D;
using UnityEngine;

namespace Game
{
//=============================================================================
//=============================================================================
//=============================================================================
public class ResourceDoober : RALREVAN.WB2D.ResourceDoober
{
	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	public ResourceDoober(Vector2? vGridLocation_SpawnPos, Vector2? vScreenLocation_SpawnPos, string strResourceCode, long iResourceValue, string strDooberContext, float fHeightOverride = float.MinValue, float fEjectAngleOverride = float.MinValue, float fEjectionDelayOverride = -1)
		: base(vGridLocation_SpawnPos, vScreenLocation_SpawnPos, strResourceCode, iResourceValue, strDooberContext, fHeightOverride, fEjectAngleOverride, fEjectionDelayOverride)
	{
	}
	
	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	public override Vector2 GetDestinationScreenLocation()
	{
		// Only the "Default" context is redirected; a doober with any other fly-to context keeps
		// the base behavior.
		if(Behavior.FlyToScreenLocation_LocationContext == "Default")
		{
			if(GameLogic.Get.IsInHomeWorld() == true)
			{
				if(ResourceCode == "xp")
					return HUD.Get.GetXPIconScreenPosition();
				else if(ResourceCode == "sc")
					return HUD.Get.GetSCIconScreenPosition();
				else if(ResourceCode == "hc")
					return HUD.Get.GetHCIconScreenPosition();
			}
			else
			{
				// There is no "xp" branch for the visiting HUD, so an "xp" doober while visiting
				// falls through to the base destination.
				if(ResourceCode == "sc")
					return HUD_Visiting.Get.GetSCIconScreenPosition();
				else if(ResourceCode == "hc")
					return HUD_Visiting.Get.GetHCIconScreenPosition();
			}
		}
		
		return base.GetDestinationScreenLocation();
	}
}
}
