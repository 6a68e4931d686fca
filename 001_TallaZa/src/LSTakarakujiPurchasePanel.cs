/*
 * Sells lottery tickets for one event in batches of 1 or 10. OnShow starts Prepare, which hides
 * the content and runs the entry routine and the navi sprite download through WaitAllCoroutine. It
 * then reveals the content and fills the description, counts, purchase buttons and header sprites.
 * Each purchase checks CanPurchase, asks for confirmation, then calls Purchase inside the OK
 * handler, numbers the new tickets and refreshes counts and buttons. A refused purchase opens a
 * dialog for its cause: out of period, or short of coins with a path to the coin shop.
 */
using TallaZa.Data;
using System;
using System.Collections;
using UnityEngine;

public class LSTakarakujiPurchasePanel : LSBasePanel
{
    [SerializeField]
    private NpcSprite naviSprite;
    [SerializeField]
    private LSUILabel uiMessage;
    [SerializeField]
    private GameObject uiLimitUnderline;
    [SerializeField]
    private LSUILabel uiRemainingPurchsableCount;
    [SerializeField]
    private LSUILabel uiMyTicketCount;
    [SerializeField]
    private UISprite[] uiTicketSprites;
    [SerializeField]
    private UIImageButton ui1PurchaseButton;
    [SerializeField]
    private LSUILabel ui1TicketPrice;
    [SerializeField]
    private GameObject ui1PurchaseMask;
    [SerializeField]
    private LSUILabel ui1PurchaseMaskMessage;
    [SerializeField]
    private UIImageButton ui10PurchaseButton;
    [SerializeField]
    private LSUILabel ui10TicketPrice;
    [SerializeField]
    private GameObject ui10PurchaseMask;
    [SerializeField]
    private LSUILabel ui10PurchaseMaskMessage;
    [SerializeField]
    [Tooltip("コンテンツのコンテナ\nローディング中は非表示になる")]
    private GameObject uiContentContainer;
    [SerializeField]
    [Tooltip("ローディング中に表示されるインジゲータ")]
    private GameObject uiLoadingIndicator;
    [SerializeField]
    [Tooltip("残り購入可能数が1以上のときのラベルの色")]
    private Color remainingCountColorWhenNonZero; // 1以上
    [SerializeField]
    [Tooltip("残り購入可能数が0のときのラベルの色")]
    private Color remainingCountColorWhenZero;
    [Header("Message Key")]
    [SerializeField]
    private string messageKeyDescription;
    [SerializeField]
    [Tooltip("購入枚数制限でチケットを購入できないときにボタン上に表示するメッセージのキー")]
    private string messageKeyCantPurchaseByPurchasableLimit;
    [SerializeField]
    [Tooltip("購入可能期間を過ぎてチケットを購入できないときに表示するダイアログのタイトルのキー")]
    private string messageKeyOutOfPurchasablePeriodTitle;
    [SerializeField]
    [Tooltip("購入可能期間を過ぎてチケットを購入できないときに表示するダイアログのメッセージのキー")]
    private string messageKeyOutOfPurchasablePeriodMessage;
    [SerializeField]
    [Tooltip("購入時にユーザに表示する確認ダイアログのタイトルのキー")]
    private string messageKeyPurchaseConfirmTitle;
    [SerializeField]
    [Tooltip("購入時にユーザに表示する確認ダイアログのメッセージのキー")]
    private string messageKeyPurchaseConfirmMessage;
    [SerializeField]
    [Tooltip("購入完了時にユーザに表示するダイアログのメッセージのキー")]
    private string messageKeyPurchaseDoneTitle;
    [SerializeField]
    [Tooltip("購入完了時にユーザに表示するダイアログのタイトルのキー")]
    private string messageKeyPurchaseDoneMessage;

    /// <summary>
    /// Set by Create. OnShow throws while it is null, and Reset sets it back to null.
    /// </summary>
    private TakarakujiEvent @event;

    public static LSTakarakujiPurchasePanel Create(TakarakujiEvent @event)
    {
        var panel = SE9UIManager.CreateWindow<LSTakarakujiPurchasePanel>();
        panel.@event = @event;
        return panel;
    }

    protected override void Awake()
    {
        base.Awake();

        UIEventListener.Get(ui1PurchaseButton.gameObject).onClick += UI1PurchaseButton_OnClick;
        UIEventListener.Get(ui10PurchaseButton.gameObject).onClick += UI10PurchaseButton_OnClick;
    }

    protected override IEnumerator OnShow()
    {
        if (@event == null)
            throw new System.InvalidOperationException($"{ nameof(@event) } field must be set.");

        // Navi & ヘッダの画像のロードを行う
        StartCoroutine( Prepare(() =>
        {
            SetupUI();
        }) );

        // Prepare is started but not awaited, so the base show runs while loading continues.
        return base.OnShow();
    }

    public override void Reset()
    {
        @event = null;

        for (int i = 0; i < uiTicketSprites.Length; i++)
            uiTicketSprites[i].atlas = null;
        LSAssetBundleManager.Instance.DelayToUnloadAllWithNoReferences();

        base.Reset();
    }

    /// <summary>
    /// Both routines go through SE9UnityTools.WaitAllCoroutine before the indicator is hidden, the
    /// content container shown and callback invoked.
    /// </summary>
    private IEnumerator Prepare(Action callback)
    {
        // ローディング中は子オブジェクトを消してローディングインジゲータを表示する
        uiLoadingIndicator.SetActive(true);
        uiContentContainer.SetActive(false);

        // DL
        yield return StartCoroutine(SE9UnityTools.WaitAllCoroutine(this, new[]
        {
            EnsureEntryMaking(),
            DownloadNaviSpriteAssetBundles(),
        }));

        // 画面を見えるものするための処理
        uiLoadingIndicator.SetActive(false);
        uiContentContainer.SetActive(true);
        callback();
    }

    private IEnumerator EnsureEntryMaking()
    {
        var context = LSGameManager.GameContext.Street;
        var playerEvent = context.PlayerTakarakujiEvents.Get(@event, createIfNotExists: true);

        // エントリーを行っていない場合はエントリーも行う
        if (!playerEvent.HasEntry)
        {
            var promise = playerEvent.MakeEntry();
            while (promise.State == EVVEVEX.Promise.PromiseState.Pending)
                yield return null;
            if (promise.State != EVVEVEX.Promise.PromiseState.Resolved)
            {
                OnError(promise.Error);
                yield break;
            }
        }
    }

    /// <summary>
    /// Looks up the navi's character; an unknown id skips the download without an error. Otherwise
    /// it downloads the asset bundles the character's sprite needs, and a failed promise goes to
    /// OnError.
    /// </summary>
    private IEnumerator DownloadNaviSpriteAssetBundles()
    {
        var context = LSGameManager.GameContext;
        var characterId = naviSprite.CharacterId;
        var character = context.Characters.Get(characterId);
        if (character == null)
            yield break;
        var promise = new LSAssetBundleDownloader().Download(PlatformEngine.DownloadType.Normal,
                                                         character.GetRequiredAssetBundlesForSprite());
        while (promise.State == EVVEVEX.Promise.PromiseState.Pending)
            yield return null;
        if (promise.State != EVVEVEX.Promise.PromiseState.Resolved)
        {
            OnError(promise.Error);
            yield break;
        }
    }

    private void OnError(object error)
    {
        Debug.LogWarning(error);
        Close();
        LSShowDialog.ShowErrorDialogFromLocalizeKey("CommonErrorDialogTitle", "CommonErrorDialogMessage", new LSShowDialog.DialogOptions()
        {
            Error = error.ToString(),
            UseHelpButton = true,
            UseOverlapLayer = true,
        });
    }

    private void SetupUI()
    {
        var context = LSGameManager.GameContext.Street;
        var loc = Localization.instance;

        // Message系
        var saleEndDatetime = @event.SaleEndDatetime;
        LSDateTime.ExtractYearMonthDayFromDateTime0HourAs24Hour(saleEndDatetime, out int y, out int m, out int d);
        // Format arguments: 0 is MaxPurchasableCount, and 1 to 3 are the year, month and day of
        // the sale end.
        uiMessage.text = string.Format(
            loc.Get(messageKeyDescription),
            @event.MaxPurchasableCount, y, m, d);

        // 日本語の場合のみキャンペーンのアンダーラインをつける
        uiLimitUnderline.SetActive(context.Player.Language.Code == LSUserLanguageCode.ja);

        // 購入可能数
        UpdateTicketCount();

        // 購入可能数によって購入ボタンの制御を行う
        UpdatePurchaseButtons();

        // ヘッダの画像をセットする
        var sprite = @event.TicketSprite;
        for (int i = 0; i < uiTicketSprites.Length; i++)
        {
            var spriteAt = uiTicketSprites[i];
            if (sprite != null)
                sprite.LoadWithSmartRefTo(spriteAt);
            else
                spriteAt.atlas = null;
        }
    }

    private void UpdateTicketCount()
    {
        var context = LSGameManager.GameContext.Street;
        var playerTickets = context.PlayerTakarakujiTickets;
        int remainingPurchase = playerTickets.CountRemainingPurchasable(@event);

        uiRemainingPurchsableCount.text = remainingPurchase.ToString();
        // A count of exactly 0 gets the zero color; any other value gets the non-zero color.
        uiRemainingPurchsableCount.color =
            remainingPurchase == 0
            ? remainingCountColorWhenZero
            : remainingCountColorWhenNonZero;
        uiMyTicketCount.text = playerTickets.Count(@event).ToString();
    }

    private void UpdatePurchaseButtons()
    {
        var loc = Localization.instance;
        var context = LSGameManager.GameContext.Street;
        var playerTickets = context.PlayerTakarakujiTickets;

        // 1回くじを引く
        playerTickets.CanPurchase(@event, 1, out var causeCantPurchase1);
        // Only PurchasableLimit disables a button. Other causes leave it enabled, so a click
        // reaches ProcessPurchase and OnPurchaseError shows the matching dialog. CanPurchase's
        // bool result is ignored here; only the cause is used.
        bool enable1 = causeCantPurchase1 != PlayerTakarakujiTicketSet.CauseCantPurchase.PurchasableLimit;
        ui1PurchaseButton.isEnabled = enable1;
        ui1TicketPrice.text = @event.TicketPrice.ToString();
        ui1PurchaseMask.SetActive(!enable1);

        if (enable1)
            ui1PurchaseMaskMessage.enabled = false;
        else
        {
            ui1PurchaseMaskMessage.enabled = true;
            ui1PurchaseMaskMessage.text = loc.Get(messageKeyCantPurchaseByPurchasableLimit);
        }

        // 10回くじを引く
        playerTickets.CanPurchase(@event, 10, out var causeCantPurchase10);
        bool enable10 = causeCantPurchase10 != PlayerTakarakujiTicketSet.CauseCantPurchase.PurchasableLimit;
        ui10PurchaseButton.isEnabled = enable10;
        // The 10-ticket price is ten times the unit price, e.g. 300 becomes 3000.
        ui10TicketPrice.text = (@event.TicketPrice * 10).ToString();
        ui10PurchaseMask.SetActive(!enable10);

        if (enable10)
            ui10PurchaseMaskMessage.enabled = false;
        else
        {
            ui10PurchaseMaskMessage.enabled = true;
            ui10PurchaseMaskMessage.text = loc.Get(messageKeyCantPurchaseByPurchasableLimit);
        }
    }

    private void UI1PurchaseButton_OnClick(GameObject sender)
    {
        ProcessPurchase(1);
    }

    private void UI10PurchaseButton_OnClick(GameObject sender)
    {
        ProcessPurchase(10);
    }

    /// <summary>
    /// Checks first so a refusal shows its dialog without a confirmation. Purchase is attempted
    /// again inside the OK handler and handles its own refusal the same way.
    /// </summary>
    private void ProcessPurchase(int purchaseCount)
    {
        // The OK handler uses this local copy rather than the field, which Reset sets to null.
        var @event = this.@event; 
        var loc = Localization.instance;
        var context = LSGameManager.GameContext.Street;
        var playerTickets = context.PlayerTakarakujiTickets;
        int price = @event.TicketPrice * purchaseCount;

        if (!playerTickets.CanPurchase(@event, purchaseCount, out var causeCantPurchase))
        {
            OnPurchaseError(causeCantPurchase, price);
            return;
        }

        var messageDialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>();
        messageDialog.SetTitle(string.Format(loc.Get(messageKeyPurchaseConfirmTitle), purchaseCount));
        messageDialog.SetMessage(string.Format(loc.Get(messageKeyPurchaseConfirmMessage), purchaseCount, "[COIN]", price));
        messageDialog.SetDialogType(ConfirmDialogType.Normal);
        messageDialog.OnOkClick += (_) =>
        {
            if (SE9UnityTools.IsDestroyed(this) || !isActiveAndEnabled)
                return;  // 購入が完了する前にパネルが閉じられた場合への対策

            // Purchase reports its own cause, which goes through the same error dialogs as the
            // first check.
            if (!playerTickets.Purchase(@event, purchaseCount, out var purchasedTickets, out var causeCantPurchase2))
            {
                OnPurchaseError(causeCantPurchase2, price);
                return;
            }

            // New tickets get their numbers right away, as the ticket list panel expects.
            foreach (var ticket in purchasedTickets)
                ticket.GenerateNumber();

            // 購入完了を知らせるダイアログの表示
            var messageDialog2 = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>();
            messageDialog2.SetTitle(loc.Get(messageKeyPurchaseDoneTitle));
            messageDialog2.SetMessage(loc.Get(messageKeyPurchaseDoneMessage));
            messageDialog2.SetDialogType(ConfirmDialogType.Simple);
            messageDialog2.Show();

            // Counts and button states are refreshed after the purchase.
            UpdateTicketCount();
            UpdatePurchaseButtons();
        };
        messageDialog.Show();
    }

    /// <summary>
    /// Only OutOfPurchsablePeriod and ShortOfCoin open a dialog; any other cause, including
    /// PurchasableLimit, shows nothing here.
    /// </summary>
    private void OnPurchaseError(PlayerTakarakujiTicketSet.CauseCantPurchase causeCantPurchase, int price)
    {
        var context = @event.Context;
        var loc = Localization.instance;
        switch (causeCantPurchase)
        {
            case PlayerTakarakujiTicketSet.CauseCantPurchase.OutOfPurchsablePeriod:
                var messageDialog1 = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>();
                messageDialog1.SetTitle(loc.Get(messageKeyOutOfPurchasablePeriodTitle));
                messageDialog1.SetMessage(loc.Get(messageKeyOutOfPurchasablePeriodMessage));
                messageDialog1.SetDialogType(ConfirmDialogType.Simple);
                messageDialog1.Show();
                break;
            case PlayerTakarakujiTicketSet.CauseCantPurchase.ShortOfCoin:
                // The shortfall is the price minus the player's coins, e.g. a price of 3000 with
                // 1200 coins gives 1800.
                var requiredCoin = price - context.Player.Coin;
                var messageDialog2 = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>();
                messageDialog2.SetTitle(string.Format(Localization.instance.Get("Error_MarbleTitle"), "[COIN]"));
                messageDialog2.SetMessage(string.Format(Localization.instance.Get("Error_CoinMessage"), "[COIN]", requiredCoin));
                messageDialog2.SetDialogType(ConfirmDialogType.Normal);
                // Choosing OK leaves this panel for the coin exchange menu.
                messageDialog2.OnOkClick += (_) =>
                {
                    GoToCoinShop();
                };
                messageDialog2.Show();
                break;
        }
    }

    private void GoToCoinShop()
    {
        // This panel is closed before the shop menu is opened.
        Close();
        LSShopMenuMainPanel.ShowCoinExchangeMenu();
    }
}
