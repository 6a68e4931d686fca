/// <summary>
/// 端末ごとのアプリ設定 (設定ダイアログ LSAppSettingsDialog で変える)。LSApplicationSettingsManager がファイルに保存する。
/// </summary>
public class ApplicationSettings
{
	/// <summary>BGM を鳴らすか</summary>
	public bool SoundBGM = true;

	/// <summary>効果音を鳴らすか</summary>
	public bool SoundEffect = true;
}
