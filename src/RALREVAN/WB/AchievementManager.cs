/*
 * Keeps one runtime Achievement per achievement spec, reports newly completed steps to the Google
 * Play games service, and saves and restores achievement progress. Initialize must run after
 * AchievementSpecManager is initialized, because it copies that manager's spec list into an
 * ordered list and an id-keyed dictionary. Update then walks the list each frame and records, per
 * id, how many steps it has already reported. The restore code pairs each achievement's data with
 * its id.
 */
namespace RALREVAN.WB
{
	using System.Collections.Generic;

	using Google.Protobuf;

	public class AchievementManager : GameComponent
	{
		// This is the pubilc accessor for the singleton
		public static AchievementManager Get { get { return s_instance; } }
		
		// make sure static cannot be called directly
		static AchievementManager() { }
		
		~AchievementManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
		
		// Construction / Destruction
		public AchievementManager()
		{
			s_instance = this;
		}
		
		// accessors for all achievements
		public List<Achievement> AllAchievements
		{ get { return m_lst_Achievements; } }

		/*
		 * Call on Startup
		 */
		public void Initialize()
		{
			foreach( var pRef in AchievementSpecManager.Get.AllAchievementSpecs )
			{
				Achievement pAchievement = new Achievement(pRef);
				m_lst_Achievements.Add( pAchievement );
				// Dictionary.Add throws on a repeated id, so duplicate spec ids or a second
				// Initialize call fail here, after the list has already gained the entry.
				m_dct_strUniqueAchievementID_to_pAchievement.Add(pRef.UniqueAchievementId, pAchievement);
			}
		}
		
		public override void Update( float fDeltaTime )
		{
			//If there is game center and we've earned a bunch of piecies of an achievement award them.
			bool IsGameCenterAwardsLoggedIn = SocialServiceManager.Get.IsServiceLoggedIn(RALREVAN.Social.SocialServiceType.GooglePlay);
			// Nothing is reported or recorded while signed out, so steps earned offline are sent
			// on the first frame after sign-in.
			if( IsGameCenterAwardsLoggedIn )
			{
				var sb = Util.Text.GetSharedStringBuilder();
				for( int ii = 0; ii < m_lst_Achievements.Count; ii++ )
				{
					var pAchievement = m_lst_Achievements[ii];
					int numStepsDone = pAchievement.GetNumStepsCompleted();
				
					if ( pAchievement.Spec.IsGameCenterAchievement && numStepsDone > 0 )
					{
						string UniqueAchievementId = pAchievement.Spec.UniqueAchievementId;
						// The first time an id is seen, every step from 1 to the current count is
						// sent; later frames send only the steps above the recorded count.
						if ( false == m_dct_strUniqueAchievementID_to_iAwarded.ContainsKey( UniqueAchievementId ) )
						{
							for (int step = 1; step <= numStepsDone; step++ )
							{
								// Builds prefix + id + "_" + step, and the shared builder is
								// cleared right after so the next AppendFormat starts empty.
								string achievementKey = sb.AppendFormat("{0}{1}_{2}", BuildSettings.Get.AchievementPrefix, UniqueAchievementId, step).ToString();
								Util.Text.Clear(sb);

								// The built key is swapped for the mapped service id; a step with
								// no mapping gives null and is skipped, yet still counts as
								// reported.
								achievementKey = JSONData.Get.Achievements.ConstructedAchievements.TryGetValueOrReturnDefault(achievementKey);

								if ( null != achievementKey )
								{
									SocialServiceManager.Get.GetSocialGamesService().UpdateAchievement( achievementKey, 100.0f );
								}
							}
							m_dct_strUniqueAchievementID_to_iAwarded.Add( UniqueAchievementId, numStepsDone );
						}
						else
						{
							int Awarded = m_dct_strUniqueAchievementID_to_iAwarded[UniqueAchievementId];
							// Example: 2 recorded and 4 completed sends steps 3 and 4 and stores
							// 4; a count at or below the recorded one sends nothing and keeps the
							// record.
							if ( numStepsDone > Awarded )
							{
								for (int step = Awarded+1; step <= numStepsDone; step++ )
								{
									string achievementKey = sb.AppendFormat("{0}{1}_{2}", BuildSettings.Get.AchievementPrefix, UniqueAchievementId, step).ToString();
									Util.Text.Clear(sb);

									achievementKey = JSONData.Get.Achievements.ConstructedAchievements.TryGetValueOrReturnDefault(achievementKey);

									if ( null != achievementKey )
									{
										SocialServiceManager.Get.GetSocialGamesService().UpdateAchievement( achievementKey, 100.0f );
									}
								}
								
								m_dct_strUniqueAchievementID_to_iAwarded[UniqueAchievementId] = numStepsDone; 
							}
						}
					}
				}
			}
		}
		
		#region Save Data Overrides
		public void WriteToRestoreCode( Google.Protobuf.IMessage pMessage, int iMode )
		{
            if (iMode == (int)RestoreCodeMode.Lean)
                return;

            // pMessage must be a MiscContextData; any other type leaves pContext null and the
            // final assignment throws.
            MiscContextData pContext = pMessage as MiscContextData;

            // Need to write out the achievements also...
            var message = new AchievementManager_WorldBuilderData();
			
			// Keys and values are appended in matching order, so index ii in both lists belongs to
			// the same achievement.
			for( int ii = 0; ii < m_lst_Achievements.Count; ii++ )
			{
                message.AchievementsKeys.Add(m_lst_Achievements[ii].Spec.UniqueAchievementId);
				message.AchievementsValues.Add( m_lst_Achievements[ii].WriteData(iMode) );
			}

            pContext.AchievementManagerData = message.ToByteString();
		}
		
		public void ReadFromRestoreCode( Google.Protobuf.IMessage pMessage, int iMode )
		{
            if (iMode == (int)RestoreCodeMode.Lean)
                return;
			
            MiscContextData pContext = (pMessage as MiscContextData);

            var pData = new AchievementManager_WorldBuilderData();
            pData.MergeFrom(pContext.AchievementManagerData);

            // Data carrying obsolete entries is read by position; otherwise it is read by id,
            // where an id missing from the dictionary throws KeyNotFoundException.
            if( pData.ObsoleteAchievements.Count > 0 )
            {
                ReadFromRestoreCode_Obsolete(pData, iMode);
            }
            else
            {
                for (int ii = 0; ii < pData.AchievementsKeys.Count; ii++)
                {
                    string strUniqueAchievementId = pData.AchievementsKeys[ii];
                    m_dct_strUniqueAchievementID_to_pAchievement[strUniqueAchievementId].ReadData(iMode, pData.AchievementsValues[ii]);
                }
            }
		}
		#endregion

		public int GetNumAchievements()
		{
			return m_lst_Achievements.Count;
		}
		
		public Achievement GetAchievement( int index )
		{
			return m_lst_Achievements[index];
		}
		
		public Achievement GetAchievement( AchievementSpec spec )
		{
			return m_dct_strUniqueAchievementID_to_pAchievement[ spec.UniqueAchievementId ];
		}
		
		public bool HasPendingCompletedAchievements()
		{
			for(int ii = 0; ii < m_lst_Achievements.Count; ii++ )
			{
				Achievement pAchievement = m_lst_Achievements[ii];
				if( pAchievement.IsCollectible() == true )
					return true;
			}
			return false;
		}
		
		private void ReadFromRestoreCode_Obsolete( AchievementManager_WorldBuilderData pData, int iMode )
		{
            for (int ii = 0; ii < pData.ObsoleteAchievements.Count; ii++)
            {
                // Entry ii goes to the achievement at list position ii, so this depends on spec
                // order matching the saved order; more saved entries than achievements throws.
                m_lst_Achievements[ii].ReadData(iMode, pData.ObsoleteAchievements[ii]);
            }
		}
		
		private List<Achievement> m_lst_Achievements = new List<Achievement>();
		private Dictionary<string, Achievement> m_dct_strUniqueAchievementID_to_pAchievement = new Dictionary<string, Achievement>();
		/// <summary>
		/// Highest step count already sent to the games service, per id; WriteToRestoreCode does
		/// not save it, so a new instance resends from step 1.
		/// </summary>
		private Dictionary<string, int> m_dct_strUniqueAchievementID_to_iAwarded = new Dictionary<string, int>();

		// static variables
		private static AchievementManager s_instance;
	}
}
