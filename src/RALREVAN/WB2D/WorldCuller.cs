/*
 * Shows or hides world objects, persons, cars and flying objects by whether they overlap the part
 * of the grid under the screen, and counts how many of each are in view. Initialize must receive
 * the screen size before culling runs, because the camera bounds are computed from it. While
 * culling is enabled, every Update recomputes the bounds and runs a full pass over all four
 * collections. DisableCulling stops those passes and shows world objects, persons and cars. Exempt
 * world objects are never hidden by culling, but they are shown again when they come back into
 * view.
 */
using System;
using System.Collections.Generic;
using System.IO; // filesizes
using System.IO.Compression;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.Util;
using RALREVAN.WB;

#region WorldCuller

namespace RALREVAN.WB2D
{
    //--------------------------------------------------------
    public class WorldCuller : RALREVAN.WB.WorldCuller
    {
        /// <summary>
        /// Shared instance, set by the constructor; the finalizer clears it only if it still refers
        /// to the instance being finalized.
        /// </summary>
        private static WorldCuller s_instance;
        public static WorldCuller Get { get { return s_instance; } }
        public WorldCuller() { s_instance = this; }
        ~WorldCuller() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
        //--------------------------------------------------------
        Vector2 m_vScreenSize;
        /// <summary>
        /// World objects listed here are never hidden by ApplyCulling. A duplicate add has no
        /// effect, and removing an object that is not listed does nothing.
        /// </summary>
        HashSet<WorldObject> m_set_pExemptObjects = new HashSet<WorldObject>();
        bool m_bCullingEnabled = true;
        //--------------------------------------------------------
        int m_iNumberOfWorldObjectsInView;
        /// <summary>
        /// These counters are rewritten by each ApplyCulling pass. While culling is disabled they
        /// keep the values from the last pass.
        /// </summary>
        int m_iNumberOfPersonsInView;
        int m_iNumberOfCarsInView;
        int m_iNumberOfFlyingObjectsInView;
        //--------------------------------------------------------
        // output properties
        //--------------------------------------------------------
        public int NumberOfWorldObjectsInView { get { return m_iNumberOfWorldObjectsInView; } }
        public int NumberOfPersonsInView { get { return m_iNumberOfPersonsInView; } }
        public int NumberOfCarsInView { get { return m_iNumberOfCarsInView; } }
        public int NumberOfFlyingObjectsInView { get { return m_iNumberOfFlyingObjectsInView; } }
        public bool CullingEnabled { get { return m_bCullingEnabled; } }
        //--------------------------------------------------------
        //--------------------------------------------------------
        public void Initialize(Vector2 vScreenSize)
        {
            // Screen size in the units GetPreciseGridLocationFromScreenPosition expects; its
            // corners are projected to get the visible grid bounds.
            m_vScreenSize = vScreenSize;
        }

        #region external control

        //--------------------------------------------------------
        // EnableCulling/DisableCulling control whether or not culling is processed
        // DisableCulling actually shows all objects to make sure they are visible
        //--------------------------------------------------------
        public void EnableCulling()
        {
            m_bCullingEnabled = true;

            // Runs a pass at once, so objects hidden or shown by DisableCulling are corrected
            // before the next Update.
            ApplyCulling();
        }
        public void DisableCulling()
        {
            m_bCullingEnabled = false;

            // Disabling forces these three collections visible, because no culling pass runs again
            // until EnableCulling is called.
            foreach (WorldObject pObj in WorldObjectManager.Get.AllWorldObjects)
            {
                pObj.Show();
            }
            foreach (Person pPerson in PersonManager.Get.AllPersons)
            {
                pPerson.Show();
            }
            foreach (Car pCar in CarManager.Get.AllCars)
            {
                pCar.Show();
            }
        }
        //--------------------------------------------------------
        public void AddExemptWorldObject(WorldObject pObject)
        {
            m_set_pExemptObjects.Add(pObject);
        }
        //--------------------------------------------------------
        public void RemoveExemptWorldObject(WorldObject pObject)
        {
            m_set_pExemptObjects.Remove(pObject);
        }
        //--------------------------------------------------------
        // ApplyCulling is called when updating, if culling has been enabled
        //--------------------------------------------------------
        public override void Update(float fDeltaTime)
        {
            // Each enabled frame does a full pass over every object; there is no incremental state
            // between frames.
            if (m_bCullingEnabled)
            {
                ApplyCulling();
            }
        }
        #endregion
        #region culling tools

        //--------------------------------------------------------
        public WorldCuller.GridBounds GetGridCameraBounds()
        {
            WorldCuller.GridBounds tGridBounds;

            // Each bound comes from one screen corner. Rows take the grid y of the (width, height)
            // corner as the minimum and of (0, 0) as the maximum. Columns take the grid x of (0,
            // height) as the minimum and of (width, 0) as the maximum.
            Vector2 v2MaxRowScreenPosition = WorldView.Get.GetPreciseGridLocationFromScreenPosition(m_vScreenSize);
            Vector2 v2MinRowScreenPosition = WorldView.Get.GetPreciseGridLocationFromScreenPosition(new Vector2(0, 0));
            Vector2 v2MinColumnScreenPosition = WorldView.Get.GetPreciseGridLocationFromScreenPosition(new Vector2(0, m_vScreenSize.y));
            Vector2 v2MaxColumnScreenPosition = WorldView.Get.GetPreciseGridLocationFromScreenPosition(new Vector2(m_vScreenSize.x, 0));
            // The int casts truncate toward zero, so a projected 12.7 becomes 12 and -0.5 becomes
            // 0.
            tGridBounds.MinRow = (int)v2MaxRowScreenPosition.y;
            tGridBounds.MaxRow = (int)v2MinRowScreenPosition.y;
            tGridBounds.MinColumn = (int)v2MinColumnScreenPosition.x;
            tGridBounds.MaxColumn = (int)v2MaxColumnScreenPosition.x;

            return tGridBounds;
        }
        //--------------------------------------------------------
        public bool IsObjectVisible(int iGridLocX, int iGridLocY, int iCullingGridSize, WorldCuller.GridBounds tGridBounds)
        {
            // The object covers its location plus iCullingGridSize in each axis, and it counts as
            // visible if that range overlaps the bounds, edges included. With MinRow 10, MaxRow 20
            // and size 3, y = 7 passes (7 + 3 >= 10) but y = 6 fails.
            return iGridLocY + iCullingGridSize >= tGridBounds.MinRow && iGridLocY <= tGridBounds.MaxRow &&
                        iGridLocX + iCullingGridSize >= tGridBounds.MinColumn && iGridLocX <= tGridBounds.MaxColumn;
        }
        #endregion
        #region internal details

        //--------------------------------------------------------
        // beyond this point aren't values or methods intended for use outside of this culling class
        //--------------------------------------------------------
        // structures for convenience
        //--------------------------------------------------------
        public struct GridBounds
        {
            /// <summary>
            /// Inclusive grid bounds of the camera view, filled by GetGridCameraBounds.
            /// </summary>
            public int MinRow, MaxRow, MinColumn, MaxColumn;
        };
        //--------------------------------------------------------
        void ApplyCulling()
        {
            // Without a world root there is nothing to cull; the pass ends early and the counters
            // keep their previous values.
            if (WorldView.Get.RootObject == null)
            {
                return;
            }

            m_iNumberOfWorldObjectsInView = 0;
            m_iNumberOfPersonsInView = 0;
            m_iNumberOfCarsInView = 0;
            m_iNumberOfFlyingObjectsInView = 0;

            //--------------------------------------------------------
            WorldCuller.GridBounds tGridBounds = GetGridCameraBounds();

            //--------------------------------------------------------
            // First pass, show/hide the static world objects

            List<WorldObject> pWorldObjects = WorldObjectManager.Get.AllWorldObjects;
            for (int iWO = 0, iWOCount = pWorldObjects.Count; iWO < iWOCount; iWO++)
            {
                WorldObject pWorldObject = pWorldObjects[iWO];

                // Show and Hide are called only when the state must change, so objects already in
                // the right state are left alone.
                if (IsObjectVisible(pWorldObject.GridLocation.x, pWorldObject.GridLocation.y, pWorldObject.CullingGridSize, tGridBounds))
                {
                    m_iNumberOfWorldObjectsInView++;

                    if (!pWorldObject.IsShowing)
                        pWorldObject.Show();
                }
                else
                {
                    // An exempt object out of view keeps its current state and is not counted as
                    // in view.
                    if (pWorldObject.IsShowing && !m_set_pExemptObjects.Contains(pWorldObject))
                        pWorldObject.Hide();
                }
            }

            //--------------------------------------------------------
            List<Person> pPersons = PersonManager.Get.AllPersons;
            for (int iPersons = 0, iPersonsCount = pPersons.Count; iPersons < iPersonsCount; iPersons++)
            {
                Person pItem = pPersons[iPersons];

                bool bShow = IsObjectVisible(pItem.GridLocationInt.x, pItem.GridLocationInt.y, pItem.CullingGridSize, tGridBounds);
                if (bShow)
                    m_iNumberOfPersonsInView++;

                // Persons receive the culled flag, which is true when out of view, and handle
                // showing and hiding themselves.
                pItem.HandleCulling(!bShow);
            }
            
            //--------------------------------------------------------
            List<Car> pCars = CarManager.Get.AllCars;
            for (int iCars = 0, iCarsCount = pCars.Count; iCars < iCarsCount; iCars++)
            {
                Car pItem = pCars[iCars];

                bool bShow = IsObjectVisible(pItem.CurrentLocationInt.x, pItem.CurrentLocationInt.y, pItem.CullingGridSize, tGridBounds);
                if (bShow)
                    m_iNumberOfCarsInView++;

                // Cars are switched only when their showing state differs from the computed
                // visibility.
                if (pItem.IsShowing)
                {
                    if (!bShow)
                        pItem.Hide();
                }
                else
                {
                    if (bShow)
                        pItem.Show();
                }
            }
            
            //--------------------------------------------------------
            List<FlyingObjectGroup> pFlyingObjectGroups = FlyingObjectManager.Get.FlyingObjectGroups;
            // Count is re-read on every iteration here rather than cached as in the loops above.
            for (int iFOG = 0; iFOG < pFlyingObjectGroups.Count; iFOG++)
            {
                FlyingObjectGroup pGroup = pFlyingObjectGroups[iFOG];
                List<FlyingObject> pFlyingObjects = pGroup.FlyingObjects;
                for (int i_FO = 0; i_FO < pFlyingObjects.Count; i_FO++)
                {
                    FlyingObject pFlyingObject = pFlyingObjects[i_FO];
                    // Flying objects use their float position truncated to int and the culling
                    // size from their group's spec rather than their own.
                    bool bShow = IsObjectVisible((int)pFlyingObject.Position.x, (int)pFlyingObject.Position.y, pGroup.Spec.CullingGridSize, tGridBounds);

                    if (bShow)
                        m_iNumberOfFlyingObjectsInView++;

                    // Flying objects receive the visible flag, which is true when in view, the
                    // opposite sense of the flag passed to persons.
                    pFlyingObject.HandleCulling(bShow);
                }
            }
        }
        #endregion
    }
}
#endregion
