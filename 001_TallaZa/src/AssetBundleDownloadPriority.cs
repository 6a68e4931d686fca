/// <summary>
/// アセットバンドルのダウンロード優先度。小さいほど先に取得する (LSAssetBundleDownloaderBase)。
/// </summary>
public static class AssetBundleDownloadPriority
{
	public const int HIGHEST = 0;
}
