/*
 * Picks mission asset bundles. Missions that are Active, WaitingClosingStage or WaitingContinue
 * are downloaded at launch, while NotReceived and Waiting missions are prefetched at priority 100.
 * Player missions without Mission data are skipped. Download(Mission) fetches one mission's
 * bundles on demand.
 */
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using EVVEVEX.Promise;
using UnityEngine;

public class LSMissionAssetBundleDownloader : LSAssetBundleDownloaderBase
{
    public EVVEVEX.Promise.IPromise Download(Mission mission)
    {
        var assetBundleList = mission.GetRequiredAssetBundles();

        return Download(assetBundleList);
    }

    public override IEnumerable<AssetBundleData> GetAssetBundlesDataToDownloadOnLaunch()
    {
        // Street is used without a null check, so street data must already be loaded before this
        // runs.
        var street = LSGameManager.GameContext.Street;

        var missions = street.PlayerMissions.Where(x => x.Mission != null).Where(x => x.Status == player_missions_status.Active || x.Status == player_missions_status.WaitingClosingStage || x.Status == player_missions_status.WaitingContinue);

        return missions.SelectMany(x => x.Mission.GetRequiredAssetBundles());
    }
    
    public override IEnumerable<AssetBundleDownloadEntry> GetAssetBundlesDataToPrefetch()
    {
        var street = LSGameManager.GameContext.Street;
        var missions = street.PlayerMissions.Where(x => x.Mission != null).Where(x => x.Status == player_missions_status.NotReceived || x.Status == player_missions_status.Waiting);

        return missions.SelectMany(x => x.Mission.GetRequiredAssetBundles()).Select(x => new AssetBundleDownloadEntry(100, x));
    }
}
