/*
 * Sends a feed request for one harapeko and turns the server reply into an updated harapeko model.
 * All three public Call overloads end in the dictionary-based one. That overload rejects a null
 * harapeko or a null item map before the private Call builds the JSON body and passes it to
 * CallByTypeAorB. The reply is parsed only when the API reports success, and a HarapekoException
 * while parsing turns the result into a failure.
 */
using TallaZa.Data;
using MiniJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FeedHarapekoAPI : APISingletonModel<FeedHarapekoAPI> {

	public const string API_NAME = "feed_harapeko";

	public const string INPUT_KEY_DATA_PLAYER_ID = "player_id";
	public const string INPUT_KEY_DATA_PLAYER_HARAPEKO_ID = "player_harapeko_id";
	public const string INPUT_KEY_DATA_FEED_ITEMS = "feed_items";
	public const string INPUT_KEY_DATA_FEED_ITEMS_ITEM_ID = "item_id";
	public const string INPUT_KEY_DATA_FEED_ITEMS_QUANTITY = "quantity";
	public const string INPUT_KEY_DATA_FEED_ITEMS_FEED_TYPE = "feed_type";
	public const string INPUT_KEY_DATA_GUID = "guid";

	public enum FeedType {
		// アイテム
		Item = 1,

		// 交換所限定品
		ExchangeItem = 2,

		// マーブル
		Marble = 3,
	}

	/// <summary>
	/// When true, the private Call answers with a failed LSAPIResponse and sends nothing, so every
	/// public overload reports Succeeded false.
	/// </summary>
	public bool _debugAPIFailed;

	public class Response
	{
		public Response(bool succeeded)
			: this(succeeded, null, null) {
		}

		public Response(bool succeeded, PlayerHarapekoModelData updatedPlayerHarapeko, LSAPIResponse apiResp)
		{
			this.Succeeded = succeeded;
			this.UpdatedPlayerHarapeko = updatedPlayerHarapeko;
			this.APIResponse = apiResp;
		}

		public bool Succeeded { get; private set; }
		public PlayerHarapekoModelData UpdatedPlayerHarapeko { get; private set; }

		public LSAPIResponse APIResponse { get; private set; }

		/// <summary>
		/// Both checks need an APIResponse, so a Response built for null input reports false for
		/// each.
		/// </summary>
		public bool HasAlreadyFullyFed {
			get { return APIResponse != null && APIResponse.ApiErrorCode == 232L; }
		}

		public bool IsDuplicateRequest {
			get { return APIResponse != null && APIResponse.ApiErrorCode == 233L; }
		}
	}

	/// <summary>
	/// Wraps the single item into one-entry maps so its feed type and quantity share the same key.
	/// </summary>
	public void Call(string guid, PlayerHarapekoModelData playerHarapeko, FeedType feedType, Item item, int quantity, Action<Response> callback) {
		Call(
			guid,
			playerHarapeko,
			new Dictionary<Item, FeedType> { { item, feedType } },
			new Dictionary<Item, int> { { item, quantity } },
			callback);
	}

	public void Call(string guid, PlayerHarapekoModelData playerHarapeko, Dictionary<Item, int> fedItems, Action<Response> callback) {
		// Every item is fed as FeedType.Item, and the type map matches items by id. ToDictionary
		// throws if two keys of fedItems share an id under that comparer.
		Call(guid, playerHarapeko, fedItems.Keys.ToDictionary((Item fedItem) => fedItem, 
		_ => FeedType.Item, new EntityIdEqualityComparer<Item>()), fedItems, callback);
	}

	public void Call(string guid, PlayerHarapekoModelData playerHarapeko, Dictionary<Item, FeedType> fedTypes, Dictionary<Item, int> fedItems, Action<Response> callback) {
		// A null callback becomes Noop, so the checks and the reply lambda below can call it
		// without testing.
		callback = callback ?? SE9UnityTools.Noop;
		if (playerHarapeko == null) {
			Debug.LogWarning("playerHarapeko is null.");
			callback(new Response(false));
			return;
		}
		if (fedItems == null) {
			Debug.LogWarning("fedItems is null.");
			callback(new Response(false));
			return;
		}
		Call(guid, playerHarapeko.PlayerId, playerHarapeko.Id, fedTypes, fedItems, (apiResp) => {
			bool succeeded = apiResp.IsSucceeded;
			PlayerHarapekoModelData updatedPlayerHarapeko = null;
			// succeeded判定をapiRespで行ってもいいけど、updatedPlayerHarapekoとセットで考える都合でここで判定
			if (succeeded) {
				try {
					// The model is read from the feed_harapeko/data node, and the player id comes
					// from the harapeko passed in.
					updatedPlayerHarapeko = PlayerHarapekoModelData.CreateFromAPIResponse(apiResp.GetValue<Dictionary<string, object>>(new[] { API_NAME, "data" }), playerHarapeko.PlayerId);
				} catch (HarapekoException ex) {
					Debug.LogException(ex);
					succeeded = false;
				}
			}
			if (succeeded) {
				callback(new Response(true, updatedPlayerHarapeko, apiResp));
			}
			else {
				// A failed Response still carries apiResp, so callers can read HasAlreadyFullyFed
				// or IsDuplicateRequest.
				callback(new Response(false, null, apiResp));
			}
		});
	}

	private void Call(string guid, int playerId, int playerHarapekoId, Dictionary<Item, FeedType> fedTypes, Dictionary<Item, int> fedItems, APICallback callback) {
		callback = callback ?? SE9UnityTools.Noop;
		if (_debugAPIFailed) {
			callback(LSAPIResponse.CreateWithDecryptedResponse(false));
			return;
		}

		var json = new SerializableDictionary<string, object> {
			{ API_NAME, new SerializableDictionary<string, object> {
				{ INPUT_KEY_DATA_PLAYER_ID,			playerId },
				{ INPUT_KEY_DATA_PLAYER_HARAPEKO_ID,playerHarapekoId },
				{ "situation_type",					1 },
				{ INPUT_KEY_DATA_FEED_ITEMS,
					fedItems.Select((KeyValuePair<Item, int> fedItem) => {
						FeedType type;
						// An item missing from fedTypes leaves type at default(FeedType), so
						// feed_type is sent as 0, which is not a declared member.
						fedTypes.TryGetValue(fedItem.Key, out type);
						// A null Item key is sent as item_id 0, with its quantity unchanged.
						return new SerializableDictionary<string, object> { 
							{ INPUT_KEY_DATA_FEED_ITEMS_ITEM_ID, fedItem.Key != null ? fedItem.Key.Id : 0 }, 
							{ INPUT_KEY_DATA_FEED_ITEMS_QUANTITY, fedItem.Value }, 
							{ INPUT_KEY_DATA_FEED_ITEMS_FEED_TYPE, (int)type },
						};
					}).ToList() },
				{ INPUT_KEY_DATA_GUID,				guid },
			}}
		};

		CallByTypeAorB(API_NAME, APIUtil.SendTokenMethod.PlayerID, Json.Serialize(json), callback);
	}
}
