/*
 * Holds the queue display layout for production structures and works out how far apart queue slots
 * sit. A JSON_QueueConfig carries positions, sizes, slot asset names in large and small variants,
 * cost-button configs and preview settings. Its getters choose the large or small field from a
 * bool, and the two step methods combine Spacing_QueueSlots with a slot width. Both classes derive
 * from JSON_Base and have no Deserialize override in this file.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using RALREVAN.Util;
using RALREVAN.TK2D;
using static RALREVAN.TK2D.RALREVANText;

namespace RALREVAN.WB
{
	public class JSON_QueueDisplays_WB : JSON_Base
	{
		public JSON_QueueConfig ProductionStructure;

		//=========================
		public class JSON_QueueConfig : JSON_Base
		{
			public ScreenVector2 Pos_QueueStart;
			public ScreenVector2 Offset_QueueSlot;

			public ScreenVector2 Size_QueueSlot_Active;
			public ScreenVector2 Size_QueueSlot_Inactive;
			public ScreenVector2 Spacing_QueueSlots;
			public ScreenVector2 Size_QueueSlotBorder;
			public ScreenVector2 Size_QueueAreaBorder;

			public List<int[]> Arrangement;

			public ScreenVector2 Pos_HurryContainer_TopLeft;
			public ScreenVector2 Size_HurryContainer;

			public ScreenVector2 Pos_TimerBackground; 
			public ScreenVector2 Size_TimerBackground; 
			public tk2dBaseSprite.Anchor Anchor_TimerBackground;

			public JSON_TextConfig TextConfig_Timer;

			public string TextKey_Amount;
			public JSON_TextConfig TextConfig_Amount_Small;
			public JSON_TextConfig TextConfig_Amount_Large;

			public string QueueSlot_Empty_Large;
			public string QueueSlot_Full_Large;
			public string QueueSlot_Hurryable_Large;
			public string QueueSlot_Expandable_Large;
			public string QueueSlot_Background_Preview_Large;

			public string QueueSlot_Empty_Small;
			public string QueueSlot_Full_Small;
			public string QueueSlot_Hurryable_Small;
			public string QueueSlot_Expandable_Small;
			public string QueueSlot_Background_Preview_Small;

			public JSON_AssetMap_TK2D.JSON_ButtonWithCostConfig ButtonWithCostConfig_Hurry;
			public JSON_AssetMap_TK2D.JSON_ButtonWithCostConfig ButtonWithCostConfig_Expand;
			public JSON_TextConfig Empty_TextConfig;

			public ScreenVector2 EmptyMain_Pos;
			public string Empty;
			public JSON_AssetMap_TK2D.JSON_ViewAnimationConfig Hurry_AnimationConfig;
			public string Timer_Background;
			public ScreenNineGridBorders Borders_Timer_Background;

			/// <summary>
			/// A shared shape for the free-state settings of the hurry and expand actions.
			/// FreeConfig_Hurry and FreeConfig_Expand are two instances of it.
			/// </summary>
			public class JSON_FreeConfig : JSON_Base
			{
				public string Asset_DecalIfFree;
				public ScreenVector2 Offset_DecalIfFree;

				public JSON_TextConfig TextConfig_Free;
				public float Free_Text_Rotation;
			}
			public JSON_FreeConfig FreeConfig_Hurry;
			public JSON_FreeConfig FreeConfig_Expand;

			public float Alpha_PreviewAction;
			public float BlinkPeriod_PreviewBackground;
			public float MinAlpha_PreviewBackground;
			public float MaxAlpha_PreviewBackground;

			public float Scale_ActiveSlotAction;
			public float Scale_InactiveSlotAction;

			public string HurryContext;

			//------------------------------------
			public Vector2 GetStep_QueueSlot_FromActive(bool bAllActiveSlots)
			{
				// Adds the active slot width to the x spacing in the direction the spacing already
				// points, and leaves y as it is. An x of exactly 0 stays 0. For example, spacing
				// (10, 5) with active width 40 gives (50, 5), and spacing (-10, 5) gives (-50, 5).
				Vector2 localStep = Spacing_QueueSlots.V2;
				if (localStep.x > 0)
					localStep.x += Size_QueueSlot_Active.V2.x;
				else if (localStep.x < 0)
					localStep.x -= Size_QueueSlot_Active.V2.x;

				if (bAllActiveSlots)
					return localStep;
				else
					return localStep;
			}

			public Vector2 GetStep_QueueSlot_FromInactive()
			{
				// Here an x spacing of 0 falls into the else branch and becomes minus the inactive
				// width, and y is always returned as 0. For example, spacing (10, 5) with inactive
				// width 30 gives (40, 0), and spacing (0, 5) gives (-30, 0).
				Vector2 localStep = Spacing_QueueSlots.V2;
				if (localStep.x > 0)
					localStep.x += Size_QueueSlot_Inactive.V2.x;
				else
					localStep.x -= Size_QueueSlot_Inactive.V2.x;

				return new Vector2(localStep.x, 0);
			}

			/// <summary>
			/// Each GetQueueSlot_ getter returns the _Large field when bLarge is true and the
			/// _Small field otherwise.
			/// </summary>
			public string GetQueueSlot_Empty(bool bLarge)
			{
				if(bLarge)
					return QueueSlot_Empty_Large;
				else
					return QueueSlot_Empty_Small;
			}

			public string GetQueueSlot_Full(bool bLarge)
			{
				if(bLarge)
					return QueueSlot_Full_Large;
				else
					return QueueSlot_Full_Small;
			}

			public string GetQueueSlot_Hurryable(bool bLarge)
			{
				if(bLarge)
					return QueueSlot_Hurryable_Large;
				else
					return QueueSlot_Hurryable_Small;
			}

			public string GetQueueSlot_Expandable(bool bLarge)
			{
				if(bLarge)
					return QueueSlot_Expandable_Large;
				else
					return QueueSlot_Expandable_Small;
			}

			public string GetQueueSlot_Background_Preview(bool bLarge)
			{
				if(bLarge)
					return QueueSlot_Background_Preview_Large;
				else
					return QueueSlot_Background_Preview_Small;
			}

			/// <summary>
			/// Here bLarge true selects the active-slot scale and false selects the inactive one,
			/// so large goes with active.
			/// </summary>
			public float GetActionScale(bool bLarge)
			{
				if(bLarge)
					return Scale_ActiveSlotAction;
				else
					return Scale_InactiveSlotAction;

			}
		} 
	} // JSON_QueueDisplays_WB

} // RALREVAN.WB
