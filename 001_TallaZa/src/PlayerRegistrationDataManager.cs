/*
 * Keeps the player's registration record (player id, install key, new-player flag) in
 * "create_player.xml" through SE9SaveManager and caches it in a lazily created singleton.
 * GetRegistrationData loads the file only while the cache is empty. If the load fails or yields
 * null, the cache stays empty and the next call tries again. SaveRegistrationData builds the
 * record from a create_player response, stores invite rewards in the game context, writes the file
 * and refreshes the cache. ResetRegistrationData deletes the file and clears the cache so the next
 * read goes back to disk. TakeOverSaveData hands list-valued response nodes to the game context
 * when the device changes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using TallaZa.Data;
using UnityEngine;

using System.Linq;

public class PlayerRegistrationDataManager
{
    /// <summary>
    /// The same file name is used for loading, saving and the delete path in ResetRegistrationData.
    /// </summary>
    private const string SAVE_FILE_NAME = "create_player.xml";
    /// <summary>
    /// Values of PlayerRegistrationData.newPlayer, compared in IsNewPlayer.
    /// </summary>
    public const int EXISTING_PLAYER = 0;
    public const int NEW_PLAYER = 1;


    /// <summary>
    /// manager instance
    /// </summary>
    private static PlayerRegistrationDataManager instance;

    /// <summary>register data cache</summary>
    private PlayerRegistrationData cachedData;


    private PlayerRegistrationDataManager()
    {
    }

    /// <summary>Singleton instance.</summary>
    public static PlayerRegistrationDataManager Instance
    {
        get
        {
            if (instance == null)
            {
                // Created on first access, with no locking.
                instance = new PlayerRegistrationDataManager();
            }
            return instance;
        }
    }

    /// <summary>セーブされているデータを取得する</summary>
    public PlayerRegistrationData GetRegistrationData()
    {
        if (cachedData == null)
        {
            SE9SaveManager saveMgr = new SE9SaveManager();
            try
            {
                cachedData = saveMgr.Load<PlayerRegistrationData>(SAVE_FILE_NAME, false);
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, so callers get null, and
                // IsPlayerRegistered reports false.
                Debug.LogException(e);
            }
        }
        return cachedData;
    }

    /// <summary>
    /// 新規プレイヤーかどうか？
    /// </summary>
    /// <returns><c>true</c>, if player was newed, <c>false</c> otherwise.</returns>
    public bool? IsNewPlayer()
    {
        // The result is null when there is no record. It is true only when newPlayer equals
        // NEW_PLAYER (1). Any other value, such as 0 or 5, gives false.
        bool? ret = null;
        PlayerRegistrationData cpData = GetRegistrationData();
        if (cpData != null)
        {
            int newPlayer = cpData.newPlayer;
            if (newPlayer == NEW_PLAYER)
            {
                ret = true;
            }
            else
            {
                ret = false;
            }
        }
        return ret;
    }

    public PlayerRegistrationData SaveRegistrationData(LSAPIResponse response)
    {
        PlayerRegistrationData registData = new PlayerRegistrationData();

        Dictionary<string, object> data = response.GetValue<Dictionary<string, object>>("create_player", "data");

        // The Dictionary indexer throws KeyNotFoundException if a key is missing, and the casts
        // throw if the value has another type.
        string playerId = (string)data["player_id"];
        string installKey = (string)data["install_key"];

        GameContext street = LSGameManager.GameContext;
        // The invite reward set is loaded before records are added to it, and the context is saved
        // before the registration file is written.
        street.Load<InviteSuccessReward>(false);
        street.InviteSuccessRewards.AddRecordsAsInvited(data);
        street.SaveChanges(true);

        // The flag arrives boxed as long, so it is unboxed as long and then narrowed. For example,
        // 1L becomes 1, which is NEW_PLAYER.
        long newPlayer = (long)data["new_player"];

        registData.playerID = playerId;
        registData.installKey = installKey;
        registData.newPlayer = (int)newPlayer;

        SE9SaveManager saveMgr = new SE9SaveManager();
        saveMgr.Save<PlayerRegistrationData>(registData, SAVE_FILE_NAME);

        SE9Logger.LogDebug("-------- new player = " + registData.newPlayer);

        // cache

        cachedData = registData;

        return registData;
    }

    public void TakeOverSaveData(LSAPIResponse resp) {
        Dictionary<string, object> responseData = resp.DecryptedResponse;

        Dictionary<string, object> data = APIUtil.FindNode<Dictionary<string, object>>(responseData, "create_player", "data");
        // With no create_player.data node, nothing is passed on.
        if(data != null) {
            // Only entries whose value is an IList are kept, each as a lazy sequence of
            // dictionaries. For {"a": [...], "player_id": "x"}, only "a" survives. Cast defers its
            // element checks until the sequence is enumerated.
            var tableContents = data.Where(x => x.Value is System.Collections.IList).ToDictionary(x => x.Key, x => ((System.Collections.IList)x.Value).Cast<IDictionary<string, object>>());
            LSGameManager.GameContext.OnTransferOnDeviceChanged(tableContents);
        }
    }

	/// <summary>
	/// Determines whether this instance is player registered.
	/// </summary>
	/// <returns><c>true</c> if this instance is player registered; otherwise, <c>false</c>.</returns>
	public bool IsPlayerRegistered()
	{
		return GetRegistrationData() != null;
	}

	/// <summary>
	/// プレイヤー登録情報を削除
	/// </summary>
	public void ResetRegistrationData()
	{
		try
		{
			var savePath = SE9IOHelper.GetUserDataPath(SAVE_FILE_NAME);
			if ( System.IO.File.Exists(savePath) )
			{
				System.IO.File.Delete(savePath);
			}
		}
		catch (Exception ex)
		{
			// A delete failure is only logged, and the cache below is still cleared.
			Debug.LogException(ex);
		}
		cachedData = null;
	}
}

[XmlRootAttribute("CreatePlayerData")]
public class PlayerRegistrationData
{
	public string	playerID;
	public string	installKey;
	public int		newPlayer;
	/// <summary>
	/// SaveRegistrationData never sets this, so a record it writes holds 0 here.
	/// </summary>
	public int		heart_of_be_invited;
}
