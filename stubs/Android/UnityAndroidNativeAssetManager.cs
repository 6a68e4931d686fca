// Stand-in for the UnityAndroidNativeAssetManager native plug-in: on Android it opens a file inside
// the APK's assets through the AssetManager and returns how many bytes it holds. The APK's assets
// are what Unity maps to Application.streamingAssetsPath, so the file is looked up there; a missing
// file gives 0.
using System.IO;

public static class UnityAndroidNativeAssetManager
{
	public static int GetAvailableSize(string assetPath)
	{
		var path = Path.Combine(UnityEngine.Application.streamingAssetsPath, assetPath);
		if (!File.Exists(path)) {
			return 0;
		}
		return (int)new FileInfo(path).Length;
	}
}
