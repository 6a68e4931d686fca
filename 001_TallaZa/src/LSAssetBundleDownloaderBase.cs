/*
 * Turns lists of asset bundle data into one batch download, tracks progress per bundle, and
 * reports the outcome either as a promise or through a callback taking a success flag and an
 * exception. Most Download overloads funnel into the entry-based promise overload. Plain data is
 * wrapped in entries with a given priority (1 when none is given), and the callback overloads wrap
 * the promise. Before downloading, entries for the same bundle Id are reduced to the one with the
 * lowest priority number, and each URL is built by joining the base URL and the bundle path.
 * Subclasses supply the launch and prefetch lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using EVVEVEX;
using EVVEVEX.Promise;

public abstract class LSAssetBundleDownloaderBase
{
  #region AssetBundleDownloadEntry
  public class AssetBundleDownloadEntry
  {
    public AssetBundleDownloadEntry(int priority, AssetBundleData assetBundleData)
    {
      Priority = priority;
      AssetBundleData = assetBundleData;
    }

    public int Priority { get; set; }
    public AssetBundleData AssetBundleData { get; set; }
  }
  #endregion

  #region ProgressNotifier
  /// <summary>
  /// Collects the latest progress value reported for each download index and averages them.
  /// </summary>
  private class ProgressNotifier
  {
    public ProgressNotifier()
    {
      this.progresses = new Dictionary<int, float>();
    }

    #region OnProgress
    private event Action<int, float> _OnProgress;
    /// <summary>
    /// The add and remove accessors are synchronized, so subscribing locks on this notifier
    /// instance.
    /// </summary>
    public event Action<int, float> OnProgress
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      add
      {
        this._OnProgress += value;
      }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      remove
      {
        this._OnProgress -= value;
      }
    }
    #endregion
    #region DownloadCount
    public int DownloadCount { get; set; }
    private readonly Dictionary<int, float> progresses;
    public float TotalProgress
    {
      get
      {
        float progress = 0f;
        foreach (var p in this.progresses.Values) {
          progress += p;
        }

        // An index that has not reported yet is absent and counts as 0. For example, with 3
        // downloads reporting 1.0 and 0.5, the result is 1.5 / 3 = 0.5.
        float percentage = progress / this.DownloadCount;
        return percentage;
      }
    }
    #endregion

    public void ReportProgress(int index, float progress) {
      // A later report for the same index overwrites the earlier value instead of adding to it.
      this.progresses[index] = progress;

      if (this._OnProgress != null)
      {
        this._OnProgress(index, progress);
      }
    }
  }
  #endregion

  #region constructor
  private string baseUrl;
  protected LSAssetBundleDownloaderBase()
  {
    var settings = LSGameManager.GameContext.EnvironmentSettings;
    // Subclasses created through this constructor throw when no environment settings are loaded.
    if (settings == null)
      throw new System.InvalidOperationException("there are no environment settings.");
    this.baseUrl = settings.AssetBundleServerUrl;
  }

  protected LSAssetBundleDownloaderBase(string baseUrl)
  {
    this.baseUrl = baseUrl;
  }
  #endregion

  #region callback
  public virtual IPromise Download(AssetBundleData assetBundleData)
  {
    return this.Download(1, assetBundleData);
  }

  public virtual void Download(AssetBundleData assetBundleData, Action<bool, Exception> onFinished)
  {
    this.Download(1, assetBundleData, onFinished);
  }

  public virtual void Download(int priority, AssetBundleData assetBundleData, Action<bool, Exception> onFinished)
  {
    this.Download(priority, new AssetBundleData[] { assetBundleData }, onFinished, onProgress: null);
  }

  public abstract IEnumerable<AssetBundleData> GetAssetBundlesDataToDownloadOnLaunch();
  public abstract IEnumerable<AssetBundleDownloadEntry> GetAssetBundlesDataToPrefetch();

  #endregion

  #region download promise
  public virtual IPromise Download(int priority, AssetBundleData assetBundleData)
  {
    return this.Download(priority, new AssetBundleData[] { assetBundleData });
  }

  public virtual IPromise Download(IEnumerable<AssetBundleData> assetBundlesData)
  {
    return Download(1, assetBundlesData);
  }

  public virtual void Download(IEnumerable<AssetBundleData> assetBundlesData, Action<bool, Exception> onFinished, Action<float> onProgress = null)
  {
    Download(1, assetBundlesData, onFinished, onProgress);
  }

  public virtual void Download(int priority, IEnumerable<AssetBundleData> assetBundlesData, Action<bool, Exception> onFinished, Action<float> onProgress = null)
  {
    var entries = assetBundlesData.Select(x => new AssetBundleDownloadEntry(priority, x));
    Download(entries, onFinished, onProgress);
  }

  public virtual IPromise Download(int priority, IEnumerable<AssetBundleData> assetBundlesData)
  {
    var entries = assetBundlesData.Select(x => new AssetBundleDownloadEntry(priority, x));
    return Download(entries, onProgress: null);
  }
  public virtual void Download(IEnumerable<AssetBundleDownloadEntry> assetBundlesData, Action<bool, Exception> onFinished, Action<float> onProgress = null)
  {
    // A missing callback is replaced with a no-op, so the continuations below can always call it.
    onFinished = onFinished ?? SE9UnityTools.Noop;

    Download(assetBundlesData, onProgress)
      .Then(() => onFinished(true, null))
      .Catch(delegate (object error)
      {
        Exception ex;
        // A rejection value that is not an Exception is wrapped so the callback always receives an
        // Exception.
        if (error is Exception)
        {
          ex = (Exception)error;
        }
        else
        {
          ex = new Exception("unknown type exception: " + error);
        }
        onFinished(false, ex);
      });
  }
  public virtual IPromise Download(IEnumerable<AssetBundleDownloadEntry> assetBundlesData, Action<float> onProgress = null) {
    // Collapsing by Id first means each bundle appears only once in the batch, with its smallest
    // priority number.
    assetBundlesData = ExtractOnlyHighestPriorityEntries(assetBundlesData);
    // The URL is baseUrl followed directly by Path. No separator is inserted, so one of the two
    // must supply it.
    List<SE9AssetBundleManager.BatchDownloadEntry> downloadList = (from x in  assetBundlesData.Compact().Where(x => x.AssetBundleData != null)
                                                                   select
                                                                       new SE9AssetBundleManager.BatchDownloadEntry(x.AssetBundleData.Name,
                                                                                                                    x.AssetBundleData.Version,
                                                                                                                    x.Priority,
                                                                                                                    string.Format("{0}{1}", baseUrl, x.AssetBundleData.Path)
                                                                                                                    ))
                                                                      .ToList();

    var progressNotifier = new ProgressNotifier();
    // ReportProgress is passed before DownloadCount is set and before the event is subscribed.
    // Reports that arrive earlier are still stored in the dictionary, but they raise no onProgress
    // call.
    var downloads = SE9AssetBundleManager.DownloadBatch(downloadList, progressNotifier.ReportProgress);
    // An empty batch resolves at once, and no progress is reported.
    if (downloads.Count == 0)
    {
      Debug.Log("There are no asset bundles to download.");
      return Promise.Resolve();
    }

    // This counter is shared by every callback. It reflects completion order and is used only in
    // the log messages.
    int finishedCount = 0;
    for(int i = 0; i < downloads.Count; i++) {
      var promise = downloads[i];
      promise.Callback(delegate (bool succeeded, SE9AssetBundleManager.BatchDownloadEntry entry, object error)
      {
        ++finishedCount;

        if (succeeded)
        {
          Debug.Log(string.Format("AssetBundle download succeeded[{0}/{1}]: {2}", finishedCount, downloads.Count, entry.Name));
        }
        else
        {
          Debug.LogWarning(string.Format("AssetBundle download failed[{0}/{1}]: {2}", finishedCount, downloads.Count, entry.Name));
        }
      });
    }

    if (onProgress != null)
    {
      progressNotifier.DownloadCount = downloads.Count;
      progressNotifier.OnProgress += delegate (int index, float progress)
      {
        onProgress(progressNotifier.TotalProgress);
      };
    }

    // Waiting for all downloads to settle lets the other downloads finish even when one fails. The
    // rejection then uses the error of the first failed promise in list order, not the first one
    // to fail in time.
    return Promise.ResolveWhenAllSettled(downloads.ToArray())
      .ThenPromiseVoid(delegate (IPromise[] _)
      {
        var failedPromise = downloads.FirstOrDefault(x => x.State == PromiseState.Failed);
        if (failedPromise == null)
        {
          return Promise.Resolve();
        }
        else
        {
          return Promise.Reject(failedPromise.Error);
        }
      });
  }
  #endregion

  protected static IEnumerable<AssetBundleDownloadEntry> ExtractOnlyHighestPriorityEntries(IEnumerable<AssetBundleDownloadEntry> entries)
  {
    // Entries with no data are dropped. The rest are grouped by Id, and the smallest Priority in
    // each group is kept. For example, entries for Id 7 with priorities 100 and 0 leave only the 0
    // entry. On a tie, OrderBy is stable, so the earlier entry is kept.
    var result = entries.Where(e => e.AssetBundleData != null)
                        .GroupBy(e => e.AssetBundleData.Id)
                        .Select(g => g.OrderBy(e => e.Priority).FirstOrDefault())
                        .Compact();
    return result;
  }
}
