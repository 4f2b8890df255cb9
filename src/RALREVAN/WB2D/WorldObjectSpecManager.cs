/*
 * Adds a Spine magnification label to spec loading for 2D builds. Initialize reads the buildings'
 * V2 x magnification from tuning data, casts it to an int (2.7 becomes 2) and adds "x", which
 * gives "2x". It stores this for SpineSet, then runs the base Initialize as a tracked coroutine
 * and waits for it to finish. SpineSet is empty until Initialize has started. The latest
 * constructed instance is the one Get returns.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace RALREVAN.WB2D
{
	public class WorldObjectSpecManager : RALREVAN.WB.WorldObjectSpecManager
	{
        #region SINGLETON

        private static WorldObjectSpecManager  s_instance = null;

        public static WorldObjectSpecManager Get  { get { return s_instance; } }

        #endregion SINGLETON

        #region FIELDS

        private string  m_strSpineSet;

        /// <summary>
        /// Spine magnification suffix used for building art
        /// </summary>
        public string SpineSet { get { return m_strSpineSet; } }

        #endregion FIELDS

        #region CONSTRUCTORS

        public WorldObjectSpecManager()
        {
            s_instance = this;
        }

        ~WorldObjectSpecManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        #endregion CONSTRUCTORS		

        #region METHODS

        public override IEnumerator Initialize(Dictionary<string, List<Dictionary<string, string>>> dct_lst_Buildings, Dictionary<string, List<Dictionary<string, string>>> dct_lst_StaticObjects, RunLoop pSceneStartupThread)
        {
            // The label is set before the base initialization runs, so anything that
            // initialization reads from SpineSet already sees the value.
            m_strSpineSet = ((int)JSONData.Get.Tuning_WB2D.SpineMagnifications.Buildings.V2.x).ToString() + "x";
            
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(base.Initialize(dct_lst_Buildings, dct_lst_StaticObjects, pSceneStartupThread), string.Empty));
        }
        #endregion METHODS
    }
}
