/*
 * Loads pet asset descriptions from asset bundles, caches them by bundle id and records which
 * objects use each one. LoadAsset reuses a cached description or loads the bundle's main asset,
 * then adds the caller as a user. ReleaseAsset removes the caller and drops the cache entry once
 * no living users remain.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class PetAssetManager : SE9Singleton<PetAssetManager>
{
    private Dictionary<int, PetAssetDescription> caches = new Dictionary<int, PetAssetDescription>();
    private Dictionary<PetAssetDescription, HashSet<UnityEngine.Object>> assetUsers = new Dictionary<PetAssetDescription, HashSet<UnityEngine.Object>>();

    public bool IsAssetDownloaded(PetData petData)
    {
        var assetBundleId = petData.AssetBundleId;
        AssetBundleData assetBundleData = LSGameManager.GameContext.AssetBundleData.Get(assetBundleId);

        return assetBundleData.IsDownloaded();
    }

    public PetAssetDescription LoadAsset(PetData petData, UnityEngine.Object behaviourToUseAsset)
    {
        PetAssetDescription result;

        var assetBundleId = petData.AssetBundleId;
        // A cached entry that now compares equal to null, as a destroyed Unity object does, is
        // loaded again.
        if (!caches.TryGetValue(assetBundleId, out result) || result == null)
        {
            AssetBundleData assetBundleData = LSGameManager.GameContext.AssetBundleData.Get(petData.AssetBundleId);
            result = assetBundleData.LoadMainAsset<PetAssetDescription>(true);

            if (result == null)
            {
                Debug.LogWarning("Failed to load pet asset.");
                // A failed load is neither cached nor given a user.
                return null;
            }

            caches[assetBundleId] = result;
        }

        HashSet<Object> users;
        if (!assetUsers.TryGetValue(result, out users))
        {
            // Users are compared by reference, so each distinct object counts once.
            assetUsers[result] = users = new HashSet<Object>(new ReferenceEqualityComparer<Object>());
        }

        users.Add(behaviourToUseAsset);

        return result;
    }

    public void ReleaseAsset(PetAssetDescription asset, UnityEngine.Object behaviourToUseAsset)
    {
        Debug.Log("Release pet asset " + asset.name + " by " + behaviourToUseAsset);

        // Finds the bundle id caching this asset; with no match FirstOrDefault yields 0, which the
        // check below treats as not cached.
        var key = caches.Where(x => x.Value == asset).Select(x => x.Key).FirstOrDefault(_ => true);
        if (key <= 0)
        {
            Debug.LogWarning("asset not in cache...");
            return;
        }

        HashSet<Object> users;
        if (assetUsers.TryGetValue(asset, out users))
        {
            users.Remove(behaviourToUseAsset);
        }

        // Drops users destroyed since they registered.
        users.RemoveWhere(x => x == null);

        if (users == null || users.Count == 0)
        {
            Debug.Log("Unload pet asset " + asset.name);

            caches.Remove(key);
        }
    }
}
