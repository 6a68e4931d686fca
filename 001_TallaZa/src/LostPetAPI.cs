/*
 * Reports to the server that a visiting pet was lost at a friend's place, then merges the returned
 * visit records into the street context. The request nests the visit id and the friend's player id
 * under the "lost_pet" key. The callback receives false if the response failed or has no
 * "player_pet_visits" list. Otherwise the callback receives true after the entities are built and,
 * when a visit set exists, applied and saved.
 */
using TallaZa.Data;
using TallaZa.Data.Dictionary;
using MiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

///If pet lose incident occured, friend APIs send a request to server.
public class LostPetAPI : APISingletonModel<LostPetAPI> {
    public const string API_NAME = "lost_pet";

    public const string INPUT_KEY_DATA_TARGET_PLAYER_PET_VISIT_ID = "target_player_pet_visit_id";
    public const string INPUT_KEY_DATA_LOST_DESTINATION_PLAYER_ID = "lost_destination_player_id";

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

    public bool _debugAPIFailed = false;
    /// <summary>
    /// call API.
    /// </summary>
    /// <param name="targetPlayerPetVisit">Lose target player pet visit.</param>
    /// <param name="lostDestinationFriendData">Lose destination player data.</param>
    /// <param name="callback">API finished callback.</param>
    public void Call(PlayerPetVisit targetPlayerPetVisit, LSFriend lostDestinationFriendData, Action<bool> callback) {
        // A null callback becomes a no-op, so each exit path below can call it unconditionally.
        callback = callback ?? new Action<bool>(SE9UnityTools.Noop);

        var dataElem = new SerializableDictionary<string, object> {
            { INPUT_KEY_DATA_TARGET_PLAYER_PET_VISIT_ID, targetPlayerPetVisit.Id},
            { INPUT_KEY_DATA_LOST_DESTINATION_PLAYER_ID, lostDestinationFriendData.playerId}
        };

        var postData = new SerializableDictionary<string, object> {
            { API_NAME, dataElem }
        };

        // The handler has three exits: a failed response, a missing data list and the normal path,
        // and each one calls the callback once.
        CallByTypeAorB(API_NAME, APIUtil.SendTokenMethod.PlayerID, Json.Serialize(postData),
            (response) => {
                if (!response.IsSucceeded) {
                    Debug.LogWarning("lost_pet api failed. " + response.ApiErrorCode);
                    callback(false);
                    return;
                }

                // The list is looked up along the path API name, then "data", then
                // "player_pet_visits"; a missing node yields null and is treated as failure.
                var datumObjects = response.GetValue<IList>(API_NAME, "data", RESPONSE_DATA_KEY);
                if (datumObjects == null) {
                    Debug.LogWarning("lost_pet api failed. data node not found.");
                    callback(false);
                    return;
                }

                //load data
                var dicConverter = new DictionaryConverter();
                // Every element must be a Dictionary<string, object>; any other element makes Cast
                // throw when ToList enumerates it.
                var entities = 
                    datumObjects
                        .Cast<Dictionary<string, object>>()
                        .Select(dic => dicConverter.CreateEntityFromDictionary<PlayerPetVisit>(dic))
                        .ToList();

                var gameContext = LSGameManager.GameContext;
                var ctx = gameContext.Street;

                var visitSet = ctx.PlayerPetVisits;
                // With no visit set, nothing is applied or saved, yet the callback below still
                // reports success.
                if (visitSet != null) {
                    visitSet.UpdateByReceivedEntities(entities);
                    gameContext.SaveChanges(true);
                }
                // The failure case returned earlier, so this always passes true.
                callback(response.IsSucceeded);
            },
            null);
    }
}
