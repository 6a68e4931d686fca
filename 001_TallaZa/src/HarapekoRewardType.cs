/// <summary>
/// ほかほか報酬の種類。サーバーの "kind" の値をそのまま変換する (HarapekoRewardBase.CreateFromDictionary)。
/// 値は confiscations_confiscation_type などと同じ通貨の番号。
/// </summary>
public enum HarapekoRewardType
{
	None	= 0,
	Coin	= 2,
	Heart	= 3,
	Marble	= 4,
	Item	= 5,
}
