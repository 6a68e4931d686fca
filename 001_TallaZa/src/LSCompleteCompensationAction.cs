/*
 * Records that a compensation grant has been received. The public constructor copies a
 * Compensation's id, item id and quantity into the base class's extra-field store, and
 * BeforeFirstRequest credits that item to the local player. SendRequest then reports the
 * compensation id to CompensationAPI, resolving the promise on success and rejecting it with a
 * retry error otherwise.
 */
using System.Collections.Generic;
using EVVEVEX.Promise;

/// <summary>
/// 補償アイテム受け取り完了登録アクション。
/// </summary>
public class LSCompleteCompensationAction : RetriableRequestAction
{

    /// <summary>
    /// Keys under which the three values live in the base class's extra-field store; the properties
    /// below have no backing fields of their own.
    /// </summary>
    private const string DATA_KEY_COMPENSATION_ID = "compensation_id";
    private const string DATA_KEY_COMPENSATION_ITEM_ID = "compensation_item_id";
    private const string DATA_KEY_COMPENSATION_QUANTITY = "compensation_quantity";

    /// <summary>
    /// 格納アイテムを取り出すために、使用される。
    /// </summary>
    private LSCompleteCompensationAction()
        : base(retriable_request_actions_type.CompleteCompensation)
    {
    }

    /// <summary>
    /// インスタンス作成
    /// </summary>
    /// <param name="compensation">補償情報</param>
    public LSCompleteCompensationAction(Compensation compensation)
        : base(retriable_request_actions_type.CompleteCompensation)
    {
        // Each assignment goes through a private setter into the extra-field store, and
        // SendRequest and BeforeFirstRequest read the values back from there.
        this.CompensationId = compensation.Id;
        this.CompensationItemId = compensation.ItemId;
        this.CompensationQuantity = (int)compensation.Quantity;
    }

    /// <summary>
    /// 補償ID
    /// </summary>
    public int CompensationId
    {
        get
        {
            return GetExtraFieldValue<int>(DATA_KEY_COMPENSATION_ID);
        }
        private set
        {
            SetExtraFieldValue<int>(DATA_KEY_COMPENSATION_ID, value);
        }
    }

    /// <summary>
    /// 補償アイテムID
    /// </summary>
    public int CompensationItemId
    {
        get
        {
            return GetExtraFieldValue<int>(DATA_KEY_COMPENSATION_ITEM_ID);
        }
        private set
        {
            SetExtraFieldValue<int>(DATA_KEY_COMPENSATION_ITEM_ID, value);
        }
    }

    /// <summary>
    /// 補償アイテム数
    /// </summary>
    public int CompensationQuantity
    {
        get
        {
            return GetExtraFieldValue<int>(DATA_KEY_COMPENSATION_QUANTITY);
        }
        private set
        {
            SetExtraFieldValue<int>(DATA_KEY_COMPENSATION_QUANTITY, value);
        }
    }

    /// <summary>
    /// リクエスト送信
    /// </summary>
    /// <returns>リクエスト結果を通知するプロミス</returns>
    protected override IPromise SendRequest()
    {
        var defer = Promise.Defer();
        var api = APISingletonModel<CompensationAPI>.Instance;
        // Only this one compensation id is sent, wrapped in a one-element list because
        // CallCompensationResult takes a list.
        var list = new List<int>();
        list.Add(this.CompensationId);
        api.CallCompensationResult(list, (resp) =>
        {
            if (resp.IsSucceeded)
            {
                defer.Resolve();
            }
            else
            {
                // A failed response rejects with RetriableRequestErrorToRetry rather than a
                // generic error.
                defer.Reject(new RetriableRequestErrorToRetry());
            }
        });
        return defer.Promise;
    }

    /// <summary>
    /// リクエスト前処理
    /// </summary>
    protected override void BeforeFirstRequest()
    {
        Player player = Context.Player;
        // The stored item id picks the grant path. Coins carry a source tag built from the
        // compensation id, e.g. id 12 gives "COMPENSATION_12", and any id not listed goes to the
        // street item inventory under that same raw id.
        switch ((items_id)this.CompensationItemId)
        {
            case items_id.Coin:
                player.AddCoin(
                    this.CompensationQuantity,
                    "COMPENSATION_" + this.CompensationId);
                break;
            case items_id.Marble:
                player.AddMarble(this.CompensationQuantity, PaymentPlaceCode.COMPENSATION);
                break;
            case items_id.Heart:
                player.AddHeart(this.CompensationQuantity);
                break;
            case items_id.GachaStamp:
                Context.Street.PlayerStampCount.AddUnchargedStampCount(this.CompensationQuantity);
                break;
            default:
                Context.Street.PlayerItems.IncrementItem(this.CompensationItemId, this.CompensationQuantity);
                break;
        }
    }
}
