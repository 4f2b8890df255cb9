/*
 * Treats a Transform as a 2D object. Each setter replaces x and y, or the x and y scale, or the z
 * rotation, and carries the untouched component over from the current value. The single-axis
 * helpers route through the two-axis ones. Depth is the negated z, local or world, so depth 3 is
 * stored as z = -3. LerpXY is a coroutine, meant to be run through StartCoroutine.
 */
using System.Collections;
using UnityEngine;

namespace RALREVAN
{
	/// <summary>
	/// 2D handling of a transform: positions, scales and rotations in the local space of the
	/// parent, and depth kept in z. A greater depth is drawn in front, so it is stored as a more
	/// negative z, toward the camera.
	/// </summary>
	public static class Extensions_Transform
	{
		// ----------------------------------------------------------------
		// Position
		// ----------------------------------------------------------------
		public static void SetPositionXY(this Transform pTransform, Vector2 vPos)
		{
			// Keeping z means a depth set with SetLocalDepth survives every move.
			pTransform.localPosition = new Vector3(vPos.x, vPos.y, pTransform.localPosition.z);
		}

		public static void SetPositionXY(this Transform pTransform, float fX, float fY)
		{
			pTransform.SetPositionXY(new Vector2(fX, fY));
		}

		public static void SetPositionX(this Transform pTransform, float fX)
		{
			pTransform.SetPositionXY(fX, pTransform.localPosition.y);
		}

		public static void SetPositionY(this Transform pTransform, float fY)
		{
			pTransform.SetPositionXY(pTransform.localPosition.x, fY);
		}

		public static Vector2 GetLocalPositionXY(this Transform pTransform)
		{
			// The implicit Vector3-to-Vector2 conversion drops z.
			return pTransform.localPosition;
		}

		public static float GetPositionX(this Transform pTransform)
		{
			return pTransform.localPosition.x;
		}

		public static float GetPositionY(this Transform pTransform)
		{
			return pTransform.localPosition.y;
		}

		public static Vector2 GetWorldPositionXY(this Transform pTransform)
		{
			// This reads the world position while the other position getters read the local one. z
			// is dropped here too.
			return pTransform.position;
		}

		public static void TranslateXY(this Transform pTransform, Vector2 vDelta)
		{
			pTransform.SetPositionXY(pTransform.GetLocalPositionXY() + vDelta);
		}

		public static void TranslateXY(this Transform pTransform, float fDeltaX, float fDeltaY)
		{
			pTransform.TranslateXY(new Vector2(fDeltaX, fDeltaY));
		}

		public static void TranslateX(this Transform pTransform, float fDeltaX)
		{
			pTransform.TranslateXY(fDeltaX, 0.0f);
		}

		public static void TranslateY(this Transform pTransform, float fDeltaY)
		{
			pTransform.TranslateXY(0.0f, fDeltaY);
		}

		/// <summary>
		/// Moves from vStartPos to vEndPos over fTime seconds, one step per frame.
		/// </summary>
		public static IEnumerator LerpXY(this Transform pTransform, Vector2 vStartPos, Vector2 vEndPos, float fTime)
		{
			// With fTime 0.5 and frames of about 0.016 s, the loop runs about 31 times and
			// fElapsed / fTime stays below 1. If fTime is 0 or less, the body never runs and the
			// transform jumps straight to vEndPos.
			for (float fElapsed = 0.0f; fElapsed < fTime; fElapsed += Time.deltaTime)
			{
				pTransform.SetPositionXY(Vector2.Lerp(vStartPos, vEndPos, fElapsed / fTime));
				yield return null;
			}
			// The loop exits before the ratio reaches 1, so this last set lands exactly on the end
			// point.
			pTransform.SetPositionXY(vEndPos);
		}

		// ----------------------------------------------------------------
		// Depth
		// ----------------------------------------------------------------
		public static void SetLocalDepth(this Transform pTransform, float fDepth)
		{
			Vector3 vPos = pTransform.localPosition;
			pTransform.localPosition = new Vector3(vPos.x, vPos.y, -fDepth);
		}

		public static float GetLocalDepth(this Transform pTransform)
		{
			return -pTransform.localPosition.z;
		}

		public static void SetGlobalDepth(this Transform pTransform, float fDepth)
		{
			Vector3 vPos = pTransform.position;
			// Only the world z changes: x and y are written back in world space as they were read.
			pTransform.position = new Vector3(vPos.x, vPos.y, -fDepth);
		}

		public static float GetGlobalDepth(this Transform pTransform)
		{
			return -pTransform.position.z;
		}

		// ----------------------------------------------------------------
		// Scale
		// ----------------------------------------------------------------
		public static void SetScaleXY(this Transform pTransform, Vector2 vScale)
		{
			pTransform.localScale = new Vector3(vScale.x, vScale.y, pTransform.localScale.z);
		}

		public static void SetScaleXY(this Transform pTransform, float fX, float fY)
		{
			pTransform.SetScaleXY(new Vector2(fX, fY));
		}

		public static void SetScaleXY(this Transform pTransform, float fXY)
		{
			pTransform.SetScaleXY(fXY, fXY);
		}

		public static void SetScaleX(this Transform pTransform, float fX)
		{
			pTransform.SetScaleXY(fX, pTransform.localScale.y);
		}

		public static void SetScaleY(this Transform pTransform, float fY)
		{
			pTransform.SetScaleXY(pTransform.localScale.x, fY);
		}

		public static Vector2 GetScaleXY(this Transform pTransform)
		{
			return pTransform.localScale;
		}

		public static float GetScaleX(this Transform pTransform)
		{
			return pTransform.localScale.x;
		}

		public static float GetScaleY(this Transform pTransform)
		{
			return pTransform.localScale.y;
		}

		// ----------------------------------------------------------------
		// Rotation, about z
		// ----------------------------------------------------------------
		public static void SetRotation_Degrees(this Transform pTransform, float fRot_Deg)
		{
			// Zeroing x and y removes any tilt, leaving a pure 2D rotation.
			pTransform.localEulerAngles = new Vector3(0.0f, 0.0f, fRot_Deg);
		}

		public static float GetRotation_Degrees(this Transform pTransform)
		{
			// Unity reports localEulerAngles in the range 0 to 360, so a rotation set to -90 reads
			// back as 270.
			return pTransform.localEulerAngles.z;
		}

		public static void Rotate_Degrees(this Transform pTransform, float fDelta_Deg)
		{
			// The sum may leave that range, but it reads back normalised: 350 + 20 is set as 370
			// and read as 10.
			pTransform.SetRotation_Degrees(pTransform.GetRotation_Degrees() + fDelta_Deg);
		}

		public static void SetRotation_Radians(this Transform pTransform, float fRot_Rad)
		{
			// The rotation is stored in degrees, so GetRotation_Radians returns values from 0 to
			// 2π.
			pTransform.SetRotation_Degrees(fRot_Rad * Mathf.Rad2Deg);
		}

		public static float GetRotation_Radians(this Transform pTransform)
		{
			return pTransform.GetRotation_Degrees() * Mathf.Deg2Rad;
		}

		public static void Rotate_Radians(this Transform pTransform, float fDelta_Rad)
		{
			pTransform.Rotate_Degrees(fDelta_Rad * Mathf.Rad2Deg);
		}
	}
}
