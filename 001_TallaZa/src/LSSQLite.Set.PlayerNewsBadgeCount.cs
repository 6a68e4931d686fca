/*
 * Holds the player's badge-count records, indexed by the master NewsBadgeCountId, and GetOrCreate
 * adds a record the first time a master item is asked for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class PlayerNewsBadgeCountSet : ChangeableEntitySetBase<StreetContext, PlayerNewsBadgeCount> {
	private IEntityLookup<int, PlayerNewsBadgeCount> lookupByNewsBadgeCountId;

	public PlayerNewsBadgeCountSet(StreetContext context, SQLiteConnection dbConnection) : base(context, dbConnection) {
		Initialize_Generated();
	}

	public PlayerNewsBadgeCountSet(StreetContext context, IEnumerable<PlayerNewsBadgeCount> entities) : base(context, entities) {
		Initialize_Generated();
	}

	public PlayerNewsBadgeCountSet(StreetContext context) : base(context) {
		Initialize_Generated();
	}

	private void Initialize_Generated()
	{
		this.lookupByNewsBadgeCountId = this.MakeLookup<int>("NewsBadgeCountId", (PlayerNewsBadgeCount x) => x.NewsBadgeCountId, null);
	}
	/// <summary>
	/// Returns the first record for the master id, or null when none exists.
	/// </summary>
	public PlayerNewsBadgeCount FindByNewsBadgeCountId(int key) {
		return lookupByNewsBadgeCountId[key].FirstOrDefault();
	}

	public EntityLookupResult<PlayerNewsBadgeCount> FindAllByNewsBadgeCountId(int key) {
		return lookupByNewsBadgeCountId[key];
	}

	/// <summary>
	/// A null master item throws ArgumentNullException. Otherwise this looks up by the master Id,
	/// and only when nothing is found does it build a record from the master with the next free id
	/// and add it. Repeated calls therefore return the same entity.
	/// </summary>
	public PlayerNewsBadgeCount GetOrCreate(NewsBadgeCount masterNewsBadgeCountItem) {
		if (masterNewsBadgeCountItem == null) {
			throw new ArgumentNullException("masterNewsBadgeCountItem");
		}

		var item = FindByNewsBadgeCountId(masterNewsBadgeCountItem.Id);
		if (item == null) {
			var id = GetNextId();
			item = new PlayerNewsBadgeCount(id, masterNewsBadgeCountItem);
			AddInternal(item);
		}

		return item;
	}
}
