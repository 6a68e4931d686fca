/*
 * Asks the server to hand out a harapeko reward. It reports two things: whether the API call
 * succeeded, and whether the server refused the request through a false result flag. Both public
 * Call overloads reach the private Call, which builds the JSON body with the player and harapeko
 * ids.
 */
using MiniJSON;
using System;
using UnityEngine;

public class ReceiveHarapekoRewardAPI : APISingletonModel<ReceiveHarapekoRewardAPI>
{
	/// <summary>
	/// Api Name
	/// </summary>
	public const string API_NAME = "receive_harapeko_reward";

	/// <summary>
	/// Input Key for the player id.
	/// </summary>
	public const string INPUT_KEY_DATA_PLAYER_ID = "player_id";
	/// <summary>
	/// Input Key for the id of the player harapeko.
	/// </summary>
	public const string INPUT_KEY_DATA_PLAYER_HARAPEKO_ID = "player_harapeko_id";

	/// <summary>
	/// When true, the private Call answers with a failed LSAPIResponse and sends nothing.
	/// </summary>
	public bool _debugAPIFailed;

	public class Response
	{
		public Response(bool succeeded, bool refusedByLogicalError = false)
		{
			this.Succeeded = succeeded;
			this.RefusedByLogicalError = refusedByLogicalError;
		}

		/// <summary>
		/// APIリクエスト成功ならtrue
		/// </summary>
		public bool Succeeded { get; private set; }

		/// <summary>
		/// APIリクエストは成功してるけどサーバー側でＮＧだったならtrue
		/// </summary>
		public bool RefusedByLogicalError { get; private set; }
	}

	public void Call(PlayerHarapekoModelData playerHarapeko, Action<Response> callback) {
		callback = callback ?? SE9UnityTools.Noop;
		if (playerHarapeko == null) {
			Debug.LogWarning("playerHarapeko is null.");
			// A null harapeko fails at once without a request, with RefusedByLogicalError false.
			callback(new Response(false));
			return;
		}
		Call(playerHarapeko.PlayerId, playerHarapeko.Id, callback);
	}

	public void Call(int playerId, int playerHarapekoId, Action<Response> callback) {

		Call(playerId, playerHarapekoId, (apiResp) => {
			bool result = false;
			// RefusedByLogicalError is the inverse of the server's result flag: false becomes
			// true, true becomes false, and a missing node gives false.
			if (apiResp.HasNode(API_NAME, OUTPUT_KEY_DATA_RESULT)) {
				result = !apiResp.GetValue<bool>(API_NAME, OUTPUT_KEY_DATA_RESULT);
			}
			// Succeeded comes from apiResp independently. A reply whose result node is false but
			// which failed overall yields Succeeded false and RefusedByLogicalError true.
			callback(new Response(apiResp.IsSucceeded, result));
		});
	}

	/// <summary>
	/// Call
	/// </summary>
	private void Call(int playerId, int playerHarapekoId, APICallback callback) {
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
		// Posts the body with the PlayerID token method, and the reply reaches the lambda in the
		// public Call.
		CallByTypeAorB(API_NAME, APIUtil.SendTokenMethod.PlayerID, Json.Serialize(json), callback);
	}
}
