/*
 * Abstract view for one on-screen person: concrete subclasses supply the grid position, facing,
 * two-part sorting depth, labels, marker, fading, render layer, skin, and bounce and scale
 * transitions. Hide and Show return IEnumerator so callers can run them over several frames, and
 * Update takes the frame's delta time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using RALREVAN;

namespace  RALREVAN.WB 
{
	public abstract class PersonView : View
	{
		#region Abstract Functions

		public abstract void SetGridLocation(Vector2 vGridLocation);
		public abstract void SetFacingDirection(Vector2 vFacingDirection);
		/// <summary>
		/// Depth is split into a macro and a micro value, each readable back through its own
		/// getter.
		/// </summary>
		public abstract void SetSortingDepth(float fDepth_Macro, float fDepth_Micro);
		public abstract float GetSortingDepth_Macro();
		public abstract float GetSortingDepth_Micro();
		public abstract void SetText(string strText);
		public abstract void SetName(string strName);
		public abstract void EnableMarker();
		public abstract void DisableMarker();
		public abstract bool Update(float fDeltaTime);
		public abstract IEnumerator Hide();
		public abstract IEnumerator Show();
		public abstract void SetAlpha(float fAlpha);
		public abstract void SetRenderLayer(int iLayer);
		/// <summary>
		/// Plays the named animations in list order; bStartNow, bLoop and the optional completion
		/// callback are left to the subclass.
		/// </summary>
		public abstract void PlayAnimationChain(List<string> lst_strAnimations, bool bStartNow, bool bLoop, Action completionHandler = null);
		public abstract void SetSkin(string strSkin);
		public abstract void Handle_PersonBounceIn();
		public abstract void Handle_PersonBounceOut();
		public abstract void Handle_PersonTransitionScale(string strPersonScaleContext);

		#endregion
	}
}
