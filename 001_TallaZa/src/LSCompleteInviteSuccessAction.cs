/*
 * Grants the invite reward marbles locally before the first request, then reports the
 * invite-success id to the server. An already-rewarded answer counts as success, and any other
 * error rejects so the request is retried.
 */
using System.Collections.Generic;
using TallaZa.Data;
using EVVEVEX.Promise;

public class LSCompleteInviteSuccessAction : RetriableRequestAction {

    private const string DATA_KEY_INVITE_SUCCESS_ID = "invite_success_id";

    /// <summary>
    /// ファクトリ用コンストラクタ
    /// </summary>
    private LSCompleteInviteSuccessAction() : base(retriable_request_actions_type.CompleteInviteSuccessAction) {}

    public LSCompleteInviteSuccessAction(int rewardId) : base(retriable_request_actions_type.CompleteInviteSuccessAction) {
        this.InviteSuccessId = rewardId;
    }

    public int InviteSuccessId
    {
        // Read and written through the extra-field helpers, so the id lives in the action's extra
        // data rather than a plain field.
        get { return GetExtraFieldValue<int>(DATA_KEY_INVITE_SUCCESS_ID); }
        private set { SetExtraFieldValue(DATA_KEY_INVITE_SUCCESS_ID, value); }
    }

    /// <summary>
    /// サーバ送信アクション
    /// </summary>
    protected override IPromise SendRequest()
    {
        var deferred = Promise.Defer();

        var list = new List<int>();
        // The API takes a list; this action always sends exactly one id.
        list.Add(InviteSuccessId);
        ReceiveInviteSuccessRewardsAPI.Instance.CallReceiveInviteSuccessRewards(list, resp =>
        {
            if (resp.IsSucceeded)
            {
                deferred.Resolve();
            }
            else
            {
                // The server has already given this reward, so the local grant stands and the
                // action completes.
                if(resp.ApiErrorCode == (long)action_api_error_code.ALREADY_REWARDED)
                {
                    deferred.Resolve();
                }
                else
                {
                    deferred.Reject(new RetriableRequestErrorToRetry());
                }
            }
        });

        return deferred.Promise;
    }

    protected override void BeforeFirstRequest()
    {
        Player player = Context.Player;

        int rewardAmount = Context.BalanceSettings.MarbleOfInvited;

        player.AddMarble(rewardAmount, PaymentPlaceCode.INVITE_REWARD);
    }
}
