/*
 * Claims invite-success rewards by sending their ids in one receive_invite_success_rewards request
 * through CallByTypeAorB with the player-ID token method. The single-id overload wraps its id in a
 * list and reuses the list form.
 */
using System.Collections.Generic;
using System.Text;
using LitJson;

public class ReceiveInviteSuccessRewardsAPI : APISingletonModel<ReceiveInviteSuccessRewardsAPI> 
{
  public const string API_NAME_RECEIVE_INVITE_SUCCESS_REWARDS = "receive_invite_success_rewards";
  
  public const string KEY_MESSAGE_IDS = "message_ids";
  public const string KEY_RESULT = "result";

  public const APIUtil.SendTokenMethod TOKEN_METHOD = APIUtil.SendTokenMethod.PlayerID;
  
  /// <summary>
  /// Calls the invite success rewards.
  /// </summary>
  public void CallReceiveInviteSuccessRewards(int rewardId, APICallback callback)
  {
    CallReceiveInviteSuccessRewards(new List<int>{rewardId}, callback);
  }
  
  /// <summary>
  /// Calls the invite success rewards.
  /// </summary>
  public void CallReceiveInviteSuccessRewards(List<int> rewardIds, APICallback callback)
  {
    string poststring = GetStringForData(rewardIds);
    
    CallByTypeAorB(API_NAME_RECEIVE_INVITE_SUCCESS_REWARDS, APIUtil.SendTokenMethod.PlayerID, poststring, callback);
  }
  
  /// <summary>
  /// Writes {name: {message_ids: [{INPUT_KEY_ID: n, result: true}, ...]}} and marks every id with
  /// result true, so ids 3 and 7 give two entries, both flagged true. An empty list sends an empty
  /// message_ids array.
  /// </summary>
  private string GetStringForData(List<int> rewardIds)
  {
    StringBuilder builder = new StringBuilder();
    JsonWriter jw_data = new JsonWriter(builder);

    jw_data.WriteObjectStart();
    jw_data.WritePropertyName(API_NAME_RECEIVE_INVITE_SUCCESS_REWARDS);
    jw_data.WriteObjectStart();
    {
      jw_data.WritePropertyName(KEY_MESSAGE_IDS);
      jw_data.WriteArrayStart();
      foreach(var rewardId in rewardIds)
      {
        jw_data.WriteObjectStart();
        jw_data.WritePropertyName(INPUT_KEY_ID);
        jw_data.Write(rewardId);
        jw_data.WritePropertyName(KEY_RESULT);
        jw_data.Write (true);
        jw_data.WriteObjectEnd();
      }
      jw_data.WriteArrayEnd();
    }
    jw_data.WriteObjectEnd();
    
    jw_data.WriteObjectEnd();

    return builder.ToString();
  }
}
