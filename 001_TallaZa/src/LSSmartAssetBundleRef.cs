using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A loaded asset bundle that knows who uses its assets. Each Load* call that hands an asset to
/// an object also records a check telling whether that object still shows the asset;
/// UnloadIfNoReferences unloads the bundle once no check holds any more.
/// </summary>
public class LSSmartAssetBundleRef
{
	private readonly SE9AssetBundleManager.AssetBundleRef bundleRef;
	private readonly List<Func<bool>> references = new List<Func<bool>>();

	public LSSmartAssetBundleRef(SE9AssetBundleManager.AssetBundleRef bundleRef)
	{
		this.bundleRef = bundleRef;
		bundleRef.OnUnloaded += _ => this.IsUnloaded = true;
	}

	public string Name
	{
		get { return this.bundleRef.Name; }
	}

	/// <summary>True once the bundle has been unloaded, by this ref or by SE9AssetBundleManager.</summary>
	public bool IsUnloaded { get; private set; }

	/// <summary>True while any recorded user still uses an asset of the bundle; users gone are forgotten.</summary>
	public bool HasReferences
	{
		get
		{
			this.references.RemoveAll(isReferenced => !isReferenced());
			return this.references.Count > 0;
		}
	}

	public bool Contains(string name)
	{
		return this.bundleRef.Contains(name);
	}

	/// <summary>Records a user of the bundle: it counts as long as isReferenced returns true.</summary>
	public void AddCustomReference(Func<bool> isReferenced)
	{
		this.references.Add(isReferenced);
	}

	/// <summary>Unloads the bundle (keeping objects made from it) when nobody uses it; true when it is unloaded.</summary>
	public bool UnloadIfNoReferences()
	{
		if (this.IsUnloaded)
		{
			return true;
		}
		if (this.HasReferences)
		{
			return false;
		}
		this.bundleRef.Unload(false);
		return true;
	}

	public void Unload(bool unloadAllLoadedObjects)
	{
		if (!this.IsUnloaded)
		{
			this.bundleRef.Unload(unloadAllLoadedObjects);
		}
		this.references.Clear();
	}

	public bool LoadSsAnimation(string name, SsSprite sprite)
	{
		return this.SetSsAnimation(this.bundleRef.GetSsAnimation(name), sprite);
	}

	/// <summary>Plays the bundle's first animation that match accepts.</summary>
	public bool LoadMatchedSsAnimation(Func<SsAnimation, bool> match, SsSprite sprite)
	{
		return this.SetSsAnimation(this.bundleRef.LoadAll<SsAnimation>().FirstOrDefault(match), sprite);
	}

	public bool LoadMainSsAnimation(SsSprite sprite)
	{
		return this.SetSsAnimation(this.bundleRef.LoadMainAsset<SsAnimation>(), sprite);
	}

	private bool SetSsAnimation(SsAnimation animation, SsSprite sprite)
	{
		if (animation == null || sprite == null)
		{
			return false;
		}
		sprite.Animation = animation;
		this.AddCustomReference(() => sprite != null && sprite.Animation == animation);
		return true;
	}

	/// <summary>Hands the named asset to assign; it stays referenced while isReferenced holds for it.</summary>
	public bool LoadCustom<T>(string name, Action<T> assign, Func<T, bool> isReferenced) where T : UnityEngine.Object
	{
		var asset = this.bundleRef.GetObject<T>(name);
		if (asset == null)
		{
			return false;
		}
		assign(asset);
		this.AddCustomReference(() => isReferenced(asset));
		return true;
	}

	/// <summary>The bundle's main asset, referenced while isReferenced holds for it; null when there is none.</summary>
	public T LoadMain<T>(Func<T, bool> isReferenced) where T : UnityEngine.Object
	{
		var asset = this.bundleRef.LoadMainAsset<T>();
		if (asset == null)
		{
			return null;
		}
		this.AddCustomReference(() => isReferenced(asset));
		return asset;
	}

	/// <summary>Gives the source the bundle's sound container (its main asset).</summary>
	public bool LoadMainSoundEffectContainer(LSAssetBundleSoundEffectSourceBase source)
	{
		var container = this.LoadMain<LSAssetBundleSoundContainer>(x => source != null && source.Container == x);
		if (container == null)
		{
			return false;
		}
		source.Container = container;
		return true;
	}

	public bool LoadTexture(string name, UITexture uiTexture)
	{
		return this.LoadCustom<Texture2D>(name,
			texture => uiTexture.mainTexture = texture,
			texture => uiTexture != null && uiTexture.mainTexture == texture);
	}

	/// <summary>Shows the sprite of the bundle's atlas on the UISprite.</summary>
	public bool LoadNGUISprite(string atlasName, string spriteName, UISprite uiSprite)
	{
		var atlas = this.bundleRef.GetUIAtlas(atlasName);
		if (atlas == null)
		{
			return false;
		}
		uiSprite.atlas = atlas;
		uiSprite.spriteName = spriteName;
		this.AddCustomReference(() => uiSprite != null && uiSprite.atlas == atlas);
		return true;
	}
}
