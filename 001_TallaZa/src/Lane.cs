/// <summary>
/// Lanes lane0 to lane3 take values 0 to 3, and road is 4.
/// </summary>
public enum Lane
{
    lane0,
    lane1,
    lane2,
    lane3,
    road,
}
