/*
 * Fetches one player's harapeko info and wraps it as a PlayerHarapekoModelData. The Player and
 * model overloads reduce to the int? overload, where a missing harapeko id stays null in the
 * request body. The private Call builds the JSON and posts it with the PlayerID token method. The
 * reply is parsed only on API success, and a HarapekoException turns the result into a failure.
 */
using TallaZa.Data;
using MiniJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GetHarapekoInfoAPI : APISingletonModel<GetHarapekoInfoAPI> {

	/// <summary>
	/// Api Name
	/// </summary>
	public const string API_NAME = "get_harapeko_info";

	/// <summary>
	/// Input Key for the player id.
	/// </summary>
	public const string INPUT_KEY_DATA_PLAYER_ID = "player_id";
	/// <summary>
	/// Input Key for the id of the player harapeko.
	/// </summary>
	public const string INPUT_KEY_DATA_PLAYER_HARAPEKO_ID = "player_harapeko_id";
	/// <summary>
	/// When true, the private Call returns a failed LSAPIResponse without sending anything.
	/// </summary>
	public bool _debugAPIFailed;

	public class Response
	{
		public Response(bool succeeded, LSAPIResponse apiResponse = null, PlayerHarapekoModelData playerHarapeko = null)
		{
			this.Succeeded = succeeded;
			this.APIResponse = apiResponse;
			this.PlayerHarapeko = playerHarapeko;
		}

		public bool Succeeded { get; private set; }

		public PlayerHarapekoModelData PlayerHarapeko { get; private set; }

		public LSAPIResponse APIResponse { get; private set; }
	}

	public void Call(Player player, Action<Response> callback) {
		if (player == null) {
			Debug.LogWarning("player is null.");
			// A null player fails at once without any request.
			callback(new Response(false));
			return;
		}
		// The cast is needed because a bare null would match both the model overload and the int?
		// overload.
		Call(player.Id, (int?)null, callback);
	}

	public void Call(int playerId, PlayerHarapekoModelData playerHarapeko, Action<Response> callback) {
		// A null model means the harapeko id is sent as null.
		Call(playerId, playerHarapeko != null ? (int?)playerHarapeko.Id : null, callback);
	}

	public void Call(int playerId, int? playerHarapekoId, Action<Response> callback) {
		callback = callback ?? SE9UnityTools.Noop;

		Call(playerId, playerHarapekoId, (apiResp) => {
			bool succeeded = apiResp.IsSucceeded;
			PlayerHarapekoModelData playerHarapeko = null;
			// succeeded判定をapiRespで行ってもいいけど、playerHarapekoとセットで考える都合でここで判定
			if (succeeded) {
				try {
					// The model is built from the get_harapeko_info/data node with the playerId
					// argument.
					playerHarapeko = PlayerHarapekoModelData.CreateFromAPIResponse(apiResp.GetValue<Dictionary<string, object>>(new[] { API_NAME, "data" }), playerId);
				}
				catch (HarapekoException ex) {
					Debug.LogException(ex);
					succeeded = false;
				}
			}
			if (succeeded) {
				callback(new Response(true, apiResp, playerHarapeko));
			}
			else {
				// On failure apiResp is kept but PlayerHarapeko stays null, so callers can still
				// read the error code.
				callback(new Response(false, apiResp));
			}
		});
	}

	/// <summary>
	/// Call
	/// </summary>
	private void Call(int playerId, int? playerHarapekoId, APICallback callback) {
		callback = callback ?? SE9UnityTools.Noop;
		if (_debugAPIFailed) {
			callback(LSAPIResponse.CreateWithDecryptedResponse(false));
			return;
		}

		var json = new SerializableDictionary<string, object> {
			{ API_NAME, new SerializableDictionary<string, object> {
				{ INPUT_KEY_DATA_PLAYER_ID,			playerId },
				{ INPUT_KEY_DATA_PLAYER_HARAPEKO_ID,playerHarapekoId },
			}}
		};
		CallByTypeAorB(API_NAME, APIUtil.SendTokenMethod.PlayerID, Json.Serialize(json), callback);
	}
}
