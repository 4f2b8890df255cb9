/*
 * Loads surface specs from the "Default" group into a list, whose positions serve as compact type
 * numbers, and a dictionary keyed by spec ID. Lookups work by ID or by position, and
 * GetSurfaceIndex converts an ID to a position.
 */
using UnityEngine;
using System.Collections.Generic;


namespace RALREVAN.WB
{
    public class WorldSurfaceSpecManager : GameComponent
    {
        public WorldSurfaceSpecManager()
        {
            s_instance = this;
        }

        public static WorldSurfaceSpecManager Get
        {
            get
            {
                return s_instance;
            }
        }

        ~WorldSurfaceSpecManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public void Initialize(
            Dictionary<string, List<Dictionary<string, string>>> dct_lst_Surfaces)
        {
            // A null argument leaves the manager with no specs.
            if (dct_lst_Surfaces == null)
            {
                return;
            }

            // Only the "Default" key is read; any other keys are ignored.
            if (dct_lst_Surfaces.ContainsKey("Default"))
            {
                foreach (Dictionary<string, string> dct_Surface in dct_lst_Surfaces["Default"])
                {
                    WorldSurfaceSpec pSpec = new WorldSurfaceSpec(dct_Surface);

                    m_lst_SurfaceSpecs.Add(pSpec);
                    // Dictionary.Add throws ArgumentException for a duplicate ID, and by then the
                    // spec has already been appended to the list.
                    m_dct_SurfaceSpecs.Add(pSpec.ID, pSpec);
                }
            }
        }

        public int GetNumSurfacesSpecs()
        {
            return m_lst_SurfaceSpecs.Count;
        }

        public WorldSurfaceSpec GetSurfaceSpec(string strID)
        {
            WorldSurfaceSpec pSpec = null;

            if (m_dct_SurfaceSpecs.TryGetValue(strID, out pSpec))
            {
                return pSpec;
            }

            return null;
        }

        /// <summary>
        /// Returns null for any index outside the list, including -1.
        /// </summary>
        public WorldSurfaceSpec GetSurfaceSpec(int iIndex)
        {
            if ((0 <= iIndex) && (iIndex < m_lst_SurfaceSpecs.Count))
            {
                return m_lst_SurfaceSpecs[iIndex];
            }

            return null;
        }

        public int GetSurfaceIndex(string strID)
        {
            WorldSurfaceSpec pSurfaceSpec = GetSurfaceSpec(strID);

            // Matches by reference. For an unknown ID, pSurfaceSpec is null, no list entry equals
            // it, and the result is -1.
            return m_lst_SurfaceSpecs.FindIndex(x => x == pSurfaceSpec);
        }

        private static WorldSurfaceSpecManager s_instance;

        private List<WorldSurfaceSpec> m_lst_SurfaceSpecs = new List<WorldSurfaceSpec>();

        private Dictionary<string, WorldSurfaceSpec> m_dct_SurfaceSpecs =
            new Dictionary<string, WorldSurfaceSpec>();
    }
}
