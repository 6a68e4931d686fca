/// <summary>
/// Icon kinds, with None first so it is the default value.
/// </summary>
public enum IconType {
    None,
    Bucket,
    Feather,
    Mushroom,
    Dango,
    Stone,
    Herb,
    GreenLeaf,
    PurpleLeaf,
    Kinomi1,
    Kinomi2,
    Kinomi3
}
