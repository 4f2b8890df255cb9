/*
 * Keeps a speech bubble pinned to a person on screen. Each bubble registers itself in a static set
 * on construction and leaves it on Destroy. Update repositions it every frame, and
 * Notify_WorldViewChanged repositions every registered bubble at once, so a view change takes
 * effect before the next Update.
 */
namespace RALREVAN.WB2D
{
    using RALREVAN.TK2D;
    using RALREVAN.WB;
    using System.Collections.Generic;
    using UnityEngine;


    public class BubbleView_SpeechBubble : BubbleView_2D
    {
		//--------------------------------------------------------------------------------
		// Private
		//--------------------------------------------------------------------------------
		private static readonly HashSet<BubbleView_SpeechBubble> s_set_pAllSpeechBubbles = new HashSet<BubbleView_SpeechBubble>();
		//--------
		private Person m_pPerson = null;
		/// <summary>
		/// Offset added to the person's grid location before conversion to screen space.
		/// </summary>
		private Vector2 m_vGridOffset = Vector2.zero;

		//--------------------------------------------------------------------------------
		public BubbleView_SpeechBubble(Person pPerson, Vector2 vGridOffset)
			: base(
			MTLTK2D.Get.ParentObject,
			/* bFlipped */ false,
            /* strAsset */ "SpeechBubble",
			/* pConfig_SpeechBubbleAlone */ null,
			JSONData.Get.Tuning_WB2D.BubbleViewBehaviors.SpeechBubble,
			vGridOffset)
        {
        	m_pPerson = pPerson;
        	m_vGridOffset = vGridOffset;
			// Places the bubble at the minimum depth reserved for in-game speech bubbles.
			RootObject.transform.SetGlobalDepth(SpriteDepths.Get.InGame_SpeechBubble_MinDepth);
			// Registration is undone only by Destroy; until then the static set keeps the bubble
			// and Notify_WorldViewChanged repositions it.
			s_set_pAllSpeechBubbles.Add(this);
        }
		//--------------------------------------------------------------------------------

		//--------------------------------------------------------------------------------
		// Members: Base
		//--------------------------------------------------------------------------------
		public override void Destroy()
		{
			// Removed before base teardown so Notify_WorldViewChanged stops touching this bubble.
			s_set_pAllSpeechBubbles.Remove(this);
			base.Destroy();
		}
		//--------
		public override void Update(float fDeltaTime)
		{
			base.Update(fDeltaTime);
			UpdatePosition();
		}
		//--------------------------------------------------------------------------------

		//--------------------------------------------------------------------------------
		public static void Notify_WorldViewChanged()
		{
			foreach (BubbleView_SpeechBubble pSpeechBubble in s_set_pAllSpeechBubbles)
			{
				pSpeechBubble.UpdatePosition();
			}
		}
		//--------
		void UpdatePosition()
		{
			// Example: a person at grid (4, 2) with offset (0, 1) is placed at the screen point of
			// grid (4, 3).
			Vector2 vScreenPosition = WorldView.Get.GetScreenPositionFromGridLocation(m_pPerson.GridLocation + m_vGridOffset);
			RootObject.transform.SetPositionXY(vScreenPosition);
		}
    }
}
