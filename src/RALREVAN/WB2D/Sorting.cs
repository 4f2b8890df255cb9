/*
 * Holds two depth settings for sorting world objects, set by Initialize and exposed read-only
 * through a process-wide instance.
 */
using UnityEngine;


namespace RALREVAN.WB2D
{
	public class Sorting : GameComponent
	{
		private static Sorting		s_instance;

		private int					m_iMinWorldObjectDepth;
		private int					m_iNumMicroDepthsPerWorldObject;


		public Sorting()
		{
			s_instance = this;
		}
		public static Sorting	Get				{ get { return s_instance; } }
		~Sorting()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}


		public int				MinWorldObjectDepth				{ get { return m_iMinWorldObjectDepth; } }
		public int				NumMicroDepthsPerWorldObject	{ get { return m_iNumMicroDepthsPerWorldObject; } }


		/// <summary>
		/// Until this is called, both getters return 0.
		/// </summary>
		public void		Initialize( int iMinWorldObjectDepth, int iNumMicroDepthsPerWorldObject )
		{
			m_iMinWorldObjectDepth = iMinWorldObjectDepth;
			m_iNumMicroDepthsPerWorldObject = iNumMicroDepthsPerWorldObject;
		}
	}
}
