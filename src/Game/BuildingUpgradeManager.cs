using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;

namespace Game
{
    /// <summary>
    /// Custom BuildingUpgradeManager for the game.
    /// </summary>
    public class BuildingUpgradeManager : RALREVAN.WB.BuildingUpgradeManager
    {
        private static BuildingUpgradeManager s_instance;

        /// <summary>
        /// Constructor.
        /// </summary>
        public BuildingUpgradeManager() : base()
        {
            s_instance = this;
        }

        /// <summary>
        /// Static constructor.
        /// </summary>
        static BuildingUpgradeManager() { }

        /// <summary>
        /// Returns a reference to the singleton instance of this class.
        /// </summary>
        public static BuildingUpgradeManager Get
        {
            get
            {
                return s_instance;
            }
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~BuildingUpgradeManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
    }
}
