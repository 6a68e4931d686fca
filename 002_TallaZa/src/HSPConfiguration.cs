/// <summary>
/// Exposes the plugin's runtime configuration to game code as one shared object. Each getter and
/// setter writes a log line and then forwards to the matching hsp_configuration_ call on
/// HSPUnityPluginController. The class stores no settings of its own: every value is read from or
/// written to the controller at call time, so a getter shows a setter's value only as far as the
/// controller keeps it. The string constants are the debug level, locale and market codes callers
/// can pass to SetDebugLevel, SetLocale and SetMarketCode, though those setters check nothing and
/// forward any string. Get the object through GetInstance.
/// </summary>
public class HSPConfiguration
{
	/// <summary>
	/// Values for SetDebugLevel and for comparing what GetDebugLevel returns; that getter gives a
	/// plain string, so comparisons are string comparisons.
	/// </summary>
	public const string HSP_DEBUG_NONE = "NONE";
	public const string HSP_DEBUG_LOW = "LOW";
	public const string HSP_DEBUG_MIDDLE = "MIDDLE";
	public const string HSP_DEBUG_HIGH = "HIGH";

	/// <summary>
	/// Locale codes for SetLocale and for comparing GetLocale's result; nothing here maps them to
	/// anything else.
	/// </summary>
	public const string HSP_LOCALE_JP = "JP";
	public const string HSP_LOCALE_KR = "KR";

	/// <summary>
	/// Market codes for SetMarketCode and GetMarketCode, passed through exactly as given.
	/// </summary>
	public const string HSP_MARKET_KG = "KG";
	public const string HSP_MARKET_JG = "JG";
	public const string HSP_MARKET_KS = "KS";
	public const string HSP_MARKET_KT = "KT";
	public const string HSP_MARKET_KL = "KL";

	/// <summary>
	/// Created by GetInstance on first use. The class has no instance fields, so this object serves
	/// only as the way to reach the forwarding methods.
	/// </summary>
	private static HSPConfiguration sInstance = null;
	
	public static HSPConfiguration GetInstance()
	{
		// The first call creates the instance and every later call returns that same object.
		if (sInstance == null) {
			sInstance = new HSPConfiguration();
		}
		return sInstance;
	}
	
	public bool IsEnforcedDeviceLogin()
	{
		HSPUnityPlugin.Log("[HSPConfiguration] IsEnforcedDeviceLogin");
		return HSPUnityPluginController.hsp_configuration_isEnforcedDeviceLogin();
	}
	
	public bool IsRealLaunchingZone()
	{
		HSPUnityPlugin.Log("[HSPConfiguration] IsRealLaunchingZone");
		return HSPUnityPluginController.hsp_configuration_isRealLaunchingZone();
	}
	
	/// <summary>
	/// Generic keyed lookup that pairs with SetConfigurationItem; the key goes to the controller
	/// unchanged, and its result comes back unchanged.
	/// </summary>
	public string GetConfigurationItem(string key)
	{
		HSPUnityPlugin.Log("[HSPConfiguration] GetConfigurationItem");
		return HSPUnityPluginController.hsp_configuration_getConfigurationItem(key);
	}
	
	/// <summary>
	/// This getter, like the other long getters here, returns the controller's number as it is; no
	/// unit conversion happens in this class.
	/// </summary>
	public long GetHeartBeatTimeInterval()
	{
		HSPUnityPlugin.Log("[HSPConfiguration] GetHeartBeatTimeInterval");
		return HSPUnityPluginController.hsp_configuration_getHeartBeatTimeInterval();
	}
	
	public string GetAddressLaunching()
	{
		HSPUnityPlugin.Log("[HSPConfiguration] GetAddressLaunching");
		return HSPUnityPluginController.hsp_configuration_getAddressLaunching();
	}
	
	public string GetLaunchingZone()
	{
		HSPUnityPlugin.Log("[HSPConfiguration] GetLaunchingZone");
		return HSPUnityPluginController.hsp_configuration_getLaunchingZone();
	}
	
	public long GetLncRefreshTimeInterval()
	{
		HSPUnityPlugin.Log("[HSPConfiguration] GetLncRefreshTimeInterval");
		return HSPUnityPluginController.hsp_configuration_getLncRefreshTimeInterval();
	}
	
	public string GetDebugLevel()
	{
		// Unlike the other accessors, this one writes no log line before forwarding.
		return HSPUnityPluginController.hsp_configuration_getDebugLevel();
	}
	
	public string GetLocale()
	{
		HSPUnityPlugin.Log("[HSPConfiguration] GetLocale");
		return HSPUnityPluginController.hsp_configuration_getLocale();
	}
	
	public string GetMarketCode()
	{
		HSPUnityPlugin.Log("[HSPConfiguration] GetMarketCode");
		return HSPUnityPluginController.hsp_configuration_getMarketCode();
	}
	
	public long GetTimeoutTCP()
	{
		HSPUnityPlugin.Log("[HSPConfiguration] GetTimeoutTCP");
		return HSPUnityPluginController.hsp_configuration_getTimeoutTCP();
	}
	
	public long GetTimeoutHTTP()
	{
		HSPUnityPlugin.Log("[HSPConfiguration] GetTimeoutHTTP");
		return HSPUnityPluginController.hsp_configuration_getTimeoutHTTP();
	}

	public bool IsResendFailedData()
	{
		HSPUnityPlugin.Log("[HSPConfiguration] IsResendFailedData");
		return HSPUnityPluginController.hsp_configuration_isResendFailedData();
	}
	
	public bool IsShowUiVersionCheck()
	{
		HSPUnityPlugin.Log("[HSPConfiguration] IsShowUiVersionCheck");
		return HSPUnityPluginController.hsp_configuration_isShowUiVersionCheck();
	}
	
	public bool IsShowUiMaintenance()
	{
		HSPUnityPlugin.Log("[HSPConfiguration] IsShowUiMaintenance");
		return HSPUnityPluginController.hsp_configuration_isShowUiMaintenance();
	}
	
	public bool IsShowUiWelcomeMessage()
	{
		HSPUnityPlugin.Log("[HSPConfiguration] IsShowUiWelcomeMessage");
		return HSPUnityPluginController.hsp_configuration_isShowUiWelcomeMessage();
	}

	public bool IsUsePush()
	{
		HSPUnityPlugin.Log("[HSPConfiguration] IsUsePush");
		return HSPUnityPluginController.hsp_configuration_isUsePush();
	}
	
	/// <summary>
	/// Each setter logs only its own name, not the value, and forwards the value unchanged with no
	/// range or null check; for example SetTimeoutTCP(0) or SetLocale(null) reach the controller as
	/// they are.
	/// </summary>
	public void SetEnforcedDeviceLogin(bool enforcedDeviceLogin)
	{
		HSPUnityPlugin.Log("[HSPConfiguration] SetEnforcedDeviceLogin");
		HSPUnityPluginController.hsp_configuration_setEnforcedDeviceLogin(enforcedDeviceLogin);
	}
	
	public void SetHeartBeatTimeInterval(long time)
	{
		HSPUnityPlugin.Log("[HSPConfiguration] SetHeartBeatTimeInterval");
		HSPUnityPluginController.hsp_configuration_setHeartBeatTimeInterval(time);
	}
	
	/// <summary>
	/// Writes the item that GetConfigurationItem reads back for the same key.
	/// </summary>
	public void SetConfigurationItem(string key, string val)
	{
		HSPUnityPlugin.Log("[HSPConfiguration] SetConfigurationItem");
		HSPUnityPluginController.hsp_configuration_setConfigurationItem(key, val);
	}
	
	public void SetLaunchingZone(string launchingZone)
	{
		HSPUnityPlugin.Log("[HSPConfiguration] SetLaunchingZone");
		HSPUnityPluginController.hsp_configuration_setLaunchingZone(launchingZone);
	}
	
	public void SetAddressLaunching(string addressLaunching)
	{
		HSPUnityPlugin.Log("[HSPConfiguration] SetAddressLaunching");
		HSPUnityPluginController.hsp_configuration_setAddressLaunching(addressLaunching);
	}
	
	public void SetLncRefreshTimeInterval(long lncRefreshTimeInterval)
	{
		HSPUnityPlugin.Log("[HSPConfiguration] SetLncRefreshTimeInterval");
		HSPUnityPluginController.hsp_configuration_setLncRefreshTimeInterval(lncRefreshTimeInterval);
	}
	
	public void SetDebugLevel(string debugLevel)
	{
		HSPUnityPlugin.Log("[HSPConfiguration] SetDebugLevel");
		HSPUnityPluginController.hsp_configuration_setDebugLevel(debugLevel);
	}
	
	public void SetLocale(string locale)
	{
		HSPUnityPlugin.Log("[HSPConfiguration] SetLocale");
		HSPUnityPluginController.hsp_configuration_setLocale(locale);
	}
	
	public void SetMarketCode(string marketCode)
	{
		HSPUnityPlugin.Log("[HSPConfiguration] SetMarketCode");
		HSPUnityPluginController.hsp_configuration_setMarketCode(marketCode);
	}
	
	public void SetTimeoutTCP(long timeoutTCP)
	{
		HSPUnityPlugin.Log("[HSPConfiguration] SetTimeoutTCP");
		HSPUnityPluginController.hsp_configuration_setTimeoutTCP(timeoutTCP);
	}
	
	public void SetTimeoutHTTP(long timeoutHTTP)
	{
		HSPUnityPlugin.Log("[HSPConfiguration] SetTimeoutHTTP");
		HSPUnityPluginController.hsp_configuration_setTimeoutHTTP(timeoutHTTP);
	}
	
	/// <summary>
	/// Sets the value that IsShowUiWelcomeMessage reads back, although its name lacks the Show of
	/// the other UI setters.
	/// </summary>
	public void SetUiWelcomeMessage(bool isShowUiWelcomeMessage)
	{
		HSPUnityPlugin.Log("[HSPConfiguration] SetUiWelcomeMessage");
		HSPUnityPluginController.hsp_configuration_setUiWelcomeMessage(isShowUiWelcomeMessage);
	}
	
	public void SetShowUiVersionCheck(bool isShowUiVersionCheck)
	{
		HSPUnityPlugin.Log("[HSPConfiguration] SetShowUiVersionCheck");
		HSPUnityPluginController.hsp_configuration_setShowUiVersionCheck(isShowUiVersionCheck);
	}
	
	public void SetShowUiMaintenance(bool isShowUiMaintenance)
	{
		HSPUnityPlugin.Log("[HSPConfiguration] SetShowUiMaintenance");
		HSPUnityPluginController.hsp_configuration_setShowUiMaintenance(isShowUiMaintenance);
	}

	public void SetUsePush(bool isUsePush)
	{
		HSPUnityPlugin.Log("[HSPConfiguration] SetUsePush");
		HSPUnityPluginController.hsp_configuration_setUsePush(isUsePush);
	}
	
	public void SetResendFailedData(bool isResendFailedData)
	{
		HSPUnityPlugin.Log("[HSPConfiguration] SetResendFailedData");
		HSPUnityPluginController.hsp_configuration_setResendFailedData(isResendFailedData);
	}
}
