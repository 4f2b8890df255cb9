/*
 * Registers the 2D engine as a static singleton between Awake and OnDestroy. On quit, after the
 * base quit handling runs, it sets all materials to white through ObjectIntensityManager.
 */
using RALREVAN.TK2D;

namespace RALREVAN.WB2D
{
    public class Engine : RALREVAN.WB.Engine
    {
        private static Engine s_instance = null;

        static public Engine Get { get { return s_instance; } }

        // Mono Overrides
        protected override void Awake()
        {
            base.Awake();
            s_instance = this;
        }

        protected override void OnDestroy()
        {
            s_instance = null;
            base.OnDestroy();
        }

        protected override void OnApplicationQuit()
        {
            base.OnApplicationQuit();
            ObjectIntensityManager.Get.SetAllMaterialsToWhite();
        }
    }
}
