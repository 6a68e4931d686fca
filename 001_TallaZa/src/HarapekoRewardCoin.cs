/// <summary>ほかほか報酬（コイン）</summary>
public class HarapekoRewardCoin : HarapekoRewardBase
{
    /// <inheritdoc/>
    public override HarapekoRewardType Type { get { return HarapekoRewardType.Coin; } }

    /// <inheritdoc/>
    public override void GetReceived()
    {
        // The comment passed to AddCoin ends with the Harapeko Id, or "0" when no Harapeko was
        // set; for example, Id 12 gives COMPLETE_HARAPEKO_12.
        string comment = "COMPLETE_HARAPEKO_" + (this.Harapeko != null ? this.Harapeko.Id.ToString() : "0");
        LSGameManager.GameContext.Player.AddCoin(this.Quantity, comment);
    }
}
