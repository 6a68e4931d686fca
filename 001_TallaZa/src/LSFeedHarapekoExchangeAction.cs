/*
 * Spends exchange items from the local inventory to feed a Harapeko through FeedHarapekoAPI's
 * ExchangeItem feed type, as a retriable request. The ids, quantity and a Guid are kept in the
 * base class's extra fields under the DATA_KEY constants. BeforeFirstRequest removes Quantity of
 * the exchange item once, and SendRequest sends the target item and quantity on each attempt. A
 * cancel or exhausted retries add the exchange items back. Execute turns the base run's outcome
 * and the last API response into a Result.
 */
using UniLinq;
using EVVEVEX.Promise;
using UnityEngine;

/// <summary>ほかほか交換アイテムを消費してほかほかにあげる</summary>
public class LSFeedHarapekoExchangeAction : RetriableRequestAction
{
    #region Constants
    private const string DATA_KEY_PLAYER_HARAPEKO_ID = "player_harapeko_id";
    private const string DATA_KEY_PLAYER_ID = "player_id";
    private const string DATA_KEY_EXCHANGE_ITEM_ID = "exchange_item_id";
    private const string DATA_KEY_TARGET_ITEM_ID = "target_item_id";
    private const string DATA_KEY_QUANTITY = "quantity";
    private const string DATA_KEY_GUID = "guid";
    #endregion

    /// <summary>
    /// Holds the response of the latest attempt; it stays null when SendRequest rejects before
    /// calling the API.
    /// </summary>
    private FeedHarapekoAPI.Response lastResp;

    #region Constructors
    /// <summary>フィールド初期化だけ</summary>
    private LSFeedHarapekoExchangeAction()
        : base(retriable_request_actions_type.FeedHarapekoExchangeAction)
    {
        // do nothing
    }

    public LSFeedHarapekoExchangeAction(PlayerHarapekoModelData playerHarapekoData, Item exchangeItem, Item targetItem, int quantity)
        : this()
    {
        // All three arguments are required; if any is null the action is left without ids,
        // quantity or Guid.
        if (playerHarapekoData == null || exchangeItem == null || targetItem == null)
        {
            Debug.LogError("required parameter is null.");
            return;
        }

        this.PlayerHarapekoId = playerHarapekoData.Id;
        this.PlayerId = playerHarapekoData.PlayerId;
        this.ExchangeItemId = exchangeItem.Id;
        this.TargetItemId = targetItem.Id;
        // The same Quantity is both removed from the exchange item stock and sent as the feed
        // amount for the target item.
        this.Quantity = quantity;
        // Created once, so every attempt sends the same Guid; a duplicate-request response is then
        // treated as success.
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
        get { return this.GetExtraFieldValue<int>(LSFeedHarapekoExchangeAction.DATA_KEY_PLAYER_HARAPEKO_ID); }
        set { this.SetExtraFieldValue(LSFeedHarapekoExchangeAction.DATA_KEY_PLAYER_HARAPEKO_ID, value); }
    }

    /// <summary>ほかほか所有者プレイヤーId</summary> See also [player_harapeko.player_id]
    public int PlayerId
    {
        get { return this.GetExtraFieldValue<int>(LSFeedHarapekoExchangeAction.DATA_KEY_PLAYER_ID); }
        set { this.SetExtraFieldValue(LSFeedHarapekoExchangeAction.DATA_KEY_PLAYER_ID, value); }
    }

    /// <summary>交換に使うアイテムのID</summary>
    public int ExchangeItemId
    {
        get { return this.GetExtraFieldValue<int>(LSFeedHarapekoExchangeAction.DATA_KEY_EXCHANGE_ITEM_ID); }
        set { this.SetExtraFieldValue(LSFeedHarapekoExchangeAction.DATA_KEY_EXCHANGE_ITEM_ID, value); }
    }

    /// <summary>交換で獲得するアイテムのID</summary>
    public int TargetItemId
    {
        get { return this.GetExtraFieldValue<int>(LSFeedHarapekoExchangeAction.DATA_KEY_TARGET_ITEM_ID); }
        set { this.SetExtraFieldValue(LSFeedHarapekoExchangeAction.DATA_KEY_TARGET_ITEM_ID, value); }
    }

    /// <summary>交換数</summary>
    public int Quantity
    {
        get { return this.GetExtraFieldValue<int>(LSFeedHarapekoExchangeAction.DATA_KEY_QUANTITY); }
        set { this.SetExtraFieldValue(LSFeedHarapekoExchangeAction.DATA_KEY_QUANTITY, value); }
    }

    /// <summary>ID</summary>
    private string Guid
    {
        get { return this.GetExtraFieldValue<string>(LSFeedHarapekoExchangeAction.DATA_KEY_GUID); }
        set { this.SetExtraFieldValue(LSFeedHarapekoExchangeAction.DATA_KEY_GUID, value); }
    }
    #endregion

    /// <summary>リクエスト送信 => レスポンスを保持 => 親クラスのリトライ処理</summary>
    public IPromise<Result> Execute()
    {
        // Same contract as LSFeedHarapekoAction.Execute, built with Promise.Create instead of a
        // deferred. A completed run resolves with Succeeded true; otherwise it rejects with
        // Succeeded false and the error, if that error is an Exception.
        return Promise.Create<Result>(
            (onResolved, onRejected) => {
                this.Execute(true).Callback((completed, error) => {
                    if (completed) {
                        onResolved(new Result(true, this.lastResp));
                    } else {
                        onRejected(new Result(false, this.lastResp, error as System.Exception));
                    }
                });
            }
        );
    }

    /// <summary>リクエストを送信</summary>
    protected override IPromise SendRequest()
    {
        // The target item is resolved from its stored id on each attempt. If the item table gives
        // null, the attempt rejects with RetriableRequestCancelledError without calling the API,
        // and lastResp is left unchanged.
        var targetItem = this.Context.Items.Get(this.TargetItemId);
        if (targetItem == null) {
            Debug.LogWarning("target item is null.");
            return Promise.Reject(new RetriableRequestCancelledError());
        }

        // A minimal model carrying only the stored id and owner id is rebuilt on each attempt for
        // the API call.
        var playerHarapeko = new PlayerHarapekoModelData(this.Context, this.PlayerId, null, true) {
            Id = this.PlayerHarapekoId,
        } as PlayerHarapekoModelData;

        var deferred = Promise.Defer();

        APISingletonModel<FeedHarapekoAPI>.Instance.Call(this.Guid, playerHarapeko, FeedHarapekoAPI.FeedType.ExchangeItem, targetItem, this.Quantity,
            (resp) => {
                this.lastResp = resp;
                // Success or a duplicate resolves. ApiErrorCode -1 rejects with
                // RetriableRequestErrorToRetry, within MaxRetries of 5. Any other failure, or a
                // missing APIResponse, rejects with RetriableRequestCancelledError.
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

        var playerItems = this.Context.Street.PlayerItems;
        // Removed by id once, before the first send; with Quantity 3, three exchange items are
        // taken a single time however many attempts follow.
        playerItems.DecrementItem(this.ExchangeItemId, this.Quantity, PlayerHadItemUsedType.Other);
    }

    /// <summary>リトライキャンセル時や試行回数に達した時に所持していたアイテムを戻す</summary>
    private void RevertPlayerItems()
    {
        var playerItems = this.Context.Street.PlayerItems;
        // Adds back exactly Quantity of ExchangeItemId, matching the removal in
        // BeforeFirstRequest; the target item is never touched locally.
        playerItems.IncrementItem(this.ExchangeItemId, this.Quantity);
    }

    /// <summary>
    /// Base handling runs first, then the inventory is restored; OnRetryLimitExceeded follows the
    /// same order.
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
        /// <summary>Exception. リトライ上限に達したら格納されてる </summary>
        public System.Exception Exception { get; set; }
        /// <summary>エサやりapiのレスポンス</summary>
        public FeedHarapekoAPI.Response APIResponse { get; set; }

        /// <summary>更新されたへんしん情報</summary>
        public PlayerHarapekoModelData UpdatedPlayerHarapeko
        {
            // These are null-safe views over the recorded response and give null or false when no
            // reply came.
            get { return this.APIResponse != null ? this.APIResponse.UpdatedPlayerHarapeko : null; }
        }

        /// <summary>既に満腹か</summary>
        public bool HasAlreadyFullyFed
        {
            get { return this.APIResponse != null && this.APIResponse.HasAlreadyFullyFed; }
        }
    }
}
