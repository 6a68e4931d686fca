/*
 * Shows the event's prize list page in a shared web view placed between two anchor transforms.
 * OnShow hides the view behind a loading indicator, attaches load callbacks, starts loading the
 * event's URL, then waits for the base show. The page is revealed after the show if loading
 * already succeeded, or from OnLoadFinished once the window is Opened. A failed load closes the
 * panel and shows the common error dialog. Reset and OnDestroy hide the view, call Save and drop
 * the reference.
 */
using System;
using System.Collections;
using UnityEngine;
using TallaZa.Data;
using EVVEVEX.Promise;

public class LSTakarakujiPrizeListPanel : LSBasePanel
{
    [SerializeField]
    private GameObject uiLoadingIndicator;
    [SerializeField]
    [Tooltip("WebViewの左上位置")]
    private Transform webViewTopLeft;
    [SerializeField]
    [Tooltip("WebViewの右下位置")]
    private Transform webViewBottomRight;

    private TakarakujiEvent @event;
    private LSWebViewObject webView;
    /// <summary>
    /// Set when a load succeeds before the window reaches Opened, so OnShow can reveal the page
    /// after base.OnShow finishes; Reset clears it.
    /// </summary>
    private bool loadFinished;

    public static LSTakarakujiPrizeListPanel Create(TakarakujiEvent @event)
    {
        var panel = SE9UIManager.CreateWindow<LSTakarakujiPrizeListPanel>();
        panel.@event = @event;
        return panel;
    }

    protected override IEnumerator OnShow()
    {
        if (@event == null)
            throw new InvalidOperationException($"{ nameof(@event) } field must be set.");

        // ロード中の表示
        uiLoadingIndicator.SetActive(true);

        // WebView
        webView = LSWebViewObject.Get();
        webView.SetVisibility(false);
        webView.SetMargins(
            UICamera.FindCameraForLayer(gameObject.layer).camera,
            webViewTopLeft.position,
            webViewBottomRight.position
        );
        webView.OnLoadFinished += (_1, _2) => OnLoadFinished(true);
        webView.OnLoadFailed += (_, url) => OnLoadFinished(false);
        webView.LoadURL(@event.PrizeListPageUrl);

        yield return StartCoroutine(base.OnShow());

        if (loadFinished)
        {
            webView.SetVisibility(true);
            uiLoadingIndicator.SetActive(false);
        }
    }

    public override void Close()
    {
        if (webView != null)
            webView.SetVisibility(false);

        base.Close();
    }

    public override void Reset()
    {
        if (webView != null)
        {
            webView.SetVisibility(false);
            webView.Save();
            webView = null;
        }

        loadFinished = false;

        base.Reset();
    }

    private void OnLoadFinished(bool success)
    {
        // Callbacks that arrive after this panel is destroyed or disabled are ignored.
        if (SE9UnityTools.IsDestroyed(this) || !isActiveAndEnabled)
            return;

        if (success)
        {
            loadFinished = true;
            // While the window is still opening, the reveal is left to OnShow's check of
            // loadFinished.
            if (State == SE9UIWindowState.Opened)
            {
                uiLoadingIndicator.SetActive(false);
                webView.SetVisibility(true);
            }
        }
        else
        {
            Close();
            LSShowDialog.ShowErrorDialogFromLocalizeKey("CommonErrorDialogTitle", "CommonErrorDialogMessage", new LSShowDialog.DialogOptions()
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
            webView = null;
        }
    }
}
