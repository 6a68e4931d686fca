/*
 * Copies the current sprite's pixel size into a UIStretch's initialSize and re-stretches it.
 * Update calls ReSize every frame, but the call returns early unless the atlas or the sprite entry
 * has changed since the last pass. OnEnable forces a full pass.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LSUIStretchSpriteSizeSetter : MonoBehaviour 
{
    public UIStretch    stretch     ;
    public UISprite     sprite      ;

    UIAtlas             lastAtlas       ;
    UIAtlas.Sprite      lastSpriteEntry ;

    void Update()
    {
        this.ReSize();
    }

    void OnEnable()
    {
        this.ReSize(force: true);
    }

    public void ReSize(bool force = false)
    {
        // Empty references fall back to components on the same object.
        if (stretch == null) { stretch = this.GetComponent<UIStretch>(); }
        if (sprite == null) { sprite = this.GetComponent<UISprite>(); }

        var atlasSprite = sprite.GetAtlasSprite();

        if(!force) {
            if( lastAtlas == sprite.atlas &&
                lastSpriteEntry == sprite.GetAtlasSprite()) { return; }
        }

        // The cache is written before the null check below. A missing atlas or sprite is therefore
        // not re-checked every frame until one of them changes.
        lastAtlas = sprite.atlas;
        lastSpriteEntry = atlasSprite;

        if( sprite.atlas == null || atlasSprite == null ) { return; }

        var uv  = sprite.outerUV;
        var pixel = NGUIMath.ConvertToPixels(uv,sprite.mainTexture.width,sprite.mainTexture.height , false);

        stretch.initialSize = new Vector2( pixel.width, pixel.height );
        stretch.ReStretch();
    }
}
