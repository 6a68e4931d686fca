/*
 * Decodes string payloads into typed values and hands them to game-side callbacks for LINE and
 * KakaoTalk lookups, messages, packets, push notifications and the player's own profile. Each
 * public method takes one encoded string, res, and pulls its fields out in a fixed order through
 * the HSPUnityPlugin readers. Reply methods read a leading request id, use it to find the handler
 * in sHandlerMap, check that handler's callback type, read the remaining fields and invoke it with
 * an HSPResult. Event methods read no request id and no result code, and call every listener in
 * one of the shared listener sets. The methods here only read sHandlerMap and the listener sets;
 * none of them adds or removes entries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class HSPUnityPluginController : MonoBehaviour
{
	// LINE only methods.
	// (Method names with hsp_line_XXX indicate LINE only methods.)
	public void hsp_line_registerLineTimelineActivity_onLineTimelineActivityRegistered (string res)
	{
		// Handles the reply to a LINE timeline registration. The raw res is logged before any
		// field is read, so the whole payload shows in the log even when a later read, lookup or
		// cast fails.
		HSPUnityPlugin.Log ("hsp_line_registerLineTimelineActivity_onLineTimelineActivityRegistered : " + res);

		// requestId starts at -1, and that is the key looked up if the reader leaves it unchanged.
		// Every reply method in this class reads this id first, so the payload must begin with it.
		int requestId = -1;
		// res is passed by ref to each reader, and the sequence of reader calls is the field order
		// the code expects: here the request id, then the result code.
		HSPUnityPlugin.GetIntValue (ref res, ref requestId);

		// The handler is fetched by request id. Nothing in this method removes the entry after the
		// callback runs.
		object handler = sHandlerMap [requestId];
		// If the entry is null or is another callback type, the method returns without reading the
		// result code, and no callback fires. The is test on its own also rejects null.
		if (handler != null && handler is HSPLine.HSPRegisterLineTimelineActivityCB)
		{
			// Get parameter
			int nativeResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref nativeResult);
			// The raw integer code is wrapped in HSPResult unchanged. Which values count as
			// success is decided inside HSPResult, not here.
			HSPResult result = new HSPResult (nativeResult);

			// Callback
			((HSPLine.HSPRegisterLineTimelineActivityCB)handler).OnLineTimelineActivityRegistered (result);
		}
	}

	public void hsp_line_requestMissionSticker_onMissionStickerRequest (string res)
	{
		// Same layout as the timeline reply: request id, then one result code, delivered to
		// OnMissionStickerRequest.
		HSPUnityPlugin.Log ("hsp_line_requestMissionSticker_onMissionStickerRequest : " + res);

		int requestId = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref requestId);

		// A handler of a different type stored under this id is skipped silently, so the cast
		// below runs only on a matching callback.
		object handler = sHandlerMap [requestId];
		if (handler != null && handler is HSPLine.HSPRequestMissionStickerCB)
		{
			// Get parameter
			int nativeResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref nativeResult);
			HSPResult result = new HSPResult (nativeResult);

			// Callback
			((HSPLine.HSPRequestMissionStickerCB)handler).OnMissionStickerRequest (result);
		}
	}

	// KakaoTalk only methods.
	// (Method names with hsp_kakao_XXX indicate KakaoTalk only methods.)
	public void hsp_kakao_queryHSPMemberNos_onHSPMemberNosReceive (string res)
	{
		// Handles the reply to a lookup from KakaoTalk ids to HSP member numbers. After the
		// request id comes a count, then count pairs of string id and long member number. The
		// result code comes last, after the list.
		HSPUnityPlugin.Log ("hsp_kakao_queryHSPMemberNos_onHSPMemberNosReceive : " + res);

		int requestId = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref requestId);

		object handler = sHandlerMap [requestId];
		if (handler != null && handler is HSPKakao.HSPQueryHSPMemberNosCB)
		{
			// Set Dictionary
			int count = 0;
			// Example: fields 7, 2, "a", 100, "b", 200, 0 give request 7, the map {"a":100,
			// "b":200} and result code 0. With a count of 0 or less the loop is skipped, and the
			// next int read is taken as the result code.
			HSPUnityPlugin.GetIntValue (ref res, ref count);
			Dictionary<string, long> hspMemberNos = new Dictionary<string, long> ();
			for (int i = 0; i < count; i++)
			{
				// Each pair is read string first, then long. Swapping these reads would misalign
				// every field after it, including the result code.
				string kakaoId = string.Empty;
				long hspMemberNo = 0;
				HSPUnityPlugin.GetStringValue (ref res, ref kakaoId);
				HSPUnityPlugin.GetLongValue (ref res, ref hspMemberNo);
				// Dictionary.Add throws ArgumentException on a repeated id. That stops decoding,
				// and the callback is never called for this payload.
				hspMemberNos.Add (kakaoId, hspMemberNo);
			}

			// Get parameter
			int nativeResult = 0;
			// The result code is read only after the loop, so it is found correctly only if the
			// loop consumed exactly count pairs.
			HSPUnityPlugin.GetIntValue (ref res, ref nativeResult);
			HSPResult result = new HSPResult (nativeResult);

			// Callback
			((HSPKakao.HSPQueryHSPMemberNosCB)handler).onHSPMemberNosReceive (hspMemberNos, result);
		}
	}

	public void hsp_kakao_queryKakaoIds_onKakaoIDsReceive (string res)
	{
		// Reverse of the member-number lookup. Pairs arrive as long member number, then string id,
		// and the map is keyed by member number.
		HSPUnityPlugin.Log ("hsp_kakao_queryKakaoIds_onKakaoIDsReceive : " + res);

		int requestId = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref requestId);

		object handler = sHandlerMap [requestId];
		if (handler != null && handler is HSPKakao.HSPQueryKakaoIDsCB)
		{
			// Set Dictionary
			int count = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref count);
			Dictionary<long, string> kakaoIds = new Dictionary<long, string> ();
			for (int i = 0; i < count; i++)
			{
				long hspMemberNo = 0;
				string kakaoId = string.Empty;
				// Long then string, the reverse of the previous method's order. Example: fields 3,
				// 1, 555, "k", 0 give request 3, the map {555:"k"} and result 0.
				HSPUnityPlugin.GetLongValue (ref res, ref hspMemberNo);
				HSPUnityPlugin.GetStringValue (ref res, ref kakaoId);
				// A repeated member number makes Add throw, so no callback is delivered for that
				// payload.
				kakaoIds.Add (hspMemberNo, kakaoId);
			}

			// Get parameter
			int nativeResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref nativeResult);
			HSPResult result = new HSPResult (nativeResult);

			// Callback
			((HSPKakao.HSPQueryKakaoIDsCB)handler).OnKakaoIDsReceive (kakaoIds, result);
		}
	}

	public void hsp_message_addMessageReceiveListener_onMessageReceive (string res)
	{
		// Broadcast event rather than a reply. It has no request id and no result code; the
		// payload holds only a message reference.
		HSPUnityPlugin.Log ("hsp_message_addMessageReceiveListener_onMessageReceive : " + res);

		// Get parameter
		int messageRef = 0;
		HSPUnityPlugin.GetIntValue (ref res, ref messageRef);
		// One HSPMessage is built from the reference before the loop. Each listener in
		// sReceiveMessageListenerSet is then called with it; an empty set means nothing is called.
		HSPMessage message = new HSPMessage (messageRef);

		// Callback
		foreach (HSPMessage.HSPReceiveMessageListener listner in sReceiveMessageListenerSet)
		{
			listner.OnMessageReceive (message);
		}
	}

	public void hsp_message_addPacketReceiveListener_onPacketReceive (string res)
	{
		// Packet event fields, in order: message type, flags, sender member number as a long, and
		// the content as a base64 string.
		HSPUnityPlugin.Log ("hsp_message_addPacketReceiveListener_onPacketReceive : " + res);

		// Get parameter
		int messageType = 0;
		HSPUnityPlugin.GetIntValue (ref res, ref messageType);

		int flags = 0;
		HSPUnityPlugin.GetIntValue (ref res, ref flags);

		long senderHSPMemberNo = 0;
		HSPUnityPlugin.GetLongValue (ref res, ref senderHSPMemberNo);

		string sContent = string.Empty;
		HSPUnityPlugin.GetStringValue (ref res, ref sContent);
		// The content is decoded from base64 once, before any listener runs. An empty string
		// yields an empty array. Malformed base64 makes Convert.FromBase64String throw
		// FormatException, and then no listener is called.
		byte[] byteContent = Convert.FromBase64String (sContent);

		// Callback
		foreach (HSPMessage.HSPReceivePacketListener listner in sReceivePacketListenerSet)
		{
			// Every listener receives the same decoded array object along with the three header
			// values.
			listner.OnPacketReceive (messageType, flags, senderHSPMemberNo, byteContent);
		}
	}

	public void hsp_message_addPushNotificationReceiveListener_onPushNotificationReceive (string res)
	{
		// Push notification event: a count, then count key and value string pairs, collected into
		// userInfo. It has no request id and no result code.
		HSPUnityPlugin.Log ("hsp_message_addPushNotificationReceiveListener_onPushNotificationReceive : " + res);

		// userInfo is created before the count is read, so listeners receive an empty dictionary
		// when the count is 0 or less.
		Dictionary<string, string> userInfo = new Dictionary<string, string> ();

		int count = 0;
		HSPUnityPlugin.GetIntValue (ref res, ref count);
		for (int i = 0; i < count; i++)
		{
			string key = string.Empty;
			string value = string.Empty;
			HSPUnityPlugin.GetStringValue (ref res, ref key);
			HSPUnityPlugin.GetStringValue (ref res, ref value);
			// A repeated key makes Add throw, so decoding stops and no listener is notified.
			userInfo.Add (key, value);
		}

		foreach (HSPMessage.HSPReceivePushNotificationListener listener in sReceivePushNotificationListenerSet)
		{
			// All listeners receive the same dictionary object, so entries one listener adds or
			// removes are seen by the listeners after it.
			listener.OnPushNotificationReceive (userInfo);
		}
	}

	public void hsp_message_loadMessagesFromMessageNo_onMessagesLoad (string res)
	{
		// Handles the reply to a message load. Fields: request id, a count, count message
		// references, then the result code.
		HSPUnityPlugin.Log ("hsp_message_loadMessagesFromMessageNo_onMessagesLoad : " + res);

		int requestId = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref requestId);

		object handler = sHandlerMap [requestId];
		if (handler != null && handler is HSPMessage.HSPLoadMessagesCB)
		{
			// Get parameter
			List<HSPMessage> messages = new List<HSPMessage> ();

			int count = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref count);
			// Each reference becomes its own HSPMessage, kept in payload order. Example: fields 4,
			// 2, 10, 11, 0 give request 4, messages built from references 10 and 11, and result 0.
			for (int i = 0; i < count; i++)
			{
				int messageRef = 0;
				HSPUnityPlugin.GetIntValue (ref res, ref messageRef);
				HSPMessage message = new HSPMessage (messageRef);
				messages.Add (message);
			}

			// The result code follows the list, so it is read only after all count references are
			// consumed.
			int nativeResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref nativeResult);
			HSPResult result = new HSPResult (nativeResult);

			// Callback
			((HSPMessage.HSPLoadMessagesCB)handler).OnMessagesLoad (messages, result);
		}
	}

	public void hsp_message_queryNewMessageCount_onNewMessageCountReceive (string res)
	{
		// Handles the reply to a new-message count query. Fields: request id, the count, then the
		// result code. The count is passed on exactly as read, with no range check.
		HSPUnityPlugin.Log ("hsp_message_queryNewMessageCount_onNewMessageCountReceive : " + res);

		int requestId = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref requestId);

		object handler = sHandlerMap [requestId];
		if (handler != null && handler is HSPMessage.HSPQueryNewMessageCountCB)
		{
			// Get parameter
			int count = 0;
			HSPUnityPlugin.GetIntValue(ref res, ref count);

			int nativeResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref nativeResult);
			HSPResult result = new HSPResult (nativeResult);

			// Callback
			((HSPMessage.HSPQueryNewMessageCountCB)handler).OnNewMessageCountReceive (count, result);
		}
	}

	public void hsp_message_queryNewNoticeCount_onNewNoticeCountReceive (string res)
	{
		// Same three-field layout as the new-message count reply, delivered to
		// OnNewNoticeCountReceive.
		HSPUnityPlugin.Log ("hsp_message_queryNewNoticeCount_onNewNoticeCountReceive : " + res);

		int requestId = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref requestId);

		object handler = sHandlerMap [requestId];
		if (handler != null && handler is HSPMessage.HSPQueryNewNoticeCountCB)
		{
			// Get parameter
			int count = 0;
			HSPUnityPlugin.GetIntValue(ref res, ref count);

			int nativeResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref nativeResult);
			HSPResult result = new HSPResult (nativeResult);

			// Callback
			((HSPMessage.HSPQueryNewNoticeCountCB)handler).OnNewNoticeCountReceive (count, result);
		}
	}

	public void hsp_message_sendTextMessage_onMessageSend (string res)
	{
		// Handles the reply to a text message send. Fields: request id, a reference to the sent
		// message, then the result code.
		HSPUnityPlugin.Log ("hsp_message_sendTextMessage_onMessageSend : " + res);

		int requestId = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref requestId);

		object handler = sHandlerMap [requestId];
		if (handler != null && handler is HSPMessage.HSPSendTextMessageCB)
		{
			// Get parameter
			int messageRef = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref messageRef);
			// The HSPMessage is built before the result code is read. It is passed on whatever
			// that code turns out to be, because nothing here checks the code.
			HSPMessage message = new HSPMessage (messageRef);

			int nativeResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref nativeResult);
			HSPResult result = new HSPResult (nativeResult);

			// Callback
			((HSPMessage.HSPSendTextMessageCB)handler).OnMessageSend (message, result);
		}
	}

	public void hsp_message_sendPacket_onPacketSend (string res)
	{
		// The packet-send reply carries only the request id and the result code; no packet data
		// comes back.
		HSPUnityPlugin.Log ("hsp_message_sendPacket_onPacketSend : " + res);

		int requestId = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref requestId);

		object handler = sHandlerMap [requestId];
		if (handler != null && handler is HSPMessage.HSPSendPacketCB)
		{
			// Get parameter
			int nativeResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref nativeResult);
			HSPResult result = new HSPResult (nativeResult);

			// Callback
			((HSPMessage.HSPSendPacketCB)handler).OnPacketSend (result);
		}
	}

	public void hsp_message_sendPushNotification_onPushNotificationSend (string res)
	{
		// The push-send reply carries only the request id, then the result code.
		HSPUnityPlugin.Log ("hsp_message_sendPushNotification_onPushNotificationSend : " + res);

		int requestId = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref requestId);
		
		object handler = sHandlerMap [requestId];
		if (handler != null && handler is HSPMessage.HSPSendPushNotificationCB)
		{
			// Get parameter
			int nativeResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref nativeResult);
			HSPResult result = new HSPResult (nativeResult);

			// Callback
			((HSPMessage.HSPSendPushNotificationCB)handler).OnPushNotificationSend (result);
		}
	}

	public void hsp_message_setPushNotification_onPushNotificationSet (string res)
	{
		// The push setting reply carries only the request id, then the result code.
		HSPUnityPlugin.Log ("hsp_message_setPushNotification_onPushNotificationSet : " + res);

		int requestId = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref requestId);
		
		object handler = sHandlerMap [requestId];
		if (handler != null && handler is HSPMessage.HSPSetPushNotificationCB)
		{
			// Get parameter
			int nativeResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref nativeResult);
			HSPResult result = new HSPResult (nativeResult);

			// Callback
			((HSPMessage.HSPSetPushNotificationCB)handler).OnPushNotificationSet (result);
		}
	}

	/// <summary>
	/// Handles the reply to a profile load. Fields: request id, a profile reference, then the
	/// result code.
	/// </summary>
	public void hsp_myProfile_loadMyProfile_onMyProfileLoad (string res)
	{
		HSPUnityPlugin.Log ("hsp_myProfile_loadMyProfile_onMyProfileLoad : " + res);

		int requestId = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref requestId);

		object handler = sHandlerMap [requestId];
		if (handler != null && handler is HSPMyProfile.HSPLoadMyProfileCB)
		{
			// Get parameter
			int profileRef = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref profileRef);
			// As with the sent message, the HSPMyProfile is built before the result code is read.
			// It is handed over regardless of that code.
			HSPMyProfile profile = new HSPMyProfile (profileRef);

			int nativeResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref nativeResult);
			HSPResult result = new HSPResult (nativeResult);

			// Callback
			((HSPMyProfile.HSPLoadMyProfileCB)handler).OnMyProfileLoad (profile, result);
		}
	}

	public void hsp_myProfile_reportNickname_onReport (string res)
	{
		// Nickname report reply: request id, then result code. Several callback types share the
		// OnReport name, and the type check routes each payload to the right one.
		HSPUnityPlugin.Log ("hsp_myProfile_reportNickname_onReport : " + res);

		int requestId = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref requestId);

		object handler = sHandlerMap [requestId];
		if (handler != null && handler is HSPMyProfile.HSPReportNicknameCB)
		{
			// Get parameter
			int nativeResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref nativeResult);
			HSPResult result = new HSPResult (nativeResult);

			// Callback
			((HSPMyProfile.HSPReportNicknameCB)handler).OnReport (result);
		}
	}

	public void hsp_myProfile_reportTodayWords_onReport (string res)
	{
		// Today-words report reply, with the same two fields as the nickname report.
		HSPUnityPlugin.Log ("hsp_myProfile_reportTodayWords_onReport : " + res);

		int requestId = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref requestId);

		object handler = sHandlerMap [requestId];
		if (handler != null && handler is HSPMyProfile.HSPReportTodayWordsCB)
		{
			// Get parameter
			int nativeResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref nativeResult);
			HSPResult result = new HSPResult (nativeResult);

			// Callback
			((HSPMyProfile.HSPReportTodayWordsCB)handler).OnReport (result);
		}
	}

	public void hsp_myProfile_uploadProfileImage_onUpload (string res)
	{
		// Profile image upload reply: request id, then the result code passed to OnUpload.
		HSPUnityPlugin.Log ("hsp_myProfile_uploadProfileImage_onUpload : " + res);

		int requestId = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref requestId);

		object handler = sHandlerMap [requestId];
		if (handler != null && handler is HSPMyProfile.HSPUploadProfileImageCB)
		{
			// Get parameter
			int nativeResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref nativeResult);
			HSPResult result = new HSPResult (nativeResult);

			// Callback
			((HSPMyProfile.HSPUploadProfileImageCB)handler).OnUpload (result);
		}
	}

	public void hsp_myProfile_deleteProfileImage_onDelete (string res)
	{
		// Profile image delete reply: request id, then the result code passed to OnDelete.
		HSPUnityPlugin.Log ("hsp_myProfile_deleteProfileImage_onDelete : " + res);

		int requestId = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref requestId);

		object handler = sHandlerMap [requestId];
		if (handler != null && handler is HSPMyProfile.HSPDeleteProfileImageCB)
		{
			// Get parameter
			int nativeResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref nativeResult);
			HSPResult result = new HSPResult (nativeResult);

			// Callback
			((HSPMyProfile.HSPDeleteProfileImageCB)handler).OnDelete (result);
		}
	}

	public void hsp_myProfile_requestCertificationNo_onReport (string res)
	{
		// Certification number request reply, using OnReport on its own callback type. Fields:
		// request id, then result code.
		HSPUnityPlugin.Log ("hsp_myProfile_requestCertificationNo_onReport : " + res);

		int requestId = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref requestId);

		object handler = sHandlerMap [requestId];
		if (handler != null && handler is HSPMyProfile.HSPRequestCertificationNoCB)
		{
			// Get parameter
			int nativeResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref nativeResult);
			HSPResult result = new HSPResult (nativeResult);

			// Callback
			((HSPMyProfile.HSPRequestCertificationNoCB)handler).OnReport (result);
		}
	}

	public void hsp_myProfile_reportPhoneNo_onReport (string res)
	{
		// Phone number report reply: request id, then result code.
		HSPUnityPlugin.Log ("hsp_myProfile_reportPhoneNo_onReport : " + res);

		int requestId = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref requestId);

		object handler = sHandlerMap [requestId];
		if (handler != null && handler is HSPMyProfile.HSPReportPhoneNoCB)
		{
			// Get parameter
			int nativeResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref nativeResult);
			HSPResult result = new HSPResult (nativeResult);

			// Callback
			((HSPMyProfile.HSPReportPhoneNoCB)handler).OnReport (result);
		}
	}

	public void hsp_myProfile_reportBirthDate_onReport (string res)
	{
		// Birth date report reply: request id, then result code.
		HSPUnityPlugin.Log ("hsp_myProfile_reportBirthDate_onReport : " + res);

		int requestId = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref requestId);

		object handler = sHandlerMap [requestId];
		if (handler != null && handler is HSPMyProfile.HSPReportBirthDateCB)
		{
			// Get parameter
			int nativeResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref nativeResult);
			HSPResult result = new HSPResult (nativeResult);

			// Callback
			((HSPMyProfile.HSPReportBirthDateCB)handler).OnReport (result);
		}
	}

	public void hsp_myProfile_reportGender_onReport (string res)
	{
		// Gender report reply: request id, then result code.
		HSPUnityPlugin.Log ("hsp_myProfile_reportGender_onReport : " + res);

		int requestId = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref requestId);

		object handler = sHandlerMap [requestId];
		if (handler != null && handler is HSPMyProfile.HSPReportGenderCB)
		{
			// Get parameter
			int nativeResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref nativeResult);
			HSPResult result = new HSPResult (nativeResult);

			// Callback
			((HSPMyProfile.HSPReportGenderCB)handler).OnReport (result);
		}
	}

	public void hsp_myProfile_reportIdpID_onReport (string res)
	{
		// IdpID report reply: request id, then result code.
		HSPUnityPlugin.Log ("hsp_myProfile_reportIdpID_onReport : " + res);

		int requestId = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref requestId);

		object handler = sHandlerMap [requestId];
		if (handler != null && handler is HSPMyProfile.HSPReportIdpIDCB)
		{
			// Get parameter
			int nativeResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref nativeResult);
			HSPResult result = new HSPResult (nativeResult);

			// Callback
			((HSPMyProfile.HSPReportIdpIDCB)handler).OnReport (result);
		}
	}

	public void hsp_myProfile_reportGameUserData_onReport (string res)
	{
		// Game user data report reply: request id, then result code.
		HSPUnityPlugin.Log ("hsp_myProfile_reportGameUserData_onReport : " + res);

		int requestId = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref requestId);

		object handler = sHandlerMap [requestId];
		if (handler != null && handler is HSPMyProfile.HSPReportGameUserDataCB)
		{
			// Get parameter
			int nativeResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref nativeResult);
			HSPResult result = new HSPResult (nativeResult);

			// Callback
			((HSPMyProfile.HSPReportGameUserDataCB)handler).OnReport (result);
		}
	}

	public void hsp_myProfile_confirmToExposeOnline_onConfirm (string res)
	{
		// Confirmation reply for exposing online state. It has the same two fields as the report
		// replies and is delivered through OnConfirm.
		HSPUnityPlugin.Log ("hsp_myProfile_confirmToExposeOnline_onConfirm : " + res);

		int requestId = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref requestId);

		object handler = sHandlerMap [requestId];
		if (handler != null && handler is HSPMyProfile.HSPConfirmToExposeOnlineCB)
		{
			// Get parameter
			int nativeResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref nativeResult);
			HSPResult result = new HSPResult (nativeResult);

			// Callback
			((HSPMyProfile.HSPConfirmToExposeOnlineCB)handler).OnConfirm (result);
		}
	}

	public void hsp_myProfile_confirmToExposeAge_onConfirm (string res)
	{
		// Confirmation reply for exposing age: request id, then result code.
		HSPUnityPlugin.Log ("hsp_myProfile_confirmToExposeAge_onConfirm : " + res);

		int requestId = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref requestId);

		object handler = sHandlerMap [requestId];
		if (handler != null && handler is HSPMyProfile.HSPConfirmToExposeAgeCB)
		{
			// Get parameter
			int nativeResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref nativeResult);
			HSPResult result = new HSPResult (nativeResult);

			// Callback
			((HSPMyProfile.HSPConfirmToExposeAgeCB)handler).OnConfirm (result);
		}
	}

	public void hsp_myProfile_confirmToExposeGender_onConfirm (string res)
	{
		// Confirmation reply for exposing gender: request id, then result code.
		HSPUnityPlugin.Log ("hsp_myProfile_confirmToExposeGender_onConfirm : " + res);

		int requestId = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref requestId);

		object handler = sHandlerMap [requestId];
		if (handler != null && handler is HSPMyProfile.HSPConfirmToExposeGenderCB)
		{
			// Get parameter
			int nativeResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref nativeResult);
			HSPResult result = new HSPResult (nativeResult);

			// Callback
			((HSPMyProfile.HSPConfirmToExposeGenderCB)handler).OnConfirm (result);
		}
	}

	public void hsp_myProfile_confirmToExposeIdpID_onConfirm (string res)
	{
		// Confirmation reply for exposing IdpID: request id, then result code.
		HSPUnityPlugin.Log ("hsp_myProfile_confirmToExposeIdpID_onConfirm : " + res);

		int requestId = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref requestId);

		object handler = sHandlerMap [requestId];
		if (handler != null && handler is HSPMyProfile.HSPConfirmToExposeIdpIDCB)
		{
			// Get parameter
			int nativeResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref nativeResult);
			HSPResult result = new HSPResult (nativeResult);

			// Callback
			((HSPMyProfile.HSPConfirmToExposeIdpIDCB)handler).OnConfirm (result);
		}
	}

	public void hsp_myProfile_confirmToUseAddressbook_onConfirm (string res)
	{
		// Confirmation reply for using the address book: request id, then result code.
		HSPUnityPlugin.Log ("hsp_myProfile_confirmToUseAddressbook_onConfirm : " + res);

		int requestId = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref requestId);

		object handler = sHandlerMap [requestId];
		if (handler != null && handler is HSPMyProfile.HSPConfirmToUseAddressbookCB)
		{
			// Get parameter
			int nativeResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref nativeResult);
			HSPResult result = new HSPResult (nativeResult);

			// Callback
			((HSPMyProfile.HSPConfirmToUseAddressbookCB)handler).OnConfirm (result);
		}
	}

	public void hsp_myProfile_addMyProfileChangeListener_onMyProfileAllPropertiesChange (string res)
	{
		// Profile change event with no fields. res is only logged, and every listener in
		// sChangeMyProfileListenerSet gets OnMyProfileAllPropertiesChange.
		HSPUnityPlugin.Log ("hsp_myProfile_addMyProfileChangeListener_onMyProfileAllPropertiesChange : " + res);

		foreach (HSPMyProfile.HSPChangeMyProfileListener listener in sChangeMyProfileListenerSet)
		{
			listener.OnMyProfileAllPropertiesChange ();
		}
	}

	public void hsp_myProfile_addMyProfileChangeListener_onMyProfileBirthDateChange (string res)
	{
		HSPUnityPlugin.Log ("hsp_myProfile_addMyProfileChangeListener_onMyProfileBirthDateChange : " + res);

		// Get parameter
		int birthDate = 0;
		// The birth date arrives as one int and is forwarded unchanged. It stays 0 if the reader
		// does not set it.
		HSPUnityPlugin.GetIntValue (ref res, ref birthDate);

		foreach (HSPMyProfile.HSPChangeMyProfileListener listener in sChangeMyProfileListenerSet)
		{
			// Callback
			listener.OnMyProfileBirthDateChange(birthDate);
		}
	}

	public void hsp_myProfile_addMyProfileChangeListener_onMyProfileExposeAgeChange (string res)
	{
		HSPUnityPlugin.Log ("hsp_myProfile_addMyProfileChangeListener_onMyProfileExposeAgeChange : " + res);

		// Get parameter
		bool isExposeAge = false;
		// Read as a bool through GetBoolValue. It keeps its starting value of false if the reader
		// does not set it.
		HSPUnityPlugin.GetBoolValue (ref res, ref isExposeAge);

		foreach (HSPMyProfile.HSPChangeMyProfileListener listener in sChangeMyProfileListenerSet)
		{
			// Callback
			listener.OnMyProfileExposeAgeChange (isExposeAge);
		}
	}

	public void hsp_myProfile_addMyProfileChangeListener_onMyProfileExposeGenderChange (string res)
	{
		HSPUnityPlugin.Log ("hsp_myProfile_addMyProfileChangeListener_onMyProfileExposeGenderChange : " + res);

		// Get parameter
		bool isExposeGender = false;
		// The gender exposure flag is read as a single bool and forwarded to each listener.
		HSPUnityPlugin.GetBoolValue (ref res, ref isExposeGender);

		foreach (HSPMyProfile.HSPChangeMyProfileListener listener in sChangeMyProfileListenerSet)
		{
			// Callback
			listener.OnMyProfileExposeGenderChange(isExposeGender);
		}
	}

	public void hsp_myProfile_addMyProfileChangeListener_onMyProfileExposeIdpIDChange (string res)
	{
		// No field is read for this event. Listeners get the call with no value attached.
		HSPUnityPlugin.Log ("hsp_myProfile_addMyProfileChangeListener_onMyProfileExposeIdpIDChange : " + res);

		foreach (HSPMyProfile.HSPChangeMyProfileListener listener in sChangeMyProfileListenerSet)
		{
			listener.OnMyProfileExposeIdpIDChange ();
		}
	}

	public void hsp_myProfile_addMyProfileChangeListener_onMyProfileExposeOnlineChange (string res)
	{
		HSPUnityPlugin.Log ("hsp_myProfile_addMyProfileChangeListener_onMyProfileExposeOnlineChange : " + res);

		// Get parameter
		bool isExposeOnline = false;
		// The online exposure flag is read as a single bool and passed to each change listener.
		HSPUnityPlugin.GetBoolValue (ref res, ref isExposeOnline);

		foreach (HSPMyProfile.HSPChangeMyProfileListener listener in sChangeMyProfileListenerSet)
		{
			// Callback
			listener.OnMyProfileExposeOnlineChange (isExposeOnline);
		}
	}

	public void hsp_myProfile_addMyProfileChangeListener_onMyProfileGameUserDataChange (string res)
	{
		HSPUnityPlugin.Log ("hsp_myProfile_addMyProfileChangeListener_onMyProfileGameUserDataChange : " + res);

		// Get parameter
		string gameUserData = string.Empty;
		// The game user data arrives as one string and is forwarded as read, starting from an
		// empty string.
		HSPUnityPlugin.GetStringValue (ref res, ref gameUserData);

		foreach (HSPMyProfile.HSPChangeMyProfileListener listener in sChangeMyProfileListenerSet)
		{
			// Callback
			listener.OnMyProfileGameUserDataChange (gameUserData);
		}
	}

	public void hsp_myProfile_addMyProfileChangeListener_onMyProfileGenderChange (string res)
	{
		HSPUnityPlugin.Log ("hsp_myProfile_addMyProfileChangeListener_onMyProfileGenderChange : " + res);

		// Get parameter
		int nativeGender = 0;
		// The int is cast to HSPDetailedProfile.HSPGender with no range check. A C# enum cast
		// accepts any int, so an unknown code reaches listeners as an unnamed enum value.
		HSPUnityPlugin.GetIntValue (ref res, ref nativeGender);

		foreach (HSPMyProfile.HSPChangeMyProfileListener listener in sChangeMyProfileListenerSet)
		{
			// Callback
			listener.OnMyProfileGenderChange ((HSPDetailedProfile.HSPGender)nativeGender);
		}
	}

	public void hsp_myProfile_addMyProfileChangeListener_onMyProfileIdpIDChange (string res)
	{
		// No field is read for this event. Every change listener gets OnMyProfileIdpIDChange.
		HSPUnityPlugin.Log ("hsp_myProfile_addMyProfileChangeListener_onMyProfileIdpIDChange : " + res);

		foreach (HSPMyProfile.HSPChangeMyProfileListener listener in sChangeMyProfileListenerSet)
		{
			listener.OnMyProfileIdpIDChange ();
		}
	}

	public void hsp_myProfile_addMyProfileChangeListener_onMyProfileImageChange (string res)
	{
		// No field is read for this event. Every change listener gets OnMyProfileImageChange.
		HSPUnityPlugin.Log ("hsp_myProfile_addMyProfileChangeListener_onMyProfileImageChange : " + res);

		foreach (HSPMyProfile.HSPChangeMyProfileListener listener in sChangeMyProfileListenerSet)
		{
			listener.OnMyProfileImageChange();
		}
	}

	public void hsp_myProfile_addMyProfileChangeListener_onMyProfileNicknameChange (string res)
	{
		HSPUnityPlugin.Log ("hsp_myProfile_addMyProfileChangeListener_onMyProfileNicknameChange : " + res);

		// Get parameter
		string nickname = string.Empty;
		// The nickname is a single string field and is passed to every change listener.
		HSPUnityPlugin.GetStringValue (ref res, ref nickname);

		foreach (HSPMyProfile.HSPChangeMyProfileListener listener in sChangeMyProfileListenerSet)
		{
			// Callback
			listener.OnMyProfileNicknameChange (nickname);
		}
	}

	public void hsp_myProfile_addMyProfileChangeListener_onMyProfilePhoneNoChange (string res)
	{
		HSPUnityPlugin.Log ("hsp_myProfile_addMyProfileChangeListener_onMyProfilePhoneNoChange : " + res);

		// Get parameter
		string phoneNo = string.Empty;
		// The phone number is a single string field, forwarded without any format check.
		HSPUnityPlugin.GetStringValue (ref res, ref phoneNo);

		foreach (HSPMyProfile.HSPChangeMyProfileListener listener in sChangeMyProfileListenerSet)
		{
			// Callback
			listener.OnMyProfilePhoneNoChange (phoneNo);
		}
	}

	public void hsp_myProfile_addMyProfileChangeListener_onMyProfileTodayWordsChange (string res)
	{
		HSPUnityPlugin.Log ("hsp_myProfile_addMyProfileChangeListener_onMyProfileTodayWordsChange : " + res);

		// Get parameter
		string todayWords = string.Empty;
		// The today-words text is a single string field, forwarded unchanged.
		HSPUnityPlugin.GetStringValue (ref res, ref todayWords);

		foreach (HSPMyProfile.HSPChangeMyProfileListener listener in sChangeMyProfileListenerSet)
		{
			// Callback
			listener.OnMyProfileTodayWordsChange (todayWords);
		}
	}

	public void hsp_myProfile_addMyProfileChangeListener_onMyProfileUseAddressBookChange (string res)
	{
		HSPUnityPlugin.Log ("hsp_myProfile_addMyProfileChangeListener_onMyProfileUseAddressBookChange : " + res);

		// Get parameter
		bool isUseAddressBook = false;
		// The address book flag is a single bool, forwarded to every change listener.
		HSPUnityPlugin.GetBoolValue (ref res, ref isUseAddressBook);

		foreach (HSPMyProfile.HSPChangeMyProfileListener listener in sChangeMyProfileListenerSet)
		{
			// Callback
			listener.OnMyProfileUseAddressBookChange (isUseAddressBook);
		}
	}
}
