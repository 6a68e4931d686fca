/*
 * Downloads the bundles of currently active resource schedules at launch. For prefetch, it takes
 * the schedules active five days from now, each with a priority based on how many days away its
 * start is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LSResourceScheduleAssetBundleDownloader : LSAssetBundleDownloaderBase
{
    private const int SECONDS_TO_PREFETCH = /*5日*/5 * /*24時間*/24 * /*60分*/60 * /*秒*/60;

    public override IEnumerable<AssetBundleData> GetAssetBundlesDataToDownloadOnLaunch()
    {
        var gameContext = LSGameManager.GameContext;

        var schedules = gameContext.ResourceSchedules.ActiveSchedules;
        // A null ActiveSchedules list means there is nothing to download, so an empty set is
        // returned.
        if (schedules == null)
        {
            return Enumerable.Empty<AssetBundleData>();
        }

        return schedules.Select(x => x.AssetBundleData);
    }

    public override IEnumerable<LSAssetBundleDownloaderBase.AssetBundleDownloadEntry> GetAssetBundlesDataToPrefetch()
    {
        var now = LSDateTime.LocalNow;
        var gameContext = LSGameManager.GameContext;
        return gameContext.ResourceSchedules
            .GetActiveSchedulesAt(now.AddSeconds(SECONDS_TO_PREFETCH))
            .SelectMany(
                (prefetchResSchedule) =>
                {
                    // Priority is 50 plus the rounded days until start minus one, floored at 0. A
                    // start 3.6 days away gives round(2.6) = 3, so the priority is 53. A schedule
                    // already started gives 50.
                    var levelBased = 50 + Mathf.Max(
                        (int)Math.Round(((DateTime)prefetchResSchedule.FromDatetime - LSDateTime.LocalNow).TotalDays - 1),
                        0
                    );
                    return new [] {
                        new AssetBundleDownloadEntry(levelBased, prefetchResSchedule.AssetBundleData),
                    };
                }
            );
    }
}
