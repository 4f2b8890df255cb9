using RALREVAN.WB;
using RALREVAN.WB2D;

namespace Game
{
    /// <summary>
    /// Custom CarFactory for the game.
    /// </summary>
    public class CarFactory : RALREVAN.WB2D.CarFactory
    {
        private static CarFactory s_instance;

        /// <summary>
        /// Constructor.
        /// </summary>
        public CarFactory() : base()
        {
            s_instance = this;
        }

        /// <summary>
        /// Static constructor.
        /// </summary>
        static CarFactory() { }

        /// <summary>
        /// Returns a reference to the singleton instance of this class.
        /// </summary>
        public static CarFactory Get
        {
            get
            {
                return s_instance;
            }
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~CarFactory()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        /// <summary>
        /// Creates and returns a Car_Game class object.
        /// </summary>
        /// <param name="pSpec">Spec data to use for the new instance.</param>
        /// <returns>A new Car object.</returns>
        public override Car CreateCar( CarSpec pSpec )
        {
            return new Car_Game( pSpec );
        }
    }
}
