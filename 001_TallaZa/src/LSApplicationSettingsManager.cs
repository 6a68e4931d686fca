/*
 * Holds one ApplicationSettings object for the app, read lazily from application_settings.xml
 * through SE9SaveManager on the first Settings access and cached after that.
 */
using System;

/// <summary>
/// アプリ設定 (ApplicationSettings) の読み込みと保存。設定は SE9SaveManager でファイルに保存する。
/// </summary>
public class LSApplicationSettingsManager
{
	private const string SAVE_FILE_NAME = "application_settings.xml";

	private static LSApplicationSettingsManager instance;

	public static LSApplicationSettingsManager Instance
	{
		get
		{
			if (instance == null) {
				instance = new LSApplicationSettingsManager();
			}
			return instance;
		}
	}

	private ApplicationSettings settings;

	/// <summary>
	/// 今の設定。初めて読むときにファイルから読み込み、なければ (または読めなければ) 既定の設定になる。
	/// </summary>
	public ApplicationSettings Settings
	{
		get
		{
			if (settings == null) {
				try {
					settings = new SE9SaveManager().Load<ApplicationSettings>(SAVE_FILE_NAME, true);
				} catch (Exception e) {
					UnityEngine.Debug.LogError(e);
				}
				// Covers both a load that threw and one that returned null, so Settings never
				// returns null.
				if (settings == null) {
					settings = new ApplicationSettings();
				}
			}
			return settings;
		}
	}

	/// <summary>
	/// 設定を保存する。書けなければ IOException などが呼び出し元に投げられる。
	/// </summary>
	public void Save(ApplicationSettings settings)
	{
		// The cache is replaced before the write, so a failed write still leaves the new settings
		// in memory.
		this.settings = settings;
		new SE9SaveManager().Save<ApplicationSettings>(settings, SAVE_FILE_NAME);
	}
}
