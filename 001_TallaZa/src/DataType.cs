/// <summary>
/// いま表示している街のデータの持ち主 (LSGameManager.CurrentData)。
/// </summary>
public enum DataType
{
	Main,			// NPC の街 (プレイヤー ID 2)
	Player,			// 自分の街
	Friend,			// 友だちの街
	Visitor = Main,	// NPC の街の別名 (ChangeFriendScene が付ける)
}
