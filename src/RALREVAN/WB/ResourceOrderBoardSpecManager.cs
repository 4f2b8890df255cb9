/*
 * Builds one ResourceOrderBoardSpec per board context from the "Default" sheet, and looks specs up
 * by context. Each row that names a context starts a new spec, and rows without a context after it
 * are passed to that spec's ParseRow.
 */
using System.Collections.Generic;

namespace RALREVAN.WB
{
	public class ResourceOrderBoardSpecManager : GameComponent
	{
		private static ResourceOrderBoardSpecManager	s_instance;

		public static ResourceOrderBoardSpecManager		Get						{ get { return s_instance; } }

		// Private

		Dictionary<string, ResourceOrderBoardSpec>		m_dct_strOrderBoardContext_to_pOrderBoardSpec = new Dictionary<string, ResourceOrderBoardSpec>();

		public ResourceOrderBoardSpecManager()
		{
			// Constructing another instance replaces the one returned by Get.
			s_instance = this;
		}

		~ResourceOrderBoardSpecManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		//////////////////////////////////////////////////////////////////////////

		public virtual void Initialize( Dictionary<string, List<Dictionary<string, string>>> dct_lst_ResourceOrderBoards )
		{
			// A null input or a missing "Default" sheet leaves the spec dictionary empty.
			if( dct_lst_ResourceOrderBoards == null ) return;
			if( dct_lst_ResourceOrderBoards.ContainsKey( "Default" ) )
			{
				ResourceOrderBoardSpec pOrderBoardSpec = null;
				foreach( Dictionary<string,string> Properties in dct_lst_ResourceOrderBoards[ "Default" ] )
				{
					string strOrderContext = Properties.GetString_Optional( "Resource Order Board Context" );
					if( !string.IsNullOrEmpty( strOrderContext ) )
					{
						pOrderBoardSpec = new ResourceOrderBoardSpec( Properties );
						// The key is the spec's own OrderBoardContext, and a repeated context
						// throws on Add.
						m_dct_strOrderBoardContext_to_pOrderBoardSpec.Add( pOrderBoardSpec.OrderBoardContext, pOrderBoardSpec );
					}
					else if( pOrderBoardSpec != null )
					{
						// This needs a context row earlier in the sheet; detail rows that come
						// before any context row are skipped.
						pOrderBoardSpec.ParseRow( Properties );
					}
				}
			}
		}

		//////////////////////////////////////////////////////////////////////////

		public ResourceOrderBoardSpec GetOrderBoardSpec( string strOrderBoardContext )
		{
			return m_dct_strOrderBoardContext_to_pOrderBoardSpec.TryGetValueOrReturnDefault( strOrderBoardContext );
		}
	} // class ResourceOrderBoardSpecManager
} // namespace RALREVAN.WB
