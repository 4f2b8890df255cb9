/*
 * Subclasses the 2D world view to expose the most recently constructed instance through the static
 * Get, which the finalizer clears only while Get still returns that instance.
 */
using RALREVAN;

namespace Game
{
    public class WorldView : RALREVAN.WB2D.WorldView
    {
		static WorldView s_instance;

        public WorldView()
        {
            s_instance = this;
        }

        public static WorldView Get { get { return s_instance; } }

        ~WorldView() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
	}
}
