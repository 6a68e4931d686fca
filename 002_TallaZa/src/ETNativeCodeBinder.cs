using UnityEngine;
using System.Runtime.InteropServices;

public class ETNativeCodeBinder : MonoBehaviour {

	// --------------- iOS native Interface ------------------------
	// iOS用ネイティブインターフェース
	[DllImport("__Internal")]
	private static extern void _ConnectToAppStore( string contentID );

	/// <summary>
	/// Does nothing in the macOS editor; every other platform calls the native binding.
	/// </summary>
	public static void ConnectToAppStore(string contentID) {
		if (Application.platform != RuntimePlatform.OSXEditor) {
			_ConnectToAppStore(contentID);
		}
	}
}
