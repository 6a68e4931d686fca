/*
 * Shows one friend in a mini friend list and lets the player present an item to them or request
 * one from them. The mode comes from the owning list view, and parallel string-key arrays indexed
 * by that mode supply each label, dialog title and message. A tap opens a confirm dialog whose OK
 * runs Execute, which starts the present API call or the request controller behind a loading
 * animation; both paths finish in ExecuteCallback. On success a present is applied locally, a
 * result dialog is shown and a LINE message is sent. closeDialog, set in Execute, decides whether
 * closing that result also closes the whole mini dialog.
 */
using TallaZa.Data;
using System;
using UnityEngine;

public class LSFriendListMiniListViewItem : FriendListViewItemBase
{
    /// <summary>
    /// Key under which the item in question is stored in Settings; TargetItemData reads the same
    /// literal.
    /// </summary>
    public const string SETTINGS_KEY_ITEM_DATA = "ITEM_DATA";
    private const int REQUIRED_INTERVAL_TO_PRESENT_HOURS = 1;
    /// <summary>
    /// Each key array is indexed by the int value of DialogType, so its entries must follow the
    /// enum's values. A value beyond the second entry throws IndexOutOfRangeException.
    /// </summary>
    private string[] buttonTextKeyArray = new string[] { "Items_OkuruButton", "Common_Onedari" };
    private string[] confirmMessageFormatKey = new string[] { "Items_PresentSuru", "WorkShop_OnedariSuruyo" };
    private string[] confirmTitleFormatKey = new string[] { "Common_Present", "Common_Onedari" };
    public LSUILabel buttonLabel;
    /// <summary>
    /// Set in Execute and read when the success dialog closes. True closes the owner dialog; false
    /// refreshes this item instead.
    /// </summary>
    private bool closeDialog = true;
    public GameObject executeButton;
    private string[] lineSendMessageTextKey = new string[] { "Line_PresentMessage", "LINE_ScroungeMessage" };
    private string[] resultDialogErrorTitleKeyArray = new string[] { "Items_PresentSippai", "WorkShop_OnedariSousin" };
    private string[] resultDialogMessageKeyArray = new string[] { "Items_PresentSitayo", "WorkShop_OnedariSitayo" };
    private string[] resultDialogTitleKeyArray = new string[] { "Items_PresentSousin", "WorkShop_OnedariSousin" };
    private string[] resultErrorMessageKeyArray = new string[] { "Items_PresentUmakuOkurenai", "WorkShop_OnedariSitayo" };
    /// <summary>
    /// Loading animation shown by Execute and dismissed in ExecuteCallback.
    /// </summary>
    private LoadingAnimationMetaData screenLoadingAnim;
    private string SUB_MESSAGE_KEY = "LINE_Title";

    /// <summary>
    /// Applies a successful present locally. It records the give for the friend, removes one of the
    /// item, refreshes the item panel, records the activity, saves and finally logs the present.
    /// </summary>
    private void AfterPresentItem()
    {
        StreetContext street = LSGameManager.GameContext.Street;
        street.PlayerGiveItemHistories.AddGiveItem(FriendPlayerData.playerId);
        Item targetItemData = this.TargetItemData;
        LSGameManager.GameContext.Street.PlayerItems.DecrementItem(targetItemData.Id, 1, PlayerHadItemUsedType.Other);
        LSPanelItems.Instance.UpdateSelectedListViewItem();
        LSGameManager.GameContext.Street.PlayerActivities.PresentMaterialToFriend(FriendPlayerData.playerId, targetItemData.Id, 1);
        // Saving comes after all three local updates above.
        LSGameManager.Instance.SavePlayerData(true);
        APISingletonModel<LogActionAPI>.Instance.LogPresentSent(FriendPlayerData.playerId, (items_id)this.TargetItemData.Id);
    }

    /// <summary>
    /// Sets the button caption for the mode, then shows the execute button only when that mode
    /// allows it right now.
    /// </summary>
    public override void ApplySettings()
    {
        base.ApplySettings();
        LSFriendListMiniDialog.DialogType dialogType = this.DialogType;
        this.buttonLabel.text = Localization.instance.Get(this.buttonTextKeyArray[(int)dialogType]);
        StreetContext street = LSGameManager.GameContext.Street;
        if (dialogType == LSFriendListMiniDialog.DialogType.Present)
        {
            DateTime modified = street.PlayerGiveItemHistories.GetModified(FriendPlayerData.playerId);
            // The button is hidden for an hour after the last give to this friend. A give 50
            // minutes ago is 0.83 hours and hides it; 61 minutes ago is about 1.02 hours and shows
            // it.
            if ((LSDateTime.JapanNow - modified).TotalHours <= 1.0)
            {
                this.executeButton.SetActive(false);
            }
            else
            {
                this.executeButton.SetActive(true);
            }
        }
        else if (dialogType == LSFriendListMiniDialog.DialogType.Request)
        {
            // In request mode, visibility follows the controller's CanRequestItem flag.
            this.executeButton.SetActive(LSRequestItemController.Instance.CanRequestItem);
        }
    }

    private void ExecuteButton_Tap(GameObject sender)
    {
        Localization instance = Localization.instance;
        Item targetItemData = this.TargetItemData;
        LSFriendProfile lineFriend = this.LineFriend;
        // Without a LINE profile, the name in the message is empty.
        string displayName = (lineFriend != null) ? lineFriend.GetDisplayName(0x10) : string.Empty;
        LSFriendListMiniDialog.DialogType dialogType = this.DialogType;
        LSConfirmDialogOverlap window = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>(string.Empty, true);
        window.SetTitle(instance.Get(this.confirmTitleFormatKey[(int)dialogType]));
        window.SetMessage(string.Format(instance.Get(this.confirmMessageFormatKey[(int)dialogType]), displayName, targetItemData.Name));
        window.OnOkClick = new Action<GameObject>(this.Execute);
        SE9UIManager.ShowWindow(window, false, true);
    }

    /// <summary>
    /// Starts the present or request call; both report only success or failure to ExecuteCallback.
    /// </summary>
    private void Execute(GameObject sender)
    {
        LSFriendListMiniDialog.DialogType dialogType = this.DialogType;
        Item targetItemData = this.TargetItemData;
        if (dialogType == LSFriendListMiniDialog.DialogType.Present)
        {
            PlayerItemPresent present = new PlayerItemPresent {
                TargetPlayerId = FriendPlayerData.playerId,
                ItemId = targetItemData.Id,
                Quantity = 1,
                ActionType = player_item_presents_action_type.Item
            };
            // Quantity is read before the call. With exactly one left, the present empties it, so
            // the mini dialog closes afterwards; with 3 left, it stays open and this item
            // refreshes.
            this.closeDialog = LSGameManager.GameContext.Street.PlayerItems.GetQuantityOfPlayerItems(targetItemData) == 1;
            APISingletonModel<PresentItemAPI>.Instance.PresentItemsToFriends(present, resp => this.ExecuteCallback(resp.IsSucceeded));
        }
        else
        {
            // Requests always close the mini dialog after the result dialog.
            this.closeDialog = true;
            LSRequestItemController.Instance.RequestItemsToFriends(FriendPlayerData.playerId, targetItemData, 1, new LSRequestItemController.Callback(this.ExecuteCallback));
        }
        // The animation is created only when none is stored in the field.
        if (this.screenLoadingAnim == null)
        {
            this.screenLoadingAnim = LoadingAnimationManager.Instance.ShowWaitingAnimation();
        }
    }

    /// <summary>
    /// Runs once the call returns. It dismisses the loading animation and shows a success or error
    /// dialog for the current mode.
    /// </summary>
    private void ExecuteCallback(bool isSucceeded)
    {
        if (this.screenLoadingAnim != null)
        {
            this.screenLoadingAnim.Dismiss();
        }
        LSFriendProfile lineFriend = this.LineFriend;
        string displayName = (lineFriend != null) ? lineFriend.GetDisplayName(0x10) : string.Empty;
        LSFriendListMiniDialog.DialogType dialogType = this.DialogType;
        LSConfirmDialogOverlap window = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>(string.Empty, true);
        Localization instance = Localization.instance;
        if (isSucceeded)
        {
            if (dialogType == LSFriendListMiniDialog.DialogType.Present)
            {
                // Local state changes only after the call reports success, and only for presents.
                this.AfterPresentItem();
            }
            window.SetDialogType(ConfirmDialogType.Simple);
            window.SetTitle(instance.Get(this.resultDialogTitleKeyArray[(int)dialogType]));
            window.SetMessage(string.Format(instance.Get(this.resultDialogMessageKeyArray[(int)dialogType]), displayName, this.TargetItemData.Name));
            window.OnClose = delegate {
                if (this.closeDialog)
                {
                    // The owner is taken from listView.ParentWindow; the as cast gives null for
                    // any other window type.
                    LSFriendListMiniDialog ownerDialog = this.listView.ParentWindow as LSFriendListMiniDialog;
                    ownerDialog.Close();
                }
                else
                {
                    // Re-running ApplySettings recomputes the button from the give history that
                    // was just updated.
                    this.ApplySettings();
                    this.loadingAnimation.SetActive(false);
                }
            };
            SE9UIManager.ShowWindow(window, false, true);
            HSPProfile myProfile = SE9Singleton<LSMyProfileController>.Instance.MyProfile;
            if (myProfile != null)
            {
                // toMid holds the message text, formatted with the player's nickname.
                string toMid = string.Format(instance.Get(this.lineSendMessageTextKey[(int)dialogType]), myProfile.GetNickname());
                // The LINE message is sent only on success and only when the player's own profile
                // is loaded.
                LSHSPUtil.SendAppLinkLineMessage(lineFriend, toMid, instance.Get(this.SUB_MESSAGE_KEY), null);
            }
        }
        else
        {
            // On failure nothing local changes, and closeDialog has no effect because no OnClose
            // is set.
            window.SetDialogType(ConfirmDialogType.Simple);
            window.SetTitle(instance.Get(this.resultDialogErrorTitleKeyArray[(int)dialogType]));
            window.SetMessage(string.Format(instance.Get(this.resultErrorMessageKeyArray[(int)dialogType]), displayName));
            SE9UIManager.ShowWindow(window, false, true);
        }
    }

    /// <summary>
    /// Reads the item stored under "ITEM_DATA"; the cast throws if the entry holds another type.
    /// </summary>
    private Item TargetItemData
    {
        get
        {
            return (Item) this.Settings["ITEM_DATA"];
        }
    }

    /// <summary>
    /// The mode comes from the owning list view, which must be an LSFriendListMiniListView or the
    /// cast throws.
    /// </summary>
    private LSFriendListMiniDialog.DialogType DialogType
    {
        get
        {
            return ((LSFriendListMiniListView) this.listView).dialogType;
        }
    }
}
