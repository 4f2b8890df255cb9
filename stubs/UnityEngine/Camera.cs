// Stand-in for the Unity engine: Camera, which keeps its settings and converts between screen and world points; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float depth;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera pCamera in allCameras)
                {
                    if (pCamera.CompareTag("MainCamera"))
                        return pCamera;
                }
                return null;
            }
        }

        /// <summary>The enabled cameras of active objects, by depth.</summary>
        public static Camera[] allCameras
        {
            get
            {
                List<Camera> lst_pCameras = new List<Camera>();
                foreach (Object pObject in FindObjectsOfType(typeof(Camera)))
                {
                    if (((Camera)pObject).enabled)
                        lst_pCameras.Add((Camera)pObject);
                }
                lst_pCameras.Sort((a, b) => a.depth.CompareTo(b.depth));
                return lst_pCameras.ToArray();
            }
        }

        public static int allCamerasCount
        {
            get { return allCameras.Length; }
        }

        public float aspect
        {
            get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; }
        }

        // Half the view's height at a distance in front of the camera.
        private float HalfHeightAt(float fDistance)
        {
            return orthographic ? orthographicSize : fDistance * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
        }

        /// <summary>A screen point in pixels (z: distance in front of the camera) to a world point.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float fHalfHeight = HalfHeightAt(position.z);
            float fHalfWidth = fHalfHeight * aspect;
            float fX = (Screen.width == 0 ? 0f : position.x / Screen.width * 2f - 1f) * fHalfWidth;
            float fY = (Screen.height == 0 ? 0f : position.y / Screen.height * 2f - 1f) * fHalfHeight;
            Vector3 vOffset = TransformMath.Rotate(transform.rotation, new Vector3(fX, fY, position.z));
            Vector3 vPosition = transform.position;
            return new Vector3(vPosition.x + vOffset.x, vPosition.y + vOffset.y, vPosition.z + vOffset.z);
        }

        /// <summary>A world point to a screen point in pixels (z: distance in front of the camera).</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 vCameraPosition = transform.position;
            Vector3 vLocal = TransformMath.Rotate(TransformMath.Inverse(transform.rotation), new Vector3(position.x - vCameraPosition.x, position.y - vCameraPosition.y, position.z - vCameraPosition.z));
            float fHalfHeight = HalfHeightAt(vLocal.z);
            float fHalfWidth = fHalfHeight * aspect;
            float fX = fHalfWidth == 0f ? 0f : (vLocal.x / fHalfWidth + 1f) * 0.5f * Screen.width;
            float fY = fHalfHeight == 0f ? 0f : (vLocal.y / fHalfHeight + 1f) * 0.5f * Screen.height;
            return new Vector3(fX, fY, vLocal.z);
        }
    }
}
