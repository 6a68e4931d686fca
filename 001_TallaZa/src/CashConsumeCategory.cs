/// <summary>
/// 有償通貨ログ (LogCashPaymentAPI.AddMarbleLog) の item_id に入れる分類。
/// </summary>
public static class CashConsumeCategory
{
	/// <summary>ラッキーフレンドの来訪で得たマーブル (マーブルのアイテム ID)</summary>
	public const int LUCKY_FRIEND_ARRIVAL = (int)items_id.Marble;
}
