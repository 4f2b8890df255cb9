/*
 * Holds the visual side of one placement: the world object view being moved or previewed, and its
 * context menu. The WorldObject constructor reuses an existing object's view and saves its sorting
 * depth. The spec constructor creates a new preview view that this class owns and destroys. The
 * tool reports each move, flip or art change together with whether the spot is valid. Each such
 * call updates the object view first, then creates or drops the menu and refreshes it. In
 * auto-place mode the menu exists only while the spot is invalid.
 */
using System;
using RALREVAN.WB;

namespace RALREVAN.WB2D
{
    public class ToolView_PlaceObject : IDestroyable
    {
        #region Fields, Properties, and Indexers
        private WorldObjectSpec m_pWorldObjectSpec;
        private WorldObjectView m_pWorldObjectView;
        private ToolContextMenu_PlaceObject m_pContextMenu;
        /// <summary>
        /// The last grid location set; SetFlip, SetArtConfig and Notify_WorldViewChanged reuse it.
        /// </summary>
        private Vector2i m_vGridLocation;
        private bool m_bFlipped;
        private int m_iArtConfigIndex;
        /// <summary>
        /// True only for the WorldObject constructor. It decides whether CancelPlacement restores
        /// the sorting depth and whether Destroy leaves the view alone.
        /// </summary>
        private bool m_bMovingPreExistingObject;
        /// <summary>
        /// Set only by the WorldObject constructor; CancelPlacement restores it.
        /// </summary>
        private int m_iOriginalSortingDepth;
        private Tool_PlaceObject m_pTool;
        #endregion

        #region Creation and Destruction
        /// <summary>
        /// The existing object's depth is saved and then set to 0 for the duration of the
        /// placement.
        /// </summary>
        public ToolView_PlaceObject(WorldObject pWorldObject, Tool_PlaceObject pTool)
        {
            m_pTool = pTool;
            m_pWorldObjectSpec = pWorldObject.BaseSpec;
            m_pWorldObjectView = pWorldObject.BaseView;
            m_bMovingPreExistingObject = true;
            m_iOriginalSortingDepth = pWorldObject.MacroSortingDepth;

            m_pWorldObjectView.Notify_BeingPlaced(true);
            m_pWorldObjectView.SetMacroSortingDepth(0);

            if (!m_pTool.AutoPlace)
            {
                CreateContextMenu();
            }
        }

        /// <summary>
        /// The preview view is created here, so Destroy owns and destroys it.
        /// </summary>
        public ToolView_PlaceObject(WorldObjectSpec pWorldObjectSpec, Tool_PlaceObject pTool)
        {
            m_pTool = pTool;
            m_pWorldObjectSpec = pWorldObjectSpec;
            m_pWorldObjectView = WorldObjectFactory.Get.CreateWorldObjectView(m_pWorldObjectSpec, null, true);
            m_bMovingPreExistingObject = false;
            m_pWorldObjectView.Notify_BeingPlaced(true);
            m_pWorldObjectView.SetMacroSortingDepth(0);

            if (!m_pTool.AutoPlace)
            {
                CreateContextMenu();
            }
        }
        #endregion

        #region Properties and Indexers
        protected WorldObjectSpec WorldObjectSpec { get { return m_pWorldObjectSpec; } }

        public ToolContextMenu_PlaceObject ContextMenu { get { return m_pContextMenu; } }
        #endregion

        #region Methods
        /// <summary>
        /// The view is moved before the menu is touched. An invalid spot always makes sure a menu
        /// exists, even in auto-place mode, so the greyed Confirm can be shown. A valid spot in
        /// auto-place mode drops the menu. Outside auto-place mode, the menu persists once created.
        /// </summary>
        public void SetGridLocation(Vector2i vGridLocation, bool bCanPlaceHere)
        {
            m_vGridLocation = vGridLocation;

            // Must be before the context menu so it will be around.
            m_pWorldObjectView.SetViewPositionFromGridLocationAndFlipStatus(m_vGridLocation, m_bFlipped);
            m_pWorldObjectView.Notify_BeingPlaced(bCanPlaceHere);

            if (!bCanPlaceHere)
            {
                CreateContextMenu();
            }
            else if(m_pTool.AutoPlace)
            {
                RALREVANEngine.SafeDestroy(ref m_pContextMenu);
            }

            if (m_pContextMenu != null)
            {
                m_pContextMenu.SetPosition(m_vGridLocation.ToV2());
                m_pContextMenu.UpdateConfirmButtonStatus(bCanPlaceHere);
            }
        }

        public void Notify_WorldViewChanged()
        {
            if (m_pContextMenu != null)
            {
                m_pContextMenu.SetPosition(m_vGridLocation.ToV2());
                m_pContextMenu.Notify_WorldViewChanged();
            }
        }

        /// <summary>
        /// The flip keeps the grid location, so the menu is not moved; only the art-cost offset and
        /// the Confirm state are refreshed.
        /// </summary>
        public void SetFlip(bool bFlipped, bool bCanPlaceHere)
        {
            m_bFlipped = bFlipped;

            // Must be before the context menu so it will be around.
            m_pWorldObjectView.SetViewPositionFromGridLocationAndFlipStatus(m_vGridLocation, m_bFlipped);
            m_pWorldObjectView.Notify_BeingPlaced(bCanPlaceHere);

            if (!bCanPlaceHere)
            {
                CreateContextMenu();
            }
            else if (m_pTool.AutoPlace)
            {
                RALREVANEngine.SafeDestroy(ref m_pContextMenu);
            }

            if (m_pContextMenu != null)
            {
                m_pContextMenu.UpdateFlippedStatusAndGridAreaSize();
                m_pContextMenu.UpdateConfirmButtonStatus(bCanPlaceHere);
            }
        }

        /// <summary>
        /// The view must be a BuildingView_2D, because the as-cast result is used without a null
        /// check. The view's position is not recomputed here; the current m_vGridLocation is passed
        /// to the art change instead.
        /// </summary>
        public void SetArtConfig(int iArtConfigIndex, bool bCanPlaceHere, bool bHandleVFX = true)
        {
            BuildingView_2D pBuildingView2D = m_pWorldObjectView as BuildingView_2D;

            m_iArtConfigIndex = iArtConfigIndex;

            // Must be before the context menu so it will be around.
            m_pWorldObjectView.Notify_BeingPlaced(bCanPlaceHere);

            pBuildingView2D.SetArtConfig(m_vGridLocation, m_iArtConfigIndex, bHandleVFX);

            if (!bCanPlaceHere)
            {
                CreateContextMenu();
            }
            else if (m_pTool.AutoPlace)
            {
                RALREVANEngine.SafeDestroy(ref m_pContextMenu);
            }

            if (m_pContextMenu != null)
            {
                m_pContextMenu.UpdateFlippedStatusAndGridAreaSize();
                m_pContextMenu.UpdateConfirmButtonStatus(bCanPlaceHere);
            }
        }

        public void Update(float fDeltaTime)
        {
            m_pWorldObjectView.Update(fDeltaTime);

            if (m_pContextMenu != null)
                m_pContextMenu.Update(fDeltaTime);
        }

        /// <summary>
        /// Only an existing object needs restoring: it leaves placement mode and gets its saved
        /// depth back. A new preview is left for Destroy.
        /// </summary>
        public void CancelPlacement()
        {
            if (m_bMovingPreExistingObject)
            {
                m_pWorldObjectView.Notify_DoneBeingPlaced();
                m_pWorldObjectView.SetMacroSortingDepth(m_iOriginalSortingDepth, true);
            }
        }

        public void ConfirmPlacement()
        {
            if (m_bMovingPreExistingObject)
            {
                m_pWorldObjectView.Notify_DoneBeingPlaced();
            }
        }

        /// <summary>
        /// A pre-existing object's view belongs to that object, so only a view this class created
        /// is destroyed.
        /// </summary>
        public void Destroy()
        {
            RALREVANEngine.SafeDestroy(ref m_pContextMenu);

            if (!m_bMovingPreExistingObject)
            {
                RALREVANEngine.SafeDestroy(ref m_pWorldObjectView);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Does nothing when a menu already exists, so repeated invalid updates reuse one menu.
        /// Cycle art is greyed when a building has at most one art spec. Specs that are not
        /// buildings leave it enabled, but only when the tool allows cycling at all.
        /// </summary>
        private void CreateContextMenu()
        {
            if (m_pContextMenu == null)
            {
                bool bAllowCycleArt = false;
                bool bDisableCycleArt = false;
                bool bAllowSell = false;
                bool bAllowStore = false;

                BuildingSpec pBuildingSpec = m_pWorldObjectSpec as BuildingSpec;
                if (pBuildingSpec != null)
                {
                    bDisableCycleArt = pBuildingSpec.AllArtSpecs.Count <= 1;
                }

                bAllowCycleArt = m_pTool.CanCycleArt();
                bAllowSell = m_pTool.CanSell();
                bAllowStore = m_pTool.CanStore();

                m_pContextMenu = ToolFactory.Get.CreateToolContextMenu_PlaceObject(m_pTool, m_pTool.CanFlip(), bAllowCycleArt, 
                                                                                    bDisableCycleArt, bAllowSell, bAllowStore);
            }
        }
        #endregion
    }
}
