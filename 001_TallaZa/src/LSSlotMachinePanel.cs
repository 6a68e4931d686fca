/*
 * Runs the slot machine's UI panel. Each show creates a fresh SlotMachine under
 * slotMachinePosition and downloads its asset bundles, and the download result decides whether the
 * main contents or the error view appears. The bet buttons change the machine's Bet between 1 and
 * MaxBetCount. Rolling takes the bet cost from the player's coins before the machine spins. When a
 * roll finishes, any won lines open a prize dialog, and the roll button stays locked while the
 * machine is rolling or that dialog sequence is running.
 */
using System.Linq;

using UnityEngine;
using TallaZa.Data;
using TallaZa.SlotMachine;

/// <summary>スロットマシンの UI 時の小窓。</summary>
/// <remarks>スロットマシンのロジック本体は別クラス。</remarks>
public class LSSlotMachinePanel : LSBasePanel
{
    /// <summary>メインコンテンツ。</summary>
    /// <remarks>アセットバンドルのダウンロード・サスペンド中など、操作を受け付ける時だけ active にする。</remarks>
    public GameObject uiMainContents;

    /// <summary>メインコンテンツのアセットバンドルのダウンロード中。</summary>
    public GameObject uiLoading;
    
    /// <summary>メインコンテンツのアセットバンドルのダウンロードに失敗。</summary>
    public GameObject uiError;

    /// <summary>スロットマシンを回すボタン。</summary>
    public UIImageButton uiRollButton;

    /// <summary>プレイヤーの所持コイン。</summary>
    public UILabel uiCurrentCoin;

    /// <summary>現在のベット。</summary>
    public UILabel uiCurrentBet;

    /// <summary>現在のベットでのベット代コイン枚数。</summary>
    public UILabel uiCurrentBetCoin;

    /// <summary>スロットマシンの 1 回のベットを増やすボタン。</summary>
    public UIImageButton uiBetButton;

    /// <summary>スロットマシンの最大ベットへボタン。</summary>
    public UIImageButton uiMaxBetButton;

    /// <summary>スロットマシンの prefab。</summary>
    public SlotMachine slotMachinePrefab;

    /// <summary>generate した slotMachine を置く位置。</summary>
    /// <remarks>ヒエラルキー上で開いている UI の GameObject と同じ扱いにする。</remarks>
    public Transform slotMachinePosition;

    /// <summary>
    /// These are assigned in OnShow, and every UpdateUI method reads them, so none of those methods
    /// can run before OnShow.
    /// </summary>
    private StreetContext context;
    private SlotMachine slotMachine;
    private SlotMachineSettings settings;

    /// <summary>抽選の当選制御の抽選処理と当選アイテムの取得完了の間、一時的にふたたびロールしないようにするかどうか</summary>
    private bool isAcqiringPrizes;

    protected override void Awake()
    {
        base.Awake();

        // Button listeners are added once in Awake, while the OnRollingFinished handler is
        // attached in OnShow to each newly generated machine.
        UIEventListener.Get(this.uiRollButton.gameObject).onClick += this.UIRollButton_OnClick;
        UIEventListener.Get(this.uiBetButton.gameObject).onClick += this.UIBetButton_OnClick;
        UIEventListener.Get(this.uiMaxBetButton.gameObject).onClick += this.UIMaxBetButton_OnClick;
    }

    protected override System.Collections.IEnumerator OnShow()
    {
        this.context = LSGameManager.GameContext.Street;
        this.settings = this.context.SlotMachineSettings;

        // A new machine instance is generated every time the panel is shown.
        this.slotMachine = SlotMachine.Generate(this.slotMachinePrefab, this.slotMachinePosition.position, this.context);
        this.slotMachine.transform.parent = this.slotMachinePosition;
        // The machine is reparented into the UI hierarchy first and then its local scale is reset
        // to one, so it is not left at a scale inherited from the new parent.
        this.slotMachine.transform.localScale = Vector3.one;
        this.slotMachine.OnRollingFinished += this.SlotMachine_OnRollingFinished;

        // Only the loading view is visible until OnAssetBundleDownloadFinished picks the main
        // contents or the error view.
        this.uiMainContents.SetActive(false);
        this.uiLoading.SetActive(true);
        this.uiError.SetActive(false);
        this.UpdateUICurrentCoin();
        this.UpdateUIRollButton();
        this.UpdateUIBet();

        // アセットバンドルのダウンロード
        this.slotMachine.DownloadRequiredAssetBundles(this.OnAssetBundleDownloadFinished);

        return base.OnShow();
    }

    private void UpdateUICurrentCoin()
    {
        this.uiCurrentCoin.text = this.context.Player.Coin.ToString();
    }

    private void UpdateUIRollButton()
    {
        // Rolling is allowed only when the machine is idle and no prize dialog sequence is
        // pending.
        if (!this.slotMachine.IsRolling && !this.isAcqiringPrizes)
        {
            this.uiRollButton.isEnabled = true;
        }
        else
        {
            this.uiRollButton.isEnabled = false;
        }
    }

    private void UpdateUIBet()
    {
        this.uiCurrentBet.text = this.slotMachine.Bet.ToString();
        int betCoin = this.GetBetCoin();
        // The cost is shown negated: a bet of 3 with a BetUnit of 10 displays "-30".
        this.uiCurrentBetCoin.text = (-betCoin).ToString();
        // Max bet is disabled once the bet already equals MaxBetCount.
        this.uiMaxBetButton.isEnabled = this.slotMachine.Bet != this.settings.MaxBetCount;
    }

    private void OnAssetBundleDownloadFinished(SlotMachine slotMachine, bool succeeded)
    {
        this.uiLoading.SetActive(false);
        // On failure the main contents stay inactive, so the roll and bet buttons cannot be used.
        if (succeeded)
        {
            this.uiMainContents.SetActive(true);
        }
        else
        {
            this.uiError.SetActive(true);
        }
    }

    private void UIRollButton_OnClick(GameObject sender)
    {
        this.StartRolling();
    }

    private void UIBetButton_OnClick(GameObject sender)
    {
        if (this.slotMachine.IsRolling)
        {
            return;
        }

        // The bet cycles through its range; with a MaxBetCount of 3, repeated taps go 1, 2, 3, 1.
        if (this.slotMachine.Bet < this.settings.MaxBetCount)
        {
            this.slotMachine.Bet++;
        }
        else
        {
            this.slotMachine.Bet = 1;
        }

        this.UpdateUIBet();
    }

    private void UIMaxBetButton_OnClick(GameObject sender)
    {
        if (this.slotMachine.IsRolling)
        {
            return;
        }

        this.slotMachine.Bet = this.settings.MaxBetCount;
        this.UpdateUIBet();
    }

    private void StartRolling()
    {
        // ベットする枚数分コインを消費する。
        int betCoin = this.GetBetCoin();

        // When coins are short, an error dialog is shown and nothing is removed.
        if (betCoin > this.context.Player.Coin)
        {
            LSShowDialog.ShowErrorDialog("スロットマシン", "コインが足りないよ");
            return;
        }

        // If RemoveCoin reports failure, the machine does not roll.
        if (!this.context.Player.RemoveCoin(betCoin, "SLOTMACHINE_BET"))
        {
            return;
        }

        // DrawLotAndStop is called only when Roll reports that rolling started.
        if (this.slotMachine.Roll())
        {
            this.slotMachine.DrawLotAndStop();
        }
        // Refreshing here disables the roll button while spinning and shows the reduced coin
        // count.
        this.UpdateUIRollButton();
        this.UpdateUICurrentCoin();
        this.UpdateUIBet();
    }

    private void SlotMachine_OnRollingFinished(SlotMachine slotMachine, System.Collections.Generic.IEnumerable<BetLine> wonLines)
    {
        this.UpdateUICurrentCoin();
        if (wonLines.Any())
        {
            // StartCoroutine runs OpenPrizeDialog up to its first yield at once, so
            // isAcqiringPrizes is already true when the next line updates the button, and the
            // button stays disabled.
            this.StartCoroutine(this.OpenPrizeDialog(wonLines, slotMachine.Bet));
        }
        this.UpdateUIRollButton();
    }

    private System.Collections.IEnumerator OpenPrizeDialog(System.Collections.Generic.IEnumerable<BetLine> wonLines, int betCount)
    {
        // This lock and IsRolling both block the roll button until the prize dialogs close.
        this.isAcqiringPrizes = true;

        // 数値の表示を見終わったあとに
        yield return new UnityEngine.WaitForSeconds(0.5f);

        // 賞金
        yield return this.StartCoroutine(LSSlotMachinePrizeDialog.OpenMulti(wonLines, betCount));

        this.isAcqiringPrizes = false;
        this.UpdateUIRollButton();
    }

    private int GetBetCoin()
    {
        // A bet of 2 with a BetUnit of 5 costs 10 coins.
        return this.slotMachine.Bet * this.settings.BetUnit;
    }
}
