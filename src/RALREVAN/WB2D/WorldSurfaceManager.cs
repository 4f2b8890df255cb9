using UnityEngine;

namespace RALREVAN.WB2D
{
    /// <summary>
    /// Manager class that controls surfaces present in the world and their associated spec(s).
    /// This class extends the base WorldSurfaceManager to override methods
    /// </summary>
    public class WorldSurfaceManager : RALREVAN.WB.WorldSurfaceManager
    {
        #region SINGLETON

        private static WorldSurfaceManager  s_instance = null;

        public static WorldSurfaceManager Get  { get { return s_instance; } }

        #endregion SINGLETON

        #region CONSTRUCTORS

        public WorldSurfaceManager()
        {
            s_instance = this;
        }

        ~WorldSurfaceManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        #endregion CONSTRUCTORS

        #region METHODS

        /// <summary>
        /// This method creates a surface, with visuals if requested
        /// </summary>
        /// <param name="vGridLocation"></param>
        /// <param name="strSurfaceID"></param>
        /// <param name="bFixedSurface"></param>
        /// <param name="bCreateVisual"></param>
        /// <returns></returns>
        protected override WB.WorldSurface CreateSurfaceImpl(Vector2i vGridLocation, string strSurfaceID, bool bFixedSurface, bool bCreateVisual)
        {
            WB.WorldSurfaceSpec pSpec = WB.WorldSurfaceSpecManager.Get.GetSurfaceSpec(strSurfaceID);
            if (bCreateVisual)
            {
                // Only the WB2D subclass creates visuals, and it is given false for its third
                // argument.
                return new WorldSurface(vGridLocation, pSpec, false, bFixedSurface);
            }
            else
            {
                // The base WorldSurface is created without visuals.
                return new WB.WorldSurface(vGridLocation, pSpec, bFixedSurface);
            }
        }

        #endregion METHODS
}
}
