using System.Collections.Generic;
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;
using RALREVAN.TK2D;
using UnityEngine;
using WorldObjectSpecManager = RALREVAN.WB2D.WorldObjectSpecManager;

namespace Game
{
    /// <summary>
    /// Drag-and-drop tool for a card: the icon follows the finger, the matching hotel highlights
    /// while held over, and release either hands off to object placement or returns to the
    /// inventory.
    /// </summary>
    public class Tool_PlaceCard : Tool
    {
        public Tool_PlaceCard()
            : base()
        {
        }

        public override void Activate()
        {
			if(AnalyticDataManager.Get.FirstAction == true)
			{
				AnalyticDataManager.Get.FirstAction = false;
				AnalyticDataManager.Get.LogEvent_FirstAction("PlacedCard","Card:<NAME>"
					.Replace("<NAME>",m_pCardSpec.CardID));
			}
			
            base.Activate();
			
			// Configure must run before Activate, since the card spec supplies both the log name
			// and the icon.
			m_pSprite_CardIcon = TK2DFactory.Get.CreateSprite(null, m_pCardSpec.ObjectIconLarge[0], 1482f, MTLTK2D.Get.ParentObject.transform);

            // Init values.
            m_bNotifiedBuilding = true;
        }

        public void Configure(string strCardID)
        {
            // Get the spec object.
            m_pCardSpec = CardSpecManager.Get.GetCardSpec(strCardID);
        }

        public override void Update(float fDeltaTime, bool bActiveTool)
        {
            if (bActiveTool)
            {
                // Touch-up only sets flags; tool switching happens here in Update so the tool is
                // not deactivated while its own touch handler runs.
                if (m_bHandleDeactivate == true)
                {
                    // Start a new card tracking process.
                    CardInventoryType pNextInventoryType = m_pCardSpec.InventoryType;
                    // Only the first filter type reopens the inventory, so a card with several
                    // filters returns to that first tab.
                    int iFilter = m_pCardSpec.CardFilterTypes[0];
                    ToolManager.Get.DeactivateActiveTools();
                    Menu_Inventory.Get.Create(pNextInventoryType, iFilter);
                    
                    Menu_WorldEditor.Get.Notify_VaultOpened();
                }

                if (m_bHandlePlaceCard == true)
                {
                    // Mark the card as activated for purchase.
                    CardInventory.Get.ActivateCard(m_pCardSpec);

                    // Start a new tool and configure it for this card.
                    string strNextID = CardInventory.Get.GetNextObjectID(m_pCardSpec);
                    BuildingSpec pNextBuildingSpec = WorldObjectSpecManager.Get.GetBuildingSpec(strNextID);

                    ToolManager.Get.DeactivateActiveTools();
                    // The placement tool starts at the hotel's grid location, which is what lets a
                    // hotel upgrade pass the exact-location test in Tool_PlaceObject.
                    ToolManager.Get.GetTool<Tool_PlaceObject>().Configure(pNextBuildingSpec, m_vPlacingGridLocation, true);
                    ToolManager.Get.ActivateTool<Tool_PlaceObject>();

                    // Flip is applied after activation to match the hotel; the placement tool
                    // itself refuses flips for hotel upgrades.
                    if (m_bFlipped == true) { ToolManager.Get.GetTool<Tool_PlaceObject>().FlipObject(); }
                }
            }
        }

        public override bool Handle_TouchDownAtGridLocation_WhenActive(UnityEngine.Vector2 vTouchLocation, UnityEngine.Vector2 vPreciseGridLocation)
        {
            return true;
        }

        public override bool Handle_TouchMoveAtGridLocation_WhenActive(UnityEngine.Vector2 vTouchLocation, UnityEngine.Vector2 vPreciseGridLocation, out bool bAllowUserControlledWorldViewMovement, out bool bAllowWorldViewAutoScroll)
        {
            // Dragging a card must not pan the view, but auto-scroll near edges stays on.
            bAllowUserControlledWorldViewMovement = false;
            bAllowWorldViewAutoScroll = true;
            
            // Move the card around and check for a hotel under the card.
            m_pSprite_CardIcon.SetPositionXY(vTouchLocation);
          
            // Check for a highlightable hotel under the card's position.
            string strNextID = CardInventory.Get.GetNextObjectID(m_pCardSpec);
            BuildingSpec pNextBuildingSpec = WorldObjectSpecManager.Get.GetBuildingSpec(strNextID);
            BuildingObject pBuilding = WorldObjectManager.Get.GetWorldObjectTouchableAtGridLocation(vPreciseGridLocation.ToV2I(), false) as BuildingObject;

            // Determine the context of the certificate (is it a house or a hotel piece).
            string strHotelID = HouseHotelProgressionManager.Get.GetPreRequisiteHotelID(pNextBuildingSpec.UniqueWorldObjectID);

            // Highlight new objects.
            if (pBuilding != null && pBuilding.IsConstructed() == true && pBuilding.BaseSpec.UniqueWorldObjectID == strHotelID && m_bNotifiedBuilding == false)
            {
                pBuilding.BaseView.Notify_UniqueWorldObjectEnded();
                pBuilding.BaseView.Notify_UniqueObjectHeldOver();
                m_bNotifiedBuilding = true;
            }
            else if (m_bNotifiedBuilding == true)
            {
                // Check if the building is still there and is correct.
                if ((pBuilding != null && pBuilding.IsConstructed() == true && pBuilding.BaseSpec.UniqueWorldObjectID == strHotelID && m_bNotifiedBuilding == true) == false)
                {
                    // Not right or empty. Disable effect and find another view that should be that hotel.
                    BuildingObject pHotel = GetHotel(strHotelID);
                    if (pHotel != null)
                    {
                        pHotel.BaseView.Notify_UniqueObjectHeldOver_Finished();
                        pHotel.BaseView.Notify_UniqueWorldObjectBegan();
                    }

                    m_bNotifiedBuilding = false;
                }
            }

            return true;
        }

        public override bool Handle_TouchUpAtGridLocation_WhenActive(UnityEngine.Vector2 vTouchLocation, UnityEngine.Vector2 vPreciseGridLocation)
        {
            // Check for a highlightable hotel under the card's position.
            string strNextID = CardInventory.Get.GetNextObjectID(m_pCardSpec);
            BuildingSpec pNextBuildingSpec = WorldObjectSpecManager.Get.GetBuildingSpec(strNextID);
            BuildingObject pBuilding = WorldObjectManager.Get.GetWorldObjectTouchableAtGridLocation(vPreciseGridLocation.ToV2I(), false) as BuildingObject;

            // Determine the context of the certificate (is it a house or a hotel piece).
            string strHotelID = HouseHotelProgressionManager.Get.GetPreRequisiteHotelID(pNextBuildingSpec.UniqueWorldObjectID);

            // Toggle off effect and the card tracking process.
            if (pBuilding != null && pBuilding.IsConstructed() == true)
            {
                // Check if the view is the correct (not deleted) view.
                if (pBuilding.BaseSpec.UniqueWorldObjectID == strHotelID)
                {
                    // This hotel building is the valid (not deleted view).
                    pBuilding.BaseView.Notify_UniqueWorldObjectEnded();
                    pBuilding.BaseView.Notify_UniqueObjectHeldOver_Finished();

                    // Present the building view. This is already present and is a valid hotel.
                    m_vPlacingGridLocation = pBuilding.GridLocation;
                    m_bFlipped = pBuilding.Flipped;
                    m_bHandlePlaceCard = true;
                    return true;
                }
                else
                {
                    // Not right. Disable effect and find another view that should be a corresponding hotel.
                    BuildingObject pHotel = GetHotel(strHotelID);
                    if (pHotel != null)
                    {
                        pHotel.BaseView.Notify_UniqueWorldObjectEnded();
                        pHotel.BaseView.Notify_UniqueObjectHeldOver_Finished();
                    }
                }
            }
            else
            {
                // Find another view that should be a corresponding hotel.
                BuildingObject pHotel = GetHotel(strHotelID);
                if (pHotel != null)
                {
                    pHotel.BaseView.Notify_UniqueWorldObjectEnded();
                }
            }

            // Leave the tool since the item was cancelled.
            m_bHandleDeactivate = true;
            return true;
        }

        public override bool Handle_TouchClickAtGridLocation_WhenActive(UnityEngine.Vector2 vTouchLocation, UnityEngine.Vector2 vPreciseGridLocation)
        {
            return true;
        }

        public override bool Handle_TouchPinchAtGridLocation_WhenActive(UnityEngine.Vector2 vTouchLocation0, UnityEngine.Vector2 vTouchLocation1, UnityEngine.Vector2 vPreciseGridLocation0, UnityEngine.Vector2 vPreciseGridLocation1, out bool bAllowUserControlledWorldViewPinch)
        {
            bAllowUserControlledWorldViewPinch = false;
            return true;
        }

        public override void Deactivate()
        {
            m_bHandleDeactivate = false;
            m_bHandlePlaceCard = false;
            m_pCardSpec = null;
            // Clearing both pending flags is what stops Update from switching tools again after
            // deactivation.
            MTLTK2D.SafeDestroy(ref m_pSprite_CardIcon);

            base.Deactivate();
        }

        /// <summary>
        /// Returns null when no hotel of that ID exists; the list element may also not be a
        /// building, which gives null too.
        /// </summary>
        private BuildingObject GetHotel(string strHotelID)
        {
            // Steps: 
            // -1. Get all hotels with matching ID.
            // -2. Take the first one since it does not matter what hotel is highlighted, only the type of hotel (the first object).
            List<WorldObject> lstHotels = WorldObjectOrganizer.Get.GetWorldObjectsWithID(strHotelID);
            if (lstHotels.Count == 0) { return null; }
            return lstHotels[0] as BuildingObject;
        }

        private tk2dSprite m_pSprite_CardIcon = null;

        private CardSpec m_pCardSpec = null;
        private bool m_bHandlePlaceCard = false;
        private bool m_bHandleDeactivate = false;
        private bool m_bNotifiedBuilding = false;

        private bool m_bFlipped = false;
        private Vector2i m_vPlacingGridLocation;
    }
}
