using System.Collections.Generic;
using UnityEngine;
using RALREVAN.Util;

namespace RALREVAN.TK2D
{
	// Stores and manages the logic for a velocity from a swipe with the  intent of throwing a closed-ended scrolling list after a touch ends.
    public class SwipeThrowHandler
    {
        public class JSON_SwipeThrowHandlerConfig : JSON_Base
        {
            public ScreenFloat MaxPanSpeed;
            public ScreenFloat PanThrowDeceleration;
        }

        private class TouchRecord
        {
            public Vector2 vTouchDisplacement;
            public float fTime;
        }
        
        public SwipeThrowHandler(JSON_SwipeThrowHandlerConfig pConfig)
        {
            m_pConfig = pConfig;
        }

        /// <summary>
        /// Any move cancels a throw in progress and marks a drag as active.
        /// </summary>
        public void Notify_Move(Vector2 vTouchDisplacement)
        {
            //A new move cancels any throw in progress.
            m_bHasThrowVelocity = false;
            m_vThrowVelocity.Set(0.0f, 0.0f);

            //record this touch.
            TouchRecord pTouch = new TouchRecord();
            pTouch.vTouchDisplacement = vTouchDisplacement;
            pTouch.fTime = Time.time;
            // Keeps at most the five newest moves. Only the newest is read when the touch ends.
            m_lst_pTouchRecords.Add(pTouch);

            //Get rid of the oldest record if we need to.
            if (m_lst_pTouchRecords.Count > 5)
            {
                //remove the oldest touch record.
                m_lst_pTouchRecords.RemoveAt(0);
            }

            m_bMoveIsActive = true;
        }

        public void Notify_TouchEnded()
        {
            // Set even when the velocity ends up zero. The next Update then clears it, because the
            // speed is 0.
            m_bHasThrowVelocity = true;

            //If the scroll was not stopped manually then we know we still have a record of touches from when the user was dragging.
            //We use the numbers to calculate an approximate velocity and we "throw" the scroll with this velocity.
            if (m_lst_pTouchRecords.Count > 0)
            {
                // Velocity is the last move's displacement over this frame's delta, or over the time
                // since that move if longer. For example, 12 units at 0.016 s gives 750 units/s before
                // the cap. With no moves recorded, such as after CancelThrow, the velocity stays zero.
                TouchRecord pLastTouch = m_lst_pTouchRecords[m_lst_pTouchRecords.Count - 1];
                m_vThrowVelocity = pLastTouch.vTouchDisplacement / Mathf.Max(Time.deltaTime, Time.time - pLastTouch.fTime);

                Math.CapMagnitude(ref m_vThrowVelocity, m_pConfig.MaxPanSpeed.Float);
            }
            else
            {
                m_vThrowVelocity.Set(0.0f, 0.0f);
            }

            m_lst_pTouchRecords.Clear();
            m_bMoveIsActive = false;
        }

        public void CancelThrow()
        {
            m_bHasThrowVelocity = false;
            m_lst_pTouchRecords.Clear();
            m_vThrowVelocity.Set(0.0f, 0.0f);
        }

        public Vector2 GetThrowVelocity()
        {
            return m_vThrowVelocity;
        }

        public bool HasThrowVelocity()
        {
            return m_bHasThrowVelocity;
        }

        public bool IsMoveActive()
        {
            return m_bMoveIsActive;
        }

        /// <summary>
        /// The multipliers scale deceleration per axis. A multiplier of 0 stops that axis from
        /// slowing at all.
        /// </summary>
        public void Update(float fDeltaTime, float fDecelMultiplierX = 1.0f, float fDecelMultiplierY = 1.0f, bool bDecelerateIndependently = false)
        {
            float fPanThrowSpeed = m_vThrowVelocity.magnitude;
            if (fPanThrowSpeed > 0.0f)
            {
                float fAbsPanThrowVelocityX = Mathf.Abs(m_vThrowVelocity.x);
                float fAbsPanThrowVelocityY = Mathf.Abs(m_vThrowVelocity.y);

                // The angle of the absolute velocity splits deceleration by cos for X and sin for
                // Y, so direction is kept. For example, (300,400) with deceleration 1000 and dt
                // 0.1 becomes (240,320).
                float fRadians = Mathf.Atan2(fAbsPanThrowVelocityY, fAbsPanThrowVelocityX);

                // Independent mode uses about 0.707 on both axes whatever the direction. The
                // smaller axis reaches zero first, so the direction bends.
                fAbsPanThrowVelocityX -= m_pConfig.PanThrowDeceleration.Float * fDeltaTime * (bDecelerateIndependently ? Mathf.Sqrt(2.0f) / 2.0f : Mathf.Cos(fRadians)) * fDecelMultiplierX;
                fAbsPanThrowVelocityY -= m_pConfig.PanThrowDeceleration.Float * fDeltaTime * (bDecelerateIndependently ? Mathf.Sqrt(2.0f) / 2.0f : Mathf.Sin(fRadians)) * fDecelMultiplierY;

                //Halt when we pass the 0 mark.
                fAbsPanThrowVelocityX = Mathf.Max(fAbsPanThrowVelocityX, 0.0f);
                fAbsPanThrowVelocityY = Mathf.Max(fAbsPanThrowVelocityY, 0.0f);

                // Sign restores each axis's direction. Unity's Mathf.Sign(0) is 1, but the
                // magnitude is then 0.
                m_vThrowVelocity.x = Mathf.Sign(m_vThrowVelocity.x) * fAbsPanThrowVelocityX;
                m_vThrowVelocity.y = Mathf.Sign(m_vThrowVelocity.y) * fAbsPanThrowVelocityY;

                // The throw ends only when both axes have reached zero.
                if ((fAbsPanThrowVelocityX == 0.0f) && (fAbsPanThrowVelocityY == 0.0f))
                {
                    m_bHasThrowVelocity = false;
                }
            }
            else
            {
                //If our throw velocity is zero then we are no longer throwing.
                m_bHasThrowVelocity = false;
            }
        }

        private JSON_SwipeThrowHandlerConfig m_pConfig;

        private List<TouchRecord> m_lst_pTouchRecords = new List<TouchRecord>();
        private Vector2 m_vThrowVelocity = new Vector2();
        private bool m_bHasThrowVelocity;
        private bool m_bMoveIsActive;
    }
}
