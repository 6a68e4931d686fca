/*
 * Runs the fortune-telling room. GameReset decides from the heart count which start buttons show,
 * and a start button reveals the cards. DoFortuneTelling or DoFortuneTellingContinue then spends
 * hearts, draws results, grants prizes, records history and logs, schedules a save, and prepares a
 * prize dialog. showGetPrizeDialog or showGetPluralPrizeDialog opens that dialog later, and
 * closing it runs GameReset to put cards and buttons back in their starting state. The heart label
 * follows the player's OnHeartChanged event, which is subscribed on each show and removed in Close
 * and OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TallaZa.Data;
using UnityEngine;

/// <summary>
/// GameReset, DisableCardColliders and OnFortuneTellingButtonClick each walk the serialized card
/// and effect arrays in full, so the arrays may have any length, including zero.
/// </summary>
public class LSFortuneTellingRoomPanel : LSBasePanel
{
    /**◆Inspector登録◆**/
    // 占ってもらうボタン(非連打)
    [SerializeField] GameObject fortuneTellingButton;
    // 占ってもらうボタン(連打)
    [SerializeField] GameObject fortuneTellingPluralButton;
    // ボタン背景
    [SerializeField] UISprite pluralButtonBackground;
    // ボタンラベル
    [SerializeField] LSUILabel pluralButtonLabel;
    // 戻るボタン
    [SerializeField] GameObject backButton;
    // リストを見るボタン
    [SerializeField] GameObject listButton;
    // カードのピカピカエフェクト
    [SerializeField] SsSprite[] pikapikaAnimations;
    // 回転前のカード
    [SerializeField] SpringPosition[] cards;
    // 回転後のカード
    [SerializeField] FortuneCardController[] cardControllers;
    // 残りハート数
    [SerializeField] LSUILabel heartLabel;
    
    /**◆Data◆**/
    FortuneTelling fortuneTelling;
    //連打かどうかのフラグ
    public bool isConsecutive = false;
    
    //ボタンバックグラウンドの色
    public Color activeColor;
    public Color noActiveColor;
    
    /**◆grid◆**/
    public SE9UIGrid grid;
    
    /**◆閉じるボタン◆**/
    [SerializeField] GameObject closeButton;
    
    #region SE9UIWindow
    //連打の時の獲得報酬パネルコントローラー
    LSFortuneTellingPluralGetPrizeDialog getPluralPrizeDialog;
    //連打じゃない時の獲得報酬パネルコントローラー
    LSFortuneTellingGetPrizeDialog getPrizeDialog;
    #endregion
    
    #region About Cards
    //最初のカードの位置
    readonly Vector3 cardFirstPosition = new Vector3 (0f, 500f, -1f);
    #endregion

    /////////////////////
    //Unity Life Cycle
    /////////////////////

    // Awake
    protected override void Awake ()
    {
        base.Awake ();
        // Built once here and used for every single and consecutive draw this panel makes.
        fortuneTelling = new FortuneTelling ();
    }

    // Show
    protected override IEnumerator OnShow ()
    {
        // Show Animation
        yield return StartCoroutine (base.OnShow ());

        // GameReset does nothing unless SE9UIManager reports this panel as shown, so it is called
        // only after the base show coroutine has finished.
        GameReset ();

        // Subscribed on every show and removed in Close; without that removal, each reopening
        // would add another SetHeartNumbers handler to the event.
        LSGameManager.GameContext.Player.OnHeartChanged += SetHeartNumbers;

        // Vector3.forward * 200 places the panel at local (0, 0, 200).
        gameObject.transform.localPosition = Vector3.forward * 200f;
    }
    
    /// <summary>
    /// ハートを消費する
    /// </summary>
    /// <param name="continueCount">Continue count.</param>
    private void RemoveHeart(int continueCount)
    {
        BalanceSettings balanceSettings = LSGameManager.GameContext.BalanceSettings;
        // The cost grows with the number of draws: with RequiredHeartForGacha = 10 and
        // continueCount = 5, one call removes 50 hearts.
        int heartCost = balanceSettings.RequiredHeartForGacha * continueCount;
        LSGameManager.GameContext.Player.RemoveHeart (heartCost);
    }

    // 連打用占いを実行。
    public void DoFortuneTellingContinue (int continueCount)
    {
        // The balance is not checked here; GameReset shows the consecutive button only when hearts
        // cover five draws, and the single button only when they cover one.
        RemoveHeart(continueCount);
        
        // The dialog is created here but opened only by showGetPluralPrizeDialog, so that method
        // has to run after this one.
        getPluralPrizeDialog = SE9UIManager.CreateWindow<LSFortuneTellingPluralGetPrizeDialog> ();
        // 占い結果リストを格納する配列
        List<FortuneTellingResult> results = new List<FortuneTellingResult>();
        // リストに入っているアイテム情報を格納する配列
        List<GachaItem> resultGachaItem = new List<GachaItem>();
        // Each pass draws one result and fully applies it (grant, history, log) before the next
        // draw, and results[i] and resultGachaItem[i] stay aligned by index.
        for (int i = 0; i < continueCount; i++)
        {
            //占い結果
            results.Add(fortuneTelling.DoFortuneTelling ());
            // 占いで当たったアイテムの情報
            resultGachaItem.Add(results[i].gachaInfo);
            IncrementItem(results[i], resultGachaItem[i]);        // アイテムをゲット
            AddHistory(results[i]);                        // 自分の占い結果履歴に追加する
            // AddLog has cases only for Item, Coin and Marble, so a RabbitCoin prize is granted
            // here but produces no log call.
            AddLog(resultGachaItem[i]);
        }
        // The save is deferred by one frame and is scheduled after the loop, so it runs once for
        // the whole batch of grants.
        SE9UnityTools.CallAfterFrames(1, LSGameManager.Instance.SavePlayerData, this);

        // The dialog receives every result in draw order.
        getPluralPrizeDialog.SetDialog (results);
        // When the prize dialog closes, the room is reset for another reading and the number of
        // draws is passed to PlayerActivities.Uranai.
        getPluralPrizeDialog.OnClose = () => {
            GameReset ();
            LSGameManager.GameContext.Street.PlayerActivities.Uranai(continueCount);
        };
    }

    //自分の占い結果に履歴を保存しておく
    public void AddHistory(FortuneTellingResult result)
    {
        // 自分の占い結果履歴に追加する
        StreetContext streetContext = LSGameManager.GameContext.Street;
        // Only the GachaItem is kept, not the full result, and each draw appends one entry,
        // including repeats of the same prize.
        streetContext.PlayerUranaiHistories.Add(result.gachaInfo);
    }

    //連打用の確認ウィンドウ表示
    public void showGetPluralPrizeDialog()
    {
        // Shows whatever getPluralPrizeDialog refers to at that moment, and only
        // DoFortuneTellingContinue assigns it; sound se22 plays along with it.
        SE9UIManager.ShowWindow (getPluralPrizeDialog);
        SoundManager.Instance.PlaySe (SoundManager.SeType.se22);
    }

    //占い結果ごとのログを取る
    private void AddLog(GachaItem resultGachaInfo) {
        // Item, Coin and Marble each read their matching nullable field through .Value, so that
        // field must be set for its type; any other item type passes through the switch without a
        // log call.
        switch (resultGachaInfo.ItemType)
        {
        case gacha_items_item_type.Item:
            APISingletonModel<LogActionAPI>.Instance.LogFortuneTellingGachaExecutedAndGetItem((items_id)resultGachaInfo.ItemId.Value, resultGachaInfo.Count);
            break;
        case gacha_items_item_type.Coin:
            APISingletonModel<LogActionAPI>.Instance.LogFortuneTellingGachaExecutedAndGetCoin((int)resultGachaInfo.Coin.Value);
            break;
        case gacha_items_item_type.Marble:
            APISingletonModel<LogActionAPI>.Instance.LogFortuneTellingGachaExecutedAndGetMarble((int)resultGachaInfo.Marble.Value);
            break;
        };
    }
    //占い結果ごとにアイテムをプレイヤーまたはストリートに追加する
    private void IncrementItem(FortuneTellingResult result, GachaItem resultGachaInfo) {
        // The switch reads the type from result.gachaInfo but takes amounts from resultGachaInfo;
        // both callers pass result.gachaInfo as the second argument, so the two are the same
        // object. Item and RabbitCoin both go into the street's PlayerItems by item id and count,
        // while Coin and Marble go to the player, each with its own source tag.
        switch (result.gachaInfo.ItemType)
        {
        case gacha_items_item_type.Item:
            LSGameManager.GameContext.Street.PlayerItems.IncrementItem( resultGachaInfo.ItemId.Value, resultGachaInfo.Count );
            break;
        case gacha_items_item_type.Coin:
            LSGameManager.GameContext.Player.AddCoin( resultGachaInfo.Coin.Value, "FORTUNE_TELLING" );
            break;
        case gacha_items_item_type.Marble:
            LSGameManager.GameContext.Player.AddMarble( resultGachaInfo.Marble.Value, PaymentPlaceCode.FORTUNE );
            break;
        case gacha_items_item_type.RabbitCoin:
            LSGameManager.GameContext.Street.PlayerItems.IncrementItem( resultGachaInfo.ItemId.Value, resultGachaInfo.Count );
            break;
        }

    }

    /// <summary>
    /// 占いを実行。
    /// </summary>
    public void DoFortuneTelling()
    {
        // A single reading costs exactly one RequiredHeartForGacha.
        RemoveHeart(1);
        
        FortuneTellingResult result = fortuneTelling.DoFortuneTelling();
        
        GachaItem resultGachaInfo = result.gachaInfo;
        // The prize is granted and stored in history before the dialog is built, so the reward is
        // already applied by the time the player sees it.
        IncrementItem(result, resultGachaInfo);
        AddHistory(result);                        // 自分の占い結果履歴に追加する
        
        // Created here and shown later by showGetPrizeDialog. The switch picks the layout that
        // matches the prize type, and a type outside the four cases gets no SetPrizeGetPanel call.
        getPrizeDialog = SE9UIManager.CreateWindow<LSFortuneTellingGetPrizeDialog>();
        switch(result.gachaInfo.ItemType)
        {
        case gacha_items_item_type.Item:
            getPrizeDialog.SetPrizeGetPanelWithItem(result);
            break;
        case gacha_items_item_type.Coin:
            getPrizeDialog.SetPrizeGetPanelWithCoin(result);
            break;
        case gacha_items_item_type.Marble:
            getPrizeDialog.SetPrizeGetPanelWithMarble(result);
            break;
        case gacha_items_item_type.RabbitCoin:
            getPrizeDialog.SetPrizeGetPanelWithRabbitCoin(result);
            break;
        }

        // The same one-frame deferred save as the consecutive path; the log call below still runs
        // in the same frame as the grant.
        SE9UnityTools.CallAfterFrames(1, LSGameManager.Instance.SavePlayerData, this);
        
        //ログを取る
        AddLog(resultGachaInfo);
        
        // Closing the dialog resets the room and passes one draw to PlayerActivities.Uranai.
        getPrizeDialog.OnClose = () => {
            GameReset();
            LSGameManager.GameContext.Street.PlayerActivities.Uranai(1);
        };
    }

    //占い結果ウィンドウ表示
    public void showGetPrizeDialog()
    {
        // DoFortuneTelling must have run first, because getPrizeDialog is assigned only there.
        SE9UIManager.ShowWindow (getPrizeDialog);
        SoundManager.Instance.PlaySe (SoundManager.SeType.se22);
    }
        
    // ゲームの初期状態にするメソッド
    public void GameReset()
    {
        // Returns without changing anything unless this panel is shown; Close calls this before
        // base.Close, so the check still passes at that point.
        if (!SE9UIManager.WindowIsShown<LSFortuneTellingRoomPanel>() ) {
            return;
        }
        
        // ピカピカをすべて非表示
        foreach (SsSprite i in pikapikaAnimations)
        {
            i.gameObject.SetActive(false);
        }
        
        // カードの位置や回転などを初期化
        foreach (FortuneCardController i in cardControllers)
        {
            // Each card is hidden, gets SetCardFace(true) and ResetCardTurn, becomes tappable
            // again, and moves back to cardFirstPosition (0, 500, -1) with zero rotation.
            i.gameObject.SetActive(false);
            i.SetCardFace(true);
            i.ResetCardTurn();
            i.collider.enabled = true;
            i.transform.localPosition = cardFirstPosition;
            i.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }    
        
        // There are three tiers by heart count. With RequiredHeartForGacha = 10: 50 or more hearts
        // shows the single and consecutive buttons, 10 to 49 shows only the single button, and
        // under 10 hides both and shows the back button instead. repositionNow is raised only in
        // the first two tiers.
        int currentHeart = (int)LSGameManager.GameContext.Player.Heart;
        // ハートが５回分以上ある時は、連打ボタンも表示する
        if (currentHeart >= LSGameManager.GameContext.BalanceSettings.RequiredHeartForGacha * 5) {
            Debug.Log("5renzoku");
            // アクティブ状態を切り替える
            fortuneTellingButton.SetActive(true);
            SetPluralButton(true);
            grid.repositionNow = true;
            listButton.SetActive(true);
            fortuneTellingButton.SetActive(true);
            fortuneTellingPluralButton.SetActive(true);
            backButton.SetActive(false);
        } else if (currentHeart >= LSGameManager.GameContext.BalanceSettings.RequiredHeartForGacha) {
            Debug.Log("nomal");
            SetPluralButton(false);
            grid.repositionNow = true;
            listButton.SetActive(true);
            fortuneTellingButton.SetActive(true);
            fortuneTellingPluralButton.SetActive(false);
            backButton.SetActive(false);
        } else {
            Debug.Log("else");
            // ハートが足りないと占えない そのため戻るボタンを表示する
            SetPluralButton(false);
            grid.repositionNow = false;
            listButton.SetActive(false);
            fortuneTellingButton.SetActive(false);
            fortuneTellingPluralButton.SetActive(false);
            backButton.SetActive(true);
        }
        // In every tier the close button comes back, which undoes DisableCardColliders, the
        // consecutive flag is cleared, and the heart label is refreshed.
        closeButton.SetActive(true);
        isConsecutive = false;
        SetHeartNumbers();
    }

    // 連打ボタンの表示を切り替えるメソッド
    private void SetPluralButton(bool active)
    {
        // fortuneTellingPluralButton is already a GameObject, so .gameObject refers to that same
        // object.
        fortuneTellingPluralButton.gameObject.SetActive(active);
    }

    // 占い実行中はカードをタップできないように、ここでコライダーを無効に
    public void DisableCardColliders()
    {
        // Cards stay untappable only until the next GameReset, which re-enables every collider.
        foreach (FortuneCardController i in cardControllers)
        {
            i.collider.enabled = false;
        }
    
        // 占い中に「とじる」ボタンは非表示に
        closeButton.SetActive(false);
    }

    //ハート数を表示するメソッド
    void SetHeartNumbers()
    {
        //ハート表示
        int currentHeart = (int)LSGameManager.GameContext.Player.Heart;
        // The localized FortuneTelling_Ko text serves as the format string, with the current heart
        // count as argument {0}.
        heartLabel.text = string.Format( Localization.instance.Get("FortuneTelling_Ko"), currentHeart );
    }

    //閉じるボタン
    public override void Close ()
    {
        // リスナー登録の削除
        LSGameManager.GameContext.Player.OnHeartChanged -= SetHeartNumbers;
        //ここでカードを表にして閉じる
        GameReset ();
        // The room is reset before base.Close so that GameReset's shown-window check still passes.
        base.Close ();
    }

    #region IBM EventHandler
    /// <summary>
    /// [占ってもらう ボタン]のイベント処理。
    /// </summary>
    void OnFortuneTellingButtonClick()
    {
        //占ってもらうボタンを非表示に
        fortuneTellingButton.SetActive(false);
        //リストを見るボタンを非表示に
        listButton.SetActive(false);
        // Hiding all three start buttons means no second reading can be started from them while
        // the cards are out; the loop below then shows every card and enables its SpringPosition.
        fortuneTellingPluralButton.SetActive(false);
        //すべてのカードを表示
        foreach (SpringPosition card in cards)
        {
            //カードを表示
            card.gameObject.SetActive(true);
            //SpringPositionを有効化
            card.enabled = true;
        }
        SoundManager.Instance.PlaySe (SoundManager.SeType.se39);
    }
    
    //連打ボタン
    public void OnConsecutiveButtonClick()
    {
        isConsecutive = true;
        // Raising isConsecutive is the only thing that differs from the single start; GameReset
        // clears the flag again.
        OnFortuneTellingButtonClick ();
    }
    
    //戻るボタン
    void OnBackButtonClick()
    {
        Close();
    }
    
    //リストを見るボタン
    void OnListButtonClick()
    {
        LSPanelGachaPrizes panel = SE9UIManager.CreateWindow<LSPanelGachaPrizes>();
        // 閉じるのは自分を呼び出した先のパネルでやる
        SE9UIManager.ShowWindow(panel, false);
    }
    #endregion
    /// <summary>
    /// Unsubscribes only when the game context and its player are still non-null at destroy time.
    /// </summary>
    protected override void OnDestroy() {
        TallaZa.Data.GameContext gameContext = LSGameManager.GameContext;
        if(gameContext != null && gameContext.Player != null) {
            gameContext.Player.OnHeartChanged -= SetHeartNumbers;
        }
    }
}
