/// <summary>
/// Read-only wrapper over a native OAuth 2.0 object held by an integer handle. Each getter forwards
/// the handle to the controller and returns its answer unchanged, and the finalizer queues the
/// handle on the shared release list.
/// </summary>
public class HSPOAuth20 {
	
	private int mOAuth20Num;

	public HSPOAuth20(int oAuth20Num) {
		HSPUnityPlugin.Log("[HSPOAuth20] HSPOAuth20 : " + oAuth20Num);
		mOAuth20Num = oAuth20Num;
	}

	/// <summary>
	/// Queues the handle rather than freeing it, in the same way as the profile classes.
	/// </summary>
	~HSPOAuth20() {
		HSPUnityPlugin.Log("[HSPOAuth20] ~HSPOAuth20 : " + mOAuth20Num);
		HSPUnityPluginController.sReleaseObjectList.Add(mOAuth20Num);
	}

	public string GetServiceProvider() {
		HSPUnityPlugin.Log("[HSPOAuth20] GetServiceProvider");
		return HSPUnityPluginController.hsp_oAuth20_getServiceProvider(mOAuth20Num);
	}

	public string GetConsumerKey() {
		HSPUnityPlugin.Log("[HSPOAuth20] GetConsumerKey");
		return HSPUnityPluginController.hsp_oAuth20_getConsumerKey(mOAuth20Num);
	}

	public string GetConsumerSecret() {
		HSPUnityPlugin.Log("[HSPOAuth20] GetConsumerSecret");
		return HSPUnityPluginController.hsp_oAuth20_getConsumerSecret(mOAuth20Num);
	}

	public bool HasAccessToken() {
		HSPUnityPlugin.Log("[HSPOAuth20] HasAccessToken");
		return HSPUnityPluginController.hsp_oAuth20_hasAccessToken(mOAuth20Num);
	}

	public string GetAccessToken() {
		HSPUnityPlugin.Log("[HSPOAuth20] GetAccessToken");
		return HSPUnityPluginController.hsp_oAuth20_getAccessToken(mOAuth20Num);
	}

}
