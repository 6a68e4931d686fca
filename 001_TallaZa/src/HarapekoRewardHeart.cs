/// <summary>ほかほか報酬（ハート）</summary>
public class HarapekoRewardHeart : HarapekoRewardBase
{
    /// <inheritdoc/>
    public override HarapekoRewardType Type { get { return HarapekoRewardType.Heart; } }

    /// <inheritdoc/>
    public override void GetReceived()
    {
        // Adds Quantity hearts to the global player; no Harapeko or comment is recorded with them.
        LSGameManager.GameContext.Player.AddHeart(this.Quantity);
    }
}
