namespace RALREVAN.WB
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// The lane a car drives along one road point connection, measured by distance from its start.
    /// It keeps the cars on it with how far each has driven, so that cars behind can see them.
    /// </summary>
    public abstract class CarPath
    {
        private Dictionary<Car, float> m_dct_pCar_to_fDistance = new Dictionary<Car, float>();

        public abstract float Length { get; }
        public abstract Vector2 GetPosition(float fDistance);
        public abstract Vector2 GetDirection(float fDistance);

        public Dictionary<Car, float> Cars
        {
            get { return m_dct_pCar_to_fDistance; }
        }

        public void AddCar(Car pCar, float fDistance)
        {
            m_dct_pCar_to_fDistance[pCar] = fDistance;
        }

        public void RemoveCar(Car pCar)
        {
            m_dct_pCar_to_fDistance.Remove(pCar);
        }

        public bool IsCarOnPath(Car pCar)
        {
            return m_dct_pCar_to_fDistance.ContainsKey(pCar);
        }
    }
}
