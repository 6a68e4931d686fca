/*
 * Combines the base, mouth and eye parts of a body table row into one item that exposes all
 * sixteen sprites through GetSprite lookups. AttachPartsTo hands every part to a character sprite,
 * and GetAllSprites enumerates the same sixteen in the same order.
 * GetRequiredAssetBundlesForSprite builds on that enumeration to list the asset bundles that the
 * non-null sprites need.
 */
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;

/// <summary>
/// Implements all three body interfaces, so it can stand in wherever a base, mouth or eye body is
/// expected.
/// </summary>
public class FullBodyTableItem : Body, IBaseBody, IMouthBody, IEyeBody
{
    public Sprite FaceFront
    {
        get
        {
            return GetSprite(FaceF1SpriteId);
        }
    }

    public Sprite FaceFrontSad
    {
        get
        {
            return GetSprite(FaceF2SpriteId);
        }
    }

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
    /// Attaches the ten base parts in the same order as BaseBodyTableItem, then the two face parts
    /// as in MouthBodyTableItem, then the four eye parts as in EyeBodyTableItem.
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
        AttachIfNotNull(sprite, CharacterPartType.FaceFront, FaceFront, merge);
        AttachIfNotNull(sprite, CharacterPartType.FaceFrontSad, FaceFrontSad, merge);
        AttachIfNotNull(sprite, CharacterPartType.EyeFrontOpened, EyeFrontOpened, merge);
        AttachIfNotNull(sprite, CharacterPartType.EyeFrontClosed, EyeFrontClosed, merge);
        AttachIfNotNull(sprite, CharacterPartType.EyeBackOpened, EyeBackOpened, merge);
        AttachIfNotNull(sprite, CharacterPartType.EyeBackClosed, EyeBackClosed, merge);
    }

    /// <summary>
    /// Yields all sixteen getters in AttachPartsTo order, null results included; because this is an
    /// iterator, each enumeration calls GetSprite again for every part.
    /// </summary>
    public IEnumerable<Sprite> GetAllSprites()
    {
        yield return HandFront;
        yield return HandBack;
        yield return FaceBack;
        yield return Head;
        yield return FootFront;
        yield return FootBack;
        yield return LegFront;
        yield return LegBack;
        yield return Body;
        yield return Tail;
        yield return FaceFront;
        yield return FaceFrontSad;
        yield return EyeFrontOpened;
        yield return EyeFrontClosed;
        yield return EyeBackOpened;
        yield return EyeBackClosed;
    }

    /// <summary>
    /// Drops null sprites, then sprites whose AssetBundleData is null, and yields the rest without
    /// removing duplicates; for example, with 4 null sprites and 2 lacking bundle data, 10 entries
    /// come back. The query is deferred, so no lookup happens until it is enumerated.
    /// </summary>
    public IEnumerable<AssetBundleData> GetRequiredAssetBundlesForSprite()
    {
        return GetAllSprites().Where(x => x != null).Select(x => x.AssetBundleData).Where(x => x != null);
    }
}
