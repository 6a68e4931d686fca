/*
 * Looks up HSP member numbers from Kakao ids and Kakao ids from member numbers through native
 * calls. Each call copies its input list into an array and answers through a callback that
 * receives a dictionary keyed by the same type as the input.
 */
using UnityEngine;
using System.Collections.Generic;

public class HSPKakao
{
	#region Callbacks
	
	public interface HSPQueryHSPMemberNosCB {
		void	onHSPMemberNosReceive(Dictionary<string, long> memberNoDic, HSPResult result);
	}
	
	public interface HSPQueryKakaoIDsCB {
		void	OnKakaoIDsReceive(Dictionary<long, string> kakaoIDDic, HSPResult result);
	}
	
	#endregion
	
	#region Interfaces

	public static void QueryHSPMemberNos (List<string> kakaoIds, HSPQueryHSPMemberNosCB callback)
	{
		HSPUnityPlugin.Log("[HSPKakao] QueryHSPMemberNos");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		
		// Kakao ids are copied in list order; a null list throws at Count after the callback is
		// stored.
		string[] kakaoIdArray = new string[kakaoIds.Count];
		
		int i = 0;
		foreach(string kakaoId in kakaoIds)
		{
			kakaoIdArray[i] = kakaoId;
			i++;
		}
		
		HSPUnityPluginController.hsp_kakao_queryHSPMemberNos(kakaoIdArray, handlerNum);
	}
	
	public static void QueryKakaoIds (List<long> memberNos, HSPQueryKakaoIDsCB callback)
	{
		HSPUnityPlugin.Log("[HSPKakao] QueryKakaoIds");
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null)
		{
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		
		// Member numbers are copied into a long array the same way.
		long[] memberNoArray = new long[memberNos.Count];
		
		int i = 0;
		foreach(long memberNo in memberNos)
		{
			memberNoArray[i] = memberNo;
			i++;
		}
		
		HSPUnityPluginController.hsp_kakao_queryKakaoIds(memberNoArray, handlerNum);
	}
	
	#endregion
}
