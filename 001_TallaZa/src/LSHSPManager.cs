/*
 * Tracks the player's HSP login state and wraps HSPCore callbacks in promises. LoginToHSP sets
 * LoggedInAsGuest and OnceLoggedInExplicitly, which other classes read before querying friends; in
 * the Unity editor it skips HSPCore and records a guest login. QueryMyMid returns the member
 * number as text for guests when asked, or a mid fetched once through HSPLine.QueryMids and then
 * cached. RequestMappingToLineAccount asks a guest to confirm linking, and a static listener
 * resets the game after linking. Resuming from pause rechecks the login and raises
 * OnFailedToResumeLoginStatus if that check fails.
 */
using System;
using System.Collections.Generic;

public class LSHSPManager : SE9Singleton<LSHSPManager>
{
    public const string REQUEST_LINE_LOGIN_DIALOG_TITLE_KEY = "Common_Confirmation";
    public const string REQUEST_LINE_LOGIN_DIALOG_MESSAGE_KEY = "LineNotice_LoginGaHituyouDesu";
    private string myMidCache;
    /// <summary>
    /// Static so that the mapping listener is added to HSPCore at most once per process, even if
    /// this singleton is recreated.
    /// </summary>
    private static bool addListenerOnAfterMappingToAccount;

    public bool LoggedInAsGuest { get; private set; }
    public bool OnceLoggedInExplicitly { get; private set; }

    /// <summary>
    /// Resolves with the isPlayable value from the login callback. It throws at once if HSPCore has
    /// no instance. It rejects on a failed result or when the core is not in the LOGIN state.
    /// </summary>
    public EVVEVEX.Promise.IPromise<bool> LoginToHSP(bool manualLogin)
    {
        if (UnityEngine.Application.isEditor)
        {
            this.LoggedInAsGuest = true;
            this.OnceLoggedInExplicitly = true;
            return EVVEVEX.Promise.Promise.Resolve<bool>(true);
        }
        HSPCore core = HSPCore.GetInstance();
        if (core == null)
        {
            throw new InvalidOperationException("HSPCore not yet initialized.");
        }
        return EVVEVEX.Promise.Promise.Create<bool>(delegate (Action<bool> onResolved, Action<object> onRejected)
        {
            core.Login(manualLogin, new HSPLoginCallback(delegate (HSPResult result, bool isPlayable)
            {
                if (!result.IsSuccess())
                {
                    onRejected(result);
                }
                else if (core.GetState() != HSPCore.HSPState.LOGIN)
                {
                    onRejected("Failed to check logged in as guest.");
                }
                else
                {
                    bool loggedInAsGuest = !HSPLine.IsAccountAuthorized();
                    // The state is checked again after IsAccountAuthorized, and both flags change
                    // only when both checks pass.
                    if (core.GetState() != HSPCore.HSPState.LOGIN)
                    {
                        onRejected("Failed to check logged in as guest.");
                    }
                    else
                    {
                        this.LoggedInAsGuest = loggedInAsGuest;
                        this.OnceLoggedInExplicitly = true;
                        onResolved(isPlayable);
                    }
                }
            }));
        });
    }

    /// <summary>
    /// In the editor it resolves "0" at once. Otherwise a guest with useSnoIfGuest gets the member
    /// number first, then a cached mid is used unless forceRefreshCache is set, and only then is a
    /// query made. The guest path never touches myMidCache.
    /// </summary>
    public EVVEVEX.Promise.IPromise<string> QueryMyMid(bool useSnoIfGuest, bool forceRefreshCache = false)
    {
        if (UnityEngine.Application.isEditor)
        {
            return EVVEVEX.Promise.Promise.Resolve<string>("0");
        }
        return LSHSPUtil.EnsureLoggedInToHSP(true).Then(delegate (EVVEVEX.Promise.IDeferred<string> callback)
        {
            if (this.LoggedInAsGuest && useSnoIfGuest)
            {
                HSPCore instance = HSPCore.GetInstance();
                if (instance == null)
                {
                    callback.OnFailure("Failed to get hsp core. not yet created?");
                }
                else
                {
                    callback.OnSuccess(instance.GetMemberNo().ToString());
                }
            }
            else if (!string.IsNullOrEmpty(this.myMidCache) && !forceRefreshCache)
            {
                callback.OnSuccess(this.myMidCache);
            }
            else
            {
                long myMemberNo = HSPUnityPluginController.hsp_core_getMemberNo();
                List<long> list = new List<long>();
                list.Add(myMemberNo);
                // Queries only this player's member number, and a reply dictionary without that
                // key counts as a failure.
                HSPLine.QueryMids(list, new HSPQueryMidsCallback(delegate (Dictionary<long, string> midDic, HSPResult result)
                {
                    if (!result.IsSuccess())
                    {
                        callback.OnFailure(result);
                    }
                    else if (!midDic.ContainsKey(myMemberNo))
                    {
                        callback.OnFailure("Response mid dictionary didn't contain player member no.");
                    }
                    else
                    {
                        this.myMidCache = midDic[myMemberNo];
                        callback.OnSuccess(this.myMidCache);
                    }
                }));
            }
        });
    }

    public void ClearMidCache()
    {
        this.myMidCache = null;
    }

    /// <summary>
    /// Only calls back when there was no explicit login or the player is not a guest. Otherwise it
    /// shows a confirmation dialog. Cancel, or closing without a button, calls back. OK with
    /// HSPCore present calls back once the mapping request answers, whatever its result.
    /// </summary>
    public void RequestMappingToLineAccount(Action callback = null)
    {
        // A null callback becomes a no-op, so the later paths can call it without checks.
        callback = (callback ?? new Action(SE9UnityTools.Noop));
        if (!this.OnceLoggedInExplicitly || !this.LoggedInAsGuest)
        {
            callback();
            return;
        }
        LSConfirmDialogOverlap lsconfirmDialogOverlap = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>(string.Empty, true);
        Localization instance = Localization.instance;
        lsconfirmDialogOverlap.SetTitle(instance.Get("Common_Confirmation"));
        lsconfirmDialogOverlap.SetMessage(instance.Get("LineNotice_LoginGaHituyouDesu"));
        lsconfirmDialogOverlap.OnOkClick = delegate (UnityEngine.GameObject go)
        {
            if (UnityEngine.Application.isEditor)
            {
                LSHSPManager.OnAfterMappingToAccount();
            }
            else
            {
                HSPCore instance2 = HSPCore.GetInstance();
                if (instance2 == null)
                {
                    UnityEngine.Debug.LogWarning("HSPCore not yet initialized?");
                    callback();
                }
                else
                {
                    // The static guard keeps repeated dialogs from registering the mapping
                    // listener more than once.
                    if (!LSHSPManager.addListenerOnAfterMappingToAccount)
                    {
                        instance2.AddAfterMappingToAccountListener(new HSPAfterMappingToAccountCallback(new HSPAfterMappingToAccountCallback.OnAfterMappingToAccountDelegate(LSHSPManager.OnAfterMappingToAccount)));
                        LSHSPManager.addListenerOnAfterMappingToAccount = true;
                    }
                    instance2.RequestMappingToAccount(new HSPRequestMappingToAccountCallback(delegate (HSPResult result)
                    {
                        UnityEngine.Debug.Log("RequestMappingToLineAccount Callback result : " + result);
                        callback();
                    }));
                }
            }
        };
        lsconfirmDialogOverlap.OnCancelClick += delegate (UnityEngine.GameObject _)
        {
            callback();
        };
        lsconfirmDialogOverlap.HandleCloseWithoutButtonPushAsCancel = true;
        SE9UIManager.ShowWindow(lsconfirmDialogOverlap, false, true);
    }

    /// <summary>
    /// Static so that HSPCore can hold it independently of this instance. It does nothing when no
    /// LSGameManager instance exists.
    /// </summary>
    private static void OnAfterMappingToAccount()
    {
        UnityEngine.Debug.Log("OnAfterMappingToAccount");
        LSGameManager instance = LSGameManager.Instance;
        if (instance != null)
        {
            instance.ResetGame(true, false, false);
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Acts only on resume, and only after an explicit login has happened once.
        if (!pauseStatus && this.OnceLoggedInExplicitly)
        {
            LSHSPUtil.EnsureLoggedInToHSP(true).Callback(delegate (bool loggedIn, object error)
            {
                // This singleton may have been destroyed by a game reset while the check was
                // pending, and in that case the event is not raised.
                if (SE9UnityTools.IsDestroyed(this))
                {
                    UnityEngine.Debug.LogWarning("Game reset while logging-in?");
                }
                else if (!loggedIn && this.OnFailedToResumeLoginStatus != null)
                {
                    this.OnFailedToResumeLoginStatus();
                }
            });
        }
    }

    public event Action OnFailedToResumeLoginStatus;
}
