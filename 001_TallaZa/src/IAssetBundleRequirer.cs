using System.Collections.Generic;

/// <summary>
/// 表示にアセットバンドルが要るもの。ダウンロード前に必要なバンドルを集めるのに使う。
/// </summary>
public interface IAssetBundleRequirer
{
	/// <summary>必要なアセットバンドル</summary>
	IEnumerable<AssetBundleData> GetAssetBundleRequirements();
}
