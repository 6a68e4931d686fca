/// <summary>
/// 建物の購入・アップグレードで支払えなかったときの理由。
/// PlayerBuildingSet.CheckPayBuildingCost / BuyBuilding / PayAndUpgradeBuilding が返す。
/// </summary>
public class BuyErrorInformation
{
	public enum ErrorType
	{
		None = 0,		// 支払える (エラーなし)
		OK = None,
		Coin,			// コインが足りない
		Item,			// 素材が足りない
		Marble,			// マーブルが足りない (shortOfAmount に不足数)
		MarbleRequest,	// マーブル消費の通信が失敗した (marbleActionResult に結果)
	}

	/// <summary>エラーの種類</summary>
	public ErrorType type = ErrorType.None;

	/// <summary>不足している量</summary>
	public int shortOfAmount;

	/// <summary>マーブルを使った場合の結果 (使っていなければ null)</summary>
	public LSMarbleActionResult marbleActionResult;
}
