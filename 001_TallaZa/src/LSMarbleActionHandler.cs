/*
 * Handles the outcome of Marble pack add and remove transactions, showing localized error dialogs
 * and deciding whether play continues, retries or the game resets. At launch,
 * RetryUnfixedTransactionsForLaunching resends unfixed transactions in rounds; from the third
 * failed round it also offers an overlay button that leads to deleting the pending transactions.
 * During play, RequestRemoveAndHandleResult sends one remove action and waits for
 * CommonResultHandler to finish its dialog flow, while the subscription made in Awake reports
 * failed add actions. The flows share one loading animation field and get dialog texts from
 * GetMarbleErrorKey.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using TallaZa.Data;

/// <summary>
/// Marbleパックの消費をハンドルするやつ
/// </summary>
public class LSMarbleActionHandler : SE9Singleton<LSMarbleActionHandler> {

    /// <summary>
    /// Localization keys for dialog titles and messages, grouped as remove during play, remove
    /// during launch, retry deletion, and add.
    /// </summary>
    public const string USE_REQUEST_REJECTED_TITLE = "MarbleUseRequest_RejectedTitle";
    public const string USE_REQUEST_REJECTED_MESSAGE = "MarbleUseRequest_RejectedMessage";
    public const string USE_REQUEST_NETWORK_ERROR_AND_RESTART_GAME_TITLE = "MarbleUseRequest_NetworkErrorAndRestartGameTitle";
    public const string USE_REQUEST_NETWORK_ERROR_AND_RESTART_GAME_MESSAGE = "MarbleUseRequest_NetworkErrorAndRestartGameMessage";
    public const string USE_REQUEST_UNKNOWN_ERROR_AND_RESTART_GAME_TITLE = "MarbleUseRequest_UnknownErrorAndRestartGameTitle";
    public const string USE_REQUEST_UNKNOWN_ERROR_AND_RESTART_GAME_MESSAGE = "MarbleUseRequest_UnknownErrorAndRestartGameMessage";
    public const string USE_REQUEST_SUCCEEDED_BUT_UPDATE_FAILED_TITLE = "MarbleUseRequest_SucceededButUpdateFailedTitle";
    public const string USE_REQUEST_SUCCEEDED_BUT_UPDATE_FAILED_MESSAGE = "MarbleUseRequest_SucceededButUpdateFailedMessage";

    public const string USE_REQUEST_REJECTED_WHILE_LAUNCHING_TITLE = "MarbleUseRequest_RejectedWhileLaunchingTitle";
    public const string USE_REQUEST_REJECTED_WHILE_LAUNCHING_MESSAGE = "MarbleUseRequest_RejectedWhileLaunchingMessage";
    public const string USE_REQUEST_NETWORK_ERROR_WHILE_LAUNCHING_TITLE = "MarbleUseRequest_NetworkErrorWhileLaunchingTitle";
    public const string USE_REQUEST_NETWORK_ERROR_WHILE_LAUNCHING_MESSAGE = "MarbleUseRequest_NetworkErrorWhileLaunchingMessage";
    public const string USE_REQUEST_UNKNOWN_ERROR_WHILE_LAUNCHING_TITLE = "MarbleUseRequest_UnknownErrorWhileLaunchingTitle";
    public const string USE_REQUEST_UNKNOWN_ERROR_WHILE_LAUNCHING_MESSAGE = "MarbleUseRequest_UnknownErrorWhileLaunchingMessage";

    public const string USE_REQUEST_RETRIES_DELETION_DONE_TITLE = "MarbleUseRequest_RetriesDeletionDoneTitle";
    public const string USE_REQUEST_RETRIES_DELETION_DONE_MESSAGE = "MarbleUseRequest_RetriesDeletionDoneMessage";

    /// <summary>
    /// このアクションで Marbleパックを消費する...という体でゲームに入った場合のダイアログ等
    /// </summary>
    public const string ADD_REQUEST_REJECTED_TITLE = "MarbleAddRequest_RejectedTitle";
    public const string ADD_REQUEST_REJECTED_MESSAGE = "MarbleAddRequest_RejectedMessage";
    public const string ADD_REQUEST_NETWORK_ERROR_TITLE = "MarbleAddRequest_NetworkErrorTitle";
    public const string ADD_REQUEST_NETWORK_ERROR_MESSAGE = "MarbleAddRequest_NetworkErrorMessage";
    public const string ADD_REQUEST_UNKNOWN_ERROR_TITLE = "MarbleAddRequest_UnknownErrorTitle";
    public const string ADD_REQUEST_UNKNOWN_ERROR_MESSAGE = "MarbleAddRequest_UnknownErrorMessage";

    /// <summary>
    /// Taken from LSGameManager in Awake and cleared in OnDestroy after the event handler is
    /// removed.
    /// </summary>
    private GameContext context;
    /// <summary>
    /// Overlay button shown from the third failed launch round; set to null once clicked.
    /// </summary>
    LSButtonIfCannotLaunchByMarbleErrorOverlap buttonIfCannotLaunch;
    /// <summary>
    /// True while the delete confirmation flow started from the overlay is open, so an error
    /// dialog's OK does not start a second round meanwhile.
    /// </summary>
    private bool deletingRetries;

    /// <summary>
    /// A new loading animation is shown only if none exists or the previous one was dismissed; each
    /// response handler dismisses it and clears the field.
    /// </summary>
    private LoadingAnimationMetaData loadingAnim;

    protected override void Awake() {
        base.Awake();
        this.context = LSGameManager.GameContext;
        // Failed add actions during play are reported by OnMarbleActionRequested; OnDestroy
        // removes this handler.
        context.PlayerMarbleActionTransactions.OnMarbleActionRequested += this.OnMarbleActionRequested;
    }

    /// <summary>
    /// 中途でAssetBundleのFatal Errorが出た場合は,
    /// StartAppViewController側でハンドルするのでここではハンドルしません.
    /// </summary>
    public SE9TriedCoroutine RetryUnfixedTransactionsForLaunching() {
        // Hands the callback-style loop to SE9UnityTools.WaitCallback; the loop invokes its
        // callback only when the transactions succeed or the failure still allows the game to
        // continue, and otherwise keeps retrying.
        return SE9UnityTools.WaitCallback(this, this._RetryUnfixedTransactionsForLaunching);
    }

    private void _RetryUnfixedTransactionsForLaunching(Action callback) {
        this._RetryUnfixedTransactionsForLaunching(0, callback);
    }

    private void _RetryUnfixedTransactionsForLaunching(int retryCount, Action callback) {
        if (this.loadingAnim == null || this.loadingAnim.State == LoadingAnimationState.Dismissed) {
            this
                .loadingAnim = LoadingAnimationManager.Instance.ShowLoadingAnimation(LoadingAnimationType.ModalLewis, LoadingAnimationOption.UseTips);
            this.loadingAnim.ContentsType = LoadingAnimationContentsType.Launch;
        }

        this.context.PlayerMarbleActionTransactions.RequestUnfixedTransactions((bool succeeded, IEnumerable<LSMarbleActionResult> results) => {
            if (this.loadingAnim != null) {
                this.loadingAnim.Dismiss();
                this.loadingAnim = null;
            }

            // On success the launch continues at once; everything below handles a failed round.
            if (succeeded) {
                callback.Invoke();
                return;
            }

            var deleteUsed = false;
            // Count 0 and 1 show only the error dialog; from count 2 the overlay also lets the
            // player delete the pending transactions, and the next round then starts from the
            // confirmation flow's callback rather than from the error dialog.
            if (retryCount >= 2) {
                this.buttonIfCannotLaunch = SE9UIManager.CreateWindow<LSButtonIfCannotLaunchByMarbleErrorOverlap>(string.Empty, true);
                this.buttonIfCannotLaunch.OnClick += (_) => {
                    // deleteUsed belongs to this round only, while deletingRetries lasts until the
                    // confirmation flow calls back.
                    deleteUsed = true;
                    this.deletingRetries = true;
                    this.ConfirmDeleteRetries(() => {
                        this.deletingRetries = false;
                        this._RetryUnfixedTransactionsForLaunching(retryCount + 1, callback);
                    });
                    this.buttonIfCannotLaunch.Close();
                    this.buttonIfCannotLaunch = null;
                };
                this.buttonIfCannotLaunch.Show(false);
            }

            // A single result that cannot continue makes the whole round unable to continue,
            // forcing another round instead of proceeding.
            var canContinueGame = results.All(r => r.CanContinueGame);

            string titleKey, msgKey;
            var sampleError = results.FirstOrDefault(r => r.IsSucceeded == false); // 共通ハンドラでエラーと返してきてるなら必ず一つはエラーが無ければおかしいので...
            // With no failed entry the round counts as an unknown error that cannot continue; this
            // also covers empty results, where All would have returned true.
            if (sampleError == null) {
                Debug.LogWarning("error occurred, but results contains no errors. something wrong...");
                canContinueGame = false;
                titleKey = "Error_UnknownTitle";
                msgKey = "Error_UnknownMessage";
            } else {
                this.GetMarbleErrorKey(sampleError, true, out titleKey, out msgKey);
            }

            Action onOk = () => {
                // If the overlay is still up and unused, OK closes it and this round decides as
                // below; if deletion was chosen or is in progress, OK does nothing because the
                // deletion flow starts the next round itself.
                if (!deleteUsed && this.buttonIfCannotLaunch != null && this.buttonIfCannotLaunch.Shown) {
                    this.buttonIfCannotLaunch.Close();
                } else if (this.deletingRetries || deleteUsed) {
                    return;
                }

                // ゲームデータは壊れてはいないので、終了はせず、再試行なりすればいい
                if (canContinueGame) {
                    // Continuing finishes the launch with the transactions still pending;
                    // otherwise the next round runs with count plus one, e.g. a failure at count 1
                    // retries as count 2 and shows the overlay.
                    callback.Invoke();
                } else {
                    this._RetryUnfixedTransactionsForLaunching(retryCount + 1, callback);
                }
            };
            var options = new LSShowDialog.DialogOptions();
            options.UseOverlapLayer = true;
            options.UseHelpButton = true;
            options.Error = sampleError != null ? sampleError.ToString() : "no errors";
            LSShowDialog.ShowErrorDialogFromLocalizeKey(titleKey, msgKey, null, onOk, options);
        });
    }

    public SE9TriedCoroutine RequestRemoveAndHandleResult(LSMarbleRemoveAction action, Action<bool> callback = null) {
        // The callback receives whether the remove action itself succeeded, so it is true even
        // when only the later Marble update failed.
        return this.TryCoroutine(this._RequestRemoveAndHandleResult(action, callback));
    }

    private IEnumerator _RequestRemoveAndHandleResult(LSMarbleRemoveAction action, Action<bool> callback) {
        // A null callback becomes SE9UnityTools.Noop so it can be called unconditionally.
        callback = callback ?? SE9UnityTools.Noop;

        if (this.loadingAnim == null || this.loadingAnim.State == LoadingAnimationState.Dismissed) {
            var loadingAnimationManager = LoadingAnimationManager.Instance;
            this.loadingAnim = loadingAnimationManager.ShowWaitingAnimation();
        }

        bool isDone = false;
        action.Request((LSMarbleActionResult result) => {
            if (this.loadingAnim != null) {
                this.loadingAnim.Dismiss();
                this.loadingAnim = null;
            }

            // isDone is set only from CommonResultHandler's callback, so the coroutine waits
            // through any error dialog.
            this.CommonResultHandler(result, () => {
                isDone = true;
                callback(result.IsSucceeded);
            });
        });

        while (!isDone) {
            yield return null;
        }
    }

    /// <summary>
    /// エラーハンドルを共通化したいので,
    /// とあるマーブル消費の結果が失敗だった場合には、
    /// 何かしらのエラーダイアログをあらかじめ表示しデータを送信した後でコールバックを呼びます.
    /// </summary>
    public void CommonResultHandler(LSMarbleActionResult result, Action callback) {
        // Full success, including the Marble update, calls back immediately with no dialog.
        if (result.IsSucceeded && result.MarbleUpdateSucceeded) {
            callback.Invoke();
            return;
        }

        var options = new LSShowDialog.DialogOptions();
        options.UseHelpButton = true;
        options.UseOverlapLayer = true;
        options.Error = result.ToString();

        string titleKey, msgKey;
        Action onOk;
        // The action went through but the Marble update did not; after the dialog the caller
        // proceeds as on success.
        if (result.IsSucceeded && !result.MarbleUpdateSucceeded) {
            // ここだけだいぶ特殊
            Debug.LogWarning("marble update failed");

            titleKey = LSMarbleActionHandler.USE_REQUEST_SUCCEEDED_BUT_UPDATE_FAILED_TITLE;
            msgKey = LSMarbleActionHandler.USE_REQUEST_SUCCEEDED_BUT_UPDATE_FAILED_MESSAGE;
            onOk = callback;
        } else {

            // launching is false here, so remove failures get the play-time texts; failures that
            // cannot continue reset the game after OK instead of calling back.
            this.GetMarbleErrorKey(result, false, out titleKey, out msgKey);
            onOk = () => {
                // ゲームデータは壊れてはいないので、終了はせず、再試行なりすればいい
                if (result.CanContinueGame) {
                    callback.Invoke();
                } else {
                    LSGameManager.Instance.ResetGame(false, true, false);
                }
            };
        }

        LSShowDialog.ShowErrorDialogFromLocalizeKey(titleKey, msgKey, null, onOk, options);
    }

    private void ConfirmDeleteRetries(Action callback) {
        // OK deletes all pending transactions, saves the context, then shows a done dialog whose
        // OK calls the callback; Cancel calls it directly, so both paths lead to the next round.
        var w = SE9UIManager.CreateWindow<LSMarbleRetriesDeletionConfirmDialog>(string.Empty, true);
        w.OnOk += (_) => {
            this.context.PlayerMarbleActionTransactions.DeleteAll(true);
            LSGameManager.GameContext.SaveChanges(true);
            w.Close();
            LSShowDialog.ShowErrorDialogFromLocalizeKey(USE_REQUEST_RETRIES_DELETION_DONE_TITLE, USE_REQUEST_RETRIES_DELETION_DONE_MESSAGE, null, callback, false, false, false);
        };
        w.OnCancel += (_) => {
            callback();
        };
        w.Show(false);
    }

    private void GetMarbleErrorKey(LSMarbleActionResult error, bool launching, out string titleKey, out string msgKey) {
        titleKey = msgKey = null;

        // Only remove actions vary by launching; add actions use one set of keys in every phase.
        if (error.Action.AddOrRemove == LSMarbleActionAddOrRemove.Remove) {
            if (launching) {
                // 起動時
                switch (error.ErrorType) {
                    case LSMarbleActionErrorType.RejectedOnApplicationLayer:
                        titleKey = LSMarbleActionHandler.USE_REQUEST_REJECTED_WHILE_LAUNCHING_TITLE;
                        msgKey = LSMarbleActionHandler.USE_REQUEST_REJECTED_WHILE_LAUNCHING_MESSAGE;
                        break;
                    case LSMarbleActionErrorType.SystemError:
                        titleKey = LSMarbleActionHandler.USE_REQUEST_NETWORK_ERROR_WHILE_LAUNCHING_TITLE;
                        msgKey = LSMarbleActionHandler.USE_REQUEST_NETWORK_ERROR_WHILE_LAUNCHING_MESSAGE;
                        break;
                    case LSMarbleActionErrorType.Unknown:
                        titleKey = LSMarbleActionHandler.USE_REQUEST_UNKNOWN_ERROR_WHILE_LAUNCHING_TITLE;
                        msgKey = LSMarbleActionHandler.USE_REQUEST_UNKNOWN_ERROR_WHILE_LAUNCHING_MESSAGE; break;
                    // A failed local save of the transaction maps to the disk write texts for
                    // removes, but to the unknown-error texts for adds.
                    case LSMarbleActionErrorType.TransactionSaveFailed:
                        titleKey = "Error_DiskIOWriteTitle";
                        msgKey = "Error_DiskIOWriteMessage";
                        break;
                }
            } else {
                switch (error.ErrorType) {
                    case LSMarbleActionErrorType.RejectedOnApplicationLayer:
                        titleKey = LSMarbleActionHandler.USE_REQUEST_REJECTED_TITLE;
                        msgKey = LSMarbleActionHandler.USE_REQUEST_REJECTED_MESSAGE;
                        break;
                    case LSMarbleActionErrorType.SystemError:
                        titleKey = LSMarbleActionHandler.USE_REQUEST_NETWORK_ERROR_AND_RESTART_GAME_TITLE;
                        msgKey = LSMarbleActionHandler.USE_REQUEST_NETWORK_ERROR_AND_RESTART_GAME_MESSAGE;
                        break;
                    case LSMarbleActionErrorType.Unknown:
                        titleKey = LSMarbleActionHandler.USE_REQUEST_UNKNOWN_ERROR_AND_RESTART_GAME_TITLE;
                        msgKey = LSMarbleActionHandler.USE_REQUEST_UNKNOWN_ERROR_AND_RESTART_GAME_MESSAGE;
                        break;
                    case LSMarbleActionErrorType.TransactionSaveFailed:
                        titleKey = "Error_DiskIOWriteTitle";
                        msgKey = "Error_DiskIOWriteMessage";
                        break;
                }
            }
        } else {
            switch (error.ErrorType) {
                case LSMarbleActionErrorType.RejectedOnApplicationLayer:
                    titleKey = LSMarbleActionHandler.ADD_REQUEST_REJECTED_TITLE;
                    msgKey = LSMarbleActionHandler.ADD_REQUEST_REJECTED_MESSAGE;
                    break;
                case LSMarbleActionErrorType.SystemError:
                    titleKey = LSMarbleActionHandler.ADD_REQUEST_NETWORK_ERROR_TITLE;
                    msgKey = LSMarbleActionHandler.ADD_REQUEST_NETWORK_ERROR_MESSAGE;
                    break;
                case LSMarbleActionErrorType.Unknown:
                case LSMarbleActionErrorType.TransactionSaveFailed:
                    titleKey = LSMarbleActionHandler.ADD_REQUEST_UNKNOWN_ERROR_TITLE;
                    msgKey = LSMarbleActionHandler.ADD_REQUEST_UNKNOWN_ERROR_MESSAGE;
                    break;
            }
        }

        // 保険処理
        if (string.IsNullOrEmpty(titleKey)) {
            titleKey = "Error_UnknownTitle";
        }
        if (string.IsNullOrEmpty(msgKey)) {
            msgKey = "Error_UnknownMessage";
        }
    }

    private void OnMarbleActionRequested(LSMarbleAction action, LSMarbleActionResult result) {
        // Only failed add actions during play get a dialog here, with no OK action; remove
        // failures are left to the flows above.
        if (LSGameManager.GameState == LSGameState.Playing && action.AddOrRemove == LSMarbleActionAddOrRemove.Add && !result.IsSucceeded) { // getする時だけ
            // 途中復帰
            string titleKey, msgKey;
            this.GetMarbleErrorKey(result, false, out titleKey, out msgKey);
            var options = new LSShowDialog.DialogOptions();
            options.UseOverlapLayer = true;
            options.UseHelpButton = true;
            options.Error = result.ToString();
            LSShowDialog.ShowErrorDialogFromLocalizeKey(titleKey, msgKey, null, null, options);
        }
    }

    void OnDestroy() {
        // The null checks cover a context or transaction list that was never set or is already
        // gone.
        if (this.context != null) {
            if (this.context.PlayerMarbleActionTransactions != null) {
                this.context.PlayerMarbleActionTransactions.OnMarbleActionRequested -= this.OnMarbleActionRequested;
            }
            this.context = null;
        }
    }
}
