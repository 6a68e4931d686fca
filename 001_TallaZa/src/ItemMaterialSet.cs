/*
 * Holds ItemMaterial entities, from a SQLite connection, a given sequence or nothing, and adds no
 * lookups or queries of its own, so Initialize_Generated is empty.
 */
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class ItemMaterialSet : DbEntitySet<GameContext, ItemMaterial> {
	#region Constructors
	public ItemMaterialSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection) {
		Initialize_Generated();
	}
	
	public ItemMaterialSet(GameContext context, IEnumerable<ItemMaterial> entities)
		: base(context, entities) {
		Initialize_Generated();
	}
	
	public ItemMaterialSet(GameContext context)
		: base(context) {
		Initialize_Generated();
	}
	

	#endregion

	#region Generated

	private void Initialize_Generated() {
	}

	#endregion
	

}
