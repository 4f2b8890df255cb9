/*
 * Supplies 2D car views: both CreateCarView overloads build a CarView_2D, one from a car and one
 * from a car spec. The latest constructed factory is exposed through Get.
 */
namespace RALREVAN.WB2D
{
    public class CarFactory : RALREVAN.WB.CarFactory
    {
        // Statics
        private static CarFactory s_instance = null;

        static CarFactory()
        {

        }

        public static CarFactory Get
        {
            get { return s_instance; }
        }

        public CarFactory()
        {
            s_instance = this;
        }

        ~CarFactory()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public override RALREVAN.WB.CarView CreateCarView(RALREVAN.WB.Car pCar)
        {
            return new CarView_2D(pCar);
        }

        public override RALREVAN.WB.CarView CreateCarView(RALREVAN.WB.CarSpec pSpec)
        {
            return new CarView_2D(pSpec);
        }
    }
}
