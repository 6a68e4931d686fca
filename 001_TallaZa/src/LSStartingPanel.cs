/*
 * Drives the start screen shown before play. Prepare must run first: it loads the ranking,
 * messages and optional notices, picks the background and marks the data ready, and any load error
 * is stored rather than thrown. OnShow then fills the labels, badges and ranking list, and chains
 * invitation rewards, account mapping and OnShowEndProcess. That process shows a fixed series of
 * dialogs one after another and waits for each to close. The shared doingAction flag blocks button
 * handlers and Close while any of this work or a dialog started by a tap is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using EVVEVEX.Promise;
using TallaZa.Data;

public class LSStartingPanel : LSBasePanel
{
	/// <summary>
	/// This reference size of the wide background is used by SetBackgroundTexture to pick between
	/// the two texture sizes.
	/// </summary>
	private const int LARGER_BACKGROUND_WIDTH = 1136;
	private const int LARGER_BACKGROUND_HEIGHT = 640;
	public Transform topLeft;
	public Transform bottomRight;
	public UITexture backGroundTexture;
	public BackGroundTextures backGroundPaths;
	public LSUILabel messageCountText;
    public LSUILabel newsBadgeCountText;
    public LSUILabel incomeLabel;
    public LSUILabel residentLabel;
    public GameObject newsArea;
    public BoxCollider noticeCollider;

	/// <summary>
	/// Set true only in the final Then of Prepare, checked by OnShow, and cleared by Close, so each
	/// showing needs its own Prepare call.
	/// </summary>
	private bool dataPrepared;
    // バックグラウンドで取得に失敗したときにメッセージダイアログを表示するために使う。
    private object errorWhileLoading = null;

    /// <summary>
    /// Both lists are filled by LoadRanking and read by ShowRankingList; while either is null, only
    /// the trailing fixed entries appear.
    /// </summary>
    private List<GetRankingContainer> sortedRanking;
    private List<LSFriend> ldgFriends;

	/// <summary>
	/// Reset to false on each OnShow, so only the first Save call per showing actually saves.
	/// </summary>
	private bool isSave = false;
    /// <summary>
    /// Holds dialogs requested through AddDialogMessageToQueue, which OnShowEndProcess shows one at
    /// a time in the order they were enqueued.
    /// </summary>
    private Queue<DialogMessageItem> dialogMessageQueue;
    private LSNoticeDialogSequence noticeSeq;
    /// <summary>
    /// While true, taps and Close are ignored; OnShow sets it and only the end of OnShowEndProcess
    /// clears it.
    /// </summary>
    private bool doingAction;

    /// <summary>
    /// These prefab names are loaded into the ranking list view: the first for friend rows, the
    /// second for the final row.
    /// </summary>
    string FRIEND_LIST_VIEW_ITEM_NAME = "LSRankingListViewItem";
    string INVITE_LIST_VIEW_ITEM_NAME = "LSRankingListViewItem_Last";
    private struct DialogMessageItem
    {
        public string title;
        public string message;
        public Action onClose;
    }
	
	public enum OpenPanelType
	{
		Gacha,
		House,
		Shop,
		Deco,
		Marble,
		Coin,
		Loft,
		Forest,
		Craft,
		FortuneTelling
	}
	
	/// <summary>
	/// Returning false asks the UI manager not to keep more than one starting panel.
	/// </summary>
	public override bool AllowsDuplicates
	{
		get { return false; }
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		// This subscription keeps the message badge current and is removed in OnDestroy.
		SE9Singleton<LSMessageController>.Instance.OnMessagesChanged += this.MessageChanged;
        this.dialogMessageQueue = new Queue<DialogMessageItem>();
	}
    public IPromise Prepare(bool showNotices)
    {
        List<IPromise> promises;
        this.errorWhileLoading = null;
        // Both loads start at once and run side by side.
        promises = new List<IPromise>()
        {
            this.LoadRanking(true),
            this.LoadMessages(),
        };

        // 差し替えを告知されているお知らせの画像のプリロードも待つ
        if (showNotices)
        {
            this.noticeSeq = new LSNoticeDialogSequence(LSGameManager.GameContext);
            this.noticeSeq.Load(ignoreDisplayLimitSettings: false, ignoreNextShownDateTime: false);
            // 「次のお知らせ表示可能日時」を表示する。
            this.noticeSeq.EnableNextShownDateTimeLabel = true;
            // The preload is awaited only for the first notice, and only when at least one notice
            // exists.
            if (this.noticeSeq.NoticeCount > 0)
            {
                promises.Add(Promise.WaitUntil(() => this.noticeSeq.IsNthNoticeLoaded(0)));
            }
        }

        // This branch only records the failure; any Exception is also sent to the error report.
        Promise
            .All(promises.ToArray())
            .Catch(error => {
                this.errorWhileLoading = error;
                if (error is Exception)
                {
                    LSErrorReport.OnUnexpectedException((Exception)error, LSErrorReportType.StartingPanel);
                }
            });

        SetBackgroundTexture();
		
		// The entry login bonus is created here, before ProcessLoginBonus later reads the
		// receivable bonuses.
		LSGameManager.GameContext.Street.PlayerLoginBonuses.MakeEntryLoginBonus();

        // The returned promise waits for every load to settle, and a failure reaches the player
        // later through errorWhileLoading and OnShowEndProcess rather than through this promise.
        return Promise.ResolveWhenAllSettled(promises.ToArray())
            .Then(() => {
            
                LSMessageController controller = SE9Singleton<LSMessageController>.Instance;
                // Invalid messages are pruned only when a message list has been loaded.
                if (controller.Messages != null)
                {
                    SE9Singleton<LSMessageController>.Instance.RemoveInvalidMessages (LSGameManager.GameContext);
                }

                LSGameManager.Instance.AppRatingSetup();

		        dataPrepared = true;
            });
    }

	
	protected override IEnumerator OnShow()
	{
        // Showing without Prepare logs an error and ends the coroutine, so the panel content is
        // never set up.
        if (!this.dataPrepared)
        {
            SE9Logger.LogError("please call Prepare() before Show LSStartingPanel.");
            yield break;
        }

        // This blocks taps until OnShowEndProcess has shown all its dialogs.
        this.doingAction = true;

		this.isSave = false;
        this.noticeCollider.enabled = true;
        this.relationalWindows.Clear();

		SettingsPanel();
		ShowMessageCountBadge();
        ShowNewsCountBadge();
        ShowRankingList();

		// Only after the base show finishes do the invitation rewards, account mapping and end
		// process run, in that order through callbacks.
		yield return StartCoroutine(base.OnShow());
        this.AddWaitReceiveReward(() => {
            SE9Singleton<LSHSPManager>.Instance.RequestMappingToLineAccount(() => {
                this.StartCoroutine(this.OnShowEndProcess());
            });
        });

        // The news area is shown only when the player's language is Japanese.
        if (LSGameManager.GameContext.Player.Language.Code != LSUserLanguageCode.ja)
        {
            this.newsArea.SetActive(false);
        }
        else
        {
            this.newsArea.SetActive(true);
        }

        // This local save runs right after the chain above is started, without waiting for its
        // dialogs.
        LSGameManager.Instance.SavePlayerData();
	}

    /// <summary>
    /// Clears the action lock and any queued dialogs; the queue itself is created in Awake.
    /// </summary>
    public override void Reset()
    {
        this.doingAction = false;
        base.Reset();
        this.dialogMessageQueue.Clear();
    }

    #region OnShow

    /// <summary>
    /// 受け取りが必要な招待報酬があれば全て受け取り、プレイヤーの報酬受け取り済み招待イベント一覧に追加する。
    /// </summary>
    private void AddWaitReceiveReward(Action onFinish = null)
    {
        // CreateAddItem runs before pending rewards are fetched, so the list reflects it.
        StreetContext context = LSGameManager.GameContext.Street;
        context.PlayerTotalSentInvitationReceivedRewards.CreateAddItem();
        List<InvitationEvent> waiteReceivedReward = LSGameManager.GameContext.Street.PlayerTotalSentInvitationReceivedRewards.GetWaitReceiveReward();
        if(waiteReceivedReward!=null){
            foreach(var data in waiteReceivedReward)
            {
                // Each pending event is recorded as rewarded and gets its own dialog; the dialogs
                // are not awaited, and onFinish runs as soon as they are opened.
                context.PlayerTotalSentInvitations.AddReward(data.Id);
                LSDialogInviteFriendReward rewardDialog = SE9UIManager.CreateWindow<LSDialogInviteFriendReward>(string.Empty);
                rewardDialog.SetUp(data.Id);
                SE9UIManager.ShowWindow(rewardDialog);
            }
        }
        if (onFinish != null)
        {
            onFinish();
        }
    }

    /// <summary>
    /// OnShow 後に呼び出す処理
    /// </summary>
    private IEnumerator OnShowEndProcess()
    {
        // Each step below waits for its window to close before the next starts, so the dialogs
        // never overlap.
        OtherStatus otherStatusItem = LSGameManager.GameContext.Street.OtherStatus;

        // ランキング画面が初めて開かれた時の簡単なプレイヤー名変更ダイアログの処理
        if (!otherStatusItem.RankingWasAlreadyOpened)
        {
            yield return this.WaitForWindowClosed(LSDialogNoticeFriendNicknameAtFirst.ShowDialog(null));
            // The flag is set only after the dialog closes, so the dialog reappears on a later
            // showing if it was never dismissed.
            otherStatusItem.RankingWasAlreadyOpened = true;
        }

        // The review reward is presented only when ReceivedReviewReward equals 1.
        if (LSGameManager.GameContext.Player.ReceivedReviewReward == 1) { 
            yield return this.WaitForWindowClosed(LSGameManager.Instance.PresentReward());
        }

        // バックグラウンドでの取得エラー
        if (this.errorWhileLoading != null)
        {
            string errorMessage;
            // The message is chosen by the error's runtime type, and anything not matched falls
            // back to the unknown-error text.
            if (this.errorWhileLoading is LSAPIResponse)
            {
                errorMessage = ((LSAPIResponse)this.errorWhileLoading).GetErrorMessageToShow();
            }
            else if (this.errorWhileLoading is LSMessageController.LoadingResult)
            {
                errorMessage = ((LSMessageController.LoadingResult)this.errorWhileLoading).GetErrorMessageToShow();
            }
            else if (this.errorWhileLoading is HSPResult || this.errorWhileLoading is string)
            {
                errorMessage = Localization.instance.Get("CommonErrorDialogMessage");
            }
            else
            {
                errorMessage = Localization.instance.Get("Error_UnknownMessage");
            }

            // Passing the error switches the dialog to its help form with the error text and stack
            // trace.
            yield return this.WaitForWindowClosed(
                LSStartingPanel.ShowDialogMessage(
                    Localization.instance.Get("CommonErrorDialogTitle"),
                    errorMessage,
                    error: this.errorWhileLoading)
            );
        }

        // ログインボーナス
        yield return this.StartCoroutine(this.ProcessLoginBonus());

        //招待大成功ダイアログ表示
        if (LSDialogInviteSpecialReward.ExistsInviteSuccessSpecialReward())
        {
            LSDialogInviteSpecialReward specialDialog = SE9UIManager.CreateWindow<LSDialogInviteSpecialReward>(string.Empty);
            SE9UIManager.ShowWindow(specialDialog);
        }

        // This polls every frame until no special reward dialog is shown, including one opened
        // elsewhere.
        while (SE9UIManager.WindowIsShown<LSDialogInviteSpecialReward>()) {
            yield return null;
        }

        // 剥奪予告の通知
        this.ProcessConfiscations();

        // Confiscation messages queued just above are shown here, after any messages queued
        // earlier.
        while (this.dialogMessageQueue.Count > 0)
        {
            DialogMessageItem dialogMessage = this.dialogMessageQueue.Dequeue();
            yield return this.WaitForWindowClosed(
                LSStartingPanel.ShowDialogMessage(dialogMessage.title, dialogMessage.message, dialogMessage.onClose)
            );
        }

        // The notice sequence comes last and is skipped when Prepare ran without notices or the
        // sequence was cancelled.
        if (this.noticeSeq != null)
        {
            this.noticeSeq.Show();
            yield return this.WaitForWindowClosed(this.noticeSeq.maskPanel);
        }

        // Only here does the startup lock end, so taps stay blocked through every dialog above.
        this.doingAction = false;
    }

    private void ProcessConfiscations()
    {
        IEnumerable<PlayerConfiscation> confiscations = LSGameManager.GameContext.Street.PlayerConfiscations.GetWaitingForConfirmation();

        foreach (PlayerConfiscation confiscation in confiscations)
        {
            // A per-iteration copy makes sure each closure marks its own confiscation as
            // confirmed.
            PlayerConfiscation capturedPlayerConfiscation = confiscation;
            LSStartingPanel.AddDialogMessageToQueue(string.Empty, confiscation.DoneMessage, onClose: () => {
                capturedPlayerConfiscation.MarkAsPlayerConfirmed();
            });
        }
    }

    private IEnumerator ProcessLoginBonus()
    {
        StreetContext street = LSGameManager.GameContext.Street;
        PlayerLoginBonusSet playerBonuses = street.PlayerLoginBonuses;

        // 受け取り可能ログインボーナスの確認モーダルを表示する。
        // -------------------------------------------------
        IEnumerable<PlayerLoginBonus> receivableBonuses = playerBonuses.GetReceivableBonuses();
        // With nothing receivable, the series dialog below is skipped too.
        if (!receivableBonuses.Any())
        {
            yield break;  // 受け取り可能ログインボーナスはない。
        }

        // One confirmation dialog is shown per bonus, each waiting for the previous one to close.
        foreach (PlayerLoginBonus receivableLoginBonus in receivableBonuses)
        {
            LSLoginBonusConfirmOverlap confirmDialog = LSLoginBonusConfirmOverlap.Create(receivableLoginBonus);
            confirmDialog.Show();
            yield return this.WaitForWindowClosed(confirmDialog);
        }

        // 「すべてのボーナスを表示」ダイアログ
        // -------------------------------------------------
        // 未受け取りのログインボーナスがあり、かつアクティブなシリーズがある場合に表示する。

        LoginBonusSeries activeSeries = playerBonuses.GetActiveSeries();
        LSLoginBonusSeriesDialog activeSeriesDialog = null;

        // The series dialog needs both an active series and a remaining bonus in that series.
        if (activeSeries != null && playerBonuses.HasAnyUnreceivableBonusOfSeries(activeSeries))
        {
            activeSeriesDialog = LSLoginBonusSeriesDialog.Create(activeSeries);
            activeSeriesDialog.Show();
            yield return this.WaitForWindowClosed(activeSeriesDialog);
        }
    }

    /// <summary>
    /// 閉じたときにダイアログメッセージを表示しなければならない場合、キューに入れる。
    /// </summary>
    public static void AddDialogMessageToQueue(string title, string message, Action onClose = null)
    {
        // Messages go to the panel that is currently shown; with no shown panel, the message is
        // dropped after a log line.
        LSStartingPanel windowShown = SE9UIManager.GetShownWindow<LSStartingPanel>();

        if (windowShown == null)
        {
            Debug.Log("there are no LSStartingPanels.");
            return;
        }

        windowShown.dialogMessageQueue.Enqueue(new DialogMessageItem() {
            title = title, 
            message = message, 
            onClose = onClose
        });
    }

    /// <summary>
    /// The caller receives the window it can wait on through WaitForWindowClosed.
    /// </summary>
    private static LSConfirmDialog ShowDialogMessage(string title, string message, Action onClose = null, object error = null)
    {
        LSConfirmDialog messageDialog = SE9UIManager.CreateWindow<LSConfirmDialog>(string.Empty);
        messageDialog.SetTitle(title);
        messageDialog.SetMessage(message);
        messageDialog.SetDialogType(ConfirmDialogType.Simple);

        if (onClose != null)
        {
            messageDialog.OnClose += onClose;
        }

        // With an error, the Simple type set above is replaced by the help form.
        if (error != null)
        {
            string stackTrace = LSShowDialog.GetStackTrace();
            messageDialog.SetDialogType(ConfirmDialogType.HelpInfomation);
            messageDialog.SetError(error.ToString(), stackTrace);
        }

        messageDialog.Show(false);

        return messageDialog;
    }

	private void SettingsPanel()
	{
        // Both badges start hidden and are turned on only by ShowMessageCountBadge and
        // ShowNewsCountBadge.
        this.messageCountText.transform.parent.gameObject.SetActive(false);
        this.newsBadgeCountText.transform.parent.gameObject.SetActive(false);

		StreetContext sc = LSGameManager.GameContext.Street;
		
		int residentCount = sc.PlayerCharacters.Count;
		// The resident count is inserted into the localized format string.
		this.residentLabel.text = string.Format (Localization.instance.Get ("MinnaNoYaneura_Jyuunin"), residentCount);
		
		int allIncome = sc.PlayerBuildings.LastAbsenceIncome;
		this.incomeLabel.text = allIncome.ToString ();
		
	}
	
    /// <summary>
    /// メッセージの未読数を表示する
    /// </summary>
	public void ShowMessageCountBadge()
	{
		bool isActiveCountText = false;

		List<ILSMessage> messages = SE9Singleton<LSMessageController>.Instance.Messages;

		// The badge shows the total message count, and only for an authorized account with at
		// least one message; otherwise its parent object is hidden.
		if(HSPLine.IsAccountAuthorized() 
		   && messages != null
		   && 0 < messages.Count)
		{
			this.messageCountText.text = messages.Count.ToString();
			isActiveCountText = true;
		}

		this.messageCountText.transform.parent.gameObject.SetActive(isActiveCountText);
	}

    /// <summary>
    /// お知らせの未読数を表示する
    /// </summary>
    public void ShowNewsCountBadge()
    {
        bool isActiveCountText = false;

        NewsBadgeCount badgeCountEntity = LSGameManager.GameContext.NewsBadgeCounts.GetActiveEntity();

        if (badgeCountEntity != null)
        {
            StreetContext context = LSGameManager.GameContext.Street;
            // GetOrCreate gives the player's record for the active badge, and the count shows only
            // while it is unread.
            PlayerNewsBadgeCount playerNewsBadgeCount = context.PlayerNewsBadgeCounts.GetOrCreate(badgeCountEntity);

            if (playerNewsBadgeCount != null && !playerNewsBadgeCount.IsRead)
            {
                this.newsBadgeCountText.text = badgeCountEntity.Count.ToString();
                isActiveCountText = true;
            }
        }

        this.newsBadgeCountText.transform.parent.gameObject.SetActive(isActiveCountText);

    }
	
	private void SetBackgroundTexture ()
	{

		// Scales the 1136×640 background to the screen height. With a 1080-pixel-high screen the
		// ratio is 1080/640 ≈ 1.69, so the width is about 1917; if that fits within Screen.width,
		// the wide texture is used.
		float ratio = (float)Screen.height / (float)LARGER_BACKGROUND_HEIGHT;
		float width = LARGER_BACKGROUND_WIDTH * ratio;

		string backgroundPath;
		
		// The wide texture size is used when the scaled width fits within the screen width, and
		// the narrower one otherwise.
		if (width <= Screen.width) {
			
			backgroundPath	= LSTextureTools.CurrentLangTexturePath(this.backGroundPaths,	LSTextureTools.CurrentSize.Iphone5);
		} else {
			
			backgroundPath	= LSTextureTools.CurrentLangTexturePath(this.backGroundPaths,	LSTextureTools.CurrentSize.Iphone4);
		}

		// The texture loaded here is unloaded again in Close.
		this.backGroundTexture.mainTexture 	= Resources.Load(backgroundPath, typeof(Texture2D)) as Texture2D;
		LSTextureTools.MakePixelPerfectChromaPackTexture(this.backGroundTexture);
		
	}
	
    /// <summary>
    /// SNSランキングリスト作成
    /// </summary>
	private void ShowRankingList()
	{
		LSRankingListView listView = SE9UIManager.CreateListView<LSRankingListView>();
        listView.LoadListViewItem(this.FRIEND_LIST_VIEW_ITEM_NAME);

		if (this.sortedRanking != null && this.ldgFriends != null) {
			
			for (int i = 0; i < this.sortedRanking.Count; i++) {

				// Entries whose player_id is -1 or 2 are skipped, and skipped entries still use up
				// a rank number: if index 0 is skipped, the next row shows rank 2.
				if (this.sortedRanking[i].player_id == -1 || this.sortedRanking[i].player_id == 2) {
					continue;
				}

				Hashtable conditions = new Hashtable();
				conditions.Add ("RANK", (i + 1));
				conditions.Add ("SCORE", this.sortedRanking[i].score);

                LSFriendProfile lineData;
                LSFriend friendData;

				// The current player's row uses profile data from LSMyProfileController instead of
				// the friend list.
				if (this.sortedRanking[i].player_id == LSGameManager.GameContext.Player.Id) {

					lineData	= SE9Singleton<LSMyProfileController>.Instance.MyGeneratedLineFriendContainer;
					friendData 	= SE9Singleton<LSMyProfileController>.Instance.MyGeneratedFriendData;

				} else {
					
					friendData = this.ldgFriends.Find(val => val.playerId == this.sortedRanking[i].player_id);
					
					// Ranking entries with no matching friend are left out.
					if (friendData == null) {
						continue;
					}

					lineData = friendData.LineProfile;
				}
				
				conditions.Add("LINE_DATA", lineData);
				conditions.Add("FRIEND_PLAYER_DATA", friendData);
                listView.AddItem(conditions);
			}
		}        

        Hashtable conditions2 = new Hashtable();
        // After the ranked rows, one fixed row with id 2 and score 0 is always added.
        LSFriend friendData2 = new LSFriend(string.Empty, 2);

        conditions2.Add("SCORE", 0);
        conditions2.Add("FRIEND_PLAYER_DATA", friendData2);
        listView.AddItem(conditions2);

        // Switching prefabs means the final empty-conditions row uses the second item type.
        listView.LoadListViewItem(this.INVITE_LIST_VIEW_ITEM_NAME);
        Hashtable conditions3 = new Hashtable();        
        listView.AddItem(conditions3);

		// The list view is stored as the relational view and shown with this panel's corners.
		listView.ParentWindow = this;
        this.relationalListView = listView;
        this.ShowRankingListView(listView);
	}
	
    /// <summary>
    /// SNSランキングリスト作成
    /// </summary>
	private void ShowRankingListView(LSRankingListView listView)
	{
		listView.TopLeft    = topLeft;
		listView.BottomRight= bottomRight;

        this.ShowRelational();
	}

    public void ButtonInvite_Tap(GameObject sender = null)
    {
        // The lock is cleared in the dialog callback whether or not the invite succeeded.
        if (this.doingAction) return;
        this.doingAction = true;

        var loadingAnim = LoadingAnimationManager.Instance.ShowWaitingAnimation();
        LSFriendInviteDialog
            .Open((succeeded, dialog) => {
                loadingAnim.Dismiss();
                this.doingAction = false;
            });
    }

    /// <summary>
    /// メッセージ一覧ダイアログを表示する
    /// </summary>
    private void ButtonMessage_Tap(GameObject sender)
    {
        // This handler checks the lock but does not set it, and the message dialog opens only for
        // a non-guest login; closing that dialog clears the lock.
        if (this.doingAction) return;

        LSHSPManager hspManager = SE9Singleton<LSHSPManager>.Instance;
        hspManager.RequestMappingToLineAccount();
        if (!hspManager.LoggedInAsGuest)
        {
            LSMessageDialog messageDialog = SE9UIManager.CreateWindow<LSMessageDialog>(string.Empty);
            messageDialog.ParentWindow = this;
            messageDialog.OnClose += () => {
                this.doingAction = false;
            };
            SE9UIManager.ShowWindow(messageDialog);
        }
    }

    /// <summary>
    /// お知らせ画面を表示する
    /// </summary>
    private void ButtonNotice_Tap(GameObject sender)
    {
        if (this.doingAction) return;
        this.doingAction = true;

        LGLANUnityBehavior script = FindObjectOfType<LGLANUnityBehavior>();
        // When no board behaviour exists, nothing is shown and the badge stays as it is.
        if (script != null)
        {
            script.showBoard("notice");
            NewsBadgeCount badgeCountEntity = LSGameManager.GameContext.NewsBadgeCounts.GetActiveEntity();
            if (badgeCountEntity != null)
            {
                StreetContext context = LSGameManager.GameContext.Street;
                PlayerNewsBadgeCount playerNewsBadgeCount = context.PlayerNewsBadgeCounts.GetOrCreate(badgeCountEntity);
                // Marking the record read makes ShowNewsCountBadge hide the badge on later
                // showings, and the badge is also hidden right away.
                if (playerNewsBadgeCount != null) {
                    // 既読とする。
                    playerNewsBadgeCount.IsRead = true;
                    this.newsBadgeCountText.transform.parent.gameObject.SetActive(false);
                }
            }
        }

        // The lock is released in the same call, so it only guards this synchronous handler.
        this.doingAction = false;
    }

    /// <summary>
    /// 設定画面へ遷移する
    /// </summary>
    private void ButtonSettings_Tap(GameObject sender)
    {
        // The lock stays set until the settings dialog closes.
        if (this.doingAction) return;
        this.doingAction = true;

        LSAppSettingsDialog settingsDialog = SE9UIManager.CreateWindow<LSAppSettingsDialog>(string.Empty);
        settingsDialog.OnClose += () => {
            this.doingAction = false;
        };
        SE9UIManager.ShowWindow(settingsDialog);
    }
    
    private void ButtonStart_Tap(GameObject sender)
    {
        // Close applies the lock check, so tapping start during startup dialogs does nothing.
        this.Close();
    }

    /// <summary>
    /// 「おしらせ」ダイアログを見る操作がキャンセルされたとき。
    /// </summary>
    public void CancelNoticeSequence()
    {
        // Dropping the reference also makes OnShowEndProcess skip the notice step.
        if (this.noticeSeq != null)
        {
            this.noticeSeq.Cancel();
            this.noticeSeq = null;
        }
    }

    /// <inheritdoc />
    public override void Close()
    {
        // The lock is left set after closing, and Reset or the next OnShow clears it.
        if (this.doingAction) return;
        this.doingAction = true;

        LSGameManager.WasPlayButtonPushed = true;

        if (this.backGroundTexture != null)
        {
            Resources.UnloadAsset(this.backGroundTexture.mainTexture);
            this.backGroundTexture.mainTexture = null;
        }

        // Clearing this forces a new Prepare before the next show.
        this.dataPrepared = false;

        if (this.noticeSeq != null)
        {
            this.noticeSeq.Cancel();
            this.noticeSeq = null;
        }

        base.Close();
    }

    #endregion

    #region MessageChanged

	private void MessageChanged(LSMessageController.MessageChangedEventArgs ea)
	{
		// The badge is updated only while the panel is active in the hierarchy.
		if(this.gameObject != null && this.gameObject.activeInHierarchy){
			ShowMessageCountBadge();

        }
	}
	
    #endregion

    #region SaveData
	/// <summary>
	/// ランキング情報の取得
	/// </summary>
	private IPromise LoadRanking(bool refreshFriendsGameDataCache)
	{
		LSMyProfileController myProfileController = SE9Singleton<LSMyProfileController>.Instance;
		LSFriendManager friendManager = SE9Singleton<LSFriendManager>.Instance;
		LSRankingManager rankingManager = SE9Singleton<LSRankingManager>.Instance;
        // Prepare passes true, so the friend data is always force-refreshed there.
        LSFriendManager.CacheRefreshOptions friendCacheRefreshOptions = refreshFriendsGameDataCache ? LSFriendManager.CacheRefreshOptions.ForceRefresh : LSFriendManager.CacheRefreshOptions.Normal;

		// The steps run one after another: profile, then friends, then ranking, and a failure at
		// any step rejects the whole chain.
		return Promise
			.Empty
			.ThenCoroutine(() => myProfileController.Load(false), myProfileController)
			.ThenPromise(() => friendManager.LoadAllFromCacheOrServer(
                                    true,
                                    LSFriendManager.FriendFilterType.OnlyGamePlayers,
                                    friendCacheRefreshOptions
                                ))
            .Then(friends => this.ldgFriends = friends.ToList())
			.ThenPromise(() => rankingManager.GetRanking(false))
            .Then(sortedRanking => this.sortedRanking = sortedRanking.ToList())
            ;
	}

    /// <summary>
    /// メッセージの取得
    /// </summary>
    private IPromise LoadMessages()
    {
        // Without an authorized account there are no messages to load, so this resolves at once.
        if (!HSPLine.IsAccountAuthorized())
        {
            return Promise.Resolve();
        }

        IDeferred deferred = Promise.Defer();
        LSMessageController controller = SE9Singleton<LSMessageController>.Instance;
        controller.StartCoroutine(
            controller.LoadMessages(
                result => {
                    if (result.IsSucceeded)
                    {
                        deferred.Resolve();
                    }
                    else
                    {
                        // The LoadingResult itself is the rejection value, and OnShowEndProcess
                        // later turns it into a message through GetErrorMessageToShow.
                        deferred.Reject(result);
                    }
                }
            )
        );

        return deferred.Promise;
    }


	private void SaveClick()
	{

        if (this.doingAction) return;
        this.doingAction = true;

        // Save runs on LSGameManager, so it is not tied to this panel's GameObject staying active.
        LSGameManager.Instance.StartCoroutine(Save());
		
	}
	
    /// <summary>
    /// おしらせ を表示する。
    /// </summary>
    private void ShowNoticeClick()
    {
        if (this.doingAction) return;
        this.doingAction = true;

        this.StartCoroutine(this._ShowNoticeClick());
    }

    private IEnumerator _ShowNoticeClick()
    {
        if (this.noticeSeq != null)
        {
            this.noticeSeq.Cancel();
            this.noticeSeq = null;
        }
        // The notice collider stays disabled until a load succeeds or OnShow enables it again.
        this.noticeCollider.enabled = false;

        var loadingAnim = LoadingAnimationManager.Instance.ShowWaitingAnimation();

        this.noticeSeq = new LSNoticeDialogSequence(LSGameManager.GameContext);
        // Unlike Prepare, this load ignores the display limits and the next shown time, so the
        // notices open on demand.
        IPromise load = this.noticeSeq.Load(ignoreDisplayLimitSettings: true, ignoreNextShownDateTime: true);
        // ダイアログを見る操作がキャンセルできる間に少し時間が必要かもしれない。
        yield return new WaitForSeconds(0.5f);
        yield return this.StartCoroutine(load.Wait());

        // The notices are shown only when loading resolved; on failure the spinner simply closes.
        if (load.State == PromiseState.Resolved)
        {
            // 次のお知らせ表示可能日時の表示を非表示にして表示する。
            this.noticeSeq.EnableNextShownDateTimeLabel = false;
            this.noticeSeq.Show();
            this.noticeCollider.enabled = true;
        }
        loadingAnim.Dismiss();
        this.doingAction = false;
    }

	public IEnumerator Save()
	{
		var loadingAnim = LoadingAnimationManager.Instance.ShowLoadingAnimation(LoadingAnimationType.Save, LoadingAnimationOption.UseTips);
		// Two frames pass so the loading animation appears before the save work starts.
		yield return null;
		yield return null;
		
		
		// Both the local save and the server save happen only on the first call per showing, and a
		// server failure shows an error dialog with help info.
		if (!this.isSave) {

            LSGameManager.Instance.SavePlayerData();
			
			LSGameManager.GameContext
				.SaveToServer ()
				.Catch(error => {
                    LSShowDialog.DialogOptions options = new LSShowDialog.DialogOptions();
                    options.UseHelpButton = true;
                    options.Error = error.ToString();
                    LSShowDialog.ShowErrorDialogFromLocalizeKey ("CommonErrorDialogTitle", "CommonErrorDialogMessage", options);
				});
			
		} 

		this.isSave = true;

		// The animation stays at least half a second before it closes and the lock is released.
		yield return new WaitForSeconds(0.5F);

		loadingAnim.Dismiss();
        this.doingAction = false;
        
	}

    #endregion


	protected override void OnDestroy ()
	{
	
		base.OnDestroy();
		
		// The handler is unsubscribed only when the application is not quitting.
		if (!LSGameManager.applicationQuit) {
			
			SE9Singleton<LSMessageController>.Instance.OnMessagesChanged -= this.MessageChanged;
		}
	}
    #region ShowDialogWindowOnStartUtil

    private Coroutine WaitForWindowClosed(SE9UIWindow window)
    {
        return this.StartCoroutine(this._WaitForWindowClosed(window));
    }
    private IEnumerator _WaitForWindowClosed(SE9UIWindow window)
    {
        // This polls every frame until the window reports Closed, and a null window ends the wait
        // at once.
        while (window != null && window.State != UIWindowState.Closed)
        {
            yield return null;
        }
    }

    #endregion
}
