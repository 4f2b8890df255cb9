/*
 * Holds one resource order: a cost collection, a reward collection, the index of whoever requested
 * it, two time moments and four progress flags. An order is built either directly from values or
 * from a ResourceOrder_WorldBuilderData record. WriteData and ReadData copy every field to and
 * from that record, so a saved order round-trips. Each setter and Notify_ method changes state and
 * then asks GameSaver for a save under the ResourceOrders context, so callers do not request one
 * themselves.
 */
using RALREVAN;

namespace RALREVAN.WB
{
	// ************
	public class ResourceOrder
	{
		// Members ***************************
		ResourceCollection	m_pResourceCost;
		ResourceCollection	m_pResourceReward;
		int					m_iOrderRequesterIndex		=	-1;
		int					m_iMomentAvailable			=	0;
		int					m_iMomentFillable			=	0;
		bool				m_bDeparting				=	false;
		bool				m_bArriving					=	false;
		bool				m_bReadyToFill				=	false;
		bool				m_bCollected				=	false;

		// Accessors *************************
		public ResourceCollection		ResourceCost			{	get{ return m_pResourceCost; }			}
		public ResourceCollection		ResourceReward			{	get{ return m_pResourceReward; }		}
		public int						OrderRequesterIndex		{	get{ return m_iOrderRequesterIndex; }	}
		public int						MomentAvailable			{	get{ return m_iMomentAvailable; }		}
		public int						MomentFillable			{	get{ return m_iMomentFillable; }		}

		public bool						IsDeparting				{	get{ return m_bDeparting; }				}
		public bool						IsArriving				{	get{ return m_bArriving; }				}
		public bool						IsReadyToFill			{	get{ return m_bReadyToFill; }			}
		public bool						IsCollected				{	get{ return m_bCollected; }				}

		// Static ***************************
		
		// ************
		public ResourceOrder( ResourceCollection pResourceCost, ResourceCollection pResourceReward, int iOrderRequesterIndex, int iMomentAvailable = 0, int iMomentFillable = 0, bool bDeparting = false, bool bArriving = false, bool bCollected = false )
		{
			m_pResourceCost				=	pResourceCost;
			m_pResourceReward			=	pResourceReward;
			m_iOrderRequesterIndex		=	iOrderRequesterIndex;

			m_iMomentAvailable			=	iMomentAvailable;
			m_iMomentFillable			=	iMomentFillable;

			m_bDeparting				=	bDeparting;
			m_bArriving					=	bArriving;
			m_bCollected				=	bCollected;
			// Readiness is derived once, here, from the clock: a fillable moment that has already
			// been reached gives true. SetMomentFillable later changes the moment without
			// recomputing this flag. After construction, only Notify_Departing and
			// Notify_OrderCollected change it.
			m_bReadyToFill				=	TimeManager.Get.HasMomentBeenReached( m_iMomentFillable );
		}

		// ************
		public ResourceOrder( int iMode, ResourceOrder_WorldBuilderData pData )
		{
			// Unlike the value constructor, this one takes the ready-to-fill flag from the record
			// rather than from the clock.
			ReadData( iMode, pData );
		}

		// ********
		public ResourceOrder_WorldBuilderData WriteData( int iMode )
		{
			ResourceOrder_WorldBuilderData	data	=	new ResourceOrder_WorldBuilderData();
			// Both collections must be non-null here, because an order built with a null cost or
			// reward throws when it is written.
			data.ResourceCost						=	m_pResourceCost.WriteData( iMode );
			data.ResourceReward						=	m_pResourceReward.WriteData( iMode );
			data.OrderRequesterIndex				=	m_iOrderRequesterIndex;

			data.MomentAvailable					=	m_iMomentAvailable;
			data.MomentFillable						=	m_iMomentFillable;

			data.Departing							=	m_bDeparting;
			data.Arriving							=	m_bArriving;
			data.ReadyToFill						=	m_bReadyToFill;
			data.Collected							=	m_bCollected;

			return	data;
		}

		// ************
		public void ReadData( int iMode, ResourceOrder_WorldBuilderData pData )
		{
			m_pResourceCost							=	new ResourceCollection( iMode, pData.ResourceCost );
			m_pResourceReward						=	new ResourceCollection( iMode, pData.ResourceReward );
			m_iOrderRequesterIndex					=	pData.OrderRequesterIndex;

			m_iMomentAvailable						=	pData.MomentAvailable;
			m_iMomentFillable						=	pData.MomentFillable;

			m_bDeparting							=	pData.Departing;
			m_bArriving								=	pData.Arriving;
			m_bReadyToFill							=	pData.ReadyToFill;
			m_bCollected							=	pData.Collected;
		}

		// ************
		// Accessors ************************
		public void		SetMomentAvailable( int iMomentAvailable )
		{
			m_iMomentAvailable					=	iMomentAvailable;

			GameSaver.Get.RequestSave( SaveGameContexts_WB.Get.ResourceOrders ); 
		}

		// ************
		public void		SetMomentFillable( int iMomentFillabled )
		{
			m_iMomentFillable					=	iMomentFillabled;

			GameSaver.Get.RequestSave( SaveGameContexts_WB.Get.ResourceOrders ); 
		}

		// ************
		public void		Notify_Departing()
		{
			m_bDeparting						=	true;

			// We shouldn't be ready to fill if we're departing
			m_bReadyToFill						=	false;

			GameSaver.Get.RequestSave( SaveGameContexts_WB.Get.ResourceOrders ); 
		}

		// ************
		public void		Notify_FinishedDeparting()
		{
			// Only the departing flag is cleared here. Ready-to-fill stays false from
			// Notify_Departing until Notify_OrderCollected sets it.
			m_bDeparting						=	false;

			GameSaver.Get.RequestSave( SaveGameContexts_WB.Get.ResourceOrders ); 
		}

		// ************
		public void		Notify_Arriving()
		{
			m_bArriving							=	true;

			GameSaver.Get.RequestSave( SaveGameContexts_WB.Get.ResourceOrders ); 
		}

		// ************
		public void		Notify_FinishedArriving()
		{
			// Finishing arrival also ends any departure still flagged, so after this call both
			// movement flags are false.
			m_bArriving							=	false;
			m_bDeparting						=	false;

			GameSaver.Get.RequestSave( SaveGameContexts_WB.Get.ResourceOrders ); 
		}

		// ************
		public void		Notify_OrderCollected()
		{
			// Collection marks the order as both ready and collected within a single save request.
			m_bReadyToFill						=	true;
			m_bCollected						=	true;

			GameSaver.Get.RequestSave( SaveGameContexts_WB.Get.ResourceOrders ); 
		}
	}
}
