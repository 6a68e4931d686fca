/*
 * Fetches all pending messages for the player from get_messages in one request and splits the
 * reply into six typed lists: presents, item requests, compensations, harapeko rewards, harapeko
 * help requests and invite successes. The public Call sends the current level through the private
 * overload. On success, it runs each Create…FromResponse parser on the same LSAPIResponse and
 * wraps the lists in Response. Most parsers return an empty list when their section is missing.
 * Parsing invite successes also changes the street player's invitation count and timestamp, so
 * that parser has side effects on game state.
 */
using MiniJSON;
using System;
using System.Collections;
using UniRx;
using System.Security.Cryptography;
using System.Collections.Generic;
using LitJson;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.Dictionary;

/// <summary>
/// 各メッセージ(ランキング・アイテム配布etc)を取得する
/// </summary>
public class GetMessagesAPI : APISingletonModel<GetMessagesAPI>
{
	public const string API_NAME = "get_messages";

	/// <summary>
	/// 現在のレベル
	/// </summary>
	public const string INPUT_KEY_DATA_LEVEL = "level";

	public GetMessagesAPI()
	{
	}

	/// <summary>
	/// On failure, Response carries only the raw reply, and every list is null rather than empty.
	/// </summary>
	public void Call(Action<Response> callback)
	{
		callback = callback ?? SE9UnityTools.Noop<Response>;

		Call(apiResp =>
		{
			if (apiResp.IsSucceeded)
			{
				var presentItems = CreatePresentItemsFromResponse(apiResp);
				var requestItems = CreateRequestItemsFromResponse(apiResp);
				var compensations = CreateCompensationsFromResponse(apiResp);
				var harapekoRewardItems = CreateHarapekoRewardMessagesFromResponse(apiResp);
                var harapekoAskForHelpItems = CreateHarapekoAskForHelpFromResponse(apiResp);
				var inviteSuccesses = CreateInviteSuccessesFromResponse(apiResp);

                callback(new Response(true, apiResp, presentItems, requestItems, compensations, harapekoRewardItems, harapekoAskForHelpItems, inviteSuccesses));
			}
			else
			{
				callback(new Response(false, apiResp));
			}
		});
	}

	private void Call(APICallback callback)
	{
		// The level defaults to -1 when no game context or player is loaded, so the request is
		// still sent with a value.
		var level = -1;
		if (LSGameManager.GameContext != null && LSGameManager.GameContext.Player != null)
		{
			level = (int)LSGameManager.GameContext.Player.Level;
		}

		var data = new SerializableDictionary<string, object>
		{
            {
				API_NAME,
				new SerializableDictionary<string, object>
				{
					{ INPUT_KEY_DATA_LEVEL, level}
				}
			},
		};

		CallByTypeAorB(API_NAME, APIUtil.SendTokenMethod.PlayerID, Json.Serialize(data), callback);
	}

	private List<PresentItemContainer> CreatePresentItemsFromResponse(LSAPIResponse resp)
	{
		var presentItems = new List<PresentItemContainer>();
		// Each entry holds a nested "items" dictionary that becomes the PlayerItemPresent entity.
		// The sender ID, hsp_member_no and presented date sit beside it at the entry's top level
		// and are copied onto the container afterwards. OfType drops entries that are not
		// dictionaries.
		var items = resp.GetValue<IList>(API_NAME, "data", "presented_items");
        if (items == null)
            return presentItems;

		var converter = new DictionaryConverter();
		foreach (var dic in items.OfType<Dictionary<string, object>>())
		{
			var presentItem = new PresentItemContainer();

			var itemsDictionary = APIUtil.FindNode<Dictionary<string, object>>(dic, "items");

			presentItem.presentItemData = converter.CreateEntityFromDictionary<PlayerItemPresent>(itemsDictionary);

			// This sets the entity's PlayerId to the sender's from_player_id, replacing any value
			// the conversion filled in.
			presentItem.presentItemData.PlayerId = APIUtil.FindNodeAndConvert<int>(dic, "from_player_id");
			presentItem.hspMemberNo = APIUtil.FindNodeAndConvert<string>(dic, "hsp_member_no");
			presentItem.presentItemData.RequestDatetime = APIUtil.FindNodeAndConvert<DateTime>(dic, "presented_date");
			presentItems.Add(presentItem);
		}

		return presentItems;
	}

	private List<RequestItemContainer> CreateRequestItemsFromResponse(LSAPIResponse resp)
	{
		var requestItems = new List<RequestItemContainer>();

		//playerテーブル(ネストの関係上requestItemsの中に格納)
		var requestItemsDataAndPlayerData = resp.GetValue<Dictionary<string, object>>(API_NAME, "data", "requested_items");
		var itemsPlayerData = APIUtil.FindNode<Dictionary<string, object>>(requestItemsDataAndPlayerData, EntityUtils.GetTableNameFromEntityType(typeof(Player)));

		//　プレイヤーIDとHSP MemberIDの紐づけを作る
		if (itemsPlayerData == null)
			return requestItems;

		// Keys of the player table are player IDs held as strings and converted to int. If two
		// keys convert to the same ID, the first one's hsp_member_no is kept.
		var playerIdsToMemberIds = new Dictionary<int, string>();

		foreach (var item in itemsPlayerData)
		{
			var playerId = APIUtil.ConvertResponseValueToInt(item.Key);
			var hspMemberNo = APIUtil.FindNodeAndConvert<string>((Dictionary<string, object>)item.Value, "hsp_member_no");
			if (!playerIdsToMemberIds.ContainsKey(playerId))
            {
				playerIdsToMemberIds.Add(playerId, hspMemberNo);
            }			
        }

		// Each request dictionary is converted directly. A container is added even when conversion
		// yields null, in which case no lookup is done. When the request's PlayerId has no table
		// entry, TryGetValue leaves fromHspMemberNo null.
		var items = APIUtil.FindNode<IList>(requestItemsDataAndPlayerData, "player_item_requests");
		var converter = new DictionaryConverter();
		foreach (IDictionary<string, object> dic in items)
		{
			var requestItem = new RequestItemContainer();
			//リクエストデータは直下に入っている
			requestItem.requestItemData = converter.CreateEntityFromDictionary<PlayerItemRequest>(dic);

            if (requestItem.requestItemData != null)
            {
				//先ほど作ったプレイヤーID-HSP MemberID間の辞書を利用してHSP Member IDを取得する
				playerIdsToMemberIds.TryGetValue(requestItem.requestItemData.PlayerId, out requestItem.fromHspMemberNo);
			}

			requestItems.Add(requestItem);
		}

		return requestItems;
	}

	private List<CompensationContainer> CreateCompensationsFromResponse(LSAPIResponse resp)
	{
		var converter = new DictionaryConverter();
		var result = new List<CompensationContainer>();
		var data = resp.GetValue<IList>(API_NAME, "data", "compensations");

		if (data == null)
			return result;

		// Each dictionary entry becomes one Compensation entity wrapped in a container. Entries
		// that are not dictionaries are dropped.
		foreach (var dic in data.OfType<Dictionary<string, object>>())
		{
			result.Add(new CompensationContainer(
				converter.CreateEntityFromDictionary<Compensation>(dic)));
		}

		return result;
	}

    private List<HarapekoRewardMessageContainer> CreateHarapekoRewardMessagesFromResponse(LSAPIResponse resp)
    {
        var result = new List<HarapekoRewardMessageContainer>();

        var data = resp.GetValue<IList>(API_NAME, "data", "harapeko_reward_items");
        if (data == null)
            return result;

        foreach (var dic in data.OfType<Dictionary<string, object>>())
        {
			var playerId = APIUtil.FindNodeAndConvert<int>(dic, "player_id");
			var harapekoId = APIUtil.FindNodeAndConvert<int>(dic, "harapeko_id");
			var playerHarapekoId = APIUtil.FindNodeAndConvert<int>(dic, "player_harapeko_id");
			var requestedTime = APIUtil.FindNodeAndConvert<DateTime>(dic, "created");

			var rewardItems = APIUtil.FindNode<IList>(dic, "player_harapeko_reward_items");
			// An entry without a player_harapeko_reward_items list is skipped entirely and
			// produces no message, even though its other fields were read.
			if (rewardItems == null)
            {
				continue;
            }

			var container = new HarapekoRewardMessageContainer();
			container.PlayerId = playerId;
			container.HarapekoId = harapekoId;
			container.PlayerHarapekoId = playerHarapekoId;
			container.RequestedTime = requestedTime;

			// 報酬だけはリストの中に入っている
			var dictionaryList = rewardItems.OfType<Dictionary<string, object>>();
			// Only the first reward decides the container. Its type is stored, and its Item too
			// when that type is Item. Any further rewards in the list are ignored, and an empty
			// list gives RewardType None.
			var rewards = dictionaryList.Select(dic2 => HarapekoRewardBase.CreateFromDictionary(null, dic2));
			if (rewards.Any())
            {
				var firstReward = rewards.First();
				container.RewardType = firstReward.Type;
                if (firstReward.Type == HarapekoRewardType.Item)
                {
					container.RewardItem = ((HarapekoRewardItem)firstReward).Item;
				}
            }
            else
            {
				container.RewardType = HarapekoRewardType.None;
            }

			result.Add(container);
		}

		return result;
	}

    private List<HarapekoAskForHelpContainer> CreateHarapekoAskForHelpFromResponse(LSAPIResponse resp)
    {
        var result = new List<HarapekoAskForHelpContainer>();

        var data = resp.GetValue<IList>(API_NAME, "data", "harapeko_ask_for_helps");
        if (data == null)
            return result;

        foreach (var dic in data.OfType<Dictionary<string, object>>())
        {
            // Four fields are copied per help request: harapeko_id goes to MasterHarapekoId and
            // player_harapeko_id goes to PlayerHarapekoId.
            var playerId = APIUtil.FindNodeAndConvert<int>(dic, "player_id");
            var playerHarapekoId = APIUtil.FindNodeAndConvert<int>(dic, "player_harapeko_id");
            var masterHarapekoId = APIUtil.FindNodeAndConvert<int>(dic, "harapeko_id");
            var requestedTime = APIUtil.FindNodeAndConvert<DateTime>(dic, "created");

            var container = new HarapekoAskForHelpContainer();
            container.PlayerId = playerId;
            container.PlayerHarapekoId = playerHarapekoId;
            container.MasterHarapekoId = masterHarapekoId;
            container.RequestedTime = requestedTime;

            result.Add(container);
        }

        return result;
    }

	private List<InviteSuccessesContainer> CreateInviteSuccessesFromResponse(LSAPIResponse resp)
    {
		var result = new List<InviteSuccessesContainer>();
		var data = resp.GetValue<IList>(API_NAME, "data", "invite_successes");

		if (data == null)
			return result;

		foreach (var dic in data.OfType<Dictionary<string, object>>())
		{
			var inviteId = APIUtil.FindNodeAndConvert<int>(dic, INPUT_KEY_ID);
			var datetime = APIUtil.FindNodeAndConvert<DateTime>(dic, "success_datetime");
			var hspMemberNo = APIUtil.FindNodeAndConvert<string>(dic, "hsp_member_no");

			var container = new InviteSuccessesContainer();
			container.InviteId = inviteId;
			container.SuccessDateTime = datetime;
			container.HspMemberNo = hspMemberNo;

			result.Add(container);
		}

		//InvitationCount更新
		var player = LSGameManager.GameContext.Street.Player;
		// Sorting oldest first by GetRequestedTime lets the loop below move
		// LastInvitationCountDatetime forward in order. The difference is truncated to whole
		// seconds, so two entries 0.5 s apart give (int)0.5 = 0 and compare equal.
		result.Sort((a, b) => (int)(a.GetRequestedTime() - b.GetRequestedTime()).TotalSeconds);
        foreach (var container in result)
        {
            //最終更新以前に完了したものはスキップ
            if (player.LastInvitationCountDatetime.HasValue 
				&& player.LastInvitationCountDatetime >= container.GetRequestedTime())
            {
				continue;
            }

			player.LastInvitationCountDatetime = container.GetRequestedTime();
			player.NumberOfInvitation++;
        }

		return result;
	}

	public class Response
	{
		public Response(bool succeeded, LSAPIResponse apiResponse,
			IEnumerable<PresentItemContainer> presentItems = null,
			IEnumerable<RequestItemContainer> requestItems = null,
			IEnumerable<CompensationContainer> compensations = null,
			IEnumerable<HarapekoRewardMessageContainer> harapekoRewardMessages = null,
			IEnumerable<HarapekoAskForHelpContainer> harapekoAskForHelps = null,
			IEnumerable<InviteSuccessesContainer> inviteSuccesses = null
		)
		{
			Succeeded = succeeded;
			APIResponse = apiResponse;
			// Input sequences are copied into new lists with ToList. A null argument stays null,
			// so a failed Response has null lists, not empty ones.
			PresentItems = presentItems != null ? presentItems.ToList() : null;
			RequestItems = requestItems != null ? requestItems.ToList() : null;
			Compensations = compensations != null ? compensations.ToList() : null;
			HarapekoRewardMessages = harapekoRewardMessages != null ? harapekoRewardMessages.ToList() : null;
			HarapekoAskForHelps = harapekoAskForHelps != null ? harapekoAskForHelps.ToList() : null;
			InviteSuccesses = inviteSuccesses != null ? inviteSuccesses.ToList() : null;
		}

		public bool Succeeded { get; private set; }
		public LSAPIResponse APIResponse { get; set; }
		public List<PresentItemContainer> PresentItems { get; set; }
		public List<RequestItemContainer> RequestItems { get; set; }
		public List<CompensationContainer> Compensations { get; set; }
		public List<HarapekoRewardMessageContainer> HarapekoRewardMessages { get; set; }
        public List<HarapekoAskForHelpContainer> HarapekoAskForHelps { get; set; }
		public List<InviteSuccessesContainer> InviteSuccesses { get; set; }

		/// <summary>
		/// Builds a lazy concatenation in a fixed order: presents, requests, compensations,
		/// harapeko rewards, help requests, invite successes. Null lists are skipped, and OfType
		/// filters out items that do not implement ILSMessage. Each access builds a fresh sequence
		/// from the current list properties.
		/// </summary>
		public IEnumerable<ILSMessage> AllMessages
		{
			get
			{
				var ret = Enumerable.Empty<ILSMessage>();
				if (PresentItems != null)
					ret = ret.Concat(PresentItems.OfType<ILSMessage>());
				if (RequestItems != null)
					ret = ret.Concat(RequestItems.OfType<ILSMessage>());
				if (Compensations != null)
					ret = ret.Concat(Compensations.OfType<ILSMessage>());
				if (HarapekoRewardMessages != null)
					ret = ret.Concat(HarapekoRewardMessages.OfType<ILSMessage>());
				if (HarapekoAskForHelps != null)
					ret = ret.Concat(HarapekoAskForHelps.OfType<ILSMessage>());
				if (InviteSuccesses != null)
					ret = ret.Concat(InviteSuccesses.OfType<ILSMessage>());
				return ret;
			}
		}
	}
}
