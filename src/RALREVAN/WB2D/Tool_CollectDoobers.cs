/*
 * Implements a drag-to-collect gesture for resource doobers. When no tool blocks it, a touch-down
 * near collectible doobers activates Tool_CollectDoobers at that spot. From then on the pool
 * sprite follows the finger, and every collectible doober within the tuned radius is collected on
 * touch-down and on move. Lifting the finger sets a flag, and the next active Update deactivates
 * the tools, which destroys the view.
 */
using RALREVAN.TK2D;
using RALREVAN.WB;
using UnityEngine;

namespace RALREVAN.WB2D
{
    public class ToolView_CollectDoobers : IDestroyable
    {
        /// <summary>
        /// A pool sprite drawn at the doober pool depth and scaled to the collection circle.
        /// </summary>
        private tk2dSprite m_pSprite_Pool;

        public ToolView_CollectDoobers()
        {
            m_pSprite_Pool = TK2DFactory.Get.CreateSprite(null, "PH_WonderPool", SpriteDepths.Get.InGame_ResourceDooberPool, MTLTK2D.Get.ParentObject.transform);
        }

        public void Destroy()
        {
            MTLTK2D.SafeDestroy<tk2dSprite>(ref m_pSprite_Pool);
        }

        public void SetPositionAndSize(Vector2 vPos, float fRadius)
        {
            m_pSprite_Pool.SetPositionXY(vPos);
            // The radius becomes a square of its diameter, e.g. a radius of 40 gives 80 by 80.
            float dimensions = 2 * fRadius;
            m_pSprite_Pool.SetScaleForSize(dimensions, dimensions);
        }

        public void Update(float fDeltaTime)
        {

        }
    }

    public class Tool_CollectDoobers : Tool
    {
        /// <summary>
        /// Created in Activate and destroyed in Deactivate, so it exists only while the tool is
        /// active.
        /// </summary>
        private ToolView_CollectDoobers m_pView;
        private float m_fRadius;
        private Vector2 m_vPreciseGridLocation;
        /// <summary>
        /// Set on touch-up so deactivation waits for the next Update while the tool is active.
        /// </summary>
        private bool m_bHandleDeactivate;

        public Tool_CollectDoobers()
        {

        }

        /// <summary>
        /// Must be called before the tool is activated, since Activate uses this location for the
        /// first collection.
        /// </summary>
        public void Configure(Vector2 vPreciseGridLocation)
        {
            m_vPreciseGridLocation = vPreciseGridLocation;
        }

        #region INHERITED

        public override void Activate()
        {
            base.Activate();

            // Reset so a flag left from a previous activation does not end this one at once.
            m_bHandleDeactivate = false;

            // Only the x component of the tuned radius is used.
            m_fRadius = JSONData.Get.Tuning_WB.ResourceDoobers.BaseCollectionRadius.V2.x;

            m_pView = new ToolView_CollectDoobers();
            m_pView.SetPositionAndSize(WorldView.Get.GetScreenPositionFromGridLocation(m_vPreciseGridLocation), m_fRadius);

            // Collects at the touched spot at once, without waiting for a move.
            CollectNearbyDoobers(m_vPreciseGridLocation);
        }

        public override void Deactivate()
        {
            RALREVANEngine.SafeDestroy<ToolView_CollectDoobers>(ref m_pView);
            base.Deactivate();
        }

        public override void Update(float fDeltaTime, bool bActiveTool)
        {
            if (bActiveTool)
            {
                m_pView.Update(fDeltaTime);

                // Deactivation happens here, in the next active Update, rather than inside the
                // touch-up handler.
                if (m_bHandleDeactivate)
                {
                    ToolManager.Get.DeactivateActiveTools();
                }
            }
        }

        public override void Notify_WorldViewChanged()
        {

        }

        public override bool Handle_TouchDownAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation)
        {
            m_pView.SetPositionAndSize(WorldView.Get.GetScreenPositionFromGridLocation(vPreciseGridLocation), m_fRadius);
            CollectNearbyDoobers(vPreciseGridLocation);
            return true;
        }

        public override bool Handle_TouchMoveAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation, out bool bAllowUserControlledWorldViewMovement, out bool bAllowWorldViewAutoScroll)
        {
            m_pView.SetPositionAndSize(WorldView.Get.GetScreenPositionFromGridLocation(vPreciseGridLocation), m_fRadius);
            CollectNearbyDoobers(vPreciseGridLocation);
            // Dragging moves the pool instead of panning the view, and auto-scroll near the screen
            // edge is allowed (see AllowAutoScrollNearScreenEdge).
            bAllowUserControlledWorldViewMovement = false;
            bAllowWorldViewAutoScroll = true;
            return true;
        }

        public override bool Handle_TouchClickAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation)
        {
            return true;
        }

        public override bool Handle_TouchUpAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation)
        {
            m_bHandleDeactivate = true;
            return true;
        }

        public override bool Handle_TouchDownAtGridLocation_WhenInactive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation)
        {
            if (Menu_WorldEditor.Get.Showing)
            {
                return false;
            }

            // Goes on only if no tool is active or the tool manager lets doober collection cancel
            // active tools.
            if (!ToolManager.Get.AnyToolsActive() || ToolManager.Get.AllowResourceDooberCollectionToCancelTools())
            {
                float fRadiusToCheck = JSONData.Get.Tuning_WB.ResourceDoobers.BaseCollectionRadius.V2.x;
                // The radius is squared before the query, e.g. 40 becomes 1600, the same form
                // CollectNearbyDoobers passes.
                fRadiusToCheck = fRadiusToCheck * fRadiusToCheck;

                // This check uses the raw touch screen position, while collection converts the
                // grid location to a screen position.
                var lstResourceDoobers = RALREVAN.WB.ResourceDooberManager.Get.GetCollectibleResourceDoobersNearScreenPosition(vTouchLocation, fRadiusToCheck);

                if (lstResourceDoobers.Count > 0)
                {
                    // Other active tools are deactivated before this tool is configured and
                    // activated, and the touch is reported as handled.
                    ToolManager.Get.DeactivateActiveTools();
                    ToolManager.Get.GetTool<Tool_CollectDoobers>().Configure(vPreciseGridLocation);
                    ToolManager.Get.ActivateTool<Tool_CollectDoobers>();
                    return true;
                }
            }

            return false;
        }

        public override bool AllowAutoScrollNearScreenEdge()
        {
            return true;
        }

        #endregion // INHERITED

        private void CollectNearbyDoobers(Vector2 vPreciseGridLocation)
        {
            // Every collectible doober within the radius of the grid location's screen position is
            // collected; an empty list collects nothing.
            Vector2 vScreenPositionCenter = WorldView.Get.GetScreenPositionFromGridLocation(vPreciseGridLocation);
            var lstResourceDoobers = RALREVAN.WB.ResourceDooberManager.Get.GetCollectibleResourceDoobersNearScreenPosition(vScreenPositionCenter, m_fRadius * m_fRadius);

            foreach (var pResourceDoober in lstResourceDoobers)
            {
                RALREVAN.WB.ResourceDooberManager.Get.CollectDoober(pResourceDoober);
            }
        }
    }
}
