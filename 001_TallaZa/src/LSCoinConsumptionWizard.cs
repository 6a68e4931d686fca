/*
 * Runs a chain of dialogs that spends a player's coins. Start first shows an optional
 * use-confirmation dialog. On OK it compares the player's coins with the cost: it spends them at
 * once when there are enough, or else shows a shortage dialog whose OK jumps to the coin exchange
 * menu. Each branch reports its outcome through OnCoinConsumed, OnWentToCoinShop or OnCancelled
 * and then raises OnFinished. The static shortage check and the dialog builder can also be called
 * without an instance.
 */
using System;
using UnityEngine;

/// <summary>
/// マーブルの消費ダイアログの表示を行うクラス。
/// </summary>
/// <remarks>
/// Start()を呼んだ瞬間から動きはじめる。
/// </remarks>
public class LSCoinConsumptionWizard
{
    #region フィールド
    private string            title    = null;
    private string            msg      = null;
    private int               numCoin  = 0;
    /// <summary>
    /// Taken from the game context in the constructor. The coin check and the removal both use this
    /// player, not whichever player is current when Start runs.
    /// </summary>
    private Player            player   = null;
    private bool              useOverlapLayer = false;
    /// <summary>
    /// Read only when Start runs, so SkipConsumptionConfirmDialog has an effect only if it is
    /// called before Start.
    /// </summary>
    private bool              skipConfirmDialog = false;
    #endregion
    #region プロパティ
    /// <summary>
    /// 消費数を取得する。
    /// </summary>
    public int NumCoins
    {
        get { return numCoin; }
    }
    #region 畑自動化に関連
    /// <summary>
    /// コインを実際に消費するかどうかを示す値を設定、または取得する。
    /// </summary>
    public bool ShouldDecrementCoins { get; set; }

    /// <summary>
    /// Passed to RemoveCoin along with the amount when coins are spent; not read when
    /// ShouldDecrementCoins is false.
    /// </summary>
    public string HistoryTag { get; set; }
    #endregion

    #endregion

    #region デリゲート
    public event Action<LSCoinConsumptionWizard> OnCoinConsumed = null;   // コインを消費した時に呼ばれる。
    public event Action<LSCoinConsumptionWizard> OnWentToCoinShop = null; // コイン交換所に飛んだときに呼ばれる。
    public event Action<LSCoinConsumptionWizard> OnCancelled = null;      // コインを消費せずキャンセルした時に呼ばれる。
    /// <summary>
    /// Raised as the last step of each branch of Start, after whichever of the three outcome events
    /// applied.
    /// </summary>
    public event Action<LSCoinConsumptionWizard> OnFinished = null;       // 最後に呼ばれる。
    #endregion

    #region コンストラクタ
    public LSCoinConsumptionWizard(string title, string msg, int numCoin, string historyTag, bool useOverlapLayer = false, bool shouldDecrementCoins = true) : this(numCoin, historyTag, useOverlapLayer, shouldDecrementCoins)
    {
        this.title           = title;
        this.msg             = msg;
    }
    /// <summary>
    /// With this overload title and msg stay null, and they are read only by the use-confirmation
    /// dialog, so that dialog gets null text unless it is skipped.
    /// </summary>
    public LSCoinConsumptionWizard(int numCoin, string historyTag, bool useOverlapLayer = false, bool shouldDecrementCoins = true)
    {
        this.numCoin            = numCoin;
        this.HistoryTag         = historyTag;
        this.useOverlapLayer    = useOverlapLayer;
        this.ShouldDecrementCoins = shouldDecrementCoins;
        this.player             = LSGameManager.GameContext.Player;
    }
    #endregion

    #region 外部から利用可能なメソッド
    /// <summary>
    /// ダイアログ処理を開始する。
    /// </summary>
    public void Start()
    {
        // The nested callbacks fix the order: the shortage check runs only after the use
        // confirmation returns OK, and coins are removed only after both pass. The bool returned
        // by the shortage check is ignored because every outcome arrives through a callback.
        this.ShowUseConfirmationDialog(skipConfirmDialog, () => {
            this.ShowPurchaseDialogIfNotEnough(() => {
                // コインが不足していない場合のみここにくる。
                this.ConsumeCoin();
            }, () => {
                // コイン不足でユーザが交換所に飛ぶことを選択した場合。
                if (this.OnWentToCoinShop != null)
                {
                    // By the time this event fires, GoToCoinShop has already closed the windows
                    // and opened the exchange menu inside the shortage dialog's OK handler.
                    this.OnWentToCoinShop(this);
                }
                this.Finish();
            }, () => {
                // コイン不足でユーザがキャンセルすることを選択した場合。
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
        skipConfirmDialog = true;
    }
    #endregion

    #region 操作クラスの内部動作
    /// <summary>
    /// 消費してよいかどうかを確認するダイアログを表示する。
    /// </summary>
    /// <param name="onOk">OKを選択した場合の処理。</param>
    /// <param name="onCancell">キャンセルを選択した場合の処理。</param>
    private void ShowUseConfirmationDialog(bool skip, Action onOk = null, Action onCancell = null)
    {
        // Replacing null callbacks with the no-op lets the branches below invoke them without
        // checks.
        onOk       = onOk       ?? SE9UnityTools.Noop;
        onCancell  = onCancell  ?? SE9UnityTools.Noop;


        if( skip )
        {
            // With skip set, OK runs synchronously inside Start and no window is created.
            onOk();
        }
        else
        {
            var window = LSCoinConsumptionWizard.MakeConfirmDialog(
                useOverlapLayer, title, msg,
                _1 => onOk(),
                _1 => onCancell()
            );
            bool isShow = SE9UIManager.ShowWindow(window, false, false);
            // If the window manager does not show the dialog, the flow is treated as cancelled so
            // that Cancel and Finish still run.
            if (!isShow) {
                onCancell();
            }
        }
    }
    /// <summary>
    /// 指定されたコイン数が不足している場合、ユーザに購入するかどうかを確認するダイアログを表示する。
    /// </summary>
    /// <param name="onEnoughCoins">コイン数が足りている場合の処理。</param>
    /// <param name="onWentToCoinShop">ユーザがコイン交換所へ移動することを選択した場合の処理。</param>
    /// <param name="onCancell">ユーザが購入を見送る（現在の画面にとどまる）ことを選択した場合の処理</param>
    /// <returns>
    /// コイン数が足りていない場合にはtrue、
    /// 足りている場合にはfalse。
    /// </returns>
    private bool ShowPurchaseDialogIfNotEnough(Action onEnoughCoins, Action onWentToCoinShop = null, Action onCancell = null)
    {
        // Forwards this instance's cost, captured player and layer choice to the static overload.
        return ShowPurchaseDialogIfNotEnough(numCoin, player, useOverlapLayer, onEnoughCoins, onWentToCoinShop, onCancell);
    }

    /// <summary>
    /// 指定されたコイン数が不足している場合、ユーザに購入するかどうかを確認するダイアログを表示する。
    /// </summary>
    /// <param name="requiredCount">プレイヤーが必要としているコイン数。</param>
    /// <param name="player">ゲーム上のプレイヤー情報。</param>
    /// <param name="onEnough">コインが足りていることを知らせる。</param>
    /// <param name="onWentToCoinShop">ユーザが購入を決定した場合にコイン交換所に移動された時に実行。</param>
    /// <param name="onCancel">ユーザがキャンセルを押した場合、またはDialogを表示できなかった場合に実行。</param>
    /// <returns>プレイヤーが所持しているコインがコストに足りていなければTrue, 足りていればFalse</returns>
    public static bool ShowPurchaseDialogIfNotEnough(int requiredCount, Player player, bool useOverlapLayer, Action onEnough = null, Action onWentToCoinShop = null, Action onCancel = null)
    {
        onEnough          = onEnough          ?? SE9UnityTools.Noop;
        onWentToCoinShop  = onWentToCoinShop  ?? SE9UnityTools.Noop;
        onCancel          = onCancel          ?? SE9UnityTools.Noop;

        // 足りていればすぐに処理を終了
        if (player.Coin >= requiredCount) {
            // Equal counts are enough: with 30 required and 30 held, onEnough runs and false is
            // returned without any dialog.
            onEnough();
            return false;
        }

        // 不足コイン数を求める。
        int lackCoin = requiredCount - player.Coin;

        // 確認するテキストを作成する。
        string title = string.Format(Localization.instance.Get("Error_MarbleTitle"), "[COIN]");
        // Example: 30 required and 12 held gives a shortage of 18, which is passed with the
        // placeholder text as the two format arguments.
        string msg   = string.Format(Localization.instance.Get("Error_CoinMessage"), "[COIN]", lackCoin);

        // コイン不足の確認ダイアログを生成する。
        var window = LSCoinConsumptionWizard.MakeConfirmDialog(
            useOverlapLayer, title, msg,
            _1 => {
                // Closes the open windows and list views and opens the exchange menu before the
                // caller's callback runs.
                LSCoinConsumptionWizard.GoToCoinShop();
                onWentToCoinShop();
            }, _1 => {
                onCancel();
            }
        );
        bool isShow = SE9UIManager.ShowWindow( window, false, false );
        if( !isShow ) onCancel();

        // True means only that coins were short; the user's choice arrives later through the
        // callbacks.
        return true;
    }
    /// <summary>
    /// 指定した個数のコインを消費する。
    /// </summary>
    private void ConsumeCoin()
    {
        if (ShouldDecrementCoins)
        {
            // With ShouldDecrementCoins false the balance is left unchanged, yet OnCoinConsumed
            // and OnFinished are still raised.
            player.RemoveCoin(numCoin, HistoryTag);
        }

        if (OnCoinConsumed != null)
        {
            OnCoinConsumed(this);
        }

        // 終了
        this.Finish();
    }

    /// <summary>
    /// コイン消費処理をキャンセルする。
    /// </summary>
    private void Cancel()
    {
        if (OnCancelled != null)
        {
            OnCancelled(this);
        }

        // 終了
        this.Finish();
    }

    /// <summary>
    /// 処理を終了する。
    /// </summary>
    private void Finish()
    {
        // 終了を通知。
        if (OnFinished != null)
        {
            OnFinished(this);
        }
    }

    /// <summary>
    /// コイン交換所画面へ飛ぶ。
    /// </summary>
    private static void GoToCoinShop()
    {
        // 現在のWindowを強制的に破棄する。
        SE9UIManager.DismissAllWindow(false);

        // 他のListViewを強制的に破棄する。
        // 他のListViewが破棄されていないとコイン交換所へ行った際にListViewが正しく動作しないことがある。
        SE9UIManager.DismissAllListView();

        // コイン交換所メニューを直接表示
        LSShopMenuMainPanel.ShowCoinExchangeMenu();
    }

    /// <summary>
    /// 確認ダイアログを作成する。endTime (日本時間) になるとダイアログは閉じる (LSMarbleConsumptionWizard も使う)。
    /// </summary>
    internal static SE9UIWindow MakeConfirmDialog(bool useOverlapLayer, string title, string msg, Action<GameObject> onOkClick, Action<GameObject> onCancelClick, DateTime? endTime = null)
    {
        // The branches differ in the window class they create, and only the normal dialog has its
        // type set explicitly. Both get the same text, optional countdown end and click handlers.
        if (useOverlapLayer)
        {
            var dialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>(string.Empty, true);
            dialog.SetTitle(title);
            dialog.SetMessage(msg);
            dialog.countDownEndTimeOrNull = endTime;
            dialog.OnOkClick     = onOkClick;
            dialog.OnCancelClick = onCancelClick;

            return dialog;
        }
        else
        {
            var dialog = SE9UIManager.CreateWindow<LSConfirmDialog>(string.Empty, true);
            dialog.SetTitle(title);
            dialog.SetMessage(msg);
            dialog.SetDialogType(ConfirmDialogType.Normal);
            dialog.countDownEndTimeOrNull = endTime;
            dialog.OnOkClick     = onOkClick;
            dialog.OnCancelClick = onCancelClick;

            return dialog;
        }
    }
    #endregion
}
