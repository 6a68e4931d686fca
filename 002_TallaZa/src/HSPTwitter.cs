/*
 * Wraps Twitter actions (posting, login, friend and name lookups) as static methods. Each
 * registers an optional callback in the shared sHandlerMap under a number from getHandlerNum, then
 * calls the matching native function with that number last. Posting comes in direct and ByUI
 * forms, each with text, image-path or screenshot variants, and each forwards doAuthentication
 * unchanged. The screenshot variants first have Unity write a screenshot file, then call native
 * code without passing a path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HSPTwitter
{
	public HSPTwitter()
	{
	}

	public static void Feed(bool doAuthentication, string message, HSPTwitter.HSPTwitterFeedCB callback)
	{
		HSPUnityPlugin.Log("[HSPTwitter] Feed");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_twitter_feed(doAuthentication, message, handlerNum);
	}

	public static void FeedByUI(bool doAuthentication, string message, HSPTwitter.HSPTwitterFeedByUICB callback)
	{
		HSPUnityPlugin.Log("[HSPTwitter] FeedByUI");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_twitter_feedByUI(doAuthentication, message, handlerNum);
	}

	/// <summary>
	/// FeedImage takes the screenshot callback type, HSPTwitterFeedScreenShotCB, so one
	/// implementation serves both FeedImage and FeedScreenShot. imagePath goes to the native call
	/// as given.
	/// </summary>
	public static void FeedImage(bool doAuthentication, string message, string imagePath, HSPTwitter.HSPTwitterFeedScreenShotCB callback)
	{
		HSPUnityPlugin.Log("[HSPTwitter] FeedImage");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_twitter_feedImagePath(doAuthentication, message, imagePath, handlerNum);
	}

	/// <summary>
	/// Likewise takes HSPTwitterFeedScreenShotByUICB, the same type FeedScreenShotByUI uses.
	/// </summary>
	public static void FeedImageByUI(bool doAuthentication, string message, string imagePath, HSPTwitter.HSPTwitterFeedScreenShotByUICB callback)
	{
		HSPUnityPlugin.Log("[HSPTwitter] FeedImageByUI");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_twitter_feedImagePathByUI(doAuthentication, message, imagePath, handlerNum);
	}

	public static void FeedScreenShot(bool doAuthentication, string message, HSPTwitter.HSPTwitterFeedScreenShotCB callback)
	{
		// The capture runs before registration and the native call. It uses a fixed name shared
		// with FeedScreenShotByUI, so each capture replaces the previous file. The native call
		// receives no path, so this file name is the only link between the two.
		Application.CaptureScreenshot("twitterScreenShot.png");
		HSPUnityPlugin.Log("[HSPTwitter] FeedScreenShot");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_twitter_feedScreenShot(doAuthentication, message, handlerNum);
	}

	public static void FeedScreenShotByUI(bool doAuthentication, string message, HSPTwitter.HSPTwitterFeedScreenShotByUICB callback)
	{
		Application.CaptureScreenshot("twitterScreenShot.png");
		HSPUnityPlugin.Log("[HSPTwitter] FeedScreenShotByUI");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_twitter_feedScreenShotByUI(doAuthentication, message, handlerNum);
	}

	/// <summary>
	/// force is passed through unchanged; its effect lies in the native login.
	/// </summary>
	public static void Login(bool force, HSPTwitter.HSPTwitterLoginCB callback)
	{
		HSPUnityPlugin.Log("[HSPTwitter] Login");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_twitter_login(force, handlerNum);
	}

	public static void Logout(HSPTwitter.HSPTwitterLogoutCB callback)
	{
		HSPUnityPlugin.Log("[HSPTwitter] Logout");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_twitter_logout(handlerNum);
	}

	/// <summary>
	/// Takes numeric ids as a List&lt;long&gt; and copies them into an array in order, whereas
	/// RequestFriendList and RequestUserName take a single string id. An empty list is sent as an
	/// empty array.
	/// </summary>
	public static void RequestFriendInfos(List<long> idCodes, HSPTwitter.HSPTwitterRequestFriendInfosCB callback)
	{
		long[] nums;
		HSPUnityPlugin.Log("[HSPTwitter] RequestFriendInfos");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		nums = new long[idCodes.Count];
		int index = 0;
		List<long>.Enumerator enumerator = idCodes.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				long current = enumerator.Current;
				nums[index] = current;
				index++;
			}
		}
		finally
		{
			((IDisposable)enumerator).Dispose();
		}
		HSPUnityPluginController.hsp_twitter_requestFriendInfos(nums, handlerNum);
	}

	public static void RequestFriendList(string idCode, HSPTwitter.HSPTwitterRequestFriendListCB callback)
	{
		HSPUnityPlugin.Log("[HSPTwitter] RequestFriendList");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_twitter_requestFriendList(idCode, handlerNum);
	}

	public static void RequestUserName(string idCode, HSPTwitter.HSPTwitterRequestUserNameCB callback)
	{
		HSPUnityPlugin.Log("[HSPTwitter] RequestUserName");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_twitter_requestUserName(idCode, handlerNum);
	}

	/// <summary>
	/// Takes only the callback, and the check's outcome is reported solely through HSPResult.
	/// </summary>
	public static void VerifyAuthentication(HSPTwitter.HSPTwitterVerifyAuthenticationCB callback)
	{
		HSPUnityPlugin.Log("[HSPTwitter] VerifyAuthentication");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_twitter_verifyAuthentication(handlerNum);
	}

	public interface HSPTwitterFeedByUICB
	{
		void OnFeed(HSPResult result);
	}

	public interface HSPTwitterFeedCB
	{
		void OnFeed(HSPResult result);
	}

	public interface HSPTwitterFeedImageByUICB
	{
		void OnFeed(HSPResult result);
	}

	public interface HSPTwitterFeedImageCB
	{
		void OnFeed(HSPResult result);
	}

	public interface HSPTwitterFeedScreenShotByUICB
	{
		void OnFeed(HSPResult result);
	}

	public interface HSPTwitterFeedScreenShotCB
	{
		void OnFeed(HSPResult result);
	}

	public interface HSPTwitterLoginCB
	{
		void OnLogin(HSPResult result);
	}

	public interface HSPTwitterLogoutCB
	{
		void OnLogout(HSPResult result);
	}

	public interface HSPTwitterRequestFriendInfosCB
	{
		/// <summary>
		/// Delivers three separate lists (ids, names and image URLs) together with one result.
		/// </summary>
		void OnFriendInfosReceive(List<long> idArray, List<string> nameArray, List<string> imageUrlArray, HSPResult result);
	}

	public interface HSPTwitterRequestFriendListCB
	{
		/// <summary>
		/// Friend ids arrive as longs, although RequestFriendList took its id as a string.
		/// </summary>
		void OnFriendListReceive(List<long> friendIds, HSPResult result);
	}

	public interface HSPTwitterRequestUserNameCB
	{
		void OnUserNameReceive(string name, HSPResult result);
	}

	public interface HSPTwitterVerifyAuthenticationCB
	{
		void OnAuthenticationVerify(HSPResult result);
	}
}
