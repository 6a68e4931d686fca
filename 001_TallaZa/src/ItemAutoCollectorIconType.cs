/// <summary>
/// Four icon states for an item auto collector; Waiting is the default.
/// </summary>
public enum ItemAutoCollectorIconType {
    Waiting,
    Collecting,
    CollectionDone,
    Recovering
}
