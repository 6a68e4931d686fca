/*
 * Exposes Facebook actions as static calls that forward to native functions on
 * HSPUnityPluginController and answer through the callback interfaces declared at the top. Each
 * request takes a fresh number from getHandlerNum and passes that same number to its native
 * function. When a callback is given, it is also stored in sHandlerMap under that number, so the
 * number is what ties a request to the callback that answers it. A null callback still uses up a
 * number and still sends the request. GetOAuthInfo is the one synchronous call, and it returns a
 * wrapper around a native handle number.
 */
using UnityEngine;
using System.Collections.Generic;

public class HSPFacebook
{
	#region Callbacks

	/// <summary>
	/// Each interface here is taken by exactly one request method below. The Upload and Feed
	/// variants are separate types even where their method signatures match, so a handler object
	/// shows which request it serves.
	/// </summary>
	public interface HSPFacebookLoginCB {
		void OnLogin(HSPResult result);
	}

	public interface HSPFacebookLogoutCB {
		void OnLogout(HSPResult result);
	}

	public interface HSPFacebookVerifyAuthenticationCB {
		void OnAuthenticationVerify(HSPResult result);
	}

	public interface HSPFacebookFeedCB {
		void OnFeed(HSPResult result);
	}

	public interface HSPFacebookUploadImageCB {
		void OnImageUpload(HSPResult result);
	}

	public interface HSPFacebookUploadScreenShotCB {
		void OnImageUpload(HSPResult result);
	}

	public interface HSPFacebookFeedByUICB {
		void OnFeed(HSPResult result);
	}

	public interface HSPFacebookUploadScreenShotByUICB {
		void OnImageUpload(HSPResult result);
	}

	public interface HSPFacebookUploadImageByUICB {
		void OnImageUpload(HSPResult result);
	}

	/// <summary>
	/// Unlike the others, this reply carries data besides the HSPResult: the requested name.
	/// </summary>
	public interface HSPFacebookRequestUserNameCB {
		void OnUserNameReceive(string name, HSPResult result);
	}

	public interface HSPFacebookQueryHSPMemberNosCB {
		void OnHSPMemberNosReceive (List<HSPFacebookProfile> fbFriendList, HSPResult result);
	}

	public interface HSPFacebookSendAppRequestCB {
		void OnAppRequestSend (HSPResult result);
	}

	#endregion
	
	#region Interfaces

	/// <summary>
	/// force is logged and passed to the native login unchanged; this wrapper gives it no meaning
	/// of its own.
	/// </summary>
	public static void Login(bool force, HSPFacebookLoginCB callback) {
		HSPUnityPlugin.Log("[HSPFacebook] Login force[" + force + "]");
		// The number is taken before registration and the native call, and the same value is used
		// for both, since it is the only identifier the native function receives for this request.
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		// With a null callback nothing is stored, but the number is still consumed and the native
		// call still happens.
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_facebook_login(force, handlerNum);
	}

	public static void Logout(HSPFacebookLogoutCB callback) {
		HSPUnityPlugin.Log("[HSPFacebook] Logout");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_facebook_logout(handlerNum);
	}

	public static void VerifyAuthentication(HSPFacebookVerifyAuthenticationCB callback) {
		HSPUnityPlugin.Log("[HSPFacebook] VerifyAuthentication");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_facebook_verifyAuthentication(handlerNum);
	}
	
	/// <summary>
	/// The six string arguments are forwarded unchanged and in this order. Nothing here checks
	/// them, so null or empty values reach the native call as they are.
	/// </summary>
	public static void Feed(bool doAuthentication, string message, string imageURL, string name, string link, string captionLink, string descriptionLink, HSPFacebookFeedCB callback) {
		HSPUnityPlugin.Log("[HSPFacebook] Feed doAuthentication["+doAuthentication+"] message["+message+"] imageURL["+imageURL+"] name["+name+"] link["+link+"] captionLink["+captionLink+"] descriptionLink["+descriptionLink+"]");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_facebook_feed(doAuthentication, message, imageURL, name, link, captionLink, descriptionLink, handlerNum);
	}
	
	/// <summary>
	/// Posts an image file the caller already has. imagePath goes to the native side as given,
	/// unlike UploadScreenShot, which passes no path.
	/// </summary>
	public static void UploadImage(bool doAuthentication, string message, string imagePath, HSPFacebookUploadImageCB callback) {
		HSPUnityPlugin.Log("[HSPFacebook] UploadImage doAuthentication["+doAuthentication+"] message["+message+"] imagePath["+imagePath+"]");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_facebook_uploadImagePath(doAuthentication, message, imagePath, handlerNum);
	}

	public static void UploadScreenShot(bool doAuthentication, string message, HSPFacebookUploadScreenShotCB callback) {
		// The screenshot is requested before logging and registration. The native call that
		// follows gets only doAuthentication, message and the handler number, not this file name.
		Application.CaptureScreenshot("facebookScreenShot.png");
		HSPUnityPlugin.Log("[HSPFacebook] UploadScreenShot doAuthentication["+doAuthentication+"] message["+message+"]");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_facebook_uploadScreenShot(doAuthentication, message, handlerNum);
	}

	/// <summary>
	/// Takes the same arguments as Feed, but sends them to hsp_facebook_feedByUI and answers
	/// through HSPFacebookFeedByUICB, so a handler written for Feed does not fit here.
	/// </summary>
	public static void FeedByUI(bool doAuthentication, string message, string imageURL, string name, string link, string captionLink, string descriptionLink, HSPFacebookFeedByUICB callback) {
		HSPUnityPlugin.Log("[HSPFacebook] FeedByUI doAuthentication["+doAuthentication+"] message["+message+"] imageURL["+imageURL+"] name["+name+"] link["+link+"] captionLink["+captionLink+"] descriptionLink["+descriptionLink+"]");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_facebook_feedByUI(doAuthentication, message, imageURL, name, link, captionLink, descriptionLink, handlerNum);
	}
	
	public static void UploadScreenShotByUI(bool doAuthentication, string message, HSPFacebookUploadScreenShotByUICB callback) {
		// Uses the same fixed file name as UploadScreenShot.
		Application.CaptureScreenshot("facebookScreenShot.png");
		HSPUnityPlugin.Log("[HSPFacebook] UploadScreenShotByUI["+doAuthentication+"] message["+message+"]");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_facebook_uploadScreenShotByUI(doAuthentication, message, handlerNum);
	}

	public static void UploadImageByUI(bool doAuthentication, string message, string imagePath, HSPFacebookUploadImageByUICB callback) {
		HSPUnityPlugin.Log("[HSPFacebook] UploadImageByUI["+doAuthentication+"] message["+message+"] imagePath["+imagePath+"]");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_facebook_uploadImagePathByUI(doAuthentication, message, imagePath, handlerNum);
	}

	/// <summary>
	/// idCode goes to the native call unchanged; the name comes back through OnUserNameReceive
	/// together with the result.
	/// </summary>
	public static void RequestUserName(string idCode, HSPFacebookRequestUserNameCB callback) {
		HSPUnityPlugin.Log("[HSPFacebook] RequestUserName idCode["+idCode+"]");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_facebook_requestUserName(idCode, handlerNum);
	}

	public static void QueryHSPMemberNos (List<string> fbIds, HSPFacebookQueryHSPMemberNosCB callback) 
	{
		HSPUnityPlugin.Log("[HSPFacebook] QueryHSPMemberNos");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		
		// The list is copied into a plain array in enumeration order, so ["a", "b"] becomes {"a",
		// "b"}. An empty list gives a zero-length array, and a null list throws here after the
		// callback has already been stored.
		string[] fbIdArray = new string[fbIds.Count];
		
		int i = 0;
		foreach(string fbId in fbIds)
		{
			fbIdArray[i] = fbId;
			i++;
		}

		HSPUnityPluginController.hsp_facebook_queryHSPMemberNos(fbIdArray, handlerNum);
	}

	public static void SendAppRequest (List<string> fbIds, string message, HSPFacebookSendAppRequestCB callback)
	{
		HSPUnityPlugin.Log("[HSPFacebook] SendAppRequest");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		
		// Copied the same way as in QueryHSPMemberNos; message travels separately, next to the id
		// array.
		string[] fbIdArray = new string[fbIds.Count];
		
		int i = 0;
		foreach(string fbId in fbIds)
		{
			fbIdArray[i] = fbId;
			i++;
		}
		
		HSPUnityPluginController.hsp_facebook_sendAppRequest(fbIdArray, message, handlerNum);
	}

	public static HSPOAuth20 GetOAuthInfo() {
		HSPUnityPlugin.Log("[HSPFacebook] GetOAuthInfo");
		// The native side returns a handle number rather than an object. -1 is the only value
		// turned into null; any other number, including 0, is wrapped in a new HSPOAuth20.
		int oAuth20Num = HSPUnityPluginController.hsp_facebook_getOAuthInfo();
		if (oAuth20Num == -1) {
			return null;
		}
		return new HSPOAuth20(oAuth20Num);
	}

	#endregion
}
