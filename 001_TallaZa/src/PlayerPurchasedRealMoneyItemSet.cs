/*
 * Records which real-money items the player has bought, indexed by RealMoneyItemId through a
 * lookup built at construction. Get and Exist take the item itself and return null or false for a
 * null item. Create adds a purchase record with the next free id.
 */
using System.Collections.Generic;
using System.Linq;

using TallaZa.Data;
using TallaZa.Data.SQLite;

public class PlayerPurchasedRealMoneyItemSet : ChangeableEntitySetBase<StreetContext, PlayerPurchasedRealMoneyItem>
{
	private IEntityLookup<int, PlayerPurchasedRealMoneyItem> lookupByRealMoneyItemId;

	#region Mandatory
	public PlayerPurchasedRealMoneyItemSet(StreetContext context, SQLiteConnection dbConnection) : base(context, dbConnection) { Initialize_Generated(); }
	public PlayerPurchasedRealMoneyItemSet(StreetContext context, IEnumerable<PlayerPurchasedRealMoneyItem> entities) : base(context, entities) { Initialize_Generated(); }
	public PlayerPurchasedRealMoneyItemSet(StreetContext context) : base(context) { Initialize_Generated(); }
	private void Initialize_Generated()
	{
		lookupByRealMoneyItemId = MakeLookup<int>("RealMoneyItemId", x => x.RealMoneyItemId);
	}
	#endregion

	/// <summary>
	/// Returns the first record for the item id, or null when there is none.
	/// FindAllByRealMoneyItemId returns every match.
	/// </summary>
	public PlayerPurchasedRealMoneyItem FindByRealMoneyItemId(int key) { return lookupByRealMoneyItemId[key].FirstOrDefault(); }
	public EntityLookupResult<PlayerPurchasedRealMoneyItem> FindAllByRealMoneyItemId(int key) { return lookupByRealMoneyItemId[key]; }

	public PlayerPurchasedRealMoneyItem Get(RealMoneyItem item)
	{
		if (item == null) { return null; }
		return FindByRealMoneyItemId(item.Id);
	}

	public bool Exist(RealMoneyItem item)
	{
		if (item == null) { return false; }
		return FindAllByRealMoneyItemId(item.Id).Any();
	}

	public PlayerPurchasedRealMoneyItem Create(RealMoneyItem item)
	{
		// A null item creates nothing and returns null.
		if (item == null) { return null; }
		var entity = new PlayerPurchasedRealMoneyItem()
		{
			Id = GetNextId(),
			RealMoneyItemId = item.Id,
		};
		// Adds a record on each call. Create does not check Exist first.
		AddInternal(entity);
		return entity;
	}

}
