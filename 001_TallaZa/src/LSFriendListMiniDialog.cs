/*
 * Shows a friend picker for sending an item (Present) or asking for one (Request). DialogSettings
 * should run before the dialog is shown: it sets the title, the type and the target item, which
 * ShowFriendList passes to the list view and to every row. OnShow starts the friend load, then
 * after the base show toggles the empty-list message. For authorized accounts, it also shows the
 * nickname notice once per dialog type. Rows come from the ranking manager's player list, matched
 * against cached friends. If the ranking fetch fails, an error dialog opens and this dialog
 * closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using UnityEngine;


public class LSFriendListMiniDialog : SE9UIDialog
{
    public enum DialogType
    {
        Present,
        Request,
    }

    public Transform topLeft;
    public Transform bottomRight;

    public LSUILabel dialogTitle;
    public LSUILabel messageLabel;

    Item targetItem;

    private LSFriendListMiniListView listView;

    private DialogType dialogType;

    /// <summary>
    /// If this is never called, dialogType keeps its default value, Present, and targetItem stays
    /// null.
    /// </summary>
    public void DialogSettings(DialogType type, Item item)
    {
        if (type == DialogType.Present)
        {
            dialogTitle.text = Localization.instance.Get("Items_OkuritaihitoErandene");
        }
        else
        {
            dialogTitle.text = Localization.instance.Get("WorkShop_HitoErandene");
        }
        dialogType = type;

        targetItem = item;
    }

    protected override IEnumerator OnShow()
    {
        ShowFriendList();

        yield return StartCoroutine(base.OnShow());

        // Rows are added in the ranking callback. If that callback has not run yet, the list is
        // still empty here and the message shows until the callback hides it.
        if (listView.Items.Any())
        {
            messageLabel.gameObject.SetActive(false);
        }
        else
        {
            messageLabel.gameObject.SetActive(true);

            string message = String.Empty;
            if (dialogType == DialogType.Present)
            {
                message = "Items_FriendDialogErrorMessage";
            }
            else if (dialogType == DialogType.Request)
            {
                message = "WorkShop_FriendDialogErrorMessage";
            }
            messageLabel.text = Localization.instance.Get(message);
        }

        if (HSPLine.IsAccountAuthorized())
        {
            var otherStatusItem = LSGameManager.GameContext.Street.OtherStatus;
            // Each type has its own once-only flag, so the notice can appear once for sending and
            // once for requesting.
            switch (dialogType)
            {
                case DialogType.Present:
                    if (!otherStatusItem.SendItemDialogWasAlreadyOpened)
                    {
                        LSDialogNoticeFriendNicknameAtFirst.ShowOverlapDialog();
                        otherStatusItem.SendItemDialogWasAlreadyOpened = true;
                    }
                    break;
                case DialogType.Request:
                    if (!otherStatusItem.GiveMeItemDialogWasAlreadyOpened)
                    {
                        LSDialogNoticeFriendNicknameAtFirst.ShowOverlapDialog();
                        otherStatusItem.GiveMeItemDialogWasAlreadyOpened = true;
                    }
                    break;
            }
        }
    }

    void ShowFriendList()
    {
        listView = SE9UIManager.CreateListView<LSFriendListMiniListView>();
        listView.dialogType = dialogType;
        listView.LoadListViewItem("LSFriendListMiniListViewItem");

        // On a failed fetch, an error dialog is shown and this dialog closes without adding any
        // rows.
        SE9Singleton<LSRankingManager>.Instance.GetRanking(false, delegate(bool result, List<GetRankingContainer> rankingList)
        {
            if (!result)
            {
                Debug.LogError("GetLineFriendsWithPlayGames() failed.. " + result);

                var options = new LSShowDialog.DialogOptions
                {
                    UseHelpButton = true,
                    UseOverlapLayer = true,
                    Error = result.ToString(),
                };

                LSShowDialog.ShowErrorDialog(Localization.instance.Get("CommonErrorDialogTitle"), Localization.instance.Get("CommonErrorDialogMessage"), options);

                Close();

                return;
            }

            var lineFriendList = new List<LSFriend>();

            var friendManager = SE9Singleton<LSFriendManager>.Instance;

            foreach (var playerData in rankingList)
            {
                // The player's own ranking entry is skipped, and ranked players not found in the
                // friend cache are dropped. Only cached friends other than the player become rows.
                if (playerData.player_id != LSGameManager.GameContext.Player.Id)
                {
                    var friend = friendManager.FindByPlayerIdFromCache(playerData.player_id);

                    if (friend != null)
                    {
                        lineFriendList.Add(friend);
                    }
                }
            }

            if (lineFriendList != null)
            {
                foreach (var friendData in lineFriendList)
                {
                    // Every row carries the same target item, along with its friend and that
                    // friend's LineProfile.
                    var itemData = new Hashtable();
                    itemData.Add("ITEM_DATA", targetItem);
                    itemData.Add("FRIEND_PLAYER_DATA", friendData);
                    itemData.Add("LINE_DATA", friendData.LineProfile);

                    listView.AddItem(itemData);
                }
            }

            if (listView.Items.Any())
            {
                messageLabel.gameObject.SetActive(false);
            }

            // Bounds and parent are set after the rows are added. The list is then registered as
            // relationalListView and shown through ShowRelational.
            listView.TopLeft = topLeft;
            listView.BottomRight = bottomRight;
            listView.ParentWindow = this;

            relationalListView = listView;
            ShowRelational();
        });
    }
}
