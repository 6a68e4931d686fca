/// <summary>
/// 移動方向
/// </summary>
public enum MovingDirection
{
    /// <summary>
    /// stop is 0, the default, followed by eight compass directions clockwise from north = 1.
    /// </summary>
    stop,
    north,
    northEast,
    east,
    southEast,
    south,
    southWest,
    west,
    northWest,
}
