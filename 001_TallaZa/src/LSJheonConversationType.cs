/// <summary>
/// Two Jheon conversation kinds: requesting help and receiving a reward.
/// </summary>
public enum LSJheonConversationType
{
    RequestHelp,
    ReceiveReward
}
