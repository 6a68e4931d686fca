/// <summary>
/// コイン獲得履歴のタグ (Player.AddCoin に渡す文字列)。
/// </summary>
public static class ItemLogGetType
{
	/// <summary>買い物できないお店を友だちが手伝ってくれた</summary>
	public const string SHOP_HELPED_BY_FRIEND_WHEN_SHOPPING_IMPOSSIBLE = "SHOP_HELPED_BY_FRIEND_WHEN_SHOPPING_IMPOSSIBLE";
}
