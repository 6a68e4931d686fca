/*
 * Builds the request bodies for sending item presents to friends, listing presents received from
 * friends and answering them, and turns the listing response into PresentItemContainer objects.
 * The three PresentItemsToFriends overloads all lead into the dictionary form, which writes one
 * JSON entry per target player. Every request goes through CallByTypeAorB with the player-ID token
 * method. CheckPresentedItemsFromFriends passes its response to
 * GetCheckPresentedItemsFromFriendsFromResponse. That method sets Id-bearing PlayerItemPresent
 * entries whose PlayerId is the sender, and RespondPresentedItemsFromFriends sends back exactly
 * those Id and PlayerId values along with Accepted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using TallaZa.Data.Json;
using TallaZa.Data.Dictionary;
using System.Text;

public class PresentItemAPI : APISingletonModel<PresentItemAPI>
{
  private const string API_NAME_PRESENT_ITEMS_TO_FRIENDS = "present_items_to_friends";
  private const string API_NAME_CHECK_PRESENTED_ITEMS_FROM_FRIENDS = "check_presented_items_from_friends";
  public const string API_NAME_RESPOND_PRESENTED_ITEMS_FROM_FRIENDS = "respond_presented_items_from_friends";
  public const string API_NAME_RECEIVE_LINE_ADS_REWARDS = "receive_line_ads_rewards";

  public const APIUtil.SendTokenMethod TOKEN_METHOD = APIUtil.SendTokenMethod.PlayerID;

  private const string POST_KEY_ID = "id";
  private const string POST_KEY_ACCEPTED = "accepted";
  private const string POST_KEY_FROM_PLAYER_ID = "from_player_id";
  private const string POST_KEY_TARGET_PLAYER_ID = "target_player_id";
  private const string POST_KEY_HSP_MEMBER_NO = "hsp_member_no";
  private const string POST_KEY_ITEMS = "items";
  private const string POST_KEY_ACTION_TYPE = "action_type";
  private const string POST_KEY_ITEM_ID = "item_id";
  private const string POST_KEY_QUANTITY = "quantity";
  private const string POST_KEY_BUILD_ID_1 = "build_id_1";
  private const string POST_KEY_BUILD_ID_2 = "build_id_2";
  private const string POST_KEY_BUILD_ID_3 = "build_id_3";
  private const string POST_KEY_HELP_TYPE_1 = "help_type_1";
  private const string POST_KEY_HELP_TYPE_2 = "help_type_2";
  private const string POST_KEY_HELP_TYPE_3 = "help_type_3";
  private const string POST_KEY_PRESENTED_DATE = "presented_date";
  /// <summary>
  /// Fixed-width timestamp format for presented_date: fourteen digits from year down to second with
  /// no separators; a value of any other shape makes ParseExact throw.
  /// </summary>
  private const string RESPONSE_DATETIME_FORMAT = "yyyyMMddHHmmss";
  private const string POST_KEY_PLAYER_LINE_ADS_REWARD_ID = "line_ads_rewards";

  /// <summary>
  /// Wraps a single present in a one-entry table keyed by its TargetPlayerId, so the request
  /// carries exactly one target object holding one item.
  /// </summary>
  public void PresentItemsToFriends (PlayerItemPresent presentItem, APICallback callback)
  {
    Dictionary<int, List<PlayerItemPresent>> presentItemTable = new Dictionary<int, List<PlayerItemPresent>> ();
    presentItemTable.Add (presentItem.TargetPlayerId, new List<PlayerItemPresent> () { presentItem });
    PresentItemsToFriends (presentItemTable, callback);
  }

  /// <summary>
  /// Groups by TargetPlayerId: presents for players 5, 5 and 8 become two target objects, 5 with
  /// two items and 8 with one. An empty sequence yields an empty array, which is still sent.
  /// </summary>
  public void PresentItemsToFriends (IEnumerable<PlayerItemPresent> presentItems, APICallback callback)
  {
    PresentItemsToFriends (presentItems.GroupBy (item => item.TargetPlayerId).ToDictionary (item => item.Key, item => item.ToList ()), callback);
  }

  /// <summary>
  /// Writes {name: [{target_player_id, items: [...]}, ...]} with one array entry per key, in the
  /// order the dictionary enumerates its keys.
  /// </summary>
  public void PresentItemsToFriends (Dictionary<int, List<PlayerItemPresent>> presentItemTable, APICallback callback)
  {
    StringBuilder builder = new StringBuilder ();
    JsonWriter jw = new JsonWriter (builder);
    jw.WriteObjectStart ();
    jw.WritePropertyName (API_NAME_PRESENT_ITEMS_TO_FRIENDS);
    jw.WriteArrayStart ();
    foreach (int playerId in presentItemTable.Keys) {
      jw.WriteObjectStart ();
      jw.WritePropertyName (POST_KEY_TARGET_PLAYER_ID);
      jw.Write (playerId);
      jw.WritePropertyName (POST_KEY_ITEMS);
      jw.WriteArrayStart ();
      List<PlayerItemPresent> itemList = presentItemTable [playerId];
      foreach (PlayerItemPresent item in itemList) {
        jw.WriteObjectStart ();
        jw.WritePropertyName (POST_KEY_ACTION_TYPE);
        jw.Write ((int)item.ActionType);
        jw.WritePropertyName (POST_KEY_ITEM_ID);
        // item_id is written as a JSON string rather than a number; a missing ItemId becomes the
        // quoted text null, not a JSON null.
        jw.Write (item.ItemId == null ? "null" : item.ItemId.Value.ToString ()); 
        jw.WritePropertyName (POST_KEY_QUANTITY);
        jw.Write (item.Quantity);
        jw.WritePropertyName ( POST_KEY_BUILD_ID_1);
        // Missing build and help values are sent as 0, so every item object always carries all six
        // fields.
        jw.Write ( item.BuildId1 == null ? 0 : item.BuildId1.Value);
        jw.WritePropertyName ( POST_KEY_BUILD_ID_2);
        jw.Write ( item.BuildId2 == null ? 0 : item.BuildId2.Value);
        jw.WritePropertyName ( POST_KEY_BUILD_ID_3);
        jw.Write ( item.BuildId3 == null ? 0 : item.BuildId3.Value);
        jw.WritePropertyName ( POST_KEY_HELP_TYPE_1);
        jw.Write ( item.HelpType1 == null ? 0 : item.HelpType1.Value);
        jw.WritePropertyName ( POST_KEY_HELP_TYPE_2);
        jw.Write ( item.HelpType2 == null ? 0 : item.HelpType2.Value);
        jw.WritePropertyName ( POST_KEY_HELP_TYPE_3);
        jw.Write ( item.HelpType3 == null ? 0 : item.HelpType3.Value);
        jw.WriteObjectEnd ();
      }
      jw.WriteArrayEnd ();
      jw.WriteObjectEnd ();
    }
    jw.WriteArrayEnd ();
    jw.WriteObjectEnd ();

    CallByTypeAorB (API_NAME_PRESENT_ITEMS_TO_FRIENDS, APIUtil.SendTokenMethod.PlayerID, builder.ToString (), callback);
  }

  public void CheckPresentedItemsFromFriends (Action<LSAPIResponse, List<PresentItemContainer>> callback)
  {
    StringBuilder builder = new StringBuilder ();
    JsonWriter jw = new JsonWriter (builder);
    jw.WriteObjectStart ();
    jw.WritePropertyName (API_NAME_CHECK_PRESENTED_ITEMS_FROM_FRIENDS);
    // The API name maps to the string "null", since this call takes no parameters.
    jw.Write ("null");

    jw.WriteObjectEnd ();

    // The callback always runs, whether the call succeeds or fails; on failure it receives an
    // empty list rather than null.
    CallByTypeAorB (API_NAME_CHECK_PRESENTED_ITEMS_FROM_FRIENDS, APIUtil.SendTokenMethod.PlayerID, builder.ToString (), (LSAPIResponse response) => {
      var itemPresents = new List<PresentItemContainer>();
     
      if (response.IsSucceeded) 
      {
         itemPresents = GetCheckPresentedItemsFromFriendsFromResponse (response);
      } else {
        SE9Logger.LogDebug("Response error !!!");
      }
         
      callback.Invoke(response, itemPresents);
    });
  }

  /// <summary>
  /// Expects data to be a list of objects, each holding items (a dictionary converted to a
  /// PlayerItemPresent), from_player_id, hsp_member_no and presented_date. A missing data list
  /// gives an empty result, but a missing key or a malformed value throws, and nothing here catches
  /// it.
  /// </summary>
  public List<PresentItemContainer> GetCheckPresentedItemsFromFriendsFromResponse (LSAPIResponse response)
  {
    List<PresentItemContainer> itemPresentsList = new List<PresentItemContainer>();
    DictionaryConverter dc = new DictionaryConverter();
    
    IList rData = response.GetValue<IList> (API_NAME_CHECK_PRESENTED_ITEMS_FROM_FRIENDS, "data");

    if (rData != null)
    {
      foreach (IDictionary rawItemPresent in rData)
      {
        PresentItemContainer container = new PresentItemContainer();

        IDictionary<string, object> itemData = (IDictionary<string, object>)rawItemPresent [POST_KEY_ITEMS];

        container.presentItemData = dc.CreateEntityFromDictionary<PlayerItemPresent>(itemData);
        // PlayerId is overwritten with the sender's id; RespondPresentedItemsFromFriends later
        // sends it back as from_player_id.
        container.presentItemData.PlayerId = Int32.Parse(rawItemPresent[POST_KEY_FROM_PLAYER_ID].ToString());
        container.hspMemberNo = rawItemPresent[POST_KEY_HSP_MEMBER_NO].ToString();
       
        string p_date = rawItemPresent[POST_KEY_PRESENTED_DATE].ToString();
        // A null format provider makes ParseExact use the current culture; the pattern is digits
        // only, so culture does not change the result.
        container.presentItemData.RequestDatetime = DateTime.ParseExact(p_date, RESPONSE_DATETIME_FORMAT, (IFormatProvider)null);

        itemPresentsList.Add(container);
      }
    }
    
    return itemPresentsList;
  }

  /// <summary>
  /// Reduces the response to its success flag for callers that only need to know whether the answer
  /// was accepted.
  /// </summary>
  public void RespondPresentedItemsFromFriends (PlayerItemPresent itemPresent, Action<bool> callback )
  {
    List<PlayerItemPresent> tmpData = new List<PlayerItemPresent>();
    tmpData.Add (itemPresent);

    RespondPresentedItemsFromFriends (tmpData, (LSAPIResponse resp) => {
      callback.Invoke(resp.IsSucceeded);
    });
  }

  public void RespondPresentedItemsFromFriends (IEnumerable<PlayerItemPresent> itemPresentsList, APICallback callback)
  {
    StringBuilder builder = new StringBuilder ();
    JsonWriter jw = new JsonWriter (builder);
    jw.WriteObjectStart ();
    jw.WritePropertyName (API_NAME_RESPOND_PRESENTED_ITEMS_FROM_FRIENDS);
    jw.WriteArrayStart ();
    // Accepted must have a value on every entry, because reading Value on an unset nullable throws
    // before anything is sent.
    foreach (PlayerItemPresent itemPresent in itemPresentsList) {
      jw.WriteObjectStart ();
      jw.WritePropertyName (POST_KEY_ID);
      jw.Write (itemPresent.Id);
      jw.WritePropertyName (POST_KEY_FROM_PLAYER_ID);
      jw.Write (itemPresent.PlayerId);
      jw.WritePropertyName (POST_KEY_ACCEPTED);
      jw.Write (itemPresent.Accepted.Value);
      jw.WriteObjectEnd ();
    }
    jw.WriteArrayEnd ();
    jw.WriteObjectEnd ();

    CallByTypeAorB (API_NAME_RESPOND_PRESENTED_ITEMS_FROM_FRIENDS, APIUtil.SendTokenMethod.PlayerID, builder.ToString (), callback);
  }
}
