/*
 * Represents a native UI URI through an integer handle. Every accessor logs and forwards mUiUriNum
 * to a HSPUnityPluginController native function, so the action and parameters live on the native
 * side rather than in this object. Nested classes hold the action names, parameter keys and
 * parameter values as plain strings. When a wrapper is garbage collected, its handle is added to
 * the controller's release list.
 */
using UnityEngine;

public class HSPUiUri
{
	/// <summary>
	/// Dotted action names kept as plain strings; nothing in this class checks them.
	/// </summary>
	public class HSPUiUriAction
	{
		public const string PROFILE_MYPROFILE = "profile.myprofile";

		public const string PROFILE_USERPROFILE = "profile.userprofile";

		public const string PROFILE_MYPROFILE_DETAIL = "profile.myprofile.detail";

		public const string PROFILE_USERPROFILE_DETAIL = "profile.userprofile.detail";

		public const string PROFILE_MYPROFILE_SETTING_NICKNAME = "profile.myprofile.setting.nickname";

		public const string PROFILE_MYPROFILE_SETTING_TODAYWORDS = "profile.myprofile.setting.todaywords";

		public const string PROFILE_MYPROFILE_SETTING_PRIVACY = "profile.myprofile.setting.privacy";

		public const string PROFILE_MYPROFILE_ACCOUNTINFO = "profile.myprofile.accountinfo";

		public const string PROFILE_MYPROFILE_ACCOUNTINFO_RESET = "profile.myprofile.accountinfo.reset";

		public const string PROFILE_MYPROFILE_AGREEMENT_USECONTACTS = "profile.myprofile.agreement.usecontacts";

		public const string ACHIEVEMENT_LIST = "achievement.list";

		public const string ACHIEVEMENT_VS = "achievement.vs";

		public const string RANKING_LIST = "ranking.list";

		public const string RANKING_VS = "ranking.vs";

		public const string RANKING_DETAIL = "ranking.detail";

		public const string PROFILE_RECENTPLAYEDGAMELIST = "profile.recentplayedgamelist";

		public const string SOCIAL_FOLLOWINGLIST = "social.followinglist";

		public const string SOCIAL_BLOCKINGLIST = "social.blockinglist";

		public const string SOCIAL_FOLLOW = "social.follow";

		public const string SOCIAL_BLOCK = "social.block";

		public const string MESSAGE_LIST = "message.list";

		public const string GAMEPLUS = "gameplus";

		public const string SUPPORTS_CSCENTER = "supports.cscenter";

		public const string SUPPORTS_NOTICE = "supports.notice";

		public const string SUPPORTS_FAQ = "supports.faq";

		public const string SUPPORTS_TERMS_PRIVACY = "supports.terms.privacy";

		public const string SUPPORTS_TERMS_USE = "supports.terms.use";

		public const string SUPPORTS_TERMS_DRAMETOR = "supports.terms.drametor";

		public const string SUPPORTS_TERMS_PUNISH = "supports.terms.punish";

		public const string WEBVIEW = "webview";
	}

	/// <summary>
	/// Keys for ContainsParameter, GetParameter and SetParameter. They are forwarded unchanged, so
	/// spelling and case must match exactly, including the leading underscores on some keys.
	/// </summary>
	public class HSPUiUriParameterKey
	{
		public const string TOPBAR_SHOW = "_topbarShow";

		public const string GNB_SHOW = "_gnbShow";

		public const string TITLE = "_title";

		public const string ORIENTATION = "_orientation";

		public const string MEMBER_NO = "memberNo";

		public const string OWNER_MEMBER_NO = "ownermemberNo";

		public const string OPPONENT_MEMBER_NO = "opponentmemberNo";

		public const string GAME_NO = "gameNo";

		public const string RANKING_FACTOR = "rankingFactor";

		public const string IMAGE_URL = "imageUrl";

		public const string PHONE_NO = "phoneNo";

		public const string EMAIL_ADDRESS = "email";

		public const string BACK_BUTTON = "_backbutton";

		public const string HISTORY = "_history";

		public const string USE_WEB_CLIENT = "_usewebclient";

		public const string WEB_URL = "weburl";

		public const string DRAMETOR_ID = "drametorId";
	}

	/// <summary>
	/// Parameter values are strings, so booleans travel as the text "true" or "false". Orientation
	/// takes one of the three named strings, for example SetParameter(ORIENTATION,
	/// ORIENTATION_BOTH).
	/// </summary>
	public class HSPUiUriParameterValue
	{
		public const string TRUE = "true";

		public const string FALSE = "false";

		public const string ORIENTATION_PORTRAIT = "portrait";

		public const string ORIENTATION_LANDSCAPE = "landscape";

		public const string ORIENTATION_BOTH = "both";
	}

	/// <summary>
	/// Handle number naming the native URI object; every method and the finalizer use it, and the
	/// constructor stores it unchecked.
	/// </summary>
	public int mUiUriNum;

	public HSPUiUri(int uiUriNum)
	{
		HSPUnityPlugin.Log("[HSPUiUri] HSPUiUri : " + uiUriNum);
		this.mUiUriNum = uiUriNum;
	}

	/// <summary>
	/// Runs when the wrapper is collected. It makes no native call and only appends the handle to
	/// the static sReleaseObjectList.
	/// </summary>
	~HSPUiUri()
	{
		HSPUnityPlugin.Log("[HSPUiUri] ~HSPUiUri : " + this.mUiUriNum);
		HSPUnityPluginController.sReleaseObjectList.Add(this.mUiUriNum);
	}

	/// <summary>
	/// Returns the native string form of the URI. HSPUiLauncher.Launch concatenates the URI into
	/// its log line, so that line calls this too.
	/// </summary>
	public override string ToString()
	{
		HSPUnityPlugin.Log("[HSPUiUri] ToString");
		return HSPUnityPluginController.hsp_uiUri_toString(this.mUiUriNum);
	}

	public string GetAction()
	{
		HSPUnityPlugin.Log("[HSPUiUri] GetAction");
		return HSPUnityPluginController.hsp_uiUri_getAction(this.mUiUriNum);
	}

	public bool ContainsParameter(string key)
	{
		HSPUnityPlugin.Log("[HSPUiUri] ContainsParameter");
		return HSPUnityPluginController.hsp_uiUri_containsParameter(this.mUiUriNum, key);
	}

	public string GetParameter(string key)
	{
		HSPUnityPlugin.Log("[HSPUiUri] GetParameter");
		return HSPUnityPluginController.hsp_uiUri_getParameter(this.mUiUriNum, key);
	}

	/// <summary>
	/// Changes the native object in place, so any other wrapper holding the same handle number
	/// reads the new value.
	/// </summary>
	public void SetParameter(string key, string val)
	{
		HSPUnityPlugin.Log("[HSPUiUri] SetParameter");
		HSPUnityPluginController.hsp_uiUri_setParameter(this.mUiUriNum, key, val);
	}
}
