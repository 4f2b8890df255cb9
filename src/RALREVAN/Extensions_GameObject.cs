/*
 * Creates GameObjects from prefabs and switches their active flag. Every show and hide helper goes
 * through SetActive, and IsShowing reads activeSelf, which ignores the parents. So a child of an
 * inactive parent reads as showing even though it is not visible in the scene.
 */
using UnityEngine;

namespace RALREVAN
{
	public static class Extensions_GameObject
	{
		/// <summary>
		/// A copy of the prefab, under pParent when one is given, keeping the prefab's local
		/// placement.
		/// </summary>
		public static GameObject InstantiateFromPrefab(this GameObject pPrefab, Transform pParent = null)
		{
			GameObject pInstance = (GameObject)Object.Instantiate(pPrefab);
			// Copying the name keeps Unity's "(Clone)" suffix off the instance, so it can still be
			// found by the prefab's name.
			pInstance.name = pPrefab.name;
			if (pParent != null)
			{
				// Passing false for worldPositionStays keeps the prefab's local position, rotation
				// and scale relative to the new parent.
				pInstance.transform.SetParent(pParent, false);
			}
			return pInstance;
		}

		public static GameObject InstantiateFromPrefab(this GameObject pPrefab, Vector3 vPosition)
		{
			GameObject pInstance = pPrefab.InstantiateFromPrefab();
			// The instance has no parent here, so its local position is also its world position.
			pInstance.transform.localPosition = vPosition;
			return pInstance;
		}

		public static void Show(this GameObject pObject)
		{
			pObject.SetActive(true);
		}

		public static void Hide(this GameObject pObject)
		{
			pObject.SetActive(false);
		}

		public static void SetShow(this GameObject pObject, bool bShow)
		{
			pObject.SetActive(bShow);
		}

		public static void ToggleShow(this GameObject pObject)
		{
			pObject.SetActive(!pObject.activeSelf);
		}

		public static bool IsShowing(this GameObject pObject)
		{
			return pObject.activeSelf;
		}

		public static bool IsHidden(this GameObject pObject)
		{
			return !pObject.IsShowing();
		}
	}
}
