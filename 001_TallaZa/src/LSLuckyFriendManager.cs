/*
 * Runs the "lucky friend" reward, which can be given once per help reset. Init checks
 * CanLuckyFriend and shows a reward animation panel. Closing the panel calls the present API for
 * the friend. On success it records the time for that ID and starts a coroutine that sends a LINE
 * message, grants the player's own reward, logs marble rewards, saves one frame later and shows
 * the reward dialog. Init must run before CanLuckyFriend, because Init is where playerData is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 友達ガチャシステムを取り扱うマネージャクラス
/// </summary>
public class LSLuckyFriendManager : SE9Singleton<LSLuckyFriendManager>
{
    /// <summary>
    /// Maps a friend's player ID to when the lucky friend reward was last granted for them.
    /// CanLuckyFriend compares this time with the latest help reset time.
    /// </summary>
    public Dictionary<int, DateTime> friendIdsToLastLuckyFriendDateTime = new Dictionary<int, DateTime>();

    private PlayerItemPresent presentLuckyFriendItemData;
    private Player playerData;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init()
    {
        // A new present object is made on each Init and is filled in later by
        // LuckyFriendRewardToFriend.
        presentLuckyFriendItemData = new PlayerItemPresent();
        playerData = LSGameManager.GameContext.ActiveStreet.Player;

        if (CanLuckyFriend())
        {
            var rewardAnimationPanel = SE9UIManager.CreateWindow<LSLuckyFriendRewardAnimationPanel>(string.Empty, true);
            // The panel shows the reward stored on the player data. The friend's present is sent
            // only when the panel closes.
            rewardAnimationPanel.Reward = playerData.LuckyFriendRewardData;
            rewardAnimationPanel.OnClose += () =>
            {
                LuckyFriendRewardToFriend();
            };
            rewardAnimationPanel.Show(false);
        }
    }

    /// <summary>
    /// プレイヤーに報酬付与
    /// </summary>
    /// <returns>The friend reward to me.</returns>
    private IEnumerator LuckyFriendRewardToMe()
    {
        //ライン友達へのメッセージ送信
        yield return StartCoroutine(SE9Singleton<LSMyProfileController>.Instance.Load(false));

        LSFriendManager friendManager = SE9Singleton<LSFriendManager>.Instance;
        if (friendManager.Cached)
        {
            HSPProfile profile = SE9Singleton<LSMyProfileController>.Instance.MyProfile;

            if (profile != null)
            {
                // LuckyFriendMessage is a format string whose {0} receives the player's nickname.
                string title = string.Format(LSGameManager.GameContext.BalanceSettings.LuckyFriendMessage, profile.GetNickname());
                LSFriend friend = friendManager.FindByPlayerIdFromCache(LSGameManager.Instance.NowUserId(), false);
                SE9Singleton<LSLuckyFriendManager>.Instance.Init();
                LSHSPUtil.SendAppLinkLineMessage(friend, title, Localization.instance.Get("LINE_Title"));
            }
        }
        else
        {
            Debug.LogWarning("Friend data not yet loaded, so cannot send line message.");
        }

        LuckyFriendReward rewardData = playerData.LuckyFriendRewardData;
        // With no reward data the coroutine stops after the LINE step, so nothing is received,
        // saved or shown.
        if (rewardData == null)
        {
            UnityEngine.Debug.LogWarning("no rewards?");
            yield break;
        }
        var reward = rewardData.Reward;
        reward.Receive(LSGameManager.GameContext.Player.Context);
        // Only marble rewards are written to the cash payment log, with the reward quantity and
        // the LUCKY_FRIEND place code.
        if (reward.RewardType == LSReceivableRewardType.Marble)
        {
            APISingletonModel<LogCashPaymentAPI>.Instance.AddMarbleLog(
                10001,
                reward.Quantity,
                null,
                PaymentPlaceCode.LUCKY_FRIEND);
        }

        SE9UnityTools.CallAfterFrames(1, LSGameManager.Instance.SavePlayerData, this);

        LSLuckyFriendRewardDialog rewardDialog = SE9UIManager.CreateWindow<LSLuckyFriendRewardDialog>(string.Empty, true);
        rewardDialog.RewardData = rewardData;
        rewardDialog.Show(false);
    }

    /// <summary>
    /// 友達にアイテム付与
    /// </summary>
    private void LuckyFriendRewardToFriend()
    {
        presentLuckyFriendItemData.TargetPlayerId = LSGameManager.Instance.NowUserId();
        presentLuckyFriendItemData.ActionType = player_item_presents_action_type.LuckyFriend;
        APISingletonModel<PresentItemAPI>.Instance.PresentItemsToFriends(
            presentLuckyFriendItemData,
            new APICallback(response =>
                {
                    if (response.IsSucceeded)
                    {
                        int friendId = LSGameManager.Instance.NowUserId();
                        // The time is stored only on success. A failed call therefore leaves
                        // CanLuckyFriend unchanged and gives the player no reward of their own.
                        friendIdsToLastLuckyFriendDateTime[friendId] = LSDateTime.JapanNow;
                        StartCoroutine(LuckyFriendRewardToMe());
                    }
                }));
    }

    /// <summary>
    /// 今できるか
    /// </summary>
    /// <returns><c>true</c>, if can lucky friend was caned, <c>false</c> otherwise.</returns>
    public bool CanLuckyFriend()
    {
        DateTime luckyFriendDateTime;
        // A missing entry leaves luckyFriendDateTime at DateTime.MinValue, so any reset time
        // counts as later. For example, a reset at 05:00 today passes unless a reward was recorded
        // after 05:00.
        friendIdsToLastLuckyFriendDateTime.TryGetValue(LSGameManager.Instance.NowUserId(), out luckyFriendDateTime);

        LSFriend friend = SE9Singleton<LSFriendManager>.Instance.FindByPlayerIdFromCache(LSGameManager.Instance.NowUserId());

        // All three must hold: the friend is in the cache, the player data flags IsLuckyFriend,
        // and the last help reset is after the last reward for this ID.
        return friend != null && playerData.IsLuckyFriend && SE9Singleton<LSFriendHelpManager>.Instance.GetLatestResetHelpTime() > luckyFriendDateTime;
    }
}
