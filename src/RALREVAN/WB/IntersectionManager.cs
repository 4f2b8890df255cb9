/*
 * Holds intersections in a list and updates each of them once per frame; other code adds and
 * removes them.
 */
using System.Collections.Generic;

namespace RALREVAN.WB
{
    public class IntersectionManager : GameComponent
    {
        private static IntersectionManager s_instance;
        private List<Intersection> m_lst_pIntersections = new List<Intersection>();
        public int NumIntersections { get { return m_lst_pIntersections.Count; } }
        public IntersectionManager() { s_instance = this; }
        public static IntersectionManager Get { get { return s_instance; } }
        ~IntersectionManager() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
        /// <summary>
        /// There is no duplicate check, so an intersection added twice is updated twice per frame.
        /// </summary>
        public void AddIntersection(Intersection pIntersection)
        {
            m_lst_pIntersections.Add(pIntersection);
        }
        /// <summary>
        /// Removes only the first matching entry; an intersection that is not in the list is
        /// ignored.
        /// </summary>
        public void RemoveIntersection(Intersection pInterseciton)
        {
            m_lst_pIntersections.Remove(pInterseciton);
        }
        /// <summary>
        /// The count is captured once before the loop: with 3 intersections, adding a fourth during
        /// the loop leaves iClampedCount at 3, so the new one is first updated next frame.
        /// </summary>
        public override void Update(float fDeltaTime)
        {
            // Number of intersections may change each update
            for (int i = 0, iClampedCount = m_lst_pIntersections.Count; i < iClampedCount; i++)
            {
                m_lst_pIntersections[i].Update(fDeltaTime);
            }
        }
    }
}
