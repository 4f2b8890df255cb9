using System.Collections.Generic;
using System;
using UnityEngine;

namespace RALREVAN.WB
{
    /// <summary>
    /// Defines the 'constructor' of a world object - fields that stay the same for all copies of such a world
    /// object.
    /// </summary>
    public class WorldObjectSpec
    {
        //////////////// Public //////////////////
        
        #region Construction

        /// <summary>
        /// Properties.
        /// </summary>
        protected WorldObjectSpec( Dictionary< string, string > properties )
        {
            // A null properties dictionary builds the border spec; every other spec reads its
            // fields from data.
            if (properties != null)
            {
                // Unique ID
                m_strUniqueWorldObjectID = Extensions_PropertiesDictionary.GetString( properties, "Unique World Object ID" );

                // Max count.
                m_iMaxCount = Extensions_PropertiesDictionary.GetInt_Optional( properties, "Max Count", 0 );
                // A negative Max Count means no limit and is stored as Int32.MaxValue; an absent
                // key gives 0, which stays as 0.
                if ( m_iMaxCount < 0 ) m_iMaxCount = Int32.MaxValue;

                { // Special structure codes.
                    m_ary_SpecialStructureCodes = Extensions_PropertiesDictionary.GetStringArray_Optional( properties, "Special Structure Codes" );
                }

                // Build cost.
                if ( properties.ContainsKey( "Build Cost" ) )
                {
                    // Without a Build Cost key the cost array stays null and
                    // GetPurchaseTransaction returns null for every instance.
                    m_ary_pPurchaseTransactions = Extensions_PropertiesDictionary.GetResourceCollectionArray( properties, "Build Cost", true );
                }

                // Appearance conditions.
                if ( properties.ContainsKey( "Conditions To Appear" ) )
                {
                    // Without this key the tree stays null; RefreshConditions then does nothing
                    // and ConditionsToAppear returns null.
                    m_pTree_ConditionsToAppear = Extensions_PropertiesDictionary.GetConditionTree( properties, "Conditions To Appear" );
                }

                // This is here rather than in the art spec because the world object always needs an update, since it could change quite a bit based on other properties changing.
                m_bNeedsUpdate = Extensions_PropertiesDictionary.GetBool_Optional( properties, "Needs Update" );

                // For objects that own borders and need their border blockers spawned.
                m_bShouldSpawnBorderObjects = Extensions_PropertiesDictionary.GetBool_Optional( properties, "Should Spawn Border Objects" );

                // Save Context
                string strSaveContext = Extensions_PropertiesDictionary.GetString_Optional( properties, "Save Context" );
                // An empty or missing Save Context falls back to the default world object context
                // rather than asking the saver to resolve an empty string.
                m_iWorldObjectSaveContext = !String.IsNullOrEmpty( strSaveContext )
                                                ? GameSaver.Get.GetGameStateContextForString( strSaveContext )
                                                : SaveGameContexts_WB.Get.WorldObjects_Default;

                // Part of the main WO spec rather than the art spec, so all art specs can reference the same person-scaling context per WO spec.
                m_strPersonScalingContext = Extensions_PropertiesDictionary.GetString_Optional( properties, "Person Scaling Context" );
            }
            else
            {
                // Border spec.
                m_strUniqueWorldObjectID = "BORDER";
                // The border spec gets an empty code array and its own art spec, so readers of
                // these members need no null check. Its build costs and appearance conditions stay
                // null, so it has no purchase cost and no conditions to refresh.
                m_ary_SpecialStructureCodes = new string[0];
                m_pDefaultArtSpec = new WorldObjectArtSpec();
            }
        }

        #endregion

        #region External Interface

        /// <summary>
        /// Accessor.
        /// </summary>
        public string UniqueWorldObjectID
        {
            get { return m_strUniqueWorldObjectID; }
        }

        /// <summary>
        /// Accessor.
        /// </summary>
        public string[] SpecialStructureCodes
        {
            get { return m_ary_SpecialStructureCodes; }
        }

        /// <summary>
        /// Accessor.
        /// </summary>
        public int MaxCount
        {
            get { return m_iMaxCount; }
        }

        /// <summary>
        /// Accessor.
        /// </summary>
        public bool NeedsUpdate
        {
            get { return m_bNeedsUpdate; }
        }

        /// <summary>
        /// Accessor.
        /// </summary>
        public bool ShouldSpawnBorderObjects
        {
            get { return m_bShouldSpawnBorderObjects; }
        }

        /// <summary>
        /// Accessor.
        /// </summary>
        public ConditionTree ConditionsToAppear
        {
            get { return m_pTree_ConditionsToAppear; }
        }

        /// <summary>
        /// Accessor.
        /// </summary>
        public WorldObjectArtSpec DefaultArtSpec
        {
            get { return m_pDefaultArtSpec; }
        }

        /// <summary>
        /// Accessor.
        /// </summary>
        public int WorldObjectSaveContext
        {
            get { return m_iWorldObjectSaveContext; }
        }

        /// <summary>
        /// Accessor.
        /// </summary>
        public string PersonScalingContext
        {
            get { return m_strPersonScalingContext; }
            // Only subclasses may change the scaling context after construction.
            protected set { m_strPersonScalingContext = value; }
        }

        /// <summary>
        /// Refresh all condition node truth values associated with this world object spec, mostly for
        /// anything that needs to be up-to-date for the InfoPanel UI.
        /// </summary>
        public virtual void RefreshConditions()
        {
            if ( m_pTree_ConditionsToAppear != null )
            {
                foreach (ConditionNode leaf in m_pTree_ConditionsToAppear.LeafNodes)
                {
                    // Each leaf is re-checked against the current requirements and its result
                    // pushed up to its ancestors, so the root reflects the latest state.
                    m_pTree_ConditionsToAppear.SetTruthValueAndPropagateToAncestors( leaf, RequirementsChecker.Get.IsRequirementMet( leaf.Condition ) );
                }
            }
        }

        /// <summary>
        /// Get the display name.
        /// </summary>
        /// <returns></returns>
        public String GetDisplayName()
        {
            string strText = Extensions_String.LocalizeKey( JSONData.Get.Tuning_WB.WorldObjectNameTextKeyPrefix + m_strUniqueWorldObjectID );
            // A null result means no localized text exists for this ID, so the raw ID is shown in
            // quotes to make the gap visible on screen.
            if ( strText == null )
            {
                strText = "\"" + m_strUniqueWorldObjectID + "\"";
            }
            else
            {
                // The <WORLDNAME> token is only replaced in localized text, never in the quoted
                // fallback.
                strText = strText.Replace( "<WORLDNAME>", IdentityManager.Get.WorldName );
            }
            return strText;
        }

        /// <summary>
        /// Set the default art spec after this element has been constructed. This is the art spec used if
        /// no more specific one (to be set later) has been selected.
        /// </summary>
        public void SetDefaultArtSpec( WorldObjectArtSpec pArtSpec )
        {
            // This may replace an art spec set in the constructor, including the one given to the
            // border spec.
            m_pDefaultArtSpec = pArtSpec;
        }
        
        /// <summary>
        /// Returns our purchase transaction for placing an object of this type.
        /// The object in question is identified by its instance index in the array
        /// of all objects of its type in the scene.
        /// </summary>
        /// <returns></returns>
        public ResourceCollection GetPurchaseTransaction( int iObjectInstance )
        {
            // Sanity.
            if ( m_ary_pPurchaseTransactions == null || m_ary_pPurchaseTransactions.Length == 0 ) return null;

            // We'll either use the transaction associated with the index in the array,
            // or the last one in the array.
            int iClampInstance = Math.Min( m_ary_pPurchaseTransactions.Length - 1, iObjectInstance );
            // Indexes past the end of the cost list reuse the last entry, so with three build
            // costs the fourth, fifth and later copies all cost what the third does. A negative
            // instance index is not clamped here.
            return m_ary_pPurchaseTransactions[ iClampInstance ];
        }

        /// <summary>
        /// Gets the purchase transaction for the next natural instance of this object to be placed.
        /// </summary>
        /// <returns></returns>
        public ResourceCollection GetNextPurchaseTransaction()
        {
            // The count of objects already placed with this ID is the zero-based index of the next
            // copy: with two placed, the cost at index 2 is used.
            int iObjectInstance =
                WorldObjectOrganizer.Get.GetWorldObjectsWithID( UniqueWorldObjectID ).Count;
            return GetPurchaseTransaction( iObjectInstance );
        }
        #endregion

        //////////////// Protected //////////////////

        #region Private Members

        #region Data
        string m_strUniqueWorldObjectID;
        string[] m_ary_SpecialStructureCodes;
        int m_iMaxCount;
        bool m_bNeedsUpdate;
        bool m_bShouldSpawnBorderObjects;
        ConditionTree m_pTree_ConditionsToAppear;
        ResourceCollection[] m_ary_pPurchaseTransactions;
        WorldObjectArtSpec m_pDefaultArtSpec;
        int m_iWorldObjectSaveContext;
        string m_strPersonScalingContext;
        #endregion

        #endregion
    }
}
