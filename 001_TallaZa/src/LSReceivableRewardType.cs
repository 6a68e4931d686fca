/*
 * Reward kinds marked with CodeGenerator_EntityFieldType; None is zero and Item is 5.
 */
using TallaZa.CodeGenerator;

[CodeGenerator_EntityFieldType]
public enum LSReceivableRewardType
{
    None,
    Medal,
    Coin,
    Heart,
    Marble,
    Item
}
