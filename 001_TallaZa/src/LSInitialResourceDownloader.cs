/*
 * Downloads a zip of asset bundles and imports each entry through SE9AssetBundleManager, running
 * as a Unity coroutine. Download builds the URL from environment settings, the platform and the
 * resource name, then polls the HTTP request while it reports progress. It then imports the zip
 * entries one at a time and waits on each promise. The result goes to the callback: an
 * LSInitialResourceDownloadError on failure, or null on success.
 */
using BestHTTP;
using Ionic.Crc;
using Ionic.Zip;
using EVVEVEX;
using EVVEVEX.Promise;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;
using UnityEngine;

public class LSInitialResourceDownloader
{
	public string ResourceName
	{
		get;
		set;
	}

	public string Error
	{
		get;
		private set;
	}

	public LSInitialResourceDownloader()
	{
	}

	public LSInitialResourceDownloader(string resourceName)
	{
		this.ResourceName = resourceName;
	}

	public IEnumerator Download(Action<LSInitialResourceDownloadError> callback = null, Action<float> onProgress = null)
	{
		// Null callbacks become no-ops, so later calls need no null checks.
		callback = (callback ?? new Action<LSInitialResourceDownloadError>(SE9UnityTools.Noop<LSInitialResourceDownloadError>));
		onProgress = (onProgress ?? new Action<float>(SE9UnityTools.Noop<float>));
		this.Error = null;
		EnvironmentSettings environmentSetting = LSGameManager.GameContext.EnvironmentSettings;
		BalanceSettings balanceSetting = LSGameManager.GameContext.BalanceSettings;
		string urlBase = environmentSetting.AssetBundleServerUrl;
		// A ResourceName set on the instance wins over the one in balance settings.
		string resourceName = this.ResourceName ?? balanceSetting.InitialResourceName;
		string platform = this.GetPlatform();
		string url = this.GetUrl(urlBase, "jp", platform, resourceName, 2);
		onProgress(0.05f);
		byte[] bytes = null;
		HTTPRequest request = new HTTPRequest(new Uri(url));
		request.ReadWriteTimeout = TimeSpan.FromMilliseconds(30000.0);
		request.Send();
		while (!BestHTTPUtils.IsDone(request))
		{
			// Progress bands: 0.05 at start, the download fills up to 0.725 (0.75 × 0.9 + 0.05),
			// imports fill toward 0.95, and 1 is reported at the end.
			onProgress(BestHTTPUtils.GetProgress(request) * 0.75f * 0.9f + 0.05f);
			yield return null;
		}
		HTTPResponse resp = request.Response;
		LSInitialResourceDownloadError error = null;
		if (request.State != HTTPRequestStates.Finished || !resp.IsSuccess)
		{
			string errorMsg = BestHTTPUtils.GetErrorMessage(request);
			Debug.LogWarning(errorMsg);
			error = new LSInitialResourceDownloadError(errorMsg, request.Exception);
		}
		if (error != null)
		{
			callback(error);
		}
		else
		{
			bytes = resp.Data;
			ReadOptions zipReadOptions = new ReadOptions();
			zipReadOptions.Encoding = Encoding.UTF8;
			using (ZipFile zip = ZipFile.Read(new MemoryStream(bytes), zipReadOptions))
			{
				ZipEntry[] entries = zip.Entries.ToArray<ZipEntry>();
				for (int i = 0; i < entries.Length; i++)
				{
					ZipEntry entry = entries[i];
					IPromise import = this.ImportAssetBundle(entry);
					// Imports run in sequence: the coroutine yields each frame until the promise
					// leaves the Running state.
					while (import.State == PromiseState.Running)
					{
						yield return null;
					}
					if (import.State == PromiseState.Rejected)
					{
						string importErrorMsg = "Failed to import asset bundle: " + entry.FileName;
						Debug.LogWarning(importErrorMsg);
						callback(new LSInitialResourceDownloadError(importErrorMsg, null));
						// The first rejected import ends the coroutine, so later entries are not
						// imported and the success callback is not called.
						yield break;
					}
					onProgress((0.75f + 0.25f * (float)i / (float)entries.Length) * 0.9f + 0.05f);
					yield return null;
				}
			}
			onProgress(1f);
			yield return new WaitForSeconds(0.3f);
			callback(null);
		}
		yield break;
	}

	private string GetPlatform()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return "iOS";
		}
		if (Application.platform == RuntimePlatform.Android)
		{
			return "Android";
		}
		return "web";
	}

	private IPromise ImportAssetBundle(ZipEntry entry)
	{
		CrcCalculatorStream stream = entry.OpenReader();
		KeyValuePair<string, int> nameAndVersion = SE9AssetBundleManager.GetAssetBundleNameAndVersionByFilename(entry.FileName);
		return SE9AssetBundleManager.Import(1, nameAndVersion.Key, nameAndVersion.Value, stream, true);
	}

	private string GetUrl(string urlBase, string lang, string platform, string name, int compatibility)
	{
		// Example: compatibility 2 gives urlBase/jp.Android.name.2.zip; values of 1 or less drop
		// the trailing number.
		if (compatibility > 1)
		{
			return string.Format("{0}/{1}.{2}.{3}.{4}.zip", new object[]
			{
				urlBase,
				lang,
				platform,
				name,
				compatibility
			});
		}
		return string.Format("{0}/{1}.{2}.{3}.zip", new object[]
		{
			urlBase,
			lang,
			platform,
			name
		});
	}
}
