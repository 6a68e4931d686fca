/*
 * Wraps a friend's request for an item as a message-box entry that must be handled on its own.
 * IsReceive checks the player's stock against the requested quantity. ReceiveExecute passes the
 * container to LSMessageController only when that check holds. The cancel dialog declines the
 * request through the same controller.
 */
using System;

/// <summary>
/// フレンドからの「アイテムちょうだい」のメッセージ。
/// 送るかどうかはプレイヤーが一件ずつ決める。
/// </summary>
public class RequestItemContainer : ILSMessage
{
    public PlayerItemRequest requestItemData;
    public string fromHspMemberNo;

    public RequestItemContainer()
    {
    }

    /// <summary>
    /// Returns false, where the present and prize messages return true.
    /// </summary>
    public bool CanReceiveWithOthers { get { return false; } }

    public bool HasHspMemberNo { get { return !string.IsNullOrEmpty(fromHspMemberNo); } }

    public bool HasPlayerId { get { return requestItemData != null; } }

    public bool IsValid(TallaZa.Data.GameContext context)
    {
        return requestItemData != null;
    }

    public string GetHspMemberNo()
    {
        return fromHspMemberNo;
    }

    public int GetPlayerId()
    {
        // Reads through requestItemData, so a null record throws; HasPlayerId and IsValid report
        // that case.
        return requestItemData.PlayerId;
    }

    public int GetItemId()
    {
        return requestItemData.ItemId;
    }

    public DateTime GetRequestedTime()
    {
        return requestItemData.RequestDatetime;
    }

    private Item MasterItem
    {
        // Looked up again on every access; the members below all allow for a null item.
        get { return LSGameManager.GameContext.Items.Get(requestItemData.ItemId); }
    }

    public string GetMessagePhraze(LSFriendProfile lineFriendContainer)
    {
        var friendName = lineFriendContainer != null ? lineFriendContainer.GetDisplayName(18) : Localization.instance.Get("Common_UnknownPlayer");
        var item = MasterItem;
        // A missing item leaves the item name empty instead of using a fallback text.
        return string.Format(Localization.instance.Get("Message_RequestItem"), friendName, item != null ? item.Name : string.Empty, requestItemData.Quantity);
    }

    public string GetConfirmMessage(LSFriendProfile lineFriendContainer)
    {
        var item = MasterItem;
        return string.Format(Localization.instance.Get("Message_RequestItemConfirm"), item != null ? item.Name : string.Empty, requestItemData.Quantity);
    }

    public void SetMessageImage(UISprite uiSprite)
    {
        var item = MasterItem;
        // With no item or no sprite, the image is left as it was and is not switched on, unlike
        // the present message's heart fallback.
        if (item != null && item.Sprite != null) {
            item.Sprite.LoadWithSmartRefTo(uiSprite);
            uiSprite.gameObject.SetActive(true);
        }
    }

    /// <summary>持っていれば送れる</summary>
    public bool IsReceive()
    {
        // Example: holding 3 with 3 requested gives true, while holding 2 gives false.
        return LSGameManager.GameContext.Street.PlayerItems.GetQuantityOfPlayerItems(requestItemData.ItemId) >= requestItemData.Quantity;
    }

    public bool ReceiveExecute()
    {
        // Checked again here, so a shortfall returns false without calling the controller.
        if (!IsReceive())
            return false;
        LSMessageController.Instance.RespondAndSendRequestedMessage(this);
        return true;
    }

    public void ShowMessageDialog(UnityEngine.GameObject obj, LSFriendProfile lineFriendContainer)
    {
    }

    public void ShowCancelMessageDialog(UnityEngine.GameObject obj, LSFriendProfile lineFriendContainer = null)
    {
        LSMessageController.Instance.DeclineRequestMessage(this);
    }
}
