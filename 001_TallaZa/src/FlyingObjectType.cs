/// <summary>
/// ステータスバーへ飛んでいくもの (FlyingStatusObjectManager / StatusMotion)。
/// </summary>
public enum FlyingObjectType
{
	Coin,
	Star,
	Melody,
}
