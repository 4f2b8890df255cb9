/*
 * Abstract singleton that builds cars: CreateCar makes a plain Car from a spec unless a subclass
 * overrides it. Subclasses must supply the views for a car or a spec.
 */
using UnityEngine;

namespace RALREVAN.WB {
public abstract class CarFactory : GameComponent {
	private static CarFactory s_instance;

	public static CarFactory Get {
		get {
			return s_instance;
		}
	}

	public CarFactory() {
		s_instance = this;
	}

	~CarFactory() {
		if (ReferenceEquals(s_instance, this)) s_instance = null;
	}

    public virtual Car CreateCar(CarSpec pSpec) => new Car(pSpec);

    public abstract CarView CreateCarView(Car pCar);

    public abstract CarView CreateCarView(CarSpec pSpec);
}
}
