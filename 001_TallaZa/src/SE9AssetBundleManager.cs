using EVVEVEX.Promise;
using SQLite4Unity3d;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps the downloaded asset bundles: their files under bundleRealPath (named
/// "{name}.{version}.unity3d"), a small database of them (SE9AssetBundleFileInfo, with the launch
/// in which each was last loaded) and the bundles loaded now. Downloads go through
/// SE9AssetBundleDownloadWorker and imports through SE9AssetBundleImportWorker.
/// </summary>
public static class SE9AssetBundleManager
{
	private const string FILE_EXTENSION = ".unity3d";
	private const string DATABASE_FILE_NAME = "asset_bundles.db";

	/// <summary>The bundle reference SE9AssetBundleManager hands out.</summary>
	public class AssetBundleRef : SE9AssetBundleRef
	{
		public AssetBundleRef(string name, int version, AssetBundle assetBundle) : base(name, version, assetBundle)
		{
		}
	}

	public class NameVersionPair
	{
		public string Name { get; set; }
		public int Version { get; set; }
	}

	/// <summary>One bundle of a DownloadBatch: url is the folder on the server that holds its file.</summary>
	public class BatchDownloadEntry
	{
		public BatchDownloadEntry(string name, int version, int priority, string url)
		{
			Name = name;
			Version = version;
			Priority = priority;
			Url = url;
		}

		public string Name { get; private set; }
		public int Version { get; private set; }
		public int Priority { get; private set; }
		public string Url { get; private set; }
	}

	/// <summary>Picks bundle files for Cleanup to delete; protected files are never deleted.</summary>
	public abstract class CleanupFilter
	{
		public abstract bool ShouldDelete(SE9AssetBundleFileInfo fileInfo, int currentLaunchSequence);
	}

	/// <summary>Deletes the bundles not loaded in the given number of most recent launches.</summary>
	public class DeleteThatIsNotLoadedWhileRecentLaunches : CleanupFilter
	{
		private readonly int launches;

		public DeleteThatIsNotLoadedWhileRecentLaunches(int launches)
		{
			this.launches = launches;
		}

		public override bool ShouldDelete(SE9AssetBundleFileInfo fileInfo, int currentLaunchSequence)
		{
			return fileInfo.LastUsedLaunchSequence <= currentLaunchSequence - this.launches;
		}
	}

	/// <summary>Deletes the bundles whose version is older than the master data's version of the same name.</summary>
	public class DeleteThePastVersion : CleanupFilter
	{
		private readonly Dictionary<string, int> latestVersions = new Dictionary<string, int>();

		public DeleteThePastVersion(IEnumerable<AssetBundleData> masterData)
		{
			foreach (var data in masterData)
			{
				int version;
				if (data.Name != null && (!latestVersions.TryGetValue(data.Name, out version) || version < data.Version))
				{
					latestVersions[data.Name] = data.Version;
				}
			}
		}

		public override bool ShouldDelete(SE9AssetBundleFileInfo fileInfo, int currentLaunchSequence)
		{
			int version;
			return fileInfo.Name != null && latestVersions.TryGetValue(fileInfo.Name, out version) && fileInfo.Version < version;
		}
	}

	/// <summary>Raised when a downloaded bundle cannot be loaded (AssetBundleFileCorrupted).</summary>
	public static event Action<SE9AssetBundleError> OnLoadError;

	private static readonly Dictionary<string, AssetBundleRef> loadedBundles = new Dictionary<string, AssetBundleRef>();

	private static SQLiteConnection database;
	private static int launchSequence;

	public static string bundleRealPath
	{
		get { return SE9IOHelper.GetSupportDataPath("AssetBundle"); }
	}

	public static string ComposeAssetBundleFileName(string name, int version, bool withPath)
	{
		var fileName = string.Format("{0}.{1}{2}", name, version, FILE_EXTENSION);
		return withPath ? Path.Combine(bundleRealPath, fileName) : fileName;
	}

	/// <summary>Name and version read back from a file name made by ComposeAssetBundleFileName.</summary>
	public static KeyValuePair<string, int> GetAssetBundleNameAndVersionByFilename(string fileName)
	{
		var baseName = Path.GetFileName(fileName);
		if (baseName.EndsWith(FILE_EXTENSION, StringComparison.Ordinal))
		{
			baseName = baseName.Substring(0, baseName.Length - FILE_EXTENSION.Length);
		}
		int dot = baseName.LastIndexOf('.');
		int version;
		if (dot <= 0 || !int.TryParse(baseName.Substring(dot + 1), out version))
		{
			throw new SE9AssetBundleError(SE9AssetBundleErrorCode.InvalidArgument, "not an asset bundle file name: " + fileName, null);
		}
		return new KeyValuePair<string, int>(baseName.Substring(0, dot), version);
	}

	/// <summary>The URL of the bundle's file in the folder baseURL.</summary>
	public static string ComposeURL(string baseURL, string name, int version)
	{
		return string.Format("{0}/{1}", baseURL.TrimEnd('/'), ComposeAssetBundleFileName(name, version, false));
	}

	public static bool IsDownloaded(string name, int version)
	{
		return File.Exists(ComposeAssetBundleFileName(name, version, true));
	}

	/// <summary>Downloads the bundle from the folder baseUrl unless it is downloaded already.</summary>
	public static IPromise Download(string name, int version, string baseUrl, Action<float> onProgress = null, int priority = 0)
	{
		return SE9AssetBundleDownloadWorker.Instance.EnqueueJob(priority, name, version, baseUrl, onProgress);
	}

	/// <summary>
	/// Downloads each entry; the promises come in the entries' order and resolve with their entry.
	/// onProgress gets the entry's index and its progress.
	/// </summary>
	public static List<IPromise<BatchDownloadEntry>> DownloadBatch(List<BatchDownloadEntry> entries, Action<int, float> onProgress = null)
	{
		var promises = new List<IPromise<BatchDownloadEntry>>();
		for (int i = 0; i < entries.Count; i++)
		{
			var index = i;
			var entry = entries[i];
			Action<float> progress = null;
			if (onProgress != null)
			{
				progress = p => onProgress(index, p);
			}
			promises.Add(Download(entry.Name, entry.Version, entry.Url, progress, entry.Priority).Then(() => entry));
		}
		return promises;
	}

	public static IPromise Import(int priority, string name, int version, byte[] data)
	{
		if (data == null || data.Length == 0)
		{
			return Promise.Reject(new SE9AssetBundleError(SE9AssetBundleErrorCode.EmptyDownloadData, "no data for " + name, null));
		}
		return Import(priority, name, version, new MemoryStream(data), true);
	}

	/// <summary>
	/// Writes the zlib-compressed bundle to its file (on the import worker's thread), then records
	/// it on the main thread.
	/// </summary>
	public static IPromise Import(int priority, string name, int version, Stream compressedStream, bool disposeStream)
	{
		return SE9AssetBundleImportWorker.Instance.EnqueueJob(priority, name, version, compressedStream, disposeStream)
			.WaitMainThread()
			.Then(() => RecordFile(name, version));
	}

	/// <summary>
	/// The loaded bundle of this name, or the newest downloaded version loaded now; null when none is
	/// downloaded or it cannot be loaded.
	/// </summary>
	public static AssetBundleRef Load(string name)
	{
		AssetBundleRef loaded;
		if (loadedBundles.TryGetValue(name, out loaded))
		{
			return loaded;
		}

		var db = Database;
		var fileInfos = db.Query<SE9AssetBundleFileInfo>(
			"SELECT * FROM " + SE9AssetBundleFileInfo.TableName + " WHERE name = ? ORDER BY version DESC", name);
		var fileInfo = fileInfos.FirstOrDefault(x => IsDownloaded(x.Name, x.Version));
		if (fileInfo == null)
		{
			return null;
		}

		var path = ComposeAssetBundleFileName(fileInfo.Name, fileInfo.Version, true);
		var assetBundle = AssetBundle.CreateFromFile(path);
		if (assetBundle == null)
		{
			if (OnLoadError != null)
			{
				OnLoadError(new SE9AssetBundleError(path, SE9AssetBundleErrorCode.AssetBundleFileCorrupted));
			}
			return null;
		}

		SE9AssetBundleFileInfo.UpdateLastUsedLaunchSequence(db, new[] { fileInfo }, launchSequence);
		var bundleRef = new AssetBundleRef(fileInfo.Name, fileInfo.Version, assetBundle);
		bundleRef.OnUnloaded += unloaded => {
			AssetBundleRef current;
			if (loadedBundles.TryGetValue(unloaded.Name, out current) && current == unloaded)
			{
				loadedBundles.Remove(unloaded.Name);
			}
		};
		loadedBundles[name] = bundleRef;
		return bundleRef;
	}

	public static void Unload(string name, bool unloadAllLoadedObjects)
	{
		AssetBundleRef loaded;
		if (loadedBundles.TryGetValue(name, out loaded))
		{
			loaded.Unload(unloadAllLoadedObjects);
		}
	}

	public static void UnloadAll(bool unloadAllLoadedObjects)
	{
		foreach (var loaded in loadedBundles.Values.ToArray())
		{
			loaded.Unload(unloadAllLoadedObjects);
		}
	}

	/// <summary>Stops the downloads and imports; yield the result to wait until they have stopped.</summary>
	public static Coroutine AbortDownloads()
	{
		SE9AssetBundleImportWorker.Instance.RequestStop(true);
		return SE9AssetBundleDownloadWorker.Instance.RequestStop(true);
	}

	/// <summary>Unloads and deletes every downloaded bundle.</summary>
	public static void DeleteAll()
	{
		UnloadAll(true);
		SE9IOHelper.DeleteFilesUnderDirectory(bundleRealPath);
		Database.Execute("DELETE FROM " + SE9AssetBundleFileInfo.TableName);
		// Closed so that the next use reopens it: the save-data wipe that follows deletes its file.
		database.Close();
		database = null;
	}

	/// <summary>
	/// The listed bundles get the protection flag given, all others the opposite one: after
	/// SetProtections(pairs, true) exactly those bundles are kept by Cleanup.
	/// </summary>
	public static void SetProtections(IEnumerable<NameVersionPair> pairs, bool protect)
	{
		var listed = new HashSet<string>(pairs.Select(x => x.Name + "\n" + x.Version));
		var db = Database;
		db.RunInTransaction(() => {
			foreach (var fileInfo in db.Query<SE9AssetBundleFileInfo>("SELECT * FROM " + SE9AssetBundleFileInfo.TableName))
			{
				bool isProtected = listed.Contains(fileInfo.Name + "\n" + fileInfo.Version) ? protect : !protect;
				db.Execute("UPDATE " + SE9AssetBundleFileInfo.TableName + " SET is_protected = ? WHERE id = ?", isProtected, fileInfo.Id);
			}
		});
	}

	/// <summary>Deletes the unprotected, unloaded bundles that any of the filters picks.</summary>
	public static void Cleanup(params CleanupFilter[] filters)
	{
		var db = Database;
		foreach (var fileInfo in db.Query<SE9AssetBundleFileInfo>("SELECT * FROM " + SE9AssetBundleFileInfo.TableName))
		{
			if (fileInfo.IsProtected || loadedBundles.ContainsKey(fileInfo.Name))
			{
				continue;
			}
			if (!filters.Any(f => f.ShouldDelete(fileInfo, launchSequence)))
			{
				continue;
			}
			SE9IOHelper.DeleteFile(ComposeAssetBundleFileName(fileInfo.Name, fileInfo.Version, true));
			db.Execute("DELETE FROM " + SE9AssetBundleFileInfo.TableName + " WHERE id = ?", fileInfo.Id);
		}
	}

	private static void RecordFile(string name, int version)
	{
		var db = Database;
		int count = db.ExecuteScalar<int>(
			"SELECT COUNT(*) FROM " + SE9AssetBundleFileInfo.TableName + " WHERE name = ? AND version = ?", name, version);
		if (count == 0)
		{
			db.Insert(new SE9AssetBundleFileInfo { Name = name, Version = version, LastUsedLaunchSequence = launchSequence });
		}
	}

	/// <summary>The bundle database, opened (and this launch counted) on first use.</summary>
	private static SQLiteConnection Database
	{
		get
		{
			if (database == null)
			{
				SE9IOHelper.CreateDirectory(SE9IOHelper.GetSupportDataPath());
				var db = new SQLiteConnection(SE9IOHelper.GetSupportDataPath(DATABASE_FILE_NAME), SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create);
				db.Execute("CREATE TABLE IF NOT EXISTS " + SE9AssetBundleFileInfo.TableName
					+ " (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT, version INTEGER, last_used_launch_sequence INTEGER, is_protected INTEGER NOT NULL DEFAULT 0)");
				db.Execute("CREATE INDEX IF NOT EXISTS asset_bundle_file_infos_name ON " + SE9AssetBundleFileInfo.TableName + " (name)");
				db.Execute("CREATE TABLE IF NOT EXISTS asset_bundle_launch_sequences (id INTEGER PRIMARY KEY AUTOINCREMENT, last_launch_sequence INTEGER)");

				var last = db.Query<SE9AssetBundleLaunchSequence>("SELECT * FROM asset_bundle_launch_sequences ORDER BY id LIMIT 1").FirstOrDefault();
				if (last == null)
				{
					launchSequence = 1;
					db.Insert(new SE9AssetBundleLaunchSequence { LastLaunchSequence = launchSequence });
				}
				else
				{
					launchSequence = last.LastLaunchSequence + 1;
					db.Execute("UPDATE asset_bundle_launch_sequences SET last_launch_sequence = ? WHERE id = ?", launchSequence, last.Id);
				}
				database = db;
			}
			return database;
		}
	}
}
