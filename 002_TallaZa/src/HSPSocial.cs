/*
 * Exposes social requests (blocking, following, member lookups and recommendations) as static
 * methods. Each starts one native call, and the result comes back later through a nested callback
 * interface. Every method takes a number from HSPUnityPluginController.getHandlerNum, adds a
 * non-null callback to the shared sHandlerMap under it, and passes the same number as the last
 * native argument, so that number links the request to its callback. Methods that take a List
 * first copy it into an array of the same length for the native call. Paging, game and text
 * arguments pass through unchanged.
 */
using System;
using System.Collections.Generic;

public class HSPSocial
{
	public HSPSocial()
	{
	}

	/// <summary>
	/// With a null callback nothing is stored, but the request is still sent with its number.
	/// memberNos must not be null: its Count is read for the copy, so a null list throws there,
	/// before any native call.
	/// </summary>
	public static void BlockMembers(List<long> memberNos, HSPSocial.HSPBlockMembersCB callback)
	{
		long[] nums;
		HSPUnityPlugin.Log("[HSPSocial] BlockMembers");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		// The array is sized from Count and filled in enumeration order, so [7, 3, 9] becomes {7,
		// 3, 9}. An empty list yields an empty array, which is still sent. Changing the list
		// during the copy makes the List enumerator throw InvalidOperationException.
		nums = new long[memberNos.Count];
		int index = 0;
		List<long>.Enumerator enumerator = memberNos.GetEnumerator();
		try
		{
			// The explicit enumerator inside try/finally is disposed exactly as a foreach loop
			// would dispose it.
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
		HSPUnityPluginController.hsp_social_blockMembers(nums, handlerNum);
	}

	/// <summary>
	/// Registers and copies the same way as BlockMembers, then makes the native follow call. Its
	/// callback receives a List&lt;long&gt; of member numbers with the result.
	/// </summary>
	public static void FollowMembers(List<long> memberNos, HSPSocial.HSPFollowMembersCB callback)
	{
		long[] nums;
		HSPUnityPlugin.Log("[HSPSocial] FollowMembers");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		nums = new long[memberNos.Count];
		int index = 0;
		List<long>.Enumerator enumerator = memberNos.GetEnumerator();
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
		HSPUnityPluginController.hsp_social_followMembers(nums, handlerNum);
	}

	/// <summary>
	/// Takes no input besides the callback; the count arrives as an int in OnMemberCountReceive.
	/// </summary>
	public static void QueryBlockingMemberCount(HSPSocial.HSPQueryBlockingMemberCountCB callback)
	{
		HSPUnityPlugin.Log("[HSPSocial] QueryBlockingMemberCount");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_social_queryBlockingMemberCount(handlerNum);
	}

	/// <summary>
	/// index and count get no range check here; any values, negative ones included, reach the
	/// native call as given.
	/// </summary>
	public static void QueryBlockingMembers(int index, int count, HSPSocial.HSPQueryBlockingMembersCB callback)
	{
		HSPUnityPlugin.Log("[HSPSocial] QueryBlockingMembers");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_social_queryBlockingMembers(index, count, handlerNum);
	}

	/// <summary>
	/// Paged like QueryBlockingMembers; the page's member numbers come back through
	/// OnMembersReceive.
	/// </summary>
	public static void QueryFollowers(int index, int count, HSPSocial.HSPQueryFollowersCB callback)
	{
		HSPUnityPlugin.Log("[HSPSocial] QueryFollowers");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_social_queryFollowers(index, count, handlerNum);
	}

	public static void QueryFollowingMemberCount(HSPSocial.HSPQueryFollowingMemberCountCB callback)
	{
		HSPUnityPlugin.Log("[HSPSocial] QueryFollowingMemberCount");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_social_queryFollowingMemberCount(handlerNum);
	}

	/// <summary>
	/// idpCode is cast to int, so the native side receives the enum's numeric value, and
	/// renumbering HSPDetailedProfile.HSPIDPCode changes what is requested. The answer carries both
	/// member numbers and string ids.
	/// </summary>
	public static void QueryFollowingMemberIDs(HSPDetailedProfile.HSPIDPCode idpCode, int index, int count, HSPSocial.HSPQueryFollowingMemberIDsCB callback)
	{
		HSPUnityPlugin.Log("[HSPSocial] QueryFollowingMemberIDs");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_social_queryFollowingMemberIDs((int)idpCode, index, count, handlerNum);
	}

	public static void QueryFollowingMembers(int index, int count, HSPSocial.HSPQueryFollowingMembersCB callback)
	{
		HSPUnityPlugin.Log("[HSPSocial] QueryFollowingMembers");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_social_queryFollowingMembers(index, count, handlerNum);
	}

	/// <summary>
	/// gameNo is passed before the paging pair, and index and count page the result as in the other
	/// queries.
	/// </summary>
	public static void QueryFollowingMembersPlayedGame(int gameNo, int index, int count, HSPSocial.HSPQueryFollowingMembersPlayedGameCB callback)
	{
		HSPUnityPlugin.Log("[HSPSocial] QueryFollowingMembersPlayedGame");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_social_queryFollowingMembersPlayedGame(gameNo, index, count, handlerNum);
	}

	/// <summary>
	/// Copies string ids instead of member numbers. The loop checks nothing, so null entries in the
	/// list are copied as they are.
	/// </summary>
	public static void QueryHSPMemberNos(List<string> idpIds, HSPSocial.HSPQueryHSPMemberNosCB callback)
	{
		string[] strArrays;
		HSPUnityPlugin.Log("[HSPSocial] QueryHSPMemberNos");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		strArrays = new string[idpIds.Count];
		int index = 0;
		List<string>.Enumerator enumerator = idpIds.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				string current = enumerator.Current;
				strArrays[index] = current;
				index++;
			}
		}
		finally
		{
			((IDisposable)enumerator).Dispose();
		}
		HSPUnityPluginController.hsp_social_queryHSPMemberNos(strArrays, handlerNum);
	}

	/// <summary>
	/// The reverse of QueryHSPMemberNos: long member numbers go in, and the answer arrives as a
	/// Dictionary from long to string in onOauthIDsReceive.
	/// </summary>
	public static void QueryIdpIds(List<long> memberNos, HSPSocial.HSPQueryIdpIdsCB callback)
	{
		long[] nums;
		HSPUnityPlugin.Log("[HSPSocial] QueryIdpIds");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		nums = new long[memberNos.Count];
		int index = 0;
		List<long>.Enumerator enumerator = memberNos.GetEnumerator();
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
		HSPUnityPluginController.hsp_social_queryIdpIds(nums, handlerNum);
	}

	public static void QueryMembersPlayedGame(int gameNo, int index, int count, HSPSocial.HSPQueryMembersPlayedGameCB callback)
	{
		HSPUnityPlugin.Log("[HSPSocial] QueryMembersPlayedGame");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_social_queryMembersPlayedGame(gameNo, index, count, handlerNum);
	}

	/// <summary>
	/// Same shape as QueryMembersPlayedGame, with its own native call and callback type.
	/// </summary>
	public static void QueryMembersRecommended(int gameNo, int index, int count, HSPSocial.HSPQueryMembersRecommendedCB callback)
	{
		HSPUnityPlugin.Log("[HSPSocial] QueryMembersRecommended");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_social_queryMembersRecommended(gameNo, index, count, handlerNum);
	}

	/// <summary>
	/// nickname is passed as given, with no null or empty check before the native call.
	/// </summary>
	public static void QueryMembersWithNickname(string nickname, int index, int count, HSPSocial.HSPQueryMembersWithNicknameCB callback)
	{
		HSPUnityPlugin.Log("[HSPSocial] QueryMembersWithNickname");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_social_queryMembersWithNickname(nickname, index, count, handlerNum);
	}

	/// <summary>
	/// Both addresses go to the native call unchanged, and the callback gets only a result, with no
	/// data.
	/// </summary>
	public static void SendRecommendingEmail(string senderEmail, string receiverEmail, HSPSocial.HSPSendRecommendingEmailCB callback)
	{
		HSPUnityPlugin.Log("[HSPSocial] SendRecommendingEmail");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_social_sendRecommendingEmail(senderEmail, receiverEmail, handlerNum);
	}

	/// <summary>
	/// The three strings pass through unchanged, in sender, receiver, name order, ahead of the
	/// handler number.
	/// </summary>
	public static void SendRecommendingSMS(string senderPhoneNo, string receiverPhoneNo, string receiverName, HSPSocial.HSPSendRecommendingSMSCB callback)
	{
		HSPUnityPlugin.Log("[HSPSocial] SendRecommendingSMS");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_social_sendRecommendingSMS(senderPhoneNo, receiverPhoneNo, receiverName, handlerNum);
	}

	/// <summary>
	/// Copies memberNos exactly as BlockMembers does. Unlike the block callback,
	/// HSPUnblockMembersCB receives only the result and no member list.
	/// </summary>
	public static void UnblockMembers(List<long> memberNos, HSPSocial.HSPUnblockMembersCB callback)
	{
		long[] nums;
		HSPUnityPlugin.Log("[HSPSocial] UnblockMembers");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		nums = new long[memberNos.Count];
		int index = 0;
		List<long>.Enumerator enumerator = memberNos.GetEnumerator();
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
		HSPUnityPluginController.hsp_social_unblockMembers(nums, handlerNum);
	}

	/// <summary>
	/// Mirrors FollowMembers, but HSPUnfollowMembersCB gets only the result, not the member list.
	/// </summary>
	public static void UnfollowMembers(List<long> memberNos, HSPSocial.HSPUnfollowMembersCB callback)
	{
		long[] nums;
		HSPUnityPlugin.Log("[HSPSocial] UnfollowMembers");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		nums = new long[memberNos.Count];
		int index = 0;
		List<long>.Enumerator enumerator = memberNos.GetEnumerator();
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
		HSPUnityPluginController.hsp_social_unfollowMembers(nums, handlerNum);
	}

	/// <summary>
	/// The methods above store implementations of these interfaces in sHandlerMap. One object may
	/// implement several of them and serve many requests.
	/// </summary>
	public interface HSPBlockMembersCB
	{
		void OnMembersBlock(List<long> memberNos, HSPResult result);
	}

	public interface HSPFollowMembersCB
	{
		void OnMembersFollow(List<long> memberNos, HSPResult result);
	}

	public interface HSPQueryBlockingMemberCountCB
	{
		void OnMemberCountReceive(int count, HSPResult result);
	}

	public interface HSPQueryBlockingMembersCB
	{
		void OnMembersReceive(List<long> memberNos, HSPResult result);
	}

	public interface HSPQueryFollowersCB
	{
		void OnMembersReceive(List<long> memberNos, HSPResult result);
	}

	public interface HSPQueryFollowingMemberCountCB
	{
		void OnMemberCountReceive(int count, HSPResult result);
	}

	public interface HSPQueryFollowingMemberIDsCB
	{
		void OnMemberIDsReceive(List<long> memberNos, List<string> idpIds, HSPResult result);
	}

	public interface HSPQueryFollowingMembersCB
	{
		void OnMembersReceive(List<long> memberNos, HSPResult result);
	}

	public interface HSPQueryFollowingMembersPlayedGameCB
	{
		void OnMembersReceive(List<long> memberNos, HSPResult result);
	}

	/// <summary>
	/// The key and value types mirror QueryHSPMemberNos: string ids were sent, and long member
	/// numbers come back.
	/// </summary>
	public interface HSPQueryHSPMemberNosCB
	{
		void onHSPMemberNosReceive(Dictionary<string, long> memberNoMap, HSPResult result);
	}

	public interface HSPQueryIdpIdsCB
	{
		void onOauthIDsReceive(Dictionary<long, string> oauthIDMap, HSPResult result);
	}

	public interface HSPQueryMembersPlayedGameCB
	{
		void OnMembersReceive(List<long> memberNos, HSPResult result);
	}

	public interface HSPQueryMembersRecommendedCB
	{
		void OnMembersReceive(List<long> memberNos, HSPResult result);
	}

	public interface HSPQueryMembersWithNicknameCB
	{
		void OnMembersReceive(List<long> memberNos, HSPResult result);
	}

	public interface HSPQueryMembersWithPhoneNoCB
	{
		void OnMembersReceive(Dictionary<string, long> memberNoMap, HSPResult result);
	}

	public interface HSPSendRecommendingEmailCB
	{
		void OnEmailSend(HSPResult result);
	}

	public interface HSPSendRecommendingSMSCB
	{
		void OnSMSSend(HSPResult result);
	}

	public interface HSPUnblockMembersCB
	{
		void OnMembersUnblock(HSPResult result);
	}

	public interface HSPUnfollowMembersCB
	{
		void OnMembersUnfollow(HSPResult result);
	}
}
