/*
 * Shows one tutorial arrow at a time, together with a touch interceptor. The interceptor's hole
 * rectangle is read from JSON screen positions for the arrow's location context. The manager also
 * records when the arrow's fulfill context is reported.
 */
using UnityEngine;

using RALREVAN.WB;
using RALREVAN.TK2D;

namespace RALREVAN.WB
{
	public class TutorialArrowManager : GameComponent
	{
		private static TutorialArrowManager s_instance;

		private TutorialArrow									m_pArrow;
		private TouchInterceptorWithHole						m_pHole;
		private bool											m_bActionFulfilled;

		public static TutorialArrowManager						Get { get { return s_instance; } }

		public TutorialArrowManager() { s_instance = this; }
		~TutorialArrowManager() { if (ReferenceEquals(s_instance, this)) s_instance = null; }

		// Functions - Interface//
		public void												ShowArrow(string strLocationContext, TutorialArrow.PointDirection ePointDirection, string strFulfillContext)
		{
			// Any previous arrow and hole are destroyed first, so showing a new arrow replaces the
			// old one.
			RALREVANEngine.SafeDestroy(ref m_pArrow);
			RALREVANEngine.SafeDestroy(ref m_pHole);
			m_pArrow = new TutorialArrow(strLocationContext, ePointDirection, strFulfillContext);
			m_pHole = new TouchInterceptorWithHole(JSONData.Get.ScreenPositions_WB.Tutorial.Arrow_LocationContexts[strLocationContext].TouchHole_UpperLeft.V2,
														JSONData.Get.ScreenPositions_WB.Tutorial.Arrow_LocationContexts[strLocationContext].TouchHole_LowerRight.V2,
														SpriteDepths.Get.TutorialTouchHole);
			// Reset so that a fulfilment reported for an earlier arrow does not count for this
			// one.
			m_bActionFulfilled = false;
		}
		public void												HideArrow()
		{
			RALREVANEngine.SafeDestroy(ref m_pArrow);
			RALREVANEngine.SafeDestroy(ref m_pHole);
		}
		public bool												WasActionFulfilled()
		{
			return m_bActionFulfilled;
		}
		public void												Notify_TutorialArrowContext(string strContext)
		{
			if(m_pArrow == null)											{ return;}
			// Only a context equal to the current arrow's fulfill context sets the flag. HideArrow
			// does not clear it, so WasActionFulfilled still reports true after the arrow is gone.
			if(m_pArrow.FulfillContext != strContext)						{ return; }
			
			m_bActionFulfilled = true;
		}
		
		// Functions - Updating //
		public override void		Update(float fDeltaTime)
		{
			if(m_pArrow != null)		{ m_pArrow.Update(fDeltaTime); }
		}
	}
};
