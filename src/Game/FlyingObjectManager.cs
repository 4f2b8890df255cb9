using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;
using RALREVAN.Util;



using UnityEngine;

namespace Game
{
    /// <summary>
    /// Makes all clouds in one spawning run share a single direction and view, computed once in
    /// BeginSpawning. Other flying objects use the base behaviour.
    /// </summary>
    public class FlyingObjectManager : RALREVAN.WB2D.FlyingObjectManager
    {
		#region Fields
        private static FlyingObjectManager s_instance = null;
        /// <summary>
        /// Cloud values cached by BeginSpawning and returned for every cloud spawn.
        /// </summary>
        Vector2 m_vCloudDirection;
        float m_fCloudRotation;
        string m_strCloudAssetType;
        string m_strCloudAsset;
        bool m_bCloudFlipped;

		#endregion

		public FlyingObjectManager()
		{
			s_instance = this;
		}

		~FlyingObjectManager()
		{
			if ( ReferenceEquals( s_instance, this ) )
				s_instance = null;
		}

		static public FlyingObjectManager Get
		{
			get
			{
				return s_instance;
			}
		}


		#region Code

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void BeginSpawning()
        {
            FlyingObjectSpec cloudSpec = GetSpec( "Clouds" );
            if(cloudSpec != null)
            {
                // Calls the base version explicitly because the override below returns the cached
                // values for clouds. If no Clouds spec exists, the cached values keep whatever
                // they held before.
                m_vCloudDirection = base.GetDirectionAndViewData( cloudSpec, out m_fCloudRotation, out m_strCloudAssetType, out m_strCloudAsset, out m_bCloudFlipped );
            }
            base.BeginSpawning();
        }
        
        protected override Vector2 GetDirectionAndViewData( FlyingObjectSpec pFlyingObjectSpec, out float fDeltaRotation, out string strAssetType, out string strAsset, out bool bFlipped )
        {
            // Clouds are matched by UniqueID "Clouds", the same name BeginSpawning looks up.
            if ( pFlyingObjectSpec.UniqueID == "Clouds" )
            {
                fDeltaRotation = m_fCloudRotation;
                strAssetType = m_strCloudAssetType;
                strAsset = m_strCloudAsset;
                bFlipped = m_bCloudFlipped;
                
                return m_vCloudDirection;
            }
            else
            {
                return base.GetDirectionAndViewData( pFlyingObjectSpec, out fDeltaRotation, out strAssetType, out strAsset, out bFlipped );
            }
        }

		#endregion
    }
}
