/*
 * Exposes a clothing entry covering the ear-or-hat through item layers as eleven sprites, each
 * resolved by the inherited GetSprite, and attaches them to a CharacterSprite. It matches the full
 * item minus the two shoe parts.
 */
using System.Diagnostics.Contracts;
using TallaZa.Data;

public class FullWithoutShoesClothTableItem : Cloth
{
    /// <summary>
    /// Sprites are looked up anew on every read through GetSprite; none are cached.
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

    /// <summary>
    /// Attaches the eleven parts in the order Reserve, ear-or-hat, sleeves, shirt, pants, bottom,
    /// item, with the same merge flag on every call. It never passes a shoe part type.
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
    }
}
