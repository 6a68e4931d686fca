// Stand-in for SpriteStudio's SsAnimation asset: the imported animation data a sprite plays
// (frame rate, last frame, the parts and images it uses). Blank placeholders keep the defaults.
using UnityEngine;

public class SsAnimation : ScriptableObject
{
    public int FPS = 30;
    public int EndFrame;
    public bool UseScaleFactor;
    public float ScaleFactor = 1f;
    public bool hvFlipForImageOnly;
    public SsImageFile[] ImageList;
    public SsPartRes[] PartList;
    public uint ImportedTime;
    public uint ImportedTimeHigh;
}

/// <summary>An image the animation's parts cut their pictures from.</summary>
public class SsImageFile
{
}
