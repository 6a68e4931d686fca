/*
 * Shows the player's tickets for one lottery event. Create stores the event. OnShow throws if the
 * event is missing, then starts a coroutine that makes the entry if needed, gives numbers to
 * tickets that lack them, downloads prize resources only if needed, and fills the header, the
 * exchange period labels, the buttons and a sorted ticket list. The check button runs the same
 * coroutine with the download forced, then marks the check done and rebuilds the list. A failed
 * promise logs a warning, closes the panel and shows the common error dialog.
 */
using TallaZa.Data;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class LSTakarakujiMyTicketPanel : LSBasePanel
{
    [SerializeField]
    private UISprite[] uiTicketSprites;
    [SerializeField]
    private GameObject uiCheckWinningTicketButton;
    [SerializeField]
    private GameObject uiDisabledCheckWinningTicketButton;
    [SerializeField]
    private GameObject uiCheckWinningNumberButton;
    [SerializeField]
    private LSUILabel uiExchangeStartDatetimeLabel;
    [SerializeField]
    private LSUILabel uiExchangeEndDatetimeLabel;
    [SerializeField]
    private LSUILabel uiMyTicketCount;
    [SerializeField]
    private GameObject uiLoadingIndicator;
    [SerializeField]
    private GameObject[] hideWhileLoading;
    [SerializeField]
    private Transform anchorListViewTopLeft;
    [SerializeField]
    private Transform anchorListViewBottomRight;
    [SerializeField]
    private GameObject winningCheckTutor;
    [SerializeField]
    [Header("Message Key")]
    private string messageKeyExchangePeriod;
    [SerializeField]
    private string messageKeyWinningCheck1Title;
    [SerializeField]
    private string messageKeyWinningCheck1Message;
    [SerializeField]
    private string messageKeyWinningCheck2Title;
    [SerializeField]
    private string messageKeyWinningCheck2Message;

    /// <summary>
    /// Set only by Create. OnShow throws InvalidOperationException while it is null, and Reset
    /// clears it, so each show needs a fresh Create.
    /// </summary>
    private TakarakujiEvent @event;

    public static LSTakarakujiMyTicketPanel Create(TakarakujiEvent @event)
    {
        var panel = SE9UIManager.CreateWindow<LSTakarakujiMyTicketPanel>();
        panel.@event = @event;
        return panel;
    }

    protected override void Awake()
    {
        base.Awake();

        // Only the active check button and the winning number button get click handlers; the
        // disabled check button has none.
        UIEventListener.Get(uiCheckWinningTicketButton.gameObject).onClick += UICheckWinningTicketButton_OnClick;
        UIEventListener.Get(uiCheckWinningNumberButton.gameObject).onClick += UICheckWinningNumberButton_OnClick;
    }

    protected override IEnumerator OnShow()
    {
        if (@event == null)
            throw new System.InvalidOperationException($"{ nameof(@event) } field must be set.");

        // 抽選のエントリーを行う
        // 何らかの理由でリソースのDLが完了していないかもしれないので、改めてDLを実行する
        // また、当選番号のチェックも終わっていないかもしれないので、状態に応じて行う
        var context = LSGameManager.GameContext.Street;
        // Passing DoneWinningCheck as downloadResource means prize resources are fetched on show
        // only after the player has already checked. On an earlier visit the download waits until
        // the check button is pressed.
        var playerEvent = context.PlayerTakarakujiEvents.Get(@event, createIfNotExists: true);
        StartCoroutine(EnsureEntryMakingAndResourceDownloaded(() =>
        {
            SetupUI();
        }, playerEvent.DoneWinningCheck));

        // The status bar is raised half a depth unit above the camera that draws this panel's
        // layer, so it stays on top of the panel; Close puts it back with RevertDepth.
        var cam = NGUITools.FindCameraForLayer(gameObject.layer);
        LSStatusBarController.Instance.BringToFront(cam.depth + 0.5f);

        // The loading coroutine is started but not awaited, so base.OnShow runs while the entry
        // and downloads may still be pending.
        return base.OnShow();
    }

    public override void Close()
    {
        LSStatusBarController.Instance.RevertDepth();

        base.Close();
    }

    public override void Reset()
    {
        @event = null;

        // Clearing the header sprites' atlases drops this panel's references to the ticket atlas
        // before the asset bundle manager is asked to unload bundles with no references.
        for (int i = 0; i < uiTicketSprites.Length; i++)
            uiTicketSprites[i].atlas = null;
        LSAssetBundleManager.Instance.DelayToUnloadAllWithNoReferences();

        base.Reset();
    }

    /// <summary>
    /// Shared loading routine used both on show and by the check button. It hides the content
    /// behind the indicator and waits for the entry promise and, if asked, the prize download
    /// promise. It runs continuation only if every awaited promise resolves; on failure it calls
    /// OnError and exits early.
    /// </summary>
    private IEnumerator EnsureEntryMakingAndResourceDownloaded(Action continuation, bool downloadResource)
    {
        var context = LSGameManager.GameContext.Street;
        var playerEvent = context.PlayerTakarakujiEvents.Get(@event, createIfNotExists: true);

        // ローディング中は子オブジェクトを消してローディングインジゲータを表示する
        uiLoadingIndicator.SetActive(true);
        foreach (var go in hideWhileLoading)
            go.SetActive(false);
        // relationalListView is null on the first show, before CreateTicketListView assigns it.
        // When the check button runs this routine again, the existing list is hidden too.
        if (relationalListView != null)
            relationalListView.gameObject.SetActive(false);

        // エントリーを行っていない場合はエントリーも行う
        if (!playerEvent.HasEntry)
        {
            var promise = playerEvent.MakeEntry();
            // Polls once per frame until the promise leaves Pending; any final state other than
            // Resolved counts as a failure.
            while (promise.State == EVVEVEX.Promise.PromiseState.Pending)
                yield return null;
            if (promise.State != EVVEVEX.Promise.PromiseState.Resolved)
            {
                OnError(promise.Error);
                yield break;
            }
        }


        // 番号が生成されていないチケットは、この時点で生成する
        foreach (var playerTicket in context.PlayerTakarakujiTickets.Get(@event))
        {
            // Numbers are generated before continuation builds the list, so every listed ticket
            // has a number to show.
            if (!playerTicket.IsNumberGenerated)
                playerTicket.GenerateNumber();
        }

        // 引数 downloadResource で指定されたときのみ、景品のリソースDLを行う
        if (downloadResource)
        {
            var promise = playerEvent.DownloadPrizeResources();
            while (promise.State == EVVEVEX.Promise.PromiseState.Pending)
                yield return null;
            if (promise.State != EVVEVEX.Promise.PromiseState.Resolved)
            {
                OnError(promise.Error);
                yield break;
            }
        }

        // 用が済んだら画面に正規の内容を見せる
        continuation();

        // 画面に正規の内容を見せる
        uiLoadingIndicator.SetActive(false);
        foreach (var go in hideWhileLoading)
            go.SetActive(true);
        if (relationalListView != null)
            relationalListView.gameObject.SetActive(true);
    }

    /// <summary>
    /// Logs the error, closes this panel and opens the common error dialog with the error's text;
    /// error must not be null because ToString is called on it.
    /// </summary>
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
        var playerEvent = context.PlayerTakarakujiEvents.Get(@event, createIfNotExists: true);
        var playerTickets = context.PlayerTakarakujiTickets.Get(@event);
        // This one count drives both the count label and the zero-ticket case in the button choice
        // below.
        int numberOfTickets = playerTickets.Count;

        // 枚数を表記する
        var loc = Localization.instance;
        uiMyTicketCount.text = numberOfTickets.ToString();

        // 引換期間を表記する
        var dateTimes = new[] { @event.ExchangeStartDatetime, @event.ExchangeEndDatetime };
        var labels = new[] { uiExchangeStartDatetimeLabel, uiExchangeEndDatetimeLabel };
        var format = loc.Get(messageKeyExchangePeriod);
        for (int i = 0; i < 2; i++)
        {
            var dateTime = dateTimes[i];
            // Both dates go through the same localized format, with year, month and day as
            // arguments 0, 1 and 2.
            LSDateTime.ExtractYearMonthDayFromDateTime0HourAs24Hour(dateTime, out int y, out int m, out int d);
            labels[i].text = string.Format(format, y, m, d);
        }

        // 交換ボタンを表示するかどうかを判定する
        bool showCheckWinningTicketButton = false, doneWinningCheck = false;
        // Exactly one of the three buttons ends up active. Outside the exchange period only the
        // disabled button shows. Inside it, a finished check or zero tickets gives the winning
        // number button. Otherwise the check button and its tutorial show. Example: in period, 3
        // tickets, check not done gives the check button plus tutorial.
        if (@event.InExchangeablePeriod)
        {
            if (playerEvent.DoneWinningCheck || numberOfTickets == 0)
            {
                doneWinningCheck = true;
            }
            else
            {
                showCheckWinningTicketButton = true;
            }
        }

        uiCheckWinningTicketButton.SetActive(showCheckWinningTicketButton);
        uiDisabledCheckWinningTicketButton.SetActive(!doneWinningCheck && !showCheckWinningTicketButton);
        uiCheckWinningNumberButton.SetActive(doneWinningCheck);
        winningCheckTutor.SetActive(showCheckWinningTicketButton);

        // ヘッダの画像をセットする
        var sprite = @event.TicketSprite;
        for (int i = 0; i < uiTicketSprites.Length; i++)
        {
            var spriteAt = uiTicketSprites[i];
            // Without a ticket sprite, each atlas is cleared so no image from an earlier event
            // stays on screen.
            if (sprite != null)
                sprite.LoadWithSmartRefTo(spriteAt);
            else
                spriteAt.atlas = null;
        }

        // 手もちリストの作成を行う
        CreateTicketListView();
    }

    private void CreateTicketListView()
    {
        // 表示するアイテムの取得1
        var context = LSGameManager.GameContext.Street;
        var ticketSet = context.PlayerTakarakujiTickets.Get(@event);
        // createIfNotExists is false here; this relies on OnShow's earlier Get calls having
        // already created the player's event record.
        var playerEvent = context.PlayerTakarakujiEvents.Get(@event, createIfNotExists: false);

        // アンカー
        var listView = SE9UIManager.CreateListView<LSTakarakujiMyTicketListView>();
        listView.TopLeft = anchorListViewTopLeft;
        listView.BottomRight = anchorListViewBottomRight;

        // 表示するアイテムの取得2
        System.Collections.Generic.IEnumerable<PlayerTakarakujiTicket> tickets;
        // After the check, tickets whose prize has a rank of 0 or more come first, by ascending
        // rank. Tickets with no prize or a negative rank sort as int.MaxValue, so they go last,
        // and ties are broken by Id. Example: Ids 5, 3 and 9 with ranks 2, none and 1 come out as
        // 9, 5, 3.
        if (playerEvent.DoneWinningCheck)
        {
            // 当選チェックが終わっているなら、ランクが指定されたものを上に、それ以外を下に並べ、
            // 次にチケットIDの順に並べる
            tickets = ticketSet
                .OrderBy(x =>
                {
                    var prize = x.GetPrize();
                    if (prize != null && prize.Rank >= 0)
                        return prize.Rank;
                    else
                        return int.MaxValue;
                })
                .ThenBy(x => x.Id);
        }
        else
        {
            // 当選チェックをしていないならIDの順で並べる
            tickets = ticketSet
                .OrderBy(x => x.Id);
        }

        // アイテムの追加
        foreach (var ticket in tickets)
        {
            // Winning results are shown only when the check is done and the exchange period is
            // still open.
            listView.AddItem(
                ticket,
                playerEvent.DoneWinningCheck && @event.InExchangeablePeriod, // 当選チェックがすんでいれば番号の当選結果を表示する
                false
            );
        }

        listView.Reposition();

        StartCoroutine(SE9UnityTools.CallAfterFrames(1, () => // 1フレーム待たないと並びの処理が終わらない
        {
            listView.Reposition();
        }));

        // Keeping the list as relationalListView lets the loading routine hide and show it, and
        // lets the check handler close and rebuild it.
        relationalListView = listView;
        ShowRelational();
    }

    /// <summary>
    /// Asks for confirmation first. On OK it reruns the loading routine with the prize download
    /// forced. The continuation then marks the check done, rebuilds the list, records the activity,
    /// swaps the buttons and shows the second dialog. DoneWinningCheck is set before
    /// CreateTicketListView so the rebuilt list uses the rank order and shows results.
    /// </summary>
    private void UICheckWinningTicketButton_OnClick(GameObject sender)
    {
        var context = LSGameManager.GameContext.Street;
        var playerEvent = context.PlayerTakarakujiEvents.Get(@event, createIfNotExists: false);
        var loc = Localization.instance;

        var messageDialog = SE9UIManager.CreateWindow<LSConfirmDialog>();
        messageDialog.SetTitle(loc.Get(messageKeyWinningCheck1Title));
        messageDialog.SetMessage(loc.Get(messageKeyWinningCheck1Message));
        messageDialog.SetDialogType(ConfirmDialogType.Simple);
        messageDialog.OnOkClick += (_) =>
        {
            StartCoroutine(EnsureEntryMakingAndResourceDownloaded(() =>
            {
                // リストの更新
                playerEvent.DoneWinningCheck = true;
                if (relationalListView != null)
                {
                    CloseRelational();
                    CreateTicketListView();
                }

                // プレイヤーアクティビティの実行
                context.PlayerActivities.CheckTakarakujiWinning();

                // ボタンの切り替え
                uiCheckWinningTicketButton.SetActive(false);
                uiCheckWinningNumberButton.SetActive(true);
                winningCheckTutor.SetActive(false);

                // メッセージ表示
                messageDialog = SE9UIManager.CreateWindow<LSConfirmDialog>();
                messageDialog.SetTitle(loc.Get(messageKeyWinningCheck2Title));
                messageDialog.SetMessage(loc.Get(messageKeyWinningCheck2Message));
                messageDialog.SetDialogType(ConfirmDialogType.Simple);
                messageDialog.Show();
            }, downloadResource: true));
        };
        messageDialog.Show();
    }

    private void UICheckWinningNumberButton_OnClick(GameObject sender)
    {
        // Opens the winning number dialog for the same event.
        LSTakarakujiWinningNumberDialog
            .Create(@event)
            .Show();
    }
}
