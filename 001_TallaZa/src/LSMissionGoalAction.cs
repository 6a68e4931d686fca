/*
 * Grants the rewards of a completed player mission and moves the mission to a closing status. The
 * base class takes the marble amount from the mission's RewardMarble.
 * ExecuteActionBeforeFirstRequest then adds coins, items and hearts, clears activity goals and
 * consumes required items, and sets the status last. GetDataDictionary saves the player mission id
 * as the only extra state.
 */
using TallaZa.Data;
using System.Collections.Generic;

/// <summary>
/// ミッション達成時のアクションのクラスです。
/// </summary>
public class LSMissionGoalAction : LSMarbleAddAction
{
    private const string DATA_KEY_PLAYER_MISSION_ID = "playerMissionId";

    private int playerMissionId;

    /// <summary>
    /// 指定されたプレイヤーミッションを持つ <see cref="LSMissionGoalAction"/> クラスのインスタンスを初期化します。
    /// </summary>
    public LSMissionGoalAction(GameContext context, PlayerMission playerMission)
        : base(context, LSMarbleActionType.MissionGoal, playerMission.RewardMarble)
    {
        if (playerMission == null)
        {
            throw new System.ArgumentNullException("playerMission");
        }

        // Only the id is stored; the mission is looked up again from the street data when the
        // action runs.
        this.playerMissionId = playerMission.Id;
    }

    public LSMissionGoalAction(GameContext context, Dictionary<string, object> data)
        : base(context, data)
    {
        // Unlike the sibling marble actions, this key is read directly as int.
        this.playerMissionId = LSMarbleAction.GetSafely<int>(data, DATA_KEY_PLAYER_MISSION_ID);
    }

    protected override void ExecuteActionBeforeFirstRequest()
    {
        // Reads the global game context rather than Context, and throws if any of the four tables
        // it needs is not yet loaded.
        var street = LSGameManager.GameContext.Street;
        if (street == null || street.PlayerMissions == null || street.PlayerItems == null || street.Player == null)
        {
            throw new System.InvalidOperationException("player data not yet loaded");
        }

        var playerMissionsTable = street.PlayerMissions;
        var playerMissionsItem = playerMissionsTable.Get(this.playerMissionId);

        // If the player mission or its master mission is gone, a warning is logged, no reward is
        // granted and the status stays unchanged.
        if (playerMissionsItem == null)
        {
            UnityEngine.Debug.LogWarning("player mission deleted?");
            return;
        }

        var masterMission = playerMissionsItem.Mission;
        if (masterMission == null)
        {
            UnityEngine.Debug.LogWarning("master mission deleted?");
            return;
        }

        var playerItemTable = street.PlayerItems;
        var player = street.Player;
        var reward = masterMission.Reward;

        if (reward != null)
        {
            // The coin change is tagged with the master mission id, e.g. mission 12 gives
            // "COMPLETE_MISSION_12".
            player.AddCoin((ProtectedInteger)SE9Utility.Instance.ConverNullableInteger(reward.Coin), "COMPLETE_MISSION_" + masterMission.Id);

            // アイテム
            if (reward.RewardItems != null)
            {
                foreach (var eachReward in reward.RewardItems)
                {
                    if (eachReward.Item == null)
                    {
                        continue;
                    }
                    playerItemTable.IncrementItem(eachReward.Item, eachReward.Quantity);
                }
            }

            // ハート
            player.AddHeart(SE9Utility.Instance.ConverNullableInteger(reward.Heart));
        }

        // 目標設定の中身を処理する
        foreach (var goal in masterMission.MissionGoals)
        {
            if (goal.GoalType == mission_goals_goal_type.Activity)
            {
                // Activities are removed by player mission id, once for each Activity-type goal.
                street.PlayerActivities.RemoveActivity(playerMissionsItem.Id);
            }

            // 目標にたどり着くためにアイテムを失うことが必要な場合
            if (goal.LoseItem == 1)
            {
                // アイテムを減らす
                if (goal.ItemId.HasValue)
                {
                    // Items are removed only when LoseItem is 1 and an item id is set; the amount
                    // is the goal's Count.
                    playerItemTable.DecrementItem(goal.ItemId.Value, goal.Count.Value, PlayerHadItemUsedType.Mission);
                }
            }
        }

        // クリア状態から保留状態にステータスを変更
        playerMissionsItem.Status = player_missions_status.WaitingClosingStage;
    }

    public override Dictionary<string, object> GetDataDictionary()
    {
        var result = base.GetDataDictionary();
        result[DATA_KEY_PLAYER_MISSION_ID] = this.playerMissionId;
        return result;
    }
}
