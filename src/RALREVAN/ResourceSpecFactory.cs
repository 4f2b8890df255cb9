/*
 * Builds ResourceSpec objects from property maps; ResourceSpecManager.Initialize calls it through
 * Get, so a subclass registered as the instance can return its own spec types from the virtual
 * CreateResourceSpec.
 */
using System.Collections.Generic;

namespace RALREVAN
{
    public class ResourceSpecFactory : GameComponent
    {
        // Private Static Variables

        private static ResourceSpecFactory s_instance;

        // Constructors

        public ResourceSpecFactory()
        {
            s_instance = this;
        }

        // Static Constructors

        static ResourceSpecFactory()
        {

        }

        // GameComponent Implementation

        public static ResourceSpecFactory Get
        {
            get { return s_instance; }
        }

        ~ResourceSpecFactory()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

		// Public Methods

        public virtual ResourceSpec CreateResourceSpec(Dictionary<string, string> properties)
        {
            return new ResourceSpec(properties);
        }
    }
}
