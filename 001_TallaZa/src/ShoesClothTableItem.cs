/*
 * Exposes a shoe entry as front and back shoe sprites, attaches them to a CharacterSprite with the
 * caller's merge flag, and lists the asset bundles they need.
 */
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using TallaZa.Data;
using System.Linq;

public class ShoesClothTableItem : Cloth
{
    public Sprite ShoesFront
    {
        get { return GetSprite(this.ShoesFSpriteId); }
    }

    public Sprite ShoesBack
    {
        get { return GetSprite(this.ShoesBSpriteId); }
    }

    public override void AttachPartsTo(CharacterSprite sprite, bool merge = true)
    {
        this.AttachIfNotNull(sprite, CharacterPartType.ShoesFront, this.ShoesFront, merge);
        this.AttachIfNotNull(sprite, CharacterPartType.ShoesBack, this.ShoesBack, merge);
    }

    public IEnumerable<Sprite> GetAllSprites()
    {
        yield return this.ShoesFront;
        yield return this.ShoesBack;
    }

    /// <summary>
    /// Skips null sprites, then null AssetBundleData. When both shoes share one bundle, that bundle
    /// is returned twice.
    /// </summary>
    public System.Collections.Generic.IEnumerable<AssetBundleData> GetRequiredAssetBundlesForSprite()
    {
        return GetAllSprites().Where(x => x != null).Select(x => x.AssetBundleData)
            .Where(x => x != null);
    }
}
