/// <summary>
/// Start returns a bool; Finish ends it; InSession and FinishedAt expose its state.
/// </summary>
public interface IResidentEvent
{
    bool Start();
    void Finish();
    bool InSession { get; }
    System.DateTime FinishedAt { get; }
}
