/// <summary>
/// Exposes the ten base body parts of a body table row as sprites, each looked up by GetSprite from
/// its own sprite id, and hands them to a character sprite through AttachPartsTo.
/// </summary>
public class BaseBodyTableItem : Body, IBaseBody
{
    /// <summary>
    /// Each getter resolves its id on every read and this class keeps no Sprite field, so results
    /// follow whatever GetSprite returns at that moment.
    /// </summary>
    public Sprite Head
    {
        get
        {
            return GetSprite(HeadSpriteId);
        }
    }

    public Sprite FaceBack
    {
        get
        {
            return GetSprite(FaceBSpriteId);
        }
    }

    public Sprite Body
    {
        get
        {
            return GetSprite(BodySpriteId);
        }
    }

    public Sprite HandFront
    {
        get
        {
            return GetSprite(HandFSpriteId);
        }
    }

    public Sprite HandBack
    {
        get
        {
            return GetSprite(HandBSpriteId);
        }
    }

    public Sprite FootFront
    {
        get
        {
            return GetSprite(FootFSpriteId);
        }
    }

    public Sprite FootBack
    {
        get
        {
            return GetSprite(FootBSpriteId);
        }
    }

    public Sprite LegFront
    {
        get
        {
            return GetSprite(LegFSpriteId);
        }
    }

    public Sprite LegBack
    {
        get
        {
            return GetSprite(LegBSpriteId);
        }
    }

    public Sprite Tail
    {
        get
        {
            return GetSprite(TailSpriteId);
        }
    }

    /// <summary>
    /// Passes each of the ten parts to AttachIfNotNull under its matching CharacterPartType and
    /// forwards merge unchanged; the getters run at call time, so every call looks each sprite up
    /// again instead of reusing earlier results.
    /// </summary>
    public override void AttachPartsTo(CharacterSprite sprite, bool merge = true) {
        AttachIfNotNull(sprite, CharacterPartType.HandFront, HandFront, merge);
        AttachIfNotNull(sprite, CharacterPartType.HandBack, HandBack, merge);
        AttachIfNotNull(sprite, CharacterPartType.FaceBack, FaceBack, merge);
        AttachIfNotNull(sprite, CharacterPartType.Head, Head, merge);
        AttachIfNotNull(sprite, CharacterPartType.FootFront, FootFront, merge);
        AttachIfNotNull(sprite, CharacterPartType.FootBack, FootBack, merge);
        AttachIfNotNull(sprite, CharacterPartType.LegFront, LegFront, merge);
        AttachIfNotNull(sprite, CharacterPartType.LegBack, LegBack, merge);
        AttachIfNotNull(sprite, CharacterPartType.Body, Body, merge);
        AttachIfNotNull(sprite, CharacterPartType.Tail, Tail, merge);
    }
}
