/*
 * Holds GachaSeriesShop entities, from a SQLite connection, a given sequence or nothing, and
 * defines no lookups or queries beyond DbEntitySet, so Initialize_Generated stays empty.
 */
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class GachaSeriesShopSet : DbEntitySet<GameContext, GachaSeriesShop> {
	#region Constructors
	public GachaSeriesShopSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection) {
		Initialize_Generated();
	}
	
	public GachaSeriesShopSet(GameContext context, IEnumerable<GachaSeriesShop> entities)
		: base(context, entities) {
		Initialize_Generated();
	}
	
	public GachaSeriesShopSet(GameContext context)
		: base(context) {
		Initialize_Generated();
	}
	

	#endregion

	#region Generated

	private void Initialize_Generated() {
	}

	#endregion
	

}
