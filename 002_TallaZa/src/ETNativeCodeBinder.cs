using UnityEngine;
using System.Runtime.InteropServices;

public class ETNativeCodeBinder : MonoBehaviour {

	// --------------- iOS native Interface ------------------------
	// iOS用ネイティブインターフェース
	[DllImport("__Internal")]
	private static extern void _ConnectToAppStore( string contentID );

	/// <summary>
	/// Calls the native binding only on the iOS player; does nothing on other platforms.
	/// </summary>
	public static void ConnectToAppStore(string contentID) {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			_ConnectToAppStore(contentID);
		}
	}
}
