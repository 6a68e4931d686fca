/// <summary>
/// Exposes a UIAtlas, one UIAtlas.Sprite and a name string.
/// </summary>
public interface ISpriteImage {
    UIAtlas Atlas { get; }
    UIAtlas.Sprite Sprite { get; }
    string Name { get; }
}
