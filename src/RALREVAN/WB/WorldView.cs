/*
 * Abstract base for the world view. Subclasses turn grid locations into screen positions and back,
 * apply touch input, and seek to grid locations or world objects. The most recently constructed
 * instance is reachable through Get.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RALREVAN.Util;

namespace RALREVAN.WB
{
    public abstract class WorldView : GameComponent
    {
        public GameObject FloatingWorldTextRoot
        {
            get
            {
                return m_pFloatingWorldTextRoot;
            }
        }

        public WorldView()
        {
            s_instance = this;
        }

        public static WorldView Get
        {
            get
            {
                return s_instance;
            }
        }

        /// <summary>
        /// Subclasses report through this whether their view has been created.
        /// </summary>
        public abstract bool Created
        {
            get;
        }

        /// <summary>
        /// The shared instance is cleared only if no newer view has replaced it.
        /// </summary>
        ~WorldView()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public abstract void Initialize();

        public abstract Vector2 GetScreenPositionFromGridLocation(Vector2 vGridLocation);

        public abstract void ApplyTouchDisplacement(Vector2 vTouchDisplacement);

        public abstract Vector2 GetPreciseGridLocationFromScreenPosition(Vector2 vScreenPosition);

        public abstract float GetInverseWorldTextScale();

        public abstract void SeekToGridLocation(
            Vector2 vGridLocation, bool bNewSeek, string strSeekContext);

        public abstract void SeekToWorldObject(
            WorldObject pWorldObject, bool bNewSeek, string strSeekContext);

        /// <summary>
        /// Returns an IEnumerator so callers can run it as a Unity coroutine and wait for the seek
        /// to settle. bInterruptable defaults to true.
        /// </summary>
        public abstract IEnumerator SeekToGridLocationAndWaitForSettle(
            Vector2 vGridLocation, bool bNewSeek, string strSeekContext,
            bool bInterruptable = true);

        public abstract IEnumerator SeekToWorldObjectAndWaitForSettle(
            WorldObject pWorldObject, bool bNewSeek, string strSeekContext,
            bool bInterruptable = true);

        public abstract void DisableSeek();

        public abstract void ApplyDoubleTap(Vector2 vTouchGridLocation);

        public abstract float GetGridHeight(Vector2 vGridOffset_Ground, Vector2 vGridOffset_InAir);

        /// <summary>
        /// Subclasses assign this; FloatingWorldTextRoot returns null until they do.
        /// </summary>
        protected GameObject m_pFloatingWorldTextRoot;

        private static WorldView s_instance;
    }
}
