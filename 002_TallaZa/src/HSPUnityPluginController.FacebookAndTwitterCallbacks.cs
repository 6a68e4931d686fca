/*
 * Turns each result message from the native plugin layer, delivered as one string, into a call on
 * a callback object the game registered. Most handlers read a handler number first and look it up
 * in the shared static sHandlerMap, which request methods such as HSPUtil.CheckCheating fill
 * before calling native code. Only when the stored object is the expected callback interface do
 * they decode the rest of the payload, in a fixed field order: data fields (lists and maps as a
 * count followed by that many items), then usually an integer wrapped in an HSPResult. The three
 * UI-launcher handlers instead notify every listener in sUiEventListnerSet and ignore the payload.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public partial class HSPUnityPluginController : MonoBehaviour
{
	/// <summary>
	/// Handles the hsp social query HSPM ember nos on HSPM ember nos receive.
	/// </summary>
	public void hsp_social_queryHSPMemberNos_onHSPMemberNosReceive(string res) {
		// The raw payload is logged before any parsing, so a malformed message still appears in
		// the log even if decoding stops partway.
		HSPUnityPlugin.Log ("hsp_social_queryHSPMemberNos_onHSPMemberNosReceive : " + res);

		// The handler number is the first field of the payload; it is the key under which the
		// matching request stored its callback.
		int handlerNum = -1;
		// GetIntValue takes res by ref, so each Get...Value call consumes the next field and later
		// calls see only what is left; the reads in this handler must keep the order in which the
		// native side wrote the fields.
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);

		// The key is the number the request method got from getHandlerNum; the request methods
		// shown add an entry only when their callback argument is not null.
		object callback = HSPUnityPluginController.sHandlerMap[handlerNum];
		// The type test stops a number registered for a different callback kind from being decoded
		// with the wrong layout; when it fails, the rest of the payload is left unread and no
		// callback runs.
		if (callback != null && callback is HSPSocial.HSPQueryHSPMemberNosCB) {
			int hspMemberNoMapLength = 0;
			// The map arrives as a count followed by that many pairs, each a string key and then a
			// long value.
			HSPUnityPlugin.GetIntValue(ref res, ref hspMemberNoMapLength);
			Dictionary<string, long> hspMemberNoMap = new Dictionary<string, long>();
			for(int i = 0; i < hspMemberNoMapLength; ++i) {
				string key = string.Empty;
				long hspMemberNoObject = 0;
				HSPUnityPlugin.GetStringValue(ref res, ref key);
				HSPUnityPlugin.GetLongValue(ref res, ref hspMemberNoObject);
				// Dictionary.Add throws ArgumentException on a repeated key, so a payload that
				// repeats a key ends the handler before the callback runs. With a count of 0 the
				// loop is skipped, the map stays empty, and the result field is read next.
				hspMemberNoMap.Add(key, hspMemberNoObject);
			}

			int resultResult = 0;
			// The result code comes after all map pairs, so it is only reachable once the whole
			// map has been consumed.
			HSPUnityPlugin.GetIntValue(ref res, ref resultResult);
			HSPResult result = new HSPResult(resultResult);
			
			(callback as HSPSocial.HSPQueryHSPMemberNosCB).onHSPMemberNosReceive(hspMemberNoMap, result);
		}
	}

	/// <summary>
	/// Handles the hsp social query idp ids on oauth I ds receive.
	/// </summary>
	public void hsp_social_queryIdpIds_onOauthIDsReceive(string res) {
		HSPUnityPlugin.Log ("hsp_social_queryIdpIds_onOauthIDsReceive : " + res);

		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);

		object callback = HSPUnityPluginController.sHandlerMap[handlerNum];
		// Same layout as the member-number handler, but the expected callback type differs.
		if (callback != null && callback is HSPSocial.HSPQueryIdpIdsCB) {
			int idpIdMapLength = 0;
			// Each pair here is read as a long key first and then a string value, the reverse of
			// the member-number map.
			HSPUnityPlugin.GetIntValue(ref res, ref idpIdMapLength);
			Dictionary<long, string> idpIdMap = new Dictionary<long, string>();
			for(int i = 0; i < idpIdMapLength; ++i) {
				long key = 0;
				string idpIdObject = string.Empty;
				HSPUnityPlugin.GetLongValue(ref res, ref key);
				HSPUnityPlugin.GetStringValue(ref res, ref idpIdObject);
				// A repeated long key throws from Dictionary.Add and the callback is not called.
				idpIdMap.Add(key, idpIdObject);
			}

			int resultResult = 0;
			HSPUnityPlugin.GetIntValue(ref res, ref resultResult);
			HSPResult result = new HSPResult(resultResult);
			
			(callback as HSPSocial.HSPQueryIdpIdsCB).onOauthIDsReceive(idpIdMap, result);
		}
	}

	/// <summary>
	/// Handles the hsp ui launcher ui event listener on show.
	/// </summary>
	public void hsp_uiLauncher_uiEventListener_onShow(string res) {
		HSPUnityPlugin.Log ("hsp_uiLauncher_uiEventListener_onShow : " + res);

		// These events carry no handler number; every listener in the shared static set is
		// notified, and res is only logged.
		foreach(HSPUiLauncher.HSPUiEventListener uiEventListner in HSPUnityPluginController.sUiEventListnerSet) {
			uiEventListner.OnShow();
		}
	}

	/// <summary>
	/// Handles the hsp ui launcher ui event listener on hide.
	/// </summary>
	public void hsp_uiLauncher_uiEventListener_onHide(string res) {
		HSPUnityPlugin.Log ("hsp_uiLauncher_uiEventListener_onHide : " + res);

		// Same broadcast as OnShow, calling OnHide on every registered listener.
		foreach(HSPUiLauncher.HSPUiEventListener uiEventListner in HSPUnityPluginController.sUiEventListnerSet) {
			uiEventListner.OnHide();
		}
	}

	/// <summary>
	/// Handles the hsp ui launcher ui event listener on close.
	/// </summary>
	public void hsp_uiLauncher_uiEventListener_onClose(string res) {
		HSPUnityPlugin.Log ("hsp_uiLauncher_uiEventListener_onClose : " + res);

		// Same broadcast again, calling OnClose.
		foreach(HSPUiLauncher.HSPUiEventListener uiEventListner in HSPUnityPluginController.sUiEventListnerSet) {
			uiEventListner.OnClose();
		}
	}


	/// <summary>
	/// Handles the hsp facebook login on login.
	/// </summary>
	public void hsp_facebook_login_onLogin(string res) {
		HSPUnityPlugin.Log ("hsp_facebook_login_onLogin : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		// The payload here is only the handler number and a result code; the same two-field layout
		// recurs in most Facebook and Twitter handlers below.
		object callback = HSPUnityPluginController.sHandlerMap [handlerNum];
		if (callback != null && callback is HSPFacebook.HSPFacebookLoginCB) {
			int resultResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref resultResult);
			// HSPResult is built straight from the raw integer; any meaning of the code is left to
			// HSPResult.
			HSPResult result = new HSPResult (resultResult);
			
			(callback as HSPFacebook.HSPFacebookLoginCB).OnLogin (result);
		}
	}

	/// <summary>
	/// Handles the hsp facebook logout on logout.
	/// </summary>
	public void hsp_facebook_logout_onLogout(string res) {
		HSPUnityPlugin.Log ("hsp_facebook_logout_onLogout : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		object callback = HSPUnityPluginController.sHandlerMap [handlerNum];
		// Two-field layout: handler number, then result code.
		if (callback != null && callback is HSPFacebook.HSPFacebookLogoutCB) {
			int resultResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref resultResult);
			HSPResult result = new HSPResult (resultResult);
			
			(callback as HSPFacebook.HSPFacebookLogoutCB).OnLogout (result);
		}
	}

	/// <summary>
	/// Handles the hsp facebook verify authentication on authentication verify.
	/// </summary>
	public void hsp_facebook_verifyAuthentication_onAuthenticationVerify(string res) {
		HSPUnityPlugin.Log ("hsp_facebook_verifyAuthentication_onAuthenticationVerify : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		object callback = HSPUnityPluginController.sHandlerMap [handlerNum];
		// Two-field layout: handler number, then result code.
		if (callback != null && callback is HSPFacebook.HSPFacebookVerifyAuthenticationCB) {
			int resultResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref resultResult);
			HSPResult result = new HSPResult (resultResult);
			
			(callback as HSPFacebook.HSPFacebookVerifyAuthenticationCB).OnAuthenticationVerify (result);
		}
	}

	/// <summary>
	/// Handles the hsp facebook feed on feed.
	/// </summary>
	public void hsp_facebook_feed_onFeed(string res) {
		HSPUnityPlugin.Log ("hsp_facebook_feed_onFeed : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		object callback = HSPUnityPluginController.sHandlerMap [handlerNum];
		// Two-field layout: handler number, then result code.
		if (callback != null && callback is HSPFacebook.HSPFacebookFeedCB) {
			int resultResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref resultResult);
			HSPResult result = new HSPResult (resultResult);
			
			(callback as HSPFacebook.HSPFacebookFeedCB).OnFeed (result);
		}
	}

	/// <summary>
	/// Handles the hsp facebook upload screen shot on image upload.
	/// </summary>
	public void hsp_facebook_uploadScreenShot_onImageUpload(string res) {
		HSPUnityPlugin.Log ("hsp_facebook_uploadScreenShot_onImageUpload : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		object callback = HSPUnityPluginController.sHandlerMap [handlerNum];
		// Two-field layout: handler number, then result code.
		if (callback != null && callback is HSPFacebook.HSPFacebookUploadScreenShotCB) {
			int resultResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref resultResult);
			HSPResult result = new HSPResult (resultResult);
			
			(callback as HSPFacebook.HSPFacebookUploadScreenShotCB).OnImageUpload (result);
		}
	}

	/// <summary>
	/// Handles the hsp facebook upload image path on image upload.
	/// </summary>
	public void hsp_facebook_uploadImagePath_onImageUpload(string res) {
		HSPUnityPlugin.Log ("hsp_facebook_uploadImagePath_onImageUpload : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		object callback = HSPUnityPluginController.sHandlerMap [handlerNum];
		// The callback type expected here is HSPFacebookUploadImageCB, so a request must register
		// that interface under this number for the result to be delivered.
		if (callback != null && callback is HSPFacebook.HSPFacebookUploadImageCB) {
			int resultResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref resultResult);
			HSPResult result = new HSPResult (resultResult);
			
			(callback as HSPFacebook.HSPFacebookUploadImageCB).OnImageUpload (result);
		}
	}

	/// <summary>
	/// Handles the hsp facebook feed by UI on feed.
	/// </summary>
	public void hsp_facebook_feedByUI_onFeed(string res) {
		HSPUnityPlugin.Log ("hsp_facebook_feedByUI_onFeed : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		object callback = HSPUnityPluginController.sHandlerMap [handlerNum];
		// Two-field layout: handler number, then result code.
		if (callback != null && callback is HSPFacebook.HSPFacebookFeedByUICB) {
			int resultResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref resultResult);
			HSPResult result = new HSPResult (resultResult);
			
			(callback as HSPFacebook.HSPFacebookFeedByUICB).OnFeed (result);
		}
	}

	/// <summary>
	/// Handles the hsp facebook upload sreen shot by UI on image upload.
	/// </summary>
	public void hsp_facebook_uploadSreenShotByUI_onImageUpload(string res) {
		HSPUnityPlugin.Log ("hsp_facebook_uploadSreenShotByUI_onImageUpload : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		object callback = HSPUnityPluginController.sHandlerMap [handlerNum];
		// Two-field layout, with HSPFacebookUploadScreenShotByUICB as the required callback type.
		if (callback != null && callback is HSPFacebook.HSPFacebookUploadScreenShotByUICB) {
			int resultResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref resultResult);
			HSPResult result = new HSPResult (resultResult);
			
			(callback as HSPFacebook.HSPFacebookUploadScreenShotByUICB).OnImageUpload (result);
		}
	}

	/// <summary>
	/// Handles the hsp facebook upload image path by UI on image upload.
	/// </summary>
	public void hsp_facebook_uploadImagePathByUI_onImageUpload(string res) {
		HSPUnityPlugin.Log ("hsp_facebook_uploadImagePathByUI_onImageUpload : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		object callback = HSPUnityPluginController.sHandlerMap [handlerNum];
		// Two-field layout, with HSPFacebookUploadImageByUICB as the required callback type.
		if (callback != null && callback is HSPFacebook.HSPFacebookUploadImageByUICB) {
			int resultResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref resultResult);
			HSPResult result = new HSPResult (resultResult);
			
			(callback as HSPFacebook.HSPFacebookUploadImageByUICB).OnImageUpload (result);
		}
	}

	/// <summary>
	/// Handles the hsp facebook request name of the user.
	/// </summary>
	public void hsp_facebook_requestUserName_onUserNameReceive(string res) {
		HSPUnityPlugin.Log ("hsp_facebook_requestUserName_onUserNameReceive : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		object callback = HSPUnityPluginController.sHandlerMap [handlerNum];
		if (callback != null && callback is HSPFacebook.HSPFacebookRequestUserNameCB) {
			string userName = string.Empty;
			// The user name field sits between the handler number and the result code, so it has
			// to be read before the result.
			HSPUnityPlugin.GetStringValue (ref res, ref userName);
			
			int resultResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref resultResult);
			HSPResult result = new HSPResult (resultResult);
			
			(callback as HSPFacebook.HSPFacebookRequestUserNameCB).OnUserNameReceive (userName, result);
		}
	}

	/// <summary>
	/// Handles the hsp facebook query HSPM ember nos on HSPM ember nos receive.
	/// </summary>
	public void hsp_facebook_queryHSPMemberNos_onHSPMemberNosReceive(string res) {
		HSPUnityPlugin.Log ("hsp_facebook_queryHSPMemberNos_onHSPMemberNosReceive : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		object callback = HSPUnityPluginController.sHandlerMap [handlerNum];
		if (callback != null && callback is HSPFacebook.HSPFacebookQueryHSPMemberNosCB) {
			// The profile list arrives as a count followed by one integer per profile.
			List<HSPFacebookProfile> hspFacebookProfileList = new List<HSPFacebookProfile>();
			int hspFacebookProfileListLength = 0;
			HSPUnityPlugin.GetIntValue(ref res, ref hspFacebookProfileListLength);
			for(int i = 0; i < hspFacebookProfileListLength; ++i) {
				int hspFacebookProfileResult = 0;
				HSPUnityPlugin.GetIntValue(ref res, ref hspFacebookProfileResult);
				// Each profile is built from one integer field; the list keeps the order of the
				// payload.
				HSPFacebookProfile hspFacebookProfileObject = new HSPFacebookProfile(hspFacebookProfileResult);
				hspFacebookProfileList.Add(hspFacebookProfileObject);
			}
			
			int resultResult = 0;
			// The result code is read only after all profile entries have been consumed.
			HSPUnityPlugin.GetIntValue(ref res, ref resultResult);
			HSPResult result = new HSPResult(resultResult);
			
			(callback as HSPFacebook.HSPFacebookQueryHSPMemberNosCB).OnHSPMemberNosReceive(hspFacebookProfileList, result);
		}
	}
	
	/// <summary>
	/// Handles the hsp facebook send app request on app request send.
	/// </summary>
	public void hsp_facebook_sendAppRequest_onAppRequestSend(string res) {
		HSPUnityPlugin.Log ("hsp_facebook_sendAppRequest_onAppRequestSend : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		object callback = HSPUnityPluginController.sHandlerMap [handlerNum];
		// Two-field layout: handler number, then result code.
		if (callback != null && callback is HSPFacebook.HSPFacebookSendAppRequestCB) {
			int resultResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref resultResult);
			HSPResult result = new HSPResult (resultResult);
			
			(callback as HSPFacebook.HSPFacebookSendAppRequestCB).OnAppRequestSend (result);
		}
	}


	/// <summary>
	/// Handles the hsp twitter login.
	/// </summary>
	public void hsp_twitter_login_onLogin(string res) {
		HSPUnityPlugin.Log ("hsp_twitter_login_onLogin : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		// Two-field layout: handler number, then result code.
		object callback = HSPUnityPluginController.sHandlerMap [handlerNum];
		if (callback != null && callback is HSPTwitter.HSPTwitterLoginCB) {
			int resultResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref resultResult);
			HSPResult result = new HSPResult (resultResult);
			
			(callback as HSPTwitter.HSPTwitterLoginCB).OnLogin (result);
		}
	}
	
	/// <summary>
	/// Handles the hsp twitter logout on logout.
	/// </summary>
	public void hsp_twitter_logout_onLogout(string res) {
		HSPUnityPlugin.Log ("hsp_twitter_logout_onLogout : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		// Two-field layout: handler number, then result code.
		object callback = HSPUnityPluginController.sHandlerMap [handlerNum];
		if (callback != null && callback is HSPTwitter.HSPTwitterLogoutCB) {
			int resultResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref resultResult);
			HSPResult result = new HSPResult (resultResult);
			
			(callback as HSPTwitter.HSPTwitterLogoutCB).OnLogout (result);
		}
	}
	
	/// <summary>
	/// Handles the hsp twitter verify authentication on authentication verify.
	/// </summary>
	public void hsp_twitter_verifyAuthentication_onAuthenticationVerify(string res) {
		HSPUnityPlugin.Log ("hsp_twitter_verifyAuthentication_onAuthenticationVerify : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		object callback = HSPUnityPluginController.sHandlerMap [handlerNum];
		// Two-field layout: handler number, then result code.
		if (callback != null && callback is HSPTwitter.HSPTwitterVerifyAuthenticationCB) {
			int resultResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref resultResult);
			HSPResult result = new HSPResult (resultResult);
			
			(callback as HSPTwitter.HSPTwitterVerifyAuthenticationCB).OnAuthenticationVerify (result);
		}
	}
	
	/// <summary>
	/// Handles the hsp twitter feed on feed.
	/// </summary>
	public void hsp_twitter_feed_onFeed(string res) {
		HSPUnityPlugin.Log ("hsp_twitter_feed_onFeed : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		object callback = HSPUnityPluginController.sHandlerMap [handlerNum];
		// Two-field layout: handler number, then result code.
		if (callback != null && callback is HSPTwitter.HSPTwitterFeedCB) {
			int resultResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref resultResult);
			HSPResult result = new HSPResult (resultResult);
			
			(callback as HSPTwitter.HSPTwitterFeedCB).OnFeed (result);
		}
	}
	
	/// <summary>
	/// Handles the hsp twitter feed screen shot on feed.
	/// </summary>
	public void hsp_twitter_feedScreenShot_onFeed(string res) {
		HSPUnityPlugin.Log ("hsp_twitter_feedScreenShot_onFeed : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		object callback = HSPUnityPluginController.sHandlerMap [handlerNum];
		// Two-field layout, with HSPTwitterFeedScreenShotCB as the required callback type.
		if (callback != null && callback is HSPTwitter.HSPTwitterFeedScreenShotCB) {
			int resultResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref resultResult);
			HSPResult result = new HSPResult (resultResult);
			
			(callback as HSPTwitter.HSPTwitterFeedScreenShotCB).OnFeed (result);
		}
	}
	
	/// <summary>
	/// Handles the hsp twitter feed image path on feed.
	/// </summary>
	public void hsp_twitter_feedImagePath_onFeed(string res) {
		HSPUnityPlugin.Log ("hsp_twitter_feedImagePath_onFeed : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		object callback = HSPUnityPluginController.sHandlerMap [handlerNum];
		// Two-field layout, with HSPTwitterFeedImageCB as the required callback type.
		if (callback != null && callback is HSPTwitter.HSPTwitterFeedImageCB) {
			int resultResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref resultResult);
			HSPResult result = new HSPResult (resultResult);
			
			(callback as HSPTwitter.HSPTwitterFeedImageCB).OnFeed (result);
		}
	}
	
	/// <summary>
	/// Handles the hsp twitter feed by UI on feed.
	/// </summary>
	public void hsp_twitter_feedByUI_onFeed(string res) {
		HSPUnityPlugin.Log ("hsp_twitter_feedByUI_onFeed : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		object callback = HSPUnityPluginController.sHandlerMap [handlerNum];
		// Two-field layout: handler number, then result code.
		if (callback != null && callback is HSPTwitter.HSPTwitterFeedByUICB) {
			int resultResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref resultResult);
			HSPResult result = new HSPResult (resultResult);
			
			(callback as HSPTwitter.HSPTwitterFeedByUICB).OnFeed (result);
		}
	}
	
	/// <summary>
	/// Handles the hsp twitter feed screen shot by UI on feed.
	/// </summary>
	public void hsp_twitter_feedScreenShotByUI_onFeed(string res) {
		HSPUnityPlugin.Log ("hsp_twitter_feedScreenShotByUI_onFeed : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		object callback = HSPUnityPluginController.sHandlerMap [handlerNum];
		// Two-field layout, with HSPTwitterFeedScreenShotByUICB as the required callback type.
		if (callback != null && callback is HSPTwitter.HSPTwitterFeedScreenShotByUICB) {
			int resultResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref resultResult);
			HSPResult result = new HSPResult (resultResult);
			
			(callback as HSPTwitter.HSPTwitterFeedScreenShotByUICB).OnFeed (result);
		}
	}
	
	/// <summary>
	/// Handles the hsp twitter feed image path by UI on feed.
	/// </summary>
	public void hsp_twitter_feedImagePathByUI_onFeed(string res) {
		HSPUnityPlugin.Log ("hsp_twitter_feedImagePathByUI_onFeed : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		object callback = HSPUnityPluginController.sHandlerMap [handlerNum];
		// Two-field layout, with HSPTwitterFeedImageByUICB as the required callback type.
		if (callback != null && callback is HSPTwitter.HSPTwitterFeedImageByUICB) {
			int resultResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref resultResult);
			HSPResult result = new HSPResult (resultResult);
			
			(callback as HSPTwitter.HSPTwitterFeedImageByUICB).OnFeed (result);
		}
	}
	
	/// <summary>
	/// Handles the hsp twitter request name of the user.
	/// </summary>
	public void hsp_twitter_requestUserName_onUserNameReceive(string res) {
		HSPUnityPlugin.Log ("hsp_twitter_requestUserName_onUserNameReceive : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		object callback = HSPUnityPluginController.sHandlerMap [handlerNum];
		if (callback != null && callback is HSPTwitter.HSPTwitterRequestUserNameCB) {
			string userName = string.Empty;
			// As with the Facebook variant, the user name string comes before the result code.
			HSPUnityPlugin.GetStringValue (ref res, ref userName);
			
			int resultResult = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref resultResult);
			HSPResult result = new HSPResult (resultResult);
			
			(callback as HSPTwitter.HSPTwitterRequestUserNameCB).OnUserNameReceive (userName, result);
		}
	}
	
	/// <summary>
	/// Handles the hsp twitter request friend list function.
	/// </summary>
	public void hsp_twitter_requestFriendList_onFriendListReceive(string res) {
		HSPUnityPlugin.Log ("hsp_twitter_requestFriendList_onFriendListReceive : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		object callback = HSPUnityPluginController.sHandlerMap [handlerNum];
		if (callback != null && callback is HSPTwitter.HSPTwitterRequestFriendListCB) {
			// The id list arrives as a count followed by that many long values; a list keeps
			// duplicates, unlike the dictionaries above.
			List<long> socialIdList = new List<long>();
			int socialIdListLength = 0;
			HSPUnityPlugin.GetIntValue(ref res, ref socialIdListLength);
			for(int i = 0; i < socialIdListLength; ++i) {
				long socialId = 0;
				HSPUnityPlugin.GetLongValue(ref res, ref socialId);
				socialIdList.Add(socialId);
			}
			
			int resultResult = 0;
			// The result code follows the last id.
			HSPUnityPlugin.GetIntValue(ref res, ref resultResult);
			HSPResult result = new HSPResult(resultResult);
			
			(callback as HSPTwitter.HSPTwitterRequestFriendListCB).OnFriendListReceive(socialIdList, result);
		}
	}
	
	/// <summary>
	/// Handles the hsp twitter request friend infos function.
	/// </summary>
	public void hsp_twitter_requestFriendInfos_onFriendInfosReceive(string res) {
		HSPUnityPlugin.Log ("hsp_twitter_requestFriendInfos_onFriendInfosReceive : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		object callback = HSPUnityPluginController.sHandlerMap [handlerNum];
		if (callback != null && callback is HSPTwitter.HSPTwitterRequestFriendInfosCB) {
			// The payload holds three length-prefixed lists in a fixed order (long ids, then two
			// string lists) before the result code. Example: counts 2, 1, 0 mean two longs, one
			// string, no strings, then the result.
			List<long> socialIdList = new List<long>();
			int socialIdListLength = 0;
			HSPUnityPlugin.GetIntValue(ref res, ref socialIdListLength);
			for(int i = 0; i < socialIdListLength; ++i) {
				long socialIdObject = 0;
				HSPUnityPlugin.GetLongValue(ref res, ref socialIdObject);
				socialIdList.Add(socialIdObject);
			}
			
			List<string> beIncludedFollowedUserNameList = new List<string>();
			int beIncludedFollowedUserNameListLength = 0;
			HSPUnityPlugin.GetIntValue(ref res, ref beIncludedFollowedUserNameListLength);
			for(int i = 0; i < beIncludedFollowedUserNameListLength; ++i) {
				// Each string starts as null instead of string.Empty; whatever GetStringValue
				// writes is added to the list.
				string beIncludedFollowedUserNameObject = null;
				HSPUnityPlugin.GetStringValue(ref res, ref beIncludedFollowedUserNameObject);
				beIncludedFollowedUserNameList.Add(beIncludedFollowedUserNameObject);
			}
			
			List<string> notBeIncludedFollowedUserNameList = new List<string>();
			int notBeIncludedFollowedUserNameListLength = 0;
			// The second string list's count is read only after the first list is fully consumed,
			// so changing the read order would misalign every later field.
			HSPUnityPlugin.GetIntValue(ref res, ref notBeIncludedFollowedUserNameListLength);
			for(int i = 0; i < notBeIncludedFollowedUserNameListLength; ++i) {
				string notBeIncludedFollowedUserName = null;
				HSPUnityPlugin.GetStringValue(ref res, ref notBeIncludedFollowedUserName);
				notBeIncludedFollowedUserNameList.Add(notBeIncludedFollowedUserName);
			}
			
			int resultResult = 0;
			// The result code is the last field, after all three lists.
			HSPUnityPlugin.GetIntValue(ref res, ref resultResult);
			HSPResult result = new HSPResult(resultResult);
			
			(callback as HSPTwitter.HSPTwitterRequestFriendInfosCB).OnFriendInfosReceive(socialIdList, beIncludedFollowedUserNameList, notBeIncludedFollowedUserNameList, result);
		}
	}


	/// <summary>
	/// Handles the hsp util check cheating on cheating check.
	/// </summary>
	public void hsp_util_checkCheating_onCheatingCheck(string res) {
		HSPUnityPlugin.Log ("hsp_util_checkCheating_onCheatingCheck : " + res);

		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);

		object callback = HSPUnityPluginController.sHandlerMap[handlerNum];
		if (callback != null && callback is HSPUtil.HSPCheckCheatingCB) {
			bool isCheated = false;
			// The boolean flag precedes the result code in this payload.
			HSPUnityPlugin.GetBoolValue(ref res, ref isCheated);

			int resultResult = 0;
			HSPUnityPlugin.GetIntValue(ref res, ref resultResult);
			HSPResult result = new HSPResult(resultResult);
			
			(callback as HSPUtil.HSPCheckCheatingCB).OnCheatingCheck(isCheated, result);
		}
	}

	/// <summary>
	/// Handles the hsp util check cracked device on cracked device check.
	/// </summary>
	public void hsp_util_checkCrackedDevice_onCrackedDeviceCheck(string res) {
		HSPUnityPlugin.Log ("hsp_util_checkCrackedDevice_onCrackedDeviceCheck : " + res);

		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);

		object callback = HSPUnityPluginController.sHandlerMap[handlerNum];
		if (callback != null && callback is HSPUtil.HSPCheckCrackedDeviceCB) {
			bool isCracked = false;
			// The boolean flag precedes the result code in this payload.
			HSPUnityPlugin.GetBoolValue(ref res, ref isCracked);

			int resultResult = 0;
			HSPUnityPlugin.GetIntValue(ref res, ref resultResult);
			HSPResult result = new HSPResult(resultResult);
			
			(callback as HSPUtil.HSPCheckCrackedDeviceCB).OnCrackedDeviceCheck(isCracked, result);
		}
	}

	/// <summary>
	/// Handles the hsp util alert view with age requirement on check result.
	/// </summary>
	public void hsp_util_alertViewWithAgeRequirement_onCheckResult(string res) {
		HSPUnityPlugin.Log ("hsp_util_alertViewWithAgeRequirement_onCheckResult : " + res);

		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);

		object callback = HSPUnityPluginController.sHandlerMap[handlerNum];
		// This payload has no result code: after the handler number it holds only the age
		// requirement value.
		if (callback != null && callback is HSPUtil.HSPAlertViewWithAgeRequirementCB) {
			int ageRequirementTypeNo = -1;
			// The integer is cast to HSPUtil.HSPAgeRequirement, whose members are numbered 0 to 3
			// in declaration order, so 2 becomes HSP_ADULT. A C# cast of a number outside that
			// range gives an unnamed enum value instead of throwing.
			HSPUnityPlugin.GetIntValue(ref res, ref ageRequirementTypeNo);

			(callback as HSPUtil.HSPAlertViewWithAgeRequirementCB).OnCheckResult((HSPUtil.HSPAgeRequirement)ageRequirementTypeNo);
		}
	}



	/// <summary>
	/// Handles the hsp web client on result.
	/// </summary>
	public void hsp_webClient_process_onResult(string res) {
		HSPUnityPlugin.Log ("hsp_webClient_process_onResult : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		object callback = HSPUnityPluginController.sHandlerMap[handlerNum];
		if (callback != null && callback is HSPWebClient.HSPWebClientCB) {
			string javaScript = string.Empty;
			// The script string comes before the result code and is passed to the callback exactly
			// as read.
			HSPUnityPlugin.GetStringValue(ref res, ref javaScript);
			
			int resultResult = 0;
			HSPUnityPlugin.GetIntValue(ref res, ref resultResult);
			HSPResult result = new HSPResult(resultResult);
			
			(callback as HSPWebClient.HSPWebClientCB).OnResult(javaScript, result);
		}
	}



	/// <summary>
	/// Handles the hsp member data storage load member data on member data load.
	/// </summary>
	public void hsp_memberDataStorage_loadMemberData_onMemberDataLoad(string res) {
		HSPUnityPlugin.Log ("hsp_memberDataStorage_loadMemberData_onMemberDataLoad : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		object callback = HSPUnityPluginController.sHandlerMap[handlerNum];
		// The loaded data arrives as a count followed by that many pairs of key string and JSON
		// string.
		if (callback != null && callback is HSPMemberDataStorage.HSPLoadMemberDataCB) {
			int jsonObjectsLength = 0;
			HSPUnityPlugin.GetIntValue(ref res, ref jsonObjectsLength);
			Dictionary<string, string> jsonObjects = new Dictionary<string, string>();
			for(int i = 0; i < jsonObjectsLength; ++i) {
				string key = string.Empty;
				string jsonObject = string.Empty;
				HSPUnityPlugin.GetStringValue(ref res, ref key);
				HSPUnityPlugin.GetStringValue(ref res, ref jsonObject);
				// A repeated key throws from Dictionary.Add, and the callback is not called.
				jsonObjects.Add(key, jsonObject);
			}
			
			int resultResult = 0;
			HSPUnityPlugin.GetIntValue(ref res, ref resultResult);
			HSPResult result = new HSPResult(resultResult);
			
			(callback as HSPMemberDataStorage.HSPLoadMemberDataCB).OnMemberDataLoad(jsonObjects, result);
		}
	}

	/// <summary>
	/// Handles the hsp member data storage save member data on member data save.
	/// </summary>
	public void hsp_memberDataStorage_saveMemberData_onMemberDataSave(string res) {
		HSPUnityPlugin.Log ("hsp_memberDataStorage_saveMemberData_onMemberDataSave : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		object callback = HSPUnityPluginController.sHandlerMap[handlerNum];
		// Two-field layout: handler number, then result code.
		if (callback != null && callback is HSPMemberDataStorage.HSPSaveMemberDataCB) {
			int resultResult = 0;
			HSPUnityPlugin.GetIntValue(ref res, ref resultResult);
			HSPResult result = new HSPResult(resultResult);
			
			(callback as HSPMemberDataStorage.HSPSaveMemberDataCB).OnMemberDataSave(result);
		}
	}

	/// <summary>
	/// Handles the hsp member data storage remove member data on member data remove.
	/// </summary>
	public void hsp_memberDataStorage_removeMemberData_onMemberDataRemove(string res) {
		HSPUnityPlugin.Log ("hsp_memberDataStorage_removeMemberData_onMemberDataRemove : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		object callback = HSPUnityPluginController.sHandlerMap[handlerNum];
		// Two-field layout: handler number, then result code.
		if (callback != null && callback is HSPMemberDataStorage.HSPRemoveMemberDataCB) {
			int resultResult = 0;
			HSPUnityPlugin.GetIntValue(ref res, ref resultResult);
			HSPResult result = new HSPResult(resultResult);
			
			(callback as HSPMemberDataStorage.HSPRemoveMemberDataCB).OnMemberDataRemove(result);
		}
	}

	/// <summary>
	/// Handles the hsp member data storage load member data from member no on member data load.
	/// </summary>
	public void hsp_memberDataStorage_loadMemberDataFromMemberNo_onMemberDataLoad(string res) {
		HSPUnityPlugin.Log ("hsp_memberDataStorage_loadMemberDataFromMemberNo_onMemberDataLoad : " + res);
		
		int handlerNum = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref handlerNum);
		
		object callback = HSPUnityPluginController.sHandlerMap[handlerNum];
		// This handler requires the same HSPLoadMemberDataCB type and reads the same layout as the
		// plain load handler, so one callback implementation serves both requests.
		if (callback != null && callback is HSPMemberDataStorage.HSPLoadMemberDataCB) {
			int jsonObjectsLength = 0;
			HSPUnityPlugin.GetIntValue(ref res, ref jsonObjectsLength);
			Dictionary<string, string> jsonObjects = new Dictionary<string, string>();
			for(int i = 0; i < jsonObjectsLength; ++i) {
				string key = string.Empty;
				string jsonObject = string.Empty;
				HSPUnityPlugin.GetStringValue(ref res, ref key);
				HSPUnityPlugin.GetStringValue(ref res, ref jsonObject);
				jsonObjects.Add(key, jsonObject);
			}
			
			int resultResult = 0;
			HSPUnityPlugin.GetIntValue(ref res, ref resultResult);
			HSPResult result = new HSPResult(resultResult);
			
			(callback as HSPMemberDataStorage.HSPLoadMemberDataCB).OnMemberDataLoad(jsonObjects, result);
		}
	}
}
