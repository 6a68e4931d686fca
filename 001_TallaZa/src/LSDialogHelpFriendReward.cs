/*
 * Shows the hearts earned for helping a friend, and can lift itself above overlap dialogs for a
 * single showing. Awake records the layer order, and SetOverOverlapParameter raises it to 999.
 * Close plays a sound effect and restores the recorded order.
 */
using UnityEngine;
using System.Collections;

public class LSDialogHelpFriendReward : SE9UIDialog {
    private const string HEART_NUM_TEXT_FORMAT = "x {0}";
    public LSUILabel titleLabel;
    public LSUILabel heartNumLabel;
    private int originalDialogLayerOrder = 4;

    protected override void Awake()
    {
        base.Awake();
        // The initial value 4 is replaced here by the layer's actual order, which Close restores
        // after SetOverOverlapParameter changed it.
        originalDialogLayerOrder = GetLayer().order;
    }

    public void SetOverOverlapParameter()
    {
        GetLayer().order = 999;
    }

    protected override IEnumerator OnShow()
    {
        titleLabel.text = Localization.instance.Get("FriendNoYaneura_Arigatou");
        int rewardHeartNum = 0;

        BalanceSettings balanceSetting = LSGameManager.GameContext.BalanceSettings;
        // Cytera data pays the NPC-friend heart amount; everything else pays the regular friend
        // amount.
        if (LSGameManager.CurrentData == DataType.Visitor)
        {
            rewardHeartNum = balanceSetting.HeartGainedByHelpingNpcFriend;
        }
        else
        {
            rewardHeartNum = balanceSetting.HeartGainedByHelpingFriend;
        }

        // Example: a reward of 3 makes the label read "x 3".
        heartNumLabel.text = string.Format(HEART_NUM_TEXT_FORMAT, rewardHeartNum);
        yield return StartCoroutine(base.OnShow());
    }

    public override void Close()
    {
        SoundManager.Instance.PlaySe(SoundManager.SeType.se40);
        base.Close();
        GetLayer().order = originalDialogLayerOrder;
    }

    private void Ok_Click(GameObject sender)
    {
        Close();
    }
}
