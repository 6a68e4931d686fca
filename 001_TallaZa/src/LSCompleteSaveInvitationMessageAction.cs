/*
 * Sends an invitation message for one member number as a retriable action whose local effects are
 * applied up front. Before the first request the player gains hearts, and the invite activity, a
 * log entry and the sent count are recorded. The server's answer then completes the action, undoes
 * the heart and sent-count changes and completes, or rejects for a retry. Execute runs it at once
 * and reports the outcome with the last response.
 */
using System.Collections.Generic;
using EVVEVEX.Promise;


public class LSCompleteSaveInvitationMessageAction : RetriableRequestAction {
    public class Result {
        public Result(bool succeeded, LSAPIResponse resp = null) {
            this.Succeeded = succeeded;
            this.APIResponse = resp;
        }

        public bool Succeeded { get; set; }
        public LSAPIResponse APIResponse { get; set; }
    }

    /// <summary>
    /// Overwritten by every response, so Execute reports the most recent attempt; null if no
    /// response arrived.
    /// </summary>
    private LSAPIResponse lastResp;

    private const string DATA_KEY_INVITATION_HSP_MEMBER_NO = "invitation_hsp_member_no";

    /// <summary>
    /// ファクトリ用コンストラクタ
    /// </summary>
    private LSCompleteSaveInvitationMessageAction() : base(retriable_request_actions_type.CompleteSaveInvitationMessageAction) {}

    public LSCompleteSaveInvitationMessageAction(string hspMemberNo) : base(retriable_request_actions_type.CompleteSaveInvitationMessageAction) {
        this.InvitationHspMemberNo = hspMemberNo;
    }

    public override bool BlockUntilSucceeded {
        get { return true; }
    }

    public string InvitationHspMemberNo
    {
        get { return GetExtraFieldValue<string>(DATA_KEY_INVITATION_HSP_MEMBER_NO); }
        private set { SetExtraFieldValue(DATA_KEY_INVITATION_HSP_MEMBER_NO, value); }
    }

    /// <summary>
    /// このアクションの即実行版。
    /// </summary>
    public IPromise<Result> Execute() {
        var deferred = Promise.Defer<Result>();
        Execute(true).Callback((succeeded, error) => {
            if (succeeded) {
                // Both outcomes carry lastResp, so callers can inspect the server error on failure
                // too.
                deferred.OnSuccess(new Result(true, lastResp));
            } else {
                deferred.OnFailure(new Result(false, lastResp));
            }
        });
        return deferred.Promise;
    }

    /// <summary>
    /// サーバ送信アクション
    /// </summary>
    protected override IPromise SendRequest()
    {
        var deferred = Promise.Defer();

        SaveInvitationMessageAPI.Instance.SendSaveInvitationMesssage(new List<string> { InvitationHspMemberNo }, resp => {
            lastResp = resp;
            // An existing-record error is accepted the same way as success.
            if (resp.IsSucceeded || resp.ApiErrorCode == (long)action_api_error_code.PLAYER_MESSAGE_RECORD_EXISTING) {
                deferred.Resolve();
            } else if (resp.ApiErrorCode == (long)action_api_error_code.NO_ITEM) {
                RevertPlayerItems();
                deferred.Resolve();
            } else {
                deferred.Reject(new RetriableRequestErrorToRetry());
            }
        });

        return deferred.Promise;
    }

    protected override void BeforeFirstRequest()
    {
        var streetContext = LSGameManager.GameContext.Street;
        streetContext.Player.AddHeart(LSGameManager.GameContext.BalanceSettings.HeartOfInvited);
        streetContext.PlayerActivities.SendInviteMessage(1);
        APISingletonModel<LogActionAPI>.Instance.LogInvitationSent(0);
        streetContext.PlayerTotalSentInvitations.AddSent(1);
    }

    /// <summary>
    /// アクション内で消費したアイテムをすべて戻す
    /// </summary>
    private void RevertPlayerItems()
    {
        var streetContext = LSGameManager.GameContext.Street;
        streetContext.Player.RemoveHeart(LSGameManager.GameContext.BalanceSettings.HeartOfInvited);
        // Undoes only the heart and total-sent changes; the activity and log entries from
        // BeforeFirstRequest stay.
        streetContext.PlayerTotalSentInvitations.RevertSent(1);
    }
}
