/*
 * Opens the friend-invitation dialog in stages. Open first asks the HSP manager to map the
 * account, turns away guests and creates the window. It then runs Prepare on the UI manager, which
 * builds the list view, waits for the friend manager's load callback by polling a flag each frame,
 * and adds rows a batch per frame. The window is shown only after preparation succeeds. The
 * caller's callback gets (true, dialog) when showing finishes, or (false, null) on failure. OnShow
 * fills the heart value, combo text and progress bar from the street's invitation data and starts
 * the slide show, which Close stops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using UnityEngine;


public class LSFriendInviteDialog : SE9UIDialog
{
    #region Constants

    /// <summary>
    /// The fill loop yields a frame after every 15th added row. For example, 40 rows yield after
    /// rows 15 and 30, so a long list spreads over several frames.
    /// </summary>
    private const int ONE_FRAME_FRIEND_LOAD_COUNT = 15;
    private const string LIST_VIEW_ITEM_NAME = "LSFriendInviteListViewItem";

    #endregion

    #region Fields

    public LSUILabel heartValue;
    public LSUILabel comboLabel;

    public LSUILabel progressLabel;
    public ProgressBar progressBar;

    public Transform listViewTopLeft;
    public Transform listViewBottomRight;

    public LSUILabel noFriendLabel;

    public InviteDialogSlideShowController slideShowController;

    #endregion

    #region Properties

    private Dictionary<int, Building> rewardTable;

    private LSFriendInviteListView listView;

    #endregion

    #region Initializers

    public static void Open(Action<bool, LSFriendInviteDialog> callback)
    {
        // Replacing a null callback with a no-op lets every later path call it without a null
        // check.
        callback = callback ?? SE9UnityTools.Noop;

        var hsp = SE9Singleton<LSHSPManager>.Instance;
        hsp.RequestMappingToLineAccount();

        // Guests get (false, null) at once, and no window is created.
        if (hsp.LoggedInAsGuest)
        {
			callback(false, null);
            return;
        }

        var dialog = SE9UIManager.CreateWindow<LSFriendInviteDialog>(string.Empty, true);
        dialog.ParentWindow = FindObjectOfType<LSStartingPanel>();

        // Success is reported only when showing has finished, not when ShowWindow returns.
        dialog.OnShowFinished += () =>
        {
            callback(true, dialog);
        };

        // The preparation coroutine runs on the UI manager instance. If preparation fails or
        // ShowWindow returns false, the caller gets (false, null).
        SE9UIManager.Instance.StartCoroutine(dialog.Prepare((isSucceeded) =>
        {
            if (isSucceeded)
            {
                isSucceeded = SE9UIManager.ShowWindow(dialog, true, false);
            }

            if (!isSucceeded)
            {
                callback(false, null);
            }
        }));
    }

    protected override IEnumerator OnShow()
    {
        PanelSettings();

        yield return StartCoroutine(base.OnShow());

        // The nickname notice is shown once: after the first showing, the OtherStatus flag is set,
        // so later opens skip it.
        if (HSPLine.IsAccountAuthorized())
        {
            var otherStatusItem = LSGameManager.GameContext.Street.OtherStatus;
            if (!otherStatusItem.FriendInviteDialogWasAlreadyOpened)
            {
                LSDialogNoticeFriendNicknameAtFirst.ShowOverlapDialog();
                otherStatusItem.FriendInviteDialogWasAlreadyOpened = true;
            }
        }
    }

    public IEnumerator Prepare(Action<bool> callback)
    {
        listView = SE9UIManager.CreateListView<LSFriendInviteListView>();
        listView.LoadListViewItem(LIST_VIEW_ITEM_NAME);

        yield return null;

        noFriendLabel.gameObject.SetActive(false);

        // The load callback clears isLoading on both success and failure. The while loop below
        // polls it once per frame until the callback has run.
        var isLoading = true;
        var isSucceeded = true;
        var friendDataList = new List<LSFriend>();

        const LSFriendManager.FriendFilterType friendFilterType = LSFriendManager.FriendFilterType.WithoutGamePlayers;

		SE9Singleton<LSFriendManager>.Instance.LoadAllFromCacheOrServer(false,friendFilterType)
			.Callback((_isSucceeded, _friendDataList, error) =>
			{
				isSucceeded = _isSucceeded;
				if (isSucceeded)
				{
					friendDataList = _friendDataList.ToList();
				}
				else
				{
					var options = new LSShowDialog.DialogOptions
					{
						UseHelpButton = true,
						UseOverlapLayer = true,
						Error = error.ToString(),
					};

					// An LSAPIResponse error supplies its own message to show. Any other error
					// falls back to the Error_UnknownMessage string.
					var message = error is LSAPIResponse ? ((LSAPIResponse)error).GetErrorMessageToShow() : "Error_UnknownMessage";
					LSShowDialog.ShowErrorDialog(Localization.instance.Get("FriendInvitation_SyutokuSippai"), message, options);
				}

				isLoading = false;
			});
        while (isLoading)
        {
            yield return null;
        }

        // On failure, no rows are added, and the callback receives false.
        if (isSucceeded)
        {
            yield return SE9UIManager.Instance.StartCoroutine(ShowFriendListView(friendDataList));
        }

        callback(isSucceeded);
    }

    private void PanelSettings()
    {
        heartValue.text = LSGameManager.GameContext.BalanceSettings.HeartOfInvited.ToString();

        SetComboText();
        ShowProgress();

        slideShowController.StartSlideShow();
    }

    private void SetComboText()
    {
        // When zero combos remain, a different text without a number is shown.
        var comboCount = GetRestComboCount();
        if (comboCount == 0)
        {
            comboLabel.text = Localization.instance.Get("FriendInvitation_SpecialComboTukurou");
        }
        else
        {
            comboLabel.text = string.Format(Localization.instance.Get("FriendInvitation_SpecialCombo"), GetRestComboCount());
        }
    }

    private void ShowProgress()
    {
        var street = LSGameManager.GameContext.Street;

        var player = street.Player;

        // invitedCount is the series total of sent invitations, which is compared against the next
        // reward's target.
        var invitedCount = street.PlayerTotalSentInvitations.GetSeriesSentTotalCount();
        var nextReward = street.InvitationEvents.GetNextReward(player.Language);

        // With no next reward, neither the label nor the bar is updated.
        if (nextReward != null)
        {
            progressLabel.text = GetProgressLabelText(invitedCount, nextReward);

            // The count is capped at the target before dividing, and the float cast keeps the
            // division from truncating. For example, 3 invited of a target of 5 gives 60, and 7 of
            // 5 gives min(7, 5) / 5 * 100 = 100.
            var percent = Math.Min(invitedCount, nextReward.TargetNumberOfInvited) / (float)nextReward.TargetNumberOfInvited * 100;

            progressBar.ExecuteUpdateWithAnimation(0, percent, 1.0f);
        }
    }

    private void SetFriendLabel()
    {
        if (listView.Items.Count == 0)
        {
            noFriendLabel.gameObject.SetActive(true);
        }
        else
        {
            noFriendLabel.gameObject.SetActive(false);
        }
    }

    private string GetProgressLabelText(int invitedCount, InvitationEvent nextReward)
    {
        string itemName = string.Empty;
        // ItemId is nullable, so a reward without an item leaves the name empty in the message.
        if (nextReward.ItemId != null)
        {
            itemName = LSGameManager.GameContext.Items.Get(nextReward.ItemId.Value).Name;
        }

        var gameContext = LSGameManager.GameContext;
        var player = gameContext.Player;
        // The completion text is used only when the count has reached both the next target and the
        // current series' last reward count. Otherwise the remaining count is shown; for example,
        // a target of 10 with 6 invited shows 4.
        if (invitedCount >= nextReward.TargetNumberOfInvited && invitedCount >= gameContext.InvitationEvents.GetNowSeriesLastRewardCount(player.Language))
        {
            return string.Format(Localization.instance.Get("FriendInvitation_BonusComp"), invitedCount, nextReward.TargetNumberOfInvited);
        }

        return string.Format(
            Localization.instance.Get("FriendInvitation_AtoNanninDeMoraeruyo"),
            nextReward.TargetNumberOfInvited - invitedCount,
            itemName,
            invitedCount,
            nextReward.TargetNumberOfInvited);
    }

    private IEnumerator ShowFriendListView(List<LSFriend> friendDataList)
    {
        if (friendDataList != null)
        {
            foreach (var friendData in friendDataList)
            {
                // Only friends with isCanInvite get a row. Each row's data holds the friend and
                // its LineProfile under fixed keys.
                if (friendData.isCanInvite)
                {
                    var itemData = new Hashtable();
                    itemData.Add("FRIEND_PLAYER_DATA", friendData);
                    itemData.Add("LINE_DATA", friendData.LineProfile);

                    listView.AddItem(itemData);

                    // Items.Count counts only rows already added, so the per-frame batches count
                    // invitable friends, not all friends.
                    if (listView.Items.Count % ONE_FRAME_FRIEND_LOAD_COUNT == 0)
                    {
                        yield return null;
                    }
                }
            }
        }

        // Parent and bounds are assigned after all rows are added. SetFriendLabel then shows the
        // empty-list label if no row was added.
        listView.ParentWindow = this;
        listView.TopLeft = listViewTopLeft;
        listView.BottomRight = listViewBottomRight;

        SetFriendLabel();

        // The filled list is stored in the relationalListView field inherited from the base
        // dialog.
        relationalListView = listView;
    }

    #endregion

    #region OnClickEvents
    private void DetailCombo_Tap(GameObject sender)
    {
        var window = SE9UIManager.CreateWindow<LSFriendSpecialBonusOverlap>(string.Empty, true);
        window.SetBonusInformation();

        SE9UIManager.ShowWindow(window);
    }

    private void DetailSpecial_Tap(GameObject sender)
    {
        var window = SE9UIManager.CreateWindow<LSSpecialDetailOverlapDialog>(string.Empty, true);
        SE9UIManager.ShowWindow(window);
    }
    #endregion

    public override void Close()
    {
        // Stops the slide show that PanelSettings started, before the base close runs.
        slideShowController.StopSlideShow();
        base.Close();
    }
    /// <summary>
    /// コンボ上限に達するまでの回数を取得する
    /// </summary>
    /// <returns>残り達成可能数</returns>
    private int GetRestComboCount()
    {
        var street = LSGameManager.GameContext.Street;

        var player = street.Player;

        //言語から有効な招待イベントのシリーズIDを取得する
        var seriesId = street.InvitationEvents.GetValidSeriesId(player.Language);
        // A series with no sent-invitation record counts as zero invitations.
        var totalSentInvitation = street.PlayerTotalSentInvitations.FindByInvitationEventSeriesId(seriesId);
        var invitationCount = 0;

        //シリーズ内の招待済み数を取得する。
        if (totalSentInvitation != null)
        {
            invitationCount = totalSentInvitation.InvitationCount;
        }

        //達成可能数の分だけ対象報酬数から引く
        var countOfOperate = 0;
        // Each UsedInCombo reward adds one to the count, and takes it back if its target has
        // already been reached. For example, combo targets of 3, 5 and 10 with 5 invited give 1.
        foreach (InvitationEvent reward in street.InvitationEvents.GetInvitationEventsDataList(player.Language))
        {
            if (reward.UsedInCombo)
            {
                countOfOperate++;
                if (reward.TargetNumberOfInvited <= invitationCount)
                {
                    countOfOperate--;
                }
            }
        }

        return countOfOperate;
    }
}
