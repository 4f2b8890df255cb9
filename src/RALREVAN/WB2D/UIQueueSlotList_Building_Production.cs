/*
 * Feeds a production structure's action queue to the generic queue slot list, and handles buying
 * extra slots and hurrying queued items. Most overrides delegate straight to the production
 * structure. The constructor stores the structure, the parent transform and a depth offset, then
 * fills the slots. Slots are drawn under that parent at the production context menu's base depth
 * plus the offset.
 */
using RALREVAN.WB;
using System.Collections.Generic;
using RALREVAN.TK2D;

namespace RALREVAN.WB2D
{
	public class UIQueueSlotList_Building_Production : UIQueueSlotList
	{
		//----------------------
		#region Members
		private ProductionStructure				m_pProductionStructure;
		private UnityEngine.Transform			m_pParentTransform;
		private int								m_iDepth_Min;
		#endregion


		//----------------------
		#region Construction and Destruction
		public UIQueueSlotList_Building_Production( ProductionStructure pProductionStructure , UnityEngine.Transform pParentTransform , int iDepth_Min) : base( JSONData.Get.QueueDisplays_WB.ProductionStructure )
		{	
			m_pProductionStructure = pProductionStructure;
			m_pParentTransform = pParentTransform;
			m_iDepth_Min = iDepth_Min;

			RefreshQueueSlots();
		}
		#endregion


		//----------------------
		#region Properties
		protected ProductionStructure ProductionStructure { get { return( m_pProductionStructure ); } }
		#endregion


		#region UIQueueSlotList Methods
		public override int GetNumQueueSlotsToDisplay()
		{
			return(m_pProductionStructure.GetNumQueueSlotsToDisplay());
		}

		public override ActionQueue GetActionQueue()
		{
			return( m_pProductionStructure.ActionQueue );
		}

		public override void HandlePurchase()
		{
			bool bIsFree;
			ResourceCollection pCost = GetExpandCost( out bIsFree );
			
			// Make sure HC is zero if this is free
			if ( bIsFree )
			{
				// A free expansion has its "hc" amount forced to zero, so the affordability check
				// and the payment ignore it.
				pCost.SetResourceCount( "hc", 0 );
			}

			// On success the order is: pay, unlock the next slot, redraw, send spend doobers from
			// the building's grid location, then log the cost. When the cost is unaffordable,
			// nothing is charged or unlocked.
			if ( ResourceManager.Get.CanAffordTransaction( pCost ) )
			{
				// Pay for it
				ResourceManager.Get.ApplyTransaction( pCost );

				// Then level it up
				m_pProductionStructure.UnlockNextQueueSlot();

				// Update the displays
				RefreshQueueSlots();
				
				// Attract doobers
				UnityEngine.Vector2 vGridPosition = m_pProductionStructure.BuildingObject.GridLocation.ToV2();
				RALREVAN.WB.DooberTransactionManager.DooberTransactionCreationSpec pDSpec = new RALREVAN.WB.DooberTransactionManager.DooberTransactionCreationSpec( pCost, vGridPosition, 0.3f, "Upgrade Doober End", "Upgrade Doober Shadow", "SpentHC_Grid", DooberTransaction.DooberPositionType.Grid );
				RALREVAN.WB.DooberTransactionManager.Get.CreateDooberTransaction( pDSpec );

				// Log event
				LogEvent_ExpandSlot( pCost );
			}
			else
			{
				// With IAP enabled the resource store opens on the first resource code in the
				// cost; otherwise two floating texts say that purchases are disabled, and the
				// second is tagged with that same resource code.
				if( FeaturesManager.Get.IsFeatureEnabled("IAP") )
				{
					RALREVAN.WB.Menu_ResourceStore.Get.Create(new List<string>(pCost.GetResourceCodes())[0] , "Expand" , "Production");
				}
				else
				{
					JSON_IAP_Base pIAPBaseJSON = RALREVAN.JSONData.Get.IAP_Base;
					FloatingTextPresentationManager.Get.PresentText( pIAPBaseJSON.IAPDisabled_FloatTextKey ,pIAPBaseJSON.IAPDisabled_NoResourceMessage.LocalizeKey() , pIAPBaseJSON.IAPDisabled_FloatTextKey , m_pParentTransform.gameObject, 10);
					FloatingTextPresentationManager.Get.PresentText( pIAPBaseJSON.IAPDisabled_ResourceDetail_FloatTextKey, pIAPBaseJSON.IAPDisabled_ResourceDetailMessage.LocalizeKey(), pIAPBaseJSON.IAPDisabled_ResourceDetail_FloatTextKey,m_pParentTransform.gameObject, 0, new List<string>(pCost.GetResourceCodes())[0]);
				}
			}
		}

		/// <summary>
		/// Left empty, so completing a slot triggers nothing in this list.
		/// </summary>
		public override void HandleComplete( int iQueueIndex )
		{
		}

		public override void HandleHurry( int iQueueIndex )
		{
			// Slots are redrawn after every hurry attempt, whether or not it went through.
			m_pProductionStructure.TryHurryProduction( iQueueIndex );
			RefreshQueueSlots();
		}
		#endregion


		//----------------------
		#region Virtual Methods
		public override ResourceCollection GetExpandCost(out bool bIsFree)
		{
			return m_pProductionStructure.GetExpandCost(out bIsFree);
		}

		public virtual int GetNextAvailableQueueSlot()
		{
			return GetActionQueue().GetNextAvailableQueueSlot();
		}

		public override ResourceCollection GetHurryCost(int iQueueIndex, out bool bIsFree)
		{
			return m_pProductionStructure.GetHurryCost(iQueueIndex , out bIsFree);
		}

		protected override UIQueueSlot CreateNewQueueSlot( int iQueueIndex )
		{
			// Depth is the production menu's minimum depth plus the offset given to the
			// constructor.
			return new UIQueueSlot( this , iQueueIndex , GetPositionIndex(iQueueIndex) , SpriteDepths.Get.Menu_ProductionContextMenu_MinDepth + m_iDepth_Min , "Queue Expand Icon" , m_pParentTransform );
		}

		/// <summary>
		/// Maps queue index to layout position one to one; subclasses override it to place slots
		/// differently.
		/// </summary>
		protected virtual int GetPositionIndex( int iQueueIndex )
		{
			//Return the index of the queue slot we're making
			return iQueueIndex;
		}
		#endregion
		
		
		//----------------------
		#region Log Event Functions
		protected void LogEvent_ExpandSlot( ResourceCollection pCost )
		{
			ProductionStructure.LogEvent_ExpandedQueueSlots( pCost );
		}
		#endregion
	}
}
