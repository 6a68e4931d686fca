/// <summary>
/// いま表示している街のデータの持ち主 (LSGameManager.CurrentData)。
/// </summary>
public enum DataType
{
	Main,		// 起動直後 (まだどの街も開いていない)
	Player,		// 自分の街
	Friend,		// 友だちの街
	Visitor,	// NPC の訪問先の街
}
