/*
 * Reports whether it can be played; PlayBy returns an IEnumerator for a character.
 */
using System.Collections;

public interface IPlayableBuilding
{
    bool CanPlay { get; }
    IEnumerator PlayBy(ICharacter character);
}
