using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of instances of one prefab (a GameObject or a component on one), shared through GetPool.
/// Each instance carries an SE9PrefabObjectPoolGeneratee, so it can be put back with
/// SaveToPool without knowing its pool. Saved instances are kept inactive. An instance hears OnGetFromPool when it is
/// handed out and OnSaveToPool when it is put back.
/// </summary>
public class SE9PrefabObjectPool
{
	private static readonly Dictionary<Object, SE9PrefabObjectPool> pools = new Dictionary<Object, SE9PrefabObjectPool>();

	private readonly Object prefab;
	private readonly SE9GenericObjectPool<Object> store = new SE9GenericObjectPool<Object>();

	private SE9PrefabObjectPool(Object prefab)
	{
		this.prefab = prefab;
		this.store.CreateLogic = this.Create;
		this.store.DestroyLogic = obj => {
			if (obj != null) {
				Object.Destroy(GameObjectOf(obj));
			}
		};
	}

	/// <summary>The pool of the prefab, made on first use.</summary>
	public static SE9PrefabObjectPool GetPool(Object prefab)
	{
		SE9PrefabObjectPool pool;
		if (!pools.TryGetValue(prefab, out pool))
		{
			pool = new SE9PrefabObjectPool(prefab);
			pools[prefab] = pool;
		}
		return pool;
	}

	/// <summary>Puts an instance made by any pool back into it; other objects are destroyed.</summary>
	public static void SaveToPool(Object obj)
	{
		if (obj == null)
		{
			return;
		}
		var generatee = GameObjectOf(obj).GetComponent<SE9PrefabObjectPoolGeneratee>();
		if (generatee == null)
		{
			Object.Destroy(GameObjectOf(obj));
			return;
		}
		generatee.Save();
	}

	/// <summary>A saved instance, or a new one; active, of the prefab's type.</summary>
	public Object Get()
	{
		var obj = this.store.Get();
		// Skips instances destroyed while they waited; an empty pool makes a new one.
		while (obj == null)
		{
			obj = this.store.Get();
		}
		var generatee = GameObjectOf(obj).GetComponent<SE9PrefabObjectPoolGeneratee>();
		generatee.IsSaved = false;
		GameObjectOf(obj).SetActive(true);
		GameObjectOf(obj).SendMessage("OnGetFromPool", SendMessageOptions.DontRequireReceiver);
		return obj;
	}

	/// <summary>Get, placed under the parent.</summary>
	public Object GetUnder(Transform parent)
	{
		var obj = this.Get();
		GameObjectOf(obj).transform.parent = parent;
		return obj;
	}

	/// <summary>Keeps the instance for a later Get; deactivate hides it meanwhile.</summary>
	public void Save(Object obj, bool deactivate = true)
	{
		if (obj == null)
		{
			return;
		}
		var generatee = GameObjectOf(obj).GetComponent<SE9PrefabObjectPoolGeneratee>();
		if (generatee != null)
		{
			if (generatee.IsSaved)
			{
				return;
			}
			generatee.IsSaved = true;
		}
		GameObjectOf(obj).SendMessage("OnSaveToPool", SendMessageOptions.DontRequireReceiver);
		if (deactivate)
		{
			GameObjectOf(obj).SetActive(false);
		}
		this.store.Save(obj);
	}

	private Object Create()
	{
		var obj = Object.Instantiate(this.prefab);
		obj.name = this.prefab.name;
		var generatee = GameObjectOf(obj).AddComponent<SE9PrefabObjectPoolGeneratee>();
		generatee.Pool = this;
		generatee.Instance = obj;
		return obj;
	}

	private static GameObject GameObjectOf(Object obj)
	{
		var go = obj as GameObject;
		return go != null ? go : ((Component)obj).gameObject;
	}
}
