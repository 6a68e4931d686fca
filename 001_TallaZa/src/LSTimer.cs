using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Calls an action after a delay, or again and again, from code that has no behaviour of its own
/// to time it. The calls run on one hidden behaviour that lives across scenes.
/// </summary>
public class LSTimer : MonoBehaviour
{
	private static LSTimer instance;

	private static LSTimer Instance
	{
		get
		{
			if (instance == null)
			{
				var go = new GameObject("LSTimer");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<LSTimer>();
			}
			return instance;
		}
	}

	/// <summary>Calls the action once, delay seconds from now.</summary>
	public static Coroutine Invoke(Action action, float delay)
	{
		return Instance.StartCoroutine(InvokeLater(action, delay));
	}

	/// <summary>Calls the action delay seconds from now and then every interval seconds.</summary>
	public static Coroutine InvokeRepeating(Action action, float delay, float interval)
	{
		return Instance.StartCoroutine(InvokeRepeatedly(action, delay, interval));
	}

	private static IEnumerator InvokeLater(Action action, float delay)
	{
		yield return new WaitForSeconds(delay);
		action();
	}

	private static IEnumerator InvokeRepeatedly(Action action, float delay, float interval)
	{
		yield return new WaitForSeconds(delay);
		while (true)
		{
			action();
			yield return new WaitForSeconds(interval);
		}
	}
}
