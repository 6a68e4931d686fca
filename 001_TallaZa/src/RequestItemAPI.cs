/*
 * Sends item requests to one friend and answers item requests received from friends.
 * RequestItemsToFriends builds a single-target body listing item ids.
 * RespondRequestedItemsFromFriends serializes PlayerItemRequest entities through EntityJsonUtils.
 * Both send through CallByTypeAorB with the player-ID token method. Both can also return without
 * calling the server or the callback.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using LitJson;
using TallaZa.Data.Json;

public class RequestItemAPI : APISingletonModel<RequestItemAPI>
{
  private const string API_NAME_REQUEST_ITEMS_TO_FRIENDS = "request_items_to_friends";
  private const string API_NAME_CHECK_REQUESTED_ITEMS_FROM_FRIENDS = "check_requested_items_from_friends";
  private const string API_NAME_RESPOND_REQUESTED_ITEMS_FROM_FRIENDS = "respond_requested_items_from_friends";
  
  public const APIUtil.SendTokenMethod TOKEN_METHOD = APIUtil.SendTokenMethod.PlayerID;

  private const string POST_KEY_PLAYER_ID = "player_id";
  private const string POST_KEY_ITEMS = "items";
  private const string POST_KEY_ITEM_ID = "item_id";
  private const string POST_KEY_QUANTITY = "quantity";
  private const string POST_KEY_PRESENT_TYPE = "present_type";
  private const string POST_KEY_REWARD_TYPE = "reward_type";
  private const string POST_KEY_BUILDING_ID = "building_id";

  public void RequestItemsToFriends(int targetPlayerId, int itemId, int quantity, APICallback callback)
  {
    // Wraps the single id and quantity in one-element lists, which always pass the length check.
    RequestItemsToFriends(targetPlayerId, new List<int>(){itemId}, new List<int>(){quantity}, callback);
  }

  public void RequestItemsToFriends(int targetPlayerId, List<int> itemIdList, List<int> quantityList, APICallback callback)
  {
    // If the two lists differ in length, nothing is sent and the callback is never invoked.
    if (itemIdList.Count == quantityList.Count)
    {
      StringBuilder builder = new StringBuilder();
      JsonWriter jw = new JsonWriter(builder);

      jw.WriteObjectStart();
      jw.WritePropertyName(API_NAME_REQUEST_ITEMS_TO_FRIENDS);
      // The top-level value is an array holding one object for the single target player.
      jw.WriteArrayStart();
      jw.WriteObjectStart();
      {
        jw.WritePropertyName(POST_KEY_PLAYER_ID);
        jw.Write(targetPlayerId);
        
        jw.WritePropertyName(POST_KEY_ITEMS);
        jw.WriteArrayStart();
        // Item objects are written in list order, one per id.
        for(int i = 0; i < itemIdList.Count; i++)
        {
          jw.WriteObjectStart();
          {

            jw.WritePropertyName(POST_KEY_ITEM_ID);
            jw.Write(itemIdList[i]);
            
          }
          jw.WriteObjectEnd();
        }
        jw.WriteArrayEnd();
      }
      jw.WriteObjectEnd();
      jw.WriteArrayEnd();
      jw.WriteObjectEnd();

      CallByTypeAorB(API_NAME_REQUEST_ITEMS_TO_FRIENDS, APIUtil.SendTokenMethod.PlayerID, builder.ToString(), callback);
    }
  }

  public void RespondRequestedItemsFromFriends(PlayerItemRequest itemRequest, APICallback callback)
  {
    List<PlayerItemRequest> itemRequestList = new List<PlayerItemRequest>();
    itemRequestList.Add(itemRequest);

    RespondRequestedItemsFromFriends(itemRequestList, callback);
  }

  /// <summary>
  /// A null or empty list returns without sending and without invoking the callback.
  /// </summary>
  public void RespondRequestedItemsFromFriends(List<PlayerItemRequest> itemRequestsList, APICallback callback)
  {
    if (null != itemRequestsList && 0 < itemRequestsList.Count)
    {
      StringBuilder builder = new StringBuilder();
      JsonWriter jw = new JsonWriter(builder);
      jw.WriteObjectStart();
      jw.WritePropertyName(API_NAME_RESPOND_REQUESTED_ITEMS_FROM_FRIENDS);
      jw.WriteObjectStart();

      // Entities are written under player_item_requests inside an object, unlike the request call,
      // which uses a top-level array.
      jw.WritePropertyName("player_item_requests");
      EntityJsonUtils.WriteTo(itemRequestsList, jw);

      jw.WriteObjectEnd();
      jw.WriteObjectEnd();

      CallByTypeAorB(API_NAME_RESPOND_REQUESTED_ITEMS_FROM_FRIENDS, APIUtil.SendTokenMethod.PlayerID, builder.ToString(), callback);
    }
  }
}
