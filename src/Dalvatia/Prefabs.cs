/*
 * Holds prefab object references assigned in the Unity inspector for the dice, the board cameras,
 * the avatar, the light and the house and hotel pieces. The static Get exposes the instance that
 * most recently ran Awake, and OnDestroy clears it.
 */
using UnityEngine;
using RALREVAN;


namespace Dalvatia
{
    public class
    Prefabs
    :   BaseBehaviour
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so Get is null before any instance has woken and
        /// after one is destroyed.
        /// </summary>
        private static Prefabs s_instance = null;

        //*************************************************************************
        // Unity inspector editor variables...
        public GameObject DiceEnvironment = null;
        public GameObject DiceCamera = null;
        public GameObject Die = null;

        public GameObject BoardCamera = null;
        public GameObject BoardGlowCamera = null;
        public GameObject BoardTextCamera = null;

        public GameObject BoardAvatar = null;
        public GameObject BoardLight = null;

        public GameObject House = null;
        public GameObject Hotel = null;
        //*************************************************************************

        void Awake()
        {
            s_instance = this;
        }
        void OnDestroy()
        {
            s_instance = null;
        }

        public Prefabs()
        {
        }
        static Prefabs()
        {
        }
        public static Prefabs
        Get
        {
            get { return s_instance; }
        }
    }
}
