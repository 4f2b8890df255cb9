/*
 * Abstract 2D factory whose constructor makes the newest instance the one Get returns; the
 * finalizer clears it only while it still points at that instance.
 */
using UnityEngine;

namespace RALREVAN.WB2D
{
	public abstract class WorldObjectFactory : RALREVAN.WB.WorldObjectFactory
	{
        #region SINGLETON

        private static WorldObjectFactory  s_instance = null;

        public static WorldObjectFactory Get	{ get { return s_instance; } }

        #endregion SINGLETON

        #region CONSTRUCTORS

        public WorldObjectFactory()
        {
            s_instance = this;
        }

        ~WorldObjectFactory()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        #endregion CONSTRUCTORS
    }
}
