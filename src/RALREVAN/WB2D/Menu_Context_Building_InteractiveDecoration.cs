/*
 * Shows a context menu for an interactive decoration; its content is a paged view of draggable
 * entries. Dragging the first entry onto the decoration, while someone is waiting and a
 * fulfillment slot is empty, spends the structure's resource through the transaction manager and
 * fills the first empty slot. Releasing any other entry on it claims rewards on every structure
 * sharing its unique ID. The view's begin and release callbacks, plus per-frame polling in Update,
 * drive the building view's highlight notifications. m_bHasEmptyFullfillmentSlots is computed once
 * in Create and gates the resource drag and the count text.
 */
using System.Collections;
using System.Collections.Generic;

using RALREVAN.WB;
using RALREVAN.TK2D;

/*==================================================================
| Menu_Context_Building_InteractiveDecoration
|
|
+=================================================================*/
namespace RALREVAN.WB2D {

    /// <summary>
    /// Create must run before Update, because Update reads m_pView_DraggableEntries without a null
    /// check.
    /// </summary>
    public class Menu_Context_Building_InteractiveDecoration : Menu_Context_Base {

        /*==================================================================
        |  LocalSpriteDepth
        |
        |  The local sprite depth used within the context menu, this ensures all
        |  sprites are rendered correctly so that the context menu is clearly
        |  visible above the grid.
        |
        |  This can be changed for any context menu to sort the visual depth of
        |  menu elements within the area reserved for context menus.
        |
        |  If two elements of different context menus overlap, based on the context
        |  menus' world positions, they will be sorted based on the global depth.
        +=================================================================*/
        public enum LocalSpriteDepth {
            UNSPECIFIED = -1,
            Scroller_Min            = 0,
            Scroller_Max            = 12,
            ButtonDecal             = 13,
            Button                  = 14,
            Text                    = 15,
            Text_Outline            = 16,
            /// <summary>
            /// Values 17 to 31 are reserved for the draggable entries view, which receives
            /// View_DraggableEntries_Min as its starting depth.
            /// </summary>
            View_DraggableEntries_Min = 17,
            View_DraggableEntries_Max = 31,
            Rectangle_Front          = 32,
            Rectangle_Mid            = 33,
            Rectangle_Back          = 34,
            Background              = 35,
            COUNT,
            LAST                    = Background,
        }

        /// <summary>
        /// Maps shared base-menu layer names onto this menu's layout. Unlisted values fall through
        /// to 0, the Scroller_Min layer.
        /// </summary>
        public override int ResolveLocalSpriteDepth( Menu_Base.LocalSpriteDepth eLocalSpriteDepth ) {
            switch( eLocalSpriteDepth ) {
            case Menu_Base.LocalSpriteDepth.Scroller_Min          : return( (int)( LocalSpriteDepth.Scroller_Min ) );
            case Menu_Base.LocalSpriteDepth.Scroller_Max          : return( (int)( LocalSpriteDepth.Scroller_Max) );
            case Menu_Base.LocalSpriteDepth.ButtonDecal           : return( (int)( LocalSpriteDepth.ButtonDecal ) );
            case Menu_Base.LocalSpriteDepth.Button                : return( (int)( LocalSpriteDepth.Button ) );
            case Menu_Base.LocalSpriteDepth.Text                  : return( (int)( LocalSpriteDepth.Text ));
            case Menu_Base.LocalSpriteDepth.Text_Outline          : return( (int)( LocalSpriteDepth.Text_Outline ) );
            case Menu_Base.LocalSpriteDepth.Rectangle_Front       : return( (int)( LocalSpriteDepth.Rectangle_Front )) ;
            case Menu_Base.LocalSpriteDepth.Rectangle_Mid         : return( (int)( LocalSpriteDepth.Rectangle_Mid )) ;
            case Menu_Base.LocalSpriteDepth.Rectangle_Back        : return( (int)( LocalSpriteDepth.Rectangle_Back )) ;
            case Menu_Base.LocalSpriteDepth.Background            : return( (int)( LocalSpriteDepth.Background )) ;
            }

            return( 0 );
        }

         /*==================================================================
        | Create
        |
        |
        +=================================================================*/
        public void Create( InteractiveDecorationStructure pStructure ) {
            m_pStructure        = pStructure;
            // Cleared so the first drag movement always counts as a change of hovered object.
            m_pPreviousObjectDraggedOver = null;

            m_pConfig           = JSONData.Get.Menus_WB.Context_Building_InteractiveDecoration;
            // Evaluated once here; the flag does not follow later slot changes unless Create runs
            // again.
            m_bHasEmptyFullfillmentSlots    = m_pStructure.HasPersonWaitingForFullfillment() && m_pStructure.AnyEmptyFulfillmentSlots();

            CreateContextMenu(
                strName        : "Menu Context Interactive Decoration", 
                iMinDepth       : SpriteDepths.Get.Menu_Context_InteractiveDecoration_MinDepth, 
                iDepth_Global_TouchInterceptor : SpriteDepths.Get.Menu_Context_InteractiveDecoration_TouchInterceptor, 
                vGridPosition    : m_pStructure.BuildingObject.GridLocation.ToV2(), 
                vOffset_MenuGridPosition  : UnityEngine.Vector2.zero, 
                pMenuContextConfig       : m_pConfig.MenuContextConfig 
            );      

            m_pView_DraggableEntries    = new View_Paged_DraggableEntries_InteractiveDecoration();

            int         iButtonWidth            = 2; 

            m_pView_DraggableEntries.Create( iButtonWidth,
                (int)( LocalSpriteDepth.View_DraggableEntries_Min ), 
                PositionParent, 
                m_pStructure,
                OnBegin_Draggable,
                OnRelease_Draggable
            );

            // Count text is set before FinishCreation so it is part of the finished menu.
            RefreshCountText();

            FinishCreation();
        }

        /*==================================================================
        | Destroy
        |
        |
        +=================================================================*/
        public override void Destroy() {
            RALREVANEngine.SafeDestroy( ref m_pView_DraggableEntries );  

            base.Destroy();
        }

        /*==================================================================
        | Notify_ResourcesChanged
        |
        |
        +=================================================================*/
        public void Notify_ResourcesChanged() {
            // Called from outside when resources change, so the shown count stays current.
            RefreshCountText();
        }

        /*==================================================================
        | Update
        |
        |
        +=================================================================*/
        public override void Update( float fDeltaTime ) {
            base.Update( fDeltaTime ); 

            // An index of -1 means no entry is held. Only the first entry gets per-frame hover
            // tracking while pressed.
            if ( ( m_pView_DraggableEntries.IndexOfPressedDraggableEntry != -1 ) &&
                 ( m_pView_DraggableEntries.IndexOfPressedDraggableEntry == 0 ) ) 
            {
                OnDrag_Draggable( m_pView_DraggableEntries.IndexOfPressedDraggableEntry );
            }  

            // Tool deactivation requested by Handle_Drag is carried out here, once, on the next
            // Update.
            if ( m_bDeactivate ) {
                m_bDeactivate = false;

                ToolManager.Get.DeactivateActiveTools();
            }
        }

        /*==================================================================
        | GetSecondaryContext
        |
        |
        +=================================================================*/
        protected virtual string GetSecondaryContext() {
            // Passed to the transaction manager as its secondary context; null unless a subclass
            // overrides it.
            return( null );
        }

        /*==================================================================
        | RefreshCountText
        |
        |
        +=================================================================*/
        private void RefreshCountText() {
            // The text layout is chosen by entry count minus one, so 2 entries use
            // TextConfigs_ResourceCount[1]; at least one entry is needed.
            int         iButtons    = m_pView_DraggableEntries.Entries.Count;

            // Cleared first so the count disappears when there are no empty slots.
            ClearText( "Text_ResourceCount" );

            if ( m_bHasEmptyFullfillmentSlots ) {

                SetText( "Text_ResourceCount", m_pConfig.TextConfigs_ResourceCount[ iButtons - 1 ],
                    ResourceManager.Get.GetResourceCount( m_pStructure.Spec.Resource, false ).ToString() );

            }
        }

        /*==================================================================
        | OnBegin_Draggable
        |
        |
        +=================================================================*/
        private void OnBegin_Draggable( int iEntryIndex ) {
            // The building's highlight only starts for the resource entry, and only when a slot
            // can take it.
            if ( ( iEntryIndex == 0 ) && m_bHasEmptyFullfillmentSlots ) {
                BuildingView_2D pBuildingView   = m_pStructure.BuildingObject.BaseView as BuildingView_2D;  
                pBuildingView.Notify_UniqueWorldObjectBegan();
            }
        }

        /*==================================================================
        | OnDrag_Draggable
        |
        |
        +=================================================================*/
        private void OnDrag_Draggable( int iEntryIndex ) {
            // Hit test: the drag's screen position becomes a precise grid location, then an
            // integer cell, then the touchable object there.
            if ( ( iEntryIndex == 0 ) && m_bHasEmptyFullfillmentSlots ) {

                Button pButton  = m_pView_DraggableEntries.Entries[ iEntryIndex ].Button;

                WorldView pWorldView = WorldView.Get;

                UnityEngine.Vector2 v2Coord = pWorldView.GetPreciseGridLocationFromScreenPosition( pButton.DragPosition );

                WorldObject pWorldObject = WorldObjectManager.Get.GetWorldObjectTouchableAtGridLocation( v2Coord.ToV2I(), false );

                // Notifications fire only when the object under the drag changes, so the bounce
                // plays once per entry onto the building, not every frame.
                if ( m_pPreviousObjectDraggedOver != pWorldObject )  {
                    m_pPreviousObjectDraggedOver = pWorldObject;

                    if ( m_pPreviousObjectDraggedOver == m_pStructure.BuildingObject ) {
                        BuildingView_2D pBuildingView   = m_pStructure.BuildingObject.BaseView as BuildingView_2D;  
                        pBuildingView.Bounce();
                        pBuildingView.Notify_UniqueObjectHeldOver();
                    } else {
                        BuildingView_2D pBuildingView   = m_pStructure.BuildingObject.BaseView as BuildingView_2D; 
                        pBuildingView.Notify_UniqueObjectHeldOver_Finished();
                        pBuildingView.Notify_UniqueWorldObjectBegan();
                    }
                }
            }
        }

        /*==================================================================
        | OnRelease_Draggable
        |
        |
        +=================================================================*/
        private void OnRelease_Draggable( int iEntryIndex ) {
            // Uses the same hit test as OnDrag_Draggable, at the release position.
            Button pButton  = m_pView_DraggableEntries.Entries[ iEntryIndex ].Button; 

            WorldView pWorldView = WorldView.Get;

            UnityEngine.Vector2 v2Coord = pWorldView.GetPreciseGridLocationFromScreenPosition( pButton.DragPosition );

            WorldObject pWorldObjectUnder = WorldObjectManager.Get.GetWorldObjectTouchableAtGridLocation( v2Coord.ToV2I(), false );

            // Dropped on its own building: the resource entry with a free slot clears highlights
            // and starts Handle_Drag; any other entry clears them and calls the whistle.
            if ( pWorldObjectUnder == m_pStructure.BuildingObject ) {
                if ( ( iEntryIndex == 0 ) && m_bHasEmptyFullfillmentSlots ) {
                    BuildingView_2D pBuildingView   = m_pStructure.BuildingObject.BaseView as BuildingView_2D;  
                    pBuildingView.Notify_UniqueWorldObjectEnded();
                    pBuildingView.Notify_UniqueObjectHeldOver_Finished();

                    RALREVANEngine.Get.StartCoroutine( TrackCoroutine( Handle_Drag() ) );
                } else {
                    BuildingView_2D pBuildingView   = m_pStructure.BuildingObject.BaseView as BuildingView_2D;
                    pBuildingView.Notify_UniqueWorldObjectEnded();
                    pBuildingView.Notify_UniqueObjectHeldOver_Finished();                    

                    OnClick_Whistle( null );
                }
            }
            else if ( ( iEntryIndex == 0 ) && m_bHasEmptyFullfillmentSlots ) {
                BuildingView_2D pBuildingView   = m_pStructure.BuildingObject.BaseView as BuildingView_2D;  
                pBuildingView.Notify_UniqueWorldObjectEnded();
                pBuildingView.Notify_UniqueObjectHeldOver_Finished();
            }
        }

        /*==================================================================
        | OnClick_Whistle
        |
        |
        +=================================================================*/
        private void OnClick_Whistle( tk2dUIItem pItem ) {
            // Rewards are claimed on every structure with this UniqueID, then only this one is
            // told people were called. pItem is not read, which is why release passes null.
            List< InteractiveDecorationStructure >  pStructures     = 
                InteractiveDecorationStructureManager.Get.GetAllStructuresWithID( m_pStructure.Spec.UniqueID );

            if ( pStructures != null ) {
                foreach( InteractiveDecorationStructure pStructureToNotify in pStructures ) {
                    pStructureToNotify.ClaimAllAvailableRewards();
                }

                m_pStructure.Notify_CalledPeople();
            }
        }  

        /*==================================================================
        | Handle_Drag
        |
        |
        +=================================================================*/
        private IEnumerator Handle_Drag() {
            // Blocks a second attempt while one is running; the flag is cleared only on a failed
            // result, so the player can retry.
            if ( m_bAttemptingDrag ) {
                yield break;
            }

            m_bAttemptingDrag   = true;

            // An amount of -1 of the structure's resource, used both for the transaction and for
            // the animation below.
            ResourceCollection                              pResourceCost   = new ResourceCollection( m_pStructure.Spec.Resource, -1 );

            ResourceTransactionManager.ResourceTransactionResult    pResult         = new ResourceTransactionManager.ResourceTransactionResult();

            // Waits for the transaction manager, which may offer an alternate transaction before
            // reporting a result in pResult.
            yield return RALREVANEngine.Get.StartCoroutine( TrackCoroutine( ResourceTransactionManager.Get.AttemptResourceTransactionOrOfferAlternateTransaction( 
                pResourceCost,
                "Default",
                pResult,
                GetSecondaryContext()
            ) ) );
            
            if ( pResult.State == ResourceTransactionManager.TransactionResults.Success ) {
                // The slot is filled only after the transaction succeeds; tool deactivation is
                // left to the next Update.
                m_pStructure.FillFirstEmptySlot();
                m_bDeactivate   = true;

                // The animation starts at the building, and its fading callback bounces the
                // building view.
                RALREVAN.WB.DooberTransactionManager.DooberTransactionCreationSpec pCreationSpec = new RALREVAN.WB.DooberTransactionManager.DooberTransactionCreationSpec( 
                    pResourceCost, 
                    m_pStructure.BuildingObject.GridLocation.ToV2(), 
                    0f, 
                    "Upgrade Doober End", 
                    "Upgrade Doober Shadow", 
                    "BuildingUpgradeCost",
                    DooberTransaction.DooberPositionType.Grid );

                RALREVAN.WB.DooberTransactionManager.Get.CreateDooberTransaction( 
                    pCreationSpec,
                    DooberTransactionFading,
                    null,
                    null,
                    null
                    );        

                AudioManager.Get.PlayAudio(WB.AudioClipContexts.Get.Interactive_AddResource_Default);
            } else {
                m_bAttemptingDrag = false;            
            } 
        }

        /*==================================================================
        | DooberTransactionFading
        |
        |
        +=================================================================*/
        private void DooberTransactionFading( int iResourceIndex, params object[] pParams ) {
            // Fading callback for the doober; its arguments are not used.
            BuildingView_2D pBuildingView   = m_pStructure.BuildingObject.BaseView as BuildingView_2D;  
            pBuildingView.Bounce();
        }

        /*==================================================================
        | Data
        +=================================================================*/
        private View_Paged_DraggableEntries_InteractiveDecoration       m_pView_DraggableEntries        = null;
        /// <summary>
        /// Protected so subclasses can reach the structure.
        /// </summary>
        protected InteractiveDecorationStructure                        m_pStructure                    = null;
        private bool                                                    m_bDeactivate                   = false;
        /// <summary>
        /// Last object found under the dragged entry, used to fire hover notifications only on
        /// change.
        /// </summary>
        private WorldObject                                             m_pPreviousObjectDraggedOver    = null;
        private JSON_Menus_WB.JSON_Context_Building_InteractiveDecoration   m_pConfig                   = null;
        private bool                                                    m_bHasEmptyFullfillmentSlots    = false;
        /// <summary>
        /// Set while a resource drag transaction is in progress.
        /// </summary>
        private bool                                                    m_bAttemptingDrag               = false;
    }
}
