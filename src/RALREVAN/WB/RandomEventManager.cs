/*
 * Keeps the last constructed random event manager in a static field for Get, and offers a virtual
 * hook for collected goods, which this class accepts without acting on it.
 */
namespace RALREVAN.WB
{
    public class RandomEventManager : GameComponent
    {
        private static RandomEventManager s_instance;

        public RandomEventManager()
            : base()
        {
            s_instance = this;
        }
        ~RandomEventManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        public static RandomEventManager Get
        {
            get
            {
                return s_instance;
            }
        }

        public virtual void Notify_GoodCollected(ProductionGoodSpec pGoodSpec, BuildingObject pBuildingObject)
        {
            // Not implemented in base class
        }
    }
}
