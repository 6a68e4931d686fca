/*
 * Asks a friend for help with one of the current player's own harapeko by sending the friend's
 * player ID and the player_harapeko ID to ask_for_help_harapeko. The public Call checks its inputs
 * and ownership, then passes plain IDs to the private overload, which builds the JSON body and
 * sends it. The raw reply comes back through a lambda that turns it into the nested Response. A
 * failed check or a failed request both yield Response(false) with zero remaining.
 */
using System;
using LitJson;
using MiniJSON;
using UnityEngine;

public class AskForHelpHarapekoAPI : APISingletonModel<AskForHelpHarapekoAPI>
{
	public class Response
	{
		public Response(bool succeeded, int remainingNumberOfHelpFriend = 0)
		{
			Succeeded = succeeded;
			RemainingNumberOfHelpFriend = remainingNumberOfHelpFriend;
		}

		public bool Succeeded { get; private set; }
		public int RemainingNumberOfHelpFriend { get; private set; }
	}

	public const string API_NAME = "ask_for_help_harapeko";

	public const string INPUT_KEY_DATA_PLAYER_ID = "player_id";
	public const string INPUT_KEY_DATA_PLAYER_HARAPEKO_ID = "player_harapeko_id";

	public bool _debugAPIFailed = false;

	/// <summary>
	/// Ownership rule: playerHarapeko.PlayerId must equal the current player's Id, so a harapeko
	/// belonging to someone else is refused before any request. The checks form an else-if chain,
	/// so only the first failing one is logged.
	/// </summary>
	public void Call(PlayerHarapekoModelData playerHarapeko, LSFriend targetFriendData, Action<Response> callback)
	{

		// A null callback becomes a no-op, so every later path can invoke it without a null check.
		callback = callback ?? SE9UnityTools.Noop<Response>;

		var failed = false;
		var player = LSGameManager.GameContext.Player;
		if (playerHarapeko == null)
		{
			Debug.LogWarning("playerHarapeko is null.");
			failed = true;
		}
		else if (targetFriendData == null)
		{
			Debug.LogWarning("targetFriendData is null.");
			failed = true;
		}
		else if (player.Id != playerHarapeko.PlayerId)
		{
			Debug.LogWarning("cannot ask for help to friend harapeko.");
			failed = true;
		}

		if (failed)
		{
			callback(new Response(false));
			return;
		}


		Call(playerHarapeko.Id, targetFriendData.playerId, apiResp =>
		{
			if (apiResp.IsSucceeded)
			{
                // The count is read from the path ask_for_help_harapeko → data →
                // remaining_number_of_help_friend in the reply.
                var remaining = apiResp.GetValue<int>(API_NAME, "data", "remaining_number_of_help_friend");
                callback(new Response(true, remaining));
            }
            else
            {
                callback(new Response(false));
            }
		});
	}

    private void Call(int playerHarapekoId, int targetPlayerId, APICallback callback)
    {
        callback = callback ?? SE9UnityTools.Noop<LSAPIResponse>;
        // When the _debugAPIFailed flag is set, no request is sent and the callback at once gets a
        // failed response with no body.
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
                    { INPUT_KEY_DATA_PLAYER_ID, targetPlayerId },
					{ INPUT_KEY_DATA_PLAYER_HARAPEKO_ID, playerHarapekoId },
                }
            },
        };

        CallByTypeAorB(API_NAME, APIUtil.SendTokenMethod.PlayerID, Json.Serialize(data), callback);
    }
}
