/*
 * Rejects text that contains a listed word, checking whole space-separated words only. The list is
 * built from the "Default" table of CSV rows, so Initialize must run before PassesProfanityCheck;
 * Shutdown empties it.
 */
using System.Collections.Generic;
using RALREVAN.Util;

namespace RALREVAN
{
	public class ProfanityFilter : GameComponent
	{
		private static ProfanityFilter s_instance = null;

		public ProfanityFilter()
		{
			s_instance = this;
		}

		~ProfanityFilter()
		{
			if( object.ReferenceEquals( s_instance, this ) )
				s_instance = null;
		}

		public static ProfanityFilter Get
		{
			get { return s_instance; }
		}

		/// <summary>
		/// Null until Initialize; entries are matched exactly as stored against lowercased words.
		/// </summary>
		private HashSet<string> m_set_strProfanityWords;

		/// <summary>
		/// Each row contributes its "Profanity Words" column; without a "Default" table the set is
		/// empty and every text passes.
		/// </summary>
		public void Initialize( Dictionary<string, List<Dictionary<string, string>>> csvProperties )
		{
			m_set_strProfanityWords = new HashSet<string>( );
			if( csvProperties.ContainsKey( "Default" ) ) {
				foreach( var dictionary in csvProperties[ "Default" ] ) {
					m_set_strProfanityWords.Add( dictionary[ "Profanity Words" ] );
				}
			}
		}


		/// <summary>
		/// Checks the lowercased text twice: first the words as typed, then again after removing
		/// every character that is not an ASCII letter, digit or space, so "B-a-d!" is checked as
		/// "bad". Only spaces separate words, and a listed word inside a longer word does not
		/// match.
		/// </summary>
		public bool PassesProfanityCheck( string strText )
		{
			var lowerCase = strText.ToLower( );

			var split = lowerCase.Split( new []{ ' ' }, System.StringSplitOptions.RemoveEmptyEntries );
			for( int i = 0; i < split.Length; ++i ) {
				if( m_set_strProfanityWords.Contains( split[ i ] ) ) {
					return false;
				}
			}

			var removeNonalphanumeric = System.Text.RegularExpressions.Regex.Replace( lowerCase, "[^a-zA-Z0-9 ]", string.Empty );
			split = removeNonalphanumeric.Split( new []{ ' ' }, System.StringSplitOptions.RemoveEmptyEntries );
			for( int i = 0; i < split.Length; ++i ) {
				if( m_set_strProfanityWords.Contains( split[ i ] ) ) {
					return false;
				}
			}

			return true;
		}

		public void Shutdown()
		{
			if( m_set_strProfanityWords != null )
				m_set_strProfanityWords.Clear( );
		}

	}
}
