using System.Collections.Generic;

using UnityEngine;

using RALREVAN.WB;

namespace RALREVAN.WB2D
{
	public class WorldObjectManager : RALREVAN.WB.WorldObjectManager
	{
        #region SINGLETON

        private static WorldObjectManager s_instance = null;

        public static WorldObjectManager Get { get { return s_instance; } }

        #endregion SINGLETON

        #region CONSTRUCTORS

        public WorldObjectManager()
        {
            s_instance = this;
        }

        ~WorldObjectManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        #endregion CONSTRUCTORS

        #region METHODS


        public override int GetDepthForPersonAtGridLocation(Vector2i vGridLocation)
        {
            int iNumSorted = m_lst_pSortedObjects.Count;
            for (int i = 0; i < iNumSorted; i++)
            {
                SortableObject pSortable = m_lst_pSortedObjects[i];
                int iCompare = CompareGridLocationToSortable(vGridLocation, pSortable);
                // Returns one depth below the first sortable whose max corner is beyond the cell
                // on both axes; -1 if no sortable covers it.
                if (iCompare == -1)
                {
                    return pSortable.MacroSortingDepth - 1;
                }
            }

            return -1;
        }

        public override Vector2i[] GetTouchDetectionListForObject(RALREVAN.WB.WorldObjectSpec pObjectSpec, RALREVAN.WB.WorldObjectArtSpec pArtSpec, RALREVAN.WB.WorldObject.Phase ePhase)
        {
            // For buildings, use gridtouch
            if (pObjectSpec is RALREVAN.WB.BuildingSpec)
            {
                return pArtSpec.GetGridTouchDetectionForPhase(ePhase);
            }
            else if (pObjectSpec is RALREVAN.WB.RoadSpec || pObjectSpec is RALREVAN.WB.BorderSpec || pObjectSpec is RALREVAN.WB.StaticWorldObjectSpec)
            {
                // No touch detection needed for these objects
                return null;
            }
            else
            {                
                return null;
            }
        }

        /// <summary>
        /// Re-sorts the sortables if needed and assigns each one its sorting depth
        /// </summary>
        public override void ResolveAllObjectDepths()
        {
            // A full re-sort runs only when it has been flagged; otherwise the existing order is
            // trusted.
            if (m_bMustReSort)
            {
                ReSortAllSortables();
                m_bMustReSort = false;
            }

            // Assign depths in sorted order, starting at the minimum world object depth
            int iNumSorted = m_lst_pSortedObjects.Count;
            int iDepth = Sorting.Get.MinWorldObjectDepth;
            for (int i = 0; i < iNumSorted; i++)
            {
                m_lst_pSortedObjects[i].MacroSortingDepth = iDepth;
                // Each object gets a band of NUM_MICRO_DEPTHS_PER_WORLD_OBJECT + 2 depths.
                // Example: with 10 micro depths, starting at 100, the depths are 100, 112, 124.
                iDepth += SpriteDepths.Get.NUM_MICRO_DEPTHS_PER_WORLD_OBJECT + 2;
            }

            EventHandler.Get.Notify_SortingChanged();
		}

        public override void AddSortableObject(SortableObject pSortableObject)
        {
            //  Use insert sort to place object in the proper part of the tree

            int iNumSorted = m_lst_pSortedObjects.Count;

            for (int i = 0; i < iNumSorted; i++)
            {
                SortableObject pSortedObject = m_lst_pSortedObjects[i];

                // Does pSortableObject own (some) grid space on pSortedObject?
                int iHierarchyComparison = CompareSortableByBounds(pSortableObject, pSortedObject);
                if (iHierarchyComparison == -1)
                {
                    // New object has lower depth value than this sortable; add it before pSortedObject
                    m_lst_pSortedObjects.Insert(i, pSortableObject);
                    // Objects after the insertion point that should come before the new one are
                    // moved ahead of it.
                    UpdateForInserted(i);
                    return;
                }
            }

            // No sortable is below this one on the hierarchy; new object has least depth
            m_lst_pSortedObjects.Add(pSortableObject);
        }

        private int CompareGridLocationToSortable(Vector2i vGridLocation, SortableObject pSortable)
        {
            Vector2i vSortableGridLocation = pSortable.GridLocation;
            Vector2i vSortableGridSize = pSortable.GetCurrentSize();

            Vector2i vSortableGridMaxCorner = vSortableGridLocation + vSortableGridSize;

            // The max corner is exclusive: a 2x2 object at (3,3) covers x and y below 5.
            if (vGridLocation.x < vSortableGridMaxCorner.x &&
                vGridLocation.y < vSortableGridMaxCorner.y)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Compare grid locations of passed world objects to determine world containment. Return -1 if [pFirst belongs above pSecond on the depth hierarchy], 0 if they don't overlap, (>)1 if [pSecond belongs above pFirst]
        /// </summary>
        /// <param name="pFirst"></param>
        /// <param name="pSecond"></param>
        /// <returns></returns>
        private int CompareSortableByBounds(SortableObject pFirst, SortableObject pSecond)
        {
            Vector2i vFirstPositionGridLocation = pFirst.GridLocation;
            Vector2i vSecondPositionGridLocation = pSecond.GridLocation;

            // Objects at the same location never order each other.
            if (Util.Math.SafeEquals(vFirstPositionGridLocation, vSecondPositionGridLocation))
            {
                return 0;
            }

            Vector2i vSecondPositionSize = pSecond.GetCurrentSize();
            Vector2i vSecondPositionMaxCornerGridLocation = vSecondPositionGridLocation + vSecondPositionSize;

            // Does the first object have a grid limit above and to the left of the second object's max grid limit? If so, first object has a lower depth value
            if (vFirstPositionGridLocation.x < vSecondPositionMaxCornerGridLocation.x &&
                vFirstPositionGridLocation.y < vSecondPositionMaxCornerGridLocation.y)
            {
                return -1;
            }

            Vector2i vFirstPositionSize = pFirst.GetCurrentSize();
            Vector2i vFirstMaxCornerGridLocation = vFirstPositionGridLocation + vFirstPositionSize;

            // Does the second object have a grid limit above and to the left of the first object's max grid limit? If so, second object has a lower depth value
            if (vSecondPositionGridLocation.x <= vFirstMaxCornerGridLocation.x &&
                vSecondPositionGridLocation.y <= vFirstMaxCornerGridLocation.y)
            {
                return 1;
            }

            // Not a hierarchy-controlling relationship; they don't overlap
            return 0;
        }

        /// <summary>
        /// This rebuilds the sort hierarchy by comparing the bounds of the sortables
        /// </summary>
        private void ReSortAllSortables()
        {
            int iCount = m_lst_pSortedObjects.Count;
            if (iCount == 0)
            {
                return;
            }

            // The old list is rebuilt by insertion into a fresh list of the same capacity.
            List<SortableObject> lst_Sorted = m_lst_pSortedObjects;
            m_lst_pSortedObjects = new List<SortableObject>(iCount);
            List<SortableObject> lst_NoResult = new List<SortableObject>();

            // Start at 1 because sort is not up here yet, just the add (instant sort)
            m_lst_pSortedObjects.Add(lst_Sorted[0]);
            int iNumSorted = 1;

            for (int i = 1; i < iCount; i++)
            {
                SortableObject pNewSortable = lst_Sorted[i];
                bool bFoundSpot = false;
                int iEffectiveBackOfHierarchy = -1;

                // Search down hierarchy
                for (int j = 0; j < iNumSorted; j++)
                {
                    int iHierarchyComparison = CompareSortableByBounds(pNewSortable, m_lst_pSortedObjects[j]);
                    if (iHierarchyComparison == -1)
                    {
                        bFoundSpot = true;

                        m_lst_pSortedObjects.Insert(j, pNewSortable);
                        UpdateForInserted(j);

                        iNumSorted++;

                        break;
                    }
                    else if (iHierarchyComparison == 1)
                    {
                        iEffectiveBackOfHierarchy = j;
                    }
                }

                if (!bFoundSpot)
                {
                    if (iEffectiveBackOfHierarchy == -1)
                    {
                        // Objects that relate to nothing sorted so far are deferred; later entries
                        // may give them a relation.
                        lst_NoResult.Add(pNewSortable);
                    }
                    else
                    {
                        if (iEffectiveBackOfHierarchy < iNumSorted - 1)
                        {
                            // With no place found ahead of any entry, the object goes just after
                            // the last entry that must come before it.
                            m_lst_pSortedObjects.Insert(iEffectiveBackOfHierarchy + 1, pNewSortable);
                            UpdateForInserted(iEffectiveBackOfHierarchy + 1);
                        }
                        else
                        {
                            m_lst_pSortedObjects.Add(pNewSortable);
                        }

                        iNumSorted++;
                    }
                }
            }

            // Try lst_NoResult, or they will be lost forever and never resortable
            int iNumNoResult = lst_NoResult.Count;
            for (int i = 0; i < iNumNoResult; i++)
            {
                SortableObject pNoResultSortable = lst_NoResult[i];
                bool bFoundSpot = false;

                for (int j = 0; j < iNumSorted; j++)
                {
                    int iHierarchyComparison = CompareSortableByBounds(pNoResultSortable, m_lst_pSortedObjects[j]);
                    if (iHierarchyComparison == -1)
                    {
                        bFoundSpot = true;

                        m_lst_pSortedObjects.Insert(j, pNoResultSortable);
                        UpdateForInserted(j);

                        break;
                    }
                }

                if (!bFoundSpot)
                {
                    // Still unrelated objects go to the end, so every object is kept in the list.
                    m_lst_pSortedObjects.Add(pNoResultSortable);
                }

                iNumSorted++;
            }

            return;
        }

        private void UpdateForInserted(int iInsertedIndex)
        {
            int iNumSorted = m_lst_pSortedObjects.Count;

            SortableObject pNewSortable = m_lst_pSortedObjects[iInsertedIndex];
            int iNumSwaps = 0;
            // Each later entry that should come before the new one is pulled forward;
            // iInsertedIndex advances so the new object stays behind the moved ones.
            for (int i = iInsertedIndex + 1; i < iNumSorted; i++)
            {
                SortableObject pSortable = m_lst_pSortedObjects[i];
                int iHierarchyComparison = CompareSortableByBounds(pSortable, pNewSortable);
                if (iHierarchyComparison == -1)
                {
                    // Pull out object from lower hierarchy...
                    m_lst_pSortedObjects.RemoveAt(i);
                    if (iNumSwaps == 0)
                    {
                        // ... to belong by the new one!
                        m_lst_pSortedObjects.Insert(iInsertedIndex, pSortable);
                    }
                    else
                    {
                        bool bFoundNewSpot = false;
                        // Earlier moved entries are checked so the pulled entries keep their order
                        // relative to each other.
                        for (int j = iInsertedIndex - iNumSwaps; j < iInsertedIndex; j++)
                        {
                            if (CompareSortableByBounds(pSortable, m_lst_pSortedObjects[j]) == -1)
                            {
                                bFoundNewSpot = true;

                                m_lst_pSortedObjects.Insert(j, pSortable);

                                break;
                            }
                        }

                        if (!bFoundNewSpot)
                        {
                            m_lst_pSortedObjects.Insert(iInsertedIndex, pSortable);
                        }
                    }

                    iInsertedIndex++;
                    iNumSwaps++;
                }
            }
        }
        #endregion METHODS
    }
}
