/*
 * Fetches another player's data from the "get_player" endpoint and builds a PlayerInfoContainer
 * with that player's street context, harapeko data and lucky friend reward. GetPlayerInfo posts a
 * JSON body written with LitJson and parses the response through GetPlayerInfoFromJsondata. It
 * rejects the promise when the response failed or the parsed container fails IsValidPlayerInfo.
 * PlayerInfoContainer then gathers the asset bundles needed to show that friend's street.
 */
using TallaZa.Data;
using MiniJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using LitJson;

public class PlayerInfoAPI : APISingletonModel<PlayerInfoAPI> {
    public const string API_NAME = "get_player";

    ///情報を取得する player_id
    public const string POST_KEY_PLAYER_ID = "player_id";
    private const string POST_KEY_HSP_MEMBER_NOS = "hsp_member_nos";

    private const string RESPONSE_KEY_LUCKY_FRIEND_REWARD_ID = "lucky_friend_reward_id";
    public const APIUtil.SendTokenMethod TOKEN_METHOD = APIUtil.SendTokenMethod.PlayerID;

    public Action<bool, PlayerInfoContainer, LSAPIResponse> OnFinished;


    public PlayerInfoAPI() {
    }

    public EVVEVEX.Promise.IPromise<PlayerInfoContainer>
    GetPlayerInfo(int playerId, List<string> lineFriendHashMidNos) {
        var postStringForData = GetStringForData(API_NAME, playerId, lineFriendHashMidNos);
        return CallByTypeAorB(API_NAME, APIUtil.SendTokenMethod.PlayerID, postStringForData)
            .Then((LSAPIResponse resp, EVVEVEX.Promise.IDeferred<PlayerInfoContainer> callback) => {
            bool success = resp.IsSucceeded;
            PlayerInfoContainer container = null;
            // The container is parsed only for a succeeded response, and it must also pass
            // validation for the promise to resolve.
            if (success) {
                container = GetPlayerInfoFromJsondata(resp);
                success = IsValidPlayerInfo(container);
            }

            if (success) {
                callback.OnSuccess(container);
            } else {
                // Server failures and invalid data are both rejected with the raw response.
                callback.OnFailure(resp);
            }
        });
    }

    /// <summary>
    /// POSTデータ文字列を作成します
    /// </summary>
    /// <returns>The string for data.</returns>
    /// <param name="apiName">API名</param>
    /// <param name="playerId">取得PlayerID</param>
    /// <param name="lineFriendHashMidNos">LineFriendsHashMid配列</param>
    private string GetStringForData(string apiName, int playerId, List<string> lineFriendHashMidNos) {
        // Example output: {"get_player":{"player_id":5,"hsp_member_nos":["a","b"]}}; an empty list
        // writes an empty array, and a null list throws in the foreach.
        StringBuilder stringBuilder = new StringBuilder();
        JsonWriter writer = new JsonWriter(stringBuilder);
        writer.WriteObjectStart();
        writer.WritePropertyName(apiName);
        writer.WriteObjectStart();
        {
            writer.WritePropertyName(POST_KEY_PLAYER_ID);
            writer.Write(playerId);
            writer.WritePropertyName(POST_KEY_HSP_MEMBER_NOS);
            writer.WriteArrayStart();
            foreach (var lineFriendHashMid in lineFriendHashMidNos) {
                writer.Write(lineFriendHashMid);
            }
            writer.WriteArrayEnd();
        }
        writer.WriteObjectEnd();
        writer.WriteObjectEnd();
        return stringBuilder.ToString();
    }

    //レスポンスデータからPlayerInfoContainerを作成する
    public PlayerInfoContainer GetPlayerInfoFromJsondata(LSAPIResponse response) {
        PlayerInfoContainer container = new PlayerInfoContainer();
        var data = response.GetValue<IDictionary<string, object>>(API_NAME, "data");

        // The "data" node must contain a "player" entry holding a Dictionary<string, object>.
        var playerObject = (Dictionary<string, object>)data["player"];

        // Every entry of "data" whose value is a list becomes a key mapped to its elements as
        // dictionaries; the Cast is lazy, so a non-dictionary element fails only when enumerated.
        var otherDictionaries = data.Where(x => x.Value is System.Collections.IList)
                                    .ToDictionary(x => x.Key,
                                                  x => ((System.Collections.IList)x.Value).Cast<IDictionary<string, object>>());

        var gameContext = LSGameManager.GameContext;
        // Without a game context only an empty container is returned, and IsValidPlayerInfo
        // rejects it because StreetContext is null.
        if (gameContext == null) {
            Debug.LogWarning("GameContext not set. game reset?");

        } else {
            //ラブリープレゼントの景品をマスターから取得して付加します。
            var lucky_free_reward_object = data[RESPONSE_KEY_LUCKY_FRIEND_REWARD_ID];
            // A present key holding null skips the reward lookup; Convert.ToInt32 accepts the
            // numeric types a JSON parser may produce.
            if (lucky_free_reward_object != null) {
                container.luckyFriendReward = gameContext.LuckyFriendRewards.Get(Convert.ToInt32(lucky_free_reward_object));
            }

            container.StreetContext = TallaZa.Data.FriendStreetContext.CreateFromDictionaries(gameContext, playerObject, otherDictionaries);

            try {
                // A harapeko parse error is logged and leaves playerHarapeko null, which does not
                // make the container invalid.
                container.playerHarapeko = PlayerHarapekoModelData.CreateFromAPIResponse(data as Dictionary<string, object>, container.StreetContext.Player.Id);
            } catch (HarapekoException e) {
                Debug.LogException(e);
            }

        }
        return container;
    }

    private bool IsValidPlayerInfo(PlayerInfoContainer container) {
        // A valid container needs a street context with a player, at least one scene and a
        // non-null character set.
        return container != null && container.StreetContext != null && container.StreetContext.Player != null && container.StreetContext.PlayerScenes.Count > 0 && container.StreetContext.PlayerCharacters != null;
    }

}

/// <summary>
/// Holds the result of get_player for a friend's street; only StreetContext is checked by
/// PlayerInfoAPI's validation.
/// </summary>
public class PlayerInfoContainer {

    public LuckyFriendReward luckyFriendReward { get; set; }

    public PlayerHarapekoModelData playerHarapeko;

    public FriendStreetContext StreetContext;

    /// <summary>
    /// Returns a lazily built sequence, and an empty one when there is no street context.
    /// </summary>
    public IEnumerable<AssetBundleData> GetAssetBundleRequirementsForFriendStreet() {
        if (StreetContext == null) {
            return Enumerable.Empty<AssetBundleData>();
        }

        // The harapeko data, pets and visits are combined as asset requirers; a null pet or visit
        // set contributes nothing.
        var assetRequirers = new IAssetBundleRequirer[] { playerHarapeko }
                   .Concat((StreetContext.PlayerPets ?? Enumerable.Empty<PlayerPet>()).Cast<IAssetBundleRequirer>())
                   .Concat((StreetContext.PlayerPetVisits ?? Enumerable.Empty<PlayerPetVisit>()).Cast<IAssetBundleRequirer>())
                .Compact();

        // Each requirer's own bundle list is flattened into one sequence.
        IEnumerable<AssetBundleData> assetBundleData = assetRequirers.SelectMany(x => x.GetAssetBundleRequirements());

        // プレイヤーの建物
        if (StreetContext.PlayerBuildings != null) {
            var playerBuildingSet = StreetContext.PlayerBuildings;
            // Building bundles are appended through PlayerBuilding, which uses the street's game
            // context and the whole building set.
            assetBundleData = assetBundleData.Concat(PlayerBuilding.GetRequiredAssetBundlesForFriendStreet(StreetContext.GameContext, playerBuildingSet));
        }
        return assetBundleData;
    }

}
