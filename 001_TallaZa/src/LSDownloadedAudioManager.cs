/*
 * Manages audio clips that either ship in streaming assets or are downloaded from the asset bundle
 * server into a user data folder. A clip counts as present if either file exists, and the built-in
 * copy is preferred when loading. Download fetches over HTTP, writes the body to the saved path
 * and settles a promise. DownloadToStartGame collects the clips needed by built buildings and by
 * shop buildings the player can open, then downloads the missing ones in parallel. Loaded clips
 * are cached by local URL through weak references, so a live clip is reused without being kept
 * alive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TallaZa.Data;
using EVVEVEX;
using UnityEngine;
using System.Linq;

using BestHTTP;
using EVVEVEX.Promise;

public static class LSDownloadedAudioManager
{
	/// <summary>
	/// Keyed by file URL. Values are weak, so a clip that nothing else references can be collected,
	/// and its entry is then dropped on the next lookup.
	/// </summary>
	static Dictionary<string, WeakReference> audioClipCache = new Dictionary<string, WeakReference>();

	public static string SavedDir {
		get { return SE9IOHelper.GetUserDataPath("Audio"); }
	}

	public static bool IsDownloaded(int id)
	{
		AudioClipData audioData = GetAudioData(id);
		if (audioData == null) { 
			Debug.LogWarning("There are no audio data with specified id: " + id);
			return false;
		}
		return IsDownloaded(audioData);
	}

	/// <summary>
	/// Only file existence is checked, streaming assets first and then the saved copy.
	/// </summary>
	public static bool IsDownloaded(AudioClipData audioData)
	{
		string builtInPath = GetBuiltInPath(audioData);
		if (File.Exists(builtInPath)) return true;

		string savedPath = GetSavedPath(audioData);
		if (File.Exists(savedPath)) return true;

		return false;
	}

	public static IPromise Download(int id)
	{
		AudioClipData audioData = GetAudioData(id);
		if (audioData == null) { 
			Debug.LogWarning("There are no audio data with specified id: " + id);
			// An unknown id resolves rather than rejects, so code waiting on the promise carries
			// on.
			return Promise.Resolve();
		}
		return Download(audioData);
	}

	public static IPromise Download(AudioClipData audioData)
	{
		IDeferred deferred = Promise.Defer();

		// A clip that is already present resolves at once and sends no request.
		if (IsDownloaded(audioData)) {
			deferred.Resolve();
			return deferred.Promise;
		}

		string url = GetRemoteURL(audioData);
		var req = new HTTPRequest(new Uri(url), delegate(HTTPRequest request, HTTPResponse resp) {
			// Both a request that did not finish and a non-success status reject with a
			// DownloadError that carries the URL.
			if (request.State != HTTPRequestStates.Finished || !request.Response.IsSuccess) {
				string errMessage = BestHTTPUtils.GetErrorMessage(request);
				deferred.Reject(new DownloadError(url, errMessage, request.Exception));
				return;
			}
			
			// A failure while writing the file rejects with the raw exception, not a
			// DownloadError.
			try {
				var savedPath = GetSavedPath(audioData);
				SE9IOHelper.WriteFileSafely(savedPath, resp.Data);
			} catch (Exception e) {
				deferred.Reject(e);
				return;
			}

			deferred.Resolve();
		});
		req.Send();

		return deferred.Promise;
	}

	public static IPromise DownloadToStartGame()
	{
		var street = LSGameManager.GameContext.Street;

		// 街にある建物の音源と、開放済みショップ建物の音源を同期。
		// ただし、ガチャ関連のサービスが終了した上で、対応するシーンが削除されている場合があるので
		// 存在するシーンにある建物のみを残す。

		street.Load<PlayerBuilding>();
		IEnumerable<Building> bldgsBuilt = street.PlayerBuildings.GetAll(true, true, false)
			.Select(x => x.BuildingData);
		var existingScenes = new HashSet<scenes_id>(street.PlayerScenes.Select(x => x.SceneId));
		// Shop buildings for the player's level, minus gacha buildings and those whose display
		// scene the player does not have.
		var bldgsOpen =
			LSShopMenuMainPanel.GetMenuBuildings(street, street.Player.Level).Values
			.SelectMany(xs => xs)
				.Where(b => b.BuildingClass != buildings_building_class.gacha)
				.Where(b => existingScenes.Contains(b.DisplayScene));

		IEnumerable<Building> bldgs = bldgsBuilt.Concat(bldgsOpen).Compact();
			
		IEnumerable<AudioClipData> audios = bldgs.SelectMany(bldg => bldg.GetRequiredAudioClips()).Compact();
		// This filter is lazy: it runs when ToArray below enumerates it, and that starts one
		// request for each missing clip.
		IEnumerable<AudioClipData> audiosToDownload = audios.Where(x => !IsDownloaded(x));

		// The combined promise settles once every download has. When nothing is missing, it is
		// built from an empty array.
		return Promise.All(audiosToDownload.Select(x => Download(x)).ToArray());
	}

	public static AudioClip Load(int id, bool stream)
	{
		AudioClipData audioData = GetAudioData(id);
		if (audioData == null) { 
			Debug.LogWarning("There are no audio data with specified id: " + id);
			return null;
		}
		return Load(audioData, stream);
	}

	public static AudioClip Load(AudioClipData audioData, bool stream)
	{
		if (!IsDownloaded(audioData)) {
			Debug.LogWarning("Audio not yet downloaded: " + GetSavedPath(audioData));
			return null;
		}

		// Whenever the streaming assets copy exists, it is used instead of the downloaded one.
		bool useBuiltIn = File.Exists(GetBuiltInPath(audioData));
		string localURL = GetLocalURL(audioData, useBuiltIn);

		AudioClip audioClip = null;
		WeakReference audioClipRef;
		// A cache hit whose clip has already been collected is removed, and the clip is loaded
		// again below.
		if (audioClipCache.TryGetValue(localURL, out audioClipRef)) {
			audioClip = (AudioClip)audioClipRef.Target;
			if (audioClip == null) {
				audioClipCache.Remove(localURL);
			}
		}

		if (audioClip == null) {
			var wwwDownloaded = new WWW(localURL);

			try {
				audioClip = wwwDownloaded.GetAudioClip(false, stream);
			} catch (Exception e) {
				// Any exception is reported and turned into a null result.
				LSErrorReport.OnUnexpectedException(e, LSErrorReportType.UnexpectedException);
				return null;
			}

			// Only non-null clips are cached.
			if (audioClip != null) {
				audioClipRef = new WeakReference(audioClip);
				audioClipCache[localURL] = audioClipRef;
			}
		}

		return audioClip;
	}

	public static AudioClipData GetAudioData(int id)
	{
		var table = LSGameManager.GameContext.AudioClipData;
		if (table == null) {
			// An absent table throws instead of returning null. The id overloads above therefore
			// return false or null only for ids missing from a loaded table.
			throw new InvalidOperationException("Table not yet loaded.");
		}
		return table.Get(id);
	}

	static string GetBuiltInPath(AudioClipData audioData)
	{
		// For a complete path such as bgm/a.ogg, this gives <streamingAssetsPath>/Audio/bgm/a.ogg.
		// Saved and remote paths use the same relative part.
		return string.Format("{0}/Audio/{1}", Application.streamingAssetsPath, audioData.GetCompletePath());
	}

	static string GetSavedPath(AudioClipData audioData)
	{
		return string.Format("{0}/{1}", SavedDir, audioData.GetCompletePath());
	}

	static string GetRemoteURL(AudioClipData audioData)
	{
		string assetBundleServerUrl = LSGameManager.GameContext.EnvironmentSettings.AssetBundleServerUrl;
		return string.Format("{0}/Audio/{1}", assetBundleServerUrl, audioData.GetCompletePath());
	}

	static string GetLocalURL(AudioClipData audioData, bool useBuiltIn)
	{
		string assetPath = useBuiltIn ? GetBuiltInPath(audioData) : GetSavedPath(audioData);
		return "file://" + assetPath;
	}

	static IEnumerator WaitWWW(WWW www)
	{
		yield return www;
	}

	/// <summary>
	/// IOException that also records the URL that failed. One constructor builds its own message,
	/// while the other takes the caller's message.
	/// </summary>
	public class DownloadError : IOException
	{
		public DownloadError(string url, Exception innerExp) : 
			base("Failed to download audio clip from " + url, innerExp)
		{
			this.URL = url;
		}

		public DownloadError(string url, string message, Exception innerExp = null) :
			base(message, innerExp)
		{
			this.URL = url;
		}

		public string URL { get; set; }
	}
}
