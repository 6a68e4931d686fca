/*
 * Shows the page at a Compensation's receipt URL inside an overlap window, with a loading
 * indicator until the page is ready. Create makes the window and stores the compensation. OnShow
 * then gets a web view, hides it, fits it between two marker transforms, hooks the load events and
 * starts the load. The load can finish before or after the base show coroutine ends, so OnShow and
 * OnLoadFinished each check the other's condition and reveal the page once both are met. Close,
 * Reset and OnDestroy hide the web view, and Reset and OnDestroy also hand it off through Save.
 */
using UnityEngine;
using System.Collections;

public class LSCompensationReceiptPageOverlap : SE9UIOverlap
{
    [SerializeField]
    private GameObject uiLoadingIndicator;

    // WebView 領域
    [Tooltip("WebViewの左上位置")]
    [SerializeField]
    private Transform webViewTopLeft;
    [Tooltip("WebViewの右下位置")]
    [SerializeField]
    private Transform webViewBottomRight;

    /// <summary>
    /// Set only by Create; OnShow throws if it is still null, so the window has to be built through
    /// Create.
    /// </summary>
    private Compensation compensation;
    private LSWebViewObject webView;
    /// <summary>
    /// True once a successful load event has arrived. Cleared in Reset so a reused window waits for
    /// a fresh load.
    /// </summary>
    private bool loadFinished;

    /// <summary>
    /// インスタンスを生成
    /// </summary>
    /// <param name="compensation"></param>
    /// <returns>Compensation.ReceiptPageUrlが空の場合はnull、
    /// 正常に作成できた場合はインスタンス。
    /// インスタンスを作成しただけだとWebViewまだ読み込んでいないので、
    /// ShowWindow()する必要がある</returns>
    public static LSCompensationReceiptPageOverlap Create(Compensation compensation)
    {
        // With no URL, no window is created and callers get null, so they must check the result.
        if (string.IsNullOrEmpty(compensation.ReceiptPageUrl))
        {
            return null;
        }

        var instance = SE9UIManager.CreateWindow<LSCompensationReceiptPageOverlap>(string.Empty, true);
        instance.compensation = compensation;
        return instance;
    }

    protected override IEnumerator OnShow()
    {
        if (compensation == null)
        {
            throw new System.InvalidOperationException("compensation field must be set.");
        }

        // WebView領域に被らないようにローディングインジケーターを表示
        uiLoadingIndicator.SetActive(true);

        webView = LSWebViewObject.Get();

        // ローディングインジケーターを表示中にWebView読み込み中の画面が表示されるが、
        // Unityの画面上で地味にそれが煩わしいので、
        // ロードが完了するまでは一旦非表示にしておく。
        webView.SetVisibility(false);

        // WebView表示領域を指定
        webView.SetMargins(UICamera.FindCameraForLayer(gameObject.layer).camera,
                           webViewTopLeft.position, webViewBottomRight.position);

        // Success and failure both go through OnLoadFinished; the event arguments are ignored.
        webView.OnLoadFinished += (_1, _2) => OnLoadFinished(true);
        webView.OnLoadFailed += (_, url) => OnLoadFinished(false);
        webView.LoadURL(compensation.ReceiptPageUrl);
        yield return StartCoroutine(base.OnShow());

        // If the load finished while base.OnShow was still running, OnLoadFinished saw a window
        // that was not yet Opened and left the page hidden, so it is revealed here.
        if (loadFinished)
        {
            // すでにロード済みなら表示する
            webView.SetVisibility(true);
            uiLoadingIndicator.SetActive(false);
        }
    }

    public override void Close()
    {
        if (webView != null)
        {
            webView.SetVisibility(false);
        }

        base.Close();
    }

    public override void Reset()
    {
        if (webView != null)
        {
            webView.SetVisibility(false);
            webView.Save();
            webView = null; // Destroy()と違ってSave()でDestroyタイミングを遅らせてるので注意
        }
        loadFinished = false;
        base.Reset();
    }

    private void OnLoadFinished(bool success)
    {
        // Load events can arrive after the window was destroyed or deactivated; they are dropped
        // then.
        if (SE9UnityTools.IsDestroyed(this) || !isActiveAndEnabled)
        {
            return;
        }

        if (success)
        {
            loadFinished = true;
            // Reveals the page only if the window is already Opened; otherwise OnShow does it
            // after its base coroutine ends.
            if (this.State == SE9UIWindowState.Opened)
            {
                uiLoadingIndicator.SetActive(false);
                webView.SetVisibility(true);
            }
        }
        else
        {
            // On failure the window closes first, then a localized error dialog with a help button
            // is shown on the overlap layer.
            Close();
            LSShowDialog.ShowErrorDialogFromLocalizeKey(
                "CommonErrorDialogTitle", 
                "CommonErrorDialogMessage",
                new LSShowDialog.DialogOptions()
                {
                    Error = "Failed to load page.",
                    UseHelpButton = true,
                    UseOverlapLayer = true,
                });
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (webView != null)
        {
            webView.SetVisibility(false);
            webView.Save();
            webView = null; // Destroy()と違ってSave()でDestroyタイミングを遅らせてるので注意
        }
    }
}
