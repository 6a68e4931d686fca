using UnityEngine;

[RequireComponent(typeof(ConcatenatedTileTexture))]
public class TileTextureSceneBackground : SceneBackgroundBase
{

    /// <summary>
    /// Extra image offset.
    /// </summary>
    [SerializeField]
    float imageOffset;

    /// <summary>
    /// Concatenated tile texture component (cached).
    /// </summary>
    ConcatenatedTileTexture tileTexture;
    
    #region NagationMethods
    
    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        tileTexture = GetComponent<ConcatenatedTileTexture>();
    }
    
    /// <summary>
    /// Call on resize.
    /// </summary>
    /// <param name="width">Width.</param>
    /// <param name="center">Center X position.</param>
    protected override void OnResize(float width, float center)
    {
        // The pivot moves by center and the image by -center plus the offset, so the texture stays
        // still while the area resizes.
        tileTexture.Size = width;
        tileTexture.PivotOffset = center;
        tileTexture.ImageOffset = -center + imageOffset;
    }
    
    #endregion
}
