using System.Collections.Generic;
using UnityEngine;

///<summary>
///- HSPBip.cs
///- BIP SDK API의 래퍼(wrapper)이다.
///</summary>
public class HSPBip
{
  ///<summary>
  ///- Neolog Log Level에 대응되는 값이다.
  ///</summary>
  public enum HSPNeloLogLevel
  {
    /// <summary>
    /// The native side receives these as ints cast from this enum, so the declaration order fixes
    /// each value: DEBUG is 0 and FATAL is 4. Reordering the members changes what level gets
    /// reported.
    /// </summary>
    HSP_NELOLOGLEVEL_DEBUG,     ///<  Neolog DEBUG
    HSP_NELOLOGLEVEL_INFO,      ///<  Neolog INFO
    HSP_NELOLOGLEVEL_WARN,      ///<  Neolog WARN
    HSP_NELOLOGLEVEL_ERROR,     ///<  Neolog ERROR
    HSP_NELOLOGLEVEL_FATAL,     ///<  Neolog FATAL
  };

  ///<summary>
  ///- 게임 정보 리포트 요청 시 호출 되는 callback.
  ///</summary>
  public interface HSPReportGameMetaInfoCB
  {
    ///<summary>
    ///- 게임 정보 리포트 응답 수신 시 호출.
    /// <param name="result"> 응답 데이터 </param>
    ///</summary>
    void OnGameMetaInfoReport(HSPResult result);
  };

  ///<summary>
  ///- 유입경로 리포트 요청 시 호출 되는 callback.
  ///</summary>
  public interface HSPReportInflowStepCB
  {
    ///<summary>
    ///- 유입경로 리포트 응답 수신 시 호출.
    /// <param name="result"> 응답 데이터 </param>
    ///</summary>
    void OnInflowStepReport(HSPResult result);
  };


  ///<summary>
  ///- 실접속 리포트 요청 시 호출 되는 callback.
  ///</summary>
  public interface HSPReportConnectedInfoCB
  {
    ///<summary>
    ///- 실접속 리포트 응답 수신 시 호출.
    /// <param name="result"> 응답 데이터 </param>
    ///</summary>
    void OnConnectedInfoReport(HSPResult result);
  };


  ///<summary>
  ///- 게임 정보를 리포트 한다.
  ///</summary>
  public static void ReportGameMetaInfo(string type, Dictionary<string, string> data, HSPReportGameMetaInfoCB callback)
  {
    HSPUnityPlugin.Log("[HSPBip] ReportGameMetaInfo");

    // A handler number is taken on every call, even without a callback, because the native call
    // always needs one to tag its reply.
    int handlerNum = HSPUnityPluginController.getHandlerNum();

    // With a null callback nothing is registered, so the reply for this handler number has no
    // listener.
    if (null != callback)
    {
      HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
    }

    // Keys and values cross over as two parallel arrays, where index i of one pairs with index i
    // of the other. An empty dictionary sends two zero-length arrays. A null dictionary throws
    // here before the native call, after the callback has already been added to the map.
    string[] key = new string[data.Count];
    string[] value = new string[data.Count];

    int count = 0;

    // The dictionary's enumeration order sets the array order. The pairs stay aligned because both
    // arrays are filled in the same step.
    foreach (KeyValuePair<string, string> item in data)
    { 
      key[count] = item.Key;
      value[count] = item.Value;
      count++;
    }

    HSPUnityPluginController.hsp_bip_reportGameMetaInfo(type, key, value, handlerNum);
  }

  ///<summary>
  ///- 유입경로를 리포트 한다.
  ///</summary>
  public static void ReportInflowStep(int step, HSPReportInflowStepCB callback)
  {
    HSPUnityPlugin.Log("[HSPBip] ReportInflowStep");

    int handlerNum = HSPUnityPluginController.getHandlerNum();

    if (null != callback)
    {
      HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
    }

    HSPUnityPluginController.hsp_bip_reportInflowStep(step, handlerNum);
  }

  ///<summary>
  ///- 실접속 정보를 리포트 한다.
  ///</summary>
  public static void ReportConnectedInfo(HSPReportConnectedInfoCB callback)
  {
    HSPUnityPlugin.Log("[HSPBip] ReportConnectedInfo");

    int handlerNum = HSPUnityPluginController.getHandlerNum();

    if (null != callback)
    {
      HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
    }

    HSPUnityPluginController.hsp_bip_reportConnectedInfo(handlerNum);
  }

  ///<summary>
  ///- Nelo의 안정성 지표를 리포트 한다.
  ///</summary>
  public static void ReportNeloStabilityIndex(HSPNeloLogLevel neloLogLevel, string stabilityCode, string errorCode)
  {
    HSPUnityPlugin.Log("[HSPBip] ReportNeloStabilityIndex");

    // The level is sent as its enum ordinal, so WARN goes across as 2.
    HSPUnityPluginController.hsp_bip_reportNeloStabilityIndex((int)neloLogLevel, stabilityCode, errorCode);
  }
  
  
  ///<summary>
  ///- Nelo Log를 리포트 한다.
  ///</summary>
  public static void ReportNeloLog(HSPNeloLogLevel neloLogLevel, string message)
  {
    HSPUnityPlugin.Log("[HSPBip] ReportNeloLog");

    HSPUnityPluginController.hsp_bip_reportNeloLogMessage((int)neloLogLevel, message);
  }

  ///<summary>
  ///- Nelo의 Log 및 장애 지표를 리포트 한다.
  ///</summary>
  public static void ReportNeloLog(HSPNeloLogLevel neloLogLevel, string stabilityCode, string message, string errorCode, string location)
  {
    HSPUnityPlugin.Log("[HSPBip] ReportNeloLog");

    // This overload sends the stability code, message, error code and location together in one
    // native call, unlike the two single-purpose calls above.
    HSPUnityPluginController.hsp_bip_reportNeloLog((int)neloLogLevel, stabilityCode, message, errorCode, location);
  }
};
