/*
 * Builds flying object groups, flying objects and their 2D views. Each method constructs a new
 * instance from the spec and group data, and flying objects also take a spawn point. The latest
 * constructed factory is exposed through Get, and its finalizer clears that reference only if it
 * still points at itself.
 */
namespace RALREVAN.WB2D
{
    using RALREVAN.WB;
    using UnityEngine;
    using Debug = RALREVAN.WB.DebugCommandHandler;

    public class FlyingObjectFactory : GameComponent
    {
        private static FlyingObjectFactory s_instance = null;

        static FlyingObjectFactory()
        {

        }

        public static FlyingObjectFactory Get
        {
            get { return s_instance; }
        }

        public FlyingObjectFactory()
        {
            s_instance = this;
        }

        ~FlyingObjectFactory()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        // Methods
        public FlyingObjectGroup CreateFlyingObjectGroup(FlyingObjectSpec pSpec, FlyingObjectGroupData pGroupData)
        {
            return new FlyingObjectGroup(pSpec, pGroupData);
        }

        public FlyingObject CreateFlyingObject(FlyingObjectSpec pSpec, FlyingObjectGroupData pGroupData, Vector2 vSpawnPoint)
        {
            return new FlyingObject(pSpec, pGroupData, vSpawnPoint);
        }

        public FlyingObjectView_2D CreateFlyingObjectView(FlyingObjectSpec pSpec, FlyingObjectGroupData pGroupData)
        {
            return new FlyingObjectView_2D(pSpec, pGroupData);
        }
    }
}
