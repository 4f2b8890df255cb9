using UnityEngine;
using System.Collections.Generic;
using Google.Protobuf;
using RALREVAN;

namespace RALREVAN.WB
{
	/// <summary>
	/// Immutable settings for one interactive decoration, read from spec properties. Every key is
	/// required.
	/// </summary>
	public class InteractiveDecorationSpec 
	{	
        /// <summary>
        /// Base constructor.
        /// </summary>
        /// <param name="properties">Dictionary of properties from a spec defined in a combined static/remote data file read.</param>
        public InteractiveDecorationSpec(Dictionary<string, string> properties)
        {
            m_strUniqueID = properties.GetString("Interactive Decoration ID");
            m_iMaxFulfillmentSlots = properties.GetInt("Max Fulfillment Slots");
            m_strResource = properties.GetString("Required Resource");
            // Text times are turned into whole seconds here and for Called People Idle Time, so
            // both accessors return seconds.
            m_iActivityTime = properties.GetSecondsFromTimeText("Activity Time");
            m_strKey_NeedsPerson = properties.GetString("Need Person Key");
            m_strAsset_NeedsResource = properties.GetString("Need Resource Asset");
            m_strAsset_RewardReady = properties.GetString("Reward Ready Asset");
            m_strActiveDecalSuffix = properties.GetString("Active Decal Suffix");
            m_strResourceDecalSuffix = properties.GetString("Resource Decal Suffix");
            m_iCalledPeopleIdleTime = properties.GetSecondsFromTimeText("Called People Idle Time");
        }

        #region Accessors

        public string UniqueID { get { return m_strUniqueID; } }
        public string Resource { get { return m_strResource; } }
        public int MaxFulfillmentSlots { get { return m_iMaxFulfillmentSlots; } }
        public int ActivityTime { get { return m_iActivityTime; } }
        public string Key_NeedsPerson { get { return m_strKey_NeedsPerson; } }
        public string Asset_NeedsResource { get { return m_strAsset_NeedsResource; } }
        public string Asset_RewardReady { get { return m_strAsset_RewardReady; } }
        
        /// <summary>
        /// If specified, all decorations with matching UniqueID._____ but different suffixes
        /// receive visibility swaps based on whether the center decoration has at least ONE
        /// person working on a job. This is the visible-when-active suffix.
        /// </summary>
        public string ActiveDecalSuffix { get { return m_strActiveDecalSuffix; } }

        /// <summary>
        /// If specified, all decorations with matching UniqueID._____ but different suffixes
        /// receive visibility swaps based on whether the center decoration has at least ONE
        /// person working on a job. This is the visible-for-resource suffix.
        /// </summary>
        public string ResourceDecalSuffix { get { return m_strResourceDecalSuffix; } }
        /// <summary>
        /// The time, in seconds, that called people keep their activated animation when the
        /// decoration is not touched.
        /// </summary>
        public int CalledPeopleIdleTime { get { return m_iCalledPeopleIdleTime; } }
        
        #endregion
        
        #region Public Methods
        
        /// <summary>
        /// Gets a resource collection from a given collection ID. If the target collection ID
        /// does not exist, we return null.
        /// </summary>
        public ResourceCollection GetActivityReward(string strPersonId)
        {
            // Rewards are looked up per person, not per decoration, in the collection named
            // "InteractiveDecoration_ActivityReward_" followed by the person ID. For example,
            // person "baker" reads "InteractiveDecoration_ActivityReward_baker".
            return EconomyManager.Get.GetResourceCollection(
                $"InteractiveDecoration_ActivityReward_{strPersonId}");
        }

        #endregion
        // private members
        
        /// <summary>
        /// The unique ID of this interactive decoration.
        /// </summary>
        private string m_strUniqueID;

        /// <summary>
        /// The resource required by this interactive decoration.
        /// </summary>
        private string m_strResource;

        /// <summary>
        /// The maximum number of people that can be interacting with this deco at a time.
        /// </summary>
        private int m_iMaxFulfillmentSlots;

        /// <summary>
        /// How long this interactive decoration takes to build up its reward.
        /// </summary>
        private int m_iActivityTime;

        /// <summary>
        /// Key found in the static text for the particular person type.
        /// </summary>
        private string m_strKey_NeedsPerson;

        /// <summary>
        /// The specific emoji asset to display when this person is waiting for a particular resource.
        /// </summary>
        private string m_strAsset_NeedsResource;

        /// <summary>
        /// The specific emoji asset to display when a reward is ready.
        /// </summary>
        private string m_strAsset_RewardReady;

        /// <summary>
        /// If specified, all decorations with matching UniqueID._____ but different suffixes
        /// receive visibility swaps based on whether the center decoration has at least ONE
        /// person working on a job. This is the visible-when-active suffix.
        /// </summary>
        private string m_strActiveDecalSuffix;

        /// <summary>
        /// If specified, all decorations with matching UniqueID._____ but different suffixes
        /// receive visibility swaps based on whether the center decoration has at least ONE
        /// person working on a job. This is the visible-for-resource suffix.
        /// </summary>
        private string m_strResourceDecalSuffix;

        /// <summary>
        /// How long the people should remain at their activated animation if the user
        /// does not touch this interactive decoration.
        /// </summary>
        private int m_iCalledPeopleIdleTime;
    }
}
