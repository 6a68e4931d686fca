using UnityEngine;

[RequireComponent(typeof(ConcatenatedTileSprite))]
public class TileSpriteSceneBackground : SceneBackgroundBase
{
    /// <summary>
    /// Extra image offset.
    /// </summary>
    [SerializeField]
    float imageOffset;

    /// <summary>
    /// Concatenated tile sprite component (cached).
    /// </summary>
    ConcatenatedTileSprite sprite;

    #region NagationMethods

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        sprite = GetComponent<ConcatenatedTileSprite>();
    }

    /// <summary>
    /// Call on resize.
    /// </summary>
    /// <param name="width">Width.</param>
    /// <param name="center">Center X position.</param>
    protected override void OnResize(float width, float center)
    {
        // The pivot follows the center while the image shifts by -center, so the pattern stays
        // fixed in place as the edges move.
        sprite.Size = width;
        sprite.PivotOffset = center;
        sprite.ImageOffset = -center + imageOffset;
    }

    #endregion
}
