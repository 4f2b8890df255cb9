/*
 * Creates a static world object either from a spec or from saved data, and builds its view through
 * the factory only after the spec is in place.
 */
namespace RALREVAN.WB
{
    public class StaticWorldObject : WorldObject
    {
        public StaticWorldObject( StaticWorldObjectSpec pSpec )
        {
            SetSpec( pSpec );
            BaseView = WorldObjectFactory.Get.CreateWorldObjectView( pSpec, this, false );
        }

        public StaticWorldObject( int iMode, WorldObjectData pData ) : base( iMode, pData )
        {
            BaseView = WorldObjectFactory.Get.CreateWorldObjectView( BaseSpec, this, false );
        }
    }
}
