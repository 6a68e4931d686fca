/*
 * Sets this object's local scale to a texture size times scale. The size comes from an
 * ITextureSizeGettable component on the same object when one exists, and otherwise from the
 * UITexture's mainTexture. Resize runs from Start, from each later enable, and from OnValidate
 * when inspector values change.
 */
using UnityEngine;

[RequireComponent(typeof(UITexture))]
[ExecuteInEditMode]
public class LSUITextureScaler : MonoBehaviour 
{
    public UITexture    uiTex;
    public  float       scale   = 1f;

    ITextureSizeGettable texSizeGetter;

    bool    started;

    public void Resize()
    {
        if(uiTex == null) { return; }

        var size = GetTextureSize() * scale;
        // A zero size is replaced by a tiny one so that localScale never becomes exactly zero.
        if(size.magnitude == 0) {
            size = new Vector2(0.0001f, 0.0001f);
        }

        gameObject.transform.localScale = new Vector3(size.x, size.y, 1f);
    }

    /// <summary>
    /// The interface component takes priority over the texture's own dimensions. It is looked up
    /// lazily and cached.
    /// </summary>
    Vector2 GetTextureSize() {
        if(texSizeGetter == null) {
            texSizeGetter = (ITextureSizeGettable)GetComponent(typeof(ITextureSizeGettable));
        }

        if(texSizeGetter != null) {
            return texSizeGetter.GetTextureSize();
        }

        if(uiTex != null && uiTex.mainTexture != null) {
            var tex = uiTex.mainTexture;
            return new Vector2(tex.width, tex.height);
        }

        return Vector2.zero;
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

    /// <summary>
    /// Fills the references before resizing, so edits in the inspector take effect even before
    /// Start has run.
    /// </summary>
    public void OnValidate()
    {
        if(uiTex == null) {
            uiTex = GetComponent<UITexture>();
        }

        if(texSizeGetter == null) {
            texSizeGetter = (ITextureSizeGettable)GetComponent(typeof(ITextureSizeGettable));
        }

        this.Resize();
    }
}
