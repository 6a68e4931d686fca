using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Gathering the asset bundles that a group of things needs.
/// </summary>
public static class LSAssetBundleUtility
{
	/// <summary>Every bundle the requirers need, once each; null requirers and entries are skipped.</summary>
	public static IEnumerable<AssetBundleData> GetAllRequirements(IEnumerable<IAssetBundleRequirer> requirers)
	{
		return requirers.Compact()
			.SelectMany(requirer => requirer.GetAssetBundleRequirements() ?? Enumerable.Empty<AssetBundleData>())
			.Compact()
			.Distinct();
	}
}
