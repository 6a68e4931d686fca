/*
 * Handles an unexpected exception during game launch. It logs the exception, reports it through
 * LSErrorReport and stores it in LastUnexpectedExceptionWhileLaunching. It then shows a localized
 * error dialog whose text depends on the exception type. Once the dialog is gone and any
 * player-data reset has finished, it resets the game through LSGameManager.
 * ShowMessageAndWaitClosed supplies the promise that drives this chain.
 */
using System.IO;
using EVVEVEX;
using UnityEngine;
using SQLite4Unity3d;
using EVVEVEX.Promise;
using System;

public static class CommonExceptionHandlers {

    /// <summary>
    /// Holds the most recent exception passed to the launch handler; it can be set only inside this
    /// class.
    /// </summary>
    public static Exception LastUnexpectedExceptionWhileLaunching { private set; get; }

	public static void OnUnexpectedExceptionWhileStartingGame(System.Exception ex)
	{
		Debug.LogException (ex);

		Debug.LogError ("error while starting.");

		//web へ送る
		LSErrorReport.OnUnexpectedException(ex, LSErrorReportType.LaunchingFailed, -1);

        LastUnexpectedExceptionWhileLaunching = ex;

		//ダイアログ
		//メッセージに合わせて内容を変える
		var title = "";
		var message = "";


		if (ex is SQLiteException) {
            title = "Error_SQLiteWhileStartingTitle";
            message = "Error_SQLiteWhileStartingMessage";

		} else if (ex is IOException && !(ex.InnerException is System.Net.Sockets.SocketException) || ex is System.IO.IsolatedStorage.IsolatedStorageException) {
            title = "Error_DiskIOWriteTitle";
            message = "Error_DiskIOWriteMessage";
		} else {
            title = "Error_UnknownTitle";
            message = "Error_UnknownMessage";
		}

        // ゲームからリセットを促す画面遷移などをした時はダイアログを閉じてもアクティブでないため
        LSResetPlayerDataButton resetPlayerDataButton = LSResetPlayerDataButton.Instance;
        if (resetPlayerDataButton != null) {
            resetPlayerDataButton.AddAlpha(1.0f);
        }

        var localization = Localization.instance;
        var titleText = localization.Get(title);
        var messageText = localization.Get(message);

        // The steps run in order: wait for the dialog to close, then wait until the controller is
        // null or back in PlayerDataResetState.None, then call ResetGame with all three flags
        // false, but only if a manager exists.
        ShowMessageAndWaitClosed(titleText, messageText, ex.ToString()).ThenPromiseVoid(() => {
            // プレイヤーリセットが行われた後は処理をしない
            return Promise.WaitUntil(() => {
                var sequece = GameStartingSequenceController.Instance;
                return sequece == null || sequece.PlayerDataResetState == PlayerDataResetState.None;
            });
        }).Then(() => {
            var manager = LSGameManager.Instance;
			if (manager != null)
				manager.ResetGame (false, false, false);
		});
	}
    
    private static EVVEVEX.Promise.IPromise ShowMessageAndWaitClosed(string title, string message, string error)
    {
        var opt = new LSShowDialog.DialogOptions
        {
            UseHelpButton = true,
            UseSysFontIfNotFontLoaded = true,
            Error = error,
            Alignment = TextAlignment.Left
        };

        var window = LSShowDialog.ShowErrorDialog(title, message, opt);
        // WaitUntil polls this check. It resolves when the window reference is null, or when the
        // window is Closed and not held in SE9UIManager's stock.
        return EVVEVEX.Promise.Promise.WaitUntil(() => {
            // dialog が destroy されている
            return window == null || (window.State == SE9UIWindowState.Closed && !SE9UIManager.WindowIsStocked(window));
        });
    }
}
