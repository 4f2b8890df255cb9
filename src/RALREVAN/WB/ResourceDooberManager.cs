/*
 * Adds world-object spawning to the TK2D doober manager. It gets a spawn marker offset and height
 * on the object through GameUtility, adds the offset to the object's grid location, and hands that
 * point to the base grid-location creators. Both methods can also turn off the inventory popup
 * indicator on the doobers they create.
 */
using System.Collections.Generic;

using UnityEngine;

using RALREVAN.Util;

namespace RALREVAN.WB
{
    public class ResourceDooberManager : RALREVAN.TK2D.ResourceDooberManager
    {
        private static ResourceDooberManager s_instance;

        public ResourceDooberManager()
            : base()
        {
            s_instance = this;
        }
        ~ResourceDooberManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        public static ResourceDooberManager Get
        {
            get
            {
                return s_instance;
            }
        }

        // World Coordinates
        public TK2D.ResourceDoober CreateResourceDooberAtWorldObject(WorldObject pWorldObject, string strResourceID, int iResourceCount, string strDooberContext, bool bShowInventoryPopupIndicator = true)
        {
            Vector2 vGridLocation;
            float fGridHeight;
            // Both marker names are passed so that GameUtility can fill in the offset and height.
            // The next line adds the offset to the object's grid location.
            GameUtility.GetGridLocationAndHeightForMarker(pWorldObject, "Resource Doober Spawn (good)", "Resource Doober Spawn On Ground (good)", out vGridLocation, out fGridHeight);
            // For example, an object at grid (10, 4) with a marker offset of (0.5, 1) spawns the
            // doober at (10.5, 5).
            TK2D.ResourceDoober pDoober = CreateResourceDooberAtGridLocation(pWorldObject.GridLocation.ToV2()+vGridLocation, strResourceID, iResourceCount, strDooberContext, fGridHeight);
            // The flag is written only when it is false, so otherwise the doober keeps its own
            // default. The doober must be a WB ResourceDoober for the cast to yield an object.
            if (bShowInventoryPopupIndicator == false) (pDoober as ResourceDoober).ShowInventoryPopupIndicator = bShowInventoryPopupIndicator;
            return pDoober;
        }

        // World Coordinates
        public List<TK2D.ResourceDoober> CreateResourceDoobersAtWorldObject(WorldObject pWorldObject, ResourceCollection pResourceCollection, string strDooberContext, bool bShowInventoryPopupIndicator = true)
        {
            Vector2 vGridLocation;
            float fGridHeight;
            GameUtility.GetGridLocationAndHeightForMarker(pWorldObject, "Resource Doober Spawn (good)", "Resource Doober Spawn On Ground (good)", out vGridLocation, out fGridHeight);
            List<TK2D.ResourceDoober> result = CreateResourceDoobersAtGridLocation(pWorldObject.GridLocation.ToV2()+vGridLocation, fGridHeight, pResourceCollection, strDooberContext);
            // The same rule is applied to every doober in the returned list.
            if (bShowInventoryPopupIndicator == false)
                for (int i = 0; i < result.Count; i++)
                {
                    ResourceDoober doober = result[i] as ResourceDoober;
                    doober.ShowInventoryPopupIndicator = bShowInventoryPopupIndicator;
                }
            return result;
        }
    }
}
