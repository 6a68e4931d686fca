/// <summary>
/// Icon codes are set explicitly and not in declaration order: Alice = 1 to Catapillar = 7, then
/// Cheshire = 11.
/// </summary>
[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum LeftIconType
{
    Alice = 1,
    Salome = 6,
    Catapillar = 7,
    Marc = 5,
    Lewis = 4,
    Hatter = 3,
    Chloe = 2,
    Cheshire = 11,
}
