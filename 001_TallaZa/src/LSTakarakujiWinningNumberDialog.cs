/*
 * Shows an event's winning-number page in a web view placed between two anchor transforms, with a
 * loading indicator until the page loads. Create must supply the event. OnShow starts the load.
 * The page is revealed right after the open animation if loading has already finished, or later
 * from OnLoadFinished if the dialog is open by then. A failed load closes the dialog and shows a
 * common error dialog.
 */
using System;
using System.Collections;
using TallaZa;
using UnityEngine;

public class LSTakarakujiWinningNumberDialog : SE9UIDialog {

  /// <summary>
  /// ローディングインジケータ
  /// </summary>
  [SerializeField]
  private GameObject uiLoadingIndicator;

  /// <summary>
  /// WebViewの左上位置
  /// </summary>
  [SerializeField]
  [Tooltip("WebViewの左上位置")]
  private Transform webViewTopLeft;

  /// <summary>
  /// WebViewの右下位置
  /// </summary>
  [Tooltip("WebViewの右下位置")]
  [SerializeField]
  private Transform webViewBottomRight;

  /// <summary>
  /// 宝クジイベント
  /// </summary>
  private TakarakujiEvent @event;

  private LSWebViewObject webView;
  private bool loadFinished;

  public static LSTakarakujiWinningNumberDialog Create(TakarakujiEvent @event) {
    var self = SE9UIManager.CreateWindow<LSTakarakujiWinningNumberDialog>();
    self.@event = @event;
    return self;
  }

  protected override IEnumerator OnShow() {
    if (@event == null) {
      throw new InvalidOperationException("@event field must be set.");
    }

    uiLoadingIndicator.SetActive(true);

    webView = LSWebViewObject.Get();
    webView.SetVisibility(false);
    // Margins come from the world positions of the two anchors, as seen through the UI camera that
    // renders this dialog's layer.
    webView.SetMargins(UICamera.FindCameraForLayer(gameObject.layer).camera,
                       webViewTopLeft.position, webViewBottomRight.position);
    webView.OnLoadFinished += (wv, url) => OnLoadFinished(true);
    webView.OnLoadFailed += (wv, url) => OnLoadFinished(false);
    webView.LoadURL(@event.WinningNumberPageUrl);

    yield return StartCoroutine(base.OnShow());

    if (loadFinished) {
      webView.SetVisibility(true);
      uiLoadingIndicator.SetActive(false);
    }
  }

  public override void Close() {
    if (webView != null) {
      webView.SetVisibility(false);
    }
    base.Close();
  }

  public override void Reset() {
    // Hiding, saving and dropping the web view, and clearing loadFinished, make a reused dialog
    // start again from the loading state.
    if (webView != null) {
      webView.SetVisibility(false);
      webView.Save();
      webView = null;
    }
    loadFinished = false;
    base.Reset();
  }

  private void OnLoadFinished(bool success) {
    // Load callbacks can arrive after the dialog is destroyed or deactivated, and they are ignored
    // then.
    if (SE9UnityTools.IsDestroyed(this) || !isActiveAndEnabled) return;

    if (success) {
      loadFinished = true;
      if (State == SE9UIWindowState.Opened) {
        uiLoadingIndicator.SetActive(false);
        webView.SetVisibility(true);
      }
    } else {
      Close();

      var options = new LSShowDialog.DialogOptions() {
        Error = "Failed to load page.",
        UseHelpButton = true,
        UseOverlapLayer = true,
      };
      LSShowDialog.ShowErrorDialogFromLocalizeKey(
          "CommonErrorDialogTitle", "CommonErrorDialogMessage", options);
    }
  }

  protected override void OnDestroy() {
    base.OnDestroy();
    if (webView != null) {
      webView.SetVisibility(false);
      webView.Save();
      webView = null;
    }
  }
}
