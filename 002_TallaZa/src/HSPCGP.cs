using UnityEngine;

///<summary>
///- HSPCGP.cs
///- CGP SDK API의 래퍼(wrapper)이다.
///</summary>
public class HSPCGP
{
  ///<summary>
  ///- 프로모션의 상태를 나타낸다.
  ///</summary>
  public enum HSPPromotionState
  {
    /// <summary>
    /// The numbers are explicit because the state arrives from the native side as these values.
    /// Keep them fixed even if members are renamed or reordered.
    /// </summary>
    HSP_CGP_NONE = 0,                               ///< 어떠한 프로모션도 진행중이지 않다.
    HSP_CGP_PROMOTION_EXISTS = 1,                   ///< 프로모션이 존재하나 보상요청이 필요하지 않는 상태이다.
    HSP_SCGP_REWARD_REQUIRED = 2,                   ///< 프로모션에 대한 보상요청이 필요한 상태이다.
  };

  ///<summary>
  ///- 프로모션의 현재 상태 체크 요청 시 호출 되는 callback.
  ///</summary>
  public interface HSPCheckPromotionCB
  {
    ///<summary>
    ///- 프로모션의 현재 상태 체크 응답 수신 시 호출.
    /// <param name="promotionState"> 프로모션 상태 : HSPCGP.HSPPromotionState </param>
    /// <param name="result"> 응답 데이터 </param>
    ///</summary>
    void OnCheckPromotion(HSPCGP.HSPPromotionState promotionState, HSPResult result);
  };

  ///<summary>
  ///- 프로모션 사용자 정의 데이터 전송 요청 시 호출 되는 callback.
  ///</summary>
  public interface HSPSendCustomDataCB
  {
    ///<summary>
    ///- 프로모션 사용자 정의 데이터 전송 응답 수신 시 호출.
    /// <param name="result"> 응답 데이터 </param>
    ///</summary>
    void OnSendCustomData(HSPResult result);
  };

  ///<summary>
  ///- 프로모션 빌더의 이벤트 정보를 관리하는 클래스
  ///</summary>
  public class HSPPromotionInfo
  {
    /// <summary>
    /// Handle of the native promotion info object. Every getter passes it back, and this class
    /// holds no promotion data itself.
    /// </summary>
    int mPromotionInfoNum;

    public HSPPromotionInfo(int promotionInfoNum)
    {
      HSPUnityPlugin.Log("[HSPPromotionInfo] HSPPromotionInfo : " + promotionInfoNum);
      mPromotionInfoNum = promotionInfoNum;
    }

    /// <summary>
    /// The finalizer runs on the garbage collector's schedule, not the caller's. It only queues the
    /// handle on sReleaseObjectList, so the native object lives on until that list is handled
    /// elsewhere.
    /// </summary>
    ~HSPPromotionInfo()
    {
      HSPUnityPlugin.Log("[HSPPromotionInfo] ~HSPPromotionInfo : " + mPromotionInfoNum);
      HSPUnityPluginController.sReleaseObjectList.Add(mPromotionInfoNum);
    }

    ///<summary>
    ///- HSPPromotionInfo을 문자열로 변환해서 반환한다.
    /// <returns>  HSPPromotionInfo을 JSON형식으로 표현해서 반환 </returns>
    ///</summary>
    public override string ToString()
    {
      HSPUnityPlugin.Log("[HSPPromotionInfo] ToString");

      // The JSON is produced natively from the handle, not built from fields of this wrapper.
      return HSPUnityPluginController.hsp_promotionInfo_toString(mPromotionInfoNum);
    }

    ///<summary>
    ///- 프로모션 식별자를 반환
    /// <returns> 프로모션 식별자 </returns>
    ///</summary>
    public int GetPromotionId()
    {
      HSPUnityPlugin.Log("[HSPPromotionInfo] GetPromotionId");

      return HSPUnityPluginController.hsp_promotionInfo_getPromotionId(mPromotionInfoNum);
    }

    ///<summary>
    ///- 이벤트 페이지 URL 문자열을 반환
    /// <returns> 이벤트 페이지 URL </returns>
    ///</summary>
    public string GetEventUrl()
    {
      HSPUnityPlugin.Log("[HSPPromotionInfo] GetEventUrl");

      return HSPUnityPluginController.hsp_promotionInfo_getEventUrl(mPromotionInfoNum);

    }

    ///<summary>
    ///- 프로모션 보상코드를 반환
    /// <returns> 프로모션 보상코드 </returns>
    ///</summary>
    public string GetRewardCode()
    {
      HSPUnityPlugin.Log("[HSPPromotionInfo] GetRewardCode");

      return HSPUnityPluginController.hsp_promotionInfo_getRewardCode(mPromotionInfoNum);

    }

    ///<summary>
    ///- 프로모션 보상 수량을 반환
    /// <returns> 프로모션 보상 수량 </returns>
    ///</summary>
    public int GetRewardValue()
    {
      HSPUnityPlugin.Log("[HSPPromotionInfo] GetRewardValue");

      return HSPUnityPluginController.hsp_promotionInfo_getRewardValue(mPromotionInfoNum);
    }

    ///<summary>
    ///- 프로모션 팝업 말풍선 제목을 반환
    /// <returns> 말풍선 제목 </returns>
    ///</summary>
    public string GetBubbleText()
    {
      HSPUnityPlugin.Log("[HSPPromotionInfo] GetBubbleText");

      return HSPUnityPluginController.hsp_promotionInfo_getBubbleText(mPromotionInfoNum);
    }

    ///<summary>
    ///- 프로모션 팝업 버튼 표시 URL 문자열을 반환
    /// <returns> 버튼 표시 URL </returns>
    ///</summary>
    public string GetButtonUrl()
    {
      HSPUnityPlugin.Log("[HSPPromotionInfo] GetButtonUrl");

      return HSPUnityPluginController.hsp_promotionInfo_getButtonUrl(mPromotionInfoNum);
    }

    ///<summary>
    ///- 프로모션 팝업 세로형 배너 URL 문자열을 반환
    /// <returns> 프로모션 세로형 배너 URL </returns>
    ///</summary>
    public string GetPromotionBannerPortUrl()
    {
      HSPUnityPlugin.Log("[HSPPromotionInfo] GetPromotionBannerPortUrl");

      return HSPUnityPluginController.hsp_promotionInfo_getPromotionBannerPortUrl(mPromotionInfoNum);
    }

    ///<summary>
    ///- 프로모션 팝업 가로형 배너 URL 문자열을 반환
    /// <returns> 프로모션 가로형 배너 URL </returns>
    ///</summary>
    public string GetPromotionBannerLandUrl()
    {
      HSPUnityPlugin.Log("[HSPPromotionInfo] GetPromotionBannerLandUrl");

      return HSPUnityPluginController.hsp_promotionInfo_getPromotionBannerLandUrl(mPromotionInfoNum);
    }

    ///<summary>
    ///- 이벤트 페이지 URL 문자열을 반환
    /// <param name="isInstallPromotion"> 설치형 프로모션 여부 </param>
    /// <returns> 이벤트 페이지 URL </returns>
    ///</summary>
    public string GetEventUrl(bool isInstallPromotion)
    {
      HSPUnityPlugin.Log("[HSPPromotionInfo] GetEventUrl");

      // Install-type promotions are read through separate native calls. Passing false uses the
      // same call as the overload without a flag. Every flagged getter below follows this pattern.
      if (isInstallPromotion)
      {
        return HSPUnityPluginController.hsp_promotionInfo_getEventUrl_install(mPromotionInfoNum);
      }

      return HSPUnityPluginController.hsp_promotionInfo_getEventUrl(mPromotionInfoNum);
    }

    ///<summary>
    ///- 프로모션 보상코드를 반환
    /// <param name="isInstallPromotion"> 설치형 프로모션 여부 </param>
    /// <returns> 프로모션 보상코드 </returns>
    ///</summary>
    public string GetRewardCode(bool isInstallPromotion)
    {
      HSPUnityPlugin.Log("[HSPPromotionInfo] GetRewardCode");

      if (isInstallPromotion)
      {
        return HSPUnityPluginController.hsp_promotionInfo_getRewardCode_install(mPromotionInfoNum);
      }

      return HSPUnityPluginController.hsp_promotionInfo_getRewardCode(mPromotionInfoNum);
    }

    ///<summary>
    ///- 프로모션 보상 수량을 반환
    /// <param name="isInstallPromotion"> 설치형 프로모션 여부 </param>
    /// <returns> 프로모션 보상 수량 </returns>
    ///</summary>
    public int GetRewardValue(bool isInstallPromotion)
    {
      HSPUnityPlugin.Log("[HSPPromotionInfo] GetRewardValue");

      if (isInstallPromotion)
      {
        return HSPUnityPluginController.hsp_promotionInfo_getRewardValue_install(mPromotionInfoNum);
      }

      return HSPUnityPluginController.hsp_promotionInfo_getRewardValue(mPromotionInfoNum);
    }

    ///<summary>
    ///- 프로모션 팝업 말풍선 제목을 반환
    /// <param name="isInstallPromotion"> 설치형 프로모션 여부 </param>
    /// <returns> 말풍선 제목 </returns>
    ///</summary>
    public string GetBubbleText(bool isInstallPromotion)
    {
      HSPUnityPlugin.Log("[HSPPromotionInfo] GetBubbleText");

      if (isInstallPromotion)
      {
        return HSPUnityPluginController.hsp_promotionInfo_getBubbleText_install(mPromotionInfoNum);
      }

      return HSPUnityPluginController.hsp_promotionInfo_getBubbleText(mPromotionInfoNum);
    }

    ///<summary>
    ///- 프로모션 팝업 버튼 표시 URL 문자열을 반환
    /// <param name="isInstallPromotion"> 설치형 프로모션 여부 </param>
    /// <returns> 버튼 표시 URL </returns>
    ///</summary>
    public string GetButtonUrl(bool isInstallPromotion)
    {
      HSPUnityPlugin.Log("[HSPPromotionInfo] GetButtonUrl");

      if (isInstallPromotion)
      {
        return HSPUnityPluginController.hsp_promotionInfo_getButtonUrl_install(mPromotionInfoNum);
      }

      return HSPUnityPluginController.hsp_promotionInfo_getButtonUrl(mPromotionInfoNum);
    }

    ///<summary>
    ///- 프로모션 팝업 세로형 배너 URL 문자열을 반환
    /// <param name="isInstallPromotion"> 설치형 프로모션 여부 </param>
    /// <returns> 프로모션 세로형 배너 URL </returns>
    ///</summary>
    public string GetPromotionBannerPortUrl(bool isInstallPromotion)
    {
      HSPUnityPlugin.Log("[HSPPromotionInfo] GetPromotionBannerPortUrl");

      if (isInstallPromotion)
      {
        return HSPUnityPluginController.hsp_promotionInfo_getPromotionBannerPortUrl_install(mPromotionInfoNum);
      }

      return HSPUnityPluginController.hsp_promotionInfo_getPromotionBannerPortUrl(mPromotionInfoNum);
    }

    ///<summary>
    ///- 프로모션 팝업 가로형 배너 URL 문자열을 반환
    /// <param name="isInstallPromotion"> 설치형 프로모션 여부 </param>
    /// <returns> 프로모션 가로형 배너 URL </returns>
    ///</summary>
    public string GetPromotionBannerLandUrl(bool isInstallPromotion)
    {
      HSPUnityPlugin.Log("[HSPPromotionInfo] GetPromotionBannerLandUrl");

      if (isInstallPromotion)
      {
        return HSPUnityPluginController.hsp_promotionInfo_getPromotionBannerLandUrl_install(mPromotionInfoNum);
      }

      return HSPUnityPluginController.hsp_promotionInfo_getPromotionBannerLandUrl(mPromotionInfoNum);
    }

    ///<summary>
    ///- 현재 프로모션 타입 코드를 반환
    /// <returns> 프로모션 타입 코드 </returns>
    ///</summary>
    public int GetTypeCode()
    {
      HSPUnityPlugin.Log("[HSPPromotionInfo] GetTypeCode");

      return HSPUnityPluginController.hsp_promotionInfo_getTypeCode(mPromotionInfoNum);
    }
  };

  ///<summary>
  ///- 현재 프로모션의 상태 체크 한다.
  ///</summary>
  public static bool CheckPromotion(HSPCheckPromotionCB callback)
  {
    HSPUnityPlugin.Log("[HSPCGP] CheckPromotion");

    // The bool returned is the immediate result of the native call. The promotion state itself
    // arrives later through OnCheckPromotion.
    int handlerNum = HSPUnityPluginController.getHandlerNum();

    if (null != callback)
    {
      HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
    }

    return HSPUnityPluginController.hsp_cgp_checkPromotion(handlerNum);
  }

  ///<summary>
  ///- 현재 프로모션의 이벤트 문자열을 반환한다.
  /// <returns> HSPCGP.HSPPromotionInfo </returns>
  ///</summary>
  public static HSPCGP.HSPPromotionInfo GetPromotionInfo()
  {
    HSPUnityPlugin.Log("[HSPCGP] GetPromotionInfo");

    // A negative number means no promotion info is available, and the caller gets null. Each
    // non-null result is a new wrapper around the returned handle.
    int promotionInfoNum = HSPUnityPluginController.hsp_cgp_getPromotionInfo();

    if (promotionInfoNum < 0)
    {
      return null;
    }

    HSPCGP.HSPPromotionInfo promotionInfo = new HSPCGP.HSPPromotionInfo(promotionInfoNum);

    return promotionInfo;
  }

  ///<summary>
  ///- 프로모션에 대한 마케팅 정보를 수신한 후, 해당 정보를 활용하여 마케팅을 진행한다.
  /// <returns> 프로모션에 대한 마케팅 정보를 수신 여부 </returns>
  ///</summary>
  public static bool LaunchPromotion()
  {
    HSPUnityPlugin.Log("[HSPCGP] LaunchPromotion");

    return HSPUnityPluginController.hsp_cgp_launchPromotion();
  }

  ///<summary>
  ///- 프로모션에 대한 보상요청
  /// <returns> 보상 요청 이벤트 발생 여부 </returns>
  ///</summary>
  public static bool CompletePromotion()
  {
    HSPUnityPlugin.Log("[HSPCGP] CompletePromotion");

    return HSPUnityPluginController.hsp_cgp_completePromotion();
  }

  ///<summary>
  ///- 프로모션에 대한 보상요청
  /// <param name="isInstallPromotion"> 설치형 프로모션 여부 </param>
  /// <returns> 보상 요청 이벤트 발생 여부 </returns>
  ///</summary>
  public static bool CompletePromotion(bool isInstallPromotion)
  {
    HSPUnityPlugin.Log("[HSPCGP] CompletePromotion");

    // True completes the install-type promotion. False behaves exactly like CompletePromotion()
    // with no argument.
    if (isInstallPromotion)
    {
      return HSPUnityPluginController.hsp_cgp_completeInstallPromotion();
    }

    return HSPUnityPluginController.hsp_cgp_completePromotion();
  }

  ///<summary>
  ///- key와 value 형식의 사용자 정의 데이터를 전송을 요청한다.
  ///</summary>
  public static void SendCustomData(string key, long value, HSPSendCustomDataCB callback)
  {
    HSPUnityPlugin.Log("[HSPCGP] SendCustomData");

    int handlerNum = HSPUnityPluginController.getHandlerNum();

    if (null != callback)
    {
      HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
    }

    // The value is passed through as a 64-bit long, unchanged.
    HSPUnityPluginController.hsp_cgp_sendCustomData(key, value, handlerNum);
  }
};
