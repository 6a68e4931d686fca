/// <summary>
/// Gets one callback while player data is being saved and one after, each with its
/// SavePlayerDataAPI.
/// </summary>
public interface ISavePlayerDataToServerEventListener {
    void OnPlayerDataSavingToServer(SavePlayerDataAPI api);
    void OnPlayerDataSavedToServer(SavePlayerDataAPI api);
}
