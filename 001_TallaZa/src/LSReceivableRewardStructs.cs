/*
 * Four reward value types implement the receivable reward interface. Each reports its kind and a
 * localized or item name, and Receive credits the quantity to the street's player or item set. If
 * that part is not loaded, Receive logs an error and credits nothing. Coin and marble amounts are
 * held in a ProtectedInteger and converted on every get and set.
 */
using UnityEngine;

using TallaZa.Data;

public struct LSReceivableCoinReward : IReceivableReward
{
	ProtectedInteger quantity;

	/// <summary>
	/// Calling this() zeroes all fields first, which lets the hand-written Quantity setter run
	/// inside a struct constructor.
	/// </summary>
	public LSReceivableCoinReward (int quantity, string tag) : this()
	{
		Quantity = quantity;
		Tag = tag;
	}

	#region IReceivableReward

	public LSReceivableRewardType RewardType {
		get { return LSReceivableRewardType.Coin; }
	}

	public string Name {
		get { return Localization.instance.Get("Common_Coin"); }
	}

	public int Quantity {
		get { return (int)quantity; }
		set { quantity = (ProtectedInteger)value; }
	}

	public string Tag {
		get;
		set;
	}

	public void Receive (StreetContext street)
	{
		Player player = street.Player;
		// A missing player only logs. The reward is lost, and the caller sees no error.
		if (player == null) { Debug.LogError("player not yet loaded?"); return; }

		player.AddCoin(Quantity, Tag);
	}

	#endregion
}

public struct LSReceivableHeartReward : IReceivableReward
{
	public LSReceivableHeartReward (int quantity)
	{
		Quantity = quantity;
	}

	#region IReceivableReward

	public LSReceivableRewardType RewardType {
		get { return LSReceivableRewardType.Heart; }
	}
	
	public string Name {
		get { return Localization.instance.Get("Common_Heart"); }
	}
	
	public int Quantity {
		get;
		set;
	}

	public void Receive (StreetContext street)
	{
		Player player = street.Player;
		if (player == null) { Debug.LogError("player not yet loaded?"); return; }

		player.AddHeart(Quantity);
	}

	#endregion
}

public struct LSReceivableItemReward : IReceivableReward
{
	public LSReceivableItemReward (Item item, int quantity)
	{
		this.Item = item;
		Quantity = quantity;
	}
	
	public Item Item {
		get;
		set;
	}
	
	#region IRecivableReward
	
	public LSReceivableRewardType RewardType {
		get { return LSReceivableRewardType.Item; }
	}

	public string Name {
		// A null Item gives an empty name.
		get { return this.Item == null ? string.Empty : this.Item.Name; }
	}
	
	public int Quantity {
		get;
		set;
	}

	public void Receive (StreetContext street)
	{
		PlayerItemSet playerItems = street.PlayerItems;
		if (playerItems == null) { Debug.LogError("playerItems not yet loaded?"); return; }

		playerItems.IncrementItem(Item, Quantity);
	}

	#endregion
}

public struct LSReceivableMarbleReward : IReceivableReward
{
	ProtectedInteger quantity;

	public LSReceivableMarbleReward (int quantity, PaymentPlaceCode code) : this()
	{
		Quantity = quantity;
		Code = code;
	}

	#region IReceivableReward

	public LSReceivableRewardType RewardType {
		get { return LSReceivableRewardType.Marble; }
	}

	public string Name {
		get { return Localization.instance.Get("Common_Marble"); }
	}

	public int Quantity {
		get { return (int)quantity; }
		set { quantity = (ProtectedInteger)value; }
	}

	/// <summary>
	/// Private, so the payment place code is fixed at construction and used only when crediting
	/// marbles.
	/// </summary>
	PaymentPlaceCode Code {
		get;
		set;
	}

	public void Receive (StreetContext street)
	{
		Player player = street.Player;
		if (player == null) { Debug.LogError("player not yet loaded?"); return; }

		player.AddMarble(Quantity, Code);
	}

	#endregion
}
