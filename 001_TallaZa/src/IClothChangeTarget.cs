using System.Collections.Generic;

/// <summary>
/// 着せ替えできるキャラクター (住人 PlayerCharacter、NPC の着せ替え PlayerNpcCustomPart)。
/// </summary>
public interface IClothChangeTarget : ICharacterPartsContainer
{
	/// <summary>名前</summary>
	string Name { get; }

	/// <summary>この分類で選べる服</summary>
	IEnumerable<IClothChangeUnit> GetAvailableClothes(ClothChangeClass clothClass, Cloth.SelectionSituation situation);
}
