using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.Util;
using RALREVAN.WB2D;

namespace RALREVAN.WB2D
{
    //........................................
    public class Tool_WorldEditor : Tool
    {
        //-----------------------------------
        public enum Mode
        {
            Scroll,
            DrawRoad,
            DrawSurface,
            EraseRoad,
            EraseSurface
        }

        private enum State
        {
            Initial,
            Drag,
            Confirmation
        }

        //-----------------------------------
        private const float             s_fTouchDelay = 0.5f;

        //-----------------------------------
        private ToolView_WorldEditor_PlaceRoad
                                        m_pView_PlaceRoad;

        private ToolView_WorldEditor_PlaceSurface
                                        m_pView_PlaceSurface;

        private ToolContextMenu_WorldEditor 
                                        m_pContextMenu;

        //-----------------------------------
        private Vector2i                m_vCurrentDrawPosition;

        private RoadSpec                m_pSelectedRoadSpec;

        private IEnumerator             m_pTouchDownCoroutine;

        //-----------------------------------
        private State                   m_eState;

        private Mode                    m_eMode;

        //-----------------------------------
        private int                     m_iSelectedRoadIndex;

        private int                     m_iSelectedSurfaceIndex;

        private static Vector2i         s_vSurfaceSnapSize;

        //-----------------------------------
        public Tool_WorldEditor()
        {

        }

        public override void Activate()
        {
            base.Activate();

            m_vCurrentDrawPosition = new Vector2i();
            m_pSelectedRoadSpec = null;
            m_pTouchDownCoroutine = null;

            // Surface snap size is static and reloaded from tuning on each activation, so a tuning
            // change applies the next time the tool is activated.
            s_vSurfaceSnapSize = 
                new Vector2i(   JSONData.Get.Tuning_WB.WorldEditor.SurfaceSnapX, 
                                JSONData.Get.Tuning_WB.WorldEditor.SurfaceSnapY);
        }

        public override void Deactivate()
        {
            RALREVANEngine.SafeDestroy(ref m_pView_PlaceRoad);
            RALREVANEngine.SafeDestroy(ref m_pView_PlaceSurface);
            RALREVANEngine.SafeDestroy(ref m_pContextMenu);

            base.Deactivate();
        }

        public Mode GetMode()
        {
            return m_eMode;
        }

        public int GetRoadType()
        {
            return m_iSelectedRoadIndex;
        }

        public int GetSurfaceType()
        {
            return m_iSelectedSurfaceIndex;
        }

        public void SetMode(Mode eMode, int iRoadOrSurfaceIndex = 0)
        {
            m_eMode = eMode;
            m_eState = State.Initial;

            // Both indices are reset to -1 so only the one matching the new mode is valid. Getters
            // return -1 for the other.
            m_iSelectedSurfaceIndex = -1;
            m_iSelectedRoadIndex = -1; 
            m_pSelectedRoadSpec = null;

            switch(m_eMode)
            {
                case Mode.Scroll:
                    break;

                case Mode.DrawRoad:
                {
                    m_iSelectedRoadIndex = iRoadOrSurfaceIndex;
                    // The index must be valid for the tuned Roads list, or the list lookup throws.
                    string strRoadPrefix = JSONData.Get.Tuning_WB.WorldEditor.Roads[iRoadOrSurfaceIndex];
                    m_pSelectedRoadSpec = WorldObjectSpecManager.Get.GetRoadSpec_NONE_ForRoadPrefix(strRoadPrefix);
                }
                    break;

                case Mode.DrawSurface:
                {
                    m_iSelectedSurfaceIndex = iRoadOrSurfaceIndex;
                }
                    break;
            }
        }

        public void CancelPlacement()
        {
            RALREVANEngine.SafeDestroy(ref m_pView_PlaceRoad);
            RALREVANEngine.SafeDestroy(ref m_pView_PlaceSurface);
            RALREVANEngine.SafeDestroy(ref m_pContextMenu);

            Menu_WorldEditor.Get.Notify_CancelPlacement();
        }

        public void ConfirmPlacement()
        {
            if(m_eMode == Mode.DrawRoad)
            {
                List<RoadSpec> kSpecList = new List<RoadSpec>();
                List<Vector2i> kLocations = new List<Vector2i>();

                // Throws if no road placement view exists. Callers are expected to confirm only
                // from the Confirmation state, which is entered only after BeginDragMode created
                // the view.
                foreach (var pRoadView in m_pView_PlaceRoad.RoadViews)
                {
                    kSpecList.Add(pRoadView.Spec);
                    kLocations.Add(pRoadView.GridLocation);
                }


                RoadManager.Get.AddRoadsAtLocations(kSpecList, kLocations);

                RALREVANEngine.SafeDestroy(ref m_pView_PlaceRoad);
                ActionTracker.Get.TrackAction("WorldEditor_PlacedRoads", 1L);
            }
            else if(m_eMode == Mode.DrawSurface)
            {
                List<Vector2i> kLocations = m_pView_PlaceSurface.GetLocations();
                foreach(Vector2i vLocation in kLocations)
                {
                    // The spec ID depends only on the selected surface, so it is the same for
                    // every location.
                    string strSurfaceSpecID = JSONData.Get.Tuning_WB.WorldEditor.Surfaces[m_iSelectedSurfaceIndex];
                    WorldSurfaceManager.Get.CreateSurfaceAtLocation(vLocation, strSurfaceSpecID, false, true, false);
                }

                RALREVANEngine.SafeDestroy(ref m_pView_PlaceSurface);
            }
            
            // Menu notification comes last, after the views and context menu are released.
            RALREVANEngine.SafeDestroy(ref m_pContextMenu);

            Menu_WorldEditor.Get.Notify_ConfirmPlacement();
        }

        //-----------------------------------
        public override void Update(float fDeltaTime, bool bActiveTool)
        {
            if(bActiveTool)
            {
                if(m_pView_PlaceRoad != null)
                {
                    m_pView_PlaceRoad.Update(fDeltaTime);
                }

                if(m_pView_PlaceSurface != null)
                {
                    m_pView_PlaceSurface.Update(fDeltaTime);
                }
            }
        }

        //-----------------------------------
        public override void Notify_WorldViewChanged()
        {
            if(m_pContextMenu != null)
            {
                if(m_pView_PlaceRoad != null)
                {
                    // The context menu follows the head cell so its buttons stay beside the
                    // placement when the view scrolls or zooms.
                    m_pContextMenu.UpdateButtonLocations(m_pView_PlaceRoad.HeadView.GridLocation.ToV2());
                }

                if(m_pView_PlaceSurface != null)
                {
                    m_pContextMenu.UpdateButtonLocations(m_pView_PlaceSurface.GetHeadLocation().ToV2());
                }
            }
        }

        //-----------------------------------
        public override bool Handle_TouchDownAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation)
        {
            if(m_eMode == Mode.Scroll || 
                ToolManager.Get.IsToolActive<Tool_PlaceObject>())
            {
                return false;
            }

            Vector2i vLocation = new Vector2i(vPreciseGridLocation);

            switch(m_eState)
            {
                case State.Initial:
                {
                    // A pending hold coroutine means a touch is already being tracked, so a second
                    // touch-down does not start another.
                    if(m_pTouchDownCoroutine == null)
                    {
                        bool bAllowDrawMode = false;

                        if(m_eMode == Mode.DrawRoad)
                        {
                            Vector2i vSnappedLoc = vLocation;
                            WorldGridMath.SnapToGrid(ref vSnappedLoc, GetSnapSize());
                            bAllowDrawMode = RoadManager.Get.CanPlaceAtLocation(vSnappedLoc, true, m_pSelectedRoadSpec);
                        }
                        else if(m_eMode == Mode.EraseRoad)
                        {
                            RoadObject pRoadObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(vLocation) as RoadObject;
                            bAllowDrawMode = (pRoadObject != null && 
                                                    RoadDataManager.Get.GetRoadTuningData(pRoadObject.Spec.UniqueWorldObjectID_Prefix).Editable);
                        }
                        else if(m_eMode == Mode.DrawSurface)
                        {
                            Vector2i vSurfaceLoc = vLocation;
                            Vector2i vSurfaceSize = GetSnapSize();
                            WorldGridMath.SnapToGrid(ref vSurfaceLoc, vSurfaceSize);

                            RALREVAN.WB.WorldSurface pSurface = WorldSurfaceManager.Get.GetSurfaceAtGridLocation(vSurfaceLoc);

                            List<WorldObject> kObjects = WorldObjectManager.Get.GetWorldObjectsWithinSize( vSurfaceLoc, vSurfaceSize);
                            bool bContainsClearableObject = false;
                            for(int i = 0; i < kObjects.Count; ++i)
                            {
                                BuildingObject pBuilding = kObjects[i] as BuildingObject;
                                if(pBuilding != null && pBuilding.IsClearable())
                                {
                                    bContainsClearableObject = true;
                                    break;
                                }
                            }

                            // A surface cell may be drawn only if its whole snapped rect is
                            // buildable, its zones are unlocked, any existing surface there is not
                            // fixed, and no clearable building lies inside.
                            bAllowDrawMode = WorldMap.Get.IsTileRectBuildable(vSurfaceLoc, vSurfaceSize) && 
                                             WorldMapExpansionManager.Get.AreZoneIDsUnlocked(WorldMap.Get.GetZoneIDsOfArea(vSurfaceLoc, vSurfaceSize)) &&
                                             (pSurface == null || (!pSurface.Fixed)) &&
                                             !bContainsClearableObject;
                        }
                        else if(m_eMode == Mode.EraseSurface)
                        {
                            Vector2i vSurfaceLoc = vLocation;
                            Vector2i vSurfaceSize = GetSnapSize();
                            WorldGridMath.SnapToGrid(ref vSurfaceLoc, vSurfaceSize);

                            RALREVAN.WB.WorldSurface pSurface = WorldSurfaceManager.Get.GetSurfaceAtGridLocation(vSurfaceLoc);
                            bAllowDrawMode = (pSurface != null && !pSurface.Fixed);
                        }

                        if(bAllowDrawMode)
                        {
                            m_vCurrentDrawPosition = vLocation;
                            m_pTouchDownCoroutine = TouchDownHandler();
                            RALREVANEngine.Get.StartCoroutine(m_pTouchDownCoroutine);
                            return true;
                        }
                    }                    
                }
                     break;

                case State.Confirmation:
                {
                    // While confirming, touching the snapped head cell again reopens dragging so
                    // the path can be extended. Touches elsewhere are consumed without effect.
                    WorldGridMath.SnapToGrid(ref vLocation, GetSnapSize());

                    if(m_eMode == Mode.DrawRoad && vLocation == m_pView_PlaceRoad.HeadView.GridLocation )
                    {
                        RALREVANEngine.SafeDestroy(ref m_pContextMenu);
                        m_eState = State.Drag;
                    }
                    else if(m_eMode == Mode.DrawSurface && vLocation == m_pView_PlaceSurface.GetHeadLocation() )
                    {
                        RALREVANEngine.SafeDestroy(ref m_pContextMenu);
                        m_eState = State.Drag;
                    }
                }
                    break;

                case State.Drag:
                    break;
            }
            return true;
        }

        public override bool Handle_TouchMoveAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation,
                                                        out bool bAllowUserControlledWorldViewMovement, out bool bAllowWorldViewAutoScroll)
        {
            if(m_eMode == Mode.Scroll || 
                ToolManager.Get.IsToolActive<Tool_PlaceObject>())
            {
                bAllowUserControlledWorldViewMovement = true;
                bAllowWorldViewAutoScroll = false;
                return false;
            }

            Vector2i vLocation = new Vector2i(vPreciseGridLocation);

            switch(m_eState)
            {
                case State.Initial:
                {
                    if(m_pTouchDownCoroutine != null)
                    {
                        // Any move off the touched cell before the hold delay ends starts drawing
                        // at once.
                        if(vLocation - m_vCurrentDrawPosition != Vector2i.zero)
                        {
                            RALREVANEngine.Get.SafeStopCoroutine(ref m_pTouchDownCoroutine);
                            BeginDragMode();
                        }
                        
                        // During drawing the world view cannot be panned by the finger, but it may
                        // auto-scroll at the screen edge so a drag can continue off-screen.
                        bAllowUserControlledWorldViewMovement = false;
                        bAllowWorldViewAutoScroll = true;
                        return true;
                    }
                    else
                    {
                        bAllowUserControlledWorldViewMovement = true;
                        bAllowWorldViewAutoScroll = false;
                        return false;
                    }
                }
                    
                case State.Drag:
                {
                    if(m_eMode == Mode.DrawRoad)
                    {
                        DragRoadOrSurfaceHandler(vLocation);
                    }
                    else if(m_eMode == Mode.EraseRoad)
                    {
                        RoadObject pRoadObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(vLocation) as RoadObject;
                        if(pRoadObject != null  && 
                                RoadDataManager.Get.GetRoadTuningData(pRoadObject.Spec.UniqueWorldObjectID_Prefix).Editable)
                        {
                            AudioManager.Get.PlayAudio(AudioClipContexts.Get.Erase_Road);
                            RoadManager.Get.DestroyRoad(pRoadObject);
                            ActionTracker.Get.TrackAction("WorldEditor_ErasedRoad", 1L);
                        }
                    }
                    else if(m_eMode == Mode.DrawSurface)
                    {
                        DragRoadOrSurfaceHandler(vLocation);
                    }
                    else if(m_eMode == Mode.EraseSurface)
                    {
                        Vector2i vSurfaceLoc = vLocation;
                        Vector2i vSurfaceSize = GetSnapSize();
                        WorldGridMath.SnapToGrid(ref vSurfaceLoc, vSurfaceSize);

                        RALREVAN.WB.WorldSurface pSurface = WorldSurfaceManager.Get.GetSurfaceAtGridLocation(vSurfaceLoc);
                        if(pSurface != null && (!pSurface.Fixed))
                        {
                            AudioManager.Get.PlayAudio(AudioClipContexts.Get.Erase_Surface);
                            WorldSurfaceManager.Get.DestroySurfaceAtLocation(vSurfaceLoc);
                        }
                    }

                    bAllowUserControlledWorldViewMovement = false;
                    bAllowWorldViewAutoScroll = true;
                    return true;
                }

                case State.Confirmation:
                {
                    bAllowUserControlledWorldViewMovement = true;
                    bAllowWorldViewAutoScroll = false;
                    return false;
                }

                default:
                {
                    bAllowUserControlledWorldViewMovement = true;
                    bAllowWorldViewAutoScroll = false;
                    return false;
                }
            }
        }

        public override bool Handle_TouchClickAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation)
        {
            if(ToolManager.Get.IsToolActive<Tool_PlaceObject>())
            {
                return false;
            }

            Vector2i vLocation = new Vector2i(vPreciseGridLocation);
            if(m_eMode == Mode.EraseRoad)
            {
                // A tap in EraseRoad deletes only roads whose tuning marks them editable.
                RoadObject pRoadObject = WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(vLocation) as RoadObject;
                if(pRoadObject != null && 
                                RoadDataManager.Get.GetRoadTuningData(pRoadObject.Spec.UniqueWorldObjectID_Prefix).Editable)
                {
                    RoadManager.Get.DestroyRoad(pRoadObject);

                    Menu_WorldEditor.Get.Notify_RoadErasedWithClick();
                    ActionTracker.Get.TrackAction("WorldEditor_ErasedRoad", 1L);
                }
            }
            else if(m_eMode == Mode.EraseSurface)
            {
                Vector2i vSurfaceLoc = vLocation;
                Vector2i vSurfaceSize = GetSnapSize();
                WorldGridMath.SnapToGrid(ref vSurfaceLoc, vSurfaceSize);

                RALREVAN.WB.WorldSurface pSurface = WorldSurfaceManager.Get.GetSurfaceAtGridLocation(vSurfaceLoc);
                if(pSurface != null && (!pSurface.Fixed))
                {
                    // The menu is notified only if the manager reports that a surface was actually
                    // removed.
                    if(WorldSurfaceManager.Get.DestroySurfaceAtLocation(vSurfaceLoc))
                    {
                        Menu_WorldEditor.Get.Notify_SurfaceErasedWithClick();
                    }
                }
            }
            return true;
        }

        public override bool Handle_TouchUpAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation)
        {
            if(m_eMode == Mode.Scroll || 
                ToolManager.Get.IsToolActive<Tool_PlaceObject>())
            {
                return false;
            }

            // A still-pending coroutine means the finger lifted before the hold delay and without
            // moving: a quick tap.
            bool bQuickEnd = (m_pTouchDownCoroutine != null);
            RALREVANEngine.Get.SafeStopCoroutine(ref m_pTouchDownCoroutine);

            switch(m_eState)
            {
                case State.Initial:
                {
                    if(m_eMode == Mode.DrawRoad)
                    {
                        // A quick tap in draw mode places one cell and goes straight to
                        // confirmation.
                        if(bQuickEnd)
                        {
                            BeginDragMode();
                            m_eState = State.Confirmation;
                            m_pContextMenu = new ToolContextMenu_WorldEditor(this);
                            m_pContextMenu.UpdateButtonLocations(m_pView_PlaceRoad.HeadView.GridLocation.ToV2());
                            return true;
                        }
                    }
                    else if(m_eMode == Mode.DrawSurface)
                    {
                        if(bQuickEnd)
                        {
                            BeginDragMode();
                            m_eState = State.Confirmation;
                            m_pContextMenu = new ToolContextMenu_WorldEditor(this);
                            m_pContextMenu.UpdateButtonLocations(m_pView_PlaceSurface.GetHeadLocation().ToV2());
                            return true;
                        }
                    }
                }
                    break;

                case State.Drag:
                {
                    if(m_eMode == Mode.DrawRoad)
                    {
                        m_eState = State.Confirmation;
                        m_pContextMenu = new ToolContextMenu_WorldEditor(this);

                        m_pContextMenu.UpdateButtonLocations(m_pView_PlaceRoad.HeadView.GridLocation.ToV2());
                    }
                    else if(m_eMode == Mode.EraseRoad)
                    {
                        Menu_WorldEditor.Get.Notify_EraseRoadFinished();
                        m_eState = State.Initial;
                    }
                    else if(m_eMode == Mode.DrawSurface)
                    {
                        m_eState = State.Confirmation;
                        m_pContextMenu = new ToolContextMenu_WorldEditor(this);

                        m_pContextMenu.UpdateButtonLocations(m_pView_PlaceSurface.GetHeadLocation().ToV2());
                    }
                    else if(m_eMode == Mode.EraseSurface)
                    {
                        Menu_WorldEditor.Get.Notify_EraseSurfaceFinished();
                        m_eState = State.Initial;
                    }
                }
                    break;
            }

            // Always false, even after handling the release.
            return false;
        }

        public override bool Handle_TouchPinchAtGridLocation_WhenActive    ( 
                                                        Vector2 vTouchLocation0, Vector2 vTouchLocation1, 
                                                        Vector2 vPreciseGridLocation0, Vector2 vPreciseGridLocation1,
                                                        out bool bAllowUserControlledWorldViewPinch)
        {
            if(m_eMode == Mode.Scroll || 
                ToolManager.Get.IsToolActive<Tool_PlaceObject>())
            {
                bAllowUserControlledWorldViewPinch = true;
                return false;
            }

            switch(m_eState)
            {
                case State.Initial:
                {
                    // A second finger during the hold cancels the pending drag so the pinch can
                    // zoom the view.
                    RALREVANEngine.Get.SafeStopCoroutine(ref m_pTouchDownCoroutine);
                    bAllowUserControlledWorldViewPinch = true;
                    return false;
                }

                case State.Drag:
                {
                    bAllowUserControlledWorldViewPinch = false;
                    return true;
                }

                case State.Confirmation:
                {
                    bAllowUserControlledWorldViewPinch = true;
                    return false;
                }

                default:
                {
                    bAllowUserControlledWorldViewPinch = true;
                    return false;
                }
            }
        }

        public override bool AllowAutoScrollNearScreenEdge()
        {
            return true;
        }

        public override bool AllowRunWithOtherActiveTools()
        {
            return true;
        }

        public bool IsSpaceOpen(Vector2i vGridLocation, Vector2i vSize)
        {
            if(Active && m_eMode == Mode.DrawRoad)
            {
                if(m_pView_PlaceRoad != null)
                {
                    // While a road is being laid out, cells under pending road views count as
                    // occupied even though nothing is built there yet.
                    return !m_pView_PlaceRoad.IsAreaOverRoadViews(vGridLocation, vSize);
                }
            }
            return true;
        }

        //-----------------------------------
        private Vector2i GetSnapSize()
        {
            if(m_eMode == Mode.DrawRoad || m_eMode == Mode.EraseRoad)
            {
                // Road modes read the snap size from the selected road spec. SetMode clears that
                // spec for EraseRoad, so any path that snaps in EraseRoad depends on the spec
                // being non-null here.
                return m_pSelectedRoadSpec.DefaultArtSpec.SnapSize;
            }
            else if(m_eMode == Mode.DrawSurface || m_eMode == Mode.EraseSurface)
            {
                return s_vSurfaceSnapSize;
            }

            // Outside the four draw and erase modes there is no grid to snap to, so zero is
            // returned; callers only reach this in those modes.
            return Vector2i.zero;
        }

        private void DragRoadOrSurfaceHandler(Vector2i vGridLocation)
        {
            //Snap our drag to our road size grid locations
            Vector2i vSnapSize = GetSnapSize();
            WorldGridMath.SnapToGrid( ref vGridLocation, vSnapSize);

            //We moved within this grid square, don't do anything
            if(vGridLocation == m_vCurrentDrawPosition)
            {
                return;
            }
             
            //If we are going back to a road we've already placed, then quit adding out way
            if(m_eMode == Mode.DrawRoad && m_pView_PlaceRoad.IsGridLocationInHeadView(vGridLocation))
            {
                m_vCurrentDrawPosition = vGridLocation;
                return;
            }
            else if(m_eMode == Mode.DrawSurface && m_pView_PlaceSurface.IsGridLocationInHeadView(vGridLocation))
            {
                m_vCurrentDrawPosition = vGridLocation;
                return;
            }


            //There are two axes we can travel on, just break it down to the closest axis
            Vector2i vDirectionVector = vGridLocation - m_vCurrentDrawPosition;
            Vector2i vOffset = new Vector2i(Mathf.Abs(vDirectionVector.x), Mathf.Abs(vDirectionVector.y));

            //We can only add single road objects right now, because of the way the direction vector justifies when it goes one direction or the other
            if(m_eMode == Mode.DrawRoad)
            {
                // A road drag that jumps more than one snap cell on either axis in a single move
                // is ignored. Only neighbouring cells get appended, and the draw position stays
                // put until the finger comes back within range.
                if(vOffset.x > vSnapSize.x || vOffset.y > vSnapSize.y)
                {
                    return;
                }
            }

            bool bFullyExpanded = true;

            // Each pass steps one snap cell along the axis with the larger remaining offset, so a
            // diagonal drag becomes an L-shaped staircase of cells. Example: snap (2,2), offset
            // (4,2) steps x first, then y on the tie, then x.
            while(vOffset.x + vOffset.y > 0)
            {
                //Our vector would be longer if we were just a two dimensional line
                //Here we are taking the closest item, adding one square worth, then comparing again
                //If we are equal, we will go the direction of X (per the if statement structure)
                if(vOffset.x > vOffset.y)
                {
                    if(vDirectionVector.x > 0)
                    {
                        vDirectionVector.x -= vSnapSize.x;
                    }
                    else    
                    {
                        vDirectionVector.x += vSnapSize.x;
                    }
                }
                else
                {
                    if(vDirectionVector.y > 0)
                    {
                        vDirectionVector.y -= vSnapSize.y;
                    }
                    else    
                    {
                        vDirectionVector.y += vSnapSize.y;
                    }
                }

                // The remaining direction vector is the distance still to travel, so subtracting
                // it from the target gives the cell reached after this step.
                Vector2i vTestVector = vGridLocation - vDirectionVector;
                if(m_eMode == Mode.DrawRoad)
                {
                    //Is this road buildable?
                    if(!RoadManager.Get.CanPlaceAtLocation(vTestVector, true, m_pSelectedRoadSpec))
                    {
                        bFullyExpanded = false;
                        break;
                    }
                }
                else if(m_eMode == Mode.DrawSurface)
                {
                    List<WorldObject> kObjects = WorldObjectManager.Get.GetWorldObjectsWithinSize( vTestVector, vSnapSize);
                    bool bContainsClearableObject = false;
                    for(int i = 0; i < kObjects.Count; ++i)
                    {
                        BuildingObject pBuilding = kObjects[i] as BuildingObject;
                        if(pBuilding != null && pBuilding.IsClearable())
                        {
                            bContainsClearableObject = true;
                            break;
                        }
                    }
                    
                    if(!WorldMap.Get.IsTileRectBuildable(vTestVector, vSnapSize) || 
                       !WorldMapExpansionManager.Get.AreZoneIDsUnlocked(WorldMap.Get.GetZoneIDsOfArea(vTestVector, vSnapSize)) || 
                       bContainsClearableObject)
                    {
                        // A blocked surface cell stops expansion but leaves bFullyExpanded true.
                        // The draw position still jumps to the target, so the blocked stretch is
                        // skipped rather than retried.
                        break;
                    }

                    Vector2i vSurfaceLoc = vTestVector;
                    WorldGridMath.SnapToGrid(ref vSurfaceLoc, vSnapSize);
                    RALREVAN.WB.WorldSurface pSurface = WorldSurfaceManager.Get.GetSurfaceAtGridLocation(vSurfaceLoc);
                    if(pSurface != null && pSurface.Fixed)
                    {
                        break;
                    }
                }

                if(m_eMode == Mode.DrawRoad)
                {
                    // Cells already in the head view are passed over without adding, so
                    // re-entering the head does not duplicate a view.
                    if(!m_pView_PlaceRoad.IsGridLocationInHeadView(vTestVector) && !AddPath(vTestVector))
                    {
                        bFullyExpanded = false;
                        break;
                    }
                }
                else if(!m_pView_PlaceSurface.IsGridLocationInHeadView(vTestVector) && !AddPath(vTestVector))
                {
                    bFullyExpanded = false;
                    break;
                }
                

                vOffset = new Vector2i(Mathf.Abs(vDirectionVector.x), Mathf.Abs(vDirectionVector.y));    
            }
            
            // On a blocked or failed step the draw position stays at the last accepted cell, so
            // the next move resumes from there instead of skipping the gap.
            if(bFullyExpanded)
            {
                //We don't necessarily sort to the vTestVector, because when it fails it sets the grid individually, so we
                //use the original vGridLocation as our final destination
                m_vCurrentDrawPosition = vGridLocation;
            }    
        }

        private bool AddPath(Vector2i vGridLocation)
        {
            if(m_eMode == Mode.DrawRoad)
            {
                if(m_pView_PlaceRoad.RoadViews.Count > 1)
                {
                    //Now check the last path, do any of previous roadviews overlap
                    for(int i = 0; i < m_pView_PlaceRoad.RoadViews.Count; ++i)
                    {
                        RoadView_2D pRoadView = m_pView_PlaceRoad.RoadViews[i];
                        if(RoadManager.Get.AreRoadsOverlapping( pRoadView.Spec, pRoadView.GridLocation, 
                                                                m_pSelectedRoadSpec, vGridLocation))
                        {
                            //weh, you backtracked to the last one, get rid of the head
                            ToolView_WorldEditor_PlaceRoad.PathData kPathData = m_pView_PlaceRoad.ViewPath[m_pView_PlaceRoad.ViewPath.Count-2];
                            if(i == kPathData.iViewIndex)
                            {
                                m_pView_PlaceRoad.DestroyCurrentHead();
                            }
                            else
                            {
                                // Overlap with an older road view reuses that view at the new
                                // location instead of stacking a second road on it.
                                m_pView_PlaceRoad.UpdateExistingRoadView(i, vGridLocation);
                            }
                            
                            return true;
                        }
                    }
                }

                return m_pView_PlaceRoad.AddViewAtLocation(vGridLocation);
            }
            else if(m_eMode == Mode.DrawSurface)
            {
                Vector2i? vPrehead = m_pView_PlaceSurface.GetPreHeadLocation();
                // Moving onto the cell just before the head undoes the last surface cell, which
                // lets a drag retract its own trail.
                if(vPrehead.HasValue && RALREVAN.Util.Math.SafeEquals(vPrehead.Value,vGridLocation))
                {
                    m_pView_PlaceSurface.DestroyCurrentHead();
                }
                else
                {
                    m_pView_PlaceSurface.AddViewAtLocation(vGridLocation);
                }
                
                return true;
            }
            return false;
        }

        private IEnumerator TouchDownHandler()
        {
            // A hold of this length without movement starts drag drawing. Movement before then
            // starts it at once (touch move), and lifting before then turns into a single-cell
            // placement awaiting confirmation (touch up).
            yield return new WaitForSeconds(s_fTouchDelay);

            // Cleared before BeginDragMode so the touch handlers see no pending hold and do not
            // stop or restart this coroutine.
            m_pTouchDownCoroutine = null;

            bool bHandleDrag = true;
            if(m_eMode == Mode.DrawSurface)
            {
                BuildingObject pBuildingObject = WorldObjectManager.Get.GetWorldObjectTouchableAtGridLocation(m_vCurrentDrawPosition, true) as BuildingObject;
                if(pBuildingObject != null)
                {
                    // On a surface hold over a movable building, drag drawing is suppressed so the
                    // hold can go to moving that building.
                    bHandleDrag = !pBuildingObject.CanMove();
                }
            }

            if(bHandleDrag)
            {
                BeginDragMode();
            }
        }

        private void BeginDragMode()
        {
            m_eState = State.Drag;
            Menu_WorldEditor.Get.Notify_DragDrawStarted();

            if(m_eMode == Mode.DrawRoad)
            {
                // The touch position is snapped here, not when stored, because the raw cell is
                // still needed for the move-threshold test in Initial.
                WorldGridMath.SnapToGrid( ref m_vCurrentDrawPosition, GetSnapSize());
                // A new placement view is created on each drag start. Any earlier one is expected
                // to have been destroyed by confirm or cancel.
                m_pView_PlaceRoad = new ToolView_WorldEditor_PlaceRoad(m_pSelectedRoadSpec);
                m_pView_PlaceRoad.AddViewAtLocation(m_vCurrentDrawPosition);
            }
            else if(m_eMode == Mode.DrawSurface)
            {
                WorldGridMath.SnapToGrid( ref m_vCurrentDrawPosition, GetSnapSize());
                m_pView_PlaceSurface = new ToolView_WorldEditor_PlaceSurface(m_iSelectedSurfaceIndex);
                m_pView_PlaceSurface.AddViewAtLocation(m_vCurrentDrawPosition);
            }
        }
    }
}
