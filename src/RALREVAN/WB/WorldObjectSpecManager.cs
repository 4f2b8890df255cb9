/*
 * Holds the catalogue of specs that world objects are built from: art specs, building specs, road
 * specs and static object specs, plus a production structure id to world object id map. Initialize
 * loads art, building and static specs in one run-loop task during scene startup. Road specs are
 * added one at a time through AddRoadSpecForProperties. Lookups scan the lists in insertion order
 * and return the first match, or null. Condition refreshes are passed on to the specs only while
 * the refresh flag is on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RALREVAN.Util;

namespace RALREVAN.WB
{
    public class WorldObjectSpecManager : GameComponent
    {
        #region variables

        /// <summary>
        /// Assigned by every constructor call; the finalizer clears it only if it still points at
        /// the instance being finalized.
        /// </summary>
        protected static WorldObjectSpecManager s_instance;
        /// <summary>
        /// Starts false, so Notify_ConditionChanged does nothing until EnableRefreshConditions is
        /// called.
        /// </summary>
        bool m_bEnableRefreshConditionsToAppear = false;

        List<BuildingSpec> m_lst_pBuildingSpecs = new List<BuildingSpec>();        
        List<RoadSpec> m_lst_pRoadSpecs = new List<RoadSpec>();
        List<StaticWorldObjectSpec> m_lst_pStaticWorldObjSpecs = new List<StaticWorldObjectSpec>();

        List<WorldObjectArtSpec> m_lst_pWorldObjArtSpecs = new List<WorldObjectArtSpec>();
        /// <summary>
        /// Each production structure id maps to a list that can hold the same world object id more
        /// than once.
        /// </summary>
        Dictionary<string, List<string>> m_dct_strProductionStructureID_to_lst_strWorldObjectsIDs = new Dictionary<string, List<string>>();
        #endregion

        #region construct/destruct
        public WorldObjectSpecManager()
            : base()
        {
            s_instance = this;
        }

        static WorldObjectSpecManager() { }

        public static WorldObjectSpecManager Get
        {
            get
            {
                return s_instance;
            }
        }

        ~WorldObjectSpecManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        #endregion        

        /// <summary>
        /// Loads only when the building table has a "Default" entry; the static object table is
        /// then indexed by "Default" directly and must contain that key, or the task throws
        /// KeyNotFoundException.
        /// </summary>
        public virtual IEnumerator Initialize(Dictionary<string, List<Dictionary<string, string>>> dct_lst_Buildings,
                                              Dictionary<string, List<Dictionary<string, string>>> dct_lst_StaticObjects,
                                              RunLoop pSceneStartupThread)
        {

            if (dct_lst_Buildings != null && dct_lst_Buildings.ContainsKey("Default"))
            {
                // The structures asset is parsed from its raw bytes, then unloaded, then one frame
                // is yielded before any spec is built.
                TextAsset pStructureFile = AssetBundles.AssetBundleManager.LoadAsset("structures", "structures") as TextAsset;

                Proto.Structure.MergedStructureData rptd_Specs = Proto.Structure.MergedStructureData.Parser.ParseFrom(pStructureFile.bytes);
                Resources.UnloadAsset(pStructureFile);
                yield return null;

                int iNumSpecs = rptd_Specs.Specs.Count;
                string strArtConfigName;

                // All spec construction runs inside a single task, in this order: art specs first,
                // then building specs via WorldObjectFactory, then static object specs.
                RunLoop.Task pTask = new RunLoop.SingleRunTask(() =>
                {
                    for (int i = 0; i < iNumSpecs; i++)
                    {
                        Proto.Structure.SpecData pProtoSpec = rptd_Specs.Specs[i];
                        strArtConfigName = pProtoSpec.SpecName;
                        WorldObjectArtSpec pArtSpec = new WorldObjectArtSpec(pProtoSpec.SpecData_, strArtConfigName);
                        m_lst_pWorldObjArtSpecs.Add(pArtSpec);
                    }

                    foreach (Dictionary<string, string> properties in dct_lst_Buildings["Default"])
                    {
                        BuildingSpec pSpec = WorldObjectFactory.Get.CreateBuildingSpec(properties);
                        m_lst_pBuildingSpecs.Add(pSpec);
                    }

                    foreach (Dictionary<string, string> properties in dct_lst_StaticObjects["Default"])
                    {
                        StaticWorldObjectSpec pSpec = new StaticWorldObjectSpec(properties);
                        m_lst_pStaticWorldObjSpecs.Add(pSpec);
                    }
                });

                // The task is started as a separate coroutine; Initialize does not wait for it, so
                // its enumerator ends after this call returns.
                RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pSceneStartupThread.RunTaskCoroutine(pTask, true), string.Empty));
            }
        }

        /*************************************************************************************************************************/
        public int GetNumBuildingSpecs()
        {
            return m_lst_pBuildingSpecs.Count;
        }

        /*************************************************************************************************************************/
        public BuildingSpec GetBuildingSpec(string strUniqueWorldObjectID)
        {
            // First match in insertion order wins if two building specs share an id.
            for (int i = 0, iCount = m_lst_pBuildingSpecs.Count; i < iCount; ++i)
            {
                BuildingSpec pSpec = m_lst_pBuildingSpecs[i];

                if (pSpec.UniqueWorldObjectID == strUniqueWorldObjectID)
                {
                    return pSpec;
                }
            }

            return null;
        }

        /*************************************************************************************************************************/
        public BuildingSpec GetBuildingSpec(int iIndex)
        {
            // An out-of-range index, including a negative one, gives null instead of an exception.
            if (0 <= iIndex && iIndex < m_lst_pBuildingSpecs.Count)
            {
                return m_lst_pBuildingSpecs[iIndex];
            }

            return null;
        }

        /*************************************************************************************************************************/
        public void AddRoadSpecForProperties(Dictionary<string, string> properties, bool bFlipped)
        {
           RoadSpec pNewSpec = new RoadSpec(properties, bFlipped);
           m_lst_pRoadSpecs.Add(pNewSpec);
        }

        /*************************************************************************************************************************/
        public int GetNumRoadSpecs()
        {
            return m_lst_pRoadSpecs.Count;
        }

        /*************************************************************************************************************************/
        public RoadSpec GetRoadSpec(string strUniqueWorldObjectID)
        {
            for (int i = 0, iCount = m_lst_pRoadSpecs.Count; i < iCount; ++i)
            {
                RoadSpec pSpec = m_lst_pRoadSpecs[i];

                if (pSpec.UniqueWorldObjectID == strUniqueWorldObjectID)
                {
                    return pSpec;
                }
            }

            return null;
        }

        /*************************************************************************************************************************/
        public RoadSpec GetRoadSpec(int iIndex)
        {
            if (0 <= iIndex && iIndex < m_lst_pRoadSpecs.Count)
            {
                return m_lst_pRoadSpecs[iIndex];
            }

            return null;
        }

        /*************************************************************************************************************************/
        public RoadSpec GetRoadSpec_NONE_ForRoadPrefix(string strRoadPrefix)
        {
            // Builds the id as the prefix plus "_NONE", for example "R1" becomes "R1_NONE", then
            // looks it up with the id-based GetRoadSpec.
            return GetRoadSpec(RALREVAN.Util.Text.GetSharedStringBuilder().Append(strRoadPrefix).Append("_NONE").ToString());
        }

        /*************************************************************************************************************************/
        public RoadSpec GetRoadSpec_ForPrefixAndSuffix(string strRoadPrefix, string strRoadSuffix)
        {
            foreach (RoadSpec pSpec in m_lst_pRoadSpecs)
            {
                // Both prefix and suffix must match; the first road spec that matches is returned.
                if (pSpec.UniqueWorldObjectID_Prefix == strRoadPrefix && pSpec.UniqueWorldObjectID_Suffix == strRoadSuffix)
                {
                    return pSpec;
                }
            }

            return null;
        }

        /*************************************************************************************************************************/
        public int GetRoadSize()
        {
            // Taken from the first road spec's default art size along x; with no road specs,
            // GetRoadSpec(0) is null and this throws NullReferenceException.
            return GetRoadSpec(0).DefaultArtSpec.Size.x;
        }

        /*************************************************************************************************************************/
        public WorldObjectSpec GetWorldObjectSpec(string strUniqueWorldObjectID)
        {
            // Searches building specs, then road specs, then static specs, so an id used in more
            // than one list resolves to the earliest of these.
            WorldObjectSpec pBuildingSpec = GetBuildingSpec(strUniqueWorldObjectID);

            if (pBuildingSpec != null)
            {
                return pBuildingSpec;
            }

            WorldObjectSpec pRoadSpec = GetRoadSpec(strUniqueWorldObjectID);

            if (pRoadSpec != null)
            {
                return pRoadSpec;
            }

            for (int i = 0, iCount = m_lst_pStaticWorldObjSpecs.Count; i < iCount; ++i)
            {
                WorldObjectSpec pSpec = m_lst_pStaticWorldObjSpecs[i];

                if (pSpec.UniqueWorldObjectID == strUniqueWorldObjectID)
                {
                    return pSpec;
                }
            }

            return null;
        }        
        #region notifications for refreshing build conditions
        /*************************************************************************************************************************/
        public void EnableRefreshConditions()
        {
            m_bEnableRefreshConditionsToAppear = true;
        }

        /*************************************************************************************************************************/
        public void DisableRefreshConditionsToAppear()
        {
            m_bEnableRefreshConditionsToAppear = false;
        }

        /*************************************************************************************************************************/
        public void RefreshConditions()
        {
            // Refreshes building, road and static specs in that order; art specs are not
            // refreshed.
            int iMax = m_lst_pBuildingSpecs.Count;

            for (int i = 0; i < iMax; ++i)
            {
                m_lst_pBuildingSpecs[i].RefreshConditions();
            }

            iMax = m_lst_pRoadSpecs.Count;

            for (int i = 0; i < iMax; ++i)
            {
                m_lst_pRoadSpecs[i].RefreshConditions();
            }

            iMax = m_lst_pStaticWorldObjSpecs.Count;

            for (int i = 0; i < iMax; ++i)
            {
                m_lst_pStaticWorldObjSpecs[i].RefreshConditions();
            }
        }

        /*************************************************************************************************************************/
        public void Notify_ConditionChanged()
        {
            // Called whenever a condition changes, but it triggers a full refresh of every spec
            // only while the flag is set.
            if (m_bEnableRefreshConditionsToAppear)
            {
                RefreshConditions();
            }
        }
        #endregion


        #region WorldObjectArt
        /*************************************************************************************************************************/
        public WorldObjectArtSpec GetArtSpecWithConfigName(string strArtConfigName)
        {
            // Linear scan by ArtConfigName, which comes from the SpecName of each parsed structure
            // entry.
            for (int i = 0; i < m_lst_pWorldObjArtSpecs.Count; ++i)
            {
                WorldObjectArtSpec pSpec = m_lst_pWorldObjArtSpecs[i];

                if (pSpec.ArtConfigName == strArtConfigName)
                {
                    return pSpec;
                }
            }

            return null;
        }
        #endregion

        /*************************************************************************************************************************/
        public void AddProductionStructureWorldObjectID(string strProductionStructureID, string strUniqueWorldObjectID)
        {
            // The list is created on first use of a production structure id, and later ids are
            // appended without a duplicate check.
            m_dct_strProductionStructureID_to_lst_strWorldObjectsIDs.TryGetValueOrInsertAndReturnNew(strProductionStructureID).Add(strUniqueWorldObjectID);
        }

        /*************************************************************************************************************************/
        public List<string> GetWorldObjectIDsForProductionStructureID(string strProductionStructureID)
        {
            // Returns the default (null) for an unknown production structure id, not an empty
            // list.
            return m_dct_strProductionStructureID_to_lst_strWorldObjectsIDs.TryGetValueOrReturnDefault(strProductionStructureID);
        }
    }
}
