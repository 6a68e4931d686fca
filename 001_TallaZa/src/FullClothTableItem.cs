/*
 * Exposes a full-body clothing entry as thirteen sprites, from Reserve through the ear-or-hat,
 * sleeve, shirt, pants, bottom, item and shoe layers. Each sprite is resolved from its sprite id
 * by the inherited GetSprite. AttachPartsTo pushes each one onto the matching CharacterPartType
 * slot of a CharacterSprite. Unlike the body, hat and shoes items, this one offers no way to list
 * its sprites or their asset bundles.
 */
using System.Diagnostics.Contracts;
using TallaZa.Data;
using UniLinq;

public class FullClothTableItem : Cloth
{
    /// <summary>
    /// Each getter resolves its sprite anew on every read; this class keeps no cache.
    /// </summary>
    public Sprite Reserve
    {
        get { return GetSprite(this.ReserveSpriteId); }
    }

    public Sprite EarOrHatFront
    {
        get { return GetSprite(this.EarhatFSpriteId); }
    }

    public Sprite EarOrHatBack
    {
        get { return GetSprite(this.EarhatBSpriteId); }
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

    public Sprite ShoesFront
    {
        get { return GetSprite(this.ShoesFSpriteId); }
    }

    public Sprite ShoesBack
    {
        get { return GetSprite(this.ShoesBSpriteId); }
    }

    /// <summary>
    /// Attaches all thirteen parts in a fixed order, ear-or-hat before the body layers and shoes
    /// last, forwarding the caller's merge flag to every call. Adding a part means adding both a
    /// property and a line here.
    /// </summary>
    public override void AttachPartsTo(CharacterSprite sprite, bool merge = true)
    {
        this.AttachIfNotNull(sprite, CharacterPartType.Reserve, this.Reserve, merge);
        this.AttachIfNotNull(sprite, CharacterPartType.EarOrHatFront, this.EarOrHatFront, merge);
        this.AttachIfNotNull(sprite, CharacterPartType.EarOrHatBack, this.EarOrHatBack, merge);
        this.AttachIfNotNull(sprite, CharacterPartType.SleeveFront, this.SleeveFront, merge);
        this.AttachIfNotNull(sprite, CharacterPartType.SleeveBack, this.SleeveBack, merge);
        this.AttachIfNotNull(sprite, CharacterPartType.ShirtFront, this.ShirtFront, merge);
        this.AttachIfNotNull(sprite, CharacterPartType.ShirtBack, this.ShirtBack, merge);
        this.AttachIfNotNull(sprite, CharacterPartType.Pants, this.Pants, merge);
        this.AttachIfNotNull(sprite, CharacterPartType.BottomFront, this.BottomFront, merge);
        this.AttachIfNotNull(sprite, CharacterPartType.BottomBack, this.BottomBack, merge);
        this.AttachIfNotNull(sprite, CharacterPartType.Item, this.Item, merge);
        this.AttachIfNotNull(sprite, CharacterPartType.ShoesFront, this.ShoesFront, merge);
        this.AttachIfNotNull(sprite, CharacterPartType.ShoesBack, this.ShoesBack, merge);
    }
}
