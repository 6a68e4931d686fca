/*
 * Applies a batch of received presents to the local game state and reports them to the server as a
 * retriable request action. The presents are kept as dictionaries in the action's extra fields
 * under the "presents" key, so the Presents getter can rebuild them when its cache is empty.
 * Before the first request, BeforeFirstRequest runs ReceivePresent on each present. ReceivePresent
 * marks the present accepted and grants items, hearts, coins, resident experience or time
 * reductions, chosen by its action type and help slots. SendRequest sends all presents in one API
 * call. It resolves the promise on success and rejects it with RetriableRequestErrorToRetry
 * otherwise.
 */
using TallaZa.Data;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using TallaZa.Data.Dictionary;

/// <summary>
/// プレゼントアイテム受取式
/// </summary>
public class LSReceivePresentAction : RetriableRequestAction
{
    /// <summary>
    /// Extra-field key that both the getter and the setter of Presents use; if the two ever differ,
    /// a rebuilt action loses its presents.
    /// </summary>
    private const string DATA_KEY_PRESENTS = "presents";

    /// <summary>
    /// Fixed coin grant used by shop help when the target shop is missing or has no next level
    /// data.
    /// </summary>
    public const int HELPED_MAX_SHOP_BUILDING_COIN_QUANTITY = 1000;
    /// <summary>
    /// Experience added to every resident of a house that receives resident-experience help.
    /// </summary>
    private const int HELPED_RESIDENT_EXPERIENCE_NUM = 5;

    /// <summary>
    /// Deserialized cache. It is null until the public constructor fills it or the getter rebuilds
    /// it from the extra field.
    /// </summary>
    private List<PlayerItemPresent> _presents;

    /// <summary>
    /// Leaves _presents null, so the first read of Presents rebuilds the list from the stored extra
    /// field.
    /// </summary>
    private LSReceivePresentAction() : base(retriable_request_actions_type.ReceivePresent) { }

    /// <summary>
    /// Goes through the Presents setter, so the presents are cached in memory and written to the
    /// extra fields in one step.
    /// </summary>
    public LSReceivePresentAction(IEnumerable<PlayerItemPresent> presents) : base(retriable_request_actions_type.ReceivePresent)
    {
        Presents = presents;
    }

    /// <summary>
    /// この受取式で受け取るプレゼントを取得する。
    /// </summary>
    public IEnumerable<PlayerItemPresent> Presents
    {
        get
        {
            if (_presents == null)
            {
                // Reads the stored list and casts each element to a string-keyed dictionary. An
                // element of another type makes Cast throw once it is enumerated.
                var entityDictionaries = GetExtraFieldValue<List<object>>(DATA_KEY_PRESENTS).Cast<Dictionary<string, object>>();
                var dicConverter = new DictionaryConverter();
                // ToList materializes the entities once, so later reads return the same objects
                // that ReceivePresent modifies.
                _presents = entityDictionaries.Select(x => dicConverter.CreateEntityFromDictionary<PlayerItemPresent>(x)).ToList();
            }

            // The read-only wrapper stops callers from adding or removing presents, but they can
            // still change the entities, as ReceivePresent does with Accepted.
            return _presents.AsReadOnly();
        }
        private set
        {
            // Copies the input, so later changes to the caller's sequence do not reach the cache.
            _presents = new List<PlayerItemPresent>(value);
            var dicConverter = new DictionaryConverter();

            var entityDictionaries = _presents.Select(x => dicConverter.CreateDictionaryFromEntity(x)).ToList();
            // Stores the dictionary form, which is what the getter reads back when _presents is
            // null.
            SetExtraFieldValue(DATA_KEY_PRESENTS, entityDictionaries);
        }
    }

    /// <summary>
    /// Makes one call for all presents. A failed response of any kind becomes a retry rejection;
    /// success resolves with no value.
    /// </summary>
    protected override EVVEVEX.Promise.IPromise SendRequest()
    {
        var deferred = EVVEVEX.Promise.Promise.Defer();

        APISingletonModel<PresentItemAPI>.Instance.RespondPresentedItemsFromFriends(Presents, (LSAPIResponse resp) =>
        {
            if (resp.IsSucceeded)
            {
                deferred.Resolve();
            }
            else
            {
                deferred.Reject(new RetriableRequestErrorToRetry());
            }
        });

        return deferred.Promise;
    }

    /// <summary>
    /// Grants every present locally before the server call is made.
    /// </summary>
    protected override void BeforeFirstRequest()
    {
        foreach (var p in Presents)
        {
            ReceivePresent(p);
        }
    }

    private void ReceivePresent(PlayerItemPresent present)
    {
        // Set before the switch, so every present, including unknown types and lucky-friend
        // presents with no reward, is marked accepted.
        present.Accepted = 1;

        var player = Context.Player;
        var itemSet = Context.Street.PlayerItems;

        {
            switch (present.ActionType)
            {
                case player_item_presents_action_type.Item: // 一般
                    // Item presents need ItemId set; reading .Value on a null ItemId throws. The
                    // item is added and the receipt is logged with the sender's PlayerId.
                    itemSet.IncrementItem(present.ItemId.Value, present.Quantity);
                    APISingletonModel<LogActionAPI>.Instance.LogPresentReceived(present.PlayerId, (items_id)present.ItemId.Value);
                    break;

                case player_item_presents_action_type.FriendHelp: // フレンドお手伝い
                    // Hearts equal Quantity, or twice Quantity for the bonus type; for example,
                    // Quantity 3 with the bonus gives 6 hearts.
                    int increment = present.Quantity;
                    if (present.IsBonusOfFriendHelpType)
                    {
                        // チケットを使った場合はBONUS分を追加で加算する
                        increment *= 2;
                    }

                    player.AddHeart(increment);

                    //建物お手伝い
                    PlayerBuildingSet playerBuildings = Context.Street.PlayerBuildings;
                    // The three slots are paired by index, so slot i uses BuildId i with HelpType
                    // i.
                    int?[] buildIds = new int?[] { present.BuildId1, present.BuildId2, present.BuildId3 };
                    int?[] helpTypes = new int?[] { present.HelpType1, present.HelpType2, present.HelpType3 };

                    for (int i = 0; i < buildIds.Length; ++i)
                    {
                        int? helpType = helpTypes[i];
                        int? buildId = buildIds[i];

                        // A slot with a null or zero building id or help type is skipped entirely,
                        // including its help log.
                        if (buildId == null || helpType == null || buildId == default(int) || helpType == default(int))
                        {
                            continue;
                        }

                        switch ((player_item_presents_help_type)helpType)
                        {
                            //【ショップお手伝い】
                            case player_item_presents_help_type.Shop:
                                // A null result, or a shop with no next level data, goes to the
                                // coin grant in the else branch.
                                PlayerShopBuilding playerShopBuilding = playerBuildings.GetPlayerBuilding<PlayerShopBuilding>(buildId.Value);
                                if (playerShopBuilding != null && playerShopBuilding.NextLevelData != null)
                                {
                                    // 完成済みの場合、完成済み建物に対して補充回数を加算する
                                    playerShopBuilding.FillCount += 1;
                                }
                                else
                                {
                                    // お手伝いを受けた際に建物が未完成かつ補充限界まで補充回数を消費していた場合、あみぃに変換して相手に付与する
                                    player.AddCoin(new ProtectedInteger(HELPED_MAX_SHOP_BUILDING_COIN_QUANTITY), ItemLogGetType.SHOP_HELPED_BY_FRIEND_WHEN_SHOPPING_IMPOSSIBLE);
                                }
                                break;

                            //【住人経験値付与】
                            case player_item_presents_help_type.AddResidentExperience:
                                var playerHouseBuilding = playerBuildings.GetPlayerBuilding<PlayerHouseBuilding>(buildId.Value);
                                if (playerHouseBuilding != null)
                                {
                                    // Each resident gets the same fixed amount. A missing house
                                    // grants nothing, but the help is still logged below.
                                    foreach (var chara in playerHouseBuilding.GetResidents())
                                    {
                                        chara.AddExperience(HELPED_RESIDENT_EXPERIENCE_NUM);
                                    }
                                }
                                break;

                            //【建設時間短縮】
                            case player_item_presents_help_type.ShotenTimeUnderconstruct:
                                var buildingUnderConstructing =
                                    playerBuildings.GetPlayerBuilding<PlayerBuilding>(buildId.Value);
                                if (buildingUnderConstructing != null)
                                {
                                    if (buildingUnderConstructing.BuildingObject != null) // インスタジェネレート
                                    {
                                        // When the building has a scene object, its
                                        // BuildingController shortens the wait.
                                        var instant = buildingUnderConstructing.BuildingObject.GetComponent<BuildingController>();
                                        instant.ShortenConstrustWaitTime(PetConst.HELPED_CONSTRUST_HURRY_SECONDS);
                                    }
                                    else
                                    {
                                        // 初期配置された建築のお手伝い対策
                                        var buildingStatus =
                                            buildingUnderConstructing.Status;
                                        // Buildings with no scene object lose wait time only while
                                        // under construction or upgrading; other statuses are left
                                        // alone.
                                        if (buildingStatus ==
                                            player_buildings_status.UnderConstructing ||
                                            buildingStatus ==
                                            player_buildings_status.UnderUpgrading)
                                        {
                                            int streetMapId;
                                            // 早回し時間を建設中建物の工事にかかっている時間から削除する。
                                            buildingUnderConstructing.SetWaitTime(buildingUnderConstructing.GetWaitTime() -
                                            PetConst.HELPED_CONSTRUST_HURRY_SECONDS, out streetMapId);
                                        }
                                    }
                                }
                            break;
                            //【生産時間短縮】
                            case player_item_presents_help_type.ShortenTimeGenerateItem:
                            //一次産業生産
                            case player_item_presents_help_type.ShortenTimeGenerateCrop:

                            //所持アイテムで生産(ドリンクのみ)
                            case player_item_presents_help_type.ShortenTimeGenerateItemUsedHoldingItem:
                                // All three generation help types share this branch and shorten
                                // the building's generation time by the same fixed number of
                                // seconds.
                                var buildingGenerating = playerBuildings.GetPlayerBuilding<PlayerBuilding>(buildId.Value);
                                if (buildingGenerating != null)
                                {
                                    buildingGenerating.ShortenGeneratingTime(PetConst.HELPED_GENERATE_HURRY_SECONDS);
                                }
                                break;

                            default:
                                break;
                        }
                        // Logged once for each non-empty slot, including slots whose building was
                        // not found and unknown help types.
                        APISingletonModel<LogActionAPI>.Instance.LogHelpReceived(present.PlayerId);
                    }

                    break;

                case player_item_presents_action_type.RequestRes:  // リクエストレス
                    // RequestRes is handled exactly like Item: it adds ItemId by Quantity and logs
                    // the receipt.
                    itemSet.IncrementItem(present.ItemId.Value, present.Quantity);
                    APISingletonModel<LogActionAPI>.Instance.LogPresentReceived(present.PlayerId, (items_id)present.ItemId.Value);
                    break;

                case player_item_presents_action_type.Gratitude_Present:  // ゲンちゃんプレゼント/逆お手伝い
                case player_item_presents_action_type.Gratitude_Request:  // ゲンちゃんプレゼント/リクエスト
                    // Both pairs of gratitude types add Quantity hearts with no bonus doubling.
                    player.AddHeart(present.Quantity);
                    break;

                case player_item_presents_action_type.Gratitude_FriendHelp:  // ゲンちゃんプレゼント/お手伝い
                case player_item_presents_action_type.Gratitude_CancelRequest:  // ゲンちゃんプレゼント/リクエスト取り消し
                    player.AddHeart(present.Quantity);
                    break;

                case player_item_presents_action_type.LuckyFriend: // ラッキーフレンド

                    // Without an ItemId or a matching reward entry, a lucky-friend present only
                    // logs a warning and grants nothing.
                    if (present.ItemId == null)
                    {
                        Debug.LogWarning("present_item : item_id is null");
                        break;
                    }
                    else
                    {
                        // ItemId is used here as the lucky-friend reward id, not as an item id.
                        LuckyFriendReward maplist = Context.LuckyFriendRewards.Get(present.ItemId.Value);

                        if (maplist == null)
                        {
                            Debug.LogWarning(" lucky_friend_reward : id = " + present.ItemId + "is null");
                            break;
                        }
                        else
                        {
                            var reward = maplist.Reward;
                            // The reward is received into the context of
                            // LSGameManager.GameContext.Player, not Context.Player, which the
                            // branches above use.
                            reward.Receive(LSGameManager.GameContext.Player.Context);

                            if (reward.RewardType == LSReceivableRewardType.Marble)   //マーブルの場合のみログ送信
                            {
                                //マーブル獲得ログを送信する
                                APISingletonModel<LogCashPaymentAPI>.Instance.AddMarbleLog(
                                    CashConsumeCategory.LUCKY_FRIEND_ARRIVAL,
                                    reward.Quantity,
                                    null,
                                    PaymentPlaceCode.LUCKY_FRIEND,
                                    null);
                            }

                            break;
                        }
                    }

                default:
                    // Unrecognized action types are only logged; nothing is granted.
                    Debug.LogWarning("Unknown present type found.");
                    break;
            }
        }
    }
}
