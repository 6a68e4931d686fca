// Stand-in for SpriteStudio's part resource: a part's name, the area of its picture in the image
// and its origin, as imported with the animation.
using UnityEngine;

[System.Serializable]
public class SsPartRes
{
    public string Name;
    public SsRect PicArea;
    public float OriginX;
    public float OriginY;
}

/// <summary>A rectangle in image pixels.</summary>
[System.Serializable]
public struct SsRect
{
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;

    public Vector2 WH()
    {
        return new Vector2(Right - Left, Bottom - Top);
    }
}
