/*
 * At launch, collects the asset bundles for the Loft and every scene the player has, passing a
 * deduplicated scene array to PlayerScene.GetAssetBundleRequirements. Prefetch covers every other
 * scenes_id value except None, merging their requirements, dropping duplicates by entity id and
 * giving each bundle priority 1000.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LSSceneAssetBundleDownloader : LSAssetBundleDownloaderBase
{
    public override IEnumerable<AssetBundleData> GetAssetBundlesDataToDownloadOnLaunch()
    {
        var street = LSGameManager.GameContext.Street;

        if (street == null || street == null)
        {
            Debug.LogError("street data not yet loaded.");
            return Enumerable.Empty<AssetBundleData>();
        }

        // Loft is placed first, and Distinct removes it again if the player's scenes also include
        // it.
        var scenes = Enumerable.Concat(new[] { scenes_id.Loft }, street.PlayerScenes.Select(x => x.SceneId)).Distinct().ToArray();

        return PlayerScene.GetAssetBundleRequirements(street, scenes);
    }

    public override IEnumerable<LSAssetBundleDownloaderBase.AssetBundleDownloadEntry> GetAssetBundlesDataToPrefetch()
    {
        var street = LSGameManager.GameContext.Street;

        if (street == null)
        {
            Debug.LogError("street data not yet loaded.");
            return Enumerable.Empty<LSAssetBundleDownloaderBase.AssetBundleDownloadEntry>();
        }

        var existingScenes = street.PlayerScenes.Select(x => x.SceneId);
        var targetScenes = Enumerable
            .OfType<scenes_id>(Enum.GetValues(typeof(scenes_id)))
            .Where(s => s != scenes_id.None) // street setup の前に警告が出るので除外
            .Where(s => existingScenes.Contains(s) == false);

        // A bundle shared by several target scenes is emitted once, compared by
        // EntityIdEqualityComparer.
        return targetScenes
            .SelectMany(s => PlayerScene.GetAssetBundleRequirements(street, s))
            .Distinct(new TallaZa.Data.EntityIdEqualityComparer<AssetBundleData>())
            .Select(ab => new LSAssetBundleDownloaderBase.AssetBundleDownloadEntry(1000, ab));
    }
}
