/*
 * Feeds a set of inventory items to a player's Harapeko through FeedHarapekoAPI as a retriable
 * request. Its state lives in the base class's extra fields under the DATA_KEY constants, so the
 * ids, the fed items and a per-action Guid stay with the action. The items are taken from the
 * local inventory once, before the first request, and are put back if the request is cancelled or
 * runs out of retries. Execute wraps the base retry run and reports the outcome, together with the
 * last API response, as a Result.
 */
using System.Collections.Generic;
using System.Linq;
using EVVEVEX.Promise;
using UnityEngine;

/// <summary>アイテムインベントリを消費してエサやり</summary>
/// <sa cref="FeedHarapekoAPI" />
public class LSFeedHarapekoAction : RetriableRequestAction
{
    #region Constants
    private const string DATA_KEY_PLAYER_HARAPEKO_ID = "player_harapeko_id";
    private const string DATA_KEY_PLAYER_ID = "player_id";
    private const string DATA_KEY_FED_ITEMS = "fed_items";
    private const string DATA_KEY_GUID = "guid";
    #endregion

    /// <summary>
    /// Set by every API callback in SendRequest; it stays null if no response arrived, and Result
    /// then reports null data.
    /// </summary>
    private FeedHarapekoAPI.Response lastResp;

    #region Constructors
    /// <summary>フィールド初期化だけ</summary>
    private LSFeedHarapekoAction()
        : base(retriable_request_actions_type.FeedHarapekoAction)
    {
        // do nothing
    }

    public LSFeedHarapekoAction(PlayerHarapekoModelData playerHarapekoData, Dictionary<Item, int> fedItems)
        : this()
    {
        // With null data the action keeps no ids, items or Guid.
        if (playerHarapekoData == null)
        {
            Debug.LogWarning("playerHarapekoData is null.");
            return;
        }

        this.PlayerHarapekoId = playerHarapekoData.Id;
        this.PlayerId = playerHarapekoData.PlayerId;
        // The setter immediately converts this dictionary into id-string keys, so what persists is
        // item id to quantity.
        this.FedItems = new Dictionary<Item, int>(fedItems, new TallaZa.Data.EntityIdEqualityComparer<Item>());
        // Made once here, so every attempt sends the same Guid; SendRequest treats a
        // duplicate-request response as success.
        this.Guid = System.Guid.NewGuid().ToString();
    }
    #endregion

    #region Properties
    /// <summary>最大試行回数</summary>
    public override int MaxRetries { get { return 5; } }

    /// <summary>リクエストは最後まで成功するまで走る</summary>
    public override bool BlockUntilSucceeded { get { return true; } }

    /// <summary>PlayerHarapekoId</summary> See also [player_harapeko.id]
    public int PlayerHarapekoId
    {
        get { return this.GetExtraFieldValue<int>(LSFeedHarapekoAction.DATA_KEY_PLAYER_HARAPEKO_ID); }
        set { this.SetExtraFieldValue(LSFeedHarapekoAction.DATA_KEY_PLAYER_HARAPEKO_ID, value); }
    }

    /// <summary>ほかほか所有者プレイヤーId</summary> See also [player_harapeko.player_id]
    public int PlayerId
    {
        get { return this.GetExtraFieldValue<int>(LSFeedHarapekoAction.DATA_KEY_PLAYER_ID); }
        set { this.SetExtraFieldValue(LSFeedHarapekoAction.DATA_KEY_PLAYER_ID, value); }
    }

    /// <summary>食べさせるアイテム</summary>
    private Dictionary<Item, int> FedItems
    {
        get
        {
            var dic = this.GetExtraFieldValue<Dictionary<string, object>>(LSFeedHarapekoAction.DATA_KEY_FED_ITEMS);
            // Each read rebuilds a new dictionary from the stored form: {"101": 3} becomes {Item
            // 101: 3}, with key and value converted by Convert.ToInt32 and the item resolved
            // through Context.Items.
            return dic.SelectKeyValue((itemIdStr, quantityObj) => {
                var itemId = System.Convert.ToInt32(itemIdStr);
                var item = Context.Items.Get(itemId);
                var quantity = System.Convert.ToInt32(quantityObj);
                return new KeyValuePair<Item, int>(item, quantity);
            }).ToDictionary(kv => kv.Key, kv => kv.Value);
        }
        set
        {
            // Stores item ids as strings and quantities as objects, so the field fits a plain
            // string-keyed dictionary.
            var dic = value.SelectKeyValue((item, quantity) => new KeyValuePair<string, object>(item.Id.ToString(), quantity)).ToDictionary(kv => kv.Key, kv => kv.Value);
            this.SetExtraFieldValue(LSFeedHarapekoAction.DATA_KEY_FED_ITEMS, dic);
        }
    }

    /// <summary>ID</summary>
    private string Guid
    {
        get { return this.GetExtraFieldValue<string>(LSFeedHarapekoAction.DATA_KEY_GUID); }
        set { this.SetExtraFieldValue(LSFeedHarapekoAction.DATA_KEY_GUID, value); }
    }
    #endregion

    /// <summary>リクエスト送信 => レスポンスを保持 => 親クラスのリトライ処理</summary>
    public IPromise<Result> Execute()
    {
        var deferred = Promise.Defer<Result>();

        // The callback's error is passed on only if it is an Exception; otherwise Result.Exception
        // is null.
        this.Execute(true).Callback((completed, error) => {
            if (completed) {
                deferred.OnSuccess(new Result(true, this.lastResp));
            } else {
                deferred.OnFailure(new Result(false, this.lastResp, error as System.Exception));
            }
        });

        return deferred.Promise;
    }

    /// <summary>リクエストを送信</summary>
    protected override IPromise SendRequest()
    {
        // The original model object is not kept, so a minimal one is rebuilt from the stored id
        // and owner id on each attempt.
        var playerHarapeko = new PlayerHarapekoModelData(this.Context, this.PlayerId, null, true) {
            Id = this.PlayerHarapekoId,
        } as PlayerHarapekoModelData;

        var deferred = Promise.Defer();

        APISingletonModel<FeedHarapekoAPI>.Instance.Call(this.Guid, playerHarapeko, this.FedItems,
            (resp) => {
                this.lastResp = resp;
                // There are three outcomes. Success or a duplicate resolves. An ApiErrorCode of -1
                // rejects with RetriableRequestErrorToRetry, within MaxRetries of 5. Anything
                // else, including a missing APIResponse, rejects with
                // RetriableRequestCancelledError.
                if (resp.Succeeded || resp.IsDuplicateRequest) {
                    // リクエスト成功、 それ以外のリクエストキャンセル不可なエラー
                    deferred.Resolve();
                } else if (resp.APIResponse != null && resp.APIResponse.ApiErrorCode == -1L) {
                    // リクエストエラー
                    deferred.Reject(new RetriableRequestErrorToRetry());
                } else {
                    // リクエストキャンセル不可
                    deferred.Reject(new RetriableRequestCancelledError());
                }
            });

        return deferred.Promise;
    }

    /// <summary>リトライの最初のみに実行される</summary>
    protected override void BeforeFirstRequest()
    {
        base.BeforeFirstRequest();

        // Items are removed locally once, before the first send rather than on success;
        // RevertPlayerItems adds the same quantities back if the request is cancelled or exhausts
        // its retries.
        var playerItems = this.Context.Street.PlayerItems;
        foreach (var kv in this.FedItems) {
            playerItems.DecrementItem(kv.Key, kv.Value, PlayerHadItemUsedType.Other);
        }
    }

    /// <summary>リトライキャンセル時や試行回数に達した時に所持していたアイテムを戻す</summary>
    private void RevertPlayerItems()
    {
        Debug.LogError("RevertPlayerItems");
        var playerItems = this.Context.Street.PlayerItems;
        // FedItems is read again from the stored field, so exactly the items and counts that
        // BeforeFirstRequest removed are returned.
        foreach (var kv in this.FedItems) {
            playerItems.IncrementItem(kv.Key, kv.Value);
        }
    }

    /// <summary>
    /// The base handler runs first, then the inventory is restored; OnRetryLimitExceeded follows
    /// the same order.
    /// </summary>
    protected override void OnCancelled()
    {
        base.OnCancelled();
        this.RevertPlayerItems();
    }

    protected override void OnRetryLimitExceeded()
    {
        base.OnRetryLimitExceeded();
        this.RevertPlayerItems();
    }

    /// <summary>ローカルへの反映結果を返すクラス</summary>
    public class Result
    {
        public Result(bool succeeded, FeedHarapekoAPI.Response resp = null, System.Exception exception = null)
        {
            this.Succeeded = succeeded;
            this.APIResponse = resp;
            this.Exception = exception;
        }

        /// <summary>成功したか</summary>
        public bool Succeeded { get; set; }

        /// <summary>エサやりapiのレスポンス</summary>
        public FeedHarapekoAPI.Response APIResponse { get; set; }

        /// <summary>Exception. リトライ上限に達したら格納されてる </summary>
        public System.Exception Exception { get; set; }

        /// <summary>更新されたへんしん情報</summary>
        public PlayerHarapekoModelData UpdatedPlayerHarapeko
        {
            // Both helpers tolerate a missing response and give null or false when no API reply
            // was recorded.
            get { return this.APIResponse != null ? this.APIResponse.UpdatedPlayerHarapeko : null; }
        }

        /// <summary>既に満腹か</summary>
        public bool HasAlreadyFullyFed
        {
            get { return this.APIResponse != null && this.APIResponse.HasAlreadyFullyFed; }
        }
    }
}
