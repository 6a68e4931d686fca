/*
 * Sends the purchase calls: fetching the items that can be bought with real money, recording a
 * completed real-money transaction, and checking a store receipt with the server. Each request
 * body is a JSON object keyed by its API name and goes through CallByTypeAorB with the player-ID
 * token method. Two private GetStringForData overloads build the bodies, one for the transaction
 * record and one for the receipt check. The response handlers reduce the server reply to either a
 * success flag or a list of RealMoneyItem.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using TallaZa.Data.Dictionary;

public class PurchaseAPI : APISingletonModel<PurchaseAPI>
{
  private const string API_NAME_GET_REAL_MONEY_INFO = "get_real_money_info";
  private const string API_NAME_SAVE_REAL_MONEY_RECEIPT = "save_real_money_transaction";
	private const string API_NAME_CHAECK_STORE_RECEIPT = "check_store_receipt";

  public const APIUtil.SendTokenMethod TOKEN_METHOD = APIUtil.SendTokenMethod.PlayerID;
	
	private const string POST_KEY_RESULT = "result";
	private const string POST_KEY_TRANSACTION_DATETIME = "transaction_datetime";
	private const string POST_KEY_REAL_MONEY = "real_money";
	private const string POST_KEY_MARBLE = "marble";
	private const string POST_KEY_TOKEN = "token";

	private const string POST_KEY_PLAYER_ID = "player_id";
	private const string POST_KEY_ITEM_ID = "item_id";
	private const string POST_KEY_QUANTITY = "quantity";
	private const string POST_KEY_SINGLE_PRICE = "single_price";
	private const string POST_KEY_AMOUNT_CHARGED = "amount_charged";
	private const string POST_KEY_RECEIPT = "receipt";
	
	/// <summary>
	/// Field names read from the data object of the check_store_receipt response.
	/// </summary>
	private const string DATA_KEY_ACCESS = "access";
	private const string DATA_KEY_STATUS = "status";

  	/// <summary>
  	/// In CheckStoreReceipt only OK counts as success; every other access value leads to false.
  	/// </summary>
  	private const string ACCESS_CODE_OK = "OK";
	private const string ACCESS_CODE_NG = "NG";
	private const string ACCESS_CODE_404 = "404";
	private const string ACCESS_CODE_500 = "500";
	private const string ACCESS_CODE_TIME_OUT = "TIME_OUT";

  /// <summary>
  /// Gets the real money information.
  /// </summary>
  public void GetRealMoneyInfo (Action<bool, List<RealMoneyItem>> callback)
  {
    StringBuilder builder = new StringBuilder ();
    JsonWriter jw = new JsonWriter (builder);
    jw.WriteObjectStart ();
    jw.WritePropertyName (API_NAME_GET_REAL_MONEY_INFO);
    jw.Write ((string)"null");
    jw.WriteObjectEnd ();

    // The callback always runs; on failure the list is empty rather than null.
    CallByTypeAorB (API_NAME_GET_REAL_MONEY_INFO, APIUtil.SendTokenMethod.PlayerID, builder.ToString (), (LSAPIResponse response) => {
      var returnList = new List<RealMoneyItem>();
      if (response.IsSucceeded) 
      {
        returnList = GetPurchaseDataFromJsonData (response);
      }
      callback.Invoke(response.IsSucceeded, returnList);
    });
  }

  /// <summary>
  /// Reads the array at get_real_money_info.data.real_money_items and converts each entry to a
  /// RealMoneyItem. Any exception, such as an entry that is not a string-keyed dictionary, is
  /// logged. Items converted before the failing entry are still returned.
  /// </summary>
  public List<RealMoneyItem> GetPurchaseDataFromJsonData (LSAPIResponse response)
  {
    List<RealMoneyItem> returnList = new List<RealMoneyItem>();
    try
    {
      IList rawDic = response.GetValue <IList>(API_NAME_GET_REAL_MONEY_INFO, "data", "real_money_items");
      if (rawDic != null)
      {
        DictionaryConverter dc = new DictionaryConverter ();
        foreach (IDictionary<string, object> item in rawDic)
        {
          RealMoneyItem s = dc.CreateEntityFromDictionary<RealMoneyItem> (item);
          returnList.Add (s);
        }
      }
    }
    catch (Exception e)
    {
      SE9Logger.LogError ("MarbleMenuInformation not data.", e);
    }
    return returnList;
  }
  /// <summary>
  /// save player'info
  /// </summary>
  public void SavePlayerRealMoneyTransactions (RealMoneyItem purchaseData, APICallback callback)
  {
    string poststring = GetStringForData (purchaseData);

    CallByTypeAorB (API_NAME_SAVE_REAL_MONEY_RECEIPT, APIUtil.SendTokenMethod.PlayerID, poststring, callback);
  }

  /// <summary>
  /// Body for save_real_money_transaction: result is always 1, the timestamp is taken at build time
  /// from LSDateTime.JapanNow in yyyy/MM/dd HH:mm:ss form, and price and marble come from the item.
  /// </summary>
  private string GetStringForData (RealMoneyItem purchaseData)
  {
    StringBuilder builder = new StringBuilder ();
    JsonWriter jw_data = new JsonWriter (builder);

    jw_data.WriteObjectStart ();
    jw_data.WritePropertyName (API_NAME_SAVE_REAL_MONEY_RECEIPT);
    jw_data.WriteObjectStart ();

    jw_data.WritePropertyName (POST_KEY_RESULT);
    jw_data.Write (1);
    
    jw_data.WritePropertyName (POST_KEY_TRANSACTION_DATETIME);
    jw_data.Write (LSDateTime.JapanNow.ToString ("yyyy/MM/dd HH:mm:ss"));


    jw_data.WritePropertyName (POST_KEY_REAL_MONEY);
    jw_data.Write (purchaseData.Price);

    jw_data.WritePropertyName (POST_KEY_MARBLE);
    jw_data.Write (purchaseData.Marble);


    jw_data.WriteObjectEnd ();
    jw_data.WriteObjectEnd ();

    return builder.ToString ();
  }

  /// <summary>
  /// OnFinish receives true only when the call succeeds, a data object is present and its access
  /// field equals OK; every other path, including a missing data object, reports false.
  /// </summary>
  public void CheckStoreReceipt (string receipt, RealMoneyItem purchaseData, Action<bool> OnFinish)
  {
    string poststring = GetStringForData (receipt, purchaseData);

    CallByTypeAorB (API_NAME_CHAECK_STORE_RECEIPT, APIUtil.SendTokenMethod.PlayerID, poststring, (LSAPIResponse response) => {

      Dictionary<string, object> checkData = null;
      if(response.IsSucceeded)
      {
        checkData = response.GetValue<Dictionary<string, object>> (API_NAME_CHAECK_STORE_RECEIPT, "data");
      }
      if(checkData != null)
      {
        string access = (string)checkData [DATA_KEY_ACCESS];
        // status is only written to the debug log and does not affect the outcome.
        int status = (int)checkData [DATA_KEY_STATUS];

        SE9Logger.LogDebug (string.Format ("check_store_receipt -> access : {0}, statue : {1}", access, status));

        if(access == ACCESS_CODE_OK)
        {
          OnFinish.Invoke (true);
          return;
        }
      }

      OnFinish.Invoke (false);
    });
  }

  /// <summary>
  /// Body for check_store_receipt: quantity is fixed at 1, so amount_charged equals single_price;
  /// for a price of 120, both fields are 120. The player id is read from the current game context
  /// at the moment the body is built.
  /// </summary>
  private string GetStringForData (string receipt, RealMoneyItem purchaseData)
  {
    SE9Logger.LogDebug (string.Format ("GetStringForData"));

    StringBuilder builder = new StringBuilder ();
    JsonWriter jw_data = new JsonWriter (builder);

    jw_data.WriteObjectStart ();
    jw_data.WritePropertyName (API_NAME_CHAECK_STORE_RECEIPT);
    jw_data.WriteObjectStart ();

    jw_data.WritePropertyName (POST_KEY_PLAYER_ID);
    jw_data.Write (LSGameManager.GameContext.Player.Id);

    jw_data.WritePropertyName (POST_KEY_ITEM_ID);
    jw_data.Write (purchaseData.Id);

    jw_data.WritePropertyName (POST_KEY_QUANTITY);
    jw_data.Write (1);

    jw_data.WritePropertyName (POST_KEY_SINGLE_PRICE);
    jw_data.Write (purchaseData.Price);

    jw_data.WritePropertyName (POST_KEY_AMOUNT_CHARGED);
    jw_data.Write (purchaseData.Price * 1);

    jw_data.WritePropertyName (POST_KEY_RECEIPT);
    jw_data.Write (receipt);

    jw_data.WriteObjectEnd ();
    jw_data.WriteObjectEnd ();

    return builder.ToString ();
  }

}
