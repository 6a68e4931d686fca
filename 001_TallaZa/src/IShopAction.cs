/// <summary>
/// Declares one callback taking the CharacterSprite when shopping is done.
/// </summary>
public interface IShopAction
{
    void OnShoppingDone(CharacterSprite characterSprite);
}
