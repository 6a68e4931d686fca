
/// <summary>
/// Carries a launch failure as an exception, tagged with the GameStartingSequence task that was
/// running and whether StartApp may be retried. Each source-specific constructor (HSP result, API
/// response, Marble action result) builds a message from that source plus the task token and chains
/// to the string constructor. It then stores the source object and reassigns IsRetriable, so the
/// caller's value is the one kept. GetUserMessage turns the stored error into localized text for
/// the restart prompt, trying the API response first, then the inner exception's kind, then the
/// common error message.
/// </summary>
public class LSLaunchingError : System.Exception {

    public LSLaunchingError(string message
        , GameStartingSequence.TaskToken taskToken = GameStartingSequence.TaskToken.None
        , bool isRetriable = true) : base(message) {
        this.TaskToken = taskToken;
        this.IsRetriable = isRetriable;
    }

    public LSLaunchingError(System.Exception innerException
        , GameStartingSequence.TaskToken taskToken = GameStartingSequence.TaskToken.None
        , bool isRetriable = true) : base("launching failed", innerException) {
        this.TaskToken = taskToken;
        this.IsRetriable = isRetriable;
    }

    public LSLaunchingError(HSPResult hspResult
        , GameStartingSequence.TaskToken taskToken = GameStartingSequence.TaskToken.None
        , bool isRetriable = true) : this(CreateMessage(hspResult, taskToken), taskToken, true) {
        this.HSPResult = hspResult;
        this.IsRetriable = isRetriable;
    }

    public LSLaunchingError(LSAPIResponse errorResp
        , GameStartingSequence.TaskToken taskToken = GameStartingSequence.TaskToken.None
        , bool isRetriable = true) : this(CreateMessage(errorResp, taskToken), taskToken, true) {
        this.ErrorResponse = errorResp;
        this.IsRetriable = isRetriable;
    }

    public LSLaunchingError(LSMarbleActionResult marbleActionResult
        , GameStartingSequence.TaskToken taskToken = GameStartingSequence.TaskToken.None
        , bool isRetriable = true) : this(CreateMessage(marbleActionResult, taskToken), taskToken, true) {
        this.ErrorMarbleActionResult = marbleActionResult;
        this.IsRetriable = isRetriable;
    }

    /// <summary>
    /// 再試行のためにStartAppを仕掛けられるか
    /// </summary>
    public bool IsRetriable { get; set; }
    public GameStartingSequence.TaskToken TaskToken { get; set; }

    public HSPResult HSPResult { get; set; }
    public LSAPIResponse ErrorResponse { get; set; }
    public LSMarbleActionResult ErrorMarbleActionResult { get; set; }

    /// <summary>
    /// True only when the inner exception is an SE9AssetBundleError with code DownloadCancelled;
    /// any other inner exception, or none, gives false.
    /// </summary>
    public bool ShouldBeIgnored {
        get {
            var assetBundleError = this.InnerException as SE9AssetBundleError;
            if (assetBundleError != null && assetBundleError.AssetBundleErrorCode == SE9AssetBundleErrorCode.DownloadCancelled) {
                return true;
            } else {
                return false;
            }
        }
    }

    private static string CreateMessage(HSPResult hspResult, GameStartingSequence.TaskToken taskToken) {
        // A null source still yields a message, e.g. "HSP Error: null while None".
        return string.Format("HSP Error: {0} while {1}"
            , hspResult != null ? hspResult.GetDetail() : "null"
            , taskToken);
    }

    private static string CreateMessage(LSAPIResponse errorResp, GameStartingSequence.TaskToken taskToken) {
        return string.Format("API Error: {0} while {1}"
            , errorResp != null ? errorResp.ToString() : "null"
            , taskToken);
    }

    private static string CreateMessage(LSMarbleActionResult errorMarbleActionResult, GameStartingSequence.TaskToken taskToken) {
        return string.Format("Marble ActionResult: {0} while {1}"
            , errorMarbleActionResult != null ? errorMarbleActionResult.ToString() : "null"
            , taskToken);
    }

    /// <summary>
    /// 起動失敗から再起動誘導の際に表示するメッセージを取得します.
    /// </summary>
    public string GetUserMessage() {
        string result = null;
        // An API response wins even when an inner exception is also set; the HSP and Marble
        // constructors set no inner exception, so those errors end at the common message.
        if (this.ErrorResponse != null) {
            result = this.ErrorResponse.GetErrorMessageToShow();
        } else if (this.InnerException != null) {
            string msgCategory = null;
            // Plain IO exceptions map to the disk write message, but LSDownloadedAudioManager
            // download errors and IO exceptions wrapping a SocketException leave the category
            // unset and fall through to the common message.
            if (this.InnerException is System.IO.IOException && !(this.InnerException is LSDownloadedAudioManager.DownloadError)) {
                if (!(this.InnerException.InnerException is System.Net.Sockets.SocketException)) {
                    msgCategory = "Error_DiskIOWriteMessage";
                }
            } else if (
                (this.InnerException is SE9AssetBundleError)
                && (((SE9AssetBundleError)this.InnerException).AssetBundleErrorCode == SE9AssetBundleErrorCode.DiskIOError)) {
                msgCategory = "Error_DiskIOWriteMessage";
            }

            if (msgCategory == null) {
                msgCategory = "CommonErrorDialogMessage";
            }

            result = Localization.instance.Get(msgCategory);
        }

        // Also covers an API response with no message to show, or a localization lookup that
        // returns empty.
        if (string.IsNullOrEmpty(result)) {
            result = Localization.instance.Get("CommonErrorDialogMessage");
        }
        return result;
    }
}

public class LSLaunchingErrorToDeleteSaveData : LSLaunchingError {
    /// <summary>
    /// Always retriable and bound to no task.
    /// </summary>
    public LSLaunchingErrorToDeleteSaveData(string message) : base(message, GameStartingSequence.TaskToken.None, true) {
    }
}
