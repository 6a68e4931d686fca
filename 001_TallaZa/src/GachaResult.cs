/// <summary>
/// Gacha の抽選結果。
/// </summary>
public class GachaResult<T>
{
	/// <summary>当たったキー</summary>
	public T giftKey;
}
