/// <summary>
/// Wraps the platform's core account services: creating the native instance, reading game and
/// member state, and starting login, logout, suspend, reset, withdrawal, account mapping and
/// server-time requests. CreateInstance must succeed before GetInstance returns anything but null.
/// Each asynchronous request takes a handler number from HSPUnityPluginController and stores the
/// callback under it in sHandlerMap when one is given. It then passes that number to the native
/// call so the result can be matched back. Before and after listeners live in the controller's
/// static sets, and the two closing properties turn native state into HSPProperties values.
/// </summary>
public class HSPCore
{
	public enum HSPState
	{
		/// <summary>
		/// Values run from 0 to 3 in declaration order, and GetState casts the native integer
		/// straight to this type, so reordering changes what each name means.
		/// </summary>
		HSP_STATE_INIT,
		HSP_STATE_ONLINE,
		HSP_STATE_OFFLINE,
		HSP_STATE_UNAVAILABLE,

		// Names the game uses for the same native states.
		INACTIVE = HSP_STATE_INIT,	// not yet initialized
		ACTIVE = HSP_STATE_ONLINE,	// logged in
		/// <summary>
		/// LOGIN and ACTIVE share value 1, so a switch cannot list both as case labels, and
		/// ToString on 1 may give any of its three names.
		/// </summary>
		LOGIN = HSP_STATE_ONLINE,
		BUSY = HSP_STATE_OFFLINE,	// not logged in (a login is needed or underway)
		ERROR = HSP_STATE_UNAVAILABLE,
	}
	
	public enum HSPLoginType
	{
		/// <summary>
		/// GetLoginType casts the native integer by position: UNKNOWN is 0 and CREATING_ACCOUNT is
		/// 6.
		/// </summary>
		UNKNOWN,
		GUEST,
		GSQUARE,
		FACEBOOK,
		KAKAO,
		TOAST,
		CREATING_ACCOUNT
	}
	
	public enum HSPOAuthProviderType
	{
		/// <summary>
		/// Sent to the native login as its position, so TWITTER is 0, FACEBOOK 2 and WEIBO 19. In
		/// HSPLoginType, FACEBOOK is 3, so values of the two enums cannot be cast into each other.
		/// </summary>
		TWITTER,
		MIXI,
		FACEBOOK,
		YAHOO,
		GOOGLE,
		HANGAME,
		NAVER,
		LINE,
		KAKAO,
		GREE,
		HANGAME_EX,
		GSQUARE,
		POKETROKET,
		NEID,
		GUEST,
		EMAIL,
		HANGAME_JP,
		HANGAME_JP_EMAIL,
	    PAYCO,
        WEIBO
    }
	
	public enum HSPMappingType
	{
		HANGAME,
		EMAIL,
		FACEBOOK,
		TWITTER
	}

	/// <summary>
	/// Stays null until CreateInstance succeeds; nothing here clears it.
	/// </summary>
	private static HSPCore sInstance = null;
	/// <summary>
	/// Created with the class and handed out by every successful GetServiceProperties call, so all
	/// callers share one object.
	/// </summary>
	private static HSPServiceProperties sServiceProperties = new HSPServiceProperties();

	public static HSPCore GetInstance()
	{
		return sInstance;
	}
	
	public interface HSPLoginCB
	{
		void OnLogin(HSPResult result, bool isPlayable);
	}
	
	public interface HSPLoginWithOAuthProviderCB
	{
		void OnLogin(HSPResult result);
	}
	
	public interface HSPLogoutCB
	{
		void OnLogout(HSPResult result);
	}
	
	public interface HSPSuspendCB
	{
		void OnSuspend(HSPResult result);
	}
	
	public interface HSPResetAccountCB
	{
		void OnAccountReset(HSPResult result);
	}
	
	public interface HSPWithdrawAccountCB
	{
		void OnAccountWithdraw(HSPResult result);
	}
	
	public interface HSPRequestMappingToAccountCB
	{
		void OnIdpIDMap(HSPResult result);
	}
	
	public interface HSPRequestServerUTCCB
	{
		void OnServerUTCReceive(System.DateTime serverTime, HSPResult result);
	}

	public interface HSPAfterLoginListener
	{
		void OnAfterLogin();
	}

	public interface HSPAfterLogoutListener
	{
		void OnAfterLogout();
    }

	public interface HSPAfterResetAccountListener
	{
		void OnAfterResetAccount();
	}

	public interface HSPAfterMappingToAccountListener
	{
		void OnAfterMappingToAccount();
	}

	public interface HSPBeforeLoginListener
	{
		void OnBeforeLogin();
	}

	public interface HSPBeforeLogoutListener
	{
		void OnBeforeLogout();
	}

	public interface HSPBeforeResetAccountListener
	{
		void OnBeforeResetAccount();
	}

	public interface HSPBeforeMappingToAccountListener
	{
		void OnBeforeMappingToAccount();
	}
    
	public static bool CreateInstance(int gameNo, string gameID, string gameVersion)
	{
		HSPUnityPlugin.Log("[HSPCore] CreateInstance");
		// Registers the game natively, passing the name of HSPUnityPlugin's controller. sInstance
		// is replaced only when the native call reports success; on failure any earlier instance
		// is kept.
		bool isCreated = HSPUnityPluginController.hsp_core_createInstance(gameNo, gameID, gameVersion, HSPUnityPlugin.instance.controller.name);
		if (isCreated) {
			sInstance = new HSPCore();
		}
		return isCreated;
	}
	
	public HSPServiceProperties GetServiceProperties()
	{
		HSPUnityPlugin.Log("[HSPCore] GetServiceProperties");
		int serviceProperties = HSPUnityPluginController.hsp_core_getServiceProperties();
		// The native number is used only for its sign: 0 or more returns the shared object,
		// negative returns null. For example 3 and 0 give the same object, and -1 gives null.
		if (serviceProperties >= 0) {
			return sServiceProperties;
		}
		return null;
	}
	
	/// <summary>
	/// Asks the launching service again for the game's launching state, as the start does. The
	/// player's name only goes to the log; the request is sent when its routine runs.
	/// </summary>
	public HSPLaunchingStateRequest GetHSPLaunchingState(string playerName)
	{
		HSPUnityPlugin.Log("[HSPCore] GetHSPLaunchingState : " + playerName);
		return new HSPLaunchingStateRequest(GetServiceProperties());
	}

	public int GetGameNo()
	{
		HSPUnityPlugin.Log("[HSPCore] GetGameNo");
		return HSPUnityPluginController.hsp_core_getGameNo();
	}
	
	public string GetGameID()
	{
		HSPUnityPlugin.Log("[HSPCore] GetGameID");
		return HSPUnityPluginController.hsp_core_getGameID();
	}
	
	public string GetGameVersion()
	{
		HSPUnityPlugin.Log("[HSPCore] GetGameVersion");
		return HSPUnityPluginController.hsp_core_getGameVersion();
	}

	public void AddAfterLoginListener(HSPAfterLoginListener listener)
	{
		HSPUnityPlugin.Log("[HSPCore] AddAfterLoginListener");
		// Listeners go into the controller's static sets, so they outlive this object; nothing
		// here removes them.
		HSPUnityPluginController.sReceiveAfterLoginListenerSet.Add(listener);
	}

	public void AddAfterLogoutListener(HSPAfterLogoutListener listener)
	{
		HSPUnityPlugin.Log("[HSPCore] AddAfterLogoutListener");
		HSPUnityPluginController.sReceiveAfterLogoutListenerSet.Add(listener);
    }

    public void AddAfterResetAccountListener(HSPAfterResetAccountListener listener)
    {
		HSPUnityPlugin.Log("[HSPCore] AddAfterResetAccountListener");
		HSPUnityPluginController.sReceiveAfterResetAccountListenerSet.Add(listener);
    }

	public void AddAfterMappingToAccountListener(HSPAfterMappingToAccountListener listener)
	{
		HSPUnityPlugin.Log("[HSPCore] AddAfterMappingToAccountListener");
		HSPUnityPluginController.sReceiveAfterMappingToAccountListenerSet.Add(listener);
	}

	public void AddBeforeLoginListener(HSPBeforeLoginListener listener)
	{
		HSPUnityPlugin.Log("[HSPCore] AddBeforeLoginListener");
		HSPUnityPluginController.sReceiveBeforeLoginListenerSet.Add(listener);
    }

	public void AddBeforeLogoutListener(HSPBeforeLogoutListener listener)
	{
		HSPUnityPlugin.Log("[HSPCore] AddBeforeLogoutListener");
		HSPUnityPluginController.sReceiveBeforeLogoutListenerSet.Add(listener);
    }

    public void AddBeforeResetAccountListener(HSPBeforeResetAccountListener listener)
    {
		HSPUnityPlugin.Log("[HSPCore] AddBeforeResetAccountListener");
		HSPUnityPluginController.sReceiveBeforeResetAccountListenerSet.Add(listener);
    }

	public void AddBeforeMappingToAccountListener(HSPBeforeMappingToAccountListener listener)
	{
		HSPUnityPlugin.Log("[HSPCore] AddBeforeMappingToAccountListener");
		HSPUnityPluginController.sReceiveBeforeMappingToAccountListenerSet.Add(listener);
	}

	public void Login(bool manualLogin, HSPLoginCB callback)
	{
		HSPUnityPlugin.Log("[HSPCore] Login");
		// First a fresh handler number is taken and the callback is mapped to it when one is
		// given; only then is the native login started with that number. With a null callback the
		// login still runs but its result has no entry to reach. The request methods below follow
		// the same steps.
		int keyNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(keyNum, callback);
		}
		HSPUnityPluginController.hsp_core_login(manualLogin, keyNum);
	}
	
	public void Login(HSPOAuthProviderType oauthProviderType, HSPLoginWithOAuthProviderCB callback)
	{
		HSPUnityPlugin.Log("[HSPCore] Login with OAuth provider");
		int keyNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(keyNum, callback);
		}
		// The provider is sent as its position in HSPOAuthProviderType; for example GOOGLE goes as
		// 4.
		HSPUnityPluginController.hsp_core_login_oauthprovider((int)oauthProviderType, keyNum);
	}

	public void Logout(HSPLogoutCB callback)
	{
		HSPUnityPlugin.Log("[HSPCore] Logout");
		int keyNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(keyNum, callback);
		}
		HSPUnityPluginController.hsp_core_logout(keyNum);
	}

	public void Suspend(HSPSuspendCB callback)
	{
		HSPUnityPlugin.Log("[HSPCore] Suspend");
		int keyNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(keyNum, callback);
		}
		HSPUnityPluginController.hsp_core_suspend(keyNum);
	}

	public void ResetAccount(HSPResetAccountCB callback)
	{
		HSPUnityPlugin.Log("[HSPCore] ResetAccount");
		int keyNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(keyNum, callback);
		}
		HSPUnityPluginController.hsp_core_resetAccount(keyNum);
	}

	public void WithdrawAccount(HSPWithdrawAccountCB callback)
	{
		HSPUnityPlugin.Log("[HSPCore] WithdrawAccount");
		int keyNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(keyNum, callback);
		}
		HSPUnityPluginController.hsp_core_withdrawAccount(keyNum);
	}

	public void RequestMappingToAccount(HSPRequestMappingToAccountCB callback)
	{
		HSPUnityPlugin.Log("[HSPCore] RequestMappingToAccount");
		int keyNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(keyNum, callback);
		}
		HSPUnityPluginController.hsp_core_requestMappingToAccount(keyNum);
    }
    
	public void RequestMappingToAccount(HSPMappingType mappingType, HSPRequestMappingToAccountCB callback)
	{
		HSPUnityPlugin.Log("[HSPCore] RequestMappingToAccount by mapping type");
		int keyNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(keyNum, callback);
		}
		// The mapping type goes as its position, for example EMAIL as 1.
		HSPUnityPluginController.hsp_core_requestMappingToAccountByType((int)mappingType, keyNum);
	}

	public void RequestServerUTC(HSPRequestServerUTCCB callback)
	{
		HSPUnityPlugin.Log("[HSPCore] RequestServerUTC");
		int keyNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(keyNum, callback);
		}
		HSPUnityPluginController.hsp_core_requestServerUTC(keyNum);
    }

	public string GetTicket()
	{
	    HSPUnityPlugin.Log("[HSPCore] GetTicket");
	    return HSPUnityPluginController.hsp_core_getTicket();
	}

	/// <summary>How the player is logged in, from the native login type.</summary>
	public HSPProperties.HSPLoginStatus hspLoginStatus
	{
		get
		{
			// The native login type is read again on every access. UNKNOWN gives NotLoggedIn,
			// GUEST gives LoginAsGuest, and every other value, including CREATING_ACCOUNT (6) and
			// numbers outside the enum, gives LoginViaHSP.
			switch (GetLoginType()) {
			case HSPLoginType.UNKNOWN: return HSPProperties.HSPLoginStatus.NotLoggedIn;
			case HSPLoginType.GUEST: return HSPProperties.HSPLoginStatus.LoginAsGuest;
			default: return HSPProperties.HSPLoginStatus.LoginViaHSP;
			}
		}
	}

	/// <summary>Whether the login holds: the native state is online.</summary>
	public HSPProperties.HSPLoginResult hspLoginResult
	{
		// Only state 1 (HSP_STATE_ONLINE, also ACTIVE and LOGIN) counts as success; INIT, OFFLINE,
		// UNAVAILABLE and unnamed values give LoginFailed.
		get { return GetState() == HSPState.HSP_STATE_ONLINE ? HSPProperties.HSPLoginResult.LoginSucceeded : HSPProperties.HSPLoginResult.LoginFailed; }
	}

	public HSPState GetState()
	{
		// A plain cast with no range check, so a native number outside 0 to 3 becomes an unnamed
		// HSPState value.
		return (HSPState)HSPUnityPluginController.hsp_core_getState();
	}

	public long GetMemberNo()
	{
		return HSPUnityPluginController.hsp_core_getMemberNo();
	}

	public HSPLoginType GetLoginType()
	{
		return (HSPLoginType)HSPUnityPluginController.hsp_core_getLoginType();
	}

	public string GetOAuthAccessToken()
	{
		return HSPUnityPluginController.hsp_core_getOAuthAccessToken();
    }
}
