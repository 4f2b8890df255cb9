/*
 * Holds a surface's spec, grid location and fixed flag, all set only in the constructor and then
 * exposed read-only, with the grid location visible only to subclasses. Destroy does nothing by
 * default, and subclasses can override it.
 */
namespace RALREVAN.WB
{
    public class WorldSurface : IDestroyable
    {
        private WorldSurfaceSpec m_pSpec;
        private Vector2i m_vGridLocation;
        private bool m_bFixed;

        public WorldSurface(Vector2i vGridLocation, WorldSurfaceSpec pSurfaceSpec, bool bFixed)
        {
            m_vGridLocation = vGridLocation;
            m_pSpec = pSurfaceSpec;
            m_bFixed = bFixed;
        }

        protected Vector2i GridLocation { get { return m_vGridLocation; } }

        public WorldSurfaceSpec Spec { get { return m_pSpec; } }
        public bool Fixed { get { return m_bFixed; } }

        public virtual void Destroy() { }
    }
}
