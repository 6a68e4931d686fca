/// <summary>
/// プラットフォーム側のダウンロード設定。
/// </summary>
public static class PlatformEngine
{
	/// <summary>
	/// ダウンロードの優先度 (LSAssetBundleDownloaderBase の priority、小さいほど先)。
	/// 優先度を指定しないダウンロードは 1 で取得される。
	/// </summary>
	public static class DownloadType
	{
		public const int Normal	= 1;
	}
}
