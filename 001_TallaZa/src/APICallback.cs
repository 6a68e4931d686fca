/// <summary>
/// Receives the parsed answer of an API call, successful or not.
/// </summary>
public delegate void APICallback(LSAPIResponse resp);
