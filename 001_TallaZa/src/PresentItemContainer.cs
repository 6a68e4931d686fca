/*
 * Wraps a friend's present as a message-box entry that can be received together with other
 * messages. Its text and image come from the item master, looked up by the present's item id, with
 * localized fallbacks when the item is missing. Receiving hands the whole container to
 * LSMessageController.
 */
using System;

/// <summary>
/// フレンドから贈られたアイテム（プレゼントボックスのメッセージ）。
/// まとめて受け取れる。
/// </summary>
public class PresentItemContainer : ILSMessage
{
    public PlayerItemPresent presentItemData;
    public string hspMemberNo;

    public PresentItemContainer()
    {
    }

    public bool CanReceiveWithOthers { get { return true; } }

    public bool HasHspMemberNo { get { return !string.IsNullOrEmpty(hspMemberNo); } }

    /// <summary>
    /// True whenever the present record exists; IsValid uses the same test and ignores its context.
    /// </summary>
    public bool HasPlayerId { get { return presentItemData != null; } }

    public bool IsValid(TallaZa.Data.GameContext context)
    {
        return presentItemData != null;
    }

    public string GetHspMemberNo()
    {
        return hspMemberNo;
    }

    /// <summary>
    /// Reads through presentItemData, so it throws NullReferenceException when HasPlayerId is
    /// false; GetRequestedTime behaves the same way.
    /// </summary>
    public int GetPlayerId()
    {
        return presentItemData.PlayerId;
    }

    public int GetItemId()
    {
        // A null item id is reported as 0.
        return presentItemData.ItemId ?? 0;
    }

    public DateTime GetRequestedTime()
    {
        return presentItemData.RequestDatetime;
    }

    private Item MasterItem
    {
        get { return presentItemData.ItemId != null ? LSGameManager.GameContext.Items.Get(presentItemData.ItemId.Value) : null; }
    }

    public string GetMessagePhraze(LSFriendProfile lineFriendContainer)
    {
        var friendName = lineFriendContainer != null ? lineFriendContainer.GetDisplayName(18) : Localization.instance.Get("Common_UnknownPlayer");
        var item = MasterItem;
        var itemName = item != null ? item.Name : Localization.instance.Get("Common_Present");
        // The localized template gets the friend name, the item name and the quantity as format
        // arguments 0, 1 and 2.
        return string.Format(Localization.instance.Get("Message_PresentItem"), friendName, itemName, presentItemData.Quantity);
    }

    public string GetConfirmMessage(LSFriendProfile lineFriendContainer)
    {
        return string.Empty;
    }

    public void SetMessageImage(UISprite uiSprite)
    {
        var item = MasterItem;
        // Without an item or its sprite, the image falls back to the "heart" sprite; in both cases
        // the sprite's object is switched on.
        if (item != null && item.Sprite != null) {
            item.Sprite.LoadWithSmartRefTo(uiSprite);
        } else {
            uiSprite.spriteName = "heart";
        }
        uiSprite.gameObject.SetActive(true);
    }

    public bool IsReceive()
    {
        return true;
    }

    public bool ReceiveExecute()
    {
        // Always reports true; the real work is left to the controller call.
        LSMessageController.Instance.RespondAndReceivePresentMessage(this);
        return true;
    }

    public void ShowMessageDialog(UnityEngine.GameObject obj, LSFriendProfile lineFriendContainer)
    {
    }

    public void ShowCancelMessageDialog(UnityEngine.GameObject obj, LSFriendProfile lineFriendContainer)
    {
    }
}
