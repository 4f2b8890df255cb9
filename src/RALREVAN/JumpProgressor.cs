namespace RALREVAN
{
    // Solve for the jump height at a given time, as an object move along a parabolic arc.
    // File parabolic to obey physics of a standard jump arc.
    public class JumpProgressor
    {
        /// <summary>
        /// Heights follow h(t) = 0.5*g*t^2 + v0*t + h0, so g should be negative for an upward arc.
        /// </summary>
        private float m_fInitialHeight;
        private float m_fFinalHeight;
        private float m_fTime;
        private float m_fGravity;

        private float m_fInitialVelocity;


        public JumpProgressor(float fInitialHeight, float fFinalHeight, float fTime, float fGravity)
        {
            m_fInitialHeight = fInitialHeight;
            m_fFinalHeight = fFinalHeight;
            m_fTime = fTime;
            m_fGravity = fGravity;

            // v0 is chosen so h(fTime) equals the final height; fTime of zero divides by zero.
            // Example: h0 0, final 0, time 2, g -10 gives v0 = 10.
            m_fInitialVelocity = (m_fFinalHeight - (0.5f * m_fGravity * m_fTime * m_fTime) - m_fInitialHeight) / m_fTime;
        }

        /// <summary>
        /// Times beyond the jump duration are not clamped and keep following the parabola.
        /// </summary>
        public float GetHeightAtTime(float fTime)
        {
            return (0.5f * m_fGravity * fTime * fTime) + (m_fInitialVelocity * fTime) + m_fInitialHeight;
        }
    }
}
