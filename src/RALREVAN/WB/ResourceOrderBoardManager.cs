/*
 * Keeps one ResourceOrderBoard per context string, ticks every board each frame, stores the boards
 * in restore-code messages and reads them back, and finds and removes orders that need resources
 * above the user's level. Boards enter the dictionary through CreateOrderBoard or
 * ReadFromRestoreCode, and DestroyResourceOrderBoards empties it. The output of
 * GetInvalidResourceOrders is meant to be passed to HandleInvalidResourceOrders. Other code
 * reaches the manager through the static Get.
 */
using System.Collections.Generic;
using Google.Protobuf;

namespace RALREVAN.WB
{
	// This is a component of the global game object.
	public class ResourceOrderBoardManager : GameComponent
	{
		/// <summary>
		/// Holds the most recently constructed manager, and is null before any is built.
		/// </summary>
		private static ResourceOrderBoardManager	s_instance;

		public static ResourceOrderBoardManager		Get						{ get { return s_instance; } }

		// Private

		Dictionary<string, ResourceOrderBoard>		m_dct_strOrderBoardContext_to_pResourceOrderBoard = new Dictionary<string, ResourceOrderBoard>();

		public ResourceOrderBoardManager()
		{
			s_instance = this;
		}

		~ResourceOrderBoardManager()
		{
			// The reference check stops an older instance's finalizer from clearing the reference
			// to a newer one.
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		//////////////////////////////////////////////////////////////////////////
		// Overrides
		//////////////////////////////////////////////////////////////////////////

		public override void Update( float fDeltaTime )
		{
			base.Update( fDeltaTime );

			// Boards must not be added to or removed from the dictionary during a board's Update,
			// because changing a Dictionary while enumerating it throws.
			foreach( ResourceOrderBoard pResourceOrderBoard in m_dct_strOrderBoardContext_to_pResourceOrderBoard.Values )
			{
				pResourceOrderBoard.Update( fDeltaTime );
			}
		}

		//////////////////////////////////////////////////////////////////////////
		// Methods
		//////////////////////////////////////////////////////////////////////////

		public void CreateOrderBoard( string strOrderBoardContext, int iNumInitialOrders )
		{
			// Create the order board.
			var pResourceOrderBoard = new ResourceOrderBoard( strOrderBoardContext );
			pResourceOrderBoard.AppendNewOrders( iNumInitialOrders );
			// Add throws on a context that is already present, after the new board's orders have
			// been generated and before any save is requested.
			m_dct_strOrderBoardContext_to_pResourceOrderBoard.Add( strOrderBoardContext, pResourceOrderBoard );

			// Make sure we save.
			GameSaver.Get.RequestSave( SaveGameContexts_WB.Get.ResourceOrders );
		}

		//////////////////////////////////////////////////////////////////////////

		public void WriteToRestoreCode( IMessage pMessage, int iMode )
		{
			// In Lean mode ResourceOrderBoardManagerData on the message is left exactly as it was.
			if( iMode == (int)RestoreCodeMode.Lean )
			{
				return;
			}

			// Restore codes use lean mode for nothing here, so neither writing nor reading touches
			// the board data in that mode.
			ResourceOrdersContextData	pResourceOrdersContextData = pMessage as ResourceOrdersContextData;
			var							pResourceOrderBoardManager_WorldBuilderData = new ResourceOrderBoardManager_WorldBuilderData();
			foreach( var KVP in m_dct_strOrderBoardContext_to_pResourceOrderBoard )
			{
				// Keys and boards go into two parallel lists at the same index, and
				// ReadFromRestoreCode pairs them back up by that index.
				pResourceOrderBoardManager_WorldBuilderData.KeyOrderBoardContexts.Add( KVP.Key );
				pResourceOrderBoardManager_WorldBuilderData.ValueOrderBoards.Add( KVP.Value.WriteData(iMode) );
			}
			// pMessage must be a ResourceOrdersContextData, because otherwise the `as` cast yields
			// null and this line throws.
			pResourceOrdersContextData.ResourceOrderBoardManagerData = pResourceOrderBoardManager_WorldBuilderData.ToByteString();
		}

		//////////////////////////////////////////////////////////////////////////

		public void ReadFromRestoreCode( IMessage pMessage, int iMode )
		{
			if( iMode == (int)RestoreCodeMode.Lean )
			{
				return;
			}

			ResourceOrdersContextData	pResourceOrdersContextData = pMessage as ResourceOrdersContextData;
			var							pResourceOrderBoardManager_WorldBuilderData = new ResourceOrderBoardManager_WorldBuilderData();
			// MergeFrom parses the bytes that WriteToRestoreCode stored as a ByteString.
			pResourceOrderBoardManager_WorldBuilderData.MergeFrom( pResourceOrdersContextData.ResourceOrderBoardManagerData );
			for( int i = 0; i < pResourceOrderBoardManager_WorldBuilderData.KeyOrderBoardContexts.Count; i++ )
			{
				// Add throws if a context is already loaded, so the dictionary should be empty
				// before reading, for example after DestroyResourceOrderBoards.
				m_dct_strOrderBoardContext_to_pResourceOrderBoard.Add( pResourceOrderBoardManager_WorldBuilderData.KeyOrderBoardContexts[i], new ResourceOrderBoard(iMode, pResourceOrderBoardManager_WorldBuilderData.ValueOrderBoards[i] ) );
			}
		}

		//////////////////////////////////////////////////////////////////////////

		public ResourceOrderBoard GetOrderBoard( string strOrderBoardContext )
		{
			return m_dct_strOrderBoardContext_to_pResourceOrderBoard.TryGetValueOrReturnDefault( strOrderBoardContext );
		}

		//////////////////////////////////////////////////////////////////////////

		public void DestroyResourceOrderBoards()
		{
			m_dct_strOrderBoardContext_to_pResourceOrderBoard.Clear();
		}

		/// <summary>
		/// Get all order boards, will return an empty list if there are none.
		/// </summary>
		public List<ResourceOrderBoard> GetAllOrderBoards()
		{
			// Returns a new list, so callers can change it without affecting the manager, but the
			// boards in it are the live objects.
			return new List<ResourceOrderBoard>( m_dct_strOrderBoardContext_to_pResourceOrderBoard.Values );
		}

		//////////////////////////////////////////////////////////////////////////

		public Dictionary<ResourceOrderBoard, List<int>> GetInvalidResourceOrders( int iUserLevel )
		{
			// Lazy initialize.
			Dictionary<ResourceOrderBoard, List<int>> dct_pBoard_to_lst_iInvalidOrderIndices = null;
			// Returns null rather than an empty dictionary when no order is invalid, so callers
			// must check for null before passing the result on. Example: user level 3, and order 1
			// of a board costs a resource with ItemLevel 5, so the result is {board: [1]}.
			foreach( var pair in m_dct_strOrderBoardContext_to_pResourceOrderBoard )
			{
				if( pair.Value == null ) continue;
				int iNumOrders = pair.Value.GetNumOrders();
				for( int i = 0; i < iNumOrders; i++ )
				{
					ResourceOrder pResourceOrder = pair.Value.GetOrder( i );
					if( pResourceOrder == null ) continue;
					if( pResourceOrder.ResourceCost == null ) continue;
					foreach( var strID in pResourceOrder.ResourceCost.GetResourceCodes() )
					{
						if( ResourceSpecManager.Get.GetResourceSpec( strID ).ItemLevel > iUserLevel )
						{
							// Lazy initialize.
							if( dct_pBoard_to_lst_iInvalidOrderIndices == null ) dct_pBoard_to_lst_iInvalidOrderIndices = new Dictionary<ResourceOrderBoard, List<int>>();
							List<int> lst_iInvalidOrderIndices = dct_pBoard_to_lst_iInvalidOrderIndices.TryGetValueOrInsertAndReturnNew( pair.Value );
							lst_iInvalidOrderIndices.Add( i );
							// Stops at the first resource above the level, so each order index is
							// listed at most once per board.
							break;
						}
					}
				}
			}
			return dct_pBoard_to_lst_iInvalidOrderIndices;
		}

		//////////////////////////////////////////////////////////////////////////

		public void HandleInvalidResourceOrders( Dictionary<ResourceOrderBoard, List<int>> dct, int iUserLevel )
		{
			foreach( var pair in dct )
			{
				foreach( var iOrderIndex in pair.Value )
				{
					// For each index, in list order, the order is first trashed and then its trash
					// is hurried.
					pair.Key.TrashOrder( iOrderIndex, iUserLevel );
					pair.Key.HurryTrashOrder( iOrderIndex );
				}
			}
		}
	} // class ResourceOrderBoardManager
} // namespace RALREVAN.WB
