using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// SE9TriedCoroutine helpers for any MonoBehaviour (SE9MonoBehaviour has them as members).
/// </summary>
public static class MonoBehaviourExtension
{
	public static SE9TriedCoroutine TryCoroutine(this MonoBehaviour executor, IEnumerator routine, Action<Exception> onException = null)
	{
		return new SE9TriedCoroutine(executor, routine, onException);
	}
}
