/*
 * Tells the server that the player fed another player's visiting pet a given meal. It sends the
 * visit id, the visit's owner id and the meal id, and passes only whether the request succeeded to
 * the callback; a null callback becomes a no-op.
 */
using TallaZa.Data;

/// <summary>
/// 他ユーザーのpetに餌をあげる
/// </summary>
public class FeedOtherPetAPI : APISingletonModel<FeedOtherPetAPI>
{
    public const string API_NAME = "feed_other_pet";
    public const string INPUT_KEY_DATA_TARGET_PLAYER_PET_VISIT_ID = "target_player_pet_visit_id";
    public const string INPUT_KEY_DATA_TARGET_PLAYER_ID = "target_player_id";
    public const string INPUT_KEY_DATA_PET_MEAL_ID = "pet_meal_id";
    public const string INPUT_KEY_DATA_FEED_TYPE = "feed_type";


    public void Call(PlayerPetVisit targetPetVisit, PetMeal petMeal, System.Action<bool> callback)
    {
        callback = callback ?? SE9UnityTools.Noop;

        var dic = new SerializableDictionary<string, object>{
            { API_NAME,new SerializableDictionary<string, object>{
                { INPUT_KEY_DATA_TARGET_PLAYER_PET_VISIT_ID, targetPetVisit.Id},
                { INPUT_KEY_DATA_TARGET_PLAYER_ID, targetPetVisit.PlayerId},
                { INPUT_KEY_DATA_PET_MEAL_ID, petMeal.Id},
                }
            }
        };

        CallByTypeAorB(API_NAME, APIUtil.SendTokenMethod.PlayerID, MiniJSON.Json.Serialize(dic), response =>
        {
            // Failures are logged with the server's error code before the callback receives false.
            if (!response.IsSucceeded) { UnityEngine.Debug.LogWarning("feed_other_pet api failed. " + response.ApiErrorCode); }
            callback(response.IsSucceeded);
        });

    }
}
