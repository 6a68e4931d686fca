/*
 * Holds GachaTicket entities indexed by ItemId, so callers can go from an item id to its ticket or
 * tickets. The lookup is built in Initialize_Generated, which each constructor calls after the
 * base constructor, and both Find methods read it.
 */
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class GachaTicketSet : DbEntitySet<GameContext, GachaTicket> {
	#region Lookups
	private IEntityLookup<int, GachaTicket> lookupByItemId;
	
	#endregion

	#region Constructors
	public GachaTicketSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection) {
		Initialize_Generated();
	}
	
	public GachaTicketSet(GameContext context, IEnumerable<GachaTicket> entities)
		: base(context, entities) {
		Initialize_Generated();
	}
	
	public GachaTicketSet(GameContext context)
		: base(context) {
		Initialize_Generated();
	}
	

	#endregion

	#region Generated

	private void Initialize_Generated() {
		lookupByItemId = this.MakeLookup<int>("ItemId", x => x.ItemId);
	}

	#endregion
	

	/// <summary>
	/// FK制約用検索
	/// </summary>
	public GachaTicket FindByItemId(int key) {
		// Null when the lookup yields no ticket for that item id.
		return lookupByItemId[key].FirstOrDefault();
	}
	
	/// <summary>
	/// キー検索
	/// </summary>
	public EntityLookupResult<GachaTicket> FindAllByItemId(int key) {
		return lookupByItemId[key];
	}

}
