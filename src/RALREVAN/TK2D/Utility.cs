/*
 * Static helpers for tk2d layout and animation. The two anchor functions map nine-point anchors to
 * normalized offsets. The Run methods are coroutines that advance a Progressor_0to1 by the
 * engine's DeltaTime each frame, evaluate an AnimationCurve at its progress and write the result
 * to a set of transforms until the timer finishes. LoadTextureFromBytes builds a Texture2D from a
 * text asset's raw bytes.
 */
using UnityEngine;
using System.Collections;

namespace RALREVAN.TK2D
{
	public class Utility
	{
		//  Convert TextAnchors into Vector2 values that represent
		//  where they are.
		public static Vector2 GetVectorFromTextAnchor (TextAnchor textAnchor)
		{
			// x runs from 0 to 1 left to right and y runs from 0 to 1 top to bottom, so LowerRight
			// is (1, 1); any unlisted value falls back to (0, 0), the same as UpperLeft.
			switch (textAnchor) {
			case TextAnchor.UpperLeft:
				return new Vector2 (0, 0);
			case TextAnchor.UpperCenter:
				return new Vector2 (0.5f, 0);
			case TextAnchor.UpperRight:
				return new Vector2 (1, 0);

			case TextAnchor.MiddleLeft:
				return new Vector2 (0, 0.5f);
			case TextAnchor.MiddleCenter:
				return new Vector2 (0.5f, 0.5f);
			case TextAnchor.MiddleRight:
				return new Vector2 (1, 0.5f);

			case TextAnchor.LowerLeft:
				return new Vector2 (0, 1);
			case TextAnchor.LowerCenter:
				return new Vector2 (0.5f, 1);
			case TextAnchor.LowerRight:
				return new Vector2 (1, 1);

			default:
				return Vector2.zero;
			}
		}

		//  Convert sprite anchors into Vector2 values that represent
		//  where they are.
		public static Vector2 GetVectorFromSpriteAnchor (tk2dBaseSprite.Anchor spriteAnchor)
		{
			// Same mapping as GetVectorFromTextAnchor, applied to tk2d sprite anchors.
			switch (spriteAnchor) {
			case tk2dBaseSprite.Anchor.UpperLeft:
				return new Vector2 (0, 0);
			case tk2dBaseSprite.Anchor.UpperCenter:
				return new Vector2 (0.5f, 0);
			case tk2dBaseSprite.Anchor.UpperRight:
				return new Vector2 (1, 0);

			case tk2dBaseSprite.Anchor.MiddleLeft:
				return new Vector2 (0, 0.5f);
			case tk2dBaseSprite.Anchor.MiddleCenter:
				return new Vector2 (0.5f, 0.5f);
			case tk2dBaseSprite.Anchor.MiddleRight:
				return new Vector2 (1, 0.5f);

			case tk2dBaseSprite.Anchor.LowerLeft:
				return new Vector2 (0, 1);
			case tk2dBaseSprite.Anchor.LowerCenter:
				return new Vector2 (0.5f, 1);
			case tk2dBaseSprite.Anchor.LowerRight:
				return new Vector2 (1, 1);

			default:
				return Vector2.zero;
			}
		}


		//  Run the transforms' scale through an animation curve.
		public static IEnumerator RunScalingAnimationCurve (float fTime, AnimationCurve pCurve, params Transform[] ary_pTransforms)
		{
			// Runs the four-argument overload as its own coroutine on the engine object and waits
			// for it, with bPreserveScale false so the curve value becomes the absolute scale.
			yield return RALREVANEngine.Get.StartCoroutine (RunScalingAnimationCurve (fTime, pCurve, ary_pTransforms, false));
		}


		public static IEnumerator RunScalingAnimationCurve (float fTime, AnimationCurve pCurve, Transform[] ary_pTransforms, bool bPreserveScale)
		{
			//  Calculate all of the original scale of the transforms.
			Vector2[] ary_vScale = null;

			// Original scales are captured once before the loop, so with bPreserveScale each frame
			// multiplies the curve value by them; for example, a curve value of 0.5 on a transform
			// that started at (2, 4) gives (1, 2).
			if (bPreserveScale) {
				ary_vScale = new Vector2[ary_pTransforms.Length];

				for (int i = 0; i < ary_pTransforms.Length; ++i) {
					ary_vScale [i] = ary_pTransforms [i].GetScaleXY ();
				}
			}



			Progressor_0to1 pTimer = new Progressor_0to1 (fTime);


			while (!pTimer.Finished) {
				pTimer.Update (RALREVANEngine.Get.DeltaTime);

				float fNewScale = pCurve.Evaluate (pTimer.Progress);

				Vector2 vNewVectorScale = new Vector2 (fNewScale, fNewScale);

				for (int j = 0; j < ary_pTransforms.Length; ++j) {
					Transform pTargetTransform = ary_pTransforms [j];
					// Entries that are null, or that are destroyed while the coroutine runs, are
					// skipped on each frame.
					if (pTargetTransform != null) {
						Vector2 vTargetScale = vNewVectorScale;
						if (bPreserveScale) {
							Vector2 v = ary_vScale [j];
							vTargetScale.x *= v.x;
							vTargetScale.y *= v.y;
						}

						pTargetTransform.SetScaleXY (vTargetScale);
					}
				}

				yield return CoroutineCaches.NextFrame;
			}
		}

		//  Move the transforms by an offset, following an animation curve.
		public static IEnumerator RunTranslatingAnimationCurve (float fTime, Vector2 vOffset, AnimationCurve pCurve, params Transform[] ary_pTransforms)
		{
			int iNumTransforms = ary_pTransforms.Length;

			//	Calculate all of the original local position of the transforms, and their destination.
			Vector2[] ary_vInitialLocalPosition = null, ary_vDestinationLocalPosition = null;


			// Start and end points are fixed up front, so the offset is applied relative to where
			// each transform was when the coroutine began, not to its position on later frames.
			ary_vInitialLocalPosition = new Vector2[iNumTransforms];
			ary_vDestinationLocalPosition = new Vector2[iNumTransforms];

			for (int i = 0; i < iNumTransforms; ++i) {
				ary_vInitialLocalPosition [i] = ary_pTransforms [i].GetLocalPositionXY ();
				ary_vDestinationLocalPosition [i] = ary_vInitialLocalPosition [i] + vOffset;
			}


			Progressor_0to1 pTimer = new Progressor_0to1 (fTime);

			while (!pTimer.Finished) {
				pTimer.Update (RALREVANEngine.Get.DeltaTime);

				// The curve output is used as the interpolation factor between start and
				// destination, so a curve that ends at 1 leaves each transform at its start plus
				// vOffset.
				float fProgress = pCurve.Evaluate (pTimer.Progress);

				for (int j = 0; j < ary_pTransforms.Length; ++j) {

					Transform pTarget = ary_pTransforms [j];

					Vector2 vNewPosition = RALREVAN.Util.Math.GetInterpolatedVectorPosition (ary_vInitialLocalPosition [j], ary_vDestinationLocalPosition [j], fProgress, true);

					pTarget.SetPositionXY (vNewPosition);
				}

				yield return CoroutineCaches.NextFrame;
			}
		}

		public static Texture2D LoadTextureFromBytes (string strPath, string strFromAssetBundle = null)
		{
			TextAsset pTextAsset;

			if (strFromAssetBundle != null) {
				pTextAsset = AssetBundles.AssetBundleManager.LoadAsset (strFromAssetBundle, strPath) as TextAsset;
			} else {
				pTextAsset = Resources.Load (strPath) as TextAsset;
			}

			//	Load texture
			Texture2D pLoadedTexture = new Texture2D (2, 2, TextureFormat.ARGB32, false);
			pLoadedTexture.wrapMode = TextureWrapMode.Clamp;
			pLoadedTexture.anisoLevel = 1;
			pLoadedTexture.LoadImage (pTextAsset.bytes);

			// The text asset is no longer needed once its bytes are decoded into the texture, so
			// it is unloaded; the returned texture is left for the caller to destroy.
			Resources.UnloadAsset (pTextAsset);

			return pLoadedTexture;
		}
	}
}
