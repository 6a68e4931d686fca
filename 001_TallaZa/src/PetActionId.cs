/// <summary>
/// よそのペットへのアクションの ID (PetOtherActions テーブルの id、ActionToOtherPetAPI で送る値)。
/// </summary>
public static class PetActionId
{
	public const int NadeNade	= 1;	// なでなで
	public const int PenPen		= 2;	// ぺんぺん
	public const int GiveMeal	= 3;	// ごはんをあげる
}
