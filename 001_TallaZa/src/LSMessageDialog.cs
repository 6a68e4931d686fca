/*
 * Shows the player's message inbox. Showing starts an asynchronous chain: load the messages, drop
 * invalid ones, load the friends from cache or server, then create an LSMessageListView as
 * relationalListView and fill it. Each list item gets a prefab chosen by message type and the
 * profile of the friend found by member number or player id. A failure at either load closes the
 * dialog if it is still active and opens a confirm dialog with the error. While shown, the dialog
 * reacts to message removals from LSMessageController and keeps the empty label and the
 * receive-all and ads buttons current. Receive-all asks for confirmation, then receives every
 * message flagged CanReceiveWithOthers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TallaZa.Data;
using System.Linq;

public class LSMessageDialog : SE9UIDialog
{
    #region public defines

    public Transform topLeft;
    public Transform bottomRight;

    public LSUILabel noMessageLabel;
    public GameObject uiReceiveAll;
    public GameObject uiAdsAOS;
    public GameObject uiAllAdsAOS;
    public GameObject ButtonAll;
    /// <summary>
    /// Key of the message in each list item's settings. OnMessagesChanged finds the items to delete
    /// by comparing this entry with ==.
    /// </summary>
    public const string SETTINGS_KEY_MESSAGE_DATA = "MESSAGE_DATA";

    /// <summary>
    /// Prefab names chosen by GetMessagePrefabName. DEFAULT_LIST_VIEW_ITEM_NAME is also loaded as
    /// the list view's base item.
    /// </summary>
    private const string DEFAULT_LIST_VIEW_ITEM_NAME = "LSMessageListViewItem";
    private const string HARAPEKO_REWARD_LIST_VIEW_ITEM_NAME = "LSMessageHarapekoRewardListViewItem";
    private const string HARAPEKO_ASK_FOR_HELP_LIST_VIEW_ITEM_NAME = "LSMessageHarapekoAskForHelpListViewItem";
    #endregion

    protected override void Awake()
    {
        base.Awake();
        // Subscribes to the singleton, which outlives the dialog. OnDestroy removes the handler so
        // the singleton never calls a destroyed dialog.
        SE9Singleton<LSMessageController>.Instance.OnMessagesChanged += OnMessagesChanged;
    }

    protected override IEnumerator OnShow()
    {
        // Not awaited, so the dialog opens while the messages are still loading.
        StartCoroutine(this.ShowMessageList());
        yield return StartCoroutine(base.OnShow());
    }

    #region show message
    private IEnumerator ShowMessageList()
    {
        // Every status widget starts hidden until the load result decides what to show.
        noMessageLabel.gameObject.SetActive(false);
        uiReceiveAll.SetActive(false);
        uiAdsAOS.SetActive(false);
        uiAllAdsAOS.SetActive(false);
        ButtonAll.SetActive(false);
        LSMessageController messageController = SE9Singleton<LSMessageController>.Instance;
        // The coroutine runs on the controller, so it keeps going even if this dialog is
        // deactivated. That is why each callback checks activeInHierarchy before touching the UI.
        SE9Singleton<LSMessageController>.Instance.StartCoroutine(messageController.LoadMessages(
            (LSMessageController.LoadingResult messageResult) => {
            if(messageResult.IsSucceeded == false) {
                if(this.gameObject.activeInHierarchy) {
                    this.Close();
                }
                ShowErrorDialog(Localization.instance.Get("MessageBox_MessageSyutokuSippai"), messageResult.GetErrorMessageToShow(), messageResult);
            } else {
                //存在しなくなっているたネ遷移先がないメッセージを消す
                //user.messages.valid?で無効判定したやつを削除していく
                messageController.RemoveInvalidMessages(LSGameManager.GameContext);

                LSFriendManager friendManager = SE9Singleton<LSFriendManager>.Instance;
                friendManager.LoadAllFromCacheOrServer(true, LSFriendManager.FriendFilterType.OnlyGamePlayers,
                    LSFriendManager.CacheRefreshOptions.None)
                    .Callback(
                    (bool succeeded, IEnumerable<LSFriend> friends, object error) => {
                        if (!succeeded) {
                            if (this.gameObject.activeInHierarchy) {
                                this.Close();
                            }
                            Localization loc = Localization.instance;
                            ShowErrorDialog(
                                loc.Get("MessageBox_MessageSyutokuSippai"),
                                loc.Get("CommonErrorDialogMessage"),
                                error
                            );
                        } else if (this.gameObject.activeInHierarchy) {

                        // The list view is built only while the dialog is still active. A friend
                        // load that succeeds after the dialog closed does nothing.
                        LSMessageListView listView = SE9UIManager.CreateListView<LSMessageListView>();
                            listView.LoadListViewItem(DEFAULT_LIST_VIEW_ITEM_NAME);
                            listView.TopLeft = topLeft;
                            listView.BottomRight = bottomRight;
                            listView.ParentWindow = this;
                            this.relationalListView = listView;
                            ShowRelational();

                            StartCoroutine(UpdateMessagesUI());
                        }
                    });
            }
        },
        /*onSignInRequired:*/ false));

        // Returns after one frame. The results arrive later through the callbacks above.
        yield return null;
    }
    /// <summary>
    /// Rebuilds the list from a ToList snapshot, so changes to the controller's list during the
    /// loop do not affect the iteration. One frame passes between deleting the old items and adding
    /// the new ones.
    /// </summary>
    private IEnumerator UpdateMessagesUI()
    {
        var listView = this.relationalListView as LSMessageListView;
        if (listView == null) yield break;

        List<ILSMessage> messageList = SE9Singleton<LSMessageController>.Instance.Messages.ToList();
        this.relationalListView.DeleteAllItems();
        yield return null;
        this.UpdateUIReceiveAll();

        for(int index = 0; index < messageList.Count; ++index) {

            // 表示用データ生成.
            Hashtable itemData = new Hashtable();
            var message = messageList[index];
            LSFriend lineFriend = null;
            LSFriendManager friendManager = SE9Singleton<LSFriendManager>.Instance;
            // Member number is checked before player id. A message with neither, or with a friend
            // not in cache, gets a null profile under "LINE_DATA".
            if (message.HasHspMemberNo) {
                string hashedMid = message.GetHspMemberNo();
                lineFriend = friendManager.GetFromCache(hashedMid, true);
            } else if (message.HasPlayerId) {
                int playerId = message.GetPlayerId();
                lineFriend = friendManager.FindByPlayerIdFromCache(playerId, true);
            }
            var lineFriendProfile = lineFriend != null ? lineFriend.LineProfile : null;
            itemData.Add("LINE_DATA", lineFriendProfile);
            itemData.Add(SETTINGS_KEY_MESSAGE_DATA, message);

            // プレハブ名決定.
            var prefabName = GetMessagePrefabName(message);

            // リストビュー登録(初期化もここ).
            listView.AddItemWithSpecifiedPrefab(prefabName, itemData, true);

            // リストビューのドラッグ可能フラグ更新.
            listView.CheckCanDrag();
        }

        this.UpdateNoMessageLabel();// LISTVIEWの数が決まった値にならないと非表示にならないので、外側に表示.
    }

    /// <summary>
    /// Acts only while shown and after the list view exists. Added changes only log a warning, so a
    /// new message appears at the next show. Each removed message's item is deleted without
    /// relayout, then a single Reposition runs 0.01 seconds later.
    /// </summary>
    private void OnMessagesChanged(LSMessageController.MessageChangedEventArgs ea)
    {
        if (this.Shown && this.relationalListView != null) {
            switch (ea.Type) {
                case LSMessageController.MessageChangeType.Added:
                    Debug.LogWarning("currently not supported...");
                    break;
                case LSMessageController.MessageChangeType.Removed:
                    // 消す.
                    foreach (var message in ea.Targets) {
                        relationalListView.DeleteItem(x =>
                            x.Settings[SETTINGS_KEY_MESSAGE_DATA] == message,
                            /* layoutIfDeleted */ false);
                    }
                    // 位置再修正.
                    relationalListView.Invoke("Reposition", 0.01f);
                    break;
                default:
                    break;
            }

            this.UpdateNoMessageLabel();

            this.UpdateUIReceiveAll();
        }
    }

    #endregion

    #region Button Callback

    /// <summary>
    /// With at least one receivable message, a confirm dialog opens and OK calls ConfirmOk_Tap.
    /// Otherwise only an informational dialog is shown.
    /// </summary>
    private void AllMessageReceive_Tap(GameObject sender)
    {
        if (this.CanExecuteReceivingAll()) {
            LSShowDialog.ShowErrorDialog(
                Localization.instance.Get("MessageBox_MatometeMorau"),
                Localization.instance.Get("MessageBox_MatometeUketoru"),
                ConfirmOk_Tap, null);
        } else {
            LSShowDialog.ShowErrorDialog(
                Localization.instance.Get("MessageBox_MatometeMorau"),
                Localization.instance.Get("MessageBox_MessageArimasen"));
        }
    }
   
    

    /// <summary>
    /// In the editor, sno stays an empty string. If the member id query succeeds, the offerwall
    /// gets both values, otherwise only sno.
    /// </summary>
    private void OnAdsButtonClicked(GameObject sender)
    {
        var sno = string.Empty;
        SE9Singleton<LSHSPManager>.Instance.QueryMyMid(false, false)
            .Callback((bool succeeded, string mid, object error) =>
            {
                if (Application.isEditor == false)
                {
                    var HSP = HSPCore.GetInstance();
                    sno = HSP.GetMemberNo().ToString();
                }


                if (succeeded)
                {
                   LineAdsSdkNativeBridge.OpenOfferwall(mid, sno);
                }
                else
                {
                    LineAdsSdkNativeBridge.OpenOfferwall(sno);
                }
            });
    }
    #endregion

    /// <summary>
    /// Shows at most one button layout. Receivable messages with ads enabled (EnableLineAds == 1)
    /// show ButtonAll and uiAllAdsAOS only. Receivable messages alone show uiReceiveAll. Ads alone
    /// show uiAdsAOS. Neither hides all four.
    /// </summary>
    private void UpdateUIReceiveAll()
    {
        bool isDisplayAdsAND = false;
        isDisplayAdsAND = LSGameManager.GameContext.BalanceSettings.EnableLineAds == 1 ? true : false;
        bool canExecuteReceivingAll = this.CanExecuteReceivingAll();
        bool isCanExecuteReceveAndAND = canExecuteReceivingAll && isDisplayAdsAND ? true : false;
        if (isCanExecuteReceveAndAND)
        {
            canExecuteReceivingAll = false;
            isDisplayAdsAND = false;
        }
        this.uiReceiveAll.SetActive(canExecuteReceivingAll);
        this.uiAdsAOS.SetActive(isDisplayAdsAND);
        this.ButtonAll.SetActive(isCanExecuteReceveAndAND);
        this.uiAllAdsAOS.SetActive(isCanExecuteReceveAndAND);
    }

    /// <summary>
    /// A null message list counts as nothing to receive.
    /// </summary>
    private bool CanExecuteReceivingAll()
    {
        List<ILSMessage> messages = SE9Singleton<LSMessageController>.Instance.Messages;
        if (messages == null) {
            return false;
        }

        return messages.Any(x => x.CanReceiveWithOthers);
    }

    /// <summary>
    /// Button-callback signature, which forwards to the parameterless overload.
    /// </summary>
    private void ConfirmOk_Tap(GameObject sender)
    {
        this.ConfirmOk_Tap();
    }

    private void ConfirmOk_Tap()
    {
        List<ILSMessage> messages = SE9Singleton<LSMessageController>.Instance.Messages;
        if (messages == null) return;

        // The receivable messages are copied with ToArray before receiving, so the receive works
        // on a fixed set.
        SE9Singleton<LSMessageController>.Instance.ReceiveMssages(
            messages.Where(x => x.CanReceiveWithOthers).ToArray());

        this.UpdateNoMessageLabel();
        this.UpdateUIReceiveAll();
    }

    /// <summary>
    /// Runs after the base close, so the parent panel's unread badge reflects any messages received
    /// or removed.
    /// </summary>
    public override void Close()
    {
        base.Close();
        LSStartingPanel startingPanel = this.ParentWindow as LSStartingPanel;
        startingPanel.ShowMessageCountBadge();
    }

    #region helpers
    /// <summary>
    /// A null error becomes an empty error string. The current stack trace is attached either way.
    /// </summary>
    private void ShowErrorDialog(string title, string msg, object error = null)
    {
        LSConfirmDialog ldlg = SE9UIManager.CreateWindow<LSConfirmDialog>(string.Empty);

        ldlg.SetTitle(title);
        ldlg.SetMessage(msg);
        ldlg.SetDialogType(ConfirmDialogType.HelpInfomation);
        ldlg.SetError((error != null ? error.ToString() : string.Empty), LSShowDialog.GetStackTrace());
        ldlg.Show(byManager: true);
    }

    /// <summary>
    /// Reads relationalListView.Items, so it may only be called after the list view exists.
    /// </summary>
    public void UpdateNoMessageLabel()
    {
        this.noMessageLabel.gameObject.SetActive((this.relationalListView.Items.Count <= 0));
    }


    /// <summary>
    /// Only the two listed container types get their own prefab. Every other message uses the
    /// default item.
    /// </summary>
    private string GetMessagePrefabName(ILSMessage message)
    {
        // memo : MVCっぽく実装するのであればHarapekoRewardMesssageListViewItemの様なメソッドをメッセージ側に持たせればよい
        if(message is HarapekoRewardMessageContainer) {
            return HARAPEKO_REWARD_LIST_VIEW_ITEM_NAME;
        } else if(message is HarapekoAskForHelpContainer) {
            return HARAPEKO_ASK_FOR_HELP_LIST_VIEW_ITEM_NAME;
        }
        return DEFAULT_LIST_VIEW_ITEM_NAME;
    }
    #endregion

    protected override void OnDestroy()
    {
        SE9Singleton<LSMessageController>.Instance.OnMessagesChanged -= OnMessagesChanged;
        base.OnDestroy();
    }
}
