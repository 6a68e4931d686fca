/*
 * Wraps one native game-mail record by integer handle and adds static calls to page through mail,
 * count new mail and send mail. Instance getters read fields through the handle, with the two date
 * getters parsing 14-digit yyyyMMddHHmmss text. RemoveGameMail and ModifyGameMail act on the mail
 * behind this wrapper by passing its handle to the native call. Every request method stores its
 * optional callback in sHandlerMap under a fresh handler number before the native call, and the
 * finalizer adds the handle to sReleaseObjectList.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class HSPGameMail
{
	/// <summary>
	/// The enum is sent as its int value, so with default numbering OUTGOING is 0 and INCOMING is
	/// 1. Reordering the members changes what the native side receives.
	/// </summary>
	public enum HSPGameMailBoxType {
		HSP_GAMEMAIL_BOX_OUTGOING,
		HSP_GAMEMAIL_BOX_INCOMING
	}
	
	//-------------------------------------------------------------------
	
	#region Internal(Field, Constructor)
	
	int	mGameMailNum;
	
	public HSPGameMail (int gameMailNum)
	{
		HSPUnityPlugin.Log("[HSPGameMail] HSPGameMail : " + gameMailNum);
		mGameMailNum = gameMailNum;
	}
	
	#endregion
	
	#region Destructor
	
	~HSPGameMail()
	{
		HSPUnityPlugin.Log("[HSPGameMail] ~HSPGameMail : " + mGameMailNum);
		HSPUnityPluginController.sReleaseObjectList.Add(mGameMailNum);
	}
	
	#endregion
	
	//-------------------------------------------------------------------
	
	#region Interfaces
	
	public override string ToString ()
	{
		HSPUnityPlugin.Log("[HSPGameMail] ToString");
		return HSPUnityPluginController.hsp_gameMail_toString(mGameMailNum);
	}
	
	public long GetMailNo ()
	{
		HSPUnityPlugin.Log("[HSPGameMail] GetMailNo");
		return HSPUnityPluginController.hsp_gameMail_getMailNo(mGameMailNum);
	}
	
	public long GetSenderMemberNo ()
	{
		HSPUnityPlugin.Log("[HSPGameMail] GetSenderMemberNo");
		return HSPUnityPluginController.hsp_gameMail_getSenderMemberNo(mGameMailNum);
	}
	
	public long GetReceiverMemberNo ()
	{
		HSPUnityPlugin.Log("[HSPGameMail] GetReceiverMemberNo");
		return HSPUnityPluginController.hsp_gameMail_getReceiverMemberNo(mGameMailNum);
	}
	
	public bool IsSenderAdmin ()
	{
		HSPUnityPlugin.Log("[HSPGameMail] IsSenderAdmin");
		return HSPUnityPluginController.hsp_gameMail_isSenderAdmin(mGameMailNum);
	}
	
	public bool IsReceiverAdmin ()
	{
		HSPUnityPlugin.Log("[HSPGameMail] IsReceiverAdmin");
		return HSPUnityPluginController.hsp_gameMail_isReceiverAdmin(mGameMailNum);
	}
	
	public int GetContentType ()
	{
		HSPUnityPlugin.Log("[HSPGameMail] GetContentType");
		return HSPUnityPluginController.hsp_gameMail_getContentType(mGameMailNum);
	}
	
	public string GetContent ()
	{
		HSPUnityPlugin.Log("[HSPGameMail] GetContent");
		return HSPUnityPluginController.hsp_gameMail_getContent(mGameMailNum);
	}
	
	public DateTime GetSentDate ()
	{
		HSPUnityPlugin.Log("[HSPGameMail] GetSentDate");
		// Parsed with the invariant culture. Text not in exactly that 14-digit layout makes
		// ParseExact throw instead of returning the default value set just before.
		string dateString = HSPUnityPluginController.hsp_gameMail_getSentDate(mGameMailNum);
		DateTime ret = default(DateTime);
		ret = DateTime.ParseExact(dateString, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
		return ret;
	}
	
	public DateTime GetReceivedDate ()
	{
		HSPUnityPlugin.Log("[HSPGameMail] GetReceivedDate");
		// Parsed the same way as GetSentDate, with the same exceptions on malformed text.
		string dateString = HSPUnityPluginController.hsp_gameMail_getReceivedDate(mGameMailNum);
		DateTime ret = default(DateTime);
		ret = DateTime.ParseExact(dateString, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
		return ret;
	}
	
	public string GetReserved()
	{
		HSPUnityPlugin.Log("[HSPGameMail] GetReserved");
		return HSPUnityPluginController.hsp_gameMail_getReserved(mGameMailNum);
	}
	
	public interface HSPLoadGameMailsForPageCB {
		void OnGameMailsLoad(List<HSPGameMail> mails, int totalCount, HSPResult result);	
	}
	
	/// <summary>
	/// baseDate is sent in the same yyyyMMddHHmmss format the getters parse, e.g. 2024-01-31
	/// 08:05:00 -&gt; "20240131080500", using the Gregorian calendar. updateReadTime is
	/// passed through to the native side.
	/// </summary>
	public static void LoadGameMails (int contentType, HSPGameMailBoxType targetMailBox, DateTime baseDate, int pageNo, int pageSize, bool updateReadTime, HSPLoadGameMailsForPageCB callback) 
	{
		HSPUnityPlugin.Log("[HSPGameMail] LoadGameMails");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		// targetMailBox is sent as its int value, 0 or 1; pageNo, pageSize and contentType pass
		// through unchecked.
		HSPUnityPluginController.hsp_gameMail_loadGameMails(contentType, (int)targetMailBox, baseDate.ToString("yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture), pageNo, pageSize, updateReadTime, handlerNum);
	}
	
	public interface HSPQueryNewGameMailCountCB {
		void OnGameMailCountReceive(int count, HSPResult result);	
	}
	
	public static void QueryNewGameMailCount (int contentType, HSPQueryNewGameMailCountCB callback)
	{
		HSPUnityPlugin.Log("[HSPGameMail] QueryNewGameMailCount");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_gameMail_queryNewGameMailCount(contentType, handlerNum);
	}
	
	public interface HSPSendGameMailCB {
		void OnGameMailSend(HSPGameMail sentMail,HSPResult result);
	}
	
	/// <summary>
	/// A static call with the receiver given by member number. The callback receives an HSPGameMail
	/// as well as the result.
	/// </summary>
	public static void SendGameMail (long receiverMemberNo, int contentType, string content, HSPSendGameMailCB callback)
	{
		HSPUnityPlugin.Log("[HSPGameMail] SendGameMail");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_gameMail_sendGameMail(receiverMemberNo, contentType, content, handlerNum);
	}
	
	public interface HSPRemoveGameMailCB {
		void OnGameMailRemove(HSPResult result);
	}
	
	/// <summary>
	/// Instance method: the mail acted on is the one behind this wrapper's handle, sent together
	/// with the mailbox's int value.
	/// </summary>
	public void RemoveGameMail (HSPGameMailBoxType targetMailBox, HSPRemoveGameMailCB callback)
	{
		HSPUnityPlugin.Log("[HSPGameMail] RemoveGameMail");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_gameMail_removeGameMail(mGameMailNum, (int)targetMailBox, handlerNum);
	}

	public interface HSPModifyGameMailCB {
		void OnGameMailModify(HSPResult result);
	}
	
	/// <summary>
	/// Also bound to this wrapper's handle. The getters always re-read from the native side, so
	/// there is no local copy here to update.
	/// </summary>
	public void ModifyGameMail (int contentType, string content, HSPModifyGameMailCB callback)
	{
		HSPUnityPlugin.Log("[HSPGameMail] ModifyGameMail");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_gameMail_modifyGameMail(mGameMailNum, contentType, content, handlerNum);
	}

	#endregion
}
