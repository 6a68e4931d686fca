/// <summary>ほかほか報酬（アイテム）</summary>
public class HarapekoRewardItem : HarapekoRewardBase
{
    /// <inheritdoc/>
    public override HarapekoRewardType Type { get { return HarapekoRewardType.Item; } }

    /// <summary>アイテム</summary>
    public Item Item { get; set; }

    /// <inheritdoc/>
    public override void GetReceived()
    {
        // Credits Quantity of Item to the street's player inventory; Item is whatever Create
        // stored, which can be null.
        LSGameManager.GameContext.Street.PlayerItems.IncrementItem(this.Item, this.Quantity);
    }
}
