/*
 * Runs the game's startup login sequence from a scene component and handles the errors raised
 * during it. StartLoginProcess plays the BGM and runs GameStartingSequence. Errors that cannot be
 * retried go to HandleNonRetriableError, and the chain then waits for any player-data reset to
 * finish. The sequence calls BeforeRetry before retrying. BeforeRetry shows one error dialog at a
 * time, guarded by the shared processingError flag, and backs off on server errors. A separate
 * two-step confirmation flow can reset player data. Its PlayerDataResetState is shared with the
 * error paths, which hold their dialogs or title return until that state is back to None.
 */
using System;
using System.Collections;
using System.Linq;
using EVVEVEX;
using EVVEVEX.Promise;
using UnityEngine;


public class GameStartingSequenceController : SE9MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently awoken controller.
    /// </summary>
    public static GameStartingSequenceController Instance { get; private set; }
    /// <summary>
    /// Last error handled by BeforeRetry or HandleNonRetriableError; SendErrorReport prefers it
    /// over the other error sources.
    /// </summary>
    public LSLaunchingError LastError { get; private set; }
    public Exception LastException { get; private set; }
    /// <summary>
    /// None when idle, Confirming while the two confirmation dialogs are open, Resetting once the
    /// second one is accepted. Error dialogs, the title return and the login chain all wait while
    /// it is not None.
    /// </summary>
    public PlayerDataResetState PlayerDataResetState { get; private set; }
    public LSResetPlayerDataButton uiResetPlayerDataButton;
    public bool minimumLoginProcess;

    private LSGameManager gameManager;
    private LSBGMPlayerBase bgmPlayer;
    private GameStartingSequence startApp;
    /// <summary>
    /// Counts every non-ignored retry since this controller was created and is never reset here, so
    /// the backoff from GetRetryWaitTime keeps growing.
    /// </summary>
    private int retryCount;
    /// <summary>
    /// True while an error dialog and its backoff are in progress; a second BeforeRetry call waits
    /// on it instead of opening another dialog.
    /// </summary>
    private bool processingError;
    /// <summary>
    /// Set in OnDestroy so that HandleNonRetriableError stops opening dialogs or resetting.
    /// </summary>
    private bool destroyed;

    /////////////////////////////////////////////////////////
    // initialize

    private void Awake()
    {
        Instance = this;
        gameManager = LSGameManager.Instance;
        startApp = GameStartingSequence.Instance;
        bgmPlayer = GetComponent<LSBGMPlayerBase>();

        // Lets the sequence call BeforeRetry with the failing error before it retries.
        startApp.BeforeRetryAction = BeforeRetry;

        FingerGesturesActivator.Instance.DeActivateDragManager();
        FingerGesturesActivator.Instance.DeActivateScrollManager();
    }

    /////////////////////////////////////////////////////////
    // start login process

    public SE9TriedCoroutine StartLoginProcess(TallaZa.Data.GameContext context, bool skipServerSave, bool skipMasterDataSync)
    {
        // Wraps the promise chain in a coroutine run on this component so callers can yield on it.
        return this.TryCoroutine(this._StartLoginProcess(context, skipServerSave, skipMasterDataSync).Wait());
    }

    private EVVEVEX.Promise.IPromise _StartLoginProcess(TallaZa.Data.GameContext context, bool skipServerSave, bool skipMasterDataSync)
    {
        Debug.Log("start login process...");

        LaunchTimeReporter.Instance.SetGameStartingSequence(startApp);

        // play bgm
        bgmPlayer.Play();

        // A non-retriable error ends in a promise that never settles, which stops the chain there.
        // On success, the chain still waits until no player-data reset is pending.
        return startApp
            .ExecuteSequence(context, skipServerSave, skipMasterDataSync, minimumLoginProcess)
            .CatchToPromise(HandleNonRetriableError)
            .ThenPromiseVoid(WaitUntilPlayerDataResetFinished)
            ;
    }

    private EVVEVEX.Promise.IPromise BeforeRetry(LSLaunchingError error)
    {
        // Ignored errors skip the counter, the dialog and the wait, so the retry goes ahead at
        // once.
        if (error.ShouldBeIgnored)
        {
            return EVVEVEX.Promise.Promise.Empty;
        }

        // Incremented before the processingError check, so retries that arrive while a dialog is
        // open still lengthen the next backoff.
        this.retryCount++;

        if (this.processingError)
        {
            // Only the first of several concurrent errors shows a dialog; the others resolve once
            // that one has closed and its backoff has run.
            return this.WaitUntil(() => !this.processingError);
        }

        // イベントログの送信処理と都合が悪いので、先にフラッシュしておく
        LaunchTimeReporter.Instance.Flush();

        this.processingError = true;
        this.LastError = error;

        // エラータイトル表示
        GameStartingSequence.TaskToken eat = error.TaskToken;
        Debug.LogWarning(error);
        Debug.LogWarning(
            "error occured while launching" +
            ((eat != GameStartingSequence.TaskToken.None) ? " at " + eat : string.Empty)
        );

        // Holds the dialog until the opening task is inactive and no player-data reset is running,
        // so it never appears over either.
        return this
            .WaitUntil(() => !this.startApp.IsTaskActive(GameStartingSequence.TaskToken.PlayOpening) && this.PlayerDataResetState == PlayerDataResetState.None)
            .ThenPromiseVoid(() =>
            {
                // An HSP result takes priority over an API error response; anything else gets the
                // common title and the error's own user message.
                if (error.HSPResult != null)
                {
                    return this.HandleHSPError(error.HSPResult);
                }
                else if (error.ErrorResponse != null)
                {
                    return this.HandleAPIError(error.ErrorResponse);
                }
                else
                {
                    string dialogTitle = Localization.instance.Get("CommonErrorDialogTitle");
                    string dialogMessage = error.GetUserMessage();
                    return this.ShowMessage(dialogTitle, dialogMessage, error.ToString());
                }
            })
            .ThenPromiseVoid(() =>
            {
                // サーバーが落ちている可能性がある場合、一定時間待つ。
                int statusCode = error.ErrorResponse == null ? -1 : error.ErrorResponse.HttpStatus;
                // Only HTTP 500 and 503 wait. An error without a response maps to -1 and resolves
                // immediately.
                switch (statusCode)
                {
                    case 500: // Server Error
                    case 503: // Service Unavailable
                        return this.WaitForSeconds(this.GetRetryWaitTime(this.retryCount));
                    default:
                        return Promise.Resolve();
                }
            })
            .Finally(() => this.processingError = false)
            ;
    }

    /// <summary>
    /// Update 内の condition が true になるまで待つ。
    /// </summary>
    private EVVEVEX.Promise.IPromise WaitUntil(Func<bool> condition)
    {
        IEnumerator routine = SE9UnityTools.WaitUntil(condition);
        return EVVEVEX.Promise.Promise.Create((resolve, reject) =>
        {
            // The promise settles through the coroutine's completion or failure callback.
            this.WaitCoroutineAndCallback(routine, resolve, reject);
        });
    }

    private EVVEVEX.Promise.IPromise HandleHSPError(HSPResult hspError)
    {
        return EVVEVEX.Promise.Promise.Create((resolve, reject) =>
        {
            // Resolves only when HandleError invokes the callback. For the codes where it quits
            // the application, no callback is made and the promise stays pending.
            HandleLineLoginError.HandleError(hspError, resolve);
        });
    }

    private EVVEVEX.Promise.IPromise HandleAPIError(LSAPIResponse apiError)
    {
        // エラーコードによって個別に処理するのはここだけでやる
        // 他の場所でやっちゃダメ
        if (apiError.ApiErrorCode == 218) // 二重ログイン
        {
            string dialogTitle = Localization.instance.Get("CommonErrorDialogTitle");
            string dialogMessage = Localization.instance.Get("ApiAccessErrorMessageDuplicateLogin");
            return this
                .ShowMessage(dialogTitle, dialogMessage, apiError.ToString())
                .Then(deferred =>
                {
                    // deferred の内容は気にせず、即タイトルへ
                    // reject しない方が、このメソッドで握りつぶす分わかりやすくてよい
                    this.gameManager.ResetGame(deleteSaveData: true);
                })
                ;
        }

        {
            string dialogTitle = Localization.instance.Get("CommonErrorDialogTitle");
            // Every other API error code shows the response's own message, and the promise
            // resolves when the dialog closes.
            string dialogMessage = apiError.GetErrorMessageToShow();
            return this
                .ShowMessage(dialogTitle, dialogMessage, apiError.ToString());
        }
    }

    private EVVEVEX.Promise.IPromise HandleNonRetriableError(object error)
    {
        // After destruction no dialog or reset is attempted; the never-ending promise simply halts
        // the chain.
        if (this.destroyed)
        {
            return EVVEVEX.Promise.Promise.NeverEnd;
        }

        // Set so that any BeforeRetry call arriving meanwhile waits instead of opening a second
        // dialog.
        this.processingError = true;

        // Errors of this type skip every dialog and reset the game immediately. This check comes
        // before the general LSLaunchingError branch.
        if (error is LSLaunchingErrorToDeleteSaveData)
        {
            Debug.LogWarning(error);
            LSGameManager.Instance.ResetGame(true, false, false);
            return Promise.NeverEnd;
        }

        // イベントログの送信処理と都合が悪いので、先にフラッシュしておく
        LaunchTimeReporter.Instance.Flush();

        if (error is LSLaunchingError)
        {
            LSLaunchingError launchingError = (LSLaunchingError)error;
            this.LastError = launchingError;
            // エラータイトル表示
            GameStartingSequence.TaskToken eat = launchingError.TaskToken;
            Debug.LogWarning(launchingError);
            Debug.LogWarning(
                "error occured while launching" +
                ((eat != GameStartingSequence.TaskToken.None) ? " at " + eat : string.Empty)
            );

            string dialogTitle = Localization.instance.Get("Error_UnknownTitle");
            string dialogMessage = launchingError.GetUserMessage();
            // Started as a coroutine and not awaited. After the dialog closes and any reset flow
            // ends, it returns to title without deleting save data.
            ShowDialogToGoToTitle(dialogTitle, dialogMessage, (error != null) ? error.ToString() : "null");
        }
        else
        {
            // Non-exception values are wrapped, so LastException and the common handler always
            // receive an Exception; for example, a string error becomes "Unknown type error: "
            // followed by the string.
            Exception exception = error as Exception;
            if (exception == null)
            {
                exception = new Exception("Unknown type error: " + error);
            }

            this.LastException = exception;
            CommonExceptionHandlers
                .OnUnexpectedExceptionWhileStartingGame(exception);
        }

        return EVVEVEX.Promise.Promise.NeverEnd;
    }



    private EVVEVEX.Promise.IPromise WaitForSeconds(float seconds)
    {
        return EVVEVEX.Promise.Promise.FromCoroutine(() => this._WaitForSeconds(seconds), this);
    }

    private IEnumerator _WaitForSeconds(float seconds)
    {
        yield return new WaitForSeconds(seconds);
    }

    private float GetRetryWaitTime(int retryCount)
    {
        // Doubles per retry starting from a quarter second. A count of 1 gives 2^0/4 = 0.25, 4
        // gives 8/4 = 2, 6 gives 32/4 = 8, and 7 gives 64/4 = 16, clamped to 10. A count of 0
        // gives 0.125.
        return Mathf.Clamp(Mathf.Pow(2.0f, retryCount - 1) / 4f, 0f, 10f);
    }

    private EVVEVEX.Promise.IPromise ShowMessage(string title, string message, string error = null, Action callback = null)
    {
        LSShowDialog.DialogOptions options = new LSShowDialog.DialogOptions();
        options.UseHelpButton = true;
        options.UseSysFontIfNotFontLoaded = true;
        options.Error = error;
        SE9UIWindow window = LSShowDialog.ShowErrorDialog(title, message, null, callback, options);

        // Resolves once the window is gone, or once it is closed and not held in the UI manager's
        // stock.
        return this.WaitUntil(() =>
            window == null ||
            window.State == UIState.CLOSED && !SE9UIManager.WindowIsStocked(window)
        );
    }

    private void OnResetPlayerDataButtonClick(LSResetPlayerDataButton sender)
    {
        // Reset is offered only while launching or during the opening; clicks in any other game
        // state are ignored.
        if (!(LSGameManager.GameState == LSGameState.Launching || LSGameManager.GameState == LSGameState.Opening))
        {
            return;
        }

        // Ignores clicks while a reset flow is already running, so confirmation dialogs cannot
        // stack.
        if (this.PlayerDataResetState != PlayerDataResetState.None)
        {
            return;
        }

        this.PlayerDataResetState = PlayerDataResetState.Confirming;

        // Closes open windows, including any error dialog, before the first confirmation appears.
        SE9UIManager.DismissAllWindow(true);

        LSResetPlayerDataOverlap dialog = LSResetPlayerDataOverlap.Open(
            Localization.instance.Get("ResetPlayerData_ConfirmTitleFirst"),
            Localization.instance.Get("ResetPlayerData_ConfirmMessageFirst"),
            true
        );
        dialog.OnOk += this.OnResetPlayerDataFirstConfirmOkClick;
        // Cancelling either confirmation sets the state back to None, which releases any error
        // dialog, title return or login chain waiting on it.
        dialog.OnCancel += _ =>
        {
            this.PlayerDataResetState = PlayerDataResetState.None;
        };
    }

    private void OnResetPlayerDataFirstConfirmOkClick(LSResetPlayerDataOverlap sender)
    {
        sender.Close();

        LSResetPlayerDataOverlap nextDialog = LSResetPlayerDataOverlap.Open(
            Localization.instance.Get("ResetPlayerData_ConfirmTitleSecond"),
            Localization.instance.Get("ResetPlayerData_ConfirmMessageSecond"),
            true
        );
        nextDialog.OnOk += this.OnResetPlayerDataSecondConfirmOkClick;
        nextDialog.OnCancel += _ =>
        {
            this.PlayerDataResetState = PlayerDataResetState.None;
        };
    }

    private void OnResetPlayerDataSecondConfirmOkClick(LSResetPlayerDataOverlap sender)
    {
        SE9UIManager.DismissAllWindow(true);

        // Guards against a double reset, since resetAction can run both from the settled
        // report-and-save promise and from the 30-second timer.
        bool resetDone = false;
        this.PlayerDataResetState = PlayerDataResetState.Resetting;

        LoadingAnimationMetaData loadingAnim = LoadingAnimationManager.Instance.ShowWaitingAnimation();

        Action resetAction = () =>
        {
            // Dismiss runs on every call, before the guard.
            loadingAnim.Dismiss();

            if (resetDone) return;
            resetDone = true;

            this.gameManager.ResetGame(
                deleteSaveData: true
            );
        };

        // Settles once both the error report and the server save have finished, whether or not
        // either failed, so a failed save still leads to the reset. The 30-second timer resets
        // anyway if they take longer.
        Promise
            .ResolveWhenAllSettled(
                this.SendErrorReport(),
                this.SavePlayerDataToServer()
            )
            .Then((_) => resetAction());

        ((MonoBehaviour)this).TryCoroutine(
            SE9UnityTools.CallAfter(30f, resetAction)
        );
    }

    private EVVEVEX.Promise.IPromise SendErrorReport()
    {
        // Uses the first non-null value among LastError, LastException and the last unexpected
        // launching exception, and otherwise a fixed text.
        object e = this.LastError ?? this.LastException ?? CommonExceptionHandlers.LastUnexpectedExceptionWhileLaunching as object ?? "error is null";
        // One line per task, in the form of the task token followed by "Progress: " and its value.
        string progress = string.Join(
            "\n",
            this.startApp.Progress.SelectKeyValue((taskToken, p) => string.Format("{0} Progress: {1}", taskToken, p)).ToArray()
        );
        string text =
            string.Format(
                "Error = {0}\nProgress = {1}",
                e,
                progress
            )
        ;

        return
            LSErrorReport.SendErrorReport(
                text,
                LSErrorReportType.LaunchingFailedAndDataReset
            );
    }

    private EVVEVEX.Promise.IPromise SavePlayerDataToServer()
    {
        // With no player data there is nothing to save, so it resolves at once.
        if (!this.startApp.ExistsPlayerData())
        {
            return EVVEVEX.Promise.Promise.Resolve();
        }

        // Reads GameContext only when the chain runs. A null context rejects, which the settle-all
        // wait in the reset flow tolerates.
        return EVVEVEX.Promise.Promise.Empty
            .ThenPromiseVoid(() =>
            {
                TallaZa.Data.GameContext context = LSGameManager.GameContext;
                if (context == null)
                {
                    return EVVEVEX.Promise.Promise.Reject("context not yet loaded");
                }

                return context.SaveToServer(false);
            })
            ;
    }

    public SE9TriedCoroutine ShowDialogToGoToTitle(string title, string msg, string error)
    {
        return this.TryCoroutine(this._ShowDialogToGoToTitle(title, msg, error));
    }

    private IEnumerator _ShowDialogToGoToTitle(string title, string msg, string error)
    {
        // First waits for the error dialog to close.
        yield return this.TryCoroutine(this.ShowMessage(title, msg, error).Wait());

        // Then holds while a reset flow is active, so the title return does not cut across its
        // confirmations or its reset.
        while (this.PlayerDataResetState != PlayerDataResetState.None)
        {
            yield return null;
        }

        this.gameManager.ResetGame(
            deleteSaveData: false
        );
    }

    private EVVEVEX.Promise.IPromise WaitUntilPlayerDataResetFinished()
    {
        // Polls until the reset state is None, so a reset in progress keeps the login chain from
        // completing.
        return EVVEVEX.Promise.Promise.Empty
            .ThenCoroutine(() =>
                SE9UnityTools.WaitUntil(() =>
                    this.PlayerDataResetState == PlayerDataResetState.None
                ),
                this
            );
    }

    void OnDestroy()
    {
        // Checked by HandleNonRetriableError.
        this.destroyed = true;
    }
}
