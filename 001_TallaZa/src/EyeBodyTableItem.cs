/// <summary>
/// Exposes the four eye sprites of a body table row, front and back in opened and closed states,
/// each fetched with GetSprite on every read, and attaches them to a character sprite.
/// </summary>
public class EyeBodyTableItem : Body, IEyeBody
{
    public Sprite EyeFrontOpened
    {
        get
        {
            return GetSprite(EyeF1SpriteId);
        }
    }

    public Sprite EyeFrontClosed
    {
        get
        {
            return GetSprite(EyeF2SpriteId);
        }
    }

    public Sprite EyeBackOpened
    {
        get
        {
            return GetSprite(EyeB1SpriteId);
        }
    }

    public Sprite EyeBackClosed
    {
        get
        {
            return GetSprite(EyeB2SpriteId);
        }
    }

    /// <summary>
    /// Front parts go before back parts and opened before closed; merge is passed through to each
    /// call.
    /// </summary>
    public override void AttachPartsTo(CharacterSprite sprite, bool merge = true) {
        AttachIfNotNull(sprite, CharacterPartType.EyeFrontOpened, EyeFrontOpened, merge);
        AttachIfNotNull(sprite, CharacterPartType.EyeFrontClosed, EyeFrontClosed, merge);
        AttachIfNotNull(sprite, CharacterPartType.EyeBackOpened, EyeBackOpened, merge);
        AttachIfNotNull(sprite, CharacterPartType.EyeBackClosed, EyeBackClosed, merge);
    }
}
