/*
 * Plays the community chest animation. A chest sprite appears at a given screen position and size,
 * then glides to screen center at full scale. If the museum landmark is missing or not restored,
 * it waits for a tap on a "disabled" menu before the sprite is removed. Touch input is blocked
 * throughout, and every coroutine is tracked, so Destroy can stop them, unblock touch and free the
 * sprite if the presentation is cut short.
 */
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.Util;
using RALREVAN.WB;
using RALREVAN.WB2D;
using System.Collections;
using UnityEngine;

namespace Game
{
	public class CommunityChestPresentation : GameComponent
	{
		private static CommunityChestPresentation s_instance;

		private tk2dSprite m_pSprite_AnimatedChest;

		private TouchBlocker m_pTouchBlocker = new TouchBlocker();

		public static CommunityChestPresentation Get
		{
			get
			{
				return CommunityChestPresentation.s_instance;
			}
		}

		public CommunityChestPresentation()
		{
			CommunityChestPresentation.s_instance = this;
		}

		~CommunityChestPresentation()
		{
			if (ReferenceEquals(CommunityChestPresentation.s_instance, this)) CommunityChestPresentation.s_instance = null;
		}

		public void Destroy()
		{
			this.StopAllTrackedCoroutines();
			this.m_pTouchBlocker.UnblockTouch();
			MTLTK2D.SafeDestroy<tk2dSprite>(ref this.m_pSprite_AnimatedChest);
		}

		public IEnumerator PresentCommunityChest(int iChestRating, Vector2 vStartScreenPosition, Vector2 vStartSize)
		{
			// The render layer is pushed only around sprite creation, so the chest is made on
			// layer 10 and later sprites are not affected.
			MTLTK2D.Get.PushRenderLayer(10);
			this.m_pSprite_AnimatedChest = TK2DFactory.Get.CreateSprite(null, JSONData.Get.ScreenPositions_Game.ChestEvent.Asset_CommunityChest, 5256f, MTLTK2D.Get.ParentObject.transform);
			MTLTK2D.Get.PopRenderLayer();
			this.m_pSprite_AnimatedChest.SetPositionXY(vStartScreenPosition);
			this.m_pSprite_AnimatedChest.SetScaleForSize(vStartSize);
			this.m_pTouchBlocker.BlockTouch(false, 0);
			yield return RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(this.DisplayFullChest(this.m_pSprite_AnimatedChest), string.Empty));
			BuildingObject pMuseum = WorldObjectOrganizer.Get.GetLandmarkBuilding("Museum");
			if (pMuseum != null && pMuseum.IsRestored())
			{
			}
			else if (!DebugOptions.Get.QuickChestPresentation)
			{
				// Touch is unblocked before the menu appears so the player can tap it to collect.
				this.m_pTouchBlocker.UnblockTouch();
				Menu_CommunityChestDisabled.Get.Create(true);
				yield return RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(Menu_CommunityChestDisabled.Get.Handle_WaitForTapToCollect(), string.Empty));
			}
			MTLTK2D.SafeDestroy<tk2dSprite>(ref this.m_pSprite_AnimatedChest);
			this.m_pTouchBlocker.UnblockTouch();
			yield break;
		}

		private IEnumerator DisplayFullChest(tk2dSprite pChosenChest)
		{
			Vector2 vStartScale = pChosenChest.GetScaleXY();
			Vector2 vEndScale = Vector2.one;
			Vector2 vStartPos = pChosenChest.GetPositionXY();
			// Half the full-screen landscape size is the screen center: a 2048 by 1536 size gives
			// (1024, 768).
			Vector2 vEndPos = RALREVAN.TK2D.JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen_Landscape.V2 * 0.5f;
			yield return RALREVANEngine.Get.StartCoroutine(this.TrackCoroutine(this.MoveAndScaleChest(pChosenChest, vStartPos, vEndPos, vStartScale, vEndScale, JSONData.Get.ScreenPositions_Game.ChestEvent.DisplayChestTime), string.Empty));
			yield break;
		}

		private IEnumerator MoveAndScaleChest(tk2dSprite pChosenChest, Vector2 vStartPos, Vector2 vEndPos, Vector2 vStartScale, Vector2 vEndScale, float fTime)
		{
			if (DebugOptions.Get.QuickChestPresentation)
			{
				// The debug option shortens the move to 0.1 seconds.
				fTime = 0.1f;
			}
			Progressor_0to1 pProg = new Progressor_0to1(fTime);
			while (true)
			{
				pProg.Update(RALREVANEngine.Get.DeltaTime);
				float fProgress = Math.MapToSinusoid(pProg.Progress, JSONData.Get.ScreenPositions_Game.ChestEvent.MoveExponent, Math.SinusoidShape.AccelAndDecel);
				pChosenChest.SetPositionXY(Vector2.Lerp(vStartPos, vEndPos, fProgress));
				pChosenChest.SetScaleXY(Vector2.Lerp(vStartScale, vEndScale, fProgress));
				yield return CoroutineCaches.NextFrame;
				// The finished check comes after the yield, so the frame set at final progress is
				// shown before the loop ends.
				if (pProg.Finished)
				{
					break;
				}
			}
			yield break;
		}
	}
}
