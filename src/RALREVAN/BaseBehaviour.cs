/*
 * Base MonoBehaviour whose SafeStopCoroutine stops a held coroutine and nulls the caller's
 * reference.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace RALREVAN
{
public class BaseBehaviour : MonoBehaviour
{
	public void SafeStopCoroutine(ref IEnumerator coroutine)
	{
		if (coroutine != null)
		{
			StopCoroutine(coroutine);
			coroutine = null;
		}
	}
}
}
