/*
 * Adds review-reward marbles through the base marble action and, before the first request, sets
 * the player's ReceivedReviewReward to 2.
 */
using System.Collections.Generic;

public class LSReviewRewardAction : LSMarbleAddAction
{
    /// <summary>
    /// LSReviewRewardActionクラスのインスタンスを生成します。
    /// </summary>
    public LSReviewRewardAction(TallaZa.Data.GameContext context, int marbleAmount)
        : base(context, LSMarbleActionType.ReviewReward, marbleAmount)
    {
    }

    /// <summary>
    /// 指定されたデータ Dictionary から LSReviewRewardAction クラスのインスタンスを初期化します。
    /// </summary>
    public LSReviewRewardAction(TallaZa.Data.GameContext context, Dictionary<string, object> data)
        : base(context, data)
    {
    }

    protected override void ExecuteActionBeforeFirstRequest()
    {
        // Assigned directly, so the same value is written every time this action runs.
        Context.Player.ReceivedReviewReward = 2;
    }
}
