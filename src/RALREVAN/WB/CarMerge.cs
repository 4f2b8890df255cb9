namespace RALREVAN.WB
{
    /// <summary>
    /// A road point where lanes join: one car at a time holds it, the others wait for it to pass.
    /// </summary>
    public class CarMerge
    {
        private Car m_pCarHolding;

        public bool TryClaim(Car pCar)
        {
            if (m_pCarHolding == null || m_pCarHolding == pCar)
            {
                m_pCarHolding = pCar;
                return true;
            }
            return false;
        }

        public void Release(Car pCar)
        {
            if (m_pCarHolding == pCar)
                m_pCarHolding = null;
        }
    }
}
