using System;
using UnityEngine;

/// <summary>
/// マーブルの消費ダイアログの表示を行うクラス。
/// </summary>
/// <remarks>
/// Start()を呼んだ瞬間から動きはじめる。
/// 確認ダイアログ → 残高の確認 (足りなければ購入ダイアログ) → マーブル消費アクションの送信、の順に進む。
/// </remarks>
public class LSMarbleConsumptionWizard
{
    #region フィールド
    private string               title    = null;
    private string               msg      = null;
    private LSMarbleRemoveAction action   = null;
    private Player               player   = null;
    private bool                 useOverlapLayer = false;
    private bool                 skipConfirmDialog = false;
    private DateTime?            endTime  = null;
    #endregion

    #region デリゲート
    public event Action<LSMarbleConsumptionWizard> OnMarbleConsumed = null;   // マーブルを消費した時に呼ばれる。
    public event Action<LSMarbleConsumptionWizard> OnWentToMarbleShop = null; // マーブル購入画面に飛んだときに呼ばれる。
    public event Action<LSMarbleConsumptionWizard> OnCancelled = null;        // マーブルを消費せずキャンセルした時に呼ばれる。
    public event Action<LSMarbleConsumptionWizard> OnFinished = null;         // 最後に呼ばれる。
    #endregion

    #region コンストラクタ
    /// <param name="title">確認ダイアログのタイトル</param>
    /// <param name="detailFormat">確認ダイアログの本文 ([MARBLE] はマーブルのアイコン)</param>
    /// <param name="action">確認後に送るマーブル消費アクション</param>
    /// <param name="useOverlapLayer">ダイアログをオーバーラップレイヤーに出すか</param>
    /// <param name="endTime">この時刻 (日本時間) になったら確認ダイアログを閉じる</param>
    public LSMarbleConsumptionWizard(string title, string detailFormat, LSMarbleRemoveAction action, bool useOverlapLayer = false, DateTime? endTime = null) : this(action, useOverlapLayer)
    {
        this.title   = title;
        this.msg     = detailFormat;
        this.endTime = endTime;
    }
    public LSMarbleConsumptionWizard(LSMarbleRemoveAction action, bool useOverlapLayer = false)
    {
        this.action          = action;
        this.useOverlapLayer = useOverlapLayer;
        // The player is captured once here, like LSCoinConsumptionWizard.
        this.player          = LSGameManager.GameContext.Player;
    }
    #endregion

    #region 外部から利用可能なメソッド
    /// <summary>
    /// ダイアログ処理を開始する。
    /// </summary>
    public void Start()
    {
        // Confirmation first, then the balance check, so a shortage is only reported once the
        // user agrees to spend; every path ends in Finish exactly once.
        this.ShowUseConfirmationDialog(skipConfirmDialog, () => {
            ShowPurchaseDialogIfNotEnough(action.MarbleAmount, player, useOverlapLayer, () => {
                // マーブルが不足していない場合のみここにくる。
                this.ConsumeMarble();
            }, () => {
                // マーブル不足でユーザが購入画面に飛ぶことを選択した場合。
                if (this.OnWentToMarbleShop != null)
                {
                    this.OnWentToMarbleShop(this);
                }
                this.Finish();
            }, () => {
                // マーブル不足でユーザがキャンセルすることを選択した場合。
                this.Cancel();
            });
        }, () => {
            // キャンセルしたら何もしないで終了。
            this.Cancel();
        });
    }

    /// <summary>
    /// 消費確認ダイアログの表示をスキップする。
    /// </summary>
    public void SkipConsumptionConfirmDialog()
    {
        // Must be called before Start.
        skipConfirmDialog = true;
    }

    /// <summary>
    /// 指定されたマーブル数が不足している場合、ユーザに購入するかどうかを確認するダイアログを表示する。
    /// </summary>
    /// <param name="requiredCount">必要なマーブル数。</param>
    /// <param name="player">ゲーム上のプレイヤー情報。</param>
    /// <param name="onEnough">マーブルが足りていることを知らせる。</param>
    /// <param name="onWentToMarbleShop">ユーザが購入を決定してマーブル購入画面に移動した時に実行。</param>
    /// <param name="onCancel">ユーザがキャンセルを押した場合、またはDialogを表示できなかった場合に実行。</param>
    /// <returns>所持しているマーブルが足りていなければTrue, 足りていればFalse</returns>
    public static bool ShowPurchaseDialogIfNotEnough(int requiredCount, Player player, bool useOverlapLayer, Action onEnough = null, Action onWentToMarbleShop = null, Action onCancel = null)
    {
        onEnough           = onEnough           ?? SE9UnityTools.Noop;
        onWentToMarbleShop = onWentToMarbleShop ?? SE9UnityTools.Noop;
        onCancel           = onCancel           ?? SE9UnityTools.Noop;

        // 足りていればすぐに処理を終了
        int marble = (int)player.Marble;
        if (marble >= requiredCount) {
            onEnough();
            return false;
        }

        // 不足マーブル数を求める。
        int lackMarble = requiredCount - marble;

        string title = string.Format(Localization.instance.Get("Error_MarbleTitle"), "[MARBLE]");
        string msg   = string.Format(Localization.instance.Get("Error_MarbleMessage"), "[MARBLE]", lackMarble);

        var window = LSCoinConsumptionWizard.MakeConfirmDialog(
            useOverlapLayer, title, msg,
            _1 => {
                GoToMarbleShop();
                onWentToMarbleShop();
            }, _1 => {
                onCancel();
            }
        );
        bool isShow = SE9UIManager.ShowWindow(window, false, false);
        if (!isShow) onCancel();

        return true;
    }
    #endregion

    #region 操作クラスの内部動作
    private void ShowUseConfirmationDialog(bool skip, Action onOk, Action onCancell)
    {
        if (skip)
        {
            onOk();
            return;
        }

        var window = LSCoinConsumptionWizard.MakeConfirmDialog(useOverlapLayer, title, msg, _1 => onOk(), _1 => onCancell(), endTime);
        bool isShow = SE9UIManager.ShowWindow(window, false, false);
        // A window that cannot be shown counts as a cancel.
        if (!isShow) {
            onCancell();
        }
    }

    /// <summary>
    /// マーブル消費アクションを送信し、結果のダイアログが閉じてから通知する。
    /// </summary>
    private void ConsumeMarble()
    {
        SE9Singleton<LSMarbleActionHandler>.Instance.RequestRemoveAndHandleResult(action, succeeded => {
            if (succeeded)
            {
                if (OnMarbleConsumed != null)
                {
                    OnMarbleConsumed(this);
                }
                this.Finish();
            }
            else
            {
                // The handler has already shown the error; the wizard ends as cancelled.
                this.Cancel();
            }
        });
    }

    private void Cancel()
    {
        if (OnCancelled != null)
        {
            OnCancelled(this);
        }
        this.Finish();
    }

    private void Finish()
    {
        if (OnFinished != null)
        {
            OnFinished(this);
        }
    }

    /// <summary>
    /// マーブル購入画面へ飛ぶ。
    /// </summary>
    private static void GoToMarbleShop()
    {
        // 現在のWindowとListViewを強制的に破棄してから購入メニューを出す。
        SE9UIManager.DismissAllWindow(false);
        SE9UIManager.DismissAllListView();
        LSShopMenuMainPanel.ShowPurchaseMenu();
    }
    #endregion
}
