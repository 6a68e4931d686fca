using UnityEngine;

/// <summary>
/// Finding live objects by type from code outside a behaviour.
/// </summary>
public static class ObjectUtil
{
	public static T FindObjectOfType<T>() where T : Object
	{
		return Object.FindObjectOfType(typeof(T)) as T;
	}
}
