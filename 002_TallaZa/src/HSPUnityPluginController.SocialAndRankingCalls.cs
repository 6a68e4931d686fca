/*
 * Wraps static calls into an Android-side class, reached through the shared _activityClass field,
 * so the rest of the game can use the HSP service through plain static C# methods. Each wrapper
 * packs its arguments, in the order written, into an object array and passes it with a fixed
 * method-name string to CallStatic. Methods with a return type hand back the value of that call.
 * Void methods that take a handlerNum start work and return nothing, so their results must come
 * back later. The last method shows one way results come back: it receives a string, reads ints
 * from it in a fixed order, looks up a handler in sHandlerMap, and calls it with rebuilt objects.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// HSP Unity Plugin Controller for Android.
/// </summary>
public partial class HSPUnityPluginController : MonoBehaviour {

	#region HSPPromotionInfo Method
	/// <summary>
	/// Promotion getters take an int, promotionInfoNum, not an object, and pass it as the only
	/// element of the argument array. Each returns the CallStatic result as it is, with no null or
	/// range check. An out-of-range number therefore gets whatever the called side does with it.
	/// </summary>
	public static string hsp_promotionInfo_getBubbleText (int promotionInfoNum) {
		return (String) _activityClass.CallStatic<string>("hsp_promotionInfo_getBubbleText", new object[] { promotionInfoNum});
	}
	
	public static string hsp_promotionInfo_getButtonUrl (int promotionInfoNum) {
		return (String) _activityClass.CallStatic<string>("hsp_promotionInfo_getButtonUrl", new object[] { promotionInfoNum});
	}
	
	public static string hsp_promotionInfo_getPromotionBannerPortUrl (int promotionInfoNum) {
		return (String) _activityClass.CallStatic<string>("hsp_promotionInfo_getPromotionBannerPortUrl", new object[] { promotionInfoNum});
	}
	
	public static string hsp_promotionInfo_getPromotionBannerLandUrl (int promotionInfoNum) {
		return (String) _activityClass.CallStatic<string>("hsp_promotionInfo_getPromotionBannerLandUrl", new object[] { promotionInfoNum});
	}

	/// <summary>
	/// The _install getters take the same single int as the getters above but call separate method
	/// names ending in "_install". The name string alone decides which value comes back, so a typo
	/// here silently calls something else or fails at run time.
	/// </summary>
	public static string hsp_promotionInfo_getEventUrl_install (int promotionInfoNum) {
		return (String) _activityClass.CallStatic<string>("hsp_promotionInfo_getEventUrl_install", new object[] { promotionInfoNum});
	}
	
	public static string hsp_promotionInfo_getRewardCode_install (int promotionInfoNum) {
		return (String) _activityClass.CallStatic<string>("hsp_promotionInfo_getRewardCode_install", new object[] { promotionInfoNum});
	}
	
	/// <summary>
	/// This is the only promotion getter that returns an int. It uses CallStatic&lt;int&gt;, so the
	/// called method must yield an int-compatible value.
	/// </summary>
	public static int hsp_promotionInfo_getRewardValue_install (int promotionInfoNum) {
		return (int) _activityClass.CallStatic<int>("hsp_promotionInfo_getRewardValue_install", new object[] { promotionInfoNum});
	}
	
	public static string hsp_promotionInfo_getBubbleText_install (int promotionInfoNum) {
		return (String) _activityClass.CallStatic<string>("hsp_promotionInfo_getBubbleText_install", new object[] { promotionInfoNum});
	}
	
	public static string hsp_promotionInfo_getButtonUrl_install (int promotionInfoNum) {
		return (String) _activityClass.CallStatic<string>("hsp_promotionInfo_getButtonUrl_install", new object[] { promotionInfoNum});
	}
	
	public static string hsp_promotionInfo_getPromotionBannerPortUrl_install (int promotionInfoNum) {
		return (String) _activityClass.CallStatic<string>("hsp_promotionInfo_getPromotionBannerPortUrl_install", new object[] { promotionInfoNum});
	}
	
	public static string hsp_promotionInfo_getPromotionBannerLandUrl_install (int promotionInfoNum) {
		return (String) _activityClass.CallStatic<string>("hsp_promotionInfo_getPromotionBannerLandUrl_install", new object[] { promotionInfoNum});
	}
	#endregion
	
	#region HSPRanking Method
	/// <summary>
	/// Ranking getters follow the same pattern as the promotion getters. The int rankingNum is
	/// passed alone, and the string or int result is returned as it is.
	/// </summary>
	public static string hsp_ranking_toString (int rankingNum) {
		return (String) _activityClass.CallStatic<string>("hsp_ranking_toString", new object[] { rankingNum});
	}

	public static int hsp_ranking_getFactor (int rankingNum) {
		return (int) _activityClass.CallStatic<int>("hsp_ranking_getFactor", new object[] { rankingNum});
	}
	
	public static string hsp_ranking_getName (int rankingNum) {
		return (String) _activityClass.CallStatic<string>("hsp_ranking_getName", new object[] { rankingNum});
	}
	
	public static string hsp_ranking_getPeriods (int rankingNum) {
		return (String) _activityClass.CallStatic<string>("hsp_ranking_getPeriods", new object[] { rankingNum});
	}
	
	public static string hsp_ranking_getUnit (int rankingNum) {
		return (String) _activityClass.CallStatic<string>("hsp_ranking_getUnit", new object[] { rankingNum});
	}
	
	public static string hsp_ranking_getResetTime (int rankingNum) {
		return (String) _activityClass.CallStatic<string>("hsp_ranking_getResetTime", new object[] { rankingNum});
	}
	
	/// <summary>
	/// The argument order is rankingNum first, then rankingPeriod, because CallStatic matches
	/// arguments by position, not by name. Swapping the two would pass each value in the other's
	/// place with no compile-time error, since both are ints.
	/// </summary>
	public static string hsp_ranking_getResetDate (int rankingNum, int rankingPeriod) {
		return (String) _activityClass.CallStatic<string>("hsp_ranking_getResetDate", new object[] { rankingNum, rankingPeriod});
	}
	
	/// <summary>
	/// This void call starts loading and returns nothing. Any rankings produced arrive later
	/// through a callback path keyed by an int, as the achievements callback at the end of this
	/// class shows with sHandlerMap.
	/// </summary>
	public static void hsp_ranking_loadRankings (int gameNo, int handlerNum) {
		_activityClass.CallStatic("hsp_ranking_loadRankings", new object[] { gameNo, handlerNum});
	}
	
	/// <summary>
	/// This has the same shape as loadRankings, with factor inserted between gameNo and handlerNum.
	/// handlerNum stays last here, as in every handler-taking call in this class.
	/// </summary>
	public static void hsp_ranking_loadRanking (int gameNo, int factor, int handlerNum) {
		_activityClass.CallStatic("hsp_ranking_loadRanking", new object[] { gameNo, factor, handlerNum});
	}
	
	/// <summary>
	/// Each array goes into the object array as one element, so the call receives five arguments,
	/// not the flattened array contents. Lengths and nulls of rankingFactors and rankingPeriods are
	/// not checked here.
	/// </summary>
	public static void hsp_ranking_queryScores (long memberNo, int gameNo, int[] rankingFactors, int[] rankingPeriods, int handlerNum) {
		_activityClass.CallStatic("hsp_ranking_queryScores", new object[] { memberNo, gameNo, rankingFactors, rankingPeriods, handlerNum});
	}
	
	/// <summary>
	/// The called method name is "hsp_rr", not the C# method name. Renaming this C# method needs no
	/// change to that string, but the string must keep matching the name on the called side.
	/// </summary>
	public static void hsp_ranking_reportRankingScore (int key, double score, int factor, string extraData, int handlerNum) {
		_activityClass.CallStatic("hsp_rr", new object[] { key, score, factor, extraData, handlerNum});
	}
	
	/// <summary>
	/// index and count select a slice of scores. The Previous variant below takes the identical six
	/// arguments in the same order and differs only in the method-name string.
	/// </summary>
	public static void hsp_ranking_queryScoresByScope (int rankingNum, int scope, int period, int index, int count, int handlerNum) {
		_activityClass.CallStatic("hsp_ranking_queryScoresByScope", new object[] { rankingNum, scope, period, index, count, handlerNum});
	}
	
	public static void hsp_ranking_queryPreviousScoresByScope (int rankingNum, int scope, int period, int index, int count, int handlerNum) {
		_activityClass.CallStatic("hsp_ranking_queryPreviousScoresByScope", new object[] { rankingNum, scope, period, index, count, handlerNum});
	}
	
	/// <summary>
	/// memberNo is a long here, as in every member number in this class. upCount and downCount are
	/// passed as they are, between period and handlerNum.
	/// </summary>
	public static void hsp_ranking_queryScoresAroundMemberNo (int rankingNum, long memberNo, int period, int upCount, int downCount, int handlerNum) {
		_activityClass.CallStatic("hsp_ranking_queryScoresAroundMemberNo", new object[] { rankingNum, memberNo, period, upCount, downCount, handlerNum});
	}
	
	public static void hsp_ranking_queryPreviousScoresAroundMemberNo (int rankingNum, long memberNo, int period, int upCount, int downCount, int handlerNum) {
		_activityClass.CallStatic("hsp_ranking_queryPreviousScoresAroundMemberNo", new object[] { rankingNum, memberNo, period, upCount, downCount, handlerNum});
	}
	
	/// <summary>
	/// This has the same layout as queryScoresByScope, except that a long[] of member numbers takes
	/// the place of scope. The array is passed as one argument.
	/// </summary>
	public static void hsp_ranking_queryScoresByScopeInMembers (int rankingNum, long[] memberNos, int period, int index, int count, int handlerNum) {
		_activityClass.CallStatic("hsp_ranking_queryScoresByScopeInMembers", new object[] { rankingNum, memberNos, period, index, count, handlerNum});
	}
	
	public static void hsp_ranking_queryPreviousScoresByScopeInMembers (int rankingNum, long[] memberNos, int period, int index, int count, int handlerNum) {
		_activityClass.CallStatic("hsp_ranking_queryPreviousScoresByScopeInMembers", new object[] { rankingNum, memberNos, period, index, count, handlerNum});
	}
	#endregion
	
	#region HSPResult Method
	/// <summary>
	/// Result getters read fields through an int resultNum. The achievements callback builds an
	/// HSPResult from such an int, read from its reply string.
	/// </summary>
	public static string hsp_result_toString (int resultNum) {
		return (String) _activityClass.CallStatic<string>("hsp_result_toString", new object[] { resultNum});
	}

	public static string hsp_result_getDomain (int resultNum) {
		return (String) _activityClass.CallStatic<string>("hsp_result_getDomain", new object[] { resultNum});
	}
	
	public static int hsp_result_getCode (int resultNum) {
		return (int) _activityClass.CallStatic<int>("hsp_result_getCode", new object[] { resultNum});
	}
	
	public static string hsp_result_getDetail (int resultNum) {
		return (String) _activityClass.CallStatic<string>("hsp_result_getDetail", new object[] { resultNum});
	}
	
	/// <summary>
	/// The Boolean comes from CallStatic&lt;Boolean&gt;, so the called method must return a
	/// boolean-compatible value.
	/// </summary>
	public static Boolean hsp_result_isSuccess (int resultNum) {
		return (Boolean) _activityClass.CallStatic<Boolean>("hsp_result_isSuccess", new object[] { resultNum});
	}
	
	/// <summary>
	/// This is the only asynchronous result call. It takes the resultNum to act on and then the
	/// handlerNum.
	/// </summary>
	public static void hsp_result_requestResultPageURL (int resultNum, int handlerNum) {
		_activityClass.CallStatic("hsp_result_requestResultPageURL", new object[] { resultNum, handlerNum});
	}
	#endregion
	
	#region HSPScore Method
	/// <summary>
	/// Score getters each take an int scoreNum. The return types vary: string, Double, int and
	/// long. Each generic argument to CallStatic must match what the called method yields.
	/// </summary>
	public static string hsp_score_toString (int scoreNum) {
		return (String) _activityClass.CallStatic<string>("hsp_score_toString", new object[] { scoreNum});
	}

	public static Double hsp_score_getScore (int scoreNum) {
		return (Double) _activityClass.CallStatic<Double>("hsp_score_getScore", new object[] { scoreNum});
	}
	
	public static int hsp_score_getGrade (int scoreNum) {
		return (int) _activityClass.CallStatic<int>("hsp_score_getGrade", new object[] { scoreNum});
	}
	
	public static int hsp_score_getChangeGrade (int scoreNum) {
		return (int) _activityClass.CallStatic<int>("hsp_score_getChangeGrade", new object[] { scoreNum});
	}

	/// <summary>
	/// Member numbers come back as long, matching the long memberNo parameters taken by the ranking
	/// and storage calls.
	/// </summary>
	public static long hsp_score_getMemberNo (int scoreNum) {
		return (long) _activityClass.CallStatic<long>("hsp_score_getMemberNo", new object[] { scoreNum});
	}

	public static string hsp_score_getExtraData (int scoreNum) {
		return (String) _activityClass.CallStatic<string>("hsp_score_getExtraData", new object[] { scoreNum});
	}
	#endregion
	
	#region HSPServiceProperties Method
	/// <summary>
	/// This is asynchronous, while the getters below are synchronous and take a string name rather
	/// than an int. Their results can depend on the called side's state, which this load call may
	/// change.
	/// </summary>
	public static void hsp_serviceProperties_loadServiceProperties (int handlerNum) {
		_activityClass.CallStatic("hsp_serviceProperties_loadServiceProperties", new object[] { handlerNum});
	}
	
	public static string hsp_serviceProperties_getWebURL (string webName) {
		return (String) _activityClass.CallStatic<string>("hsp_serviceProperties_getWebURL", new object[] { webName});
	}
	
	public static string hsp_serviceProperties_getServerAddress (string serverName) {
		return (String) _activityClass.CallStatic<string>("hsp_serviceProperties_getServerAddress", new object[] { serverName});
	}
	
	/// <summary>
	/// With no arguments, this uses the CallStatic overload that takes no argument array. The same
	/// holds for the other parameterless wrappers in this class.
	/// </summary>
	public static int hsp_serviceProperties_getLaunchingState () {
		return (int) _activityClass.CallStatic<int>("hsp_serviceProperties_getLaunchingState");
	}
	
	public static int hsp_serviceProperties_getMaxRankingSize () {
		return (int) _activityClass.CallStatic<int>("hsp_serviceProperties_getMaxRankingSize");
	}
	#endregion
	
	#region HSPSocial Method
	/// <summary>
	/// Follow, block and their reversals all take a long[] of member numbers and a handlerNum. The
	/// array is passed unchanged as a single argument.
	/// </summary>
	public static void hsp_social_followMembers (long[] memberNos, int handlerNum) {
		_activityClass.CallStatic("hsp_social_followMembers", new object[] { memberNos, handlerNum});
	}

	public static void hsp_social_blockMembers (long[] memberNos, int handlerNum) {
		_activityClass.CallStatic("hsp_social_blockMembers", new object[] { memberNos, handlerNum});
	}
	
	public static void hsp_social_unfollowMembers (long[] memberNos, int handlerNum) {
		_activityClass.CallStatic("hsp_social_unfollowMembers", new object[] { memberNos, handlerNum});
	}
	
	public static void hsp_social_unblockMembers (long[] memberNos, int handlerNum) {
		_activityClass.CallStatic("hsp_social_unblockMembers", new object[] { memberNos, handlerNum});
	}
	
	/// <summary>
	/// The count queries take only a handlerNum, so the count can only arrive through the later
	/// callback path, not as a return value.
	/// </summary>
	public static void hsp_social_queryFollowingMemberCount (int handlerNum) {
		_activityClass.CallStatic("hsp_social_queryFollowingMemberCount", new object[] { handlerNum});
	}
	
	public static void hsp_social_queryBlockingMemberCount (int handlerNum) {
		_activityClass.CallStatic("hsp_social_queryBlockingMemberCount", new object[] { handlerNum});
	}

	/// <summary>
	/// index and count are paging arguments passed as they are. This method does not check them
	/// against any maximum.
	/// </summary>
	public static void hsp_social_queryFollowingMembers (int index, int count, int handlerNum) {
		_activityClass.CallStatic("hsp_social_queryFollowingMembers", new object[] { index, count, handlerNum});
	}
	
	public static void hsp_social_queryBlockingMembers (int index, int count, int handlerNum) {
		_activityClass.CallStatic("hsp_social_queryBlockingMembers", new object[] { index, count, handlerNum});
	}
	
	public static void hsp_social_queryFollowers (int index, int count, int handlerNum) {
		_activityClass.CallStatic("hsp_social_queryFollowers", new object[] { index, count, handlerNum});
	}
	
	/// <summary>
	/// This has the same index/count paging as above, with gameNo placed first.
	/// </summary>
	public static void hsp_social_queryMembersRecommended (int gameNo, int index, int count, int handlerNum) {
		_activityClass.CallStatic("hsp_social_queryMembersRecommended", new object[] { gameNo, index, count, handlerNum});
	}
	
	/// <summary>
	/// The nickname is a String passed as it is. Null is not checked here.
	/// </summary>
	public static void hsp_social_queryMembersWithNickname (String nickname, int index, int count, int handlerNum) {
		_activityClass.CallStatic("hsp_social_queryMembersWithNickname", new object[] { nickname, index, count, handlerNum});
	}

	public static void hsp_social_queryMembersPlayedGame (int gameNo, int index, int count, int handlerNum) {
		_activityClass.CallStatic("hsp_social_queryMembersPlayedGame", new object[] { gameNo, index, count, handlerNum});
	}
	
	public static void hsp_social_queryFollowingMembersPlayedGame (int gameNo, int index, int count, int handlerNum) {
		_activityClass.CallStatic("hsp_social_queryFollowingMembersPlayedGame", new object[] { gameNo, index, count, handlerNum});
	}
	
	/// <summary>
	/// idpCode is an int placed before the paging arguments.
	/// </summary>
	public static void hsp_social_queryFollowingMemberIDs (int idpCode, int index, int count, int handlerNum) {
		_activityClass.CallStatic("hsp_social_queryFollowingMemberIDs", new object[] { idpCode, index, count, handlerNum});
	}
	
	/// <summary>
	/// Phone numbers and names are passed as strings in sender, receiver, name order. All three are
	/// strings, so positional mistakes compile without error.
	/// </summary>
	public static void hsp_social_sendRecommendingSMS (string senderPhoneNo, string receiverPhoneNo, string receiverName, int handlerNum) {
		_activityClass.CallStatic("hsp_social_sendRecommendingSMS", new object[] { senderPhoneNo, receiverPhoneNo, receiverName, handlerNum});
	}
	
	public static void hsp_social_sendRecommendingEmail (string senderEmail, string receiverEmail, int handlerNum) {
		_activityClass.CallStatic("hsp_social_sendRecommendingEmail", new object[] { senderEmail, receiverEmail, handlerNum});
	}
	
	/// <summary>
	/// This takes a string[] of idp IDs, while queryIdpIds below takes a long[] of member numbers.
	/// The two calls go in opposite directions between the ID kinds.
	/// </summary>
	public static void hsp_social_queryHSPMemberNos (string[] idpIds, int handlerNum) {
		_activityClass.CallStatic("hsp_social_queryHSPMemberNos", new object[] { idpIds, handlerNum});
	}
	
	public static void hsp_social_queryIdpIds (long[] memberNos, int handlerNum) {
		_activityClass.CallStatic("hsp_social_queryIdpIds", new object[] { memberNos, handlerNum});
	}
	#endregion
	
	#region HSPUtil Method
	/// <summary>
	/// Utility getters take no arguments and return strings straight from the called side.
	/// </summary>
	public static string hsp_util_getHSPVersion () {
		return (String) _activityClass.CallStatic<string>("hsp_util_getHSPVersion");
	}
	
	/// <summary>
	/// The cracked-device check and the cheating check are both asynchronous. They only start the
	/// check, and the outcome arrives later through a handler.
	/// </summary>
	public static void hsp_util_checkCrackedDevice (int handlerNum) {
		_activityClass.CallStatic("hsp_util_checkCrackedDevice", new object[] { handlerNum});
	}
	
	public static void hsp_util_checkCheating (int handlerNum) {
		_activityClass.CallStatic("hsp_util_checkCheating", new object[] { handlerNum});
	}
	
	public static string hsp_util_getUniqueDeviceID () {
		return (String) _activityClass.CallStatic<string>("hsp_util_getUniqueDeviceID");
	}
	
	public static string hsp_util_getCountryCode () {
		return (String) _activityClass.CallStatic<string>("hsp_util_getCountryCode");
	}
	
	public static string hsp_util_getCarrierName () {
		return (String) _activityClass.CallStatic<string>("hsp_util_getCarrierName");
	}
	
	public static string hsp_util_getCarrierCode () {
		return (String) _activityClass.CallStatic<string>("hsp_util_getCarrierCode");
	}
	
	/// <summary>
	/// This takes only a handlerNum. Any response from the alert arrives through the handler path.
	/// </summary>
	public static void hsp_util_alertViewWithAgeRequirement (int handlerNum) {
		_activityClass.CallStatic("hsp_util_alertViewWithAgeRequirement", new object[] { handlerNum});
	}
	#endregion
	
	#region HSPUiLauncher Method
	/// <summary>
	/// This passes a uiUriNum int, such as one returned by hsp_uiFactory_getUiUri, and returns the
	/// Boolean the called side gives.
	/// </summary>
	public static Boolean hsp_uiLauncher_launch (int uiUriNum) {
		return (Boolean) _activityClass.CallStatic<Boolean>("hsp_uiLauncher_launch", new object[] { uiUriNum});
	}
	
	/// <summary>
	/// This returns an int with no argument. It is the same int kind the uiUri methods take.
	/// </summary>
	public static int hsp_uiLauncher_getCurrentView () {
		return (int) _activityClass.CallStatic<int>("hsp_uiLauncher_getCurrentView");
	}
	
	/// <summary>
	/// This is synchronous and void with no handler, so nothing reports whether views were closed.
	/// </summary>
	public static void hsp_uiLauncher_closeAllView () {
		_activityClass.CallStatic("hsp_uiLauncher_closeAllView");
	}

	public static Boolean hsp_uiLauncher_isShow () {
		return (Boolean) _activityClass.CallStatic<Boolean>("hsp_uiLauncher_isShow");
	}
	#endregion
	
	#region HSPUiUri Method
	/// <summary>
	/// The uiUri accessors address parameters by string key on the URI identified by uiUriNum.
	/// </summary>
	public static string hsp_uiUri_toString (int uiUriNum) {
		return (String) _activityClass.CallStatic<string>("hsp_uiUri_toString", new object[] { uiUriNum});
	}

	public static string hsp_uiUri_getAction (int uiUriNum) {
		return (String) _activityClass.CallStatic<string>("hsp_uiUri_getAction", new object[] { uiUriNum});
	}
	
	/// <summary>
	/// containsParameter lets callers tell a missing key from a present one before calling
	/// getParameter, whose result for a missing key this wrapper does not define.
	/// </summary>
	public static Boolean hsp_uiUri_containsParameter (int uiUriNum, string key) {
		return (Boolean) _activityClass.CallStatic<Boolean>("hsp_uiUri_containsParameter", new object[] { uiUriNum, key});
	}
	
	public static string hsp_uiUri_getParameter (int uiUriNum, string key) {
		return (String) _activityClass.CallStatic<string>("hsp_uiUri_getParameter", new object[] { uiUriNum, key});
	}
	
	/// <summary>
	/// setParameter changes state on the called side and returns nothing. Later getParameter calls
	/// with the same uiUriNum and key read through the same CallStatic path.
	/// </summary>
	public static void hsp_uiUri_setParameter (int uiUriNum, string key, string val) {
		_activityClass.CallStatic("hsp_uiUri_setParameter", new object[] { uiUriNum, key, val});
	}
	#endregion

	#region HSPUiFactory Method
	/// <summary>
	/// This turns an action string into an int. That int has the type that hsp_uiUri_ methods and
	/// hsp_uiLauncher_launch take as uiUriNum.
	/// </summary>
	public static int hsp_uiFactory_getUiUri (string action) {
		return (int) _activityClass.CallStatic<int>("hsp_uiFactory_getUiUri", new object[] { action});
	}
	#endregion

	#region HSPFacebook Method
	/// <summary>
	/// force is passed as a Boolean before handlerNum. The login result arrives only through the
	/// handler.
	/// </summary>
	public static void hsp_facebook_login (Boolean force, int handlerNum) {
		_activityClass.CallStatic("hsp_facebook_login", new object[] { force, handlerNum});
	}
	
	public static void hsp_facebook_logout (int handlerNum) {
		_activityClass.CallStatic("hsp_facebook_logout", new object[] { handlerNum});
	}
	
	public static void hsp_facebook_verifyAuthentication (int handlerNum) {
		_activityClass.CallStatic("hsp_facebook_verifyAuthentication", new object[] { handlerNum});
	}
	
	/// <summary>
	/// This has eight positional arguments, six of them strings, so a swapped pair still compiles.
	/// The order must match the called method exactly.
	/// </summary>
	public static void hsp_facebook_feed (Boolean doAuthentication, string message, string imageURL, string name, string link, string captionLink, string descriptionLink, int handlerNum) {
		_activityClass.CallStatic("hsp_facebook_feed", new object[] { doAuthentication, message, imageURL, name, link, captionLink, descriptionLink, handlerNum});
	}
	
	public static void hsp_facebook_uploadScreenShot (Boolean doAuthentication, string message, int handlerNum) {
		_activityClass.CallStatic("hsp_facebook_uploadScreenShot", new object[] { doAuthentication, message, handlerNum});
	}
	
	public static void hsp_facebook_uploadImagePath (Boolean doAuthentication, string message, string imagePath, int handlerNum) {
		_activityClass.CallStatic("hsp_facebook_uploadImagePath", new object[] { doAuthentication, message, imagePath, handlerNum});
	}
	
	/// <summary>
	/// The ByUI variants take exactly the same arguments in the same order as their non-UI
	/// counterparts above. Only the method-name string differs.
	/// </summary>
	public static void hsp_facebook_feedByUI (Boolean doAuthentication, string message, string imageURL, string name, string link, string captionLink, string descriptionLink, int handlerNum) {
		_activityClass.CallStatic("hsp_facebook_feedByUI", new object[] { doAuthentication, message, imageURL, name, link, captionLink, descriptionLink, handlerNum});
	}
	
	public static void hsp_facebook_uploadScreenShotByUI (Boolean doAuthentication, string message, int handlerNum) {
		_activityClass.CallStatic("hsp_facebook_uploadScreenShotByUI", new object[] { doAuthentication, message, handlerNum});
	}
	
	public static void hsp_facebook_uploadImagePathByUI (Boolean doAuthentication, string message, string imagePath, int handlerNum) {
		_activityClass.CallStatic("hsp_facebook_uploadImagePathByUI", new object[] { doAuthentication, message, imagePath, handlerNum});
	}
	
	/// <summary>
	/// idCode is a string here. Contrast this with the long[] idCodes taken by
	/// hsp_twitter_requestFriendInfos.
	/// </summary>
	public static void hsp_facebook_requestUserName (string idCode, int handlerNum) {
		_activityClass.CallStatic("hsp_facebook_requestUserName", new object[] { idCode, handlerNum});
	}
	
	/// <summary>
	/// Facebook IDs go as a string[] passed as one argument.
	/// </summary>
	public static void hsp_facebook_queryHSPMemberNos (string[] fbIDs, int handlerNum) {
		_activityClass.CallStatic("hsp_facebook_queryHSPMemberNos", new object[] { fbIDs, handlerNum});
	}
	
	public static void hsp_facebook_sendAppRequest (string[] fbIDs, string message, int handlerNum) {
		_activityClass.CallStatic("hsp_facebook_sendAppRequest", new object[] { fbIDs, message, handlerNum});
	}
	
	/// <summary>
	/// This returns an int with no arguments. It is the type the hsp_oAuth20_ getters take as
	/// oAuth20Num.
	/// </summary>
	public static int hsp_facebook_getOAuthInfo () {
		return (int) _activityClass.CallStatic<int>("hsp_facebook_getOAuthInfo");
	}
	
	/// <summary>
	/// Facebook profile getters take an int facebookProfileNum and return the called side's value
	/// as it is.
	/// </summary>
	public static string hsp_facebookProfile_toString (int facebookProfileNum) {
		return (String) _activityClass.CallStatic<string>("hsp_facebookProfile_toString", new object[] { facebookProfileNum});
	}
	
	public static string hsp_facebookProfile_getFacebookId (int facebookProfileNum) {
		return (String) _activityClass.CallStatic<string>("hsp_facebookProfile_getFacebookId", new object[] { facebookProfileNum});
	}
	
	public static long hsp_facebookProfile_getMemberNo (int facebookProfileNum) {
		return (long) _activityClass.CallStatic<long>("hsp_facebookProfile_getMemberNo", new object[] { facebookProfileNum});
	}
	
	public static Boolean hsp_facebookProfile_isMyFriend (int facebookProfileNum) {
		return (Boolean) _activityClass.CallStatic<Boolean>("hsp_facebookProfile_isMyFriend", new object[] { facebookProfileNum});
	}
	#endregion
	
	#region HSPTwitter Method
	/// <summary>
	/// Login, logout and verify mirror the Facebook calls in their arguments. The Twitter feed
	/// calls take only doAuthentication, a message and, for image calls, a path.
	/// </summary>
	public static void hsp_twitter_login (Boolean force, int handlerNum) {
		_activityClass.CallStatic("hsp_twitter_login", new object[] { force, handlerNum});
	}
	
	public static void hsp_twitter_logout (int handlerNum) {
		_activityClass.CallStatic("hsp_twitter_logout", new object[] { handlerNum});
	}
	
	public static void hsp_twitter_verifyAuthentication (int handlerNum) {
		_activityClass.CallStatic("hsp_twitter_verifyAuthentication", new object[] { handlerNum});
	}
	
	public static void hsp_twitter_feed (Boolean doAuthentication, string message, int handlerNum) {
		_activityClass.CallStatic("hsp_twitter_feed", new object[] { doAuthentication, message, handlerNum});
	}
	
	/// <summary>
	/// This has the same arguments as hsp_twitter_feed. The method name alone selects screenshot
	/// posting.
	/// </summary>
	public static void hsp_twitter_feedScreenShot (Boolean doAuthentication, string message, int handlerNum) {
		_activityClass.CallStatic("hsp_twitter_feedScreenShot", new object[] { doAuthentication, message, handlerNum});
	}
	
	public static void hsp_twitter_feedImagePath (Boolean doAuthentication, string message, string imagePath, int handlerNum) {
		_activityClass.CallStatic("hsp_twitter_feedImagePath", new object[] { doAuthentication, message, imagePath, handlerNum});
	}
	
	public static void hsp_twitter_feedByUI (Boolean doAuthentication, string message, int handlerNum) {
		_activityClass.CallStatic("hsp_twitter_feedByUI", new object[] { doAuthentication, message, handlerNum});
	}
	
	public static void hsp_twitter_feedScreenShotByUI (Boolean doAuthentication, string message, int handlerNum) {
		_activityClass.CallStatic("hsp_twitter_feedScreenShotByUI", new object[] { doAuthentication, message, handlerNum});
	}
	
	public static void hsp_twitter_feedImagePathByUI (Boolean doAuthentication, string message, string imagePath, int handlerNum) {
		_activityClass.CallStatic("hsp_twitter_feedImagePathByUI", new object[] { doAuthentication, message, imagePath, handlerNum});
	}
	
	/// <summary>
	/// requestUserName and requestFriendList take a string idCode. requestFriendInfos below takes a
	/// long[] instead.
	/// </summary>
	public static void hsp_twitter_requestUserName (string idCode, int handlerNum) {
		_activityClass.CallStatic("hsp_twitter_requestUserName", new object[] { idCode, handlerNum});
	}
	
	public static void hsp_twitter_requestFriendList (string idCode, int handlerNum) {
		_activityClass.CallStatic("hsp_twitter_requestFriendList", new object[] { idCode, handlerNum});
	}
	
	public static void hsp_twitter_requestFriendInfos (long[] idCodes, int handlerNum) {
		_activityClass.CallStatic("hsp_twitter_requestFriendInfos", new object[] { idCodes, handlerNum});
	}
	#endregion

	#region OAuth 2.0 Method
	/// <summary>
	/// OAuth 2.0 getters take an int oAuth20Num and return strings or a Boolean. hasAccessToken
	/// lets callers check before calling getAccessToken.
	/// </summary>
	public static string hsp_oAuth20_getServiceProvider (int oAuth20Num) {
		return (String) _activityClass.CallStatic<string>("hsp_oAuth20_getServiceProvider", new object[] { oAuth20Num});
	}
	
	public static string hsp_oAuth20_getConsumerKey (int oAuth20Num) {
		return (String) _activityClass.CallStatic<string>("hsp_oAuth20_getConsumerKey", new object[] { oAuth20Num});
	}
	
	public static string hsp_oAuth20_getConsumerSecret (int oAuth20Num) {
		return (String) _activityClass.CallStatic<string>("hsp_oAuth20_getConsumerSecret", new object[] { oAuth20Num});
	}
	
	public static Boolean hsp_oAuth20_hasAccessToken (int oAuth20Num) {
		return (Boolean) _activityClass.CallStatic<Boolean>("hsp_oAuth20_hasAccessToken", new object[] { oAuth20Num});
	}
	
	public static string hsp_oAuth20_getAccessToken (int oAuth20Num) {
		return (String) _activityClass.CallStatic<string>("hsp_oAuth20_getAccessToken", new object[] { oAuth20Num});
	}
	#endregion

	#region HSPWebClient Method
	/// <summary>
	/// This is synchronous and returns a Boolean for the given url. process below is its
	/// asynchronous counterpart with a handlerNum.
	/// </summary>
	public static Boolean hsp_webClient_isSupportedURI (string url) {
		return (Boolean) _activityClass.CallStatic<Boolean>("hsp_webClient_isSupportedURI", new object[] { url});
	}
	
	public static void hsp_webClient_process (string url, int handlerNum) {
		_activityClass.CallStatic("hsp_webClient_process", new object[] { url, handlerNum});
	}
	#endregion

	#region HSPMemberDataStorage Method
	/// <summary>
	/// Keys are a string[] passed as one argument. Results arrive through the handler.
	/// </summary>
	public static void hsp_memberDataStorage_loadMemberData (string[] keys, int handlerNum) {
		_activityClass.CallStatic("hsp_memberDataStorage_loadMemberData", new object[] { keys, handlerNum});
	}
	
	/// <summary>
	/// keys and values are passed as two separate arrays. Their lengths are not checked against
	/// each other here, so any pairing is done on the called side.
	/// </summary>
	public static void hsp_memberDataStorage_saveMemberData (string[] keys, string[] values, int handlerNum) {
		_activityClass.CallStatic("hsp_memberDataStorage_saveMemberData", new object[] { keys, values, handlerNum});
	}
	
	public static void hsp_memberDataStorage_removeMemberData (string[] keys, int handlerNum) {
		_activityClass.CallStatic("hsp_memberDataStorage_removeMemberData", new object[] { keys, handlerNum});
	}
	
	/// <summary>
	/// memberNo comes first as a long, then keys, then handlerNum.
	/// </summary>
	public static void hsp_memberDataStorage_loadMemberDataFromMemberNo (long memberNo, string[] keys, int handlerNum) {
		_activityClass.CallStatic("hsp_memberDataStorage_loadMemberDataFromMemberNo", new object[] { memberNo, keys, handlerNum});
	}
	#endregion

	#region HSPAchievement Method
	/// <summary>
	/// This is an instance method taking one string. It decodes a flat sequence of ints from res by
	/// repeated GetIntValue calls, each passing res by ref, and dispatches to a load-achievements
	/// handler. The read order fixes the layout: handler number, achievement count, one int per
	/// achievement, then num, offset, remainTime, end and result. For example, the ints 7, 2, 11,
	/// 12, 2, 0, 30, 1, 5 give handler 7, two achievements built from 11 and 12, num 2, offset 0,
	/// remainTime 30, end 1 and an HSPResult built from 5.
	/// </summary>
	public void hsp_achievement_loadAchievements_onAchievementsLoad(string res)
	{	
		HSPUnityPlugin.Log("hsp_achievement_loadAchievements_onAchievementsLoad : " + res);
		// This starts at -1 and is set by the first read, which is the handler number used as the
		// sHandlerMap key.
		var resInt = -1;	
		HSPUnityPlugin.GetIntValue(ref res, ref resInt);	
		// The handler is looked up by the int just read. The rest of res is decoded only when this
		// entry exists and is a load-achievements callback.
		var obj = sHandlerMap[resInt];	
		// Any other kind of handler, or no handler, means nothing is parsed or called. The rest of
		// res is then ignored.
		if (obj != null && obj is HSPAchievement.HSPLoadAchievementsCB)	
		{		
			// achievements		
			List<HSPAchievement> achievements = new List<HSPAchievement>();			
	
			// This count controls how many ints the loop consumes next. A count of 0 gives an
			// empty list, and reading continues at num.
			int achievements_cnt = 0;		
			HSPUnityPlugin.GetIntValue(ref res, ref achievements_cnt);		
			
			// Each pass reads exactly one int and wraps it in an HSPAchievement, so list order
			// follows the order in res.
			for ( int j = 0; j < achievements_cnt; j++ )		
			{			
				int map = 0;			
				HSPUnityPlugin.GetIntValue( ref res, ref map );			
				// The int is passed to the HSPAchievement constructor as it is, in the same way
				// that HSPResult is built from an int below.
				HSPAchievement achievement = new HSPAchievement(map);			
				achievements.Add(achievement);		
			}				
			
			// These four ints are read strictly after all achievement entries. If the count were
			// wrong, they would be read from the wrong positions.
			int num = 0;		
			HSPUnityPlugin.GetIntValue(ref res, ref num);		
			int offset = 0;		
			HSPUnityPlugin.GetIntValue(ref res, ref offset);			
			int remainTime = 0;		
			HSPUnityPlugin.GetIntValue(ref res, ref remainTime);	
			int end = 0;		
			HSPUnityPlugin.GetIntValue(ref res, ref end);		
			int result = 0;		
			HSPUnityPlugin.GetIntValue(ref res, ref result);
			// The last int read becomes an HSPResult. It is passed to OnAchievementsLoad together
			// with the list and the four ints in read order.
			HSPResult hspResult = new HSPResult(result);		
			((HSPAchievement.HSPLoadAchievementsCB)obj).OnAchievementsLoad(achievements, num, offset, remainTime, end, hspResult);	
		}
	}
	#endregion
}
