/*
 * Holds inspector-assigned cinematic camera prefabs in blurring and non-blurring, perspective and
 * orthographic forms. The static Get is valid between Awake and OnDestroy.
 */
using RALREVAN;
using RALREVAN.WB;
using UnityEngine;

namespace Game
{
    public class Prefabs : BaseBehaviour
    {
        private static Prefabs s_instance;

        public GameObject CinematicCamera_Blur_Persp;
        public GameObject CinematicCamera_NeverBlur_Persp;

        public GameObject CinematicCamera_Blur_Ortho;
        public GameObject CinematicCamera_NeverBlur_Ortho;

        public static Prefabs Get { get { return s_instance; } }

        private void Awake()
        {
            s_instance = this;
        }

        private void OnDestroy()
        {
            s_instance = null;
        }
    }
}
