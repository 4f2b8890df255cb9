// Stands in for the device side of the Prime31 plugins: their answers come back on a later frame, as the plugins' managers receive them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	internal class P31Device : MonoBehaviour
	{
		private static P31Device s_pInstance;
		private static readonly List<Action> s_lst_delPending = new List<Action>();

		/// <summary>
		/// Runs the answer on the next frame, after the caller has had the chance to subscribe.
		/// </summary>
		internal static void Answer(Action delAnswer)
		{
			if (s_pInstance == null)
			{
				GameObject pObject = new GameObject("Prime31 device");
				UnityEngine.Object.DontDestroyOnLoad(pObject);
				s_pInstance = pObject.AddComponent<P31Device>();
			}
			s_lst_delPending.Add(delAnswer);
		}

		private void Update()
		{
			Action[] ary_delAnswers = s_lst_delPending.ToArray();
			s_lst_delPending.Clear();
			foreach (Action delAnswer in ary_delAnswers)
			{
				delAnswer();
			}
		}
	}
}
