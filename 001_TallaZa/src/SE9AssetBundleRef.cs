/*
 * Wraps one source of Unity assets, either a loaded AssetBundle or a Resources folder named by
 * Name, behind a single lookup API. Each loader branches on useResources, which CreateForResources
 * sets and the public constructor clears. The sprite helpers build on GetObject, and Unload frees
 * the source and then raises OnUnloaded.
 */
using System;
using System.Linq;
using System.IO;
using UnityEngine;

public class SE9AssetBundleRef
{
    AssetBundle assetBundle;
    bool useResources;

    /// <summary>
    /// Private; only CreateForResources calls it, so a Resources-mode instance has a null
    /// assetBundle.
    /// </summary>
    SE9AssetBundleRef() {
    }

    public SE9AssetBundleRef(string name, int version, AssetBundle assetBundle) {
        Name = name;
        Version = version;
        useResources = false;
        this.assetBundle = assetBundle;
    }

    public event Action<SE9AssetBundleRef> OnUnloaded;

    public int Version { get; private set; }

    public string Name { get; private set; }

    public T GetObject<T>(string name) where T : UnityEngine.Object {
        if (useResources) {
            // In Resources mode Name acts as a folder prefix, so Name UI and name Icon are joined
            // into one path under UI.
            return Resources.Load<T>(Path.Combine(Name, name));
        }

        return assetBundle.Load(name, typeof(T)) as T;
    }

    public AudioClip GetAudioClip(string name) {
        return GetObject<AudioClip>(name);
    }

    public UIAtlas GetUIAtlas(string name) {
        GameObject go = GetObject<GameObject>(name);
        if (go != null) {
            // The atlas is loaded as a GameObject asset and its UIAtlas component is returned; the
            // result is null if the object is missing.
            return go.GetComponent<UIAtlas>();
        }

        return null;
    }

    public SsAnimation GetSsAnimation(string name) {
        SsAnimation anim = GetObject<SsAnimation>(name);
        if (anim != null) {
            return anim;
        }

        return null;
    }

    public UISprite AddUISprite(GameObject parentGO, string atlasName, string spriteName) {
        UIAtlas atlas = GetObject<UIAtlas>(atlasName);
        if (atlas == null) {
            return null;
        }

        return AddUISprite(parentGO, atlas, spriteName);
    }

    public UISprite AddUISprite(GameObject parentGO, UIAtlas atlas, string spriteName) {
        UISprite uiSprite = NGUITools.AddSprite(parentGO, atlas, spriteName);
        // The new sprite takes the parent's layer, so the same cameras render it.
        uiSprite.gameObject.layer = parentGO.layer;

        return uiSprite;
    }

    public SsSprite AddSsSprite(GameObject parentGO, string animName) {
        SsAnimation anim = GetObject<SsAnimation>(animName);
        return AddSsSprite(parentGO, anim);
    }

    public SsSprite AddSsSprite(GameObject parentGO, SsAnimation anim) {
        if (anim == null) {
            return null;
        }

        // The child is named after the animation and placed at the parent's origin with unit scale
        // and the parent's layer.
        GameObject childGO = new GameObject(anim.name);
        var ssSprite = childGO.AddComponent<SsSprite>();
        ssSprite.Animation = anim;

        childGO.transform.parent = parentGO.transform;
        childGO.transform.localPosition = Vector3.zero;
        childGO.transform.localScale = Vector3.one;
        childGO.layer = parentGO.layer;

        return ssSprite;
    }

    public void Unload(bool unloadAllLoadedObjects) {
        if (useResources) {
            // Resources mode has no per-folder unload here, so it runs the global unused-asset
            // sweep and ignores the flag.
            Resources.UnloadUnusedAssets();
        } else {
            assetBundle.Unload(unloadAllLoadedObjects);
            // Dropping the reference leaves this instance unusable for bundle lookups after the
            // unload.
            assetBundle = null;
        }

        if (OnUnloaded != null) {
            OnUnloaded(this);
        }
    }

    public bool Contains(string name) {
        if (useResources) {
            return Resources.Load(Path.Combine(Name, name)) != null;
        }

        return assetBundle.Contains(name);
    }

    public T[] LoadAll<T>() where T : UnityEngine.Object {
        if (useResources) {
            // LoadAll is not offered in Resources mode; callers get an empty array and a warning.
            Debug.LogWarning("Resource not supports LoadAll()");
            return new T[] { };
        }

        return assetBundle.LoadAll(typeof(T)).Cast<T>().ToArray();
    }

    public T LoadMainAsset<T>() where T : UnityEngine.Object {
        if (useResources) {
            // Resources mode expects the main asset at Name joined with MainAsset.
            return GetObject<T>("MainAsset");
        }

        return assetBundle.mainAsset as T;
    }

    public static SE9AssetBundleRef CreateForResources(string name) {
        var bundleRef = new SE9AssetBundleRef();
        bundleRef.Name = name;
        bundleRef.useResources = true;
        return bundleRef;
    }

}
