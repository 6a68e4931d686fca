/// <summary>
/// A character and parts container that also exposes a characters_id.
/// </summary>
public interface INpc : ICharacter, ICharacterPartsContainer
{
    characters_id CharacterId { get; }
}
