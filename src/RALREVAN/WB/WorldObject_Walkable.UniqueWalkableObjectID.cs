/*
 * Declares the kinds of walkable object as an enum ending in a COUNT entry; every concrete
 * subclass reports its kind through UniqueWalkableID.
 */
namespace RALREVAN.WB
{
    public abstract partial class WorldObject_Walkable
    {
        public enum UniqueWalkableObjectID
        {
            BuildingObject,
            BorderObject,
            RoadObject,
            COUNT
        }
        public abstract UniqueWalkableObjectID UniqueWalkableID { get; }
    }
}
