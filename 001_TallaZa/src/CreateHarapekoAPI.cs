/*
 * Creates a new player harapeko from a harapeko ID and a horizontal position through
 * create_harapeko. The public Call validates the HarapekoData. The private overload serialises
 * harapeko_id and position_x and sends them. The reply lambda turns the response's "data" node
 * into a PlayerHarapekoModelData owned by the current player. Every Response built after a request
 * keeps the raw LSAPIResponse, so callers can inspect its error code.
 */
using System;
using LitJson;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public class CreateHarapekoAPI : APISingletonModel<CreateHarapekoAPI>
{
	public class Response
	{
		public Response(bool succeeded,
			PlayerHarapekoModelData model = null,
			LSAPIResponse apiResp = null)
		{
			Succeeded = succeeded;
			CreatedPlayerHarapeko = model;
			APIResponse = apiResp;
		}

		public bool Succeeded { get; private set; }
		public PlayerHarapekoModelData CreatedPlayerHarapeko { get; private set; }

		public LSAPIResponse APIResponse { get; private set; }
		/// <summary>
		/// This is true only when a response was kept and its API error code is 230. A Response
		/// made before any request, as in the null-harapeko case, has no APIResponse and reports
		/// false.
		/// </summary>
		public bool HasAlreadyCreated
		{
			get
			{
				return APIResponse != null && APIResponse.ApiErrorCode == 230;
			}
		}
	}

	public const string API_NAME = "create_harapeko";

	public const string INPUT_KEY_DATA_HARAPEKO_ID = "harapeko_id";
	public const string INPUT_KEY_DATA_POSITION_X = "position_x";

	public bool _debugAPIFailed = false;

	public void Call(HarapekoData harapeko, float positionX, Action<Response> callback)
	{

		callback = callback ?? SE9UnityTools.Noop<Response>;

		if (harapeko == null)
		{
			Debug.LogWarning("harapeko is null.");
			callback(new Response(false));
			return;
		}

		Call(harapeko.Id, positionX, apiResp =>
		{
			var succeeded = apiResp.IsSucceeded;
			PlayerHarapekoModelData playerHarapeko = null;
			// A reply that succeeds at the API level can still fail here. If building the model
			// throws HarapekoException, the exception is logged, the result becomes a failure and
			// the model stays null.
			if (apiResp.IsSucceeded)
			{
				try
				{
                    playerHarapeko = PlayerHarapekoModelData.CreateFromAPIResponse(
                        apiResp.GetValue<Dictionary<string, object>>(API_NAME, "data"),
                        LSGameManager.GameContext.Player.Id);
                }
                catch (HarapekoException e)
                {
                    Debug.LogException(e);
                    succeeded = false;
                }
			}			


			if (succeeded)
			{
                callback(new Response(true, playerHarapeko, apiResp));
            }
            else
            {
                callback(new Response(false, null, apiResp));
            }
		});
	}

	private void Call(int harapekoId, float positionX, APICallback callback)
	{
		callback = callback ?? SE9UnityTools.Noop<LSAPIResponse>;
		// With _debugAPIFailed set, the request is skipped and the callback receives a failed
		// response with no decrypted body.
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
					{ INPUT_KEY_DATA_HARAPEKO_ID, harapekoId },
					{ INPUT_KEY_DATA_POSITION_X, positionX },
				}
			},
		};

		CallByTypeAorB(API_NAME, APIUtil.SendTokenMethod.PlayerID, Json.Serialize(data), callback);
	}
}
