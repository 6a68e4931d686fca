/*
 * Sends gift_building_for_friend with the target player's ID and passes the raw LSAPIResponse
 * straight to the callback. A null callback becomes a no-op. When _debugAPIFailed is set, no
 * request is sent and the callback at once gets a failed response.
 */
using LitJson;
using MiniJSON;
using UnityEngine;

public class GiftBuildingForFriendAPI : APISingletonModel<GiftBuildingForFriendAPI>
{
	public const string API_NAME = "gift_building_for_friend";

	public const string INPUT_KEY_DATA_PLAYER_ID = "player_id";

	public bool _debugAPIFailed = false;

	public void Call(int playerId, APICallback callback)
	{
		callback = callback ?? SE9UnityTools.Noop<LSAPIResponse>;
		if (_debugAPIFailed)
		{
			callback(LSAPIResponse.CreateWithDecryptedResponse(false, null));
			return;
		}

		var data = new SerializableDictionary<string, object>
		{
            {
				API_NAME,
				new SerializableDictionary<string ,object>
				{
					{ INPUT_KEY_DATA_PLAYER_ID, playerId },
				}
			},
		};

		CallByTypeAorB(API_NAME, APIUtil.SendTokenMethod.PlayerID, Json.Serialize(data), callback);
	}
}
