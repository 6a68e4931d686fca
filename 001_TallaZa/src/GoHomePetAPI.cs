/*
 * Asks the server to bring the player's pet home from a visit. Call first requires the visit and
 * its pet to be loaded locally; if either is missing, it hands the callback a locally built error
 * response and sends nothing. Otherwise it sends only the visit id, logs failures and passes the
 * server's full response to the callback.
 */
using TallaZa.Data;

/// <summary>
/// playerのペットをpetVisitから取り返す
/// </summary>
public class GoHomePetAPI : APISingletonModel<GoHomePetAPI>
{
    public const string API_NAME = "go_home_pet";
    public const string INPUT_KEY_DATA_TARGET_PLAYER_PET_VISIT_ID = "target_player_pet_visit_id";

    public bool _debugAPIFailed;

    public void Call(int target_player_pet_visit_id, System.Action<LSAPIResponse> callback)
    {
        callback = callback ?? SE9UnityTools.Noop;

        var game = LSGameManager.GameContext;
        var street = game.Street;
        var petVisitTableItem = street.PlayerPetVisits.Get(target_player_pet_visit_id);
        PlayerPet debugPetTableItem = null;
        if (petVisitTableItem != null)
        {
            // The pet is looked up through the visit's PlayerPetId and is used only for this
            // presence check.
            debugPetTableItem = street.PlayerPets.Get(petVisitTableItem.PlayerPetId);
        }
        if (petVisitTableItem == null || debugPetTableItem == null)
        {
            UnityEngine.Debug.LogWarning("visit or pet is null.");
            callback(LSAPIResponse.CreateErrorResponse(API_NAME, "Player data with specified id is not loaded."));
            return;
        }

        var dic = new SerializableDictionary<string, object>{
            { API_NAME, new SerializableDictionary<string, object>{
                {INPUT_KEY_DATA_TARGET_PLAYER_PET_VISIT_ID,target_player_pet_visit_id },
                }
            }
        };

        CallByTypeAorB(API_NAME, APIUtil.SendTokenMethod.PlayerID, MiniJSON.Json.Serialize(dic), response =>
        {
            if (!response.IsSucceeded) { UnityEngine.Debug.LogWarning("go_out_pet api failed. " + response.ApiErrorCode); }
            callback(response);
        });
    }
}
