/*
 * Sends a receive_gift_building request naming the player the gift came from, with a switch that
 * makes the call fail locally without contacting the server.
 */
using UnityEngine;
using UniLinq;
using MiniJSON;
using TallaZa.Data.Json;

public class ReceiveGiftBuildingAPI : APISingletonModel<ReceiveGiftBuildingAPI>
{
  public const string API_NAME = "receive_gift_building";
  public const string INPUT_KEY_DATA_FROM_PLAYER_ID = "from_player_id";

  /// <summary>
  /// When true, Call reports an unsuccessful response at once and sends nothing.
  /// </summary>
  public bool _debugAPIFailed = false;

  public void Call(int fromPlayerId, APICallback callback)
  {
    // A null callback is replaced with a no-op, so both later invocations need no null check.
    callback = callback ?? new APICallback(SE9UnityTools.Noop);
    if (_debugAPIFailed)
    {
      callback(LSAPIResponse.CreateWithDecryptedResponse(false, null));
      return;
    }
    var postData = new SerializableDictionary<string, object>
    {
      {
        API_NAME, new SerializableDictionary<string, object> 
        {
          { INPUT_KEY_DATA_FROM_PLAYER_ID, fromPlayerId}
        }
      }
    };
    
    CallByTypeAorB(
      API_NAME,
      APIUtil.SendTokenMethod.PlayerID, 
      Json.Serialize(postData), 
      callback);
  }
}
