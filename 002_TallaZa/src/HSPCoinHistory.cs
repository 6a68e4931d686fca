using UnityEngine;

///<summary>
///- HSPCoinHistory.cs
///- HSPCoinHistory의 래퍼(wrapper)이다.
///</summary>
public class HSPCoinHistory
{
  /// <summary>
  /// Handle of the native history record. Each getter crosses to native on every call, and nothing
  /// is cached, so repeated reads repeat the call.
  /// </summary>
  int mCoinHistoryNum;

  /// <summary>
  /// - HSPCoinHistory의 Constructor
  /// </summary>
  public HSPCoinHistory(int coinHistoryNum)
  {
    HSPUnityPlugin.Log("[HSPCoinHistory] HSPCoinHistory : " + coinHistoryNum);
    mCoinHistoryNum = coinHistoryNum;
  }

  /// <summary>
  /// Queues the handle for native release when this wrapper is finalized. The native record stays
  /// valid until that list is processed.
  /// </summary>
  ~HSPCoinHistory()
  {
    HSPUnityPlugin.Log("[HSPCoinHistory] ~HSPCoinHistory : " + mCoinHistoryNum);
    HSPUnityPluginController.sReleaseObjectList.Add(mCoinHistoryNum);
  }

  /// <summary>
  ///- HSPCoinHistory을 문자열로 변환해서 반환
  /// <returns> HSPCoinHistory을 JSON형식으로 표현해서 반환 </returns>
  ///</summary>
  public override string ToString()
  {
    HSPUnityPlugin.Log("[HSPCoinHistory] ToString");

    return HSPUnityPluginController.hsp_coinHistory_toString(mCoinHistoryNum);
  }

  ///<summary>
  ///- 재화 관련 Sequence 반환
  /// <returns> 재화 관련 Sequence </returns>
  ///</summary>
  public long GetSequence()
  {
    HSPUnityPlugin.Log("[HSPCoinHistory] GetSequence");

    return HSPUnityPluginController.hsp_coinHistory_getSequence(mCoinHistoryNum);
  }

  ///<summary>
  ///- 재화 관련 CheckSum 반환
  /// <returns> 재화 관련 CheckSum </returns>
  ///</summary>
  public string GetCheckSum()
  {
    HSPUnityPlugin.Log("[HSPCoinHistory] GetCheckSum");

    return HSPUnityPluginController.hsp_coinHistory_getCheckSum(mCoinHistoryNum);
  }

  ///<summary>
  ///- 게임 번호 반환
  /// <returns> 게임 번호 </returns>
  ///</summary>
  public int GetGameNo()
  {
    HSPUnityPlugin.Log("[HSPCoinHistory] GetGameNo");

    return HSPUnityPluginController.hsp_coinHistory_getGameNo(mCoinHistoryNum);
  }

  ///<summary>
  ///- 이용자 식별 번호 반환
  /// <returns> 이용자 식별 번호 </returns>
  ///</summary>
  public long GetMemberNo()
  {
    HSPUnityPlugin.Log("[HSPCoinHistory] GetMemberNo");

    return HSPUnityPluginController.hsp_coinHistory_getMemberNo(mCoinHistoryNum);
  }

  ///<summary>
  ///- 화폐 타입 코드 반환
  /// <returns> 화폐 타입 코드 </returns>
  ///</summary>
  public string GetCoinTypeCode()
  {
    HSPUnityPlugin.Log("[HSPCoinHistory] GetCoinTypeCode");

    return HSPUnityPluginController.hsp_coinHistory_getCoinTypeCode(mCoinHistoryNum);
  }

  ///<summary>
  ///- 아이템 타입 코드 반환
  /// <returns> 아이템 타입 코드 </returns>
  ///</summary>
  public string GetItemTypeCode()
  {
    HSPUnityPlugin.Log("[HSPCoinHistory] GetItemTypeCode");

    return HSPUnityPluginController.hsp_coinHistory_getItemTypeCode(mCoinHistoryNum);
  }

  ///<summary>
  ///- 화폐, 아이템 등의 변동치 반환
  /// <returns> 화폐, 아이템 등의 변동치 </returns>
  ///</summary>
  public long GetAmount()
  {
    HSPUnityPlugin.Log("[HSPCoinHistory] GetAmount");

    return HSPUnityPluginController.hsp_coinHistory_getAmount(mCoinHistoryNum);
  }

  ///<summary>
  ///- 유저가 보유하고 있는 재화 합계 반환
  /// <returns> 유저가 보유하고 있는 재화 합계 </returns>
  ///</summary>
  public long GetTotalCoinBalance()
  {
    HSPUnityPlugin.Log("[HSPCoinHistory] GetTotalCoinBalance");

    return HSPUnityPluginController.hsp_coinHistory_getTotalCoinBalance(mCoinHistoryNum);
  }

  ///<summary>
  ///- 선물하기 요청자의 이용자 식별 번호 반환
  /// <returns> 선물하기 요청자의 이용자 식별 번호 </returns>
  ///</summary>
  public long GetSenderMemberNo()
  {
    HSPUnityPlugin.Log("[HSPCoinHistory] GetSenderMemberNo");

    return HSPUnityPluginController.hsp_coinHistory_getSenderMemberNo(mCoinHistoryNum);
  }

  ///<summary>
  ///- 사용자가 접속한 IP로 확인된 국가코드 반환
  /// <returns> 사용자가 접속한 IP로 확인된 국가코드 </returns>
  ///</summary>
  public string GetCountryCode()
  {
    HSPUnityPlugin.Log("[HSPCoinHistory] GetCountryCode");

    return HSPUnityPluginController.hsp_coinHistory_getCountryCode(mCoinHistoryNum);
  }

  ///<summary>
  ///- 변경된 이유의 타입 코드 반환 (반환값 : 결제, 게임 내 지급(운영자 툴), 게임 내 지급(핫마켓), 게임 내 차감, CS 처리(지급), CS 처리(차감), 이벤트 및 행사 지급, 이벤트 및 행사 차감, 개발자 테스트 처리, 개발자 지급, 선물 구매, 선물 받음, 선물 보냄, 동기화, 초기화, CS에 의해 선물을 거부함, CS에 의해 선물을 환불함, CS에 의해 선물을 재시도함, 게임 미사용자 보상)
  /// <returns> 변경된 이유의 타입 코드 </returns>
  ///</summary>
  public int GetReasonTypeCode()
  {
    HSPUnityPlugin.Log("[HSPCoinHistory] GetReasonTypeCode");

    // Returns the raw int code. Which number stands for which listed reason is decided natively.
    return HSPUnityPluginController.hsp_coinHistory_getReasonTypeCode(mCoinHistoryNum);
  }

  ///<summary>
  ///- 유저와 교감하는 메시지 반환
  /// <returns> 유저와 교감하는 메시지 </returns>
  ///</summary>
  public string GetMemo()
  {
    HSPUnityPlugin.Log("[HSPCoinHistory] GetMemo");

    return HSPUnityPluginController.hsp_coinHistory_getMemo(mCoinHistoryNum);
  }

  ///<summary>
  ///- 환불 관련 Sequence 반환
  /// <returns> 환불 관련 Sequence </returns>
  ///</summary>
  public long GetRefundSequence()
  {
    HSPUnityPlugin.Log("[HSPCoinHistory] GetRefundSequence");

    return HSPUnityPluginController.hsp_coinHistory_getRefundSequence(mCoinHistoryNum);
  }

  ///<summary>
  ///- 이력 등록 시간 반환
  /// <returns> 이력 등록 시간 </returns>
  ///</summary>
  public long GetRegisterTime()
  {
    HSPUnityPlugin.Log("[HSPCoinHistory] GetRegisterTime");

    return HSPUnityPluginController.hsp_coinHistory_getRegisterTime(mCoinHistoryNum);
  }


  ///<summary>
  ///- HSPCoinHistory의 추가 데이터 반환 (추가 데이터가 없을시 null 반환)
  /// <returns> HSPCoinHistory의 추가 데이터 </returns>
  ///</summary>
  public string GetReserved()
  {
    HSPUnityPlugin.Log("[HSPCoinHistory] GetReserved");

    // This may return null when the record has no extra data, so check the result before using it.
    return HSPUnityPluginController.hsp_coinHistory_getReserved(mCoinHistoryNum);
  }
};
