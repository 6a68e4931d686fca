/*
 * Combines the bundle lists of a fixed set of sub-downloaders with priority-tagged entries from
 * the game's asset bundle master data. These lists are either handed to the base class's download
 * pipeline or used to decide what stays on disk. The sub-downloaders are created once and reused.
 * The launch and prefetch lists are deferred LINQ queries, so they are gathered again on every
 * call. DeleteUnneededAssetBundles protects every bundle from both lists, plus the font bundles
 * for the current language, before it runs the cleanup with two filters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using EVVEVEX;

public class LSAssetBundleDownloader : LSAssetBundleDownloaderBase
{
  LSAssetBundleDownloaderBase[] _subDownloaders;

  #region メソッド
  /// <summary>
  /// Each type is created through Activator.CreateInstance, so each needs a public parameterless
  /// constructor. Their order is the order in which their bundles are concatenated.
  /// </summary>
  static readonly Type[] downloaderTypes = new Type[] {
    typeof(LSBuildingAssetBundleDownloader),
    typeof(LSInvitationAssetBundleDownloader),
    typeof(LSResourceScheduleAssetBundleDownloader),
    typeof(LSSceneAssetBundleDownloader),
    typeof(LSPetAssetBundleDownloader),
    typeof(LSMissionAssetBundleDownloader),
    typeof(LSScheduledAnimationBuildingAssetBundleDownloader),
    typeof(LSResourceInjectionSlotAssetBundleDownloader),
  };

  LSAssetBundleDownloaderBase[] SubDownloaders
  {
    get
    {
      if (this._subDownloaders == null)
      {
        // Built on first access and cached. The base parameterless constructor reads the
        // environment settings and throws when they are missing, so this first access fails in
        // that case.
        this._subDownloaders = (from type in downloaderTypes
                                select Activator.CreateInstance(type))
                               .Cast<LSAssetBundleDownloaderBase>()
                               .ToArray();
      }
      return this._subDownloaders;
    }
  }

  public override IEnumerable<AssetBundleData> GetAssetBundlesDataToDownloadOnLaunch()
  {
    var defaultAssets = this.SubDownloaders.SelectMany(d => d.GetAssetBundlesDataToDownloadOnLaunch());
    var highestPriorityAssets = LSGameManager.GameContext.AssetBundleData.GetAssetBundleDataOfPriority(1);
    return defaultAssets.Concat(highestPriorityAssets);
  }

  public override IEnumerable<AssetBundleDownloadEntry> GetAssetBundlesDataToPrefetch()
  {
    var defaultAssets = this.SubDownloaders.SelectMany(d => d.GetAssetBundlesDataToPrefetch());
    // These entries get priority 100. ExtractOnlyHighestPriorityEntries keeps the lowest number
    // for each Id, so a sub-downloader entry for the same bundle at, for example, priority 5
    // replaces this one.
    var lowestPriorityAssets = LSGameManager.GameContext.AssetBundleData.GetAssetBundleDataOfPriority(2)
                                            .Select(x => new AssetBundleDownloadEntry(100,x));
    return defaultAssets.Concat(lowestPriorityAssets);
  }

  #region download method 
  public virtual void DownloadOnLaunch(Action<bool, Exception> onFinished = null, Action<float> onProgress = null)
  {
    // Launch downloads use priority 0, which comes before the default of 1 used by the simpler
    // overloads.
    this.Download(priority: 0, assetBundlesData: this.GetAssetBundlesDataToDownloadOnLaunch(), onFinished: onFinished, onProgress: onProgress);
  }

  public virtual void DownloadToPrefetch(Action<bool, Exception> onFinished = null)
  {
    // This call resolves to the entry-based overload, so each prefetch entry keeps its own
    // priority and is not reset to 1.
    this.Download(this.GetAssetBundlesDataToPrefetch(), onFinished, onProgress: null);
  }
  #endregion

  public void DeleteUnneededAssetBundles()
  {
    var player = LSGameManager.GameContext.Player;
    // Falls back to the device language when no player exists yet.
    var language = player != null ? player.Language : LSUserLanguage.CurrentDeviceLanguage;
    var onLaunchesAssets = this.GetAssetBundlesDataToDownloadOnLaunch();
    var prefetchAssets = this.GetAssetBundlesDataToPrefetch();
    // Prefetch entries are reduced to their data so that both lists can be merged into one set of
    // name and version pairs.
    var targetAssets = onLaunchesAssets.Concat(prefetchAssets.Select(x => x.AssetBundleData))
                                       .Compact()
                                       .Distinct();
    var targetAssetsName = targetAssets.Select(x => new SE9AssetBundleManager.NameVersionPair() { Name = x.Name, Version = x.Version });

    // フォント用のアセットバンドルを追加
    var fontAssetBundleData = LSFontManager.Instance.GetFontAssetBundleDataFor(language);
    var assetsFontAssetBundleName = fontAssetBundleData.Select(x => new SE9AssetBundleManager.NameVersionPair() { Name = x.name, Version = x.version });

    var keepTargetAssetsName = targetAssetsName.Concat(assetsFontAssetBundleName);
    try
    {
      // Protection is set before Cleanup runs, and the two filters are passed to it together.
      SE9AssetBundleManager.SetProtections(keepTargetAssetsName, protect: true);
      var filter1 = new SE9AssetBundleManager.DeleteThatIsNotLoadedWhileRecentLaunches(10);
      var masterData = LSGameManager.GameContext.AssetBundleData.ToList();
      var filter2 = new SE9AssetBundleManager.DeleteThePastVersion(masterData);
      SE9AssetBundleManager.Cleanup(filter1, filter2);
    }
    catch (SQLite4Unity3d.SQLiteException ex)
    {
      Debug.LogException(ex);
    }
  }
  #endregion
}
