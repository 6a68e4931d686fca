/// <summary>
/// Exposes an optional start and end time; either may be null.
/// </summary>
public interface IHasStartEndPeriod {
    System.Nullable<System.DateTime> StartDateTime { get; }
    System.Nullable<System.DateTime> EndDateTime { get; }
}
