/*
 * Plays a one-shot frame animation at a touch point, shifted by a tuned pixel offset, until
 * destroyed. The clip is built from the tuned frame list once and shared by all instances through
 * the static field, so later changes to the frame list are not picked up. Each instance owns only
 * its sprite, which Destroy removes.
 */
using UnityEngine;
using RALREVAN.TK2D;
using RALREVAN.WB;

namespace RALREVAN.WB2D
{
	public class ToolView_ObjectClicker : IDestroyable
	{
		//----------------------
		#region Members
		tk2dSprite					m_pSprite;
		static tk2dSpriteAnimationClip s_pAnimationClip;
		#endregion


		#region Construction and Destruction
		public ToolView_ObjectClicker(Vector2 vTouchLocation)
		{
			string[] arrayFrames = JSONData.Get.Tuning_WB2D.Tools.PickUpTimer.Frames;

			m_pSprite = TK2DFactory.Get.CreateSprite(null, arrayFrames[0], 0.0f, MTLTK2D.Get.ParentObject.transform);
			m_pSprite.SetPositionXY( vTouchLocation + JSONData.Get.Tuning_WB2D.Tools.PickUpTimer.PixelOffset.V2 );

			// Setup the animator
			TK2DFactory.Get.CreateAnimatorForSprite(m_pSprite);
			if (s_pAnimationClip == null)
			{
				s_pAnimationClip = TK2DFactory.Get.CreateAnimationClip(null, arrayFrames, tk2dSpriteAnimationClip.WrapMode.Once);
			}
			m_pSprite.GetAnimator().Play( s_pAnimationClip );

			// Set the FPS with the animator directly
			m_pSprite.GetAnimator().ClipFps = JSONData.Get.Tuning_WB2D.Tools.PickUpTimer.FPS;
		}
		#endregion

		//----------------------
		#region IDestroyable Methods
		public void Destroy()
		{
			MTLTK2D.SafeDestroy( ref m_pSprite );
		}
		#endregion
	}
}
