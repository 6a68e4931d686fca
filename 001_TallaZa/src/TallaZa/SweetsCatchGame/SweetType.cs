/*
 * Distinguishes hearts from items in the sweets catch game.
 */
namespace TallaZa.SweetsCatchGame
{

    public enum SweetType
    {
        Heart,
        Item
    }

}
