using UnityEngine;

namespace RALREVAN.WB
{
	public class ResourceDoober : RALREVAN.TK2D.ResourceDoober
	{
		/// <summary>
		/// These can toggle as you move in/out of the inventory
		/// </summary>
		bool m_bShowInventoryPopupIndicator = true;

        /// <summary>
        /// Float.MinValue and -1 act as "no override" defaults passed straight to the base class.
        /// </summary>
        public ResourceDoober(Vector2? vGridLocation_SpawnPos, Vector2? vScreenLocation_SpawnPos, string strResourceCode, long iResourceValue, string strDooberContext, float fHeightOverride = float.MinValue, float fEjectAngleOverride = float.MinValue, float fEjectionDelayOverride = -1.0f)
            : base(vGridLocation_SpawnPos, vScreenLocation_SpawnPos, strResourceCode, iResourceValue, strDooberContext, fHeightOverride, fEjectAngleOverride, fEjectionDelayOverride)
		{
			
		}
		
		public bool ShowInventoryPopupIndicator
		{
			get { return m_bShowInventoryPopupIndicator; }
			set { m_bShowInventoryPopupIndicator = value; }
		}
		
        // We should never be called in the WB
        protected override Vector2 GetScreenPosition(Vector2 vGridLocation, float fGridHeight)
        {
            // Menu screens have no grid, so grid-to-screen mapping yields a fixed zero.
            return Vector2.zero;
        }

        protected override Vector2 GetWorldPosition(Vector2 vGridLocation, float fGridHeight)
        {
            return Vector2.zero;
        }

        protected override GameObject GetWorldRootObject()
        {
            // Null means there is no world parent for the pickup on these screens.
            return null;
        }

        protected override int GetMinGlobalDepth()
        {
            // Returning -1 keeps depth placement on the 2D HUD depths rather than world depths.
            return -1; // Above the world in 3D is depth -1. Easier to explicitly use 2D HUD depths.
        }
	}
}
