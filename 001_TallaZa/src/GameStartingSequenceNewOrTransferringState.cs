/// <summary>
/// 起動時に判定する、新規プレイヤーか引き継ぎプレイヤーか。
/// </summary>
public enum GameStartingSequenceNewOrTransferringState
{
	UndecidableNewOrTransferringPlayer,	// まだ決まっていない
	ExistingPlayer,						// 端末にデータがある
	NewPlayer,							// 新規
	TransferringPlayer,					// 引き継ぎ
}
