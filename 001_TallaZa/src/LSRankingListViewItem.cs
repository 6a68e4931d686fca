/*
 * Ranking row. It converts the score to 0–8 stars using thresholds in BalanceSettings and applies
 * the mask tint. The visit button and heart show for other players, with the heart only when the
 * friend can be helped; both are hidden on the player's own row. The visit tap changes to the
 * friend's scene and then dismisses all windows and list views.
 */
using System.Collections.Generic;
using UnityEngine;

public class LSRankingListViewItem : FriendListViewItemBase
{
    public List<GameObject> starObjectList;
    public UITexture maskTexture;
    public Color maskColor;
    public GameObject visitButton;

    /// <summary>
    /// Thresholds are tested from RankStar8 downward and the first one reached wins; with RankStar2
    /// at 200 and RankStar3 at 300, a score of 250 gives 2, and a score below RankStar1 gives 0.
    /// </summary>
    private int StarCountFromScore
    {
        get
        {
            var balance = LSGameManager.GameContext.BalanceSettings;
            if (Score >= balance.RankStar8)
                return 8;
            if (Score >= balance.RankStar7)
                return 7;
            if (Score >= balance.RankStar6)
                return 6;
            if (Score >= balance.RankStar5)
                return 5;
            if (Score >= balance.RankStar4)
                return 4;
            if (Score >= balance.RankStar3)
                return 3;
            if (Score >= balance.RankStar2)
                return 2;
            return Score >= balance.RankStar1 ? 1 : 0;
        }
    }

    public override void ApplySettings()
    {
        base.ApplySettings();

        SetRankingStar(StarCountFromScore);

        maskTexture.material.color = maskColor;

        var friend = FriendPlayerData;
        if (friend != null)
        {
            // The player's own row offers neither visiting nor helping.
            if (friend.playerId == LSGameManager.GameContext.Player.Id)
            {
                visitButton.SetActive(false);
                heartIcon.SetActive(false);
            }
            else
            {
                visitButton.SetActive(true);
                // 最後に助ける(された)時間からカウント状態に戻るまでに１日経っているかチェックする
                var isCounting = SE9Singleton<LSFriendHelpManager>.Instance.CanHelpFriend(friend.playerId);
                heartIcon.SetActive(isCounting);
            }
        }
    }

    void SetRankingStar(int count)
    {
        // Only the first count stars are switched on and none are switched off, so the list needs
        // at least 8 entries for the top rank.
        for (int i = 0; i < count; ++i)
        {
            starObjectList[i].SetActive(true);
        }
    }

    void ButtonVisit_Tap(GameObject sender)
    {
        LSFriend p = FriendPlayerData;

        LSGameManager.Instance.ChangeFriendScene(p.playerId);

        SE9UIManager.DismissAllWindow(true);
        SE9UIManager.DismissAllListView();
    }

    public void ShowMask()
    {
        maskTexture.gameObject.SetActive(true);
    }

    public void HideMask()
    {
        maskTexture.gameObject.SetActive(false);
    }
}
