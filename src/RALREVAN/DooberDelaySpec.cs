/*
 * Holds the timing for releasing a group of doobers, read from a property dictionary: a delay
 * before the first one, a gap between later ones, and an optional list of categories.
 */
using System.Collections.Generic;

namespace RALREVAN
{
	public class DooberDelaySpec
	{
		private float m_fFirstDooberDelay;
		private float m_fDelayBetweenDoobers;

		private List<string> m_lst_strSplitDelayCategories;


		public DooberDelaySpec( Dictionary<string, string> properties )
		{
			m_fFirstDooberDelay					= properties.GetFloat_Optional( "First Doober Delay" );
			m_fDelayBetweenDoobers				= properties.GetFloat_Optional( "Delay Between Doobers" );

			// SplitDelayCategories stays null when this getter returns null, so callers must test
			// for null, not for an empty list. An empty array yields an empty list.
			string[] lst_strCategories			= properties.GetStringArray_Optional( "Separately Split Categories" );
			if( lst_strCategories != null )
			{
				m_lst_strSplitDelayCategories		= new List<string>( lst_strCategories.Length );

				for( int i=0; i<lst_strCategories.Length; ++i )
				{
					m_lst_strSplitDelayCategories.Add( lst_strCategories[i] );
				}
			}
		}

		public float											FirstDooberDelay							{ get { return m_fFirstDooberDelay; } }
		public float											DelayBetweenDoobers							{ get { return m_fDelayBetweenDoobers; } }
		public List<string>										SplitDelayCategories						{ get { return m_lst_strSplitDelayCategories; } }
	}
}
