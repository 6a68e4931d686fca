/// <summary>
/// 着せ替えの分類。NpcFull 以外は clothes_clothes_class の同名の値に対応する (PlayerCharacter.GetAvailableClothes)。
/// </summary>
public enum ClothChangeClass
{
	Hat					= 1,	// 帽子
	BodyCloth			= 2,	// 上半身
	Shoes				= 3,	// 靴
	Full				= 4,	// 上下被るもの（ワンピース等）
	FullWithoutShoes	= 5,	// 靴以外
	NpcFull				= 6,	// NPC の衣装一式
}
