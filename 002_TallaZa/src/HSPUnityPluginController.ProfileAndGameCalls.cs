/*
 * Forwards C# calls to static Java methods by name through the shared _activityClass with
 * CallStatic. The calls cover detailed profiles, games, game logs, game mail, item delivery, LINE,
 * Kakao, messages, the user's own profile, payment, profiles and promotion info. Java-side objects
 * cross the boundary only as int numbers: a getter such as hsp_profile_getDetailedProfile returns
 * one, and the matching group's methods take it back as their first argument. Value-returning
 * methods hand back the Java method's return directly, while void methods that take a handlerNum
 * give the caller nothing back from the call itself. Every method dereferences _activityClass, so
 * it must be set before any of them runs.
 */
using UnityEngine;
using Json = MiniJSON.Json;

public partial class HSPUnityPluginController: MonoBehaviour {

	// HSPDetailedProfile class
	
	public static bool hsp_detailedProfile_isAgeExposed(int detailedProfileNum)
	{
		// CallStatic finds the Java static method by this exact name and by a signature built from
		// the argument types, so the C# int is sent as a Java int and the result is read back as a
		// Java boolean.
		return _activityClass.CallStatic<bool>("hsp_detailedProfile_isAgeExposed", new object[]{detailedProfileNum});
	}
	
	public static bool hsp_detailedProfile_isGenderExposed(int detailedProfileNum)
	{
		return _activityClass.CallStatic<bool>("hsp_detailedProfile_isGenderExposed", new object[]{detailedProfileNum});
	}
	
	public static int hsp_detailedProfile_getPunishmentCount(int detailedProfileNum, int type)
	{
		return _activityClass.CallStatic<int>("hsp_detailedProfile_getPunishmentCount", new object[]{detailedProfileNum});
	}
	
	public static string hsp_detailedProfile_getPunishmentEndDate(int detailedProfileNum, int type)
	{
		// The end date comes back as a raw string and is not parsed here, so callers must handle
		// whatever format the Java side produces.
		return _activityClass.CallStatic<string>("hsp_detailedProfile_getPunishmentEndDate", new object[]{detailedProfileNum});
	}
	
	/// <summary>
	/// code selects which IdpID entry to check, and hsp_detailedProfile_getIdpID takes the same
	/// code, so one code value pairs an exposure check with the ID it guards.
	/// </summary>
	public static bool hsp_detailedProfile_isIdpIDExposed(int detailedProfileNum, int code)
	{
		return _activityClass.CallStatic<bool>("hsp_detailedProfile_isIdpIDExposed", new object[]{detailedProfileNum, code});
	}
	
	public static string hsp_detailedProfile_getIdpID(int detailedProfileNum, int code)
	{
		return _activityClass.CallStatic<string>("hsp_detailedProfile_getIdpID", new object[]{detailedProfileNum, code});
	}
	
	public static string hsp_detailedProfile_getPlayedGameNoList(int detailedProfileNum)
	{
		// The played game list arrives as one string rather than an array; splitting or parsing it
		// is left to the caller.
		return _activityClass.CallStatic<string>("hsp_detailedProfile_getPlayedGameNoList", new object[]{detailedProfileNum});
	}
	
	public static string hsp_detailedProfile_getGameUserData(int detailedProfileNum)
	{
		return _activityClass.CallStatic<string>("hsp_detailedProfile_getGameUserData", new object[]{detailedProfileNum});
	}
	
	
	
	// HSPGame class
	
	public static string hsp_game_toString(int gameNum)
	{
		// gameNum stands for a Java-side game object, and each hsp_game_ getter below takes that
		// same number, so one gameNum can be queried field by field.
		return _activityClass.CallStatic<string>("hsp_game_toString", new object[]{gameNum});
	}
	
	public static int hsp_game_getGameNo(int gameNum)
	{
		return _activityClass.CallStatic<int>("hsp_game_getGameNo", new object[]{gameNum});
	}
	
	public static string hsp_game_getGameID(int gameNum)
	{
		return _activityClass.CallStatic<string>("hsp_game_getGameID", new object[]{gameNum});
	}
	
	public static string hsp_game_getGameName(int gameNum)
	{
		return _activityClass.CallStatic<string>("hsp_game_getGameName", new object[]{gameNum});
	}
	
	public static string hsp_game_getGameIconURL(int gameNum)
	{
		return _activityClass.CallStatic<string>("hsp_game_getGameIconURL", new object[]{gameNum});
	}
	
	public static string hsp_game_getStatusCode(int gameNum)
	{
		return _activityClass.CallStatic<string>("hsp_game_getStatusCode", new object[]{gameNum});
	}
	
	public static long hsp_game_getAdminMemberNo(int gameNum)
	{
		// The admin member number is read as a Java long, the same type used for member numbers in
		// the mail, message and profile calls.
		return _activityClass.CallStatic<long>("hsp_game_getAdminMemberNo", new object[]{gameNum});
	}
	
	public static string hsp_game_getRedirectionURL(int gameNum)
	{
		return _activityClass.CallStatic<string>("hsp_game_getRedirectionURL", new object[]{gameNum});
	}
	
	public static string hsp_game_getBundleID(int gameNum)
	{
		return _activityClass.CallStatic<string>("hsp_game_getBundleID", new object[]{gameNum});
	}
	
	public static string hsp_game_getCustomURL(int gameNum)
	{
		return _activityClass.CallStatic<string>("hsp_game_getCustomURL", new object[]{gameNum});
	}

	public static bool hsp_game_isSupported(int gameNum)
	{
		// Together with hsp_game_isInstalled, this check can be made before choosing between
		// hsp_game_launchApp and hsp_game_launchStore.
		return _activityClass.CallStatic<bool>("hsp_game_isSupported", new object[]{gameNum});
	}
	
	public static bool hsp_game_isInstalled(int gameNum)
	{
		return _activityClass.CallStatic<bool>("hsp_game_isInstalled", new object[]{gameNum});
	}
	
	public static bool hsp_game_launchApp(int gameNum, string requesterURI)
	{
		// requesterURI is passed through unchanged, and the bool is the Java method's return
		// value, so a false result comes from the Java side rather than from any check here.
		return _activityClass.CallStatic<bool>("hsp_game_launchApp", new object[]{gameNum, requesterURI});
	}
	
	public static bool hsp_game_launchStore(int gameNum, string requesterURI)
	{
		return _activityClass.CallStatic<bool>("hsp_game_launchStore", new object[]{gameNum, requesterURI});
	}
	
	public static bool hsp_game_launchAppOrStore(int gameNum, string requesterURI)
	{
		// Takes the same two arguments as the separate launch calls but reaches a Java method of
		// its own name, as one call.
		return _activityClass.CallStatic<bool>("hsp_game_launchAppOrStore", new object[]{gameNum, requesterURI});
	}
	
	public static void hsp_game_loadGames(int index, int count, int handlerNum)
	{
		 // index and count page through the game list; the call returns nothing, so the loaded
		 // games cannot be read from it, and handlerNum is forwarded for the Java side to use.
		 _activityClass.CallStatic("hsp_game_loadGames", new object[]{index, count, handlerNum});
	}
	
	public static void hsp_game_loadGames2(int[] gameNos, int handlerNum)
	{
		 // Uses the same Java method name as hsp_game_loadGames but sends an int array and a
		 // handler instead of index, count and handler, so the two calls are told apart only by
		 // their argument lists; Unity converts gameNos into a Java int array.
		 _activityClass.CallStatic("hsp_game_loadGames", new object[]{gameNos, handlerNum});
	}
	
	
	
	// HSPGameLog class
	
	public static string hsp_gameLog_toString(int gameLogNum)
	{
		return _activityClass.CallStatic<string>("hsp_gameLog_toString", new object[]{gameLogNum});
	}
	
	public static int hsp_gameLog_getGameNo(int gameLogNum)
	{
		return _activityClass.CallStatic<int>("hsp_gameLog_getGameNo", new object[]{gameLogNum});
	}
	
	public static string hsp_gameLog_getFirstPlayedDate(int gameLogNum)
	{
		// The first and last played dates are returned as raw strings with no parsing here.
		return _activityClass.CallStatic<string>("hsp_gameLog_getFirstPlayedDate", new object[]{gameLogNum});
	}
	
	public static string hsp_gameLog_getLastPlayedDate(int gameLogNum)
	{
		return _activityClass.CallStatic<string>("hsp_gameLog_getLastPlayedDate", new object[]{gameLogNum});
	}
	
	public static void hsp_gameLog_loadGameLogs(int[] gameNos, long memberNo, int handlerNum)
	{
		 // gameNos goes across as a Java int array and memberNo as a long; the void call gives no
		 // result back.
		 _activityClass.CallStatic("hsp_gameLog_loadGameLogs", new object[]{gameNos, memberNo, handlerNum});
	}
	
	
	
	// HSPGameMail class
	
	public static string hsp_gameMail_toString(int gameMailNum)
	{
		// gameMailNum stands for a Java-side mail object and is used by the getters here and also
		// as the first argument of hsp_gameMail_removeGameMail and hsp_gameMail_modifyGameMail.
		return _activityClass.CallStatic<string>("hsp_gameMail_toString", new object[]{gameMailNum});
	}
	
	public static long hsp_gameMail_getMailNo(int gameMailNum)
	{
		return _activityClass.CallStatic<long>("hsp_gameMail_getMailNo", new object[]{gameMailNum});
	}
	
	public static long hsp_gameMail_getSenderMemberNo(int gameMailNum)
	{
		return _activityClass.CallStatic<long>("hsp_gameMail_getSenderMemberNo", new object[]{gameMailNum});
	}
	
	public static long hsp_gameMail_getReceiverMemberNo(int gameMailNum)
	{
		return _activityClass.CallStatic<long>("hsp_gameMail_getReceiverMemberNo", new object[]{gameMailNum});
	}
	
	public static bool hsp_gameMail_isSenderAdmin(int gameMailNum)
	{
		return _activityClass.CallStatic<bool>("hsp_gameMail_isSenderAdmin", new object[]{gameMailNum});
	}
	
	public static bool hsp_gameMail_isReceiverAdmin(int gameMailNum)
	{
		return _activityClass.CallStatic<bool>("hsp_gameMail_isReceiverAdmin", new object[]{gameMailNum});
	}
	
	public static int hsp_gameMail_getContentType(int gameMailNum)
	{
		// The content type is a plain int; load, count, send and modify calls in this group also
		// take an int contentType.
		return _activityClass.CallStatic<int>("hsp_gameMail_getContentType", new object[]{gameMailNum});
	}
	
	public static string hsp_gameMail_getContent(int gameMailNum)
	{
		return _activityClass.CallStatic<string>("hsp_gameMail_getContent", new object[]{gameMailNum});
	}
	
	public static string hsp_gameMail_getSentDate(int gameMailNum)
	{
		return _activityClass.CallStatic<string>("hsp_gameMail_getSentDate", new object[]{gameMailNum});
	}
	
	public static string hsp_gameMail_getReceivedDate(int gameMailNum)
	{
		return _activityClass.CallStatic<string>("hsp_gameMail_getReceivedDate", new object[]{gameMailNum});
	}
	
	public static string hsp_gameMail_getReserved(int gameMailNum)
	{
		return _activityClass.CallStatic<string>("hsp_gameMail_getReserved", new object[]{gameMailNum});
	}
	
	public static void hsp_gameMail_loadGameMails(int contentType, int targetMailBox, string baseDate, int pageNo, int pageSize, bool updateReadenTime, int handlerNum)
	{
		 // The seven arguments are packed in the order the Java method declares them. Swapping two
		 // of different types breaks the signature lookup, and swapping two of the same type
		 // silently sends each value to the wrong Java parameter. baseDate stays a string and
		 // updateReadenTime becomes a Java boolean.
		 _activityClass.CallStatic("hsp_gameMail_loadGameMails", new object[]{contentType, targetMailBox, baseDate, pageNo, pageSize, updateReadenTime, handlerNum});
	}
	
	public static void hsp_gameMail_queryNewGameMailCount(int contentType, int handlerNum)
	{
		 _activityClass.CallStatic("hsp_gameMail_queryNewGameMailCount", new object[]{contentType, handlerNum});
	}
	
	public static void hsp_gameMail_sendGameMail(long receiverMemberNo, int contentType, string content, int handlerNum)
	{
		 // The receiver is a long member number, not a gameMailNum. content is sent as a plain
		 // string alongside its contentType.
		 _activityClass.CallStatic("hsp_gameMail_sendGameMail", new object[]{receiverMemberNo, contentType, content, handlerNum});
	}
	
	public static void hsp_gameMail_removeGameMail(int gameMailNum, int targetMailBox, int handlerNum)
	{
		 // targetMailBox is the same kind of int that hsp_gameMail_loadGameMails takes, forwarded
		 // unchanged together with the mail's number.
		 _activityClass.CallStatic("hsp_gameMail_removeGameMail", new object[]{gameMailNum, targetMailBox, handlerNum});
	}
	
	public static void hsp_gameMail_modifyGameMail(int gameMailNum, int contentType, string content, int handlerNum)
	{
		 _activityClass.CallStatic("hsp_gameMail_modifyGameMail", new object[]{gameMailNum, contentType, content, handlerNum});
	}
	
	
	
	// HSPItemDelivery class
	
	public static void hsp_itemDelivery_requestItemDelivery(int handlerNum)
	{
		 // Starting delivery returns nothing here. hsp_itemDelivery_finishItemDelivery is a
		 // separate call that takes a transactionId and item sequence numbers and returns a bool
		 // from the Java side.
		 _activityClass.CallStatic("hsp_itemDelivery_requestItemDelivery", new object[]{handlerNum});
	}
	
	public static bool hsp_itemDelivery_finishItemDelivery(long transactionId, long[] itemSequenceList)
	{
		// The long and long[] parameter types fix the Java signature; Unity converts
		// itemSequenceList into a Java long array.
		return _activityClass.CallStatic<bool>("hsp_itemDelivery_finishItemDelivery", new object[]{transactionId, itemSequenceList});
	}
	
	
	
	// HSPLine class
	
	public static bool hsp_line_isInstalled()
	{
		// Calls with no Java arguments still pass an empty object array, which matches a
		// zero-parameter static Java method.
		return _activityClass.CallStatic<bool>("hsp_line_isInstalled", new object[]{});
	}
	
	public static bool hsp_line_canAuthorize()
	{
		return _activityClass.CallStatic<bool>("hsp_line_canAuthorize", new object[]{});
	}
	
	public static bool hsp_line_isAccountAuthorized()
	{
		return _activityClass.CallStatic<bool>("hsp_line_isAccountAuthorized", new object[]{});
	}
	
	public static void hsp_line_launchLine()
	{
		 // A void call with no arguments and no handler, so nothing about its outcome reaches the
		 // caller.
		 _activityClass.CallStatic("hsp_line_launchLine", new object[]{});
	}
	
	public static void hsp_line_launchLineShop(string packageId)
	{
		 _activityClass.CallStatic("hsp_line_launchLineShop", new object[]{packageId});
	}
	
	public static bool hsp_line_sendTextMessage(string text)
	{
		// The bool is returned directly from the Java call, unlike the app-link sends below, which
		// return void and take a handlerNum.
		return _activityClass.CallStatic<bool>("hsp_line_sendTextMessage", new object[]{text});
	}
	
	public static bool hsp_line_sendImageMessage(string text)
	{
		return _activityClass.CallStatic<bool>("hsp_line_sendImageMessage", new object[]{text});
	}
	
	public static void hsp_line_sendAppLinkMessageWithMid(string[] receiverMids, string text, string previewUrl, string subText, string altText, string linkText, string iLinkUri, string aLinkUri, int handlerNum)
	{
		 // Nine arguments go across in this fixed order; receiverMids becomes a Java string array,
		 // and each text and URI string is passed as given.
		 _activityClass.CallStatic("hsp_line_sendAppLinkMessageWithMid", new object[]{receiverMids, text, previewUrl, subText, altText, linkText, iLinkUri, aLinkUri, handlerNum});
	}
	
	public static void hsp_line_sendAppLinkMessageWithMemberNo(long[] receiverMemberNos, string text, string previewUrl, string subText, string altText, string linkText, string iLinkUri, string aLinkUri, int handlerNum)
	{
		 // Same argument list as hsp_line_sendAppLinkMessageWithMid, except that receivers are
		 // member numbers in a long array; the two reach different Java methods by name.
		 _activityClass.CallStatic("hsp_line_sendAppLinkMessageWithMemberNo", new object[]{receiverMemberNos, text, previewUrl, subText, altText, linkText, iLinkUri, aLinkUri, handlerNum});
	}
	
	public static void hsp_line_queryLineFriends(int offset, int count, int handlerNum)
	{
		 // offset and count select a slice of the friend list, and nothing is returned by the call
		 // itself.
		 _activityClass.CallStatic("hsp_line_queryLineFriends", new object[]{offset, count, handlerNum});
	}
	
	public static void hsp_line_queryMids(long[] memberNos, int handlerNum)
	{
		 // Member numbers go in as a long array; the call returns nothing, so no mids come back
		 // from it directly.
		 _activityClass.CallStatic("hsp_line_queryMids", new object[]{memberNos, handlerNum});
	}
	
	public static void hsp_line_registerLineTimelineActivity(long templateId, long[] objIds, string[] dynamicObjKey, string[] dynamicObjVal, string title, string text, string subText, string aTargetUrl, string iTargetUrl, string aMarketUrl, string iMarketUrl, string thumbnailUrl, int thumbnailWidth, int thumbnailHeight, int handlerNum)
	{
		 // Fifteen arguments in a fixed order. dynamicObjKey and dynamicObjVal are sent as two
		 // separate string arrays, and nothing here checks that their lengths agree.
		 // thumbnailWidth and thumbnailHeight are plain ints.
		 _activityClass.CallStatic("hsp_line_registerLineTimelineActivity", new object[]{templateId, objIds, dynamicObjKey, dynamicObjVal, title, text, subText, aTargetUrl, iTargetUrl, aMarketUrl, iMarketUrl, thumbnailUrl, thumbnailWidth, thumbnailHeight, handlerNum});
	}
	
	public static void hsp_line_requestMissionSticker(string packageId, int handlerNum)
	{
		 _activityClass.CallStatic("hsp_line_requestMissionSticker", new object[]{packageId, handlerNum});
	}
	
	
	
	// HSPKakao class
	
	public static void hsp_kakao_queryHSPMemberNos(string[] kakaoIds, int handlerNum)
	{
		 // The two Kakao queries work in opposite directions: a string array of kakaoIds in, or a
		 // long array of member numbers in. Neither returns a value.
		 _activityClass.CallStatic("hsp_kakao_queryHSPMemberNos", new object[]{kakaoIds, handlerNum});
	}
	
	public static void hsp_kakao_queryKakaoIds(long[] memberNos, int handlerNum)
	{
		 _activityClass.CallStatic("hsp_kakao_queryKakaoIds", new object[]{memberNos, handlerNum});
	}
	
	
	
	// HSPMessage class
	
	public static string hsp_message_toString(int messageNum)
	{
		// messageNum stands for a Java-side message object; the getters below read its fields, and
		// hsp_message_getMessageNo returns a long message number of the same type that
		// hsp_message_loadMessagesFromMessageNo takes.
		return _activityClass.CallStatic<string>("hsp_message_toString", new object[]{messageNum});
	}
	
	public static long hsp_message_getMessageNo(int messageNum)
	{
		return _activityClass.CallStatic<long>("hsp_message_getMessageNo", new object[]{messageNum});
	}
	
	public static long hsp_message_getSenderMemberNo(int messageNum)
	{
		return _activityClass.CallStatic<long>("hsp_message_getSenderMemberNo", new object[]{messageNum});
	}
	
	public static long hsp_message_getReceiverMemberNo(int messageNum)
	{
		return _activityClass.CallStatic<long>("hsp_message_getReceiverMemberNo", new object[]{messageNum});
	}
	
	public static int hsp_message_getContentType(int messageNum)
	{
		return _activityClass.CallStatic<int>("hsp_message_getContentType", new object[]{messageNum});
	}
	
	public static string hsp_message_getContent(int messageNum)
	{
		return _activityClass.CallStatic<string>("hsp_message_getContent", new object[]{messageNum});
	}
	
	public static string hsp_message_getSendedDate(int messageNum)
	{
		// The sent date is a raw string, not parsed here.
		return _activityClass.CallStatic<string>("hsp_message_getSendedDate", new object[]{messageNum});
	}
	
	public static bool hsp_message_isSenderAdmin(int messageNum)
	{
		return _activityClass.CallStatic<bool>("hsp_message_isSenderAdmin", new object[]{messageNum});
	}
	
	public static bool hsp_message_isReceiverAdmin(int messageNum)
	{
		return _activityClass.CallStatic<bool>("hsp_message_isReceiverAdmin", new object[]{messageNum});
	}
	
	public static void hsp_message_loadMessagesFromMessageNo(long messageNo, int count, int handlerNum)
	{
		 // Messages are requested from a long message number and an int count, not by page number
		 // and page size as in hsp_gameMail_loadGameMails.
		 _activityClass.CallStatic("hsp_message_loadMessagesFromMessageNo", new object[]{messageNo, count, handlerNum});
	}
	
	public static void hsp_message_queryNewMessageCount(int handlerNum)
	{
		 _activityClass.CallStatic("hsp_message_queryNewMessageCount", new object[]{handlerNum});
	}
	
	public static void hsp_message_queryNewNoticeCount(int handlerNum)
	{
		 _activityClass.CallStatic("hsp_message_queryNewNoticeCount", new object[]{handlerNum});
	}
	
	public static void hsp_message_sendTextMessage(long memberNo, string text, int handlerNum)
	{
		 _activityClass.CallStatic("hsp_message_sendTextMessage", new object[]{memberNo, text, handlerNum});
	}
	
	public static void hsp_message_sendPacket(long memberNo, int type, byte[] data, int handlerNum)
	{
		 // data is a byte array that Unity converts into a Java byte array; type is an int carried
		 // alongside it.
		 _activityClass.CallStatic("hsp_message_sendPacket", new object[]{memberNo, type, data, handlerNum});
	}
	
	public static void hsp_message_sendPushNotification(long memberNo, string message, string[] keys, string[] values, int handlerNum)
	{
		 // keys and values are sent as two separate string arrays, with no length check here.
		 _activityClass.CallStatic("hsp_message_sendPushNotification", new object[]{memberNo, message, keys, values, handlerNum});
	}
	
	public static void hsp_message_setPushNotification(bool enable, int handlerNum)
	{
		 // Setting push notification goes through a void call with a handler, while
		 // hsp_message_isEnablePushNotification reads the state as a direct bool return.
		 _activityClass.CallStatic("hsp_message_setPushNotification", new object[]{enable, handlerNum});
	}
	
	public static bool hsp_message_isEnablePushNotification()
	{
		return _activityClass.CallStatic<bool>("hsp_message_isEnablePushNotification", new object[]{});
	}
	
	
	
	// HSPMyProfile class
	
	public static string hsp_myProfile_toString(int myProfileNum)
	{
		// myProfileNum stands for a Java-side own-profile object. hsp_myProfile_loadMyProfile
		// returns void, so the number used by the other hsp_myProfile_ methods cannot come from
		// its return value.
		return _activityClass.CallStatic<string>("hsp_myProfile_toString", new object[]{myProfileNum});
	}
	
	public static string hsp_myProfile_getDrametorID(int myProfileNum)
	{
		return _activityClass.CallStatic<string>("hsp_myProfile_getDrametorID", new object[]{myProfileNum});
	}
	
	public static bool hsp_myProfile_useAddressBook(int myProfileNum)
	{
		return _activityClass.CallStatic<bool>("hsp_myProfile_useAddressBook", new object[]{myProfileNum});
	}
	
	public static string hsp_myProfile_getPhoneNo(int myProfileNum)
	{
		return _activityClass.CallStatic<string>("hsp_myProfile_getPhoneNo", new object[]{myProfileNum});
	}
	
	public static void hsp_myProfile_loadMyProfile(int handlerNum)
	{
		 _activityClass.CallStatic("hsp_myProfile_loadMyProfile", new object[]{handlerNum});
	}
	
	public static void hsp_myProfile_reportNickname(int myProfileNum, string nickname, int handlerNum)
	{
		 _activityClass.CallStatic("hsp_myProfile_reportNickname", new object[]{myProfileNum, nickname, handlerNum});
	}
	
	public static void hsp_myProfile_reportTodayWords(int myProfileNum, string todayWords, int handlerNum)
	{
		 _activityClass.CallStatic("hsp_myProfile_reportTodayWords", new object[]{myProfileNum, todayWords, handlerNum});
	}
	
	public static void hsp_myProfile_uploadProfileImage(int myProfileNum, int handlerNum)
	{
		 _activityClass.CallStatic("hsp_myProfile_uploadProfileImage", new object[]{myProfileNum, handlerNum});
	}
	
	public static void hsp_myProfile_deleteProfileImage(int myProfileNum, int handlerNum)
	{
		 _activityClass.CallStatic("hsp_myProfile_deleteProfileImage", new object[]{myProfileNum, handlerNum});
	}
	
	public static void hsp_myProfile_requestCertificationNo(int myProfileNum, string phoneNo, int handlerNum)
	{
		 // Sends only the phone number; the overload below adds an email string.
		 _activityClass.CallStatic("hsp_myProfile_requestCertificationNo", new object[]{myProfileNum, phoneNo, handlerNum});
	}

	public static void hsp_myProfile_requestCertificationNo2(int myProfileNum, string phoneNo, string email, int handlerNum)
	{
		 // Uses the same Java method name as hsp_myProfile_requestCertificationNo but with an
		 // extra email string, so the Java side tells the two apart only by argument count.
		 _activityClass.CallStatic("hsp_myProfile_requestCertificationNo", new object[]{myProfileNum, phoneNo, email, handlerNum});
	}
	
	public static void hsp_myProfile_reportPhoneNo(int myProfileNum, int certificationNo, int handlerNum)
	{
		 // Takes only the int certificationNo, not the phone string, so the phoneNo given to the
		 // certification request is not sent again here.
		 _activityClass.CallStatic("hsp_myProfile_reportPhoneNo", new object[]{myProfileNum, certificationNo, handlerNum});
	}
	
	public static void hsp_myProfile_reportBirthDate(int myProfileNum, int year, int month, int day, int handlerNum)
	{
		 // year, month and day are separate ints with no range check here; a value such as month
		 // 13 is forwarded unchanged.
		 _activityClass.CallStatic("hsp_myProfile_reportBirthDate", new object[]{myProfileNum, year, month, day, handlerNum});
	}
	
	public static void hsp_myProfile_reportGender(int myProfileNum, int gender, int handlerNum)
	{
		 _activityClass.CallStatic("hsp_myProfile_reportGender", new object[]{myProfileNum, gender, handlerNum});
	}
	
	public static void hsp_myProfile_reportIdpID(int myProfileNum, int idpCode, string id, int handlerNum)
	{
		 // idpCode is the same kind of int code that the hsp_detailedProfile_ IdpID methods take.
		 _activityClass.CallStatic("hsp_myProfile_reportIdpID", new object[]{myProfileNum, idpCode, id, handlerNum});
	}
	
	public static void hsp_myProfile_reportGameUserData(int myProfileNum, string gameUserData, int handlerNum)
	{
		 _activityClass.CallStatic("hsp_myProfile_reportGameUserData", new object[]{myProfileNum, gameUserData, handlerNum});
	}
	
	public static void hsp_myProfile_confirmToExposeOnline(int myProfileNum, bool confirm, int handlerNum)
	{
		 _activityClass.CallStatic("hsp_myProfile_confirmToExposeOnline", new object[]{confirm, handlerNum});
	}
	
	public static void hsp_myProfile_confirmToExposeAge(int myProfileNum, bool confirm, int handlerNum)
	{
		 _activityClass.CallStatic("hsp_myProfile_confirmToExposeAge", new object[]{myProfileNum, confirm, handlerNum});
	}
	
	public static void hsp_myProfile_confirmToExposeGender(int myProfileNum, bool confirm, int handlerNum)
	{
		 _activityClass.CallStatic("hsp_myProfile_confirmToExposeGender", new object[]{myProfileNum, confirm, handlerNum});
	}
	
	public static void hsp_myProfile_confirmToExposeIdpID(int myProfileNum, int idpCode, bool confirm, int handlerNum)
	{
		 // The int idpCode picks the entry and the bool confirm sets it; both go to Java in this
		 // order, ahead of the handler.
		 _activityClass.CallStatic("hsp_myProfile_confirmToExposeIdpID", new object[]{myProfileNum, idpCode, confirm, handlerNum});
	}
	
	public static void hsp_myProfile_confirmToUseAddressbook(int myProfileNum, bool confirm, int handlerNum)
	{
		 _activityClass.CallStatic("hsp_myProfile_confirmToUseAddressbook", new object[]{myProfileNum, confirm, handlerNum});
	}
	
	
	
	// HSPPayment class
	
	public static void hsp_payment_initialize()
	{
		 // Nothing on the C# side tracks whether initialize has run, so calling purchase before
		 // it, or after uninitialize, is not stopped here.
		 _activityClass.CallStatic("hsp_payment_initialize", new object[]{});
	}
	
	public static void hsp_payment_uninitialize()
	{
		 _activityClass.CallStatic("hsp_payment_uninitialize", new object[]{});
	}
	
	public static void hsp_payment_redeem(string code, int handlerNum)
	{
		 _activityClass.CallStatic("hsp_payment_redeem", new object[]{code, handlerNum});
	}

	public static bool hsp_payment_purchase(string productId, int handlerNum)
	{
		// Returns a bool straight from the Java call while also forwarding handlerNum; the bool is
		// only the Java method's immediate return value.
		return _activityClass.CallStatic<bool>("hsp_payment_purchase", new object[]{productId, handlerNum});
	}

	public static bool hsp_payment_purchase2(string productId, long receiverMemberNo, int handlerNum)
	{
		// Adds a long receiverMemberNo and, unlike the overloads above, calls a Java method with
		// its own distinct name.
		return _activityClass.CallStatic<bool>("hsp_payment_purchase2", new object[]{productId, receiverMemberNo, handlerNum});
	}
	
	public static bool hsp_payment_closePaymentService()
	{
		// A direct bool return with no arguments and no handler.
		return _activityClass.CallStatic<bool>("hsp_payment_closePaymentService", new object[]{});
	}
	
	
	
	// HSPProfile class
	
	public static string hsp_profile_toString(int profileNum)
	{
		// profileNum stands for a Java-side profile object. hsp_profile_getDetailedProfile turns
		// it into the int that the hsp_detailedProfile_ methods above take.
		return _activityClass.CallStatic<string>("hsp_profile_toString", new object[]{profileNum});
	}
	
	public static long hsp_profile_getMemberNo(int profileNum)
	{
		return _activityClass.CallStatic<long>("hsp_profile_getMemberNo", new object[]{profileNum});
	}
	
	public static string hsp_profile_getNickname(int profileNum)
	{
		return _activityClass.CallStatic<string>("hsp_profile_getNickname", new object[]{profileNum});
	}
	
	public static bool hsp_profile_isValid(int profileNum)
	{
		return _activityClass.CallStatic<bool>("hsp_profile_isValid", new object[]{profileNum});
	}
	
	public static bool hsp_profile_isOnlineExposed(int profileNum)
	{
		return _activityClass.CallStatic<bool>("hsp_profile_isOnlineExposed", new object[]{profileNum});
	}
	
	public static string hsp_profile_getLastLoginDate(int profileNum)
	{
		return _activityClass.CallStatic<string>("hsp_profile_getLastLoginDate", new object[]{profileNum});
	}
	
	public static int hsp_profile_getRecentPlayedGameNo(int profileNum)
	{
		return _activityClass.CallStatic<int>("hsp_profile_getRecentPlayedGameNo", new object[]{profileNum});
	}
	
	public static int hsp_profile_getDetailedProfile(int profileNum)
	{
		return _activityClass.CallStatic<int>("hsp_profile_getDetailedProfile", new object[]{profileNum});
	}
	
	public static string hsp_profile_getProfileImageURL(int profileNum, bool isThumbnail)
	{
		// Two ways to get an image URL: by profileNum here, or by a long memberNo in the next
		// method. isThumbnail becomes a Java boolean in both.
		return _activityClass.CallStatic<string>("hsp_profile_getProfileImageURL", new object[]{profileNum, isThumbnail});
	}
	
	public static string hsp_profile_getProfileImageURL2(long memberNo, bool isThumbnail)
	{
		return _activityClass.CallStatic<string>("hsp_profile_getProfileImageURL2", new object[]{memberNo, isThumbnail});
	}
	
	public static void hsp_profile_requestProfileImageUrls(long[] memberNos, bool isThumbnail, int handlerNum)
	{
		 // The batch form of the image URL lookup takes a long array of member numbers and returns
		 // nothing from the call itself.
		 _activityClass.CallStatic("hsp_profile_requestProfileImageUrls", new object[]{memberNos, isThumbnail, handlerNum});
	}
	
	public static void hsp_profile_loadProfiles(long[] memberNos, int handlerNum)
	{
		 _activityClass.CallStatic("hsp_profile_loadProfiles", new object[]{memberNos, handlerNum});
	}
	
	public static void hsp_profile_queryCurrentGameNos(long[] memberNos, int handlerNum)
	{
		 _activityClass.CallStatic("hsp_profile_queryCurrentGameNos", new object[]{memberNos, handlerNum});
	}
	
	public static void hsp_profile_loadDetailedProfile(int profileNum, int handlerNum)
	{
		 // Returns void, while hsp_profile_getDetailedProfile returns a number directly; both take
		 // the same profileNum.
		 _activityClass.CallStatic("hsp_profile_loadDetailedProfile", new object[]{profileNum, handlerNum});
	}
	

	
	// HSPPromotionInfo class
	
	public static string hsp_promotionInfo_toString(int promotionInfoNum)
	{
		// promotionInfoNum stands for a Java-side promotion object. The ID, type code and reward
		// value come back as ints, while the event URL and reward code come back as strings.
		return _activityClass.CallStatic<string>("hsp_promotionInfo_toString", new object[]{promotionInfoNum});
	}
	
	public static int hsp_promotionInfo_getPromotionId(int promotionInfoNum)
	{
		return _activityClass.CallStatic<int>("hsp_promotionInfo_getPromotionId", new object[]{promotionInfoNum});
	}
	
	public static int hsp_promotionInfo_getTypeCode(int promotionInfoNum)
	{
		return _activityClass.CallStatic<int>("hsp_promotionInfo_getTypeCode", new object[]{promotionInfoNum});
	}
	
	public static string hsp_promotionInfo_getEventUrl(int promotionInfoNum)
	{
		return _activityClass.CallStatic<string>("hsp_promotionInfo_getEventUrl", new object[]{promotionInfoNum});
	}
	
	public static string hsp_promotionInfo_getRewardCode(int promotionInfoNum)
	{
		return _activityClass.CallStatic<string>("hsp_promotionInfo_getRewardCode", new object[]{promotionInfoNum});
	}
	
	public static int hsp_promotionInfo_getRewardValue(int promotionInfoNum)
	{
		return _activityClass.CallStatic<int>("hsp_promotionInfo_getRewardValue", new object[]{promotionInfoNum});
	}
}
