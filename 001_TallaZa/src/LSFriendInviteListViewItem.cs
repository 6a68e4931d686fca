/*
 * Shows one invitable friend in a list and runs the invite flow. A tap opens a confirm dialog, and
 * its OK handler sends a LINE app-link message, blocks further inviting and runs a save-invitation
 * action behind a loading animation. The action's result decides whether UpdateUI runs and which
 * result dialog ShowInviteFinishDialog builds. UpdateUI matches the player's sent total against
 * invitation events to pick rewardId, which ShowInviteFriendReward reads, then refreshes any open
 * invite dialogs. Success and some error paths end with the item removing itself from listView,
 * each time right after repositioning the camera around it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TallaZa.Data;

public class LSFriendInviteListViewItem : FriendListViewItemBase
{
    /// <summary>
    /// Shows the heart bonus for an invitation and is filled in by ApplySettings.
    /// </summary>
    public LSUILabel heartValue;
    /// <summary>
    /// Id of the invitation event whose target matched the sent total, with zero meaning no reward.
    /// It is reset only in ApplySettings and is read by ShowInviteFriendReward.
    /// </summary>
    private int rewardId;

    public override void ApplySettings()
    {
        base.ApplySettings();
        // The balance value gets a plus sign, so a HeartOfInvited of 3 shows as "+3".
        this.heartValue.text = string.Format("+{0}", LSGameManager.GameContext.BalanceSettings.HeartOfInvited);
        this.rewardId = 0;
    }

    private void FriendInviteButton_Tap(GameObject sender)
    {
        LSConfirmDialogOverlap window = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>(string.Empty, true);
        window.SetTitle(Localization.instance.Get("FriendInvitation_TomodatiShoutai"));
        LSFriendProfile profile = this.LineFriend;
        window.SetMessage(string.Format(Localization.instance.Get("FriendInvitation_SyoutaiBonusMoraou"), profile.GetDisplayName(16)));
        // Nothing is sent at this point; only OK on this dialog reaches ConfirmOK_Tap.
        window.OnOkClick = new Action<GameObject>(this.ConfirmOK_Tap);
        SE9UIManager.ShowWindow(window, false, true);
    }

    private void ConfirmOK_Tap(GameObject sender)
    {
        LSFriendProfile profile = this.LineFriend;
        // Without a friend profile or an encrypted mid the confirmation does nothing, so no
        // message, loading animation or request follows.
        if ((profile != null) && !string.IsNullOrEmpty(profile.EncryptedMid))
        {
            List<string> mIDList = new List<string> {
                profile.EncryptedMid
            };
            string toMid = profile.profile.GetMid();
            string nickName = SE9Singleton<LSMyProfileController>.Instance.MyProfile.GetNickname();
            string displayName = profile.profile.GetDisplayName();
            TallaZa.Data.GameContext gameContext = LSGameManager.GameContext;
            // The invite text is built from the player's nickname and the friend's display name.
            string currentInviteMessage = gameContext.InviteMessages.GetCurrentInviteMessage(nickName, displayName);
            string alt = Localization.instance.Get("LINE_Title");
            // The LINE message goes out before the request is made, so it is sent whatever the
            // request's result.
            LSHSPUtil.SendAppLinkLineMessage(toMid, currentInviteMessage, alt, null);
            // Inviting is blocked from here on. Of the result paths, only error code 0xeb in
            // ShowInviteFinishDialog sets it back to true.
            FriendPlayerData.isCanInvite = false;
            LoadingAnimationMetaData loadingAnim = LoadingAnimationManager.Instance.ShowWaitingAnimation();
            LSCompleteSaveInvitationMessageAction item = new LSCompleteSaveInvitationMessageAction(FriendPlayerData.hspMemberNo);
            // The action is added to the context's RetriableRequestActions before Execute runs it.
            gameContext.RetriableRequestActions.Add(item);
            item.Execute().Then(delegate (LSCompleteSaveInvitationMessageAction.Result result) {
                loadingAnim.Dismiss();
                // Codes 238 and 235 still open the result dialog, which shows their own messages;
                // 235 reverted the sent count, so only success and 238 refresh the list. Any other
                // failure only dismisses the loading animation.
                if (result.APIResponse.IsSucceeded || (result.APIResponse.ApiErrorCode == 238L) || (result.APIResponse.ApiErrorCode == 235L))
                {
                    if (result.APIResponse.ApiErrorCode != 235L)
                    {
                        this.UpdateUI();
                    }
                    this.ShowInviteFinishDialog(result.APIResponse);
                }
            });
        }
    }

    /// <summary>
    /// Builds one simple dialog whose title, message and close behaviour depend on the response.
    /// The checks run in this order: success, 0xeb (235), 0xee (238), then any other error.
    /// </summary>
    private void ShowInviteFinishDialog(LSAPIResponse response)
    {
        LSConfirmDialogOverlap window = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>(string.Empty, true);
        window.SetDialogType(ConfirmDialogType.Simple);
        if (response.IsSucceeded)
        {
            window.SetTitle(Localization.instance.Get("FriendInvitation_SyoutaiKanryou"));
            // The detail button is loaded from Resources and placed inside the message. Tapping it
            // opens the special detail dialog and removes this item from the list.
            window.SetCustomButtonIntoMessage(UnityEngine.Object.Instantiate(Resources.Load("Prefab/Button/DetailButton")) as GameObject, delegate
            {
                LSSpecialDetailOverlapDialog specialDetailDialogManager = SE9UIManager.CreateWindow<LSSpecialDetailOverlapDialog>(string.Empty, true);
                SE9UIManager.ShowWindow(specialDetailDialogManager, false, true);
                this.listView.RepositionCameraIfNeed(this);
                this.listView.DeleteItem(this, true);
            });
            // The format receives the "[HEART]" marker, the heart amount and the "[CUSTOM_BUTTON]"
            // marker as arguments 0, 1 and 2.
            window.SetMessage(string.Format(Localization.instance.Get("FriendInvitation_GameHajimeteSpecialBonus"), "[HEART]", LSGameManager.GameContext.BalanceSettings.HeartOfInvited, "[CUSTOM_BUTTON]"));
            window.OnOkClick = new Action<GameObject>(this.FinishOK_Tap);
            // Closing also removes the item, but only while listView is still set.
            window.OnClose = delegate {
                if (this.listView != null)
                {
                    this.listView.RepositionCameraIfNeed(this);
                    this.listView.DeleteItem(this, true);
                }
            };
        }
        else if (response.ApiErrorCode == 0xeb)
        {
            // Code 0xeb undoes the block set in ConfirmOK_Tap, so this friend can be invited
            // again.
            FriendPlayerData.isCanInvite = true;
            window.SetTitle(Localization.instance.Get("FriendInvitation_SyoutaiZyougenErrorTitle"));
            window.SetMessage(Localization.instance.Get("FriendInvitation_SyoutaiZyougenErrorMessage"));
        }
        else if (response.ApiErrorCode == 0xee)
        {
            window.SetTitle(Localization.instance.Get("FriendInvitation_AlreadyReceivedError_Title"));
            window.SetMessage(Localization.instance.Get("FriendInvitation_AlreadyReceivedError_Message"));
            // For 0xee the item is removed when the dialog closes.
            window.OnClose = delegate {
                if (this.listView != null)
                {
                    this.listView.RepositionCameraIfNeed(this);
                    this.listView.DeleteItem(this, true);
                }
            };
        }
        else
        {
            // Any other failure keeps the item in the list and leaves inviting blocked.
            window.SetTitle(Localization.instance.Get("FriendInvitation_SyoutaiSippai"));
            window.SetMessage(Localization.instance.Get("FriendInvitation_SaisousinOnegai"));
        }
        SE9UIManager.ShowWindow(window, false, true);
    }

    /// <summary>
    /// Re-reads the sent total and picks a reward event if the total hits one. It then grants and
    /// shows that reward and asks the open invite dialogs to refresh their labels.
    /// </summary>
    private void UpdateUI()
    {
        StreetContext streetContext = LSGameManager.GameContext.Street;
        int seriesSentTotalCount = streetContext.PlayerTotalSentInvitations.GetSeriesSentTotalCount();
        Player player = streetContext.Player;
        // Takes the first event for the player's language whose target equals the total exactly.
        // For example, with targets 3, 5 and 10, a total of 5 picks the 5 event, while a total of
        // 4 or 6 picks none and rewardId keeps its value.
        foreach (InvitationEvent invitationEvent in streetContext.InvitationEvents.GetInvitationEventsDataList(player.Language))
        {
            if (seriesSentTotalCount == invitationEvent.TargetNumberOfInvited)
            {
                this.rewardId = invitationEvent.Id;
                break;
            }
        }
        // Visibility of the invite dialog is checked once and reused for both messages sent to it
        // below.
        bool inviteDialogShown = SE9UIManager.WindowIsShown<LSFriendInviteDialog>(false);
        LSFriendInviteDialog dialog = FindObjectOfType(typeof(LSFriendInviteDialog)) as LSFriendInviteDialog;
        if (inviteDialogShown && (dialog != null))
        {
            // ShowProgress is sent before the reward is granted, and SetFriendLabel is sent after
            // it.
            dialog.SendMessage("ShowProgress");
        }
        // A matched event is recorded with AddReward and its dialog is shown. This item is then
        // removed from the list.
        if (this.rewardId != 0)
        {
            streetContext.PlayerTotalSentInvitations.AddReward(new int?(this.rewardId));
            this.ShowInviteFriendReward();
            this.listView.RepositionCameraIfNeed(this);
            this.listView.DeleteItem(this, true);
        }
        if (inviteDialogShown && (dialog != null))
        {
            dialog.SendMessage("SetFriendLabel");
        }
        if (SE9UIManager.WindowIsShown<LSGoFriendAndInviteListDialog>(false))
        {
            // SetFriendLabel is reached by name through SendMessage, while SetInviteLabel is
            // called directly.
            LSGoFriendAndInviteListDialog dialog2 = FindObjectOfType(typeof(LSGoFriendAndInviteListDialog)) as LSGoFriendAndInviteListDialog;
            if (dialog2 != null)
            {
                dialog2.SendMessage("SetFriendLabel");
                dialog2.SetInviteLabel();
            }
        }
    }

    /// <summary>
    /// Only writes a debug log; on success, removing the item is left to the dialog's OnClose
    /// handler.
    /// </summary>
    private void FinishOK_Tap(GameObject sender)
    {
        Debug.Log("Finish Button Click");
    }

    /// <summary>
    /// Uses the rewardId chosen in UpdateUI, so it must run after that field is set.
    /// </summary>
    private void ShowInviteFriendReward()
    {
        LSDialogInviteFriendReward window = SE9UIManager.CreateWindow<LSDialogInviteFriendReward>(string.Empty, true);
        window.SetUp(this.rewardId);
        SE9UIManager.ShowWindow(window, false, true);
    }
}
