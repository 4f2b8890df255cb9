/*
 * Unity runs this hook before the first scene loads, so PushNotificationManager is registered with
 * the engine before any scene code can look it up.
 */
namespace RALREVAN.Prime31 {
	
	using RALREVAN;
	using RALREVAN.Prime31;

	public class GameComponentRegistrar
	{
		[UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.BeforeSceneLoad)]
		public static void RegisterGameComponentTypes()
		{
			RALREVANEngine.Get.RegisterGameComponentType<PushNotificationManager> ();
		}
	}
}
