using UnityEngine;

namespace RALREVAN
{
    /// <summary>
    /// Eases a value from min to max over a fixed time and can bounce back and forth when looping.
    /// </summary>
    public class AutomaticInterpolator
    {
        #region Properties
        public bool Finished { get { return m_bFinished; } }
        
        private bool m_bLooping;
        private float m_fMin;
        private float m_fMax;
        private Progressor_0to1 m_pProg; //re-usable stepping value, controlled per lifecycle here
        private bool m_bFinished;
        #endregion //Properties

        #region Interface
        /// <summary>
        /// fTime is the length of one pass from one bound to the other.
        /// </summary>
        public AutomaticInterpolator( float fTime, float fMin, float fMax, bool bLooping = false )
        {
            m_pProg = new Progressor_0to1(fTime);
            m_fMin = fMin;
            m_fMax = fMax;
            m_bLooping = bLooping;
            m_bFinished = false;
        }//AutomaticInterpolator

        /// <summary>
        /// Call once per frame with elapsed time and use the returned value.
        /// </summary>
        public float Update( float fDeltaTime )
        {
            float fGet = 0;

            //update the stepper
            m_pProg.Update(fDeltaTime);

            //Grab the value
            fGet = RALREVAN.Util.Math.GetInterpolatedValue(m_fMin, m_fMax, m_pProg.Progress, true);

            //reset Logic
            if( m_pProg.Finished )
            {
                if( m_bLooping )
                {
                    //Reset the stepper, and change the min/max to where they were, but swapped
                    m_pProg.Reset();
                    float fTemp = m_fMax;
                    m_fMax = m_fMin;
                    m_fMin = fTemp;
                }//if looping
                else
                {
                    // A value that does not loop stays finished; later calls keep returning the
                    // progressor's final position.
                    m_bFinished = true;
                }//if not looping
            }//if we are finished with this cycle
            return fGet;
        }//Update
        #endregion //Interface
    }//AutomaticInterpolator
}//RALREVAN
