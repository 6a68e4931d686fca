/*
 * Base row for the message list. ApplySettings reads the message from Settings, shows either the
 * receive or the present button, and fills the label and the optional image. A tap opens a
 * confirmation dialog whose OK runs ReceiveExecute. On the present path, a successful call shows a
 * follow-up dialog. On the receive path the row is removed afterwards. Subclasses replace
 * Button_Tap with their own handling.
 */
using UnityEngine;

public class LSMessageListViewItem : FriendListViewItemBase
{
    public LSIconLabelController messageLabel;
    public UISprite itemSprite;
    public GameObject presentButton; // プレゼントボタン
    public GameObject receiveButton; // うけとるボタン

    protected ILSMessage MessageData
    {
        // The explicit cast throws if the stored value is not an ILSMessage.
        get { return (ILSMessage)Settings["MESSAGE_DATA"]; }
    }

    public override void ApplySettings()
    {
        base.ApplySettings();

        // Exactly one of the two buttons is active; either may be left unassigned, which the null
        // checks allow.
        bool isReceive = MessageData.IsReceive();

        if (receiveButton != null) receiveButton.SetActive(isReceive);
        if (presentButton != null) presentButton.SetActive(!isReceive);

        messageLabel.SetValue(MessageData.GetMessagePhraze(LineFriend));
        if (itemSprite != null)
        {
            MessageData.SetMessageImage(itemSprite);
        }
    }

    protected virtual void Button_Tap(GameObject sender)
    {
        LSConfirmDialogOverlap confirmDialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>();

        confirmDialog.SetTitle(Localization.instance.Get("Common_Present"));

        confirmDialog.SetMessage(MessageData.GetConfirmMessage(LineFriend));
        confirmDialog.OnOkClick = _ =>
        {
            // sender is compared by reference; any sender other than presentButton takes the
            // receive path.
            if (sender == presentButton)
            {
                if (MessageData.ReceiveExecute())
                {
                    MessageData.ShowMessageDialog(gameObject, LineFriend);
                }
            }
            else
            {
                MessageData.ReceiveExecute();

                // The row is deleted whatever ReceiveExecute returns.
                ReSetting();
            }

            // Recorded with 1 after either path completes.
            LSGameManager.GameContext.Street.PlayerActivities.GetMessage(1);
        };

        if (sender == presentButton)
        {
            // Cancel gets a handler only on the present path.
            confirmDialog.OnCancelClick = _ =>
            {
                MessageData.ShowCancelMessageDialog(gameObject, LineFriend);
            };
        }

        SE9UIManager.ShowWindow(confirmDialog);
    }

    public void ReSetting()
    {
        // The row is removed from the list view, then the parent window's empty-list label is
        // refreshed; the cast throws if the parent is not an LSMessageDialog.
        listView.RepositionCameraIfNeed(this, 4);
        listView.DeleteItem(this, true);

        var window = (LSMessageDialog)listView.ParentWindow;
        window.UpdateNoMessageLabel();
    }

    private void ApplyRequestReceive(LSAPIResponse response)
    {}
}
