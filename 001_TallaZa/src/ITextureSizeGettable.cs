/*
 * Returns a texture size as a two-component Vector2 value.
 */
using UnityEngine;

public interface ITextureSizeGettable {
    Vector2 GetTextureSize();
}
