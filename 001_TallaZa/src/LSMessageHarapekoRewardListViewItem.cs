/*
 * Opens the reward dialog for a reward message. For the local player's own message, when
 * FocusHarapeko returns true, it clears all UI and opens the player's own dialog. Otherwise it
 * closes the message dialog and builds model data for the message's player and harapeko id. It
 * then opens the dialog for that data and removes the message once its rewards are received.
 */
using UnityEngine;

public class LSMessageHarapekoRewardListViewItem : LSMessageListViewItem
{
    protected override void Button_Tap(GameObject sender)
    {
        var rewardMessage = MessageData as HarapekoRewardMessageContainer;
        if (rewardMessage == null) return;

        // The && short-circuits, so FocusHarapeko runs only for the local player's own messages;
        // when it returns false, control falls to the other branch.
        if (rewardMessage.PlayerId == LSGameManager.GameContext.Player.Id &&
            HarapekoManager.Instance.FocusHarapeko())
        {
            SE9UIManager.DismissAllWindow(false);
            SE9UIManager.DismissAllListView();
            HarapekoManager.Instance.UpdateAndOpenHarapekoDialog();
        }
        else
        {
            var currentDialog = SE9UIManager.GetShownWindow<LSMessageDialog>();
            if(currentDialog != null) currentDialog.Close();

            var harapeko = new PlayerHarapekoModelData(LSGameManager.GameContext, rewardMessage.PlayerId)
                               {
                                   Id = rewardMessage.PlayerHarapekoId
                               };
            // The message leaves the list only when OnRewardsReceived fires, not when the dialog
            // opens.
            harapeko.OnRewardsReceived += (_) => 
                SE9Singleton<LSMessageController>.Instance
                .RemoveMessage(rewardMessage);
            HarapekoManager.Instance.UpdateAndOpenHarapekoDialog(harapeko);
        }
    }
}
