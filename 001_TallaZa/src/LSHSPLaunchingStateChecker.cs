/*
 * Checks the HSP service launching state and responds with the matching dialog. CheckState loads
 * service properties asynchronously through a callback object. It then reports the state and
 * whether launching may continue, or else passes on the failed result. ShowDialogAccordingToState
 * turns a state into a force-update, recommend-update, maintenance or error dialog and calls back
 * when done. Maintenance-like states log in again and show a retry dialog, and RetryCheckHspStatus
 * repeats CheckState until the game can be reset into title.
 */
using System;
using EVVEVEX;
using UnityEngine;

public class LSHSPLaunchingStateChecker : SE9Singleton<LSHSPLaunchingStateChecker>
{
    public void CheckState(Action<HSPServiceProperties.HSPLaunchingState, bool> onSuccess = null, Action<HSPResult> onError = null)
    {
        // Missing handlers become no-ops so the callbacks below can be invoked without null
        // checks.
        onSuccess = onSuccess ?? SE9UnityTools.Noop;
        onError = onError ?? SE9UnityTools.Noop;

        var service = HSPCore.GetInstance().GetServiceProperties();
        Action<HSPResult> callback = (HSPResult result) =>
        {
            if (result.IsSuccess())
            {
                // The state is read from the service only after a successful load.
                HSPServiceProperties.HSPLaunchingState state = service.GetLaunchingState();
                bool canContinue = this.CanContinue(state);
                onSuccess(state, canContinue);
            }
            else
            {
                onError(result);
            }
        };
        service.LoadServiceProperties(new HspServicePropertiesCallback { callback = callback });
    }

    public class HspServicePropertiesCallback : HSPServiceProperties.HSPLoadServicePropertiesCB
    {
        public Action<HSPResult> callback;
        /// <summary>
        /// Failures are logged with their code and detail, and the result is forwarded either way.
        /// </summary>
        public void OnServicePropertiesLoad(HSPResult result)
        {
            bool isSuccess = result.IsSuccess();
            if (!isSuccess)
            {
                SE9Logger.LogWarning(string.Format("OnServicePropertiesLoad Error : {0} : {1}", result.GetCode(), result.GetDetail()));
            }
            this.callback(result);
        }
    }

    public void ShowDialogAccordingToState(HSPServiceProperties.HSPLaunchingState launchingState, Action callback = null)
    {
        switch (launchingState)
        {
            case HSPServiceProperties.HSPLaunchingState.SUCCESS:
                {
                    // Success shows nothing and only calls back.
                    if (callback != null)
                        callback();
                }
                break;
            case HSPServiceProperties.HSPLaunchingState.FORCE_UPDATE:
                {
                    ShowForceUpdate(callback);
                }
                break;
            case HSPServiceProperties.HSPLaunchingState.RECOMMEND_UPDATE:
                {
                    ShowRecommendUpdate(callback);
                }
                break;
            case HSPServiceProperties.HSPLaunchingState.SERVER_MAINTENANCE:
            case HSPServiceProperties.HSPLaunchingState.SERVICE_SUSPENSION:
            case HSPServiceProperties.HSPLaunchingState.INVALID_USER:
                // Runs HSP login again before showing the maintenance retry dialog.
                ShowHSPCommonDialog(callback);
                break;
            case HSPServiceProperties.HSPLaunchingState.ERROR:
            case HSPServiceProperties.HSPLaunchingState.PARSING_ERROR:
            case HSPServiceProperties.HSPLaunchingState.DENY_RECV:
            case HSPServiceProperties.HSPLaunchingState.LOADING:
            case HSPServiceProperties.HSPLaunchingState.NEED_SP_CACHE_CHECK_INTERNAL:
            // Any unlisted state, like the listed error and loading states, shows the generic
            // error dialog.
            default:
                ShowErrorMessage(callback);
                break;
        }
    }

    public bool CanContinue(HSPServiceProperties.HSPLaunchingState launchingState)
    {
        switch (launchingState)
        {
            // A recommended update still lets the player continue; every other state, including
            // maintenance, does not.
            case HSPServiceProperties.HSPLaunchingState.RECOMMEND_UPDATE:
            case HSPServiceProperties.HSPLaunchingState.SUCCESS:
                return true;
        }

        return false;
    }


    void ShowRecommendUpdate(Action callback)
    {
        DateTime now = LSDateTime.JapanNow;
        DateTime lastShowdate = LSGameManager.GameContext.Street.OtherStatus.LatestShowRecommendUpdateDialogTime;
        // Shows the dialog at most once per calendar day, comparing today's midnight in Japan time
        // with the last time it was shown. If it was last shown at 09:00 today, midnight is
        // earlier and the dialog is skipped. If it was last shown yesterday, the dialog appears.
        if (new DateTime(now.Year, now.Month, now.Day) <= lastShowdate)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }

        var window = SE9UIManager.CreateWindow<LSConfirmDialog>(string.Empty, true);
        window.SetDialogType(ConfirmDialogType.Normal);
        window.SetTitle(Localization.instance.Get("Common_Update"));
        window.SetMessage(Localization.instance.Get("Error_AnyUpdate"));
        // OK, cancel and close each call back; only OK opens the store.
        window.OnOkClick = (_) =>
        {
            MoveToAppStore();

            if (callback != null)
            {
                callback();
            }
        };
        window.OnCancelClick = (_) =>
        {
            if (callback != null)
            {
                callback();
            }
        };
        window.OnClose = () =>
        {
            if (callback != null)
            {
                callback();
            }
        };

        SE9UIManager.ShowWindow(window);

        // The time is recorded and saved as soon as the dialog opens, not when it is answered.
        LSGameManager.GameContext.Street.OtherStatus.LatestShowRecommendUpdateDialogTime = LSDateTime.JapanNow;
        LSGameManager.GameContext.SaveChanges(true);
    }

    void ShowForceUpdate(Action callback)
    {
        var window = SE9UIManager.CreateWindow<LSConfirmDialog>(string.Empty, true);
        window.SetDialogType(ConfirmDialogType.Simple);
        window.SetTitle(Localization.instance.Get("Common_Update"));
        window.SetMessage(Localization.instance.Get("Error_MustUpdate"));
        // Closing opens the store before calling back; no OK or cancel handler is set.
        window.OnClose = () =>
        {
            MoveToAppStore();

            if (callback != null)
            {
                callback();
            }
        };

        SE9UIManager.ShowWindow(window);
    }

    void ShowErrorMessage(Action callback)
    {
        var window = SE9UIManager.CreateWindow<LSConfirmDialog>(string.Empty, true);
        window.SetDialogType(ConfirmDialogType.Simple);
        window.SetTitle(Localization.instance.Get("Error_Error"));
        window.SetMessage(Localization.instance.Get("Error_KeizokuDekimasen"));
        window.OnClose = () =>
        {
            if (callback != null)
            {
                callback();
            }
        };

        SE9UIManager.ShowWindow(window);
    }

    void MoveToAppStore()
    {
        HSPServiceProperties service = HSPCore.GetInstance().GetServiceProperties();
        string url = GetStoreUrl();
        SE9Logger.LogDebug(string.Format("HSP_WEBNAME_DOWNLOAD_URL : {0}", url));
        Application.OpenURL(url);
    }

    void ShowHSPCommonDialog(Action callback)
    {
        HSPCore core = HSPCore.GetInstance();
        // Runs callback and then the retry dialog, whatever the login result.
        HSPCore.HSPLoginCB callbackLogin = new HSPLoginCallback(
            (result, _) =>
            {
                if (callback != null)
                {
                    callback();
                }
                ShowRetryMaintenanceDialog();
            }
        );

        core.Login(true, callbackLogin);
    }

    void ShowRetryMaintenanceDialog()
    {
        // Closing this dialog runs the state check again.
        LSShowDialog.ShowErrorDialogFromLocalizeKey(
            localizeKeyForTitle: "ServerMaintenanceErrorTitle",
            localizeKeyForMessage: "LineServerMaintenanceError",
            onOkClick: null,
            onCloseAction: this.RetryCheckHspStatus,
            useHelpButton: false,
            isOverlap: false
        );
    }

    void RetryCheckHspStatus()
    {
        this.CheckState(
            (state, canContinue) =>
            {
                SE9Singleton<LSHSPLaunchingStateChecker>.Instance.ShowDialogAccordingToState(state, () =>
                {
                    // A continuable state resets into title with save data kept. Otherwise that
                    // state's own dialog takes over, and for maintenance-like states this
                    // re-enters the retry dialog.
                    if (canContinue)
                    {
                        LSGameManager.Instance.ResetGame(
                            deleteSaveData: false
                        );
                    }
                });
            },
            (result) =>
            {
                Debug.LogWarning(result.GetDetail());
                Debug.LogWarning(string.Format("CheckState() failed."));

                var options = new LSShowDialog.DialogOptions
                {
                    UseHelpButton = true,
                    Error = result.ToString(),
                };
                // A failed check shows a generic error whose close retries again, so the check
                // repeats until it succeeds.
                LSShowDialog.ShowErrorDialogFromLocalizeKey(
                    "CommonErrorDialogTitle",
                    "CommonErrorDialogMessage",
                    null,
                    this.RetryCheckHspStatus,
                    options
                );
            }
        );
    }

    string GetStoreUrl()
    {
        string url;

        url = string.Format("market://details?id={0}", "com.example.app");
        return url;
    }
}
