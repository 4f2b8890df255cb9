/*
 * Keeps an on/off flag for each structure grabber category listed in the world editor tuning, and
 * keeps the grabber display on buildings in step with it. Initialize must run first: it fills the
 * map that the other methods read, and before that call the map is null. ToggleCategory flips one
 * flag and toggles the grabber on every building in that category. HideAll hides every grabber and
 * clears every flag. The two query methods only read the map. The instance registers itself as the
 * shared instance when constructed.
 */
using System.Collections.Generic;
using System.IO; // filesizes
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.Util;
using RALREVAN.WB;

#region StructureGrabber

namespace RALREVAN.WB2D
{
    //--------------------------------------------------------
    public class StructureGrabber : GameComponent
    {
        /// <summary>
        /// Shared instance, set by the constructor; the finalizer clears it only if it still points
        /// at the instance being finalized, so the most recently constructed instance stays
        /// reachable.
        /// </summary>
        private static StructureGrabber s_instance;
        public static StructureGrabber Get { get { return s_instance; } }
        public StructureGrabber() { s_instance = this; }
        ~StructureGrabber() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
        //--------------------------------------------------------
        Dictionary<int, bool> m_dct_iCategory_to_bGrabbable;
        //--------------------------------------------------------
        public void Initialize()
        {
            // Rebuilt on each call, so calling Initialize again resets every category to off; a
            // category listed twice in the tuning makes Add throw.
            m_dct_iCategory_to_bGrabbable = new Dictionary<int, bool>(ValueComparers.s_IntCompare);

            for (int i = 0, len = JSONData.Get.Tuning_WB.WorldEditor.StructureGrabberCategories.Count; i < len; i++)
            {
                // Every configured category starts off; only these keys exist, so the indexer
                // reads below throw KeyNotFoundException for any other category.
                m_dct_iCategory_to_bGrabbable.Add(JSONData.Get.Tuning_WB.WorldEditor.StructureGrabberCategories[i], false);
            }
        }
        //--------------------------------------------------------
        public void ToggleCategory(int iCategory)
        {
            // Reading through the indexer requires iCategory to have been registered in
            // Initialize; an unknown category throws before any building is touched.
            m_dct_iCategory_to_bGrabbable[iCategory] = !m_dct_iCategory_to_bGrabbable[iCategory];

            // ToggleShowGrabber flips each view's state rather than setting it from the flag, so
            // views stay in step only while every change goes through this class; each building's
            // view is expected to be a BuildingView_2D.
            foreach (BuildingObject building in WorldObjectOrganizer.Get.Buildings)
            {
                if (building.Spec.StructureGrabberCategory == iCategory)
                    (building.BaseView as BuildingView_2D).ToggleShowGrabber();
            }
        }
        //--------------------------------------------------------
        public void HideAll()
        {
            // Views are hidden first and the flags cleared afterwards, so the flags end up all
            // false even for categories whose buildings were already hidden.
            foreach (BuildingObject building in WorldObjectOrganizer.Get.Buildings)
            {
                 (building.BaseView as BuildingView_2D).HideGrabber();
            }

            for (int i = 0, len = JSONData.Get.Tuning_WB.WorldEditor.StructureGrabberCategories.Count; i < len; i++)
            {
                m_dct_iCategory_to_bGrabbable[JSONData.Get.Tuning_WB.WorldEditor.StructureGrabberCategories[i]] = false;
            }
        }
        //--------------------------------------------------------
        public bool IsCategoryOn(int iCategory)
        {
            // Throws KeyNotFoundException for a category that Initialize did not register.
            return m_dct_iCategory_to_bGrabbable[iCategory];
        }
        //--------------------------------------------------------
        public bool AnyCategoryOn()
        {
            // Returns false when no categories are configured; otherwise stops at the first
            // category that is on.
            foreach (var kvPairCategory in m_dct_iCategory_to_bGrabbable)
            {
                if (kvPairCategory.Value)
                    return true;
            }

            return false;
        }
    }
}

#endregion
