/*
 * Runs a single-slot production menu that shows one of three states, chosen by Refresh from the
 * structure's action queue. When idle, it shows a list of goods to drag; when output is ready, a
 * collection entry to drag; while producing, a timer bar with a hurry button. Drags are tested
 * against whatever building lies under the pointer, so one sweep can queue onto or collect from
 * several structures of the same production type. Update polls the timer, the hurry cost, the
 * moment production finishes, an active collection drag, and a deferred tool deactivation. Slot 0
 * is the only queue index this code uses.
 */
using UnityEngine;
using System;
using RALREVAN.WB;
using RALREVAN.TK2D;
using static RALREVAN.WB.JSON_Menus_WB;

namespace RALREVAN.WB2D
{
    public class Menu_Context_Building_ProductionSingleSlot : Menu_Context_Building_Production_Base
    {
        #region Implementation

        #region Protected Members

        #region Members

        /// <summary>
        /// Read from JSON in Create before base.Create, because its production view config is
        /// passed to the base.
        /// </summary>
        protected JSON_Context_Building_ProductionSingleSlot m_pConfig;
        protected UIButtonWithCost m_pHurryButton;
        protected TimerBarView m_pTimerBarView;

        /// <summary>
        /// Marks that the ready-to-complete state has already been handled, so Update refreshes
        /// only once per completion. Notify_ProductionGoodFinished clears it again.
        /// </summary>
        protected bool m_bHasCompletedAction;
        /// <summary>
        /// Set once a good is queued during the current drag, which then lets the same drag queue
        /// onto other structures of the same type. It is cleared on release.
        /// </summary>
        protected bool m_bQueuedThisStructure;

        /// <summary>
        /// Guards Refresh from building the producing display twice. CreateProducingDisplay sets it
        /// and DestroyProducingDisplay clears it.
        /// </summary>
        protected bool m_bShowingProducingDisplay;

		#endregion

		#region API

		public override void Create( ProductionStructure pProductionStructure, WorldObject pWorldObject, JSON_View_Paged_DraggableEntries pViewConfig = null )
		{
            m_pProductionStructure = pProductionStructure;
			m_pConfig = JSONData.Get.Menus_WB.Context_Building_ProductionSingleSlot;

			JSON_View_Paged_DraggableEntries viewConfig = m_pConfig.ViewConfig_Production;

			base.Create( pProductionStructure, pWorldObject, viewConfig );
		    
			// Starts from the current state, so output that is already ready does not trigger a
			// refresh on the first Update.
			m_bHasCompletedAction = HasCompletedProduction();

			// A second draggable view for collecting finished output. It shares its touch
			// callbacks with the production view, and the two are told apart by the bIsCollection
			// flag that Update passes.
			m_pView_DraggableEntry_Collection = new View_Paged_DraggableEntries_ProductionGoods();
			m_pView_DraggableEntry_Collection.Create( Structure, 1, ResolveLocalSpriteDepth( LocalSpriteDepth.View_DraggableEntries_Min ), ParentObject_DraggableGoods,
				m_pConfig.ViewConfig_Collection, true,
				OnTouchDown_NonDraggableEntry, OnTouchUp_NonDraggableEntry, 
				OnTouchDown_DraggableEntry, OnTouchRelease_DraggableEntry );

			// Stores the view's initial pixel position as a grid offset, so
			// RepositionCollectionView can convert it back to pixels after the world view changes.
			m_vGridOffset_CollectionView = WorldView.Get.GetGridOffsetFromScreenPixelOffset( m_pView_DraggableEntry_Collection.RootObject.transform.GetLocalPositionXY(), true );
            RepositionCollectionView();

			// Picks the display state without also refreshing the entries' contents.
			Refresh( false );

			FinishCreation();
		}

		public override void Destroy()
		{
			// Animations and coroutines are stopped before the views they act on are destroyed.
			StopAllAnimatedViews();
			StopAllTrackedCoroutines();

			RALREVANEngine.SafeDestroy(ref m_pView_DraggableEntry_Collection);

			DestroyProducingDisplay();

		    FloatingTextManager.Get.DestroyText( RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey );

			base.Destroy();
		}

		public override void Update( float fDeltaTime )
		{
			base.Update( fDeltaTime );

			if( Showing )
			{
				if( m_pTimerBarView != null )
				{		
					// The hurry button is created and destroyed together with the timer bar, so
					// checking the timer is enough here. The free flag from the cost is ignored;
					// the cross-out is only decided when the display is created.
					m_pTimerBarView.UpdateTime( Structure.GetTimeToFinishProducing( 0 ) );

				    bool bIsFree;
				    m_pHurryButton.UpdateCost( Structure.GetHurryCost( 0, out bIsFree ) );
				}

				// Reacts only to the first frame on which output becomes ready to collect.
				if( HasCompletedProduction() && !m_bHasCompletedAction )
				{
					m_bHasCompletedAction = true;
					UpdateDisplay_FinishedProducing();
				}

				// A pressed collection entry is fed into the drag handler every frame with
				// bIsCollection set to true.
				if( m_pView_DraggableEntry_Collection.IndexOfPressedDraggableEntry != -1 )
				{
					int iIndexOfPressedDraggableEntry = m_pView_DraggableEntry_Collection.IndexOfPressedDraggableEntry;

					Button pButton = m_pView_DraggableEntry_Collection.Entries[ iIndexOfPressedDraggableEntry ].Button;

					UpdateWhileDraggingEntry( pButton.DragPosition, iIndexOfPressedDraggableEntry, true );
				}
				
				// Deactivation is deferred to here from the hurry click and drag release handlers,
				// and runs only while the menu is showing.
				if( m_bDeactivate )
				{
					m_bDeactivate = false;
					ToolManager.Get.DeactivateActiveTools();
				}
			}
		}

		public override void Notify_ProductionGoodFinished( RALREVAN.WB.ProductionStructure pProductionStructure )
		{
		    base.Notify_ProductionGoodFinished( pProductionStructure );

		    if( Structure == pProductionStructure )
		    {
				// Hides the collection view and clears the flag so the next completion is detected
				// again.
				UpdateDisplay_CompleteProduction();

		        m_bHasCompletedAction = false;
		    }
		}

        public override void Notify_WorldViewChanged()
        {
            base.Notify_WorldViewChanged();

            if ( Showing )
            {
                RepositionCollectionView();
            }
        }


		#endregion

		#endregion

		protected override Color GetProgressBarColor()
		{
			JSON_Context_Building_Hurry.JSON_ProgressColor pConfig = JSONData.Get.Menus_WB.Context_Building_Hurry.Color_ProgressBar;
			// Uses the progress-bar color from the hurry menu's config.
			return pConfig.PresourceColor.ToColor();
		}

		protected override void UpdateWhileDraggingEntry( Vector2 vDragPosition, int iEntryIndex, bool bIsCollection = false )
		{
		    base.UpdateWhileDraggingEntry( vDragPosition, iEntryIndex, bIsCollection );

	        // Looks up whichever building is touchable under the drag point, which need not be
	        // this menu's own building.
	        BuildingObject pWorldObject = WorldObjectManager.Get.GetWorldObjectTouchableAtGridLocation(
		        WorldView.Get.GetGridLocationFromScreenPosition( vDragPosition ), true ) as BuildingObject;

			if( pWorldObject != null && pWorldObject.CanProduce() )
			{
				ProductionStructure pProductionStructure = ProductionStructureManager.Get.GetProductionStructure( pWorldObject.UniqueProductionStructureInstanceID ) as ProductionStructure;

			    // Only structures with the same production structure ID as this menu's structure
			    // are acted on.
			    if( pProductionStructure.Spec.ProductionStructureID == Structure.Spec.ProductionStructureID )
			    {
					// Collecting takes the reward for slot 0. If the reward cannot be collected,
					// the structure keeps its output.
					if( bIsCollection && pProductionStructure.ActionQueue.HasActionReadyToComplete() )
					{
				        ResourceCollection pReward = pProductionStructure.GetCompletionReward(0);

				        if (!GameUtility.TryCollectRewardForProducingGood(pReward, pWorldObject))
				        {
                            // Deactivate the tool because the player doesn't have enough space, and we don't want them to lose any progress on this structure.
                            ToolManager.Get.DeactivateActiveTools();
				        }
				        else
				        {
				            pProductionStructure.CompleteProduction(0);
				        }
					}
					else if( !bIsCollection && pProductionStructure.AvailableToQueue() && pProductionStructure.Spec.ProductionStructureID == Structure.Spec.ProductionStructureID )
					{
						// The first queue of a drag must land on this menu's own structure. After
						// that, the flag lets the drag queue onto other same-type structures. For
						// example, dragging over B first does nothing, then over A queues on A,
						// and back over B queues on B.
						if( m_bQueuedThisStructure || ( pProductionStructure == Structure ) )
						{							
							int iProductionGoodIndex = iEntryIndex + View_DraggableEntries.ViewConfig.MaxButtonsPerPage * View_DraggableEntries.CurrentPageIndex;
							RALREVANEngine.Get.StartCoroutine(TrackCoroutine(Handle_AttemptQueueGood( pProductionStructure, iEntryIndex, iProductionGoodIndex, 0 ), string.Empty));
						}
					}
				}
			}

	    }

		protected override void OnTouchRelease_DraggableEntry( int iEntryIndex )
		{
			// The base runs first; UpdateDisplay_ReleasedDrag then checks whether a queue attempt
			// is in progress, and the per-drag flag is reset afterwards.
			base.OnTouchRelease_DraggableEntry( iEntryIndex );
			UpdateDisplay_ReleasedDrag();
            m_bQueuedThisStructure = false;
		}

		protected override Rect GetWholeTouchArea()
		{
			// While the producing display is up, the touch area is just the configured timer rect
			// and replaces the base area.
			if( m_pTimerBarView != null )
			{
				Rect rWholeTouchArea;
				Vector2 v2TouchPosition = m_pConfig.Pos_TimerTouchArea.V2;
				Vector2 v2TouchSize = m_pConfig.Size_TimerTouchArea.V2;

				rWholeTouchArea = new Rect( v2TouchPosition.x, v2TouchPosition.y, v2TouchSize.x, v2TouchSize.y );
				return rWholeTouchArea;
			}

			return base.GetWholeTouchArea();
		}

		protected override void QueueProductionGood( ProductionStructure pProductionStructure, int iProductionGoodIndex, int iQueueIndex )
		{
		    base.QueueProductionGood( pProductionStructure, iProductionGoodIndex, iQueueIndex );
			UpdateDisplay_QueuedProductionGood();
			// Uses the index across all pages, matching how callers compute iProductionGoodIndex.
			View_DraggableEntries.RefreshEntryText( iProductionGoodIndex );
            m_bQueuedThisStructure = true;
		}

		protected override void CancelQueueProductionGood()
		{
			// A cancelled queue attempt restores whichever display state matches the structure.
			Refresh();
		}

		protected override bool ShouldShowBuildingCycler()
		{
			// The cycler shows only when both the base and this menu's config allow it.
			return base.ShouldShowBuildingCycler() && m_pConfig.ShouldShowBuildingCycler;
		}

        protected override bool ShouldShowResourceDetails()
        {
            return false;
        }


		#endregion

		#region Private Members

		#region Members

		private View_Paged_DraggableEntries_ProductionGoods m_pView_DraggableEntry_Collection;

        private tk2dSprite m_pSprite_CrossOut;
		protected bool m_bIsFree;

	    private bool m_bDeactivate;

		#endregion

		#region Property

		#endregion

		#region API

		/// <summary>
		/// Shows exactly one of three states. Producing but not ready: build the producing display
		/// once and hide both views. Ready: drop the producing display and show the collection
		/// view. Otherwise: show the goods list. The flag decides whether the shown view also
		/// refreshes its entries.
		/// </summary>
		protected virtual void Refresh( bool bRefreshDraggableEntries = true )
		{
			if( IsProducing() && !HasCompletedProduction() )
			{
				if( !m_bShowingProducingDisplay )
				{
					CreateProducingDisplay();
				}
				View_DraggableEntries.Hide();

				m_pView_DraggableEntry_Collection.Hide();
			}
			else if( HasCompletedProduction() )
			{
				DestroyProducingDisplay();
				m_pView_DraggableEntry_Collection.Show();

				if( bRefreshDraggableEntries )
				{
					m_pView_DraggableEntry_Collection.RefreshDisplay();
				}

				View_DraggableEntries.Hide();
			}
			else
			{
				DestroyProducingDisplay();
				View_DraggableEntries.Show();

				if( bRefreshDraggableEntries )
				{
					View_DraggableEntries.RefreshDisplay();
				}

				m_pView_DraggableEntry_Collection.Hide();
			}
		}

		protected override bool ShouldRepositionDraggableEntriesViewBasedOnWorldScale()
		{
			return true;
		}

		/// <summary>
		/// Can be called when nothing is shown. The hurry button is null-checked and the
		/// SafeDestroy calls take references. It stops the button animations, removes the IAP and
		/// tap-again floating texts, the free-to-rush text and the cross-out, then frees the button
		/// and timer.
		/// </summary>
		protected virtual void DestroyProducingDisplay() 
		{
			m_bShowingProducingDisplay = false;

			if( m_pHurryButton != null )
			{
				StopAnimateView( m_pHurryButton.ButtonObject.transform );
				StopAnimateView( m_pHurryButton.OverlayObject.transform );
			}

			StopScriptedPresentation();

			FloatingTextPresentationManager.Get.DestroyText( RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey );
			FloatingTextPresentationManager.Get.DestroyText( RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_ResourceDetail_FloatTextKey );
			FloatingTextPresentationManager.Get.DestroyText(JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext);

			ClearText("FreeToRush");
			MTLTK2D.SafeDestroy( ref m_pSprite_CrossOut );

			RALREVANEngine.SafeDestroy(ref m_pHurryButton);
			RALREVANEngine.SafeDestroy(ref m_pTimerBarView);
		}

		#endregion

		#region Implementation

		#region Private Members

		void CreateProducingDisplay()
		{
		    // Looks up the spec of the good being produced in slot 0.
		    ProductionGoodSpec pProductionGoodSpec = ProductionPipelineManager.Get.GetProductionGoodSpec( Structure.GetResourceBeingProduced(0) );

			m_pTimerBarView = new TimerBarView( PositionParent, m_pConfig.TimerBarViewConfig,
				pProductionGoodSpec.TextKey_Name.LocalizeKey(), 79,
				pProductionGoodSpec.ProductionTime,
				null,
				ResourceSpecManager.Get.GetAsset( pProductionGoodSpec.ID, "Single Slot Production Timer Icon" ) );
		    m_pTimerBarView.SetProgressColor( GetProgressBarColor() );
		    m_pTimerBarView.UpdateTime( Structure.GetTimeToFinishProducing( 0 ) );

			// GetHurryCost writes m_bIsFree through its out parameter, and that value decides the
			// free-rush decoration below.
			m_pHurryButton = new UIButtonWithCost( m_pTimerBarView.Root, 90,
				m_pConfig.ButtonWithCostConfig, Structure.GetHurryCost( 0, out m_bIsFree ),
                "Building Construction Hurry Icon", OnClick_Hurry, this );


			// A free hurry adds a cross-out sprite and rotated free-to-rush text on top of the
			// cost.
			if( m_bIsFree )
			{
				m_pSprite_CrossOut = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_CrossOut,0f,PositionParent.transform);
				m_pSprite_CrossOut.SetPositionXY( m_pConfig.Pos_CrossOut.V2 );

				SetText("FreeToRush", m_pConfig.TextConfig_Free, m_pConfig.Free_To_Rush.LocalizeKey());
				GetText( "FreeToRush" ).SetRotation_Degrees( m_pConfig.Free_Text_Rotation );
			}

			m_bShowingProducingDisplay = true;
		}

		bool IsProducing()
		{
			return Structure.ActionQueue.HasActionThatIsStarted();
		}



		bool HasCompletedProduction()
		{
			return Structure.ActionQueue.HasActionReadyToComplete();
		}

		/// <summary>
		/// With hard-currency confirmation on, the first click only shows a tap-again prompt. A
		/// later click, or any click when confirmation is off, tries to hurry slot 0.
		/// </summary>
		void OnClick_Hurry( tk2dUIItem pItem )
		{
			Button pButton = pItem.GetComponent<Button>();
			if(SettingsManager.Get.HardCurrencyConfirmation && pButton.IsFirstClick())
			{
				FloatingTextPresentationManager.Get.PresentText(	JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext,
					JSONData.Get.Tuning_WB.TapAgainToConfirm.TextKey.LocalizeKey(), 
					JSONData.Get.Tuning_WB.TapAgainToConfirm.FloatingTextContext, 
					pButton.transform.gameObject,0);
			}
			else
			{
				StopAllAnimatedViews();

				// On success, Refresh switches to the collection state. On failure with the IAP
				// feature enabled, tools are deactivated on the next Update. Otherwise the
				// IAP-disabled texts appear at the button.
				if( Structure.TryHurryProduction( 0 ) )
				{
					Refresh();
				}
				else if( FeaturesManager.Get.IsFeatureEnabled( "IAP" ) )
				{
                    m_bDeactivate = true;
				}
				else
				{
					JSON_IAP_Base iapConfig = RALREVAN.JSONData.Get.IAP_Base;

					FloatingTextPresentationManager.Get.PresentText( iapConfig.IAPDisabled_FloatTextKey,
						iapConfig.IAPDisabled_NoResourceMessage.LocalizeKey(),
						iapConfig.IAPDisabled_FloatTextKey,
						pButton.transform.gameObject,
						10 );

					FloatingTextPresentationManager.Get.PresentText( iapConfig.IAPDisabled_ResourceDetail_FloatTextKey,
						iapConfig.IAPDisabled_ResourceDetailMessage.LocalizeKey(),
						iapConfig.IAPDisabled_ResourceDetail_FloatTextKey,
						pButton.transform.gameObject, 
						0,
						"hc" );					
				}
			}

		}

		void UpdateDisplay_QueuedProductionGood()
		{
			View_DraggableEntries.Hide();
		}

		void UpdateDisplay_CompleteProduction()
		{
			m_pView_DraggableEntry_Collection.Hide();
		}

		void UpdateDisplay_ReleasedDrag()
		{
			// A release that started no queue attempt hides both views and asks Update to
			// deactivate the active tools.
			if( !m_bAttemptingQueueGood )
			{
				View_DraggableEntries.Hide();
				m_pView_DraggableEntry_Collection.Hide();
                m_bDeactivate = true;
			}
		}

		void UpdateDisplay_FinishedProducing()
		{
			Refresh();
		}

		void StopAllAnimatedViews()
		{
			if( m_pHurryButton != null )
			{
				StopAnimateView( m_pHurryButton.ButtonObject.transform );
				StopAnimateView( m_pHurryButton.OverlayObject.transform );
			}
		}

        /// <summary>
        /// Converts the stored grid offset back to pixels, so the collection view stays at the same
        /// grid position when the world view changes.
        /// </summary>
        private void RepositionCollectionView()
        {
            Vector2 v2PixelOffset = WorldView.Get.GetScreenPixelOffsetFromGridOffset( m_vGridOffset_CollectionView );
            m_pView_DraggableEntry_Collection.RootObject.transform.SetPositionXY( v2PixelOffset );
        }

		#endregion

		#endregion
		#endregion

        protected ProductionStructure m_pProductionStructure = null;

        private Vector2 m_vGridOffset_CollectionView;
    }
}
