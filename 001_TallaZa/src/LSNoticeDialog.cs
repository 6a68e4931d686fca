/*
 * Shows a notice page in a native web view, with an optional incentive button. Callers call
 * SetInfo first, then PrepareWebView. Its promise settles once: on load finish, on load failure or
 * after a 30-second timeout, whichever comes first. Until the page is prepared, OnShow shows an
 * indicator. Update reveals and positions the web view once the dialog is Opened. The incentive
 * button's image depends on whether the stored PlayerNotice has received the incentive. A click
 * grants the incentive once and opens its URL. Close, Reset and OnDestroy release the web view
 * through ResetWebView.
 */
using System.Collections;
using UnityEngine;

public class LSNoticeDialog : SE9UIDialog
{
    /// <summary>
    /// Seconds PrepareWebView waits before rejecting with "webview timeout".
    /// </summary>
    public const float TIME_OUT_SECONDS = 30f;

    public Transform webViewTopLeft;
    public Transform webViewBottomRight;
    public UICheckbox checkBox;
    public LSUILabel showNoticeLabel;
    public GameObject incentiveButton;
    public GameObject indicator;

    public SE9WWWImageView incentiveButtonImageView;

    /// <summary>
    /// Set by SetCheckBoxAndLabel. When the checkbox is hidden, showNoticeLabel is shown instead.
    /// </summary>
    bool showCheckBox = true;

    Vector3 previousPosition;
    LSWebViewObject webView;
    /// <summary>
    /// Becomes true once ShowWebView has run, so Update reveals the view only once per preparation.
    /// ResetWebView clears it.
    /// </summary>
    private bool webviewVisibility;

    public Notice Item { get; private set; }
    public bool IsWebViewPrepared { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(incentiveButton).onClick += IncentiveButton_Click;
        this.indicator.SetActive(false);
    }

    public void SetInfo(Notice item)
    {
        this.Item = item;
    }

    public void SetCheckBoxAndLabel(bool showCheckBox = true)
    {
        this.showCheckBox = showCheckBox;
        showNoticeLabel.gameObject.SetActive(!showCheckBox);
    }

    public EVVEVEX.Promise.IPromise PrepareWebView()
    {
        // A view left from an earlier preparation is released before a new one is fetched.
        if (this.IsWebViewPrepared)
        {
            // 開けない画像の問題対策
            this.ResetWebView();
        }

        if (this.Item == null)
        {
            SE9Logger.LogWarning("please call SetInfo().");
            // Without SetInfo, the promise is rejected at once and nothing is loaded.
            return EVVEVEX.Promise.Promise.Reject("Please call SetInfo()");
        }

        webView = LSWebViewObject.Get();
        webView.LoadURL(Item.Url);

        return EVVEVEX.Promise.Promise.Create((onSuccess, onError) =>
        {
            // Shared by the three handlers, so only the first event settles the promise. For
            // example, a load that finishes at 5 seconds resolves it, and the timeout at 30
            // seconds then returns early.
            bool done = false;

            webView.OnLoadFinished += (_1, _2) =>
            {
                if (done) return;
                done = true;
                this.IsWebViewPrepared = true;
                onSuccess();
            };

            webView.OnLoadFailed += (_1, _2) =>
            {
                if (done) return;
                done = true;
                Debug.LogWarning("webview load failed");
                onError("webview load failed");
            };

            LSCoroutineExecutor.CallAfter(TIME_OUT_SECONDS, () =>
            {
                if (done) return;
                done = true;
                Debug.LogWarning("webview timeout");
                onError("webview timeout");
            });
        });

    }

    protected override IEnumerator OnShow()
    {
        if (this.IsWebViewPrepared == false)
        {
            this.indicator.SetActive(true);
            Debug.LogWarning("web view not yet prpared.");
        }

        // The checkbox is unchecked again on every show.
        checkBox.transform.parent.gameObject.SetActive(showCheckBox);
        checkBox.isChecked = false;

        this.UpdateIncentiveButton();
        yield return StartCoroutine(base.OnShow());
    }

    // モーダルを開けて1フレーム後にwebViewが画面外から突然画面内に現れる感じになる.

    void Update()
    {
        // The web view appears only after the open transition reaches Opened, not during it.
        if (this.State == SE9UIWindowState.Opened
            && this.webView != null
            && this.IsWebViewPrepared
            && webviewVisibility == false)
        {
            this.ShowWebView();
        }
    }

    private void UpdateIncentiveButton()
    {
        // Uses the received image when the incentive was received and that URL is not null.
        // Otherwise it uses the initial image.
        var incentive = Item.NoticeIncentive;
        if (incentive == null)
        {
            incentiveButton.SetActive(false);
            return;
        }

        // もらったかどうかで表示を変更する
        var notices = LSGameManager.GameContext.Street.PlayerNotices;
        // The player's record for this notice is created on first access. The handlers below use
        // the same pattern.
        var playerNotice = notices.Get(Item) ?? notices.Create(Item);
        string url = null;
        if (playerNotice.ReceivedIncentive)
        {
            url = incentive.IncentiveButtonReceivedImageUrl;
        }
        if (url == null)
        {
            url = incentive.IncentiveButtonInitialImageUrl;
        }
        incentiveButtonImageView.url = url;
        incentiveButton.SetActive(true);
        incentiveButtonImageView.Download();
    }

    private void ShowWebView()
    {
        if (this.webView == null) return;

        this.UpdateWebviewPosition();
        this.webView.SetVisibility(true);
        webviewVisibility = true;

        this.indicator.SetActive(false);
    }

    private void UpdateWebviewPosition()
    {
        // Margins come from the world positions of the two anchor transforms, seen through the
        // dialog layer's camera.
        Camera cam = SE9UIManager.Instance.DialogLayer.camera;
        webView.SetMargins
            ( cam
            , this.webViewTopLeft.position
            , this.webViewBottomRight.position
            );
    }

    /// <summary>
    /// Checked hides the notice for three days. Unchecked makes it displayable again immediately.
    /// </summary>
    public void OnThreeDaysCBoxChecked(bool isChecked)
    {
        var notices = LSGameManager.GameContext.Street.PlayerNotices;
        var playerNotice = notices.Get(Item) ?? notices.Create(Item);
        if (isChecked)
        {
            playerNotice.MarkAsDontShow3Days();       // 3日間表示しないに変更する
        }
        else
        {
            playerNotice.MakeStateAsDisplayableImmediately();
        }
    }

    public override void Close()
    {
        // Started before the base close. It calls OnWindowClose 0.3 seconds later, and only if a
        // handler was subscribed when it began.
        StartCoroutine(WindowClose());


        incentiveButtonImageView.Reset();
        incentiveButton.SetActive(false);
        ResetWebView();
        base.Close();
    }

    IEnumerator WindowClose()
    {
        if (OnWindowClose != null)
        {
            yield return new WaitForSeconds(0.3f);
            OnWindowClose();
        }
    }

    public override void Reset()
    {
        ResetWebView();
        this.indicator.SetActive(false);
        base.Reset();
    }

    /// <summary>
    /// Hides and saves the view, then drops the reference. The flags are cleared even when there
    /// was no view.
    /// </summary>
    private void ResetWebView()
    {
        if (this.webView != null)
        {
            this.webView.SetVisibility(false);
            this.webView.Save();
            this.webView = null;
        }

        this.IsWebViewPrepared = false;
        webviewVisibility = false;
    }

    public event System.Action OnWindowClose;

    /// <summary>
    /// The incentive is given and saved only on the first click. GiveTo's result decides whether
    /// LSNoticeIncentiveDialog opens, after the app next resumes. The incentive URL is handled on
    /// every click, including repeats.
    /// </summary>
    private void IncentiveButton_Click(GameObject sender)
    {
        var gameManager = LSGameManager.Instance;
        var incentive = Item.NoticeIncentive;
        if (incentive == null) return;

        var gameContext = LSGameManager.GameContext;
        var notices = gameContext.Street.PlayerNotices;
        var playerNotice = (notices.Get(Item)) ?? notices.Create(Item);

        if (playerNotice.ReceivedIncentive == false)
        {
            var player = LSGameManager.GameContext.Player;
            var displayable = incentive.GiveTo(player);
            playerNotice.ReceivedIncentive = true;
            gameContext.SaveChanges();
            gameContext.SaveToServer();

            if (displayable)
            {
                CallAfterResume(() => {
                    LSNoticeIncentiveDialog.Open(incentive);
                    if (this.isActiveAndEnabled)
                    {
                        this.Close();
                    }
                });
            }
        }

        LSURLHandler.Handle(incentive.IncentiveButtonUrl);
    }

    /// <summary>
    /// Adds 3 to the notice's sort score when the checkbox is checked, otherwise 1, before closing.
    /// </summary>
    private void ButtonClose_Click(GameObject sender)
    {
        var notices = LSGameManager.GameContext.Street.PlayerNotices;
        var playerNotice = (notices.Get(Item))
            ?? notices.Create(Item);//クローズボタンタップを押してウィンドウを閉じに行ったタイミングでフラグ操作を行う

        if (checkBox.isChecked)
        {
            playerNotice.AddSortScore(3);
        }
        else
        {
            playerNotice.AddSortScore(1);
        }
        Close();
    }

    protected override void OnDestroy()
    {
        this.ResetWebView();
    }

    /// <summary>
    /// One-shot: the handler runs the action on the next OnApplicationResumed, then removes itself
    /// so later resumes do not repeat it.
    /// </summary>
    private void CallAfterResume(System.Action action)
    {
        var gameManager = LSGameManager.Instance;
        System.Action onApplicationResumed = null;
        onApplicationResumed = () =>
        {
            action();
            gameManager.OnApplicationResumed -= onApplicationResumed;
        };
        gameManager.OnApplicationResumed += onApplicationResumed;
    }
}
