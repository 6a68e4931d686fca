/*
 * Keeps local records tied to server harapeko data. Each constructor first builds a lookup keyed
 * by PlayerHarapekoId, then removes records of other players whose reward status is None, Received
 * or RequestedAndRefused. Get finds a record by player id and harapeko id and can create a missing
 * one through Create. Create adds a record built from the server data and then removes the current
 * player's other records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;

public class PlayerLocalHarapekoSet : ChangeableEntitySetBase<StreetContext, PlayerLocalHarapeko>
{
	IEntityLookup<int, PlayerLocalHarapeko> lookupByPlayerHarapekoId;


	
	public PlayerLocalHarapekoSet(StreetContext context, TallaZa.Data.SQLite.SQLiteConnection dbConnection) : base(context, dbConnection)
	{
		this.Initialize_Generated();
		Initialize();
	}

	public PlayerLocalHarapekoSet(StreetContext context, IEnumerable<PlayerLocalHarapeko> entities) : base(context, entities)
	{
		this.Initialize_Generated();
		Initialize();
	}

	public PlayerLocalHarapekoSet(StreetContext context) : base(context)
	{
		this.Initialize_Generated();
		Initialize();
	}

	private void Initialize()
	{
		// NOTE: このデータはサーバーのデータと連動しません。不要となった場合はゲーム側で削除してください。
		RemoveUnusedData();
	}







	/// <summary>
	/// ローカルハラペコデータを取得します。
	/// </summary>
	public PlayerLocalHarapeko Get(PlayerHarapekoModelData playerHarapekoModelData, bool createNewIfNone = true)
	{
		if (playerHarapekoModelData == null)
		{
			return null;
		}
		
		// Linear scan over the whole set that must match both the player id and the harapeko id;
		// the first match wins.
		var result = this
			.Where(x => x.PlayerId == playerHarapekoModelData.PlayerId)
			.Where(x => x.PlayerHarapekoId == playerHarapekoModelData.Id)
			.FirstOrDefault();
		if (result == null)
		{
			if (createNewIfNone)
			{
				// When createNewIfNone is false, a miss returns null.
				result = Create(playerHarapekoModelData);
			}
		}
		return result;
	}

	public PlayerLocalHarapeko Create(PlayerHarapekoModelData serverData)
	{
		if (serverData == null)
		{
			return null;
		}

		var result = new PlayerLocalHarapeko()
		{
			PlayerHarapekoId = serverData.Id,
			PlayerId = serverData.PlayerId,
			LocalStatus = player_local_harapekos_local_status.None,
			RewardsStatus = player_local_harapekos_rewards_status.None,
		};
		// Only the first reward is kept for retry, and it is cast to HarapekoRewardItem only when
		// its type is Item.
		if (serverData.Rewards.Any())
		{
			var reward = serverData.Rewards.FirstOrDefault();
			result.RewardTypeToRetry = reward.Type;
			if (reward.Type == HarapekoRewardType.Item)
			{
				result.RewardItemToRetry = ((HarapekoRewardItem)reward).Item;
			}
		}
		else
		{
			// 報酬なし
			result.RewardTypeToRetry = HarapekoRewardType.None;
		}

		// 登録
		AddInternal(result);

		// プレイヤーが同じローカルハラペコIDは一つだけ保存するようにする
		var player = Context.Player;
		// Iterates over a snapshot array because RemoveInternal changes the set during the loop;
		// every record of the current player whose Id differs from the new record's is removed.
		foreach (var localHarapeko in this.ToArray())
		{
			if (localHarapeko.PlayerId == player.Id && localHarapeko.Id != result.Id)
			{
				RemoveInternal(localHarapeko);
			}
		}
		return result;
	}

	/// <summary>
	/// 不要なデータを削除します
	/// </summary>
	void RemoveUnusedData()
	{
		var player = Context.Player;
		foreach (var localHarapeko in this.ToArray())
		{
			if (localHarapeko.PlayerId == player.Id)
			{
				continue;
			}

			// Other players' records are removed only in these three states; any other status
			// keeps them, and every record of the current player is skipped above.
			if (localHarapeko.RewardsStatus == player_local_harapekos_rewards_status.None
				|| localHarapeko.RewardsStatus == player_local_harapekos_rewards_status.Received
				|| localHarapeko.RewardsStatus == player_local_harapekos_rewards_status.RequestedAndRefused)
			{
				RemoveInternal(localHarapeko);
			}
		}
	}







	private void Initialize_Generated()
	{
		lookupByPlayerHarapekoId = this.MakeLookup("PlayerHarapekoId", x => x.PlayerHarapekoId);
	}

	public PlayerLocalHarapeko FindByPlayerHarapekoId(int key)
	{
		// Returns the first record with the key, or default when none has it.
		return lookupByPlayerHarapekoId[key].FirstOrDefault();
	}

	public EntityLookupResult<PlayerLocalHarapeko> FindAllByPlayerHarapekoId(int key)
	{
		return lookupByPlayerHarapekoId[key];
	}
}
