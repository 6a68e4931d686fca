/*
 * Caches tag lookups by holding weak references to the GameObjects found.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LSTaggedObjectCache : SE9Singleton<LSTaggedObjectCache> {

	private bool cleanup;
	private Dictionary<string, WeakReference> cachedObjects = new Dictionary<string, WeakReference>();

	public GameObject Get(string tag) {
		GameObject obj = null;
		WeakReference cachedRef;
		if (cachedObjects.TryGetValue (tag, out cachedRef) && cachedRef.IsAlive) {
			obj = (GameObject)cachedRef.Target;
		}

		// Unity's null check also catches destroyed objects, so a missing, collected or destroyed
		// entry triggers a fresh FindWithTag whose result, even null, replaces the entry.
		if (obj == null) {
			obj = GameObject.FindWithTag (tag);
			cachedObjects [tag] = new WeakReference(obj);
		}
		return obj;
	}

	void OnDestroy()
	{
		cachedObjects = null;
	}

}
