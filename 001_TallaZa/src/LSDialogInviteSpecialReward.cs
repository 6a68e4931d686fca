/*
 * Grants the special item for reaching 5, 10 or 15 successful invitations, one tier per dialog.
 * GetGiftType picks the lowest tier that the invitation count reaches but the success count is
 * still below. It also sets inviteSuccess, so it must run before inviteSuccess is read. OK adds
 * the item, records the tier as the success count and saves. It then opens another instance while
 * ExistsInviteSuccessSpecialReward still finds an unclaimed tier.
 */
using UnityEngine;
using System.Collections;

public class LSDialogInviteSpecialReward : SE9UIOverlap
{

    public LSUILabel titleLabel;
    public UISprite rewardItemSprite;
    public LSUILabel rewardItemNameLabel;
    public GameObject okButton;

    private invitation_events_id rewardType;
    private LSFriendInviteDialog parentDialog;
    private int inviteSuccess;

    /// <summary>
    /// These values are passed as item ids to Items.Get and IncrementItem.
    /// </summary>
    public enum GiftType
    {
        TypeA = 84,
        TypeB = 86,
        TypeC = 85
    }

    public enum InviteSuccessCount
    {
        TypeA = 5,
        TypeB = 10,
        TypeC = 15
    }

    protected override IEnumerator OnShow()
    {
        // GetGiftType runs first and sets inviteSuccess for the title and message below.
        Item itemTableItem = LSGameManager.GameContext.Items.Get((int)GetGiftType());

        titleLabel.text = string.Format(Localization.instance.Get("FriendInvitation_SyoutaiSeikouKeihin"), inviteSuccess);

        var labelMessage = string.Format(Localization.instance.Get("FriendInvitation_SyoutaiSeikouSpecialBonus"), inviteSuccess, itemTableItem.Name);
        rewardItemNameLabel.text = labelMessage;
        rewardItemSprite.atlas = itemTableItem.Sprite.Atlas;
        rewardItemSprite.spriteName = itemTableItem.Sprite.Name;
        rewardItemSprite.MakePixelPerfect();
        rewardItemSprite.transform.localScale *= 1.5f;
        yield return StartCoroutine(base.OnShow());
    }

    private void OnOKButtonClick()
    {
        // GetGiftType is evaluated again before NumberOfInvitationSuccessCount changes, so it
        // returns the same tier and inviteSuccess shown in OnShow.
        LSGameManager.GameContext.Street.PlayerItems.IncrementItem((int)GetGiftType());
        LSGameManager.GameContext.Player.NumberOfInvitationSuccessCount = inviteSuccess;
        LSGameManager.Instance.SavePlayerData();

        // Example: 12 invitations with a success count of 4 gives tier A. After saving, the count
        // is 5, the 10 tier now qualifies, and a new dialog for tier B opens.
        if (ExistsInviteSuccessSpecialReward())
        {
            //まだ達成パターンの個数が残っていたら
            LSDialogInviteSpecialReward window;
            window = SE9UIManager.CreateWindow<LSDialogInviteSpecialReward>(string.Empty, true);
            SE9UIManager.ShowWindow(window);
        }

        Debug.Log(LSGameManager.GameContext.Player.NumberOfInvitationSuccessCount);

        Close();
    }


    public LSDialogInviteSpecialReward.GiftType GetGiftType()
    {

        Player player = LSGameManager.GameContext.Player;
        if (5 <= player.NumberOfInvitation && player.NumberOfInvitationSuccessCount < 5)
        {
            inviteSuccess = (int)InviteSuccessCount.TypeA;
            return GiftType.TypeA;
        }
        else if (10 <= player.NumberOfInvitation && player.NumberOfInvitationSuccessCount < 10)
        {
            inviteSuccess = (int)InviteSuccessCount.TypeB;
            return GiftType.TypeB;
        }
        else if (15 <= player.NumberOfInvitation && player.NumberOfInvitationSuccessCount < 15)
        {
            inviteSuccess = (int)InviteSuccessCount.TypeC;
            return GiftType.TypeC;
        }
        return GiftType.TypeA;
    }
    /// <summary>
    /// True when NumberOfInvitation reaches a tier that NumberOfInvitationSuccessCount has not yet
    /// recorded. It checks the same three conditions as GetGiftType.
    /// </summary>
    public static bool ExistsInviteSuccessSpecialReward()
    {

        Player player = LSGameManager.GameContext.Player;
        if ((5 <= player.NumberOfInvitation && player.NumberOfInvitationSuccessCount < 5)
            || (10 <= player.NumberOfInvitation && player.NumberOfInvitationSuccessCount < 10)
            || (15 <= player.NumberOfInvitation && player.NumberOfInvitationSuccessCount < 15))
        {
            return true;
        }
        return false;
    }
}
