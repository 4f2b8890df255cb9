/*
 * Scene singleton that indexes inspector-authored animation section lists by ID. Each section
 * holds a duration and curves for X and Y position, scale and alpha. Start copies Animations into
 * a dictionary, and GetAnimationSectionList looks up an ID there.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace RALREVAN
{
	public class DooberAnimation : BaseBehaviour
	{
		[Serializable] public class AnimationSection
		{
			public float Duration;
			public AnimationCurve Curve_PosX;
			public AnimationCurve Curve_PosY;
			public AnimationCurve Curve_Scale;
			public AnimationCurve Curve_Alpha;
		}
		
		[Serializable] public class AnimationSectionList
		{
			public string ID;
			public AnimationSection[] List;
		}
		
		// vars
		public AnimationSectionList[] Animations;
		
		// static
		private static DooberAnimation s_instance;
		public static DooberAnimation Get { get { return s_instance; } }
		
		private void Awake()    { s_instance = this; }
		private void OnDestroy(){ s_instance = null; }
	
		// private
		private Dictionary<string, AnimationSectionList> m_dct_strID_to_pAnimationSectionList = new Dictionary<string, AnimationSectionList>();
		
		// fns
		public void Start()
		{
			foreach (AnimationSectionList pAnimationSectionList in Animations)
			{
				// Dictionary.Add throws on a duplicate or null ID, which ends Start's loop early,
				// so every ID must be set and unique.
				m_dct_strID_to_pAnimationSectionList.Add(pAnimationSectionList.ID, pAnimationSectionList);
			}
		}
		
		/// <summary>
		/// A lookup made before Start has run searches an empty dictionary.
		/// </summary>
		public AnimationSectionList GetAnimationSectionList(string strID)
		{
			return m_dct_strID_to_pAnimationSectionList.TryGetValueOrReturnDefault(strID);
		}
	}
}
