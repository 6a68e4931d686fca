using System.Collections;
using UnityEngine;
using TallaZa.Data;

/// <summary>
/// 予約の購入画面を表示する。
/// The purchase screen of the booking is displayed.
/// </summary>
public class LSReservationDescriptionPanel : LSBasePanel
{
    /// <summary>
    /// ロード中のインジケータ
    /// Indicator shown while loading
    /// </summary>
    [SerializeField]
    GameObject uiLoadingIndicator;

    /// <summary>
    /// WebViewの左上位置
    /// Upper left position of the WebView
    /// </summary>
    [SerializeField]
    [Tooltip("WebViewの左上位置")]
    Transform webViewTopLeft;

    /// <summary>
    /// WebViewの右下位置
    /// Lower right position of the WebView
    /// </summary>
    [SerializeField]
    [Tooltip("WebViewの右下位置")]
    Transform webViewBottomRight;

    /// <summary>
    ///購入ボタンの金額を指定するラベル
    /// The label to specify the amount of purchase button
    /// </summary>
    [SerializeField]
    UILabel buyButtonLabel;

    /// <summary>
    /// WebViewオブジェクト
    /// WebView object
    /// </summary>
    LSWebViewObject webView;

    /// <summary>
    /// ロードが終わったか
    /// Whether loading has finished
    /// </summary>
    bool loadFinished;

    /// <summary>
    /// Building the booking is bought for; set by Create and passed to the purchase action.
    /// </summary>
    PlayerBuilding playerBuilding;

    /// <summary>
    /// The only shown way to make this panel, since playerBuilding is set only here.
    /// </summary>
    public static LSReservationDescriptionPanel Create(PlayerBuilding playerBuilding)
    {
        var panel = SE9UIManager.CreateWindow<
            LSReservationDescriptionPanel>(string.Empty);
        panel.playerBuilding = playerBuilding;
        return panel;
    }

    /// <summary>
    /// パネルが表示された時の処理
    /// Processing when the panel is displayed
    /// </summary>
    protected override IEnumerator OnShow()
    {
        var workShopSetting = LSGameManager.GameContext.WorkshopSetting;

        // 購入支払い金額ボタン
        // Purchase payment amount button
        buyButtonLabel.text = string.Format
            (Localization.instance.Get("LSReservationDescriptionPanel_BuyButton"),
             workShopSetting.ReservationActivateMarblePrice.ToString()); 
        
        // The indicator stays on until the page loads and the panel is fully open.
        uiLoadingIndicator.SetActive(true);

        webView = LSWebViewObject.Get();
        // The web view stays hidden until the page loads, so an empty view never shows over the
        // panel.
        webView.SetVisibility(false);
        // 表示位置を取得
        // Get the display position
        webView.SetMargins(
            UICamera.FindCameraForLayer(gameObject.layer).camera,
            webViewTopLeft.position,
            webViewBottomRight.position);
        
        // Downloadが終わった
        // Download is done
        webView.OnLoadFinished += (_1, _2) =>
        {
            // May fire before or after the show animation ends; loadFinished and the state check
            // handle both orders.
            OnLoadFinished(true);
        };

        // ロード中にエラーが起きた
        // An error occurred during loading
        webView.OnLoadFailed += (_, url) => 
        { 
            OnLoadFinished(false);
        };

        //サーバーにあるページからURLをダウンロード
        //From the page on the server to download the URL
        webView.LoadURL(workShopSetting.ReservationDescriptionPageUrl);

        // If the load finished during the animation, OnLoadFinished only set the flag, so the view
        // is shown here.
        yield return StartCoroutine(base.OnShow());

        if (loadFinished) 
        {
            webView.SetVisibility(true);
            uiLoadingIndicator.SetActive(false);
        }
    }

    /// <summary>
    /// ウィンドウを閉じる
    /// Close the window
    /// </summary>
    public override void Close()
    {
        if (webView != null)
        {
            // Hides the native web view at once, since it draws over the UI and would stay up
            // while the panel closes.
            webView.SetVisibility(false);
        }
        base.Close();
    }

    /// <summary>
    /// ウィンドウが閉じられたときの処理
    /// Processing when window is closed
    /// </summary>
    public override void Reset()
    {
        if (webView != null)
        {
            webView.SetVisibility(false);
            // The web view is handed back with Save and the reference dropped, so later callbacks
            // cannot show it.
            webView.Save();
            webView = null;
        }

        
        // Cleared so a reused panel waits for its next load again.
        loadFinished = false;

        base.Reset();
    }

    /// <summary>
    /// ロードが終わった時の処理
    /// Processing when the load is over
    /// </summary>
    void OnLoadFinished(bool success)
    {
        // Load callbacks can arrive after the panel is destroyed or disabled; they are ignored
        // then.
        if (SE9UnityTools.IsDestroyed(this) || !isActiveAndEnabled)
        {
            return;
        }
        if (success)
        {
            loadFinished = true;
            // Shows the page only once fully opened; during the open animation OnShow does it
            // instead.
            if (State == SE9UIWindowState.Opened)
            {
                uiLoadingIndicator.SetActive(false);
                webView.SetVisibility(true);
            }
        }
        else
        {
            // Closes before showing the error dialog, so the dialog is not left under a half-built
            // panel.
            Close();
            LSShowDialog.DialogOptions options = new LSShowDialog.DialogOptions() 
            {
                Error = "Failed to load page.",
                UseHelpButton = true,
                UseOverlapLayer = true
            };
            LSShowDialog.ShowErrorDialogFromLocalizeKey(
                "CommonErrorDialogTitle", "CommonErrorDialogMessage", options);
        }
    }


    /// <summary>
    /// 予約を購入するボタンがタップされたら。
    /// When you tap the button to buy a reservation.
    /// </summary>
    void BuyReservation_Tap()
    {
        // Closes before the wizard starts so the web view does not cover its dialogs.
        Close();

        var gameContext = LSGameManager.GameContext;
        int price = gameContext.WorkshopSetting.ReservationActivateMarblePrice;
        var wizard = new LSMarbleConsumptionWizard(
            Localization.instance.Get("WorkShop_BuyReservation_Title"),
            string.Format(Localization.instance.Get("WorkShop_BuyReservation_Message"),
                          "[MARBLE]",
                          price),
            new LSMarbleReservationBuyAction(gameContext, price, playerBuilding));
        // Saves locally, then to the server, only after the marble is spent.
        wizard.OnMarbleConsumed += _ =>
        {
            LSGameManager.Instance.SavePlayerData();
            LSGameManager.GameContext.SaveToServer();
        };
        wizard.Start();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Also returns the web view here in case the panel is destroyed without Reset.
        if (webView != null)
        {
            webView.SetVisibility(false);
            webView.Save();
            webView = null;
        }
    }
}
