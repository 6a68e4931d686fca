/*
 * Holds GachaItem entities, from a SQLite connection, a given sequence or nothing, with no lookups
 * or queries of its own, so Initialize_Generated is empty.
 */
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class GachaItemSet : DbEntitySet<GameContext, GachaItem> {
	#region Constructors
	public GachaItemSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection) {
		Initialize_Generated();
	}
	
	public GachaItemSet(GameContext context, IEnumerable<GachaItem> entities)
		: base(context, entities) {
		Initialize_Generated();
	}
	
	public GachaItemSet(GameContext context)
		: base(context) {
		Initialize_Generated();
	}
	

	#endregion

	#region Generated

	private void Initialize_Generated() {
	}

	#endregion
	

}
