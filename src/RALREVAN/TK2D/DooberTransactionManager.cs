/*
 * Creates, tracks and tears down DooberTransaction objects through one instance reached via Get. A
 * caller fills a DooberTransactionCreationSpec and passes it to CreateDooberTransaction,
 * optionally with fading and completion delegates and their argument arrays. It gets back a
 * transaction that is already listed and has begun its visual sequence. UnloadDooberTransaction
 * only takes a transaction off the list, while Shutdown destroys every listed transaction and
 * empties the list. GetGridLocationAndHeightForMarker is a virtual hook that yields a zero offset
 * and zero height here.
 */
using System.Collections.Generic;

using UnityEngine;

namespace RALREVAN.TK2D
{
	public class DooberTransactionManager : GameComponent
	{
		#region CONSTRUCTORS
		/// <summary>
		/// Each construction overwrites s_instance, so Get returns the most recently constructed
		/// manager.
		/// </summary>
		public DooberTransactionManager() : base() { s_instance = this; }
		static DooberTransactionManager() { }
		/// <summary>
		/// The finalizer clears Get only while Get still refers to this instance.
		/// </summary>
		~DooberTransactionManager() { if( object.ReferenceEquals( s_instance, this ) ) s_instance = null; }
		#endregion

		#region STATIC
		static DooberTransactionManager s_instance;
		public static DooberTransactionManager Get { get { return s_instance; } }

		/// <summary>
		/// A value type: CreateDooberTransaction receives a copy, so setting its properties
		/// afterwards has no effect on a transaction already created.
		/// </summary>
		public struct DooberTransactionCreationSpec
		{
			#region FIELDS
			// Fields
			ResourceCollection m_pResources;
			Vector2 m_vCurrentPosition;
			float m_fDelayBetweenDoobers;
			DooberTransaction.DooberPositionType m_ePositionType;
			string m_strMarkerType;
			string m_strMarkerGround;
			string m_strDooberContext;
			#endregion
			
			public DooberTransactionCreationSpec( ResourceCollection pCollection, 
												  Vector2 vPosition, 
												  float fDelayBetweenDoobers, 
												  string strMarkerType, 
												  string strMarkerGround, 
												  string strDooberContext,
												  DooberTransaction.DooberPositionType ePositionType )
			{
				m_pResources = pCollection;
				m_vCurrentPosition = vPosition;
				m_fDelayBetweenDoobers = fDelayBetweenDoobers;
				m_strMarkerType = strMarkerType;
				m_strMarkerGround = strMarkerGround;
				m_strDooberContext = strDooberContext;
				m_ePositionType = ePositionType;
			}

			#region NESTED CLASSES
			#endregion

			#region MANIPULATORS
			#endregion
			
			#region PROPERTIES
			public ResourceCollection Resources { get { return m_pResources; } set { m_pResources = value; } }
			public string DooberContext { get { return m_strDooberContext; } set { m_strDooberContext = value; } }
			public string MarkerGround { get { return m_strMarkerGround; } set { m_strMarkerGround = value; } }
			public string MarkerType { get { return m_strMarkerType; } set { m_strMarkerType = value; } }
			public Vector2 CurrentPosition { get { return m_vCurrentPosition; } set { m_vCurrentPosition = value; } }
			public float DelayBetweenDoobers { get { return m_fDelayBetweenDoobers; } set { m_fDelayBetweenDoobers = value; } }
			public DooberTransaction.DooberPositionType PositionType { get { return m_ePositionType; } set { m_ePositionType = value; } }
			#endregion
		}
		#endregion

		// Fields
		List<DooberTransaction> m_lst_pDooberTransactions = new List<DooberTransaction>();

		#region NESTED CLASSES
		#endregion

		#region MANIPULATORS
		public DooberTransaction CreateDooberTransaction( DooberTransactionCreationSpec pSpec,
														  DooberTransaction.CurrentDooberFadingAction del_DooberFadingAction = null,
														  object[] pDooberFadingParams = null,
														  DooberTransaction.TransactionCompleted del_TransactionCompleteAction = null,
														  object[] pTransactionCompleteParams = null )
		{
			// The argument order differs from the spec's constructor: DooberContext comes before
			// MarkerType and MarkerGround here.
			DooberTransaction pNewTransaction = new DooberTransaction( pSpec.Resources, 
																	   pSpec.CurrentPosition, 
																	   pSpec.DooberContext,
																	   pSpec.MarkerType,
																	   pSpec.MarkerGround,
																	   pSpec.DelayBetweenDoobers, 
																	   pSpec.PositionType,
																	   del_DooberFadingAction,
																	   pDooberFadingParams,
																	   del_TransactionCompleteAction,
																	   pTransactionCompleteParams );
			// Listing happens before BeginVisualTransaction, so the transaction is already
			// tracked, and reachable by Shutdown or UnloadDooberTransaction, while its visuals
			// start.
			m_lst_pDooberTransactions.Add( pNewTransaction );

			pNewTransaction.BeginVisualTransaction();

			return pNewTransaction;
		}
		public void UnloadDooberTransaction( DooberTransaction pDooberTransaction )
		{
			// Only removes the list entry and does not destroy the transaction; an unlisted or
			// null argument is ignored because List.Remove just returns false.
			m_lst_pDooberTransactions.Remove( pDooberTransaction );
		}

		public virtual void GetGridLocationAndHeightForMarker( Vector2 vCurrentPosition, string strMarkerType, string strMarkerGround, out Vector2 vGroundOffset, out float fStart_GridHeight )
		{
			// Base behaviour sets both outputs to zero; a subclass can override this to supply a
			// marker's ground offset and starting grid height.
			vGroundOffset = Vector2.zero;
			fStart_GridHeight = 0;
		}

		public virtual void Shutdown()
		{
			// Destroy all transactions
			List<DooberTransaction> pCloneList = new List<DooberTransaction>( m_lst_pDooberTransactions );
			
			// Iterates a copy so that a Destroy which calls UnloadDooberTransaction does not
			// modify the list being enumerated, which would throw InvalidOperationException.
			foreach( DooberTransaction pDooberTransaction in pCloneList )
			{
				pDooberTransaction.Destroy();
			}
			
			// Clears whatever remains, including entries that Destroy did not remove.
			m_lst_pDooberTransactions.Clear();
		}
		#endregion
	}
}
