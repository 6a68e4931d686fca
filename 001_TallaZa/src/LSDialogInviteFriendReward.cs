/*
 * Presents the item earned at an invitation-count milestone. On OK it refreshes the invite dialog
 * and confirms receipt. SetUp must run before showing: it looks up the invitation event by id and
 * fills the title, the message and the enlarged item sprite. OK closes this overlap and opens a
 * simple confirmation whose OK closes the current window.
 */
using UnityEngine;
using System.Collections;
using System;
using EVVEVEX;

public class LSDialogInviteFriendReward : SE9UIOverlap
{

    public LSUILabel titleLabel;
    public UISprite rewardItemSprite;
    public LSUILabel rewardItemNameLabel;
    public GameObject okButton;

    private int rewardType;
    static Action<GameObject> lar = null;

    public void SetUp(int eventsDataId)
    {
        var data = LSGameManager.GameContext.InvitationEvents.Get(eventsDataId);
        // rewardType holds the event's TargetNumberOfInvited and fills argument 0 of both
        // localized strings.
        rewardType = data.TargetNumberOfInvited;
        var item = LSGameManager.GameContext.InvitationEvents.GetRewardItem(data);

        titleLabel.text = string.Format(Localization.instance.Get("FriendInvitation_SyoutaiKeihin"), rewardType);

        var labelMessage = string.Format(Localization.instance.Get("FriendInvitation_SyoutaiBonusPresent"), rewardType, item.Name);
        rewardItemNameLabel.text = labelMessage;
        rewardItemSprite.atlas = item.Sprite.Atlas;
        rewardItemSprite.spriteName = item.Sprite.Name;
        rewardItemSprite.MakePixelPerfect();
        // The sprite is first set to its pixel-perfect size, then scaled by 1.5 from there.
        rewardItemSprite.transform.localScale *= 1.5f;
    }

    protected override IEnumerator OnShow()
    {
        yield return StartCoroutine(base.OnShow());
    }

    private void OnOKButtonClick()
    {
        var dialog = FindObjectOfType(typeof(LSFriendInviteDialog)) as LSFriendInviteDialog;
        if (dialog != null)
        {
            //目標人数変更
            dialog.SendMessage("SetComboText", SendMessageOptions.DontRequireReceiver);
        }
        Close();

        var confirm = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>(string.Empty, true);
        confirm.SetDialogType(ConfirmDialogType.Simple);
        confirm.SetTitle(Localization.instance.Get("Common_Confirmation"));
        confirm.SetMessage(Localization.instance.Get("FriendInvitation_KeihinGet"));
        confirm.OnOkClick = (go) =>
        {
            SE9UIManager.CloseCurrentWindow();
        };

        SE9UIManager.ShowWindow(confirm);
    }
}
