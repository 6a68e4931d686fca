/*
 * Selects the asset bundle of one scheduled animation building, using Japan time. At launch it
 * takes the earliest-starting entry whose start-to-end window contains now. For prefetch it takes
 * the earliest entry starting within the next day, at priority 100. Download fetches one entry's
 * bundle on demand.
 */
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using EVVEVEX.Promise;
using UnityEngine;

public class LSScheduledAnimationBuildingAssetBundleDownloader : LSAssetBundleDownloaderBase
{
    public EVVEVEX.Promise.IPromise Download(ScheduledAnimationBuilding scheduledAnimationBuilding)
    {
        var assetBundleList = scheduledAnimationBuilding.AssetBundleData;

        return Download(assetBundleList);
    }
    
    public override IEnumerable<AssetBundleData> GetAssetBundlesDataToDownloadOnLaunch()
    {
        var gameContext = LSGameManager.GameContext;

        // Sorting by StartDatetime makes FirstOrDefault below pick the earliest match.
        var scheduledAnimationBuildings = gameContext.ScheduledAnimationBuildings.OrderBy(x => x.StartDatetime);
        var nowDateTime = LSDateTime.JapanNow;

        //現在同時に発生する可能性は無し
        var downloadTarget = scheduledAnimationBuildings.Where(x => x.StartDatetime < nowDateTime && nowDateTime < x.EndDatetime).FirstOrDefault();

        // Both window bounds are exclusive, so an entry starting exactly now is not current. A
        // match without bundle data yields an empty result.
        if (downloadTarget != null && downloadTarget.AssetBundleData != null)
        {
            return new[] { downloadTarget.AssetBundleData };
        }

        return Enumerable.Empty<AssetBundleData>();
    }

    public override IEnumerable<LSAssetBundleDownloaderBase.AssetBundleDownloadEntry> GetAssetBundlesDataToPrefetch()
    {
        var gameContext = LSGameManager.GameContext;

        var scheduledAnimationBuildings = gameContext.ScheduledAnimationBuildings.OrderBy(x => x.StartDatetime);
        var nowDateTime = LSDateTime.JapanNow;

        //未来1日分。プロトの特殊なニュース配信予約に必要な時間・18時配信に対応するため1日にした。
        var downloadTarget = scheduledAnimationBuildings.Where(x => x.StartDatetime > nowDateTime &&  x.StartDatetime < nowDateTime.AddDays(1)).FirstOrDefault();

        // Only entries starting strictly after now and before now plus one day qualify. For
        // example, at 17:00 an entry at 18:00 today is prefetched, but one at 18:00 tomorrow is
        // not.
        if (downloadTarget != null && downloadTarget.AssetBundleData != null)
        {
            return new[] { new LSAssetBundleDownloaderBase.AssetBundleDownloadEntry(100, downloadTarget.AssetBundleData) };
        }

        return Enumerable.Empty<LSAssetBundleDownloaderBase.AssetBundleDownloadEntry>();
    }
}
