/*
 * Supplies launch downloads for invitation events. These are the bundles of each valid series for
 * the player's language, followed by the bundles of that language's combo event. Nothing is
 * prefetched.
 */
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using EVVEVEX.Promise;
using UnityEngine;

public class LSInvitationAssetBundleDownloader : LSAssetBundleDownloaderBase
{
    public override IEnumerable<AssetBundleData> GetAssetBundlesDataToDownloadOnLaunch()
    {
        var gameContext = LSGameManager.GameContext;

        if (gameContext == null)
        {
            Debug.LogError("street data not yet loaded.");
            return Enumerable.Empty<AssetBundleData>();
        }

        var player = gameContext.Player;
        var invitationEvents = gameContext.InvitationEvents;
        var series = invitationEvents.GetValidSeries(player.Language);

        var seriesAssetBundles = series.SelectMany(e => e.GetRequiredAssetBundles());
        // The combo event's bundles are appended after all series bundles, with no deduplication
        // here.
        var combo = invitationEvents.GetComboEventData(player.Language);
        var comboAssetBundles = combo.GetRequiredAssetBundles();
        var allAssetBundles = seriesAssetBundles.Concat(comboAssetBundles);
        return allAssetBundles;
    }

    public override IEnumerable<LSAssetBundleDownloaderBase.AssetBundleDownloadEntry> GetAssetBundlesDataToPrefetch()
    {
        return Enumerable.Empty<AssetBundleDownloadEntry>();
    }
}
