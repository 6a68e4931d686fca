/// <summary>
/// Values start at 1, so the default zero matches no member.
/// </summary>
public enum InviteRewardType {
    Normal = 1,
    Campaign = 2,
    Invited = 3
}
