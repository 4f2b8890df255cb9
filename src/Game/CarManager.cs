using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;

using System.Collections.Generic;

namespace Game
{
    /// <summary>
    /// Custom CarManager for the game.
    /// </summary>
    public class CarManager : RALREVAN.WB.CarManager
    {
        private static CarManager s_instance;

        /// <summary>
        /// Constructor.
        /// </summary>
        public CarManager() : base()
        {
            s_instance = this;
        }

        /// <summary>
        /// Static constructor.
        /// </summary>
        static CarManager() { }

        /// <summary>
        /// Returns a reference to the singleton instance of this class.
        /// </summary>
        public static CarManager Get
        {
            get
            {
                return s_instance;
            }
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~CarManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        /// <summary>
        /// Creates all the vehicles set to be created on Startup so that the city won't be empty.
        /// </summary>
        public override void CreateInitialCars()
        {
            // Each entry maps a vehicle key to a count; a count of 0 or less spawns none of that
            // vehicle.
            foreach ( KeyValuePair<string, int> kKeyValuePair in JSONData.Get.Tuning_Game.InitialSpawning.Vehicles )
            {
                for ( int iter = 0; iter < kKeyValuePair.Value; ++iter )
                {
                    SpawnCar( kKeyValuePair.Key, false, false, false, true );
                }
            }

            // The configured vehicles are spawned first, then the base method adds its own initial
            // cars on top of them.
            base.CreateInitialCars();
        }
    }
}
