/*
 * When a hungry-character help request row is tapped, this shows a confirmation dialog that names
 * the requesting friend and the character. On OK it closes every window and list view and moves to
 * that player's friend scene. The message is a localized format string filled with the friend's
 * display name and the character's master-data name. If the master data is missing or has an empty
 * name, the common localized name is used instead.
 */
using UnityEngine;

public class LSMessageHarapekoAskForHelpListViewItem : LSMessageListViewItem
{
    private string CONFIRM_DIALOG_TITLE_KEY = "MessageBox_Otetudai";
    private string CONFIRM_DIALOG_MESSAGE_KEY = "MessageBox_PekotaTetudai";

    private const string spriteName = "pekota_icon";

    /// <summary>
    /// This field initializer runs when the component instance is constructed, so
    /// Localization.instance must already exist at that point.
    /// </summary>
    private string COMMON_PECOTA_NAME =
        Localization.instance.Get("Common_Pekota");

    public UIAtlas atlas;

    protected override void Button_Tap(GameObject sender)
    {
        var container = MessageData as HarapekoAskForHelpContainer;
        // Message data of any other container type makes the tap do nothing.
        if (container == null) return;

        var targetPlayerId = container.PlayerId;
        // With no friend attached to the row, the literal "unknown" fills the name slot.
        var playerName = LineFriend == null
            ? "unknown"
            : LineFriend.GetDisplayName(16);

        var dialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>();
    
        var localization = Localization.instance;
        dialog.SetTitle(localization.Get(CONFIRM_DIALOG_TITLE_KEY));

        var harapekoData = LSGameManager.GameContext.HarapekoData.Get(container.MasterHarapekoId);
        string itemName = string.Empty;
        if (harapekoData != null && !string.IsNullOrEmpty(harapekoData.Name))
        {
            itemName = harapekoData.Name;
        }
        else
        {
            itemName = this.COMMON_PECOTA_NAME;
        }
        
        // In the format string, {0} receives the player name and {1} the character name.
        dialog.SetMessage(
            string.Format(
                localization.Get(CONFIRM_DIALOG_MESSAGE_KEY), playerName, itemName));
        dialog.OnOkClick = (_) =>
        {
            SE9UIManager.DismissAllWindow(true);
            SE9UIManager.DismissAllListView();
            // targetPlayerId is read before the dialog opens, so the callback uses the player from
            // the tapped message.
            LSGameManager.Instance.ChangeFriendScene(targetPlayerId);
        };
        SE9UIManager.ShowWindow(dialog);
    }
}
