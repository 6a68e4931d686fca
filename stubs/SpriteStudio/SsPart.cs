// Stand-in for SpriteStudio's SsPart: one part of a playing SsSprite, made from the animation's
// part resource. Keeps what the game changes on it (hidden, material, picture area) and can give
// a transform that sits under the sprite for things to be mounted on the part.
using UnityEngine;

public class SsPart
{
    public readonly SsPartRes _res;
    public readonly SsSprite Sprite;

    bool forceHidden;
    Material material;
    Vector2 textureSize;
    Rect uv;
    Vector2 size;
    Vector2 origin;
    Transform transform;

    public SsPart(SsSprite sprite, SsPartRes res)
    {
        Sprite = sprite;
        _res = res;
    }

    public void ForceHidden(bool hidden)
    {
        forceHidden = hidden;
    }

    /// <summary>The part's own transform under the sprite, made on first call and reused after.</summary>
    public Transform CreateTransform()
    {
        if (transform == null)
        {
            var go = new GameObject(_res != null ? _res.Name : "SsPart");
            transform = go.transform;
            transform.parent = Sprite.transform;
            transform.localPosition = Vector3.zero;
            transform.localScale = Vector3.one;
            go.layer = Sprite.gameObject.layer;
        }
        return transform;
    }

    public void ChangeMaterial(Material newMaterial, int textureWidth, int textureHeight)
    {
        material = newMaterial;
        textureSize = new Vector2(textureWidth, textureHeight);
    }

    public void ChangePicArea(Rect newUv, Vector2 newSize, Vector2 newOrigin)
    {
        uv = newUv;
        size = newSize;
        origin = newOrigin;
    }
}
