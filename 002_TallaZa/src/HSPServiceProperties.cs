/// <summary>
/// Answers questions about the service properties by calling native functions. Server addresses and
/// web URLs are looked up by string keys that two switches derive from enum values. Launching state
/// and maximum ranking size are read directly. LoadServiceProperties starts the load, adding its
/// callback to the shared sHandlerMap under a number from getHandlerNum and passing that number to
/// the native call. The nested enums define the request keys and the launching-state codes read
/// back from native code.
/// </summary>
public class HSPServiceProperties
{
	public HSPServiceProperties()
	{
	}

	public string GetServerAddress(HSPServiceProperties.HSPServerName serverName)
	{
		// Only the string key reaches native code, never the enum number; for example
		// HSP_SERVERNAME_MFS becomes "MFS". A value matching no case, such as (HSPServerName)99,
		// leaves the key empty, and that empty key is still logged and sent.
		string str = string.Empty;
		switch (serverName)
		{
			case HSPServiceProperties.HSPServerName.HSP_SERVERNAME_NOTICE:
				{
					str = "NOTICE";
					break;
				}
			case HSPServiceProperties.HSPServerName.HSP_SERVERNAME_GAME_INDICATOR_BIP:
				{
					str = "GAME_INDICATOR_BIP";
					break;
				}
			case HSPServiceProperties.HSPServerName.HSP_SERVERNAME_MFS:
				{
					str = "MFS";
					break;
				}
			case HSPServiceProperties.HSPServerName.HSP_SERVERNAME_CS:
				{
					str = "CS";
					break;
				}
			case HSPServiceProperties.HSPServerName.HSP_SERVERNAME_IMAGE:
				{
					str = "IMAGE";
					break;
				}
			case HSPServiceProperties.HSPServerName.HSP_SERVERNAME_IMAGE_RESIZE:
				{
					str = "IMAGE_RESIZE";
					break;
				}
			case HSPServiceProperties.HSPServerName.HSP_SERVERNAME_GAME_PLUS:
				{
					str = "GAME_PLUS";
					break;
				}
			case HSPServiceProperties.HSPServerName.HSP_SERVERNAME_STABILITY_BIP:
				{
					str = "STABILITY_BIP";
					break;
				}
			case HSPServiceProperties.HSPServerName.HSP_SERVERNAME_SILOS:
				{
					str = "SILOS";
					break;
				}
			case HSPServiceProperties.HSPServerName.HSP_SERVERNAME_LOGIN:
				{
					str = "LOGIN";
					break;
				}
			case HSPServiceProperties.HSPServerName.HSP_SERVERNAME_GAMESVR:
				{
					str = "GAMESVR";
					break;
				}
			case HSPServiceProperties.HSPServerName.HSP_SERVERNAME_NOMAD:
				{
					str = "NOMAD";
					break;
				}
			case HSPServiceProperties.HSPServerName.HSP_SERVERNAME_RTA_BIP:
				{
					str = "RTA_BIP";
					break;
				}
			case HSPServiceProperties.HSPServerName.HSP_SERVERNAME_PHOTO:
				{
					str = "PHOTO";
					break;
				}
			case HSPServiceProperties.HSPServerName.HSP_SERVERNAME_LCS:
				{
					str = "LCS";
					break;
				}
		}
		HSPUnityPlugin.Log(string.Concat("[HSPServiceProperties] GetServerAddress : ", str));
		return HSPUnityPluginController.hsp_serviceProperties_getServerAddress(str);
	}

	public string GetWebURL(HSPServiceProperties.HSPWebName webName)
	{
		// Keys are camelCase and do not always follow the enum name: HSP_WEBNAME_GAME_REDIRECTION
		// becomes "gameRedirectionUrl" and HSP_WEBNAME_WEBUIBASE becomes "webUiBase". A value with
		// no case is sent with an empty key.
		string str = string.Empty;
		switch (webName)
		{
			case HSPServiceProperties.HSPWebName.HSP_WEBNAME_PRIVACY_URL:
				{
					str = "privacyUrl";
					break;
				}
			case HSPServiceProperties.HSPWebName.HSP_WEBNAME_TERMS_URL:
				{
					str = "termsUrl";
					break;
				}
			case HSPServiceProperties.HSPWebName.HSP_WEBNAME_SMART_TERMS_URL:
				{
					str = "smartTermsUrl";
					break;
				}
			case HSPServiceProperties.HSPWebName.HSP_WEBNAME_DOWNLOAD_URL:
				{
					str = "downloadUrl";
					break;
				}
			case HSPServiceProperties.HSPWebName.HSP_WEBNAME_SMS_CERT_HELP_URL:
				{
					str = "smsCertHelpUrl";
					break;
				}
			case HSPServiceProperties.HSPWebName.HSP_WEBNAME_FAQ_URL:
				{
					str = "faqUrl";
					break;
				}
			case HSPServiceProperties.HSPWebName.HSP_WEBNAME_PUNISH_INFO_URL:
				{
					str = "punishInfoUrl";
					break;
				}
			case HSPServiceProperties.HSPWebName.HSP_WEBNAME_MINI_BANNER_URL:
				{
					str = "miniBannerUrl";
					break;
				}
			case HSPServiceProperties.HSPWebName.HSP_WEBNAME_WEB_CS_URL:
				{
					str = "webCSUrl";
					break;
				}
			case HSPServiceProperties.HSPWebName.HSP_WEBNAME_GAME_REDIRECTION:
				{
					str = "gameRedirectionUrl";
					break;
				}
			case HSPServiceProperties.HSPWebName.HSP_WEBNAME_WEBUIBASE:
				{
					str = "webUiBase";
					break;
				}
		}
		HSPUnityPlugin.Log(string.Concat("[HSPServiceProperties] GetWebURL : ", str));
		return HSPUnityPluginController.hsp_serviceProperties_getWebURL(str);
	}

	public HSPServiceProperties.HSPLaunchingState GetLaunchingState()
	{
		HSPUnityPlugin.Log("[HSPServiceProperties] GetLaunchingState");
		// The native int is cast without a check, so a code with no name, such as 5, comes back as
		// an HSPLaunchingState holding 5 and equals none of the named members.
		return (HSPServiceProperties.HSPLaunchingState)HSPUnityPluginController.hsp_serviceProperties_getLaunchingState();
	}

	public int GetMaxRankingSize()
	{
		HSPUnityPlugin.Log("[HSPServiceProperties] GetMaxRankingSize");
		return HSPUnityPluginController.hsp_serviceProperties_getMaxRankingSize();
	}

	public void LoadServiceProperties(HSPServiceProperties.HSPLoadServicePropertiesCB callback)
	{
		HSPUnityPlugin.Log("[HSPServiceProperties] LoadServiceProperties");
		// A null callback is not stored, but the native load still runs with the number, so
		// nothing is registered here for its result.
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_serviceProperties_loadServiceProperties(handlerNum);
	}

	public interface HSPLoadServicePropertiesCB
	{
		void OnServicePropertiesLoad(HSPResult result);
	}

	public enum HSPLaunchingState
	{
		HSP_LAUNCHINGSTATE_OK,
		HSP_LAUNCHINGSTATE_GAME_INFO_FAIL,
		HSP_LAUNCHINGSTATE_CLIENT_VERSION_FAIL,
		HSP_LAUNCHINGSTATE_CLIENT_LATESET_VERSION_EXIST,
		HSP_LAUNCHINGSTATE_DRAMETOR_INSPECTION,
		/// <summary>
		/// Members above take the implicit values 0 to 4. From here the values are explicit, so 5
		/// to 7, 9 and the other gaps have no name.
		/// </summary>
		HSP_LAUNCHINGSTATE_GAME_INSPECTION = 8,
		HSP_LAUNCHINGSTATE_PLATFORM_INSPECTION = 10,
		HSP_LAUNCHINGSTATE_RESOURCE_UPDATE_FAIL = 20,
		HSP_LAUNCHINGSTATE_BLOCKED_DEVICE = 91,
		HSP_LAUNCHINGSTATE_NOT_USABLE_DEVICE = 92,
		HSP_LAUNCHINGSTATE_SERVICE_CLOSED = 98,
		HSP_LAUNCHINGSTATE_INTERNAL_ERROR = 99,
		HSP_LAUNCHINGSTATE_ACCESS_DENIED = 255,

		/// <summary>
		/// The game's code names the states as a later SDK does. Where one means a native code
		/// above, it carries that code; the others have none and take values no native code uses.
		/// </summary>
		SUCCESS = HSP_LAUNCHINGSTATE_OK,
		/// <summary>
		/// These names share values with the codes above. A switch therefore cannot list both
		/// FORCE_UPDATE and HSP_LAUNCHINGSTATE_CLIENT_VERSION_FAIL as cases, and ToString on a
		/// shared value may return either name.
		/// </summary>
		FORCE_UPDATE = HSP_LAUNCHINGSTATE_CLIENT_VERSION_FAIL,
		RECOMMEND_UPDATE = HSP_LAUNCHINGSTATE_CLIENT_LATESET_VERSION_EXIST,
		SERVER_MAINTENANCE = HSP_LAUNCHINGSTATE_GAME_INSPECTION,
		SERVICE_SUSPENSION = HSP_LAUNCHINGSTATE_SERVICE_CLOSED,
		ERROR = HSP_LAUNCHINGSTATE_INTERNAL_ERROR,
		DENY_RECV = HSP_LAUNCHINGSTATE_ACCESS_DENIED,
		/// <summary>
		/// These run 256 to 259 in sequence; a further member placed after 259 stays clear of every
		/// value above.
		/// </summary>
		INVALID_USER = 256,
		PARSING_ERROR = 257,
		LOADING = 258,
		NEED_SP_CACHE_CHECK_INTERNAL = 259,
		/// <summary>
		/// -1 is the only negative member and lies below every native code named here.
		/// </summary>
		NoState = -1,
	}

	public enum HSPServerName
	{
		/// <summary>
		/// These numbers never leave C#, because GetServerAddress sends the matching string.
		/// Reordering members changes nothing native code sees, as long as each case keeps its
		/// string.
		/// </summary>
		HSP_SERVERNAME_NOTICE,
		HSP_SERVERNAME_GAME_INDICATOR_BIP,
		HSP_SERVERNAME_MFS,
		HSP_SERVERNAME_CS,
		HSP_SERVERNAME_IMAGE,
		HSP_SERVERNAME_IMAGE_RESIZE,
		HSP_SERVERNAME_GAME_PLUS,
		HSP_SERVERNAME_STABILITY_BIP,
		HSP_SERVERNAME_SILOS,
		HSP_SERVERNAME_LOGIN,
		HSP_SERVERNAME_GAMESVR,
		HSP_SERVERNAME_NOMAD,
		HSP_SERVERNAME_RTA_BIP,
		HSP_SERVERNAME_PHOTO,
		HSP_SERVERNAME_LCS
	}

	public enum HSPWebName
	{
		HSP_WEBNAME_PRIVACY_URL,
		HSP_WEBNAME_TERMS_URL,
		HSP_WEBNAME_SMART_TERMS_URL,
		HSP_WEBNAME_DOWNLOAD_URL,
		HSP_WEBNAME_SMS_CERT_HELP_URL,
		HSP_WEBNAME_FAQ_URL,
		HSP_WEBNAME_PUNISH_INFO_URL,
		HSP_WEBNAME_MINI_BANNER_URL,
		HSP_WEBNAME_WEB_CS_URL,
		HSP_WEBNAME_GAME_REDIRECTION,
		HSP_WEBNAME_WEBUIBASE
	}
}
