/*
 * Holds an inspector-edited list that pairs each material with a color profile name. It is
 * reachable anywhere through a static instance that Awake sets and OnDestroy clears, so only the
 * last awakened instance is returned. Nothing here searches the list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RALREVAN.WB2D
{
    public class SpineMaterials : BaseBehaviour
    {
        #region Internal Data Types
        /// <summary>
        /// Serializable so Unity shows and saves the entries in the inspector list.
        /// </summary>
        [System.Serializable]
        public class MaterialAndColorProfile
        {
            public Material Material;
            public string ColorProfile;
        }
        #endregion // Internal Data Types

        #region Internal Data
        private static SpineMaterials s_instance = null;
        #endregion // Internal Data

        #region Public Interface
        public List<MaterialAndColorProfile> Materials;

        public static SpineMaterials Get { get { return s_instance; } }

        protected void Awake()
	    {
            s_instance = this;
        }

	    protected void OnDestroy()
	    {
            s_instance = null;
        }
	    #endregion // Public Interface

    }
}
