using UnityEngine;

/// <summary>
/// Marks an instance made by an SE9PrefabObjectPool and remembers its pool, so the instance can
/// put itself back (Save).
/// </summary>
public class SE9PrefabObjectPoolGeneratee : MonoBehaviour
{
	public SE9PrefabObjectPool Pool { get; set; }

	/// <summary>The object the pool hands out: the GameObject or the prefab's component on it.</summary>
	public Object Instance { get; set; }

	/// <summary>True while the instance waits in its pool.</summary>
	public bool IsSaved { get; set; }

	public void Save()
	{
		this.Pool.Save(this.Instance, true);
	}
}
