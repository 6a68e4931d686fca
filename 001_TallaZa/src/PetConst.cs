/// <summary>
/// ペットが友だちの街を手伝ったときの定数。
/// </summary>
public static class PetConst
{
	/// <summary>建設中の建物の完了を早める秒数</summary>
	public const int HELPED_CONSTRUST_HURRY_SECONDS = 60 * 60;
	/// <summary>アイテム生産の完了を早める秒数</summary>
	public const int HELPED_GENERATE_HURRY_SECONDS = 60 * 60;
}
