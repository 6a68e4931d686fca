/*
 * Sets this object's local scale to the sprite's pixel size in its atlas, multiplied by scale.
 * Resize runs once from Start and again on each later enable, because OnEnable skips it until
 * Start has set started.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(UISprite))]
public class LSUISpriteScaler : MonoBehaviour 
{
    public UISprite uiSprite;
    public  float   scale   = 1f;

    bool    started;
    
    public void Resize()
    {
        if(uiSprite == null) { return; }
        if(uiSprite.GetAtlasSprite() == null) { return; }
        
        // Sliced and tiled sprites are left unscaled and only logged.
        if(uiSprite.type == UISprite.Type.Sliced  || 
           uiSprite.type == UISprite.Type.Tiled) {
            Debug.LogWarning("cannot scale sliced or tiled sprite.");
            return;
        }

        var tex = uiSprite.mainTexture;
        if(tex != null) {
            var atlasTextureSize    = uiSprite.atlasTextureSize;
            var uv  = uiSprite.outerUV;
            // The outer UV rect is converted into atlas pixels. For example, a UV width of 0.25 in
            // a 512-pixel-wide atlas gives 128, and with scale 2 that gives localScale.x = 256.
            // The z scale is always 1.
            var pixelRect = NGUIMath.ConvertToPixels(
                                uv, 
                                (int)atlasTextureSize.x, 
                                (int)atlasTextureSize.y, 
                                true
                            );

            Vector3 newScale = new Vector3(pixelRect.width * scale , pixelRect.height * scale, 1f);
            gameObject.transform.localScale = newScale;
        }
    }

    void Start()
    {
        started = true;        
        this.Resize();
    }

    void OnEnable()
    {
        if(started) {
            this.Resize();
        }
    }
}
