/*
 * Keeps per-table digest strings and a language code in the save file "sync.xml", loaded once and
 * cached in a single shared instance. GetSyncData reads the file through SE9SaveManager and runs
 * Migrate on a successful load. If loading fails or yields nothing, it uses an empty SyncData
 * instead. The digest methods turn the stored key/value list into a dictionary and write the whole
 * dictionary back through Save, which replaces both the file and the cache.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Debug = UnityEngine.Debug;

public class SyncDataManager {
	private const string SAVE_FILE_NAME = "sync.xml";

	private static SyncDataManager instance; 

	private SyncData cachedData;

	private SyncDataManager() {
	}

	public static SyncDataManager Instance {
		get {
			if (instance == null) {
				instance = new SyncDataManager();
			}
			return instance;
		}
	}

	/// <summary>
	/// Returns the cached data unless forceReload is true. A load exception is logged rather than
	/// rethrown.
	/// </summary>
	public SyncData GetSyncData(bool forceReload = false) {
		if (!forceReload && cachedData != null) {
			return cachedData;
		}
		
		var saveManager = new SE9SaveManager();
		try {
			cachedData = saveManager.Load<SyncData>(SAVE_FILE_NAME, true);
		} catch (Exception ex) {
			Debug.LogException(ex);
		}
		if (cachedData == null) {
			cachedData = new SyncData ();
		} else {
			cachedData.Migrate();
		}
		return cachedData;
	}

	public string GetLastDigest(string table)
	{
		string lastDigest = null;
		GetAllLastDigests().TryGetValue(table, out lastDigest);
		return lastDigest;
	}
	
	/// <summary>
	/// Tables not yet present are added with an empty digest rather than skipped, and the result is
	/// saved at once.
	/// </summary>
	public void ResetLastDigest(params string[] tables)
	{
		var allLastDigest = GetAllLastDigests();
		foreach (var table in tables) {
			allLastDigest[table] = string.Empty;
		}
		SaveAllLastDigests(allLastDigest);
	}
	
	public void ResetAllLastDigests()
	{
		var allLastDigest = GetAllLastDigests();
		// The keys are copied to an array first so the dictionary can be written while looping
		// over them.
		foreach (var table in allLastDigest.Keys.ToArray()) {
			allLastDigest[table] = string.Empty;
		}
		SaveAllLastDigests(allLastDigest);
	}

	public Dictionary<string, string> GetAllLastDigests()
	{
		var syncData = this.GetSyncData();
		if (syncData.lastDigest == null) {
			return new Dictionary<string, string>();
		}
		return SE9SaveManager.ConvertListToDictionary(syncData.lastDigest);
	}
	
	public void SaveAllLastDigests(IDictionary<string,string> allLastDigests)
	{
		var syncData = this.GetSyncData();
		this.Save(allLastDigests, syncData.languageCode);
	}

	/// <summary>
	/// Writes a fresh SyncData, so lastUpdatedDateTime is not carried over. The cache is replaced
	/// only after the save call returns.
	/// </summary>
	public void Save(IDictionary<string, string> allLastDigests, string languageCode) {
		var data = new SyncData ();
		data.lastDigest = SE9SaveManager.ConvertDictionaryToList(allLastDigests);
		data.languageCode = languageCode;
		var saveManager = new SE9SaveManager();
		saveManager.Save (data, SAVE_FILE_NAME);
		this.cachedData = data;
	}

	/// <summary>
	/// A failed delete is logged. The cache is cleared either way, so the next GetSyncData goes
	/// back to the save manager.
	/// </summary>
	public void ResetSyncData() {
		// delete sync data
		try {
			var path = SE9IOHelper.GetUserDataPath(SAVE_FILE_NAME);
			if (File.Exists (path)) {
				File.Delete (path);
			}
		} catch (Exception ex) {
			Debug.LogException(ex);
		}
		this.cachedData = null;
	}
}

/// <summary>
/// Sync data.
/// </summary>
public class SyncData {
	/// <summary>
	/// The last digest.
	/// </summary>
	public List<KeyAndValue<string, string>> lastDigest;

	/// <summary>
	/// The last updated date time.
	/// </summary>
	public List<KeyAndValue<string, string>> lastUpdatedDateTime;

	/// <summary>
	/// The current language code.
	/// </summary>
	public string languageCode;

	public SyncData() {
		this.lastDigest = new List<KeyAndValue<string, string>> ();
	}

	/// <summary>
	/// 幾つかの後方互換性として、このメソッドはデータ読み込み時に実行される。
	/// </summary>
	public void Migrate() {
		// Because lastDigest renamed from lastUpdatedDateTime.
		if (this.lastDigest == null || this.lastDigest.Count == 0) {
			// Example: with an empty lastDigest and a three-entry lastUpdatedDateTime, lastDigest
			// ends up holding those three entries and lastUpdatedDateTime becomes null. A
			// non-empty lastDigest leaves both lists untouched.
			if (this.lastUpdatedDateTime != null) {
				this.lastDigest = this.lastUpdatedDateTime;
				this.lastUpdatedDateTime = null;
			}
		}
	}
}
