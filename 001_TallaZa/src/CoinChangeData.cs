using System;

/// <summary>
/// コイン交換所の 1 メニュー: 何マーブルを何コインに換えるか。
/// </summary>
[Serializable]
public class CoinChangeData
{
	/// <summary>使うマーブルの数</summary>
	public int marble;

	/// <summary>おまけのコイン</summary>
	public int bonusCoin;

	/// <summary>マーブル消費で送るアイテム種別コード</summary>
	public string itemTypeCode;
}
