/*
 * Animates one sprite that flies in along a fixed direction to a rest point, waits, and then
 * bounces back and forth along that same direction forever. The constructor derives three points
 * on one line (initial, rest and maximum bounce) from the angle and distances. Update, called once
 * per frame, walks a three-phase state machine: Intro lerps position and scale toward rest, Delay
 * only waits, and Bounce loops with no further phase change. m_fElapsedTime is shared by all
 * phases and reset to zero at each phase change.
 */
using UnityEngine;
using RALREVAN.Util;

namespace RALREVAN.TK2D
{
	public class BouncingSprite : IDestroyable
	{
		public enum LocalSpriteDepth
		{
			Sprite,

			COUNT,
			LAST = Sprite
		}

		private enum Phase
		{
			Intro,
			Delay,
			Bounce
		}


		private tk2dSprite m_pSprite;

		private Vector2 m_vRestPosition;
		private Vector2 m_vBounceMaxPosition;
		private float m_fBounceTime;
		private AnimationCurve m_pBounceCurve;

		private float m_fIntroTime;
		private Vector2 m_vInitialPosition;
		private AnimationCurve m_pInitialPositionCurve;
		private float m_fInitialScale;
		private AnimationCurve m_pInitialScaleCurve;

		private float m_fPreBounceDelay;

		private Phase m_ePhase;

		private float m_fElapsedTime;

		private int m_iMinimumSortingDepth = -1;




		public BouncingSprite (GameObject pGameObject_Parent, string strAsset, Vector2 vRestPosition, float fRestSpace, float fBounceDistance, float fBounceAngle, float fBounceTime, AnimationCurve pBounceCurve, float fIntroTime, float fInitialDistance, float fInitialScale, float fPreBounceDelay, AnimationCurve pInitialPositionCurve, AnimationCurve pInitialScaleCurve, int iMinimumSortingDepth)
		{
			m_fBounceTime = fBounceTime;
			m_pBounceCurve = pBounceCurve;
			m_fIntroTime = fIntroTime;
			m_pInitialPositionCurve = pInitialPositionCurve;
			m_pInitialScaleCurve = pInitialScaleCurve;
			m_fInitialScale = fInitialScale;
			m_fPreBounceDelay = fPreBounceDelay;

			m_iMinimumSortingDepth = iMinimumSortingDepth;

			m_pSprite = TK2DFactory.Get.CreateSprite (null, strAsset, (float)m_iMinimumSortingDepth, pGameObject_Parent.transform);

			// Unit vector pointing away from the rest point; an angle of 0 gives (0, -1), straight
			// down, and an angle of 90 gives (1, 0).
			Vector2 vBounceVector = new Vector2 (Mathf.Sin (fBounceAngle * Mathf.Deg2Rad), -Mathf.Cos (fBounceAngle * Mathf.Deg2Rad));
			// The rest point is pushed out by half the sprite's height plus fRestSpace, so a
			// sprite 40 units tall with fRestSpace 5 rests 25 units from vRestPosition along the
			// bounce vector.
			m_vRestPosition = vRestPosition + vBounceVector * (0.5f * m_pSprite.GetHeight () + fRestSpace);
			m_vBounceMaxPosition = m_vRestPosition + vBounceVector * fBounceDistance;
			m_vInitialPosition = m_vRestPosition + vBounceVector * fInitialDistance;

			m_pSprite.SetPositionXY (m_vInitialPosition);
			m_pSprite.SetRotation_Degrees (fBounceAngle + 180);
			m_pSprite.SetScaleXY (m_fInitialScale, m_fInitialScale);


			m_ePhase = Phase.Intro;
		}


		public void Destroy ()
		{
			MTLTK2D.SafeDestroy (ref m_pSprite);
		}

		public void Show ()
		{
			m_pSprite.Show ();
		}


		public void Hide ()
		{
			m_pSprite.Hide ();
		}


		public void Update ()
		{
			m_fElapsedTime += Time.deltaTime;

			if (m_ePhase == Phase.Intro) {
				// Clamped to 1 so the last Intro frame evaluates the curves exactly at their end
				// even when elapsed time overshoots the intro time.
				float fProgress = Mathf.Min (1, m_fElapsedTime / m_fIntroTime);

				float fEval1;
				if (m_pInitialPositionCurve != null) {
					fEval1 = m_pInitialPositionCurve.Evaluate (fProgress);
				} else {
					fEval1 = 1 - fProgress;	//	Linear
				}

				float fEval2;
				if (m_pInitialScaleCurve != null) {
					fEval2 = m_pInitialScaleCurve.Evaluate (fProgress);
				} else {
					fEval2 = fProgress;	//	Linear
				}


				// The lerp gives rest at 0 and the initial point at 1, so a position curve should
				// fall from 1 to 0; the linear default does this, moving the sprite from the
				// initial point to rest.
				m_pSprite.SetPositionXY (Vector2.Lerp (m_vRestPosition, m_vInitialPosition, fEval1));

				float fScale = Math.GetInterpolatedValue (m_fInitialScale, 1, fEval2);

				m_pSprite.SetScaleXY (fScale, fScale);

				if (fProgress >= 1) {
					m_ePhase = Phase.Delay;
					m_fElapsedTime = 0;
				}
			} else if (m_ePhase == Phase.Delay) {
				if (m_fElapsedTime >= m_fPreBounceDelay) {
					m_ePhase = Phase.Bounce;
					m_fElapsedTime = 0;
				}
			} else {
				// Subtracting one bounce period wraps the timer, so the bounce cycle restarts and
				// repeats for as long as Update is called.
				if (m_fElapsedTime > m_fBounceTime) {
					//	Keep the excess time in case we're going slower than expected
					m_fElapsedTime -= m_fBounceTime;
				}

				float fProgress = m_fElapsedTime / m_fBounceTime;

				//	The animation curve is a parabola that looks like "\_/".
				//	We just want the first half. When it's 0, the animated item is
				//	at "Rest" and when it's 1, it's at the maximum bounce point.
				float eval;
				if (m_pBounceCurve != null) {
					eval = m_pBounceCurve.Evaluate (fProgress);
				} else {
					eval = Math.PositionOnParabola (0, 1, true, fProgress);	//	Parabola from Ease Library
				}

				m_pSprite.SetPositionXY (Vector2.Lerp (m_vRestPosition, m_vBounceMaxPosition, eval));
			}
		}
	}
}
