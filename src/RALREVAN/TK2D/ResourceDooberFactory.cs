using UnityEngine;

namespace RALREVAN.TK2D
{
    /// <summary>
    /// Resource Doober factory base class.
    /// </summary>
    public abstract class ResourceDooberFactory : GameComponent
    {
        /// <summary>
        /// Singleton instance.
        /// </summary>
        private static ResourceDooberFactory s_instance;

        /// <summary>
        /// Creates a doober at a grid location
        /// </summary>
        /// <param name="vGridLocation_Spawn">Grid location to spawn the doober</param>
        /// <param name="strResourceCode">Resource code</param>
        /// <param name="iResourceValue">Amount of resource represented by this doober</param>
        /// <param name="strDooberContext">Context for the delay override that the doober takes care of.</param>
        /// <param name="fEjectionDelayOverride">Override for the time a doober waits before ejecting.</param>
        /// <returns>The doober.</returns>
        public abstract ResourceDoober CreateResourceDooberAtGridLocation(Vector2 vGridLocation_Spawn, string strResourceCode, long iResourceValue, string strDooberContext, float fHeightOverride = float.MinValue, float fEjectAngleOverride = float.MinValue, float fEjectionDelayOverride = -1f);

        /// <summary>
        /// Creates a doober at a screen location.
        /// </summary>
        /// <returns>The resource doober.</returns>
        /// <param name="iResourceValue">Amount of resource represented by this doober</param>
        /// <param name="strResourceCode">Resource code</param>
        /// <param name="strDooberContext">Context for the delay override that the doober takes care of.</param>
        /// <param name="vScreenLocation_Spawn">Screen space position to spawn the doober at</param>
        /// <param name="fEjectionDelayOverride">Override for the time a doober waits before ejecting.</param>
        public abstract ResourceDoober CreateResourceDooberAtScreenLocation(Vector2 vScreenLocation_Spawn, string strResourceCode, long iResourceValue, string strDooberContext, float fEjectionDelayOverride = -1f);

        /// <summary>
        /// The concrete subclass builds the doobers, and its constructor sets the shared instance.
        /// With more than one subclass instance, the last one constructed is used.
        /// </summary>
        public ResourceDooberFactory()
        {
            s_instance = this;
        }

        /// <summary>
        /// Singleton instance.
        /// </summary>
        public static ResourceDooberFactory Get
        {
            get { return s_instance; }
        }

        /// <summary>
        /// This runs on garbage collection; the instance is cleared only if no newer factory
        /// has replaced it.
        /// </summary>
        ~ResourceDooberFactory()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
    }
}
