/*
 * At launch, requests the asset bundle attached to each of the player's resource injection slots;
 * nothing is prefetched.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LSResourceInjectionSlotAssetBundleDownloader : LSAssetBundleDownloaderBase
{
    public override IEnumerable<AssetBundleData> GetAssetBundlesDataToDownloadOnLaunch()
    {
        var street = LSGameManager.GameContext.Street;

        if (street == null)
        {
            Debug.LogError("street data not yet loaded.");
            return Enumerable.Empty<AssetBundleData>();
        }

        var injectionSlots = street.PlayerResourceInjectionSlots;

        // Yields one entry per slot, in slot order, with no deduplication or null filtering.
        return injectionSlots.Select(x => x.AssetBundleData);
    }

    public override IEnumerable<AssetBundleDownloadEntry> GetAssetBundlesDataToPrefetch()
    {
        return Enumerable.Empty<AssetBundleDownloadEntry>();
    }
}
