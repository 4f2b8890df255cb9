/*
 * Puts an invisible full-screen button over the scene so touches meet it instead of what lies
 * beneath, and records where and when the latest press and release happened. BlockTouch creates
 * the button once and UnblockTouch destroys it. WaitForTouch is a coroutine: it clears the click
 * flag, raises the blocker and yields one frame at a time until a release is seen. The blocker
 * then stays up until UnblockTouch.
 */
using System.Collections;
using UnityEngine;

namespace RALREVAN.TK2D
{
	public class TouchBlocker
	{
		public TouchBlocker()
		{}
		
		public void BlockTouch(bool bAlwaysOnTop = false, int iDepth = 0)
		{
			// Does nothing while a blocker exists. With bAlwaysOnTop, the button is made on render
			// layer 10, pushed and popped around creation. Alpha 0 keeps it invisible.
			if(m_pButton_TouchInterceptor == null)
			{
                if (bAlwaysOnTop)
                    MTLTK2D.Get.PushRenderLayer(10);

                m_pButton_TouchInterceptor = StandardWidgets.Get.CreateSlicedButton(string.Empty, iDepth, onDown, onClick, 
                    MTLTK2D.Get.ParentObject.transform, tk2dBaseSprite.Anchor.UpperLeft, new Vector2(0f,0f), 
                    JSONData.Get.ScreenPositions_TK2D.Shared.Size_FullScreen_Square.V2, true, true);
                m_pButton_TouchInterceptor.SetAlpha(0f);
                m_pButton_TouchInterceptor.name = "TouchBlocker";

                if (bAlwaysOnTop)
				    MTLTK2D.Get.PopRenderLayer();
			}
		}
		
		public void UnblockTouch()
		{
			MTLTK2D.SafeDestroy(ref m_pButton_TouchInterceptor);
		}

        public Vector2 TouchDownLocation
        {
            get
            {
                return m_vTouchDownLocation;
            }
        }

        public Vector2 TouchUpLocation
        {
            get
            {
                return m_vTouchUpLocation;
            }
        }

        public float TouchDownTime
        {
            get
            {
                return m_fTouchDownTime;
            }
        }

        public float TouchUpTime
        {
            get
            {
                return m_fTouchUpTime;
            }
        }
		
		public IEnumerator WaitForTouch()
		{
			m_bClicked = false;
			BlockTouch();
            
			while(m_bClicked == false)
				yield return CoroutineCaches.NextFrame;
		}

        public void ResetClickFlag()
        {
            m_bClicked = false;
        }

        public bool WasClicked()
        {
            return m_bClicked;
        }

		void onDown(tk2dUIItem pItem)
		{
            // Positions are the item's local touch positions. Times come from Time.time, so the up
            // time minus the down time gives the press length in game seconds.
            m_vTouchDownLocation = pItem.GetMostRecentLocalTouchPosition();
            m_fTouchDownTime = Time.time;
		}
		
		void onClick(tk2dUIItem pItem)
		{
			// The release sets the flag that WaitForTouch polls.
			m_bClicked = true;
            m_vTouchUpLocation = pItem.GetMostRecentLocalTouchPosition();
            m_fTouchUpTime = Time.time;
		}

        Button m_pButton_TouchInterceptor;
        bool m_bClicked;
        Vector2 m_vTouchDownLocation;
        Vector2 m_vTouchUpLocation;
        float m_fTouchDownTime;
        float m_fTouchUpTime;
	}
}
