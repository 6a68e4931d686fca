/*
 * Exposes one clothing entry as up to nine character sprites, each looked up from its own sprite
 * id through the inherited GetSprite. AttachPartsTo hands them to a CharacterSprite, one
 * CharacterPartType slot per property. GetAllSprites and GetRequiredAssetBundlesForSprite let a
 * caller find which asset bundles those sprites come from.
 */
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using TallaZa.Data;
using System.Linq;

public class BodyClothTableItem : Cloth
{
    /// <summary>
    /// Each getter calls GetSprite again on every read; nothing is cached in this class.
    /// </summary>
    public Sprite Reserve
    {
        get { return GetSprite(this.ReserveSpriteId); }
    }

    public Sprite SleeveFront
    {
        get { return GetSprite(this.SleeveFSpriteId); }
    }

    public Sprite SleeveBack
    {
        get { return GetSprite(this.SleeveBSpriteId); }
    }

    public Sprite ShirtFront
    {
        get { return GetSprite(this.ShirtFSpriteId); }
    }

    public Sprite ShirtBack
    {
        get { return GetSprite(this.ShirtBSpriteId); }
    }

    public Sprite Pants
    {
        get { return GetSprite(this.PantsSpriteId); }
    }

    public Sprite BottomFront
    {
        get { return GetSprite(this.BottomFSpriteId); }
    }

    public Sprite BottomBack
    {
        get { return GetSprite(this.BottomBSpriteId); }
    }

    public Sprite Item
    {
        get { return GetSprite(this.ItemSpriteId); }
    }

    /// <summary>
    /// Attaches the nine parts in a fixed order, from Reserve to Item, passing the caller's merge
    /// flag unchanged to every call.
    /// </summary>
    public override void AttachPartsTo(CharacterSprite sprite, bool merge = true)
    {
        this.AttachIfNotNull(sprite, CharacterPartType.Reserve, this.Reserve, merge);
        this.AttachIfNotNull(sprite, CharacterPartType.SleeveFront, this.SleeveFront, merge);
        this.AttachIfNotNull(sprite, CharacterPartType.SleeveBack, this.SleeveBack, merge);
        this.AttachIfNotNull(sprite, CharacterPartType.ShirtFront, this.ShirtFront, merge);
        this.AttachIfNotNull(sprite, CharacterPartType.ShirtBack, this.ShirtBack, merge);
        this.AttachIfNotNull(sprite, CharacterPartType.Pants, this.Pants, merge);
        this.AttachIfNotNull(sprite, CharacterPartType.BottomFront, this.BottomFront, merge);
        this.AttachIfNotNull(sprite, CharacterPartType.BottomBack, this.BottomBack, merge);
        this.AttachIfNotNull(sprite, CharacterPartType.Item, this.Item, merge);
    }

    /// <summary>
    /// Yields all nine sprites lazily, in the same order as AttachPartsTo, without filtering out
    /// nulls, so callers must check each entry.
    /// </summary>
    public IEnumerable<Sprite> GetAllSprites()
    {
        yield return this.Reserve;
        yield return this.SleeveFront;
        yield return this.SleeveBack;
        yield return this.ShirtFront;
        yield return this.ShirtBack;
        yield return this.Pants;
        yield return this.BottomFront;
        yield return this.BottomBack;
        yield return this.Item;
    }

    public System.Collections.Generic.IEnumerable<AssetBundleData> GetRequiredAssetBundlesForSprite()
    {
        // Nulls are dropped twice: first null sprites, then sprites whose AssetBundleData is null.
        // Duplicates are not removed, so two parts sharing one bundle yield it twice.
        return GetAllSprites().Where(x => x != null).Select(x => x.AssetBundleData)
            .Where(x => x != null);
    }
}
