/*
 * Runs a set of updateable elements on each tick and drops any element whose Update returns false.
 * AddElement ignores null, and the HashSet keeps a duplicate only once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN
{
    public class Updater<T> where T : IUpdateable
    {
        public Updater()
        {

        }

        public void AddElement(T element)
        {
            if (element == null)
            {
                return;
            }

            m_set_pElements.Add(element);
        }

        public void RemoveElement(T element)
        {
            m_set_pElements.Remove(element);
        }

        public void Update(float fDeltaTime)
        {
            // Removals are gathered here and applied after the loop, because changing a HashSet
            // while enumerating it throws InvalidOperationException.
            HashSet<T> set_Removals = new HashSet<T>();
            foreach (T updateableElement in m_set_pElements)
            {
                if (!updateableElement.Update(fDeltaTime))
                {
                    set_Removals.Add(updateableElement);
                }
            }

            foreach (T updateableElement in set_Removals)
            {
                m_set_pElements.Remove(updateableElement);
            }
        }

        private HashSet<T> m_set_pElements = new HashSet<T>();
    }
}
