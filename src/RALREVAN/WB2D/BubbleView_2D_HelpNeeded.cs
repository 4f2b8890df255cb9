/*
 * Shows a clickable flag bubble over a building that needs help, built from the HelpFlag asset
 * with the same behavior tuning as the upgrade bubble. Tapping the sliced background selects the
 * building through the interact tool when the building allows it. Showing and hiding play scaling
 * animations from the upgrade-bubble tuning, with two enumerator fields marking which animation is
 * pending so calls don't stack and each direction cancels the other.
 */
namespace RALREVAN.WB2D
{
	using RALREVAN.TK2D;
	using RALREVAN.WB;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	using Sprite_SpeechBubbleConfig = RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig;


	public class BubbleView_2D_HelpNeeded : BubbleView_2D
	{
		//--------------------------------------------------------------------------------
		public bool IsHidden { get { return Extensions_GameObject.IsHidden(RootObject); } }

		//--------------------------------------------------------------------------------
		// Private
		//--------------------------------------------------------------------------------
		private readonly List<tk2dSprite> m_lst_pSprites = new List<tk2dSprite>();
		/// <summary>
		/// Set by CreateBackground; Destroy releases it.
		/// </summary>
		private RALREVAN.TK2D.Button m_pSprite_SlicedButton = default(RALREVAN.TK2D.Button);
		/// <summary>
		/// Non-null from ShowBubbleWithAnimation until the show finishes or a hide clears it.
		/// </summary>
		private IEnumerator m_pShowBubbleCoroutine = null;
		private IEnumerator m_pHideBubbleCoroutine = null;

		BuildingObject m_pBuildingObject = null;

		//--------------------------------------------------------------------------------
		public BubbleView_2D_HelpNeeded(
			BuildingObject pBuildingObject,
			Vector2 vBasePosition,
			Vector2 vBasePosition_Ground,
			Vector2 vBasePosition_WhenFlipped,
			Vector2 vBasePosition_Ground_WhenFlipped)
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
			/* iGroundHeight */ 0)
		{
			m_pBuildingObject = pBuildingObject;
		}
		//--------------------------------------------------------------------------------

		//--------------------------------------------------------------------------------
		#region Members: Base
		//--------------------------------------------------------------------------------
		public override tk2dSprite CreateDecal(string strAsset, Vector2 vPos, Vector2 vScale, float fDepth = -1)
		{
			tk2dSprite pSprite = TK2DFactory.Get.CreateSprite(/* strName */ null, strAsset, fDepth, RootObject.transform);
			pSprite.SetPositionXY(vPos);
			pSprite.SetScaleXY(vScale);
			// Tracked so Destroy can release it; the decal starts disabled.
			m_lst_pSprites.Add(pSprite);
			pSprite.enabled = false;
			return pSprite;
		}
		//--------
		public override void Destroy()
		{
			// Decals are destroyed and the list emptied, then the button, then both animation
			// coroutines, before the base view is torn down.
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
		public override void CreateBackground(
			Sprite_SpeechBubbleConfig pConfig_Background,
			tk2dBaseSprite.Anchor? eAnchorOverride = default(tk2dBaseSprite.Anchor?),
			Vector2? vSizeOverride = default(Vector2?),
			Vector2? vPosOverride = default(Vector2?),
			float fDepth = 0)
		{
			// Both button states use the config asset, and taps go to OnClick_Done. Each override
			// replaces its config value only when non-null, e.g. no eAnchorOverride means
			// pConfig_Background.Anchor.
			m_pSprite_SlicedButton = TK2DFactory.Get.CreateSlicedButton(
				/* strName */ null,
				pConfig_Background.Asset,
				pConfig_Background.Asset,
				pConfig_Background.Borders,
				eAnchorOverride ?? pConfig_Background.Anchor,
				/* fXRotationDegrees */ null,
				/* fYRotationDegrees */ null,
				fDepth,
				/* eShaderPreset */ null,
				/* color */ null,
				/* emissiveColorPower */ null,
				/* emissiveColor */ null,
				/* fnAction_OnClick_Release */ OnClick_Done,
				RootObject.transform);
			// Stops a tap on the flag from also reaching touchable views below it.
			m_pSprite_SlicedButton.DisallowTouchesToTouchableViewsBelowButton();
			m_pSprite_SlicedButton.SetDimensions(vSizeOverride ?? pConfig_Background.Size.V2);
			m_pSprite_SlicedButton.SetPositionXY(vPosOverride ?? pConfig_Background.Pos.V2);
		}
		//--------
		public void HideBubbleWithAnimation()
		{
			// Cancels any pending show first; nulling the field makes a RunShowAnimation still
			// waiting its frame exit without showing.
			RALREVANEngine.Get.SafeStopCoroutine(ref m_pShowBubbleCoroutine);
			m_pShowBubbleCoroutine = null;
			// No-op when the bubble is already hidden or a hide is already running.
			if (!IsHidden && m_pHideBubbleCoroutine == null)
			{
				m_pHideBubbleCoroutine = RALREVAN.TK2D.Utility.RunScalingAnimationCurve(JSONData.Get.Tuning_WB2D.UpgradeBubble_Animation.Time_Hide, InspectorTuning.Get.GetCurve(JSONData.Get.Tuning_WB2D.UpgradeBubble_Animation.Curve_Hide), RootObject.transform);
				RALREVANEngine.Get.StartCoroutine(WorldObjectManager.Get.TrackCoroutine(RunHideAnimation()));
			}
		}
		//--------
		public void ShowBubbleWithAnimation()
		{
			// Cancels any hide; a show starts only if none is pending, even when the bubble is
			// already visible.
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
			// The building reports through bCanSelect whether this touch selects it.
			m_pBuildingObject.HandleInput_TouchDown(out bCanSelect);
			if (bCanSelect)
			{
				// Order matters: current tools are deactivated, the interact tool is configured
				// with the building and only then activated, and the tutorial hears of the
				// selection last.
				ToolManager.Get.DeactivateActiveTools();
				ToolManager.Get.GetTool<Tool_InteractWithObject>().Configure(m_pBuildingObject);
				ToolManager.Get.ActivateTool<Tool_InteractWithObject>();

				TutorialManager.Get.Notify_WorldObjectSelected(m_pBuildingObject);
			}
		}
		//--------------------------------------------------------------------------------
		private IEnumerator RunShowAnimation()
		{
			// The one-frame delay lets a hide requested in the same frame cancel the show before
			// RootObject is made visible.
			yield return CoroutineCaches.NextFrame;
			if (m_pShowBubbleCoroutine == null)
			{
				yield break;
			}
			RootObject.Show();
			yield return RALREVANEngine.Get.StartCoroutine(m_pShowBubbleCoroutine);
			// Cleared so a later show call can start again.
			m_pShowBubbleCoroutine = null;
		}
		
		private IEnumerator RunHideAnimation()
		{
			// The shrink plays to the end before RootObject is hidden and the guard field cleared.
			yield return RALREVANEngine.Get.StartCoroutine(m_pHideBubbleCoroutine);
			RootObject.Hide();
			m_pHideBubbleCoroutine = null;
		}
		//--------------------------------------------------------------------------------
	}
}
