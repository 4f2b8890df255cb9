/*
 * Builds the achievement specs from parsed data tables, keeping them in load order and indexed by
 * unique id; AchievementManager.Initialize reads the ordered list, so this Initialize has to run
 * first.
 */
namespace RALREVAN.WB
{
	using System.Collections.Generic;
	using UnityEngine;

	public class AchievementSpecManager : GameComponent
	{
		// This is the pubilc accessor for the singleton
		public static AchievementSpecManager Get { get { return s_instance; } }
		
		// make sure static cannot be called directly
		static AchievementSpecManager() { }
		
		~AchievementSpecManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
		
		// Construction / Destruction
		public AchievementSpecManager()
		{
			s_instance = this;
		}

		// accessors for all achievements
		public List<AchievementSpec> AllAchievementSpecs
		{ get { return m_lst_pAchievementSpecs; } }

		/*
		 * Call on Startup
		 */
		public virtual void Initialize( Dictionary<string, List<Dictionary<string, string>>> dct_lst_Achievements )
		{
			// Only the "Default" entry is read; a null table or one without that entry leaves both
			// collections empty.
			if (dct_lst_Achievements == null) { return; }

			if( dct_lst_Achievements.ContainsKey( "Default" ) )
			{
				List< Dictionary<string, string> > achievementsSpec = dct_lst_Achievements["Default"];
				foreach( var pRef in achievementsSpec )
				{
					AchievementSpec pAchievementSpec = new AchievementSpec(pRef);
					m_lst_pAchievementSpecs.Add( pAchievementSpec );
					// Each row becomes one spec; Dictionary.Add throws on a repeated id, after the
					// row has already been added to the list.
					m_dct_strUniqueAchievementID_to_pAchievementSpecs.Add(pAchievementSpec.UniqueAchievementId, pAchievementSpec);
				}
			}
		}
		
		public int GetNumAchievementSpecs()
		{
			return m_lst_pAchievementSpecs.Count;
		}
		
        public AchievementSpec GetAchievementSpec(string strUniqueAchievementID)
		{
            AchievementSpec pSpec;
            // Unlike AchievementManager.GetAchievement, an unknown id returns null here instead of
            // throwing.
            if (m_dct_strUniqueAchievementID_to_pAchievementSpecs.TryGetValue(strUniqueAchievementID, out pSpec))
                return pSpec;

			return null;
		}
		
		private List<AchievementSpec> m_lst_pAchievementSpecs = new List<AchievementSpec>();
		private Dictionary<string, AchievementSpec> m_dct_strUniqueAchievementID_to_pAchievementSpecs = new Dictionary<string, AchievementSpec>();

		// static variables
		private static AchievementSpecManager s_instance;
	}
}
