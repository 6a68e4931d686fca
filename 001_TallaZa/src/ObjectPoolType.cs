/// <summary>
/// Names six pool kinds, from progressBar = 0 to PremiumGachaBuildEffect = 5.
/// </summary>
public enum ObjectPoolType
{
    progressBar,
    validSectionBackground,
    validSectionFloorBackground,
    PresentBox,
    ItemIcon,

    /// <summary>
    /// プレミアムガチャの建設エフェクト
    /// </summary>
    PremiumGachaBuildEffect,
}
