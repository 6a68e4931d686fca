/*
 * Wraps a game record held on the native side, identified only by the integer handle given to the
 * constructor. Every getter and launch method passes that handle to a matching native function and
 * returns the result directly, so nothing is cached in C#. When a wrapper is finalized, its handle
 * is added to sReleaseObjectList. The two static LoadGames overloads fetch games through the
 * handler-number and callback pattern.
 */
using UnityEngine;
using System.Collections.Generic;

public class HSPGame
{
	#region Internal(Field, Constructor)
	
	/// <summary>
	/// Native handle for this game; set once in the constructor and reused by every call and by the
	/// finalizer.
	/// </summary>
	int	mGameNum;
	
	public HSPGame (int gameNum)
	{
		HSPUnityPlugin.Log("[HSPGame] HSPGame : " + gameNum);
		mGameNum = gameNum;
	}
	
	#endregion
	
	#region Destructor
	
	/// <summary>
	/// Finalizers run on a garbage-collector thread rather than the game thread, so the shared list
	/// is locked while this handle is added to it.
	/// </summary>
	~HSPGame()
	{
		HSPUnityPlugin.Log("[HSPGame] ~HSPGame : " + mGameNum);
		lock (HSPUnityPluginController.sReleaseObjectList) HSPUnityPluginController.sReleaseObjectList.Add(mGameNum);
	}
	
	#endregion
	
	//-------------------------------------------------------------------
	
	#region Interfaces
	
	public override string ToString ()
	{
		HSPUnityPlugin.Log("[HSPGame] ToString");
		return HSPUnityPluginController.hsp_game_toString(mGameNum);
	}
	
	public int GetGameNo ()
	{
		HSPUnityPlugin.Log("[HSPGame] GetGameNo");
		return HSPUnityPluginController.hsp_game_getGameNo(mGameNum);
	}
	
	public string GetGameID ()
	{
		HSPUnityPlugin.Log("[HSPGame] GetGameID");
		return HSPUnityPluginController.hsp_game_getGameID(mGameNum);
	}
	
	public string GetGameName ()
	{
		HSPUnityPlugin.Log("[HSPGame] GetGameName");
		return HSPUnityPluginController.hsp_game_getGameName(mGameNum);
	}
	
	public string GetGameIconURL ()
	{
		HSPUnityPlugin.Log("[HSPGame] GetGameIconURL");
		return HSPUnityPluginController.hsp_game_getGameIconURL(mGameNum);
	}
	
	public string GetStatusCode ()
	{
		HSPUnityPlugin.Log("[HSPGame] GetStatusCode");
		return HSPUnityPluginController.hsp_game_getStatusCode(mGameNum);
	}
	
	public long GetAdminMemberNo ()
	{
		HSPUnityPlugin.Log("[HSPGame] GetAdminMemberNo");
		return HSPUnityPluginController.hsp_game_getAdminMemberNo(mGameNum);
	}
	
	public string GetRedirectionURL ()
	{
		HSPUnityPlugin.Log("[HSPGame] GetRedirectionURL");
		return HSPUnityPluginController.hsp_game_getRedirectionURL(mGameNum);
	}
	
	public string GetBundleID ()
	{
		HSPUnityPlugin.Log("[HSPGame] GetBundleID");
		return HSPUnityPluginController.hsp_game_getBundleID(mGameNum);
	}
	
	public string GetCustomURL ()
	{
		HSPUnityPlugin.Log("[HSPGame] GetCustomURL");
		return HSPUnityPluginController.hsp_game_getCustomURL(mGameNum);
	}
	
	public bool IsSupported ()
	{
		HSPUnityPlugin.Log("[HSPGame] IsSupported");
		return HSPUnityPluginController.hsp_game_isSupported(mGameNum);
	}
	
	public bool IsInstalled ()
	{
		HSPUnityPlugin.Log("[HSPGame] IsInstalled");
		return HSPUnityPluginController.hsp_game_isInstalled(mGameNum);
	}
	
	/// <summary>
	/// requesterURI is passed along with the handle unchanged, and the bool returned is the native
	/// result; LaunchStore and LaunchAppOrStore follow the same shape.
	/// </summary>
	public bool LaunchApp (string requesterURI)
	{
		HSPUnityPlugin.Log("[HSPGame] LaunchApp");
		return HSPUnityPluginController.hsp_game_launchApp(mGameNum, requesterURI);
	}
	
	public bool LaunchStore (string requesterURI)
	{
		HSPUnityPlugin.Log("[HSPGame] LaunchStore");
		return HSPUnityPluginController.hsp_game_launchStore(mGameNum, requesterURI);
	}
	
	public bool LaunchAppOrStore (string requesterURI)
	{
		HSPUnityPlugin.Log("[HSPGame] LaunchAppOrStore");
		return HSPUnityPluginController.hsp_game_launchAppOrStore(mGameNum, requesterURI);
	}
	
	public interface HSPLoadGamesCB {
		void OnGamesLoad(List<HSPGame> games, HSPResult result);	
	}
	
	/// <summary>
	/// Requests games by position: index and count go to hsp_game_loadGames unchanged, and results
	/// arrive through OnGamesLoad.
	/// </summary>
	public static void LoadGames (int index, int count, HSPLoadGamesCB callback)
	{
		HSPUnityPlugin.Log("[HSPGame] LoadGames");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		HSPUnityPluginController.hsp_game_loadGames(index, count, handlerNum);
	}
	
	public static void LoadGames (List<int> gameNos, HSPLoadGamesCB callback)
	{
		HSPUnityPlugin.Log("[HSPGame] LoadGames");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}

		// Game numbers are copied in list order into an int array for hsp_game_loadGames2. An
		// empty list sends a zero-length array, and a null list throws at Count after the callback
		// is stored.
		int[] gameNoArray = new int[gameNos.Count];
		int i = 0;
		foreach (int gameNo in gameNos) {
			gameNoArray[i] = gameNo;
			i++;
		}
		HSPUnityPluginController.hsp_game_loadGames2(gameNoArray, handlerNum);
	}
	
	#endregion
}
