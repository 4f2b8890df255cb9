/*
 * Builds and drives the bubble that floats over a building whose upgrade is ready: a clickable
 * sliced background plus decal sprites, some of which are resource checkmarks. Every Update
 * re-evaluates each checkmark against the upgrade's resource requirement, which is fetched once at
 * construction. A checkmark shows when its resource is affordable or has been asked for through
 * social help. Show and hide are scaling animations tracked in two enumerator fields, which keep
 * runs from stacking and let each direction cancel the other. Tapping the background selects the
 * building through the interact tool when the building allows it.
 */
namespace RALREVAN.WB2D
{
	using RALREVAN.TK2D;
	using RALREVAN.WB;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	using Sprite_SpeechBubbleConfig = RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig;


	public class BubbleView_2D_BuildingUpgradeBubble : BubbleView_2D
	{
		//--------------------------------------------------------------------------------
		public bool IsHidden { get { return Extensions_GameObject.IsHidden(RootObject); } }

		//--------------------------------------------------------------------------------
		// Private
		//--------------------------------------------------------------------------------
		private readonly List<tk2dSprite> m_lst_pSprites = new List<tk2dSprite>();
		/// <summary>
		/// Positions in m_lst_pSprites of the checkmark decals, in the order AddCheckmarkSprite was
		/// called; UpdateCheckmarkSprites pairs the n-th entry with the n-th resource code.
		/// </summary>
		private readonly List<int> m_lst_iResourceCheckmarkIndecies = new List<int>();
		/// <summary>
		/// Background button made by CreateBackground; it stays default until that is called, and
		/// Destroy releases it.
		/// </summary>
		private RALREVAN.TK2D.Button m_pSprite_SlicedButton = default(RALREVAN.TK2D.Button);
		/// <summary>
		/// Non-null while a show animation is pending or running; RunShowAnimation checks it after
		/// a frame to see whether a hide cancelled it.
		/// </summary>
		private IEnumerator m_pShowBubbleCoroutine = null;
		private IEnumerator m_pHideBubbleCoroutine = null;

		/// <summary>
		/// Building the bubble belongs to; taps are routed to it and the social-help query is made
		/// for it.
		/// </summary>
		BuildingObject m_pBuildingObject = null;
		ResourceCollection m_pResourceCollection = null;

		//--------------------------------------------------------------------------------
		public BubbleView_2D_BuildingUpgradeBubble(
			BuildingObject pBuildingObject,
			Vector2 vBasePosition,
			Vector2 vBasePosition_Ground,
			Vector2 vBasePosition_WhenFlipped,
			Vector2 vBasePosition_Ground_WhenFlipped)
			: base(
			pBuildingObject.BaseView.GetParentObject(),
			pBuildingObject.Flipped,
			/* strAsset */ "BuildingUpgrade",
			/* pConfig_SpeechBubbleAlone */ null,
			JSONData.Get.Tuning_WB2D.BubbleViewBehaviors.UpgradeReady,
			vBasePosition,
			vBasePosition_Ground,
			vBasePosition_WhenFlipped,
			vBasePosition_Ground_WhenFlipped,
			/* iGroundHeight */ 0)
		{
			m_pBuildingObject = pBuildingObject;
			// The requirement is read once here; UpdateCheckmarkSprites reuses this collection
			// every frame rather than asking the building again.
			m_pResourceCollection = pBuildingObject.GetResourceRequirementForUpgrade();
		}
		//--------------------------------------------------------------------------------

		//--------------------------------------------------------------------------------
		#region Members: Base
		//--------------------------------------------------------------------------------
		public override tk2dSprite CreateDecal(string strAsset, Vector2 vPos, Vector2 vScale, float fDepth = -1)
		{
			// Decal is parented under RootObject so it moves and hides with the bubble.
			tk2dSprite pSprite = TK2DFactory.Get.CreateSprite(/* strName */ null, strAsset, fDepth, RootObject.transform);
			pSprite.SetPositionXY(vPos);
			pSprite.SetScaleXY(vScale);
			// Tracked so Destroy can release it; checkmark indices also point into this list.
			m_lst_pSprites.Add(pSprite);
			// Starts disabled; for checkmarks, UpdateCheckmarkSprites decides visibility each
			// frame through SetShow.
			pSprite.enabled = false;
			return pSprite;
		}
		//--------
		public override void Destroy()
		{
			// Teardown order is every tracked decal, then the background button, then both
			// animation coroutines, and only then the base view.
			for (int i = 0, n = m_lst_pSprites.Count; i < n; i++)
			{
				tk2dSprite pSprite = m_lst_pSprites[i];
				MTLTK2D.SafeDestroy(ref pSprite);
			}
			MTLTK2D.SafeDestroy(ref m_pSprite_SlicedButton);
			RALREVANEngine.Get.SafeStopCoroutine(ref m_pShowBubbleCoroutine);
			RALREVANEngine.Get.SafeStopCoroutine(ref m_pHideBubbleCoroutine);
			base.Destroy();
		}
		//--------
		public override void Update(float fDeltaTime)
		{
			base.Update(fDeltaTime);
			// Checkmarks are refreshed after the base update every frame, so they follow resource
			// changes without any notification.
			UpdateCheckmarkSprites();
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
			// The same asset is used for both button states, and a release calls OnClick_Done.
			// Each override wins over its config value only when given, e.g. a null vSizeOverride
			// falls back to pConfig_Background.Size.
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
			// Keeps a tap on the bubble from also reaching touchable views underneath it.
			m_pSprite_SlicedButton.DisallowTouchesToTouchableViewsBelowButton();
			m_pSprite_SlicedButton.SetDimensions(vSizeOverride ?? pConfig_Background.Size.V2);
			m_pSprite_SlicedButton.SetPositionXY(vPosOverride ?? pConfig_Background.Pos.V2);
		}
		//--------------------------------------------------------------------------------
		public tk2dSprite AddCheckmarkSprite(Vector2 vPos)
		{
			// The index is taken before CreateDecalWithSize appends, so it equals the new sprite's
			// slot: with three sprites already made, the checkmark lands at index 3. Depth -1.5 is
			// passed instead of the -1 default.
			m_lst_iResourceCheckmarkIndecies.Add(m_lst_pSprites.Count);
			return CreateDecalWithSize(JSONData.Get.Menus_WB.Context_Building_Upgrade.Asset_ResourceCheckmark, vPos, JSONData.Get.Menus_WB.Context_Building_Upgrade.Size_Checkmark.V2, -1.5f);
		}
		//--------
		public void UpdateCheckmarkSprites()
		{
			// With no checkmarks there is nothing to refresh, and the social-help query is skipped
			// too.
			if (m_lst_iResourceCheckmarkIndecies.Count > 0)
			{
				int iCurrentIndex = 0;
				bool bForSocialHelp = false;
				// Gets the resource code requested through social help for this building, with
				// bForSocialHelp choosing between received and requested art below.
				string strSocialHelpResourceCode = BuildingOrderHelpManager.Get.GetRequestedResource(m_pBuildingObject, out bForSocialHelp);
				// Codes are walked in the collection's order and matched to checkmarks by a
				// running index, so checkmarks must be added in that same order.
				foreach (string strResourceCode in m_pResourceCollection.GetResourceCodes())
				{
					string strSpriteToUse = "";
					bool bHasResource = false;
					// The socially requested resource always shows its checkmark, whatever the
					// player holds: received art when bForSocialHelp is true, requested art
					// otherwise.
					if (strResourceCode == strSocialHelpResourceCode)
					{
						strSpriteToUse = bForSocialHelp ? JSONData.Get.Menus_WB.Context_Building_Upgrade.Asset_ResourceCheckmark_SocialHelpReceived : JSONData.Get.Menus_WB.Context_Building_Upgrade.Asset_ResourceCheckmark_SocialHelpRequested;
						bHasResource = true;
					}
					else
					{
						strSpriteToUse = JSONData.Get.Menus_WB.Context_Building_Upgrade.Asset_ResourceCheckmark;
						// Any other resource shows the plain checkmark only when this part of the
						// transaction is affordable.
						bHasResource = ResourceManager.Get.CanAffordPartOfTransaction(strResourceCode, m_pResourceCollection);
					}
					tk2dSprite checkmarkSprite = m_lst_pSprites[m_lst_iResourceCheckmarkIndecies[iCurrentIndex]];
					checkmarkSprite.SetShow(bHasResource);
					// The sprite is reassigned every frame, so a resource moving into or out of
					// social help changes its art on the next Update.
					checkmarkSprite.SafeSetSprite(strSpriteToUse);
					iCurrentIndex++;
				}
			}
		}
		//--------
		public void HideBubbleWithAnimation()
		{
			// Showing is cancelled first so a hide wins over a pending show; clearing the field
			// also makes a RunShowAnimation still waiting its frame exit.
			RALREVANEngine.Get.SafeStopCoroutine(ref m_pShowBubbleCoroutine);
			m_pShowBubbleCoroutine = null;
			// Skipped when already hidden or when a hide is under way, so repeated calls don't
			// stack animations.
			if (!IsHidden && m_pHideBubbleCoroutine == null)
			{
				// The scaling enumerator is built but not started here; RunHideAnimation starts it
				// and then hides RootObject.
				m_pHideBubbleCoroutine = RALREVAN.TK2D.Utility.RunScalingAnimationCurve(JSONData.Get.Tuning_WB2D.UpgradeBubble_Animation.Time_Hide, InspectorTuning.Get.GetCurve(JSONData.Get.Tuning_WB2D.UpgradeBubble_Animation.Curve_Hide), RootObject.transform);
				RALREVANEngine.Get.StartCoroutine(WorldObjectManager.Get.TrackCoroutine(RunHideAnimation()));
			}
		}
		//--------
		public void ShowBubbleWithAnimation()
		{
			// Mirror of the hide path: any hide is cancelled, then a show starts unless one is
			// already pending; unlike hiding, there is no IsHidden check.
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
			// The building decides through bCanSelect whether this touch selects it; nothing
			// happens otherwise.
			m_pBuildingObject.HandleInput_TouchDown(out bCanSelect);
			if (bCanSelect)
			{
				// Active tools are dropped first, then the interact tool is configured with this
				// building before it is activated, and the tutorial is told of the selection last.
				ToolManager.Get.DeactivateActiveTools();
				ToolManager.Get.GetTool<Tool_InteractWithObject>().Configure(m_pBuildingObject);
				ToolManager.Get.ActivateTool<Tool_InteractWithObject>();

				TutorialManager.Get.Notify_WorldObjectSelected(m_pBuildingObject);
			}
		}
		//--------------------------------------------------------------------------------
		private IEnumerator RunShowAnimation()
		{
			// Waiting one frame lets a HideBubbleWithAnimation call in the same frame clear the
			// field and cancel the show before RootObject is made visible.
			yield return CoroutineCaches.NextFrame;
			if (m_pShowBubbleCoroutine == null)
			{
				yield break;
			}
			RootObject.Show();
			yield return RALREVANEngine.Get.StartCoroutine(m_pShowBubbleCoroutine);
			// Clearing after completion lets the next ShowBubbleWithAnimation call start a new
			// run.
			m_pShowBubbleCoroutine = null;
		}
		
		private IEnumerator RunHideAnimation()
		{
			yield return RALREVANEngine.Get.StartCoroutine(m_pHideBubbleCoroutine);
			// RootObject is hidden only after the scaling finishes, so the shrink stays visible;
			// clearing the field then allows hiding again.
			RootObject.Hide();
			m_pHideBubbleCoroutine = null;
		}
		//--------------------------------------------------------------------------------
		// Supporting Functions
		//--------------------------------------------------------------------------------
		private tk2dSprite CreateDecalWithSize(string strAsset, Vector2 vPos, Vector2 vSize, float fDepth = -1)
		{
			tk2dSprite pSprite = TK2DFactory.Get.CreateSprite(/* strName */ null, strAsset, fDepth, RootObject.transform);
			pSprite.SetPositionXY(vPos);
			// Unlike CreateDecal, this scales the sprite to reach a target size rather than
			// applying a scale factor.
			pSprite.SetScaleForSize(vSize);
			m_lst_pSprites.Add(pSprite);
			pSprite.enabled = false;
			return pSprite;
		}
		//--------------------------------------------------------------------------------
	}
}
