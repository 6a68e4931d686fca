/// <summary>
/// IClothChangeUnit の拡張
/// </summary>
public static class IClothChangeUnitExtensions
{
    /// <summary>
    /// PlayerCharacterが指定の服を着ているか
    /// </summary>
    /// <param name="clothChangeUnit">服</param>
    /// <returns>着ていたらtrue</returns>
    public static bool Wears(this IClothChangeTarget playerCharacter, IClothChangeUnit clothChangeUnit)
    {
        // Delegates to the unit, so the unit decides what counts as worn; a null unit throws.
        return clothChangeUnit.IsWornBy(playerCharacter);
    }

    /// <summary>
    /// PlayerCharacterを指定した服に着替える
    /// </summary>
    /// <param name="playerCharacter">着替えるキャラクター</param>
    /// <param name="clothChangeUnit">着る服</param>
    public static void DressIn(this IClothChangeTarget playerCharacter, IClothChangeUnit clothChangeUnit)
    {
        // The unit performs the change on the character, not the character itself.
        clothChangeUnit.Dress(playerCharacter);
    }
}
