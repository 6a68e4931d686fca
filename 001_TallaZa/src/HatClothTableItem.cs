/*
 * Exposes a hat entry as front and back ear-or-hat sprites, attaches them to a CharacterSprite,
 * and lists the asset bundles those sprites need.
 */
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using TallaZa.Data;
using System.Linq;

public class HatClothTableItem : Cloth
{
    public Sprite EarOrHatFront
    {
        get { return GetSprite(this.EarhatFSpriteId); }
    }

    public Sprite EarOrHatBack
    {
        get { return GetSprite(this.EarhatBSpriteId); }
    }

    public override void AttachPartsTo(CharacterSprite sprite, bool merge = true)
    {
        this.AttachIfNotNull(sprite, CharacterPartType.EarOrHatFront, this.EarOrHatFront, merge);
        this.AttachIfNotNull(sprite, CharacterPartType.EarOrHatBack, this.EarOrHatBack, merge);
    }

    /// <summary>
    /// Yields both sprites in attach order, nulls included. GetRequiredAssetBundlesForSprite drops
    /// null sprites and null bundles but keeps duplicates.
    /// </summary>
    public IEnumerable<Sprite> GetAllSprites()
    {
        yield return this.EarOrHatFront;
        yield return this.EarOrHatBack;
    }

    public System.Collections.Generic.IEnumerable<AssetBundleData> GetRequiredAssetBundlesForSprite()
    {
        return GetAllSprites().Where(x => x != null).Select(x => x.AssetBundleData)
            .Where(x => x != null);
    }
}
