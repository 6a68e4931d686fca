/*
 * Static entry points for device and utility queries. The string getters return the controller's
 * value directly. CheckCrackedDevice, CheckCheating and AlertViewWithAgeRequirement take a fresh
 * number from getHandlerNum, store the callback in sHandlerMap under it, and pass only the number
 * to native code. The matching handler in HSPUnityPluginController later looks the number up and
 * calls the nested callback interface.
 */
using UnityEngine;

public class HSPUtil
{
	public static string GetHSPVersion()
	{
		HSPUnityPlugin.Log("[HSPUtil] GetHSPVersion");
		
		return HSPUnityPluginController.hsp_util_getHSPVersion ();
	}
	
	public static void CheckCrackedDevice(HSPUtil.HSPCheckCrackedDeviceCB callback)
	{
		HSPUnityPlugin.Log("[HSPUtil] CheckCrackedDevice");
		
		// A number is taken even when callback is null, so the native call still runs; only the
		// map entry is skipped.
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			// The entry is added before the native call, because the result handler looks the
			// callback up by this number.
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		
		HSPUnityPluginController.hsp_util_checkCrackedDevice (handlerNum);
	}
	
	public static void CheckCheating(HSPUtil.HSPCheckCheatingCB callback)
	{
		HSPUnityPlugin.Log("[HSPUtil] CheckCheating");
		
		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}
		
		HSPUnityPluginController.hsp_util_checkCheating (handlerNum);
	}
	
	public static string GetUniqueDeviceID()
	{
		HSPUnityPlugin.Log("[HSPUtil] GetUniqueDeviceID");
		
		return HSPUnityPluginController.hsp_util_getUniqueDeviceID ();
	}
	
	public static string GetCountryCode()
	{
		HSPUnityPlugin.Log("[HSPUtil] GetCountryCode");
		
		return HSPUnityPluginController.hsp_util_getCountryCode ();
	}
	
	public static string GetCarrierName()
	{
		HSPUnityPlugin.Log("[HSPUtil] GetCarrierName");
		
		return HSPUnityPluginController.hsp_util_getCarrierName ();
	}

	public static string GetCarrierCode()
	{
		HSPUnityPlugin.Log("[HSPUtil] GetCarrierCode");

		return HSPUnityPluginController.hsp_util_getCarrierCode ();
	}

	public static void AlertViewWithAgeRequirement(HSPUtil.HSPAlertViewWithAgeRequirementCB callback)
	{
		HSPUnityPlugin.Log("[HSPUtil] AlertViewWithAgeRequirement()");

		int handlerNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
		}

		HSPUnityPluginController.hsp_util_alertViewWithAgeRequirement (handlerNum);
	}




	
	/// <summary>
	/// Members are implicitly 0 to 3 in declaration order, and the age-check handler casts the raw
	/// received integer to this type, so reordering members changes what each number means.
	/// </summary>
	public enum HSPAgeRequirement
	{
		HSP_KID_NOT_PERMITTED_BY_PARENTS,
		
		HSP_KID_PERMITTED_BY_PARENTS,
		
		HSP_ADULT,
		
		HSP_ALREADY_AUTHENTICATED_AS_ADULT,
	}
	
	public interface HSPCheckCrackedDeviceCB
	{
		void OnCrackedDeviceCheck(bool isCracked, HSPResult result);
	}
	
	public interface HSPCheckCheatingCB
	{
		void OnCheatingCheck(bool isCheated, HSPResult result);
	}

	public interface HSPAlertViewWithAgeRequirementCB
	{
		void OnCheckResult(HSPUtil.HSPAgeRequirement ageRequirement);
	}
}
