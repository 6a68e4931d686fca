/*
 * Asks the server to send one of the player's pets out to another player, then merges the returned
 * pet-visit records into the local street context. The promise-returning Call wraps the
 * callback-based Call: a succeeded response resolves the promise and any other response rejects
 * it. On success, the callback version updates the visit set and sets the player's
 * last-pet-returned time from the player's own returned visit. It then saves the game context and
 * only after that invokes the caller's callback. A failed response is forwarded unchanged, with
 * nothing updated.
 */
using TallaZa.Data;
using MiniJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GoOutPetAPI : APISingletonModel<GoOutPetAPI> {
    public const string API_NAME = "go_out_pet";

    public const string INPUT_KEY_DATA_TARGET_PLAYER_PET_ID = "target_player_pet_id";
    public const string INPUT_KEY_DATA_DESTINATION_PLAYER_ID = "destination_player_id";

    private const string RESPONSE_DATA_KEY = "player_pet_visits";
    private const string RESPONSE_DATA_KEY_ID = "id";
    private const string RESPONSE_DATA_KEY_PLAYER_ID = "player_id";
    private const string RESPONSE_DATA_KEY_PLAYER_PET_ID = "player_pet_id";
    private const string RESPONSE_DATA_KEY_PET_ID = "pet_id";
    private const string RESPONSE_DATA_KEY_PET_NAME = "pet_name";
    private const string RESPONSE_DATA_KEY_VISIT_DESTINATION_PLAYER_ID = "visit_destination_player_id";
    private const string RESPONSE_DATA_KEY_START_DATETIME = "start_datetime";
    private const string RESPONSE_DATA_KEY_END_DATETIME = "end_datetime";
    private const string RESPONSE_DATA_KEY_LOST_DESTINATION_PLAYER_ID = "lost_destination_player_id";
    private const string RESPONSE_DATA_KEY_LOST_END_DATETIME = "lost_end_datetime";
    private const string RESPONSE_DATA_KEY_STATUS = "status";

    public GoOutPetAPI() {
    }

    public EVVEVEX.Promise.IPromise<LSAPIResponse> Call(int targetPlayerId, int destinationPlayerId) {
        return EVVEVEX.Promise.Promise.Empty.Then<LSAPIResponse>(
                        (callback) => Call(targetPlayerId, destinationPlayerId,
                                           (resp) => {
                                if (resp.IsSucceeded) {
                                    callback.OnSuccess(resp);
                                } else {
                                    callback.OnFailure(resp);
                                }
                           }));

    }

    public void Call(int targetPlayerPetId, int destinationPlayerId, System.Action<LSAPIResponse> callback) {
        // A null callback becomes a no-op, so the response handler can invoke it without null
        // checks.
        callback = callback ?? new System.Action<LSAPIResponse>(SE9UnityTools.Noop);

        var dataElem = new SerializableDictionary<string, object> {
            { INPUT_KEY_DATA_TARGET_PLAYER_PET_ID, targetPlayerPetId},
            { INPUT_KEY_DATA_DESTINATION_PLAYER_ID, destinationPlayerId}
        };

        // The request body nests the two inputs under the API name, e.g. {"go_out_pet":
        // {"target_player_pet_id": 3, "destination_player_id": 8}}.
        var postData = new SerializableDictionary<string, object> {
            { API_NAME, dataElem }
        };

        CallByTypeAorB(API_NAME, APIUtil.SendTokenMethod.PlayerID, Json.Serialize(postData),
            (response) => {
                if (response.IsSucceeded) {
                    var ctx = LSGameManager.GameContext.Street;

                    // レスポンスデータを反映する
                    var visitSet = ctx.PlayerPetVisits;
                    // The "data" node is read from under the API name's node in the response.
                    var data = response.GetValue<Dictionary<string, object>>(API_NAME, "data");

                    var petVisits = APIUtil.ExtractEntities<PlayerPetVisit>(data, RESPONSE_DATA_KEY);

                    // The visit set may be null; the extracted entities are still used below to
                    // update the player.
                    if (visitSet != null) {
                        visitSet.UpdateByReceivedEntities(petVisits);
                    }

                    // PlayerのLastPetReturnedDatetimeを更新
                    var player = ctx.Player;
                    // Only a returned visit whose PlayerId equals the current player's Id changes
                    // LastPetReturnedDatetime; with no such visit the old value stays.
                    var visit = petVisits.FirstOrDefault(v => v.PlayerId == player.Id);
                    if (visit != null) {
                        player.LastPetReturnedDatetime = visit.GetHomeTime;
                    }

                    // Saving comes before the callback, so the caller runs after the updated
                    // visits and player are saved.
                    ctx.GameContext.SaveChanges(true);
                    callback(response);
                } else {
                    callback(response);
                }
            },
            null);
    }
}
