/*
 * Helpers for SpriteStudio parts: they swap a part's image for a sprite from an NGUI atlas, look
 * up a part by name, and copy an animation asset's settings into a new instance.
 */
using UnityEngine;

public class SE9SpriteStudioUtils
{
    /// <summary>
    /// The part takes the atlas material, and the sprite's inner rect becomes its UV area. With
    /// keepOriginalSize, the new area is scaled so the padded outer sprite would fill the old
    /// picture area.
    /// </summary>
    public static void ReplaceSsPartWithNGUISprite(SsPart part, UIAtlas atlas, UIAtlas.Sprite nguiSprite, bool keepOriginalSize = true) {
        var uv = SpriteRect(atlas, nguiSprite);

        var texture = atlas.texture;
        part.ChangeMaterial(atlas.spriteMaterial, texture.width, texture.height);

        var partRes = part._res;

        Vector2 areaScale;
        if (keepOriginalSize) {
            var width = nguiSprite.outer.width * (1f + nguiSprite.paddingLeft + nguiSprite.paddingRight);
            var height = nguiSprite.outer.height * (1f + nguiSprite.paddingTop + nguiSprite.paddingBottom);
            var oldSize = partRes.PicArea.WH();
            // For example, outer 100x50 with left and right padding 0.1 each, and no vertical
            // padding, gives a padded size of 120x50. An old area of 60x30 then gives a scale of
            // 0.5 by 0.6.
            areaScale = new Vector2(oldSize.x / width, oldSize.y / height);
        }
        else {
            areaScale = Vector2.one;
        }

        var newSize = new Vector2(uv.width * areaScale.x, uv.height * areaScale.y);

        // The origin shifts by the left and top padding, measured in outer-size units times the
        // area scale, so the inner rect is placed relative to the old origin.
        var newOrigin = new Vector2(
            partRes.OriginX - nguiSprite.paddingLeft * nguiSprite.outer.width * areaScale.x,
            partRes.OriginY - nguiSprite.paddingTop * nguiSprite.outer.height * areaScale.y);

        part.ChangePicArea(uv, newSize, newOrigin);

        part.Sprite.RequireRecalculate = true;
    }

    private static SsAnimation CopyAnimation(SsAnimation oldAnim) {
        var newAnim = ScriptableObject.CreateInstance("SsAnimation") as SsAnimation;

        newAnim.UseScaleFactor = oldAnim.UseScaleFactor;
        newAnim.ScaleFactor = oldAnim.ScaleFactor;
        newAnim.FPS = oldAnim.FPS;
        newAnim.EndFrame = oldAnim.EndFrame;
        newAnim.hvFlipForImageOnly = oldAnim.hvFlipForImageOnly;
        newAnim.ImageList = oldAnim.ImageList;
        newAnim.PartList = oldAnim.PartList;
        newAnim.ImportedTime = oldAnim.ImportedTime;
        newAnim.ImportedTimeHigh = oldAnim.ImportedTimeHigh;

        return newAnim;
    }

    /// <summary>
    /// Returns the first part whose resource name matches, or null when none does or the array is
    /// empty.
    /// </summary>
    public static SsPart FindPart(SsPart[] partList, string partName) {
        foreach (var part in partList) {
            if (part._res.Name == partName) {
                return part;
            }
        }
        return null;
    }

    private static Rect SpriteRect(UIAtlas atlas, UIAtlas.Sprite nguiSprite) {
        return nguiSprite.inner;
    }
}
