/*
 * Keeps reusable items on a stack capped at MaxStored, with optional hooks that create items,
 * prepare them on get and save, and destroy overflow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SE9GenericObjectPool<T>
{
	public Func<T> CreateLogic;
	public Func<T, T> GetLogic;
	public Func<T, T> SaveLogic;
	public Action<T> DestroyLogic;
	private Stack<T> store = new Stack<T>();
	public int MaxStored = 100;

	public T Get(bool createIfDestroyed = false) {
		T item;
		if (store.Count > 0) {
			item = store.Pop();
		} else if (CreateLogic != null) {
			item = CreateLogic();
		} else {
			return default(T);
		}

		if (GetLogic != null) {
			item = GetLogic(item);
		}

		// Unity's overloaded == reports a destroyed object as null; such an item is replaced only
		// when createIfDestroyed is set, and the replacement skips GetLogic.
		if (typeof(T).IsSubclassOf(typeof(UnityEngine.Object)) && ((UnityEngine.Object)(object)item) == null) {
			if (createIfDestroyed) {
				item = CreateLogic();
			}
		}

		return item;
	}

	public void Save(T item) {
		if (store.Count < MaxStored) {
			if (SaveLogic != null) {
				item = SaveLogic(item);
			}
			store.Push(item);
		} else if (DestroyLogic != null) {
			DestroyLogic(item);
		}
	}
}
