using System;
using System.Collections.Generic;

/// <summary>
/// コイン交換所のメニュー (LSShopExchangeMenuController がインスペクタで持つ)。
/// </summary>
[Serializable]
public class CoinChangeMenuData
{
	/// <summary>交換メニューの並び</summary>
	public List<CoinChangeData> coinChangeDataList = new List<CoinChangeData>();

	/// <summary>1 マーブルで交換できるコインの数 (おまけは含まない)</summary>
	public int unitMarble;
}
