/*
 * Stretches this object between the two scroll objects by centring it on their midpoint and
 * setting its x scale to the computed width.
 */
using UnityEngine;

public class StretchSceneBackground : SceneBackgroundBase
{
    #region NagationMethods

    /// <summary>
    /// Call on resize.
    /// </summary>
    /// <param name="width">Width.</param>
    /// <param name="center">Center X position.</param>
    protected override void OnResize(float width, float center)
    {
        var pos = this.cachedTrans.localPosition;
        pos.x = center;
        this.cachedTrans.localPosition = pos;
        
        Vector3 scale = this.cachedTrans.localScale;
        scale.x = width;
        this.cachedTrans.localScale = scale;
    }

    #endregion
}
