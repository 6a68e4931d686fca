using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Hands out one LSSmartAssetBundleRef a bundle and unloads the bundles nobody uses any more.
/// </summary>
public class LSAssetBundleManager : SE9Singleton<LSAssetBundleManager>
{
	private readonly Dictionary<string, LSSmartAssetBundleRef> smartRefs = new Dictionary<string, LSSmartAssetBundleRef>();
	private bool unloadScheduled = false;

	/// <summary>The smart ref of the bundle, loading it when needed; null when it is not downloaded.</summary>
	public LSSmartAssetBundleRef LoadSmartRef(string name)
	{
		LSSmartAssetBundleRef smartRef;
		if (this.smartRefs.TryGetValue(name, out smartRef) && !smartRef.IsUnloaded)
		{
			return smartRef;
		}

		var bundleRef = SE9AssetBundleManager.Load(name);
		if (bundleRef == null)
		{
			this.smartRefs.Remove(name);
			return null;
		}
		smartRef = new LSSmartAssetBundleRef(bundleRef);
		this.smartRefs[name] = smartRef;
		return smartRef;
	}

	public void UnloadAllWithNoReferences()
	{
		foreach (var pair in this.smartRefs.ToArray())
		{
			if (pair.Value.UnloadIfNoReferences())
			{
				this.smartRefs.Remove(pair.Key);
			}
		}
	}

	/// <summary>
	/// UnloadAllWithNoReferences on the next frame, after the objects destroyed in this one are
	/// gone.
	/// </summary>
	public void DelayToUnloadAllWithNoReferences()
	{
		if (this.unloadScheduled)
		{
			return;
		}
		this.unloadScheduled = true;
		this.StartCoroutine(this.UnloadOnNextFrame());
	}

	private IEnumerator UnloadOnNextFrame()
	{
		yield return null;
		this.unloadScheduled = false;
		this.UnloadAllWithNoReferences();
	}

	public void UnloadAll(bool unloadAllLoadedObjects)
	{
		foreach (var smartRef in this.smartRefs.Values.ToArray())
		{
			smartRef.Unload(unloadAllLoadedObjects);
		}
		this.smartRefs.Clear();
	}
}
