/*
 * Shows a flag bubble over a building once help has arrived, built from the HelpFlag asset and
 * given a click action that is forwarded to the base view. Its background is a plain sprite button
 * rather than a sliced one, placed at the config position with no size or anchor overrides.
 * Tapping selects the building through the interact tool without notifying the tutorial. Show and
 * hide run scaling animations guarded by two enumerator fields, each cancelling the other.
 */
namespace RALREVAN.WB2D
{
	using RALREVAN.TK2D;
	using RALREVAN.WB;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	using Sprite_Config = RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SpriteConfig;


	public class BubbleView_2D_HelpReceived : BubbleView_2D
	{
		//--------------------------------------------------------------------------------
		public bool IsHidden { get { return Extensions_GameObject.IsHidden(RootObject); } }

		//--------------------------------------------------------------------------------
		// Private
		//--------------------------------------------------------------------------------
		private readonly List<tk2dSprite> m_lst_pSprites = new List<tk2dSprite>();
		/// <summary>
		/// Holds the button from CreateBackground; here it is a plain button, not a sliced one.
		/// </summary>
		private RALREVAN.TK2D.Button m_pSprite_SlicedButton = default(RALREVAN.TK2D.Button);
		private IEnumerator m_pShowBubbleCoroutine = null;
		private IEnumerator m_pHideBubbleCoroutine = null;

		BuildingObject m_pBuildingObject = null;

		//--------------------------------------------------------------------------------
		public BubbleView_2D_HelpReceived(
			BuildingObject pBuildingObject,
			Vector2 vBasePosition,
			Vector2 vBasePosition_Ground,
			Vector2 vBasePosition_WhenFlipped,
			Vector2 vBasePosition_Ground_WhenFlipped,
			RALREVAN.WB.BubbleView.del_Action fnAction_Click)
			: base(
			pBuildingObject.BaseView.GetParentObject(),
			pBuildingObject.Flipped,
			/* strAsset */ "HelpFlag",
			/* pConfig_SpeechBubbleAlone */ null,
			JSONData.Get.Tuning_WB2D.BubbleViewBehaviors.UpgradeReady,
			vBasePosition,
			vBasePosition_Ground,
			vBasePosition_WhenFlipped,
			vBasePosition_Ground_WhenFlipped,
			/* iGroundHeight */ 0,
			null,
			null,
			null,
			fnAction_Click)
		{
			// fnAction_Click goes only to the base constructor; this class's own tap handling is
			// OnClick_Done.
			m_pBuildingObject = pBuildingObject;
		}
		//--------------------------------------------------------------------------------

		//--------------------------------------------------------------------------------
		#region Members: Base
		//--------------------------------------------------------------------------------
		public tk2dSprite CreateDecalWithSize(string strAsset, Vector2 vPos, Vector2 vSize, float fDepth = -1)
		{
			// Public here, so callers add size-fitted decals directly; each sprite hangs under
			// RootObject, is tracked for Destroy and starts disabled.
			tk2dSprite pSprite = TK2DFactory.Get.CreateSprite(/* strName */ null, strAsset, fDepth, RootObject.transform);
			pSprite.SetPositionXY(vPos);
			pSprite.SetScaleForSize(vSize);
			m_lst_pSprites.Add(pSprite);
			pSprite.enabled = false;
			return pSprite;
		}
		//--------
		public override void Destroy()
		{
			// Releases the decals (emptying the list), the button and both coroutines before the
			// base teardown.
			MTLTK2D.SafeDestroyAndClear(m_lst_pSprites);
			MTLTK2D.SafeDestroy(ref m_pSprite_SlicedButton);
			RALREVANEngine.Get.SafeStopCoroutine(ref m_pShowBubbleCoroutine);
			RALREVANEngine.Get.SafeStopCoroutine(ref m_pHideBubbleCoroutine);
			base.Destroy();
		}
		//--------
		public override void Update(float fDeltaTime)
		{
			base.Update(fDeltaTime);
		}
		//--------------------------------------------------------------------------------
		#endregion

		//--------------------------------------------------------------------------------
		public void CreateBackground(Sprite_Config pConfig_Background)
		{
			// Depth is fixed at 0 and both states use the config asset; a release calls
			// OnClick_Done.
			m_pSprite_SlicedButton = TK2DFactory.Get.CreateButton(
				/* strName */ null,
				pConfig_Background.Asset,
				pConfig_Background.Asset,
				/* fXRotationDegrees */ null,
				/* fYRotationDegrees */ null,
				/* fDepth */ 0f,
				/* eShaderPreset */ null,
				/* color */ null,
				/* emissiveColorPower */ null,
				/* emissiveColor */ null,
				/* fnAction_OnClick_Release */ OnClick_Done,
				RootObject.transform);
			// Keeps taps on the flag from passing to touchable views underneath; only the position
			// comes from the config.
			m_pSprite_SlicedButton.DisallowTouchesToTouchableViewsBelowButton();
			m_pSprite_SlicedButton.SetPositionXY(pConfig_Background.Pos.V2);
		}
		//--------
		public void HideBubbleWithAnimation()
		{
			// Show is cancelled and cleared first, so a RunShowAnimation still in its one-frame
			// wait exits without showing.
			RALREVANEngine.Get.SafeStopCoroutine(ref m_pShowBubbleCoroutine);
			m_pShowBubbleCoroutine = null;
			// A hide starts only if the bubble is visible and not already hiding.
			if (!IsHidden && m_pHideBubbleCoroutine == null)
			{
				m_pHideBubbleCoroutine = RALREVAN.TK2D.Utility.RunScalingAnimationCurve(JSONData.Get.Tuning_WB2D.UpgradeBubble_Animation.Time_Hide, InspectorTuning.Get.GetCurve(JSONData.Get.Tuning_WB2D.UpgradeBubble_Animation.Curve_Hide), RootObject.transform);
				RALREVANEngine.Get.StartCoroutine(WorldObjectManager.Get.TrackCoroutine(RunHideAnimation()));
			}
		}
		//--------
		public void ShowBubbleWithAnimation()
		{
			// Any hide is cancelled; a new show runs only when no show is pending.
			RALREVANEngine.Get.SafeStopCoroutine(ref m_pHideBubbleCoroutine);
			m_pHideBubbleCoroutine = null;
			if (m_pShowBubbleCoroutine == null)
			{
				m_pShowBubbleCoroutine = RALREVAN.TK2D.Utility.RunScalingAnimationCurve(JSONData.Get.Tuning_WB2D.UpgradeBubble_Animation.Time_Show, InspectorTuning.Get.GetCurve(JSONData.Get.Tuning_WB2D.UpgradeBubble_Animation.Curve_Show), RootObject.transform);
				RALREVANEngine.Get.StartCoroutine(WorldObjectManager.Get.TrackCoroutine(RunShowAnimation()));
			}
		}
		//--------
		private void OnClick_Done(tk2dUIItem pItem)
		{
			bool bCanSelect = false;
			// Selection happens only when the building reports it can be selected.
			m_pBuildingObject.HandleInput_TouchDown(out bCanSelect);
			if (bCanSelect)
			{
				// Tools are cleared, the interact tool is configured with this building, then
				// activated; unlike the other two building bubbles, no tutorial notification
				// follows.
				ToolManager.Get.DeactivateActiveTools();
				ToolManager.Get.GetTool<Tool_InteractWithObject>().Configure(m_pBuildingObject);
				ToolManager.Get.ActivateTool<Tool_InteractWithObject>();
			}
		}
		//--------------------------------------------------------------------------------
		private IEnumerator RunShowAnimation()
		{
			// Waits a frame so a hide in the same frame can cancel before RootObject is shown.
			yield return CoroutineCaches.NextFrame;
			if (m_pShowBubbleCoroutine == null)
			{
				yield break;
			}
			RootObject.Show();
			yield return RALREVANEngine.Get.StartCoroutine(m_pShowBubbleCoroutine);
			// Cleared on completion so the next show call can run.
			m_pShowBubbleCoroutine = null;
		}
		
		private IEnumerator RunHideAnimation()
		{
			// RootObject hides only after the shrink finishes, and clearing the field lets
			// HideBubbleWithAnimation run again.
			yield return RALREVANEngine.Get.StartCoroutine(m_pHideBubbleCoroutine);
			RootObject.Hide();
			m_pHideBubbleCoroutine = null;
		}
		//--------------------------------------------------------------------------------
	}
}
