/*
 * Reads a road's settings from a property dictionary into fields at construction and exposes them
 * read-only; the flip flag comes from the caller rather than from the properties. Connection
 * directions are answered by substring tests on the part of the unique world object ID that
 * follows the configured prefix.
 */
using RALREVAN.Util;
using System.Collections.Generic;

namespace RALREVAN.WB
{
    public class RoadSpec : WorldObjectSpec
    {
        public RoadSpec( Dictionary<string, string> properties, bool bFlipped ) : base( properties )
        {
            SetDefaultArtSpec( new WorldObjectArtSpec( properties ) );

            m_strUniqueWorldObjectID_Prefix = properties.GetString( "Unique World Object ID Prefix" );
            m_strMaterial = properties.GetString( "Material" );
            m_bShouldSpawnCrosswalks = properties.GetBool( "Should Spawn Crosswalks" );
            m_iLevelUnlocked = properties.GetInt( "Level Unlocked" );
            m_pPurchaseCost = properties.GetResourceCollection( "Purchase Cost", true );
            m_bFlipped = bFlipped;
        }

        public string UniqueWorldObjectID_Prefix => m_strUniqueWorldObjectID_Prefix;

        /// <summary>
        /// Cuts off as many leading characters as the prefix has, without comparing them to it; an
        /// ID shorter than the prefix makes Substring throw.
        /// </summary>
        public string UniqueWorldObjectID_Suffix => UniqueWorldObjectID.Substring( m_strUniqueWorldObjectID_Prefix.Length );

        public string Material => m_strMaterial;

        public bool ShouldSpawnCrosswalks => m_bShouldSpawnCrosswalks;

        public int LevelUnlocked => m_iLevelUnlocked;

        public ResourceCollection PurchaseCost => m_pPurchaseCost;

        public bool Flipped => m_bFlipped;

        public bool HasConnectionDirection( string strDirection )
        {
            // A suffix containing "NONE" reports no direction at all; otherwise any occurrence of
            // strDirection anywhere in the suffix counts as a connection.
            return !UniqueWorldObjectID_Suffix.Contains( "NONE" ) && UniqueWorldObjectID_Suffix.Contains( strDirection );
        }

        private string m_strUniqueWorldObjectID_Prefix;

        private string m_strMaterial;
        private bool m_bShouldSpawnCrosswalks;

        private int m_iLevelUnlocked;

        private ResourceCollection m_pPurchaseCost;
        private bool m_bFlipped;
    }
}
