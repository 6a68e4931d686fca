/// <summary>
/// ペットが持ち帰ったアイテムの状態 (PlayerPetBroughtStatus.Status)。
/// </summary>
public enum BroghtStatusType
{
	got		= 1,	// 持ち帰った (まだ受け取っていない)
	receive	= 2,	// 受け取り済み
}
