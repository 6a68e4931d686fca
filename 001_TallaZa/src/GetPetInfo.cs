/*
 * Requests the pet visits of a player and returns them through a promise. On success the visits
 * come from data.player_pet_visits; when the target is the local player and the street's visit
 * table is loaded, that table is updated with them first. A failed request, or a response without
 * a data section, rejects the promise with the response.
 */
using TallaZa.Data;
using EVVEVEX.Promise;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// [ペットのいちおしと日記]と[次の日記へ]のためのAPI
/// </summary>
public class GetPetInfo : APISingletonModel<GetPetInfo>
{
    public const string API_NAME = "get_pet_info";
    public const string INPUT_KEY_DATA_TARGET_PLAYER_ID = "target_player_id";

    public IPromise<PlayerPetVisit[]> Call(int targetPlayerId)
    {
        var deferred = Promise.Defer<PlayerPetVisit[]>();
        var dic = new SerializableDictionary<string, object>{
            { API_NAME,new SerializableDictionary<string, object>{
                { INPUT_KEY_DATA_TARGET_PLAYER_ID,targetPlayerId}
                }
            }
        };

        this.CallByTypeAorB(API_NAME, APIUtil.SendTokenMethod.PlayerID, MiniJSON.Json.Serialize(dic), resp =>
        {
            if (resp.IsSucceeded)
            {
                var dataSet = resp.GetValue<Dictionary<string, object>>(API_NAME, "data");
                if (dataSet == null) { deferred.OnFailure(resp); return; }

                var playerPetVisits = APIUtil.ExtractEntities<PlayerPetVisit>(dataSet, "player_pet_visits");
                // Visits of other players are returned but not stored.
                if (targetPlayerId == LSGameManager.GameContext.Player.Id && LSGameManager.GameContext.Street.PlayerPetVisits != null)
                {
                    LSGameManager.GameContext.Street.PlayerPetVisits.UpdateByReceivedEntities(playerPetVisits);
                }
                deferred.OnSuccess(playerPetVisits.ToArray());
            }
            else
            {
                deferred.OnFailure(resp);
            }
        });
        return deferred.Promise;
    }
}
