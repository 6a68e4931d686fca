/*
 * A list view of premium gacha series together with its combo button and its stamp card and stamp
 * shop buttons. Start hides the combo button, hooks its tween-finished notifier, shows the stamp
 * buttons only when the balance settings enable gacha stamps, and constrains the draggable camera.
 * UpdateUI realigns the camera, shows the combo button only when ComboSprites has entries, and
 * switches the point badge and button image on the player's uncharged stamp count. When the combo
 * button's animation finishes, the combo list opens. The stamp buttons open dialogs that hide
 * gachaButtons until they close and then call UpdateUI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// プレミアムガチャシリーズ選択画面用のリストビュー
/// </summary>
public class LSPremiumGachaSeriesListView : SE9UIListView {

    /// <summary>
    /// リストビューアイテムの設定値を保存するためのキー： ガチャシリーズ情報
    /// </summary>
    public const string ITEM_SETTINGS_KEY_GACHA_SERIES = "GACHA_SERIES";

    /// <summary>
    /// ガチャコンボボタン
    /// </summary>
    public GameObject uiComboButton;

    /// <summary>
    /// ガチャポイント用カードボタン
    /// </summary>
    public GameObject uiStampCardButton;

    /// <summary>
    /// ガチャポイント交換ボタン
    /// </summary>
    public GameObject uiStampShopButton;

    /// <summary>
    /// ガチャポイントバッチ用ラベル
    /// </summary>
    public LSUILabel pointBadgeLabel;

    /// <summary>
    /// ガチャポイントボタン用Tween オブジェクト
    /// </summary>
    public GameObject pointTweenObject;
    
    /// <summary>
    /// ガチャポイントボタン用Sprite
    /// </summary>
    public UISprite pointButtonSprite;
    
    /// <summary>
    /// ガチャポイントボタン（有）
    /// </summary>
    public LSSpriteImage pointButtonSpriteImageWithPoint;

    /// <summary>
    /// ガチャポイントボタン（無)
    /// </summary>
    public LSSpriteImage pointButtonSpriteImageWithoutPoint;

    /// <summary>
    /// ガチャポイントボタン兼コンボボタンの親要素
    /// </summary>
    public GameObject gachaButtons;

    /// <summary>
    /// リスト表示時のカメラの初期位置（左上）
    /// </summary>
    public Transform initialCameraTopLeft;

	/// <summary>
	/// 現在のガチャラインナップでのコンボ可能リストをセットアップするためのデリゲート
	/// </summary>
    public Action<LSPremiumGachaSeriesListView> OnComboButtonClicked;

    /// <summary>
    /// ステッカー画像
    /// </summary>
    public IEnumerable<Sprite> ComboSprites { get; set; }

    protected override void Start() {
        base.Start();
        uiComboButton.SetActive(false);
        var comboButtonAnimationFinishNotifier = uiComboButton.GetComponent<LSAllTweenFinishNotifier>();
        // Paired with the removal in OnDestroy.
        comboButtonAnimationFinishNotifier.OnFinished += ComboButtonAnimationFinished;

		var isInService = LSGameManager.GameContext.BalanceSettings.EnableGachaStamp;
        uiStampCardButton.SetActive(isInService);
        uiStampShopButton.SetActive(isInService);

        var draggableCamera = GetDraggableLayer().GetDraggableCamera();
        draggableCamera.ConstrainToBounds(true);
    }

    /// <summary>
    /// 自身のListビューへシリーズを追加する
    /// </summary>
    /// <param name="gachaSeries">追加するガチャシリーズ。</param>
    /// <param name="autoReposition">表示位置を再計算するかどうか。</param>
    /// <returns>追加したリストビューのアイテム。</returns>
    public SE9UIListViewItem AddItem(GachaSeries gachaSeries, bool autoReposition) {
        var settings = new Hashtable();
        settings[ITEM_SETTINGS_KEY_GACHA_SERIES] = gachaSeries;

        return AddItem(settings, autoReposition);
    }

    /// <summary>
    /// UI の状態を更新します。
    /// </summary>
    public void UpdateUI() {
        AdjustCameraPosition();
        // A null or empty ComboSprites hides the combo button.
        if (ComboSprites != null && ComboSprites.Any()) {
            uiComboButton.SetActive(true);
        } else {
            uiComboButton.SetActive(false);
        }

        var playerStampCount = LSGameManager.GameContext.Street.PlayerStampCount;
        var unchargedCount = playerStampCount.UnchargedStampCount;
        // With 3 uncharged stamps, for example, the badge shows 3 and the with-point image and
        // tween object are shown. At 0, the badge's parent and the tween object are hidden.
        if (unchargedCount > 0) {
            pointBadgeLabel.transform.parent.gameObject.SetActive(true);
            pointBadgeLabel.text = unchargedCount.ToString();

            pointTweenObject.SetActive(true);
            pointButtonSprite.SetSpriteImage(pointButtonSpriteImageWithPoint);
        } else {
            pointBadgeLabel.transform.parent.gameObject.SetActive(false);

            pointTweenObject.SetActive(false);
            pointButtonSprite.SetSpriteImage(pointButtonSpriteImageWithoutPoint);
        }
    }


    private void ComboButtonAnimationFinished(LSAllTweenFinishNotifier comboButton) {
        // The dialog opens only while this view is active in the hierarchy, so an animation that
        // finishes after the view is hidden does nothing.
        if (gameObject != null && gameObject.activeInHierarchy) {
            ShowComboListDialog();
        }
    }

    /// <summary>
    /// コンボリストを表示する
    /// </summary>
    private void ShowComboListDialog() {
        var comboListDialog = SE9UIManager.CreateWindow<LSPremiumGachaComboListOverlap>();
        comboListDialog.ComboSprites = ComboSprites;

        var shopPanel = SE9UIManager.GetShownWindow<LSShopMenuMainPanel>();
        // When the shop menu panel is shown, the combo list opens as one of its relational windows
        // instead of on its own.
        if (shopPanel != null) {
            shopPanel.RelationalWindows.Add(comboListDialog);
            shopPanel.ShowRelational();
        } else {
            comboListDialog.Show();
        }
    }

    protected override void OnDestroy() {
        // The null checks cover teardown where the button or its notifier is already gone.
        if (uiComboButton != null) {
            var comboButtonAnimationFinishNotifier = uiComboButton.GetComponent<LSAllTweenFinishNotifier>();
            if (comboButtonAnimationFinishNotifier != null) {
                comboButtonAnimationFinishNotifier.OnFinished -= ComboButtonAnimationFinished;
            }
        }
        base.OnDestroy();
    }

	/// <summary>
	/// The close handler is attached before Show. gachaButtons stays hidden until the dialog
	/// closes, and then UpdateUI refreshes the stamp badge.
	/// </summary>
	private void OnStampCardButtonClicked() {
        // スタンプカード台紙ダイアログ
        var chargeListDialog = SE9UIManager.CreateWindow<LSGachaStampChargeListDialog>();
        chargeListDialog.OnClose += () => {
            gachaButtons.SetActive(true);
            UpdateUI();
        };
        gachaButtons.SetActive(false);
        chargeListDialog.Show();
	}

    /// <summary>
    /// Same flow as the stamp card button, using the stamp shop dialog.
    /// </summary>
    private void OnStampShopButtonClicked() {
        var shopListDialog = SE9UIManager.CreateWindow<LSGachaStampShopListDialog>();
        shopListDialog.OnClose += () => {
            gachaButtons.SetActive(true);
            UpdateUI();
        };
        gachaButtons.SetActive(false);
        shopListDialog.Show();
    }


    /// <summary>
    /// 自身の scrollView の UIScrollView をスクロールさせて、初期のトップレフトをItemの位置にする
    /// </summary>
    private void AdjustCameraPosition() {
        // Moves the camera in x and y by the offset between its viewport top-left corner and
        // initialCameraTopLeft, keeping z.
        var scrollView = GetDraggableLayer().GetDraggableCamera().camera;

        var scrollViewTopLeft = scrollView.ViewportToWorldPoint(new Vector3(0.0f, 1.0f, 0.0f));
        var delta = initialCameraTopLeft.position - scrollViewTopLeft;

        var orgPos = scrollView.transform.position;
        var nextPost = new Vector3(orgPos.x + delta.x, orgPos.y + delta.y, orgPos.z);
        scrollView.transform.position = nextPost;
    }        
}
