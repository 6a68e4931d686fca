/*
 * Side panel for the water wheel that lets the player pour water once, using up one of item 4.
 * IsCanFillWarter gates FillBucket. With the item in stock and the wheel not yet filled, it
 * updates the progress bar, takes one item and marks the wheel as filled; otherwise it shows the
 * error dialog. The panel then closes itself if it is the one in use.
 */
using UnityEngine;

/// <summary>
/// 水車のilsdialog_side_panel_water_wheelを作るクラス
/// </summary>
public class LSPanelWaterWheel : LSRightPanelBase {
	public GameObject fillWaterBttn;

    /// <summary>
    /// 水を汲めるかを取得する
    /// </summary>
    public bool IsCanFillWarter {
        get {
            var context = LSGameManager.GameContext.Street;

            OtherStatus otherStatus = context.OtherStatus;
            PlayerItem item = context.PlayerItems.GetItem(4, true);

            // Once WaterWheelFillWater is 1 this stays false, so later taps show the dialog
            // instead.
            return (otherStatus.WaterWheelFillWater != 1) && (item != null) && (0 < item.Quantity); // 以前水を汲んでいないかつ在庫がある
        }
    }

    public override void Start() {
        id = LSPanelHelper.GetId(PanelType.WaterWheelPanel);
        LSPanelController.Instance.RegisterPanel(id, this);
        base.Start();
	}

	/// <summary>
	/// バケツを持っていない場合のダイアログを表示する
	/// </summary>
	public void ShowDialog()
	{
        LSShowDialog.ShowErrorDialog(Localization.instance.Get("Forest_BaketuNai"),
                                     Localization.instance.Get("Forest_BaketuKaraNiSite"),
                                     false, false, true);
	}

	private void FillBucket (GameObject go)
    {
        if (IsCanFillWarter) { // 水そそぎ
            // 耐久値の計算
            ProgressBarNotificationCenter.FillBucket (this);
            ProgressBarNotificationCenter.LinkSpriteAnimation(ProgressBarType.WaterWheel);
            // 水そそぎアイテムの消費とWaterWheelの状態変更
            var ctx = LSGameManager.GameContext;
            var pi = ctx.Street.PlayerItems;
            pi.DecrementItem(4, 1, PlayerHadItemUsedType.Other); // PlayerHaveItemのアイテム減少
            ctx.Street.OtherStatus.WaterWheelFillWater = 1; //OtherStatusのWaterWheelの状態変更
        } else { // バケツへいくダイアログ
            ShowDialog ();
        }

		// サイドパネルを閉じる
        if ((object)LSPanelController.Instance.CurrentInUse == (object)this) {
            LSPanelController.Instance.DismissCurrent ();
        }
	}
}
