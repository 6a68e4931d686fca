/// <summary>
/// 招待成功報酬の種類 (InviteSuccessReward.InviteType に保存される値)。
/// InviteRewardType と同じ番号で、報酬が何で支払われるかを表す。
/// </summary>
public static class InviteType
{
	public const int Marble	= (int)InviteRewardType.Normal;		// 通常の招待: マーブル
	public const int Coin	= (int)InviteRewardType.Campaign;	// キャンペーン: コインとアイテム
	public const int Heart	= (int)InviteRewardType.Invited;	// 招待された側: ハート
}
