/*
 * Batches a player's actions on another player's visiting pet and reports them to the server as
 * counts per action. Call records each action in two static tables keyed by visit id: one holds
 * counts per action id, the other counts calls since the last send. The first call for a visit is
 * sent at once; after that Call waits until the call count reaches the configured interval, unless
 * forced. CallAPI sends everything pending for the visit, and its response handler subtracts what
 * was sent and resets the call counter.
 */
using TallaZa.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ActionToOtherPetAPI : APISingletonModel<ActionToOtherPetAPI>
{
    public const string API_NAME = "action_to_other_pet";
    public const string INPUT_KEY_DATA_TARGET_PLAYER_PET_VISIT_ID = "target_player_pet_visit_id";
    public const string INPUT_KEY_DATA_TARGET_PLAYER_ID = "target_player_id";
    public const string INPUT_KEY_DATA_TARGET_ACTION_TO_OTHER_PET_ID = "action_to_other_pet_id";
    public const string INPUT_KEY_DATA_ACTIONS = "actions";
    public const string INPUT_KEY_DATA_COUNT = "count";

    /// <summary>
    /// Calls per visit id since the last reset; static, so every caller shares it.
    /// </summary>
    private static Dictionary<int, int> targetPlayerPetVisitIdInIntervalCount;
    /// <summary>
    /// Pending counts per visit id and action id, also static, waiting for the next send.
    /// </summary>
    private static Dictionary<int, Dictionary<int, int>> targetPlayerPetVisitIdInActionAndCount;

    ///<summary>
    ///他ユーザーのpetにアクションする機能。
    ///action_to_other_pet_id 1=>頭を撫でる、2=>顔をつつく、3=>おやつをあげる、4=おもちゃを使う
    ///</summary>
    public void Call(PlayerPetVisit playerPetVisitTableItem, int action_to_other_pet_id, System.Action<bool> callback, bool forceCall = false)
    {
        if (targetPlayerPetVisitIdInIntervalCount == null) { targetPlayerPetVisitIdInIntervalCount = new Dictionary<int, int>(); }
        if (targetPlayerPetVisitIdInActionAndCount == null) { targetPlayerPetVisitIdInActionAndCount = new Dictionary<int, Dictionary<int, int>>(); }

        var dic = new Dictionary<int, int>();

        if (targetPlayerPetVisitIdInActionAndCount.ContainsKey(playerPetVisitTableItem.Id))
        {
            if (targetPlayerPetVisitIdInActionAndCount[playerPetVisitTableItem.Id].ContainsKey(action_to_other_pet_id))
            {
                targetPlayerPetVisitIdInActionAndCount[playerPetVisitTableItem.Id][action_to_other_pet_id] += 1;
            }
            else
            {
                targetPlayerPetVisitIdInActionAndCount[playerPetVisitTableItem.Id].Add(action_to_other_pet_id, 1);
            }
        }
        else
        {
            dic.Add(action_to_other_pet_id, 1);
            targetPlayerPetVisitIdInActionAndCount.Add(playerPetVisitTableItem.Id, dic);
        }

        if (targetPlayerPetVisitIdInIntervalCount.ContainsKey(playerPetVisitTableItem.Id))
        {
            targetPlayerPetVisitIdInIntervalCount[playerPetVisitTableItem.Id] += 1;
        }
        else
        {
            // Example with an interval of 3: call 1 creates the entry with 1 and sends here; call
            // 2 raises it to 2 and returns below; call 3 reaches 3 and sends; that response
            // removes the entry, so call 4 sends at once again.
            targetPlayerPetVisitIdInIntervalCount.Add(playerPetVisitTableItem.Id, 1);
            // Interval Countが0 or 定義以上だったら
            CallAPI(playerPetVisitTableItem, callback);
            return;
        }

        if (!forceCall)
        {
            if (!(LSGameManager.GameContext.PetSettings.ActionApiCallInterval <= targetPlayerPetVisitIdInIntervalCount[playerPetVisitTableItem.Id]))
            {
                return;
            }
        }

        CallAPI(playerPetVisitTableItem, callback);
    }

    public void SendQueue(PlayerPetVisit playerPetVisit, System.Action<bool> callback)
    {
        // Flushes what is pending without counting a call; like every send, it makes no request
        // and does not invoke the callback when nothing is pending.
        CallAPI(playerPetVisit, callback);
    }

    private void CallAPI(PlayerPetVisit playerPetVisitTableItem, System.Action<bool> callback)
    {
        callback = callback ?? SE9UnityTools.Noop;

        if (targetPlayerPetVisitIdInActionAndCount == null) { return; }
        if (!targetPlayerPetVisitIdInActionAndCount.ContainsKey(playerPetVisitTableItem.Id)) { return; }
        if (!targetPlayerPetVisitIdInActionAndCount[playerPetVisitTableItem.Id].Any()) { return; }

        var dic = new SerializableDictionary<string, object>
        {
            { API_NAME,
                new SerializableDictionary<string, object>
                {
                    {INPUT_KEY_DATA_TARGET_PLAYER_PET_VISIT_ID,playerPetVisitTableItem.Id },
                    {INPUT_KEY_DATA_TARGET_PLAYER_ID,playerPetVisitTableItem.PlayerId },
                    {INPUT_KEY_DATA_ACTIONS,
                            targetPlayerPetVisitIdInActionAndCount[playerPetVisitTableItem.Id].Select(action=>
                                new SerializableDictionary<string, object>
                                {
                                    {INPUT_KEY_DATA_TARGET_ACTION_TO_OTHER_PET_ID,action.Key },
                                    {INPUT_KEY_DATA_COUNT,action.Value }
                                }
                                ).ToList()
                    }
            }}
        };

        // Snapshot of the counts being sent, so actions added while the request is in flight are
        // not subtracted by the response handler.
        var sentActions = new Dictionary<int, int>(targetPlayerPetVisitIdInActionAndCount[playerPetVisitTableItem.Id]);

        CallByTypeAorB(API_NAME, APIUtil.SendTokenMethod.PlayerID, MiniJSON.Json.Serialize(dic), response =>
        {
            if (!response.IsSucceeded) { Debug.LogWarning("go_out_pet api failed. " + response.ApiErrorCode); }

            // 成否に関わらず、このIDの関連データをクリア＆今回のAPI呼び出しを記録しておく
            callback(response.IsSucceeded);
            // The counter is read at response time. An entry still at 1 (the immediate first send
            // with no later call) is kept so later calls count toward the interval; any other
            // entry is removed so the next Call sends at once.
            if (targetPlayerPetVisitIdInIntervalCount.ContainsKey(playerPetVisitTableItem.Id) && targetPlayerPetVisitIdInIntervalCount[playerPetVisitTableItem.Id] != 1)
            {
                targetPlayerPetVisitIdInIntervalCount.Remove(playerPetVisitTableItem.Id);
            }
            // The sent counts are removed whether the call succeeded or failed, so actions from a
            // failed batch are not sent again.
            var pendingActions = targetPlayerPetVisitIdInActionAndCount[playerPetVisitTableItem.Id];
            // Example: if {1: 2} was sent and one more action 1 arrived meanwhile, {1: 1} stays
            // pending; emptied inner tables stay in place, and the Any check in CallAPI treats
            // them as nothing pending.
            foreach (var sent in sentActions)
            {
                if (!pendingActions.ContainsKey(sent.Key)) { continue; }
                pendingActions[sent.Key] -= sent.Value;
                if (pendingActions[sent.Key] <= 0) { pendingActions.Remove(sent.Key); }
            }

        });
    }

}
