/// <summary>
/// 着せ替えで選べる服 (Cloth、NPC の衣装一式 NpcClothChange)。並べ替えられる (LSClothChangePanel が OrderBy(x => x) で並べる)。
/// </summary>
public interface IClothChangeUnit : System.IComparable<IClothChangeUnit>
{
	/// <summary>値段の通貨</summary>
	clothes_price_type PriceType { get; }

	/// <summary>値段</summary>
	int Price { get; }

	/// <summary>このキャラクターが着ているか</summary>
	bool IsWornBy(IClothChangeTarget playerCharacter);

	/// <summary>このキャラクターに着せる</summary>
	void Dress(IClothChangeTarget playerCharacter);

	/// <summary>コインで買って着せる。コインが足りないか、コインで買えなければ false</summary>
	bool BuyByCoin(Player player, IClothChangeTarget playerCharacter);

	/// <summary>服のパーツをスプライトに貼る</summary>
	void AttachPartsTo(CharacterSprite sprite, bool merge = true);
}
