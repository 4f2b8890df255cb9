/*
 * Base for a friend returned by a social service: subclasses fill the name, service and service id
 * in their constructors, and the server-side UserID is attached later through its setter. Equality
 * and hashing use only that UserID.
 */
using UnityEngine;
using static RALREVAN.ServerCommunication;

namespace RALREVAN.Social
{
    public abstract class SocialServiceFriend
    {
        // ==================================================================================================================================
        // VARIABLES
        // ==================================================================================================================================

        // Handcrafted vars
        protected string m_strName;
        protected SocialServiceType m_eServiceEnum;
        protected string m_strServiceId;
        /// <summary>
        /// Unlike the protected fields, this is set only through the UserID property.
        /// </summary>
        private UserId m_pUserId;           /// Given by server.


        // ==================================================================================================================================
        // FIELD ACCESSORS
        // ==================================================================================================================================
        public string Name { get { return m_strName; } }
        public string ServiceId { get { return m_strServiceId; } }
        public UserId UserID { get { return m_pUserId; } set { m_pUserId = value; } }
        public SocialServiceType Service { get { return m_eServiceEnum; } }


        /// <summary>
        /// Hashes the same field that Equals compares, so friends can be used as keys in hash-based
        /// collections.
        /// </summary>
        public override int GetHashCode()
        {
            return m_pUserId.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            SocialServiceFriend pOther = obj as SocialServiceFriend;
            // Two friends are equal when their UserIDs match, even if their names, services or
            // service ids differ.
            return pOther != null && m_pUserId.Equals(pOther.UserID);
        }
    }
}
