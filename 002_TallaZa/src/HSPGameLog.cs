/*
 * Wraps a native game-log record by integer handle. Getters pass the handle to native functions,
 * and the two date getters parse the returned text into DateTime. The finalizer adds the handle to
 * sReleaseObjectList. LoadGameLogs requests logs for a set of game numbers and one member,
 * answering through HSPLoadGameLogsCB.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class HSPGameLog
{
	#region Internal(Field, Constructor)
	
	int	mGameLogNum;
	
	public HSPGameLog (int gameLogNum)
	{
		HSPUnityPlugin.Log("[HSPGameLog] HSPGameLog : " + gameLogNum);
		mGameLogNum = gameLogNum;
	}
	
	#endregion
	
	#region Destructor
	
	~HSPGameLog()
	{
		HSPUnityPlugin.Log("[HSPGameLog] ~HSPGameLog : " + mGameLogNum);
		HSPUnityPluginController.sReleaseObjectList.Add(mGameLogNum);
	}
	
	#endregion
	
	//-------------------------------------------------------------------
	
	#region Interfaces
	
	public override string ToString ()
	{
		HSPUnityPlugin.Log("[HSPGameLog] ToString");
		return HSPUnityPluginController.hsp_gameLog_toString(mGameLogNum);
	}
	
	public int GetGameNo ()
	{
		HSPUnityPlugin.Log("[HSPGameLog] GetGameNo");
		return HSPUnityPluginController.hsp_gameLog_getGameNo(mGameLogNum);
	}
	
	public DateTime GetFirstPlayedDate ()
	{
		HSPUnityPlugin.Log("[HSPGameLog] GetFirstPlayedDate");
		// The native date is expected as 14 digits laid out yyyyMMddHHmmss, parsed with the
		// invariant culture so device locale cannot change the result. Any other shape, including
		// an empty string, makes ParseExact throw FormatException, and null throws
		// ArgumentNullException.
		string dateString = HSPUnityPluginController.hsp_gameLog_getFirstPlayedDate(mGameLogNum);
		// This default value is always overwritten, so a failed parse throws rather than returning
		// it.
		DateTime ret = default(DateTime);
		ret = DateTime.ParseExact(dateString, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
		return ret;
	}
	
	public DateTime GetLastPlayedDate ()
	{
		HSPUnityPlugin.Log("[HSPGameLog] GetLastPlayedDate");
		string dateString = HSPUnityPluginController.hsp_gameLog_getLastPlayedDate(mGameLogNum);
		DateTime ret = default(DateTime);
		ret = DateTime.ParseExact(dateString, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
		return ret;
	}
	
	public interface HSPLoadGameLogsCB {
		void OnGameLogsLoad(List<HSPGameLog> gameLogs, HSPResult result);	
	}
	
	public static void LoadGameLogs (List<int> gameNos, long memberNo, HSPLoadGameLogsCB callback)
	{
		HSPUnityPlugin.Log("[HSPGameLog] LoadGameLogs");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		
		// Game numbers are copied in list order; memberNo is passed once alongside the array, not
		// once per entry.
		int[] gameNoArray = new int[gameNos.Count];
		int i = 0;
		foreach (int gameNo in gameNos) {
			gameNoArray[i] = gameNo;
			i++;
		}
		HSPUnityPluginController.hsp_gameLog_loadGameLogs(gameNoArray, memberNo, handlerNum);
	}
	
	#endregion
}
