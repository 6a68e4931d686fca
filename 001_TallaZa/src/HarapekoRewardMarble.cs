/// <summary>ほかほか報酬（マーブル）</summary>
public class HarapekoRewardMarble : HarapekoRewardBase
{
    /// <inheritdoc/>
    public override HarapekoRewardType Type { get { return HarapekoRewardType.Marble; } }

    /// <inheritdoc/>
    public override void GetReceived()
    {
        // Unlike coins, marbles are tagged with a fixed payment place code rather than a
        // per-Harapeko comment.
        LSGameManager.GameContext.Player.AddMarble(this.Quantity, PaymentPlaceCode.HARAPEKO_REWARD);
    }
}
