/*
 * IsSupportedURI returns the controller's answer directly, while Process registers the callback
 * under a new handler number that hsp_webClient_process_onResult later uses to deliver the script
 * string and result.
 */
using UnityEngine;

public class HSPWebClient
{
	public static bool IsSupportedURI(string url)
	{
		HSPUnityPlugin.Log("[HSPWebClient] IsSupportedURI");
		
		return HSPUnityPluginController.hsp_webClient_isSupportedURI (url);
	}
	
	public static void Process(string url, HSPWebClient.HSPWebClientCB callback)
	{
		HSPUnityPlugin.Log("[HSPWebClient] Process");
		
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		
		HSPUnityPluginController.hsp_webClient_process (url, handlerNum);
	}
	
	public interface HSPWebClientCB {
		void OnResult (string javaScript, HSPResult result);
	}
}
