/// <summary>
/// 占いの結果。
/// </summary>
public class FortuneTellingResult
{
	/// <summary>当たった景品</summary>
	public GachaItem gachaInfo;

	/// <summary>当たりの珍しさ</summary>
	public FortuneTelling.RareRank rareRank;
}
