/*
 * Uploads local player data to the save_player_data endpoint and reports the outcome through a
 * promise. Call first fetches the mid, then runs LSHSPLaunchingStateChecker.CheckState, and only
 * then builds a JSON body from the given entity sets and sends it; a failure at any step rejects
 * the promise. Entity sets that implement ISavePlayerDataToServerEventListener are told when the
 * request is issued and again when the server answers with success. APICallback turns the response
 * into a resolve or a reject and handles the duplicate-login error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TallaZa.Data;
using TallaZa.Data.Json;
using LitJson;
using EVVEVEX;
using EVVEVEX.Promise;
using UnityEngine;

////////////////////////////////////////////////////////////
// remote API: save_player_data
//
// Response Success: {}
// Error Codes: 200 (general error code)
////////////////////////////////////////////////////////////

public class SavePlayerDataAPI : APISingletonModel<SavePlayerDataAPI>
{
	public const string API_NAME = "save_player_data";
    private const string INPUT_KEY_DATA_DID = "did";
    public const APIUtil.SendTokenMethod TOKEN_METHOD = APIUtil.SendTokenMethod.PlayerID;

    private const string INPUT_KEY_DATA_LAST_REQUESTED_DATETIME = "last_requested_datetime";
    
    private const string INPUT_KEY_DATA_APP_VERSION = "app_version";
    private const string INPUT_KEY_DATA_LAUNCHING = "launching";
    private const string INPUT_KEY_DATA_PLAYER_LEVEL = "player_level";

    private const string INPUT_KEY_DATA_MID = "mid";

    //invite_friend関連
    private const string OUTPUT_KEY_DATA_NUMBER_OF_INVITE = "number_of_invite";
    private const string OUTPUT_KEY_DATA_MARBLE_OF_INVITE = "marble_of_invite";
    //キャンペーン関連
    private const string OUTPUT_KEY_DATA_CAMPAIGN = "campaign";
    private const string OUTPUT_KEY_DATA_CAMPAIGN_NUMBER_OF_CAMPAING = "number_of_campaign";
    private const string OUTPUT_KEY_DATA_CAMPAIGN_COIN = "coin";
    private const string OUTPUT_KEY_DATA_CAMPAIGN_ITEM_ID = "item_id";


    public SavePlayerDataAPI()
    {
    }
    
    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// The promise is rejected when the mid query fails, when the state check says the game cannot
    /// continue or reports an error, when sending throws, or when the response is unsuccessful. It
    /// is resolved only by a successful response.
    /// </summary>
    public IPromise Call(IEntitySet[] entitySets, bool userExplicitCall = false)
    {
        var deferred = Promise.Defer();
        LSHSPManager.Instance.QueryMyMid(true).Callback((mid_succeeded, mid, error) =>
        {
            if(mid_succeeded == false)
            {
                Debug.LogWarning("Failed to get mid");
                deferred.Reject(error);
                return;
            }
            LSHSPLaunchingStateChecker.Instance.CheckState((state, canContinue) =>
            {
                // Get()の処理の中で、ゲームがリセットされた場合がある
                if (gameObject == null){
                    deferred.Reject("Game Reset?");
                    return;
                }
                if (canContinue == false)
                {
                    // A maintenance state requests a reboot before rejecting, so callers see
                    // "Maintenance" as the reason.
                    LSRebootRequestService.RequestReboot(LSRebootRequestService.RequestType.Maintenance);
                    deferred.Reject("Maintenance");
                    return;
                }

                string postData = ConstructPostData(mid, entitySets);
                CallByTypeAorB(
                    API_NAME, TOKEN_METHOD, postData,
                    true, APICallback(entitySets, deferred),
                    (Exception exception) => { deferred.Reject(exception); });

                // Listeners get the saving notification after the request is handed to
                // CallByTypeAorB. The saved notification comes from APICallback, and only on
                // success.
                foreach (var entitySet in entitySets)
                {
                    var listener = entitySet as ISavePlayerDataToServerEventListener;
                    if (listener != null)
                    {
                        listener.OnPlayerDataSavingToServer(this);
                    }
                }
            }, (errorResult) => {
                deferred.Reject(errorResult);
            });
        });
        return deferred.Promise;
    }
    
    /// <summary>
    /// Builds {"save_player_data": {&lt;table&gt;: &lt;data&gt;, ..., "did": &lt;uuid&gt;, "mid":
    /// &lt;mid&gt;}}, with one property per entity set, named by its table name. PlayerSet writes
    /// its single player as an object, PlayerCoinHistorySet is written entry by entry through the
    /// helpers below, and other sets write themselves.
    /// </summary>
    private string ConstructPostData(string mid, IEntitySet[] entitySets)
    {
        StringBuilder sb = new StringBuilder();
        JsonWriter writer = new JsonWriter(sb);

        writer.WriteObjectStart();
        writer.WritePropertyName(API_NAME);
        writer.WriteObjectStart();

        foreach (var entitySet in entitySets)
        {
            writer.WritePropertyName(EntityUtils.GetTableName(entitySet));

            if (entitySet is PlayerSet)
            {
                var player = ((PlayerSet)entitySet).SingleOrDefault();               
                player.WriteTo(writer);
            }
            else if (entitySet is PlayerCoinHistorySet)
            {
                writer.WriteArrayStart();
                foreach (PlayerCoinHistory entity in entitySet)
                {
                    WritePlayerCoinHistoryTo(entity, writer);
                }
                writer.WriteArrayEnd();
            }
            else if (entitySet is PlayerCoinHistoryDataSet)
            {
                //コイン履歴では別途、サーバー側から送られている「履歴明細」を加工し、詳細データを送る。
                continue;                
            }
            else
            {
                entitySet.WriteTo(writer);
            }
        }

        writer.WritePropertyName(INPUT_KEY_DATA_DID);
        // The device id comes from a new UuidManager instance on each call.
        writer.Write(new UuidManager().GetUuid());

        writer.WritePropertyName(INPUT_KEY_DATA_MID);
        writer.Write(mid);

        writer.WriteObjectEnd();
        writer.WriteObjectEnd();

        return sb.ToString();
    }

    /// <summary>
    /// This is passed to CallByTypeAorB as the response callback. continuation is the deferred from
    /// Call, so the response settles that promise.
    /// </summary>
    public Action<LSAPIResponse> APICallback(IEntitySet[] entitySets, EVVEVEX.Promise.IDeferred continuation)
    {
        return response =>
        {
            if (response.IsSucceeded)
            {
                IDictionary _ = response.GetValue<IDictionary>(API_NAME, "data");

                foreach (var entitySet in entitySets)
                {
                    var listener = entitySet as ISavePlayerDataToServerEventListener;
                    if (listener != null)
                    {
                        listener.OnPlayerDataSavedToServer(this);
                    }
                }
			}

            // duplicate login
            if (response.IsSucceeded == false && response.ApiErrorCode == 218L)
            {
                // Error code 218 shows a dialog whose two callbacks both reset the game; the
                // promise is still rejected below.
                LSShowDialog.ShowErrorDialogFromLocalizeKey(
                    "CommonErrorDialogTitle", "ApiAccessErrorMessageDuplicateLogin", ResetGame, ResetGame);
            }

            // On success, listeners have already been notified above before Resolve is called.
            if (response.IsSucceeded)
            {
                continuation.Resolve();
            }
            else
            {
                continuation.Reject(response);
            }
        };
    }

    private void ResetGame()
    {
        LSGameManager.Instance.ResetGame(true, true, false);
    }
    
    #region JSON Write

    /// <summary>
    /// Writes one coin history entry as {"tag": ..., "data": [...]}, with one object for each
    /// PlayerCoinHistoryData item.
    /// </summary>
    private static void WritePlayerCoinHistoryTo(PlayerCoinHistory entity, JsonWriter writer)
    {
        writer.WriteObjectStart();
        writer.WritePropertyName("tag");
        writer.Write(entity.Tag);
        writer.WritePropertyName("data");
        writer.WriteArrayStart();
        foreach (PlayerCoinHistoryData data in entity.Data)
        {
            WritePlayerCoinHistoryDataTo(data, writer);
        }
        writer.WriteArrayEnd();
        writer.WriteObjectEnd();
    }

    /// <summary>
    /// Each item becomes an object holding its code, command, free and paid use and charge amounts,
    /// and logging time.
    /// </summary>
    private static void WritePlayerCoinHistoryDataTo(PlayerCoinHistoryData entity, JsonWriter writer)
    {
        writer.WriteObjectStart();
        writer.WritePropertyName(OUTPUT_KEY_ERROR_CODE);
        writer.Write(entity.Code);
        writer.WritePropertyName("command");
        writer.Write(entity.Command);
        writer.WritePropertyName("freeUse");
        writer.Write(entity.FreeUse);
        writer.WritePropertyName("paidUse");
        writer.Write(entity.PaidUse);
        writer.WritePropertyName("freeCharge");
        writer.Write(entity.FreeCharge);
        writer.WritePropertyName("paidCharge");
        writer.Write(entity.PaidCharge);
        writer.WritePropertyName("loggingDatetime");
        // Formatting with the invariant culture keeps the calendar and digits fixed to the given
        // pattern, whatever the device locale.
        writer.Write(entity.LoggingDatetime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
        writer.WriteObjectEnd();
    }

    #endregion
   
}
