using System.Collections.Generic;
using UnityEngine;

///<summary>
///- HSPCoin.cs
///- HSPCoin의 래퍼(wrapper)이다.
///</summary>
public class HSPCoin
{
  ///<summary>
  ///- 현재 재화 변경 이력 요청 시 호출 되는 callback.
  ///</summary>
  public interface HSPCoinActionCB
  {
    /// <summary>
    ///- 재화 변경 이력 응답 수신 시 호출.
    /// <param name="totalCoinBalance"> 총 재화 보유량 </param>
    /// <param name="result"> 응답 데이터 </param>
    ///</summary>
    void OnCoinAction(long totalCoinBalance, HSPResult result);
  };

  ///<summary>
  ///- 현재 재화 잔량 조회/리셋 요청 시 호출 되는 callback.
  ///</summary>
  public interface HSPQueryCoinBalanceCB
  {
    /// <summary>
    ///- 재화 잔량 조회/리셋 응답 수신 시 호출.
    /// <param name="freeCoinBalance"> 무상 재화 보유량 </param>
    /// <param name="paidCoinBalance"> 유료 재화 보유량 </param>
    /// <param name="totalCoinBalance"> 총 재화 보유량 </param>
    /// <param name="result"> 응답 데이터 </param>
    ///</summary>
    void OnQueryCoinBalance(long freeCoinBalance, long paidCoinBalance, long totalCoinBalance, HSPResult result);
  };

  ///<summary>
  ///- 현재 재화 마이그레이션 요청 시 호출 되는 callback.
  ///</summary>
  public interface HSPMigrateCoinCB
  {
    /// <summary>
    ///- 재화 마이그레이션 응답 수신 시 호출.
    /// <param name="freeCoinBalance"> 무상 재화 보유량 </param>
    /// <param name="paidCoinBalance"> 유료 재화 보유량 </param>
    /// <param name="totalCoinBalance"> 총 재화 보유량 </param>
    /// <param name="result"> 응답 데이터 </param>
    ///</summary>
    void OnCoinMigration(long freeCoinBalance, long paidCoinBalance, long totalCoinBalance, HSPResult result);
  };

  ///<summary>
  ///- 재화 변경 이력 조회 요청 시 호출 되는 callback.
  ///</summary>
  public interface HSPQueryCoinHistoryCB
  {
    /// <summary>
    ///- 재화 변경 이력 조회 응답 수신 시 호출.
    /// <param name="coinHistoryList"> 재화 변경 이력 </param>
    /// <param name="freeCoinBalance"> 무상 재화 보유량 </param>
    /// <param name="paidCoinBalance"> 유료 재화 보유량 </param>
    /// <param name="totalCoinBalance"> 총 재화 보유량 </param>
    /// <param name="result"> 응답 데이터 </param>
    ///</summary>
    void OnQueryCoinHistory(List<HSPCoinHistory> coinHistoryList, long freeCoinBalance, long paidCoinBalance, long totalCoinBalance, HSPResult result);
  };


  /// <summary>
  /// Handle of the native coin object. All instance members work through it, and no coin data is
  /// kept on the managed side.
  /// </summary>
  int mCoinNum;

  /// <summary>
  /// - HSPCoin의 Constructor
  /// </summary>
  public HSPCoin(int coinNum)
  {
    HSPUnityPlugin.Log("[HSPCoin] HSPCoin : " + coinNum);
    mCoinNum = coinNum;
  }

  /// <summary>
  /// Queues the handle for native release when the garbage collector finalizes this wrapper. The
  /// timing is not under the caller's control.
  /// </summary>
  ~HSPCoin()
  {
    HSPUnityPlugin.Log("[HSPCoin] ~HSPCoin : " + mCoinNum);
    lock (HSPUnityPluginController.sReleaseObjectList) HSPUnityPluginController.sReleaseObjectList.Add(mCoinNum);
  }

  /// <summary>
  ///- HSPCoin을 문자열로 변환해서 반환
  /// <returns> HSPCoin을 JSON형식으로 표현해서 반환 </returns>
  ///</summary>
  public override string ToString()
  {
    string str = HSPUnityPluginController.hsp_coin_toString(mCoinNum);
    HSPUnityPlugin.Log("[HSPCoin] ToString : " + str);

    return str;
  }

  /// <summary> 
  ///- CoinMap에 데이터 정보를 입력해서 HSPCoin객체를 생성하여 반환한다.
  /// <param name="coinDataDictionary"> 추가, 소멸시킬 재화와 관련된 정보들을 모은 Map </param>
  /// <returns> 생성 실패 : null, 생성 성공 : HSPCoin아이템 </returns>
  ///</summary>
  public static HSPCoin CreateCoinInstance(Dictionary<string, object> coinDataDictionary)
  {
    // Entries are split by their exact runtime type into three key/value list pairs: string, int
    // and long. Entries of any other type, such as a short or a double, are dropped without
    // notice. A null value throws at GetType.
    HSPUnityPlugin.Log("[HSPCoin] CreateCoinInstance");

    List<string> strValueKeyList = new List<string>();
    List<string> strValueList = new List<string>();

    List<string> intValueKeyList = new List<string>();
    List<int> intValueList = new List<int>();

    List<string> longValueKeyList = new List<string>();
    List<long> longValueList = new List<long>();

    foreach (KeyValuePair<string, object> item in coinDataDictionary)
    {
      // Matching uses the full type name, so a boxed 5 lands in the int lists while 5L lands in
      // the long lists. The literal's type therefore decides which native array carries the entry.
      if (string.Compare(item.Value.GetType().ToString(), "System.String") == 0)
      {
        strValueKeyList.Add(item.Key);
        strValueList.Add((string)item.Value);
      }
      else if (string.Compare(item.Value.GetType().ToString(), "System.Int32") == 0)
      {
        intValueKeyList.Add(item.Key);
        intValueList.Add((int)item.Value);
      }
      else if (string.Compare(item.Value.GetType().ToString(), "System.Int64") == 0)
      {
        longValueKeyList.Add(item.Key);
        longValueList.Add((long)item.Value);
      }
    }

    // Each list is copied to an array in insertion order, so key i still lines up with value i
    // within each of the three pairs.
    string[] strKeyArray = new string[strValueKeyList.Count];
    int index = 0;
    foreach (string key in strValueKeyList)
    {
      strKeyArray[index] = key;
      index++;
    }

    string[] strArray = new string[strValueList.Count];
    index = 0;
    foreach (string key in strValueList)
    {
      strArray[index] = key;
      index++;
    }

    string[] intKeyArray = new string[intValueKeyList.Count];
    index = 0;
    foreach (string key in intValueKeyList)
    {
      intKeyArray[index] = key;
      index++;
    }

    int[] intArray = new int[intValueList.Count];
    index = 0;
    foreach (int key in intValueList)
    {
      intArray[index] = key;
      index++;
    }

    string[] longKeyArray = new string[longValueKeyList.Count];
    index = 0;
    foreach (string key in longValueKeyList)
    {
      longKeyArray[index] = key;
      index++;
    }

    long[] longArray = new long[longValueList.Count];
    index = 0;
    foreach (long key in longValueList)
    {
      longArray[index] = key;
      index++;
    }

    int coinNum = HSPUnityPluginController.hsp_coin_createCoinInstance(strKeyArray, strArray, intKeyArray, intArray, longKeyArray, longArray);
    // -1 from the native side means creation failed, and null is returned instead of a wrapper.
    if (coinNum == -1)
    {
      return null;
    }

    HSPCoin coin = new HSPCoin(coinNum);

    return coin;
  }

  /// <summary>
  ///- 현재 HSPCoin의 생성시점 데이터를 복원해서 문자열셋으로 반환한다.(HSPCoin을 원래 데이터셋으로 환원할 때 사용)
  /// <returns> 문자열셋 </returns>
  ///</summary>
  public Dictionary<string, object> GetCoinDataMap()
  {
    HSPUnityPlugin.Log("[HSPCoin] GetCoinDataMap");

    Dictionary<string, object> dataDictionary = new Dictionary<string, object>();
    // The string is read front to back by ref helpers that consume it as they go. The layout is a
    // count then that many string/string pairs, then a count and string/int pairs, then a count
    // and string/long pairs. The read order must stay strings, ints, longs.
    string coinDataMap = HSPUnityPluginController.hsp_coin_getCoinDataMap(mCoinNum);

    // When the native side returns null, an empty dictionary is returned rather than null.
    if (null != coinDataMap)
    {
      int count = 0;

      HSPUnityPlugin.GetIntValue(ref coinDataMap, ref count);
      for (int i = 0; i < count; ++i)
      {
        string key = string.Empty;
        string value = string.Empty;

        HSPUnityPlugin.GetStringValue(ref coinDataMap, ref key);
        HSPUnityPlugin.GetStringValue(ref coinDataMap, ref value);

        // Dictionary.Add throws if the same key appears twice, including across the three
        // sections.
        dataDictionary.Add(key, value);
      }

      HSPUnityPlugin.GetIntValue(ref coinDataMap, ref count);
      for (int i = 0; i < count; ++i)
      {
        string key = string.Empty;
        int value = 0;

        HSPUnityPlugin.GetStringValue(ref coinDataMap, ref key);
        HSPUnityPlugin.GetIntValue(ref coinDataMap, ref value);

        dataDictionary.Add(key, value);
      }

      HSPUnityPlugin.GetIntValue(ref coinDataMap, ref count);
      for (int i = 0; i < count; ++i)
      {
        string key = string.Empty;
        long value = 0;

        HSPUnityPlugin.GetStringValue(ref coinDataMap, ref key);
        HSPUnityPlugin.GetLongValue(ref coinDataMap, ref value);

        dataDictionary.Add(key, value);
      }
    }

    return dataDictionary;
  }

  ///<summary>
  ///- 추가시킬 재화와 관련된 정보들을 입력해서 HSPCoin을 생성 한다.
  /// <param name="coinTypeCode"> 재화 타입 코드 </param>
  /// <param name="amount"> 추가 변동치 </param>
  /// <param name="memo"> 부가적 메모 </param>
  /// <returns> 생성 실패 : null, 생성 성공 : HSPCoin </returns>
  ///</summary>
  public static HSPCoin CreateAddCoin(string coinTypeCode, long amount, string memo)
  {
    HSPUnityPlugin.Log("[HSPCoin] CreateAddCoin");

    // The first argument is a fixed number sent on every add call. The remove and send creators
    // pass no such value.
    int coinNum = HSPUnityPluginController.hsp_coin_createAddCoin(2968, coinTypeCode, amount, memo);
    if (coinNum == -1)
    {
      return null;
    }

    HSPCoin coin = new HSPCoin(coinNum);

    return coin;
  }

  ///<summary>
  ///- 소멸시킬 재화와 관련된 정보들을 입력해서 HSPCoin을 생성 한다.
  /// <param name="coinTypeCode"> 재화 타입 코드 </param>
  /// <param name="itemTypeCode"> 소진 대상 아이템 타입 코드 </param>
  /// <param name="amount"> 소멸 변동치 </param>
  /// <param name="memo"> 부가적 메모 </param>
  /// <returns> 생성 실패 : null, 생성 성공 : HSPCoin </returns>
  ///</summary>
  public static HSPCoin CreateRemoveCoin(string coinTypeCode, string itemTypeCode, long amount, string memo)
  {
    HSPUnityPlugin.Log("[HSPCoin] CreateRemoveCoin");

    int coinNum = HSPUnityPluginController.hsp_coin_createRemoveCoin(coinTypeCode, itemTypeCode, amount, memo);
    if (coinNum == -1)
    {
      return null;
    }

    HSPCoin coin = new HSPCoin(coinNum);

    return coin;
  }

  /// <summary>
  ///- 재화 선물 HSPCoin을 생성 한다.
  /// <param name="receiveMemberNo"> 선물 받는 유저의 회원번호 </param>
  /// <param name="coinTypeCode"> 재화 타입 코드 </param>
  /// <param name="amount"> 전송 변동치 </param>
  /// <param name="memo"> 부가적 메모 </param>
  /// <returns> 생성 실패 : null, 생성 성공 : HSPCoin </returns>
  ///</summary>
  public static HSPCoin CreateSendCoin(long receiveMemberNo, string coinTypeCode, long amount, string memo)
  {
    HSPUnityPlugin.Log("[HSPCoin] CreateSendCoin");

    int coinNum = HSPUnityPluginController.hsp_coin_createSendCoin(receiveMemberNo, coinTypeCode, amount, memo);
    if (coinNum == -1)
    {
      return null;
    }

    HSPCoin coin = new HSPCoin(coinNum);

    return coin;
  }

  ///<summary>
  ///- 현재 HSPCoin을 서버로 전송하고 결과를 수신 요청을 한다.
  /// <param name="callback"> 결과 콜벡 </param>
  ///</summary>
  public void RequestCoinAction(HSPCoinActionCB callback)
  {
    HSPUnityPlugin.Log("[HSPCoin] RequestCoinAction");

    // Sends this coin's prepared action. The resulting total balance arrives in OnCoinAction.
    int handlerNum = HSPUnityPluginController.getHandlerNum();

    if (null != callback)
    {
      HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
    }

    HSPUnityPluginController.hsp_coin_requestCoinAction(mCoinNum, handlerNum);
  }

  ///<summary>
  ///- 게임을 삭제하고 다시 설치 후 트랜잭션 워터마크와 유저의 현재 보유 재화 잔량 랭킹정보를 리셋함.
  /// <param name="coinTypeCode"> 재화 타입 코드 </param>
  ///</summary>
  public static void ResetCoin(string coinTypeCode, HSPCoinActionCB callback)
  {
    HSPUnityPlugin.Log("[HSPCoin] ResetCoin");

    int handlerNum = HSPUnityPluginController.getHandlerNum();

    if (null != callback)
    {
      HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
    }

    // The reply comes through the same HSPCoinActionCB interface as RequestCoinAction, carrying
    // only the total balance.
    HSPUnityPluginController.hsp_coin_resetCoin(coinTypeCode, handlerNum);
  }

  ///<summary>
  ///- 쿠키를 활용해서 이전 게임 데이터의 재화 30% 정보를 basket서버에 저장함.
  /// <param name="coinTypeCode"> 재화 타입 코드 </param>
  /// <param name="balance"> 마이그레이션 보유량 </param>
  /// <param name="callback"> 결과 콜벡 </param>
  ///</summary>
  public static void MigrateCoin(string coinTypeCode, long balance, HSPMigrateCoinCB callback)
  {
    HSPUnityPlugin.Log("[HSPCoin] MigrateCoin");

    int handlerNum = HSPUnityPluginController.getHandlerNum();

    if (null != callback)
    {
      HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
    }

    HSPUnityPluginController.hsp_coin_migrateCoin(coinTypeCode, balance, handlerNum);
  }


  ///<summary>
  ///- 현재 특정 게임에서 HSP 서버에 기록된 재화 보유량을 요청
  /// <param name="coinTypeCode"> 재화 타입 코드 </param>
  /// <param name="callback"> 결과 콜벡 </param>
  ///</summary>
  public static void QueryCoinBalance(string coinTypeCode, HSPQueryCoinBalanceCB callback)
  {
    HSPUnityPlugin.Log("[HSPCoin] QueryCoinBalance");

    int handlerNum = HSPUnityPluginController.getHandlerNum();

    if (null != callback)
    {
      HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
    }

    // Reads the balance recorded on the server. QueryCachedCoinBalance below reads the client-held
    // copy instead, which may differ.
    HSPUnityPluginController.hsp_coin_queryCoinBalance(coinTypeCode, handlerNum);
  }

  ///<summary>
  ///- 현재 특정 게임에서 Client 컨텍스트에 저장되어 있는 재화 보유량을 요청
  /// <param name="coinTypeCode"> 재화 타입 코드 </param>
  /// <param name="callback"> 결과 콜벡 </param>
  ///</summary>
  public static void QueryCachedCoinBalance(string coinTypeCode, HSPQueryCoinBalanceCB callback)
  {
    HSPUnityPlugin.Log("[HSPCoin] QueryCachedCoinBalance");

    int handlerNum = HSPUnityPluginController.getHandlerNum();

    if (null != callback)
    {
      HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
    }

    HSPUnityPluginController.hsp_coin_queryCachedCoinBalance(coinTypeCode, handlerNum);
  }

  ///<summary>
  ///- 특정 유저의 한정된 기간 동안 재화 변경 이력을 조회한다.
  /// <param name="coinTypeCode"> 재화 타입 코드 </param>
  /// <param name="historyTypeCode"> 유저 재화 변경 이력의 타입(1:충전, 2:소멸, 3:소멸(소진 정보 없이), 4:소멸(선물하기시 물리적 차감), 5:자동충전, 6:소멸(유통기한 경과)) </param>
  /// <param name="sequenceOffset"> 조회 시작 시퀀스(-1이면 최근 시퀀스부터) </param>
  /// <param name="count"> 조회 레코드 수(0~100의 값) </param>
  /// <param name="callback"> 결과 콜벡 </param>
  ///</summary>
  public static void QueryCoinHistory(string coinTypeCode, int historyTypeCode, long sequenceOffset, int count, HSPQueryCoinHistoryCB callback)
  {
    HSPUnityPlugin.Log("[HSPCoin] QueryCoinHistory");

    int handlerNum = HSPUnityPluginController.getHandlerNum();

    if (null != callback)
    {
      HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
    }

    // Per the summary, count must be 0 to 100 and a sequenceOffset of -1 starts from the latest
    // record. Neither is checked here; both are passed on as given.
    HSPUnityPluginController.hsp_coin_queryCoinHistory(coinTypeCode, historyTypeCode, sequenceOffset, count, handlerNum);
  }
};
