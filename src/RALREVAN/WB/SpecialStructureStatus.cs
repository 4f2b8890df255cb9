/*
 * Takes a one-time tally of a list of world objects by building state; the constructor computes
 * the counts and the getters read them back. Only the total count reads the stored list live, so
 * the other counts stay as they were at construction even if the list changes later.
 */
using System.Collections.Generic;

namespace RALREVAN.WB
{
    public class SpecialStructureStatus
    {
        public SpecialStructureStatus( List<WorldObject> lst_pWorldObjects )
        {
            m_lst_pWorldObjects = lst_pWorldObjects;
            // A null list leaves every count at zero and makes the total zero.
            if (m_lst_pWorldObjects != null)
            {
                foreach (WorldObject pObj in m_lst_pWorldObjects)
                {
                    // Objects that are not buildings count as fully constructed and fully
                    // restored, but never as waiting or restoring; a non-building plus a building
                    // whose IsConstructed is false gives a constructed count of 1.
                    BuildingObject pBuilding = pObj as BuildingObject;
                    if (pBuilding == null || pBuilding.IsConstructed())
                    {
                        m_iNumFullyConstructed++;
                    }

                    // The five tests are independent, so one building can add to several counts at
                    // once.
                    if (pBuilding != null && pBuilding.IsWaitingForConstructionCompletion())
                    {
                        m_iNumWaitingForConstructionCompletion++;
                    }

                    if (pBuilding == null || pBuilding.IsRestored())
                    {
                        m_iNumFullyRestored++;
                    }

                    if (pBuilding != null && pBuilding.IsRestoring())
                    {
                        m_iNumRestoring++;
                    }

                    if (pBuilding != null && pBuilding.IsWaitingForRestoreCompletion())
                    {
                        m_iNumWaitingForRestoreCompletion++;
                    }
                }
            }
        }

        public int GetNumStructuresInWorld()
        {
            return m_lst_pWorldObjects == null ? 0 : m_lst_pWorldObjects.Count;
        }

        public int GetNumStructuresFullyConstructed()
        {
            return m_iNumFullyConstructed;
        }

        public int GetNumStructuresFullyRestored()
        {
            return m_iNumFullyRestored;
        }

        public int GetNumStructuresWaitingForConstructionCompletion()
        {
            return m_iNumWaitingForConstructionCompletion;
        }

        public int GetNumStructuresRestoring()
        {
            return m_iNumRestoring;
        }

        public int GetNumStructuresWaitingForRestoreCompletion()
        {
            return m_iNumWaitingForRestoreCompletion;
        }

        private List<WorldObject> m_lst_pWorldObjects = null;
        private int m_iNumFullyConstructed;
        private int m_iNumFullyRestored;
        private int m_iNumWaitingForConstructionCompletion;
        private int m_iNumRestoring;
        private int m_iNumWaitingForRestoreCompletion;
    }
}
