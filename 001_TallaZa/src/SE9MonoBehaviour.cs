using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base behaviour of the SE9 framework: coroutines started through it catch the exceptions their
/// steps throw (see SE9TriedCoroutine).
/// </summary>
public class SE9MonoBehaviour : MonoBehaviour
{
	/// <summary>Starts the routine on this behaviour; an exception from a step goes to onException.</summary>
	public SE9TriedCoroutine TryCoroutine(IEnumerator routine, Action<Exception> onException = null)
	{
		return new SE9TriedCoroutine(this, routine, onException);
	}

	/// <summary>Starts the routine on this behaviour and calls onSuccess when it ends, or onException when it throws.</summary>
	public SE9TriedCoroutine WaitCoroutineAndCallback(IEnumerator routine, Action onSuccess, Action<Exception> onException)
	{
		return SE9TriedCoroutineUtility.WaitCoroutineAndCallback(this, routine, onSuccess, onException);
	}
}
